/*
 * Shows a window that lists users built from the given UserData items, lets the person pick one
 * and type a name and password, and reports the outcome through ModalResult. The constructor
 * copies the users and binds the window to itself, and OnLoaded fills in the starting selection.
 * UserName, Users and SelectedUser raise change notices only when their value really changes.
 * UserPassword raises none and is set only by OnOkClick. Callers read UserName, UserPassword and
 * ModalResult after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;

using LandaLix.Models;

namespace LandaLix
{
    public partial class UserEnterDialog : Window, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter routes its notice through here. With no subscribers nothing happens.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion // INotifyPropertyChanged Members

        /// <summary>
        /// The users argument must not be null, because the foreach throws on null. An empty
        /// sequence leaves Users empty, so OnLoaded selects nothing.
        /// </summary>
        public UserEnterDialog(IEnumerable<UserData> users) : base()
        {
            InitializeComponent();

            Users = new List<UserModel>();
            foreach (var item in users)
            {
                // Users are copied into UserModel objects, so changes here do not reach the
                // UserData items passed in.
                Users.Add(new UserModel(item.Name, item.Passsword));
            }

            this.DataContext = this;
        }

        public String UserName
        {
            get => userName;
            set
            {
                if (userName != value)
                {
                    userName = value;
                    NotifyPropertyChanged("UserName");
                }
            }
        }
        /// <summary>
        /// This is a plain auto-property with no change notice, so bindings are not told when
        /// OnOkClick sets it.
        /// </summary>
        public String UserPassword { get; set; }
        public List<UserModel> Users {
            get => users;
            set
            {
                if (users != value)
                {
                    users = value;
                    NotifyPropertyChanged("Users");
                }
            }
        }

        /// <summary>
        /// This setter only raises a notice; choosing a different user does not change UserName
        /// here.
        /// </summary>
        public UserModel SelectedUser {
            get => selectedUser;
            set
            {
                if (selectedUser != value)
                {
                    selectedUser = value;
                    NotifyPropertyChanged("SelectedUser");
                }
            }
        }

        /// <summary>
        /// It stays false unless OK is clicked. Cancel sets it to false explicitly.
        /// </summary>
        public bool ModalResult { get; private set; } = false;

        public void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // This handler accepts both TextBox and PasswordBox senders and ignores any other
            // control.
            if (sender is TextBox)
            {
                (sender as TextBox).SelectAll();
            }
            else if (sender is PasswordBox)
            {
                (sender as PasswordBox).SelectAll();
            }
        }

        public void OnOkClick(object sender, RoutedEventArgs e)
        {
            // The password is copied only on OK, because PasswordBox.Password cannot be data-bound
            // in WPF. After Cancel, UserPassword keeps its earlier value.
            UserPassword = UserPasswordBox.Password;
            ModalResult = true;
            Close();
        }

        public void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ModalResult = false;
            Close();
        }
        /// <summary>
        /// The button-state check matters because DragMove throws if the left button is not
        /// pressed.
        /// </summary>
        public void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            // On load, the first user is preselected and its name is copied once into UserName.
            if (Users != null && Users.Count > 0)
            {
                SelectedUser = Users.First();
                UserName = SelectedUser.UserName;
            }
        }

        String userName;
        List<UserModel> users;
        UserModel selectedUser;
    }
}
