/*
 * Bindable record of one user account: a name, a password string, an MD5 byte array, admin and
 * selection flags, and a click delegate that reports the user name. The name, password and flag
 * setters raise change notifications only when the value differs. PasswordMD5 is an auto-property,
 * so it raises none and stays null until a caller sets it.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace LandaLix.Models
{
    public class UserModel : BaseViewModel
    {
        private string userName;
        private string userPassword;
        private bool isAdmin;
        private bool isSelected;

        /// <summary>
        /// Uses the menu click delegate type and is called with UserName, so handlers identify the
        /// user by name rather than by object.
        /// </summary>
        public MenuItemClickDelegate UserClickHandler;

        // name of the user
        public string UserName
        {
            get { return userName; }
            set
            {
                if(userName != value)
                {
                    userName = value;
                    NotifyPropertyChanged("UserName");
                }
            }
        }

        //plain text user password
        public string UserPassword
        {
            get { return userPassword; }
            set
            {
                if(userPassword != value)
                {
                    userPassword = value;
                    NotifyPropertyChanged("UserPassword");
                }
            }
        }

        // password after md5() hash calculation
        public byte[] PasswordMD5 { get; set; }

        // flag indicating whether this user is adminostrator
        public bool IsAdmin
        {
            get { return isAdmin; }
            set
            {
                if(isAdmin != value)
                {
                    isAdmin = value;
                    NotifyPropertyChanged("IsAdmin");
                }
            }
        }

        //flag indicating whether this use ris selected
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if(isSelected != value)
                {
                    isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        // constructor
        public UserModel(string userName, string userPassword)
        {
            // The constructor leaves PasswordMD5 null and IsSelected false; setting IsAdmin to
            // false matches the field default, so that line raises no notification.
            UserName = userName;
            UserPassword = userPassword;
            IsAdmin = false;
        }

        // mouse click handler
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks are ignored when no handler has been assigned.
            if (UserClickHandler != null)
                UserClickHandler(UserName);
        }
    }
}
