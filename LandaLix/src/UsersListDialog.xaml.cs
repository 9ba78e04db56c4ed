/*
 * Lets a user pick, add, rename and delete application users in a window that is its own
 * DataContext. SetUsers turns stored records into UserModel entries. It decrypts each password and
 * uses a marker inside it to set the admin flag, and it hands each entry SelectUser as its click
 * handler. SelectUser copies the chosen entry into the bound edit fields and the password box, and
 * the add, save and delete handlers work from those fields once IsDataCorrect passes. OK and
 * Cancel set ModalResult before closing, so it can be read after the window has closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using LandaLix.Models;

namespace LandaLix
{
	public partial class UsersListDialog : Window, INotifyPropertyChanged
	{
		private string userName;
		private bool isAdmin;
		private bool isNotAdmin;
		private bool isAdminMode;
		private ObservableCollection<UserModel> users;
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged for the calling property's name, which refreshes the bindings of
		/// this window.
		/// </summary>
		public void NotifyPropertyChanged([CallerMemberName] string propertyName = "") 
        { 
            if (PropertyChanged != null) 
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); 
        }
		public UsersListDialog(bool isAdminMode)
		{
			this.InitializeComponent();
			IsAdminMode = isAdminMode;
			// Set last, so the first binding pass reads the mode already assigned above.
			this.DataContext = this;
		}
		/// <summary>
		/// Replaces the whole list, so every earlier entry and its selection are dropped. Each
		/// decrypted password is cut at the first occurrence of the marker, and a record whose
		/// password holds the marker becomes an admin. For example, pass followed by the marker
		/// gives password pass and IsAdmin true, while plain pass gives IsAdmin false.
		/// </summary>
		public void SetUsers(IEnumerable<UserData> usersData)
		{
			Users = new ObservableCollection<UserModel>();
			foreach(UserData userData in usersData)
			{
				string userPwd = Encryptor.DecryptString(userData.Passsword, Encryptor.Password);
        		int pwdEndIndex = userPwd.IndexOf("_N_i_M_d_A");
        		if(pwdEndIndex >= 0)
        			userPwd = userPwd.Remove(pwdEndIndex);
				UserModel userModel = new UserModel(userData.Name, userPwd);
				userModel.IsAdmin = pwdEndIndex >= 0;
				// Entries loaded here get the same click handler as entries made by
				// OnAddUserClick.
				userModel.UserClickHandler = new MenuItemClickDelegate(SelectUser);
				Users.Add(userModel);
			}
		}
		public string UserName
        {
            get 
            { 
                return this.userName; 
            }
            set 
            {
                if (this.userName != value)
                { 
                    this.userName = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		/// <summary>
		/// Only this class sets it: it is filled from the selected entry, or from the password box
		/// when adding or saving.
		/// </summary>
		public string UserPassword{get; private set;}
		/// <summary>
		/// IsNotAdmin follows only changes of IsAdmin; setting IsNotAdmin itself does not touch
		/// IsAdmin.
		/// </summary>
		public bool IsAdmin
        {
            get 
            { 
                return this.isAdmin; 
            }
            set 
            {
                if (this.isAdmin != value)
                { 
                    this.isAdmin = value; 
                    NotifyPropertyChanged(); 
                    IsNotAdmin = !IsAdmin;
                } 
            }
        }
        public bool IsNotAdmin
        {
            get 
            { 
                return this.isNotAdmin; 
            }
            set 
            {
                if (this.isNotAdmin != value)
                { 
                    this.isNotAdmin = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		public bool IsAdminMode
        {
            get 
            { 
                return this.isAdminMode; 
            }
            set 
            {
                if (this.isAdminMode != value)
                { 
                    this.isAdminMode = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		public ObservableCollection<UserModel> Users
        {
            get 
            { 
                return this.users; 
            }
            set 
            {
                if (this.users != value)
                { 
                    this.users = value; 
                    NotifyPropertyChanged(); 
                } 
            }
        }
		/// <summary>
		/// Null until a user is selected, and null again after a delete.
		/// </summary>
		public UserModel SelectedUser{get; private set;}
		/// <summary>
		/// True only after OK; Cancel and any other way of closing leave it false.
		/// </summary>
		public bool ModalResult{get; private set;}
		public void OnOkClick(object sender, RoutedEventArgs e)
		{
			this.ModalResult = true;
			this.Close();
		}
		public void OnCancelClick(object sender, RoutedEventArgs e)
		{
			this.ModalResult = false;
			this.Close();
		}
		/// <summary>
		/// Marks every entry whose name equals name as selected and clears the others. The edit
		/// fields take the data of the matching entry, or of the last one if names repeat. With no
		/// match, all marks are cleared and SelectedUser and the fields stay as they were. The
		/// password box is written directly because PasswordBox.Password can not be bound.
		/// </summary>
		public void SelectUser(string name)
		{
			foreach(UserModel userModel in Users)
			{
				userModel.IsSelected = userModel.UserName == name;
				if(userModel.IsSelected)
				{
					SelectedUser = userModel;
					UserName = SelectedUser.UserName;
					UserPassword = SelectedUser.UserPassword;
					UserPasswordBox.Password = UserPassword;
					IsAdmin = SelectedUser.IsAdmin;
				}
			}
		}
		/// <summary>
		/// Shows a warning and focuses the box at fault on the first failed check. With save set,
		/// the selected user is left out of the duplicate-name check, so it can be saved under its
		/// own unchanged name. Names compare with ==, so the check is case-sensitive.
		/// </summary>
		private bool IsDataCorrect(bool save = false)
		{
			if(string.IsNullOrEmpty(UserName))
			{
				MessageBox.Show(
	                "User name can not be empty!",
	                "Warning",
	                MessageBoxButton.OK,
	                MessageBoxImage.Warning
	            );
	            UserNameBox.Focus();
				return false;
			}
			// Example: with entries Ann and Bob and Bob selected, saving under the name Bob
			// passes, adding a new Bob fails, and saving under Ann fails.
			if(Users.Where((UserModel item) =>
				{
					return item.UserName == UserName && (!save || item != SelectedUser);
				}).Count() > 0)
			{
				MessageBox.Show(
	                "This name already exists!",
	                "Warning",
	                MessageBoxButton.OK,
	                MessageBoxImage.Warning
	            );
	            UserNameBox.Focus();
	            UserNameBox.SelectAll();
				return false;
			}
			if(string.IsNullOrEmpty(UserPasswordBox.Password))
			{
				MessageBox.Show(
	                "User password can not be empty!",
	                "Warning",
	                MessageBoxButton.OK,
	                MessageBoxImage.Warning
	            );
	            UserPasswordBox.Focus();
				return false;
			}
			// The marker that flags an administrator in the stored password can not be part of a
			// password, or the saved user would become an administrator.
			if(UserPasswordBox.Password.Contains("_N_i_M_d_A"))
			{
				MessageBox.Show(
	                "This password can not be used!",
	                "Warning",
	                MessageBoxButton.OK,
	                MessageBoxImage.Warning
	            );
	            UserPasswordBox.Focus();
				return false;
			}
			return true;
		}
		/// <summary>
		/// Inserts the new entry at the top, then selects it by name, which copies its data back
		/// into the fields and the password box.
		/// </summary>
		public void OnAddUserClick(object sender, RoutedEventArgs e)
		{
			if(!IsDataCorrect())
				return;
			UserPassword = UserPasswordBox.Password;
			UserModel newUser = new UserModel(UserName, UserPassword);
			newUser.IsAdmin = IsAdmin;
			newUser.UserClickHandler = new MenuItemClickDelegate(SelectUser);
			Users.Insert(0, newUser);
			SelectUser(UserName);
		}
		public void OnSaveUserClick(object sender, RoutedEventArgs e)
		{
			if(SelectedUser == null)
				return;
			// The data check runs only after Yes, so a No leaves both the entry and the fields
			// untouched, and a failed check after Yes changes nothing either.
			if(MessageBox.Show(
                "Do you really want to change the name and the password of selected user?", 
                "Warning",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning
            ) == MessageBoxResult.Yes)
			{
				if(!IsDataCorrect(true))
					return;
				UserPassword = UserPasswordBox.Password;
				SelectedUser.UserName = UserName;
				SelectedUser.UserPassword = UserPassword;
				SelectedUser.IsAdmin = IsAdmin;
			}
		}
		public void OnDeleteUserClick(object sender, RoutedEventArgs e)
		{
			if(SelectedUser == null)
				return;
			// Only the entry named Administrator that also has the admin flag is protected; a
			// non-admin entry with that name can be deleted.
			if(SelectedUser.UserName == "Administrator" && SelectedUser.IsAdmin)
			{
				MessageBox.Show(
	                "Can not delete administrator of application",
	                "Warning",
	                MessageBoxButton.OK,
	                MessageBoxImage.Warning
	            );
				return;
			}
			if(MessageBox.Show(
                "Do you really want to delete selected user?", 
                "Warning",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning
            ) == MessageBoxResult.Yes)
			{
				// After removal, the selection and the edit fields are cleared, so save and delete
				// have no target until another user is picked.
				Users.Remove(SelectedUser);
				SelectedUser = null;
				UserName = string.Empty;
				UserPassword = string.Empty;
				UserPasswordBox.Password = string.Empty;
			}
		}
		public void OnUserMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			((sender as FrameworkElement).DataContext as UserModel).OnMouseLeftButtonDown(sender, e);
		}
		/// <summary>
		/// DragMove works only while the left button is down, so the check keeps it from throwing.
		/// </summary>
		public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
	}
}
