/*
 * Modal window that lists wall connections and lets the user pick one or remove one. After it
 * closes, the choice is read from SelectedConnection and ModalResult. The constructor deduplicates
 * the input into an observable list, clears every item's IsSelected flag and binds the window to
 * itself. A single click on a row runs SelectConnection, which marks only that row as selected. A
 * double click goes through ApplyConnection to OnConnectClick, which takes the first marked row
 * and closes the window. Setting SelectedConnection keeps IsConnectionSelected in step, so
 * bindings on that flag follow the selection.
 */
using System.Linq;
using System.Windows;
using System.ComponentModel;
using LandaLix.Models;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace LandaLix
{
	public partial class ConnectionsListDialog : Window, INotifyPropertyChanged
	{
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName = "") {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        private ObservableCollection<WallConnectionModel> connectionsList;
        public ObservableCollection<WallConnectionModel> ConnectionsList
        {
            get { return connectionsList; }
            set
            {
                if (connectionsList != value)
                {
                    connectionsList = value;
                    
                    NotifyPropertyChanged("ConnectionsList");
                }
            }
        }

        private bool isConnectionSelected;
        public bool IsConnectionSelected
        {
            get { return isConnectionSelected; }
            set
            {
                if (isConnectionSelected != value)
                {
                    isConnectionSelected = value;
                    
                    NotifyPropertyChanged("IsConnectionSelected");
                }
            }
        }

        private WallConnectionModel selectedConnection;
        public WallConnectionModel SelectedConnection
        {
		    get { return selectedConnection; }
		    private set
            {
                selectedConnection = value;
				
                // Derived flag that is true exactly when a connection is held; its setter raises a
                // notification only when the value changes.
                IsConnectionSelected = selectedConnection != null;
            }
        }

        public bool ModalResult { get; private set; }

        //---------------------------------------------------

        public ConnectionsListDialog(IEnumerable<WallConnectionModel> connectionsList)
		{
		    InitializeComponent();
		    
            // Distinct drops repeats according to the model's own equality, so a connection passed
            // twice is listed once.
            this.ConnectionsList = new ObservableCollection<WallConnectionModel>(connectionsList.Distinct());
		    foreach (var item in this.ConnectionsList)
		    {
		        // Clears flags left over from earlier use, so OnConnectClick and OnRemoveClick
		        // only see rows the user marks in this dialog.
		        item.IsSelected = false;
		    }

            this.DataContext = this;
		}

		//---------------------------------------------------

        public void OnConnectClick(object sender, RoutedEventArgs e)
        {
			// If no row is marked, FirstOrDefault yields null, so SelectedConnection becomes null
			// while ModalResult is still set to true.
			this.SelectedConnection = this.ConnectionsList.Where(item => item.IsSelected).FirstOrDefault();
			
            this.ModalResult = true;
            this.Close();
        }

        public void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = this.ConnectionsList.Where(item => item.IsSelected).FirstOrDefault();
            if (selectedItem != null)
            {
                if (MessageBox.Show("Remove selected connection?", "Warning",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // The ObservableCollection updates the bound list at once. Clearing
                    // SelectedConnection also sets IsConnectionSelected to false.
                    this.ConnectionsList.Remove(selectedItem);
                    
                    this.SelectedConnection = null;
                }
            }
        }

		//---------------------------------------------------
		
        public void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.ModalResult = false;
			this.Close();
		}
		
		//---------------------------------------------------
		
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void SelectConnection(WallConnectionModel connection)
        {
            // Cleared first, so a null argument, or a connection that is not in the list, leaves
            // nothing selected.
            this.SelectedConnection = null;

			if (connection != null)
			{
				foreach (var item in this.ConnectionsList)
				{
					// Every row's flag is rewritten, so at most the one matching row stays marked.
					item.IsSelected = (item == connection);
					
					if (item.IsSelected)
					{
					    this.SelectedConnection = item;
					}
				}
			}
		}

        private void ApplyConnection()
        {
            // Passes null event args; OnConnectClick reads neither argument.
            this.OnConnectClick(this, null);
        }

        public void OnListMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each row element carries its connection as DataContext; the cast relies on the
            // sender being a FrameworkElement bound to a WallConnectionModel.
            var item = (WallConnectionModel)(sender as FrameworkElement).DataContext;
			
            // A ClickCount of 1 selects and 2 connects; higher counts from rapid clicking match
            // neither case and do nothing.
            switch(e.ClickCount)
			{
			    case 1:
                    SelectConnection(item);
                break;
					
			    case 2:
                    ApplyConnection();
                break;
			}
        }
	}
}
