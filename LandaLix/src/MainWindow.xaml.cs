/*
 * Main window of a video-wall controller. After a login dialog, it rebuilds the saved wall
 * connections from Configurator.ConfigurationData, shows the layouts of the active wall, and runs
 * a background scheduler that applies layouts at set times. The window is its own DataContext, and
 * its properties raise PropertyChanged for the XAML bindings. Choosing a wall flows through
 * ActiveWallIndex to ActiveWallConnection to LoadLayouts, so Layouts follows the active
 * connection. Dialog handlers pause the scheduler while open, and on closing the walls, users and
 * layouts are written back and saved to disk.
 */
using LandaLix.Controls;
using LandaLix.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using Size = System.Drawing.Size;

namespace LandaLix
{
  public partial class MainWindow : Window, INotifyPropertyChanged
  {
    private bool isWindowMaximized;
    private MainMenuModel mainMenu;
    private bool isDraggedVideoInputVisible;
    private Thickness draggedVideoInputPosition;
    private InputModel draggedVideoInput;
    private WallCollectionModel wallsCollection;
    private int activeWallIndex;
    private WallConnectionModel activeWallConnection;
    private ResolutionModel activeResolution;
    /// <summary>
    /// Starts as an empty collection, so bindings and LoadTasks have something to read when no wall
    /// has been restored.
    /// </summary>
    private ObservableCollection<LayoutModel> layouts = new ObservableCollection<LayoutModel>();
    private LayoutModel selectedLayout;
    private string layoutName;
    /// <summary>
    /// Stays null until StartScheduler runs after a successful login, and OnClosing uses that to
    /// decide whether anything is saved.
    /// </summary>
    private BackgroundWorker schedulerWorker;
    private string debugText = "Hello";

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Copies the handler to a local so an unsubscribe between the null check and the call cannot
    /// leave it null.
    /// </summary>
    public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    public bool IsWindowMaximized
    {
      get => this.isWindowMaximized;
      set
      {
        if (this.isWindowMaximized == value)
          return;
        this.isWindowMaximized = value;
        this.NotifyPropertyChanged(nameof (IsWindowMaximized));
      }
    }

    public MainMenuModel MainMenu
    {
      get => this.mainMenu;
      set
      {
        if (this.mainMenu == value)
          return;
        this.mainMenu = value;
        this.NotifyPropertyChanged(nameof (MainMenu));
      }
    }

    public bool IsDraggedVideoInputVisible
    {
      get => this.isDraggedVideoInputVisible;
      set
      {
        if (this.isDraggedVideoInputVisible == value)
          return;
        this.isDraggedVideoInputVisible = value;
        this.NotifyPropertyChanged(nameof (IsDraggedVideoInputVisible));
      }
    }

    public Thickness DraggedVideoInputPosition
    {
      get => this.draggedVideoInputPosition;
      set
      {
        if (this.draggedVideoInputPosition == value)
          return;
        this.draggedVideoInputPosition = value;
        this.NotifyPropertyChanged(nameof (DraggedVideoInputPosition));
      }
    }

    public InputModel DraggedVideoInput
    {
      get => this.draggedVideoInput;
      set
      {
        if (this.draggedVideoInput == value)
          return;
        this.draggedVideoInput = value;
        this.NotifyPropertyChanged(nameof (DraggedVideoInput));
      }
    }

    public InputModel ActiveVideoInput { get; private set; }

    public WallCollectionModel WallsCollection
    {
      get => this.wallsCollection;
      private set
      {
        if (this.wallsCollection == value)
          return;
        this.wallsCollection = value;
        this.NotifyPropertyChanged(nameof (WallsCollection));
      }
    }

    public int ActiveWallIndex
    {
      get => this.activeWallIndex;
      set
      {
        if (this.activeWallIndex == value)
          return;
        this.activeWallIndex = value;
        this.NotifyPropertyChanged(nameof (ActiveWallIndex));
        // A negative index clears the active connection. Otherwise it must be a valid index into
        // ActiveItems, and setting ActiveWallConnection then reloads Layouts.
        this.ActiveWallConnection = this.ActiveWallIndex >= 0 ? this.WallsCollection.ActiveItems[this.ActiveWallIndex] : null;
      }
    }

    public WallConnectionModel ActiveWallConnection
    {
      get => this.activeWallConnection;
      set
      {
        if (this.activeWallConnection == value)
          return;
        this.activeWallConnection = value;
        this.NotifyPropertyChanged(nameof (ActiveWallConnection));
        // Clearing to null skips LoadLayouts and leaves Layouts untouched, so
        // ConnectionClosedHandler clears them itself.
        if (this.ActiveWallConnection == null)
          return;
        this.LoadLayouts();
      }
    }

    public ResolutionModel ActiveResolution
    {
      get => this.activeResolution;
      set
      {
        if (this.activeResolution == value)
          return;
        this.activeResolution = value;
        this.NotifyPropertyChanged(nameof (ActiveResolution));
      }
    }

    public ObservableCollection<LayoutModel> Layouts
    {
      get => this.layouts;
      set
      {
        if (this.layouts == value)
          return;
        this.layouts = value;
        this.NotifyPropertyChanged(nameof (Layouts));
      }
    }

    public LayoutModel SelectedLayout
    {
      get => this.selectedLayout;
      set
      {
        if (this.selectedLayout == value)
          return;
        this.selectedLayout = value;
        this.NotifyPropertyChanged(nameof (SelectedLayout));
      }
    }

    public string LayoutName
    {
      get => this.layoutName;
      set
      {
        if (this.layoutName == value)
          return;
        this.layoutName = value;
        this.NotifyPropertyChanged(nameof (LayoutName));
      }
    }

    public string CurrentUserName { get; private set; }

    /// <summary>
    /// Set only by TryToAuthorize, and checked by the video wall, users and scheduler menu
    /// handlers.
    /// </summary>
    public bool IsAdminMode { get; private set; }

    /// <summary>
    /// Written on the UI thread around dialogs and read by the scheduler worker on every pass.
    /// </summary>
    private bool IsSchedulerPaused { get; set; }

    /// <summary>
    /// Replaced as a whole by LoadTasks and SetSchedules, and iterated by the scheduler worker.
    /// </summary>
    private List<TaskModel> Tasks { get; set; }

    public string DebugText
    {
      get => this.debugText;
      private set
      {
        if (this.debugText == value)
          return;
        this.debugText = value;
        this.NotifyPropertyChanged(nameof (DebugText));
      }
    }

    public MainWindow()
    {
      this.InitializeComponent();
      Console.WriteLine("Loading configuration...");
      // On failure only the message box is shown, and ActiveResolution and DataContext stay unset.
      if (!Configurator.LoadConfiguration(Configurator.ConfigFileName))
      {
        MessageBox.Show("Configuration file is corrupted!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
      }
      else
      {
        Console.WriteLine("Done");
        // The first resolution flagged IsDefault becomes the starting ActiveResolution.
        ResolutionData resolutionData = Configurator.ConfigurationData.Resolutions.Where(item => item.IsDefault).FirstOrDefault();
        this.ActiveResolution = new ResolutionModel(resolutionData.Width, resolutionData.Height);
        this.DataContext = this;
      }
    }

    public void OnLoaded(object sender, RoutedEventArgs e)
    {
      // A cancelled login closes the window before the scheduler exists, so OnClosing returns
      // without saving.
      if (this.TryToAuthorize())
      {
        this.MainMenu = new MainMenuModel();
        this.MainMenu.AddItem("SetExistingConnection", "CONNECTIONS", "Show existing connection", "001b.png", false, new MenuItemClickDelegate(this.SetExistingConnection));
        this.MainMenu.AddItem("CreateConnection", "CONNECT", "Create and set connection", "002.png", false, new MenuItemClickDelegate(this.CreateAndSetNewConnection));
        this.MainMenu.AddItem("VideoWall", "SETTINGS", "Change videowall settings", "005.png", false, new MenuItemClickDelegate(this.SetVideoWallParameters));
        this.MainMenu.AddItem("Users", "USERS", "Manage users", "007.png", false, new MenuItemClickDelegate(this.SetUsersParameters));
        this.MainMenu.AddItem("Scheduler", "SCHEDULER", "Manage schedule", "008.png", false, new MenuItemClickDelegate(this.SetSchedules));
        // The collection must exist before RestoreConnections. LoadTasks must follow
        // RestoreConnections because it checks names against Layouts, which by then belong to the
        // last restored wall. StartScheduler must come last so the worker finds Tasks filled.
        this.WallsCollection = new WallCollectionModel();
        this.WallsCollection.ConnectionClosed = new Action(this.ConnectionClosedHandler);
        this.RestoreConnections();
        this.LoadTasks();
        this.StartScheduler();
      }
      else
        this.Close();
    }

    /// <summary>
    /// Repeats the login dialog until the user cancels, declines a retry, or gives a matching
    /// password. It returns true only in that last case, and it sets CurrentUserName and
    /// IsAdminMode.
    /// </summary>
    private bool TryToAuthorize()
    {
      bool isAuthorized = false;
      this.CurrentUserName = string.Empty;
      while (true)
      {
        UserEnterDialog userEnterDialog = new UserEnterDialog(Configurator.ConfigurationData.Users);
        userEnterDialog.Owner = this;
        userEnterDialog.ShowDialog();
        if (!userEnterDialog.ModalResult)
          break;
        this.CurrentUserName = userEnterDialog.SelectedUser.UserName;
        // The dialog's selected UserName is matched against the stored Name, and a miss offers
        // another attempt.
        UserData userData = Configurator.ConfigurationData.Users.Where(item => item.Name == this.CurrentUserName).FirstOrDefault();
        if (userData == null)
        {
          if (MessageBox.Show("This user doen't exists! Try again?", "Error", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            break;
          continue;
        }
        // The stored password is decrypted with Encryptor's shared key. Remove drops the marker
        // and everything after it, so an admin's entry compares as the plain password.
        string password = Encryptor.DecryptString(userData.Passsword, Encryptor.Password);
        int markerIndex = password.IndexOf("_N_i_M_d_A");
        if (markerIndex >= 0)
          password = password.Remove(markerIndex);
        if (password != userEnterDialog.UserPassword)
        {
          if (MessageBox.Show("Wrong password! Try with other?", "Error", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            break;
          continue;
        }
        // Admin rights depend only on whether the marker that SetUsersParameters appends for
        // admins was found.
        this.IsAdminMode = markerIndex >= 0;
        isAuthorized = true;
        break;
      }
      return isAuthorized;
    }

    /// <summary>
    /// Turns each saved WallConnectionData into a connection and activates it in turn. The last one
    /// restored ends up active.
    /// </summary>
    private void RestoreConnections()
    {
      Size screenResolution = new Size(Configurator.ConfigurationData.ScreenWidth, Configurator.ConfigurationData.ScreenHeight);
      foreach (WallConnectionData wallConnection in Configurator.ConfigurationData.WallConnections)
      {
        // Walls are sized to the tab area's width minus 160 and its full height. The same
        // subtraction is used everywhere a wall is built or resized.
        WallConnectionModel wallConnectionModel = new WallConnectionModel(screenResolution, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, wallConnection.InputsCount, wallConnection.ColumnsCount, wallConnection.RowsCount, wallConnection.CBDCardIndex, wallConnection.CBDInputIndex, wallConnection.Name, wallConnection.NetIP, wallConnection.NetPort, wallConnection.ComName, wallConnection.ComRate);
        // The stored colour string is parsed by WPF's BrushConverter, and the as-cast gives null
        // if the result is not a SolidColorBrush.
        wallConnectionModel.WallColor = new BrushConverter().ConvertFromString(wallConnection.BrushColor) as SolidColorBrush;
        wallConnectionModel.WallData.Layouts = new List<LayoutModel>(wallConnection.Layouts);
        wallConnectionModel.WallData.CBDModeActive = wallConnection.CBDModeActive;
        // Click and double-click handlers are attached afresh to each restored layout so selecting
        // and applying them work.
        foreach (LayoutModel layout in wallConnectionModel.WallData.Layouts)
        {
          layout.LayoutClickHandler = new MenuItemClickDelegate(this.SelectLayout);
          layout.LayoutDoubleClickHandler = new MenuItemClickDelegate(this.ApplyLayoutManually);
        }
        // SetConnection uses only this model's WallData and WallColor, or reuses an open
        // connection with the same IP, so the temporary model is disposed first.
        wallConnectionModel.Dispose();
        this.SetConnection(wallConnectionModel);
      }
    }

    /// <summary>
    /// Builds a new collection from the active connection's list. The two lists hold the same
    /// LayoutModel objects but are separate, so adding or deleting a layout must touch both. It
    /// needs a non-null ActiveWallConnection.
    /// </summary>
    private void LoadLayouts()
    {
      this.Layouts = new ObservableCollection<LayoutModel>();
      if (this.ActiveWallConnection.WallData.Layouts == null)
        return;
      this.ActiveWallConnection.WallData.Layouts.ForEach(layout => this.Layouts.Add(layout));
    }

    private void LoadTasks()
    {
      this.Tasks = new List<TaskModel>();
      foreach (TaskData taskData in Configurator.ConfigurationData.Tasks)
      {
        // A task whose layout is not among the current Layouts gets an empty layout name. Layouts
        // cannot be added or saved with an empty name, so the scheduler then finds no match for
        // it.
        string layoutName = this.Layouts.Where(item => item.Name == taskData.LayoutName).Count() > 0 ? taskData.LayoutName : string.Empty;
        TaskModel taskModel = new TaskModel(taskData.Name, layoutName, taskData.BeginTime, taskData.EndTime);
        this.Tasks.Add(taskModel);
      }
    }

    private void StartScheduler()
    {
      this.schedulerWorker = new BackgroundWorker();
      this.schedulerWorker.DoWork += new DoWorkEventHandler(this.schedulerWorker_DoWork);
      // Cancellation is enabled so OnClosing can stop the loop with CancelAsync.
      this.schedulerWorker.WorkerSupportsCancellation = true;
      this.schedulerWorker.RunWorkerAsync();
    }

    /// <summary>
    /// Runs on the worker thread and loops until cancellation is requested. While not paused, it
    /// checks every task against the current time on each pass.
    /// </summary>
    private void schedulerWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      BackgroundWorker backgroundWorker = sender as BackgroundWorker;
      while (true)
      {
        if (backgroundWorker.CancellationPending)
        {
          e.Cancel = true;
          break;
        }
        if (!this.IsSchedulerPaused)
        {
          foreach (TaskModel task in this.Tasks)
          {
            // The current time as minutes since midnight. For example, 12:00 gives 720.
            int minutes = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
            // Both the date range and the daily window must hold, and both ends are inclusive. A
            // task from 08:30 to 17:00 gives 510 to 1020, so at 720 it is active on any day within
            // its dates.
            if (task.BeginTime.Date <= DateTime.Now.Date && task.EndTime.Date >= DateTime.Now.Date && minutes >= task.BeginTime.Hour * 60 + task.BeginTime.Minute && minutes <= task.EndTime.Hour * 60 + task.EndTime.Minute)
            {
              // IsRunning makes a task fire once each time it enters its window, and leaving the
              // window resets it.
              if (!task.IsRunning)
              {
                // Invoke blocks the worker until the UI thread has run this. SelectLayout comes
                // first because ApplyLayout rebuilds from SelectedLayout rather than from the
                // name.
                this.Dispatcher.Invoke(() =>
                {
                  if (!this.Layouts.Any(item => item.Name == task.LayoutName))
                    return;
                  this.SelectLayout(task.LayoutName);
                  this.ApplyLayout(task.LayoutName, true);
                });
                // Set even when no layout matched, so such a task is not retried until its window
                // ends.
                task.IsRunning = true;
              }
            }
            else
              task.IsRunning = false;
          }
        }
      }
    }

    /// <summary>
    /// Stores the overlay flag in WallData, rebuilds the inputs with ChangeVideoInput as their
    /// click callback, and makes the first input active. Callers then pass that input's Id to
    /// SetVideoInputIndex.
    /// </summary>
    private void UpdateVideoInputs(bool isOverlayModeActive)
    {
      if (this.ActiveWallConnection == null)
        return;
      this.ActiveWallConnection.WallData.CBDModeActive = isOverlayModeActive;
      this.ActiveWallConnection.UpdateVideoInputs(new InputClickDelegate(this.ChangeVideoInput));
      this.ActiveVideoInput = this.ActiveWallConnection.VideoInputs.First();
    }

    public void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Every active wall is resized, not only the visible one, using the same width minus 160
      // rule.
      foreach (WallConnectionModel activeItem in this.WallsCollection.ActiveItems)
        activeItem.ResizeWall(this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight);
    }

    public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // WPF's DragMove throws if the left button is not down, hence the check.
      if (e.LeftButton != MouseButtonState.Pressed)
        return;
      this.DragMove();
    }

    /// <summary>
    /// Lets the user prune and pick from the known connections while the scheduler is paused.
    /// </summary>
    private void SetExistingConnection(string id)
    {
      this.IsSchedulerPaused = true;
      ConnectionsListDialog connectionsListDialog = new ConnectionsListDialog(this.WallsCollection.Items);
      connectionsListDialog.Owner = this;
      connectionsListDialog.ShowDialog();
      // Runs whatever the dialog result, and removes every connection whose Name is missing from
      // the dialog's list. The loop goes backwards so RemoveAt never shifts entries not yet
      // visited.
      for (int index = this.WallsCollection.Items.Count - 1; index >= 0; --index)
      {
        if (connectionsListDialog.ConnectionsList.Where(item => item.Name == this.WallsCollection.Items[index].Name).FirstOrDefault() == null)
          this.WallsCollection.Items.RemoveAt(index);
      }
      this.WallsCollection.UpdateConnections();
      if (connectionsListDialog.ModalResult)
      {
        WallConnectionModel selectedConnection = connectionsListDialog.SelectedConnection;
        if (selectedConnection != null)
          this.SetConnection(selectedConnection);
      }
      this.IsSchedulerPaused = false;
    }

    private void CreateAndSetNewConnection(string id) => this.CreateVideoWallAndConnectToNet(id);

    /// <summary>
    /// After a close, the last active connection becomes current, or with none left everything is
    /// cleared. Setting the index afterwards finds the same object, so the connection setter
    /// returns early.
    /// </summary>
    private void ConnectionClosedHandler()
    {
      if (this.WallsCollection.HasConnections())
      {
        this.ActiveWallConnection = this.WallsCollection.ActiveItems.Last();
        this.ActiveWallIndex = this.WallsCollection.ActiveItems.Count - 1;
      }
      else
      {
        // Cleared here because setting the connection to null skips LoadLayouts.
        this.Layouts.Clear();
        this.ActiveWallConnection = null;
        this.ActiveWallIndex = -1;
      }
    }

    /// <summary>
    /// Either brings forward an already open connection with the same NetIP, or builds a new active
    /// connection from the given model's WallData.
    /// </summary>
    private void SetConnection(WallConnectionModel connectionModel)
    {
      Size screenResolution = new Size(Configurator.ConfigurationData.ScreenWidth, Configurator.ConfigurationData.ScreenHeight);
      WallConnectionModel connectionByNetAddress = this.WallsCollection.FindWallConnectionByNetAddress(connectionModel.WallData.NetIP);
      if (connectionByNetAddress != null)
      {
        this.ActiveWallConnection = connectionByNetAddress;
        this.ActiveWallIndex = this.WallsCollection.ActiveItems.IndexOf(this.ActiveWallConnection);
      }
      else
      {
        // Matches by reference, so only a model that is itself in Items is found.
        int index = this.WallsCollection.Items.FindIndex(item => item == connectionModel);
        this.ActiveWallConnection = this.WallsCollection.AddWallConnection(screenResolution, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, connectionModel.WallData);
        // The new connection takes the old model's slot, and the last entry of Items is removed.
        // This relies on AddWallConnection having put the new connection at the end.
        if (index >= 0)
        {
          this.WallsCollection.Items[index] = this.ActiveWallConnection;
          this.WallsCollection.Items.RemoveAt(this.WallsCollection.Items.Count - 1);
        }
        this.ActiveWallConnection.WallColor = connectionModel.WallColor;
        this.ActiveWallConnection.SetEditFieldSizePositionHandler(new EditFieldSizePositionDelegate(this.EditFieldSizePosition));
        this.ActiveWallConnection.IsActive = true;
        // The handler and IsActive are set before UpdateConnections, and the index is looked up
        // after it. Inputs are rebuilt with the saved overlay flag before the first input's Id is
        // sent to the wall.
        this.WallsCollection.UpdateConnections();
        this.UpdateVideoInputs(this.ActiveWallConnection.WallData.CBDModeActive);
        this.ActiveWallConnection.SetVideoInputIndex(this.ActiveVideoInput.Id);
        this.ActiveWallIndex = this.WallsCollection.ActiveItems.IndexOf(this.ActiveWallConnection);
      }
    }

    /// <summary>
    /// Shows the settings dialog until the user cancels, picks a new address, or declines to retry
    /// after choosing one that is already open.
    /// </summary>
    private void CreateVideoWallAndConnectToNet(string id)
    {
      while (true)
      {
        this.IsSchedulerPaused = true;
        SettingsDialog settingsDialog = new SettingsDialog(Configurator.ConfigurationData.DefaultComName, Configurator.ConfigurationData.DefaultComRate, Configurator.ConfigurationData.DefaultNetIP, Configurator.ConfigurationData.DefaultNetPort);
        settingsDialog.Owner = this;
        settingsDialog.ShowDialog();
        if (settingsDialog.ModalResult)
        {
          bool isNewConnection = true;
          bool repeat = false;
          // Duplicates are detected only by NetIP among the active connections. Yes sets repeat to
          // reopen the dialog, and No ends the loop.
          foreach (WallConnectionModel activeItem in this.WallsCollection.ActiveItems)
          {
            if (activeItem.WallData.NetIP == settingsDialog.SelectedNetIP)
            {
              isNewConnection = false;
              if (MessageBox.Show("Selected connection already exists. Try again?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
              {
                repeat = true;
                break;
              }
              this.IsSchedulerPaused = false;
              break;
            }
          }
          if (isNewConnection)
          {
            Size screenResolution = new Size(Configurator.ConfigurationData.ScreenWidth, Configurator.ConfigurationData.ScreenHeight);
            // Without a given name, the IP address is used as the connection name.
            string name = string.IsNullOrEmpty(settingsDialog.ConnectionName) ? settingsDialog.SelectedNetIP : settingsDialog.ConnectionName;
            // The counts come from the Default configuration values, both CBD indexes start at -1,
            // and the serial port name is null unless serial is enabled.
            this.ActiveWallConnection = this.WallsCollection.AddWallConnection(screenResolution, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, Configurator.ConfigurationData.DefaultInputsCount, Configurator.ConfigurationData.DefaultColumnsCount, Configurator.ConfigurationData.DefaultRowsCount, -1, -1, name, settingsDialog.SelectedNetIP, settingsDialog.SelectedNetPort, settingsDialog.IsSerialConnectionEnabled ? settingsDialog.SelectedPortName : null, settingsDialog.SelectedPortRate);
            this.ActiveWallConnection.SetEditFieldSizePositionHandler(new EditFieldSizePositionDelegate(this.EditFieldSizePosition));
            this.ActiveWallConnection.IsActive = true;
            this.ActiveWallConnection.WallColor = settingsDialog.SelectedColor.WallBrush;
            this.WallsCollection.UpdateConnections();
            this.UpdateVideoInputs(false);
            this.ActiveWallConnection.SetVideoInputIndex(this.ActiveVideoInput.Id);
            // Count minus one selects the last active item, which the code takes to be the
            // connection just added.
            this.ActiveWallIndex = this.WallsCollection.ActiveItems.Count - 1;
          }
          if (!repeat)
            break;
        }
        else
          break;
      }
      this.IsSchedulerPaused = false;
    }

    private void CreateVideoWallAndDisconnect()
    {
    }

    public void OnCloseWallClick(object sender, RoutedEventArgs e)
    {
      // The close button's DataContext identifies the wall. Only when no connections remain is the
      // active one cleared here.
      WallConnectionModel wallConnection = (sender as FrameworkElement).DataContext as WallConnectionModel;
      if (wallConnection == null)
        return;
      this.WallsCollection.RemoveWall(wallConnection);
      if (this.WallsCollection.HasConnections())
        return;
      this.ActiveWallConnection = null;
    }

    /// <summary>
    /// Admin-only. It does nothing without an active connection and keeps the scheduler paused
    /// while the dialog is open.
    /// </summary>
    private void SetVideoWallParameters(string id)
    {
      if (this.ActiveWallConnection == null)
        return;
      if (!this.IsAdminMode)
      {
        MessageBox.Show("You don't have permission to manage video wall parameters", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
      }
      else
      {
        this.IsSchedulerPaused = true;
        VideoWallDialog videoWallDialog = new VideoWallDialog(Configurator.ConfigurationData.Resolutions, this.ActiveResolution, this.ActiveWallConnection.WallData.RowsCount, this.ActiveWallConnection.WallData.ColumnsCount, this.ActiveWallConnection.WallData.InputsCount, this.ActiveWallConnection.WallData.CBDModeActive, this.ActiveWallConnection.WallData.CBDCardIndex, this.ActiveWallConnection.WallData.CBDInputIndex);
        videoWallDialog.DisplayWidth = this.ActiveWallConnection.WallModel.DeviceResolution.Width;
        videoWallDialog.DisplayHeight = this.ActiveWallConnection.WallModel.DeviceResolution.Height;
        videoWallDialog.Owner = this;
        videoWallDialog.ShowDialog();
        if (videoWallDialog.ModalResult)
        {
          // On OK, the wall model is rebuilt from the dialog's display size and counts, and the
          // edit handler and input index are set again because the model is new.
          Size screenResolution = new Size(videoWallDialog.DisplayWidth, videoWallDialog.DisplayHeight);
          this.ActiveWallConnection.CreateWallModel(screenResolution, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, videoWallDialog.InputsCount, videoWallDialog.ColumnsCount, videoWallDialog.RowsCount, videoWallDialog.CBDCardIndex, videoWallDialog.CBDInputIndex);
          this.ActiveWallConnection.SetEditFieldSizePositionHandler(new EditFieldSizePositionDelegate(this.EditFieldSizePosition));
          this.UpdateVideoInputs(videoWallDialog.IsOverlayMode);
          this.ActiveWallConnection.SetVideoInputIndex(this.ActiveVideoInput.Id);
        }
        else if (videoWallDialog.ResolutionChanged)
        {
          // Reached when the dialog closes without OK but reports a resolution change. The new
          // size is written into the configuration, and the wall is rescaled from the old to the
          // new resolution.
          Configurator.ConfigurationData.ScreenWidth = videoWallDialog.ActiveResolution.Width;
          Configurator.ConfigurationData.ScreenHeight = videoWallDialog.ActiveResolution.Height;
          // The old value is kept because SetResolution needs both resolutions and the property is
          // about to be replaced.
          ResolutionModel oldResolution = this.ActiveResolution;
          this.ActiveResolution = new ResolutionModel(videoWallDialog.ActiveResolution);
          this.ActiveWallConnection.WallModel.SetResolution(oldResolution, this.ActiveResolution, videoWallDialog.Resolutions.IndexOf(videoWallDialog.ActiveResolution));
        }
        this.IsSchedulerPaused = false;
      }
    }

    private void SetUsersParameters(string id)
    {
      if (!this.IsAdminMode)
      {
        MessageBox.Show("You don't have permission to manage users", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
      }
      else
      {
        this.IsSchedulerPaused = true;
        UsersListDialog usersListDialog = new UsersListDialog(this.IsAdminMode);
        usersListDialog.SetUsers(Configurator.ConfigurationData.Users);
        usersListDialog.Owner = this;
        usersListDialog.ShowDialog();
        // The user list is rebuilt from the dialog however it closed. An admin's password gets the
        // marker appended before encryption, which TryToAuthorize looks for.
        Configurator.ConfigurationData.Users.Clear();
        foreach (UserModel user in usersListDialog.Users)
          Configurator.ConfigurationData.Users.Add(new UserData(user.UserName, Encryptor.EncryptString(user.UserPassword + (user.IsAdmin ? "_N_i_M_d_A" : string.Empty), Encryptor.Password)));
        this.IsSchedulerPaused = false;
      }
    }

    private void SetSchedules(string id)
    {
      if (!this.IsAdminMode)
      {
        MessageBox.Show("You don't have permission to manage schedules", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
      }
      else
      {
        this.IsSchedulerPaused = true;
        SchedulesDialog schedulesDialog = new SchedulesDialog();
        schedulesDialog.SetTasks(this.Tasks, this.Layouts);
        schedulesDialog.Owner = this;
        schedulesDialog.ShowDialog();
        // The dialog's tasks replace both the scheduler's list and the configuration's list. The
        // worker sees them once the pause is lifted.
        this.Tasks = new List<TaskModel>(schedulesDialog.Tasks);
        Configurator.ConfigurationData.Tasks.Clear();
        foreach (TaskModel task in this.Tasks)
          Configurator.ConfigurationData.Tasks.Add(new TaskData(task.TaskName, task.LayoutName, task.BeginTime, task.EndTime));
        this.IsSchedulerPaused = false;
      }
    }

    /// <summary>
    /// Requires an active connection.
    /// </summary>
    private void EnableSound(string id) => this.ActiveWallConnection.WallModel.EnableSound();

    /// <summary>
    /// Handed to each wall through SetEditFieldSizePositionHandler. On OK it moves and then resizes
    /// the field before telling the wall that resizing is finished.
    /// </summary>
    private void EditFieldSizePosition(FieldModel field, int maxWidth, int maxHeight)
    {
      FieldSizePositionDialog sizePositionDialog = new FieldSizePositionDialog(field.Field, maxWidth, maxHeight);
      sizePositionDialog.Owner = this;
      sizePositionDialog.ShowDialog();
      if (!sizePositionDialog.ModalResult)
        return;
      this.ActiveWallConnection.WallModel.MoveOutputField(field, sizePositionDialog.PositionX, sizePositionDialog.PositionY);
      this.ActiveWallConnection.WallModel.ResizeOutputField(field, sizePositionDialog.SizeX, sizePositionDialog.SizeY);
      this.ActiveWallConnection.WallModel.ResizeFieldFinished(field);
    }

    private void ChangeVideoInput(InputModel input)
    {
      // Exactly the clicked input ends up selected, and its Id becomes the wall's input index.
      foreach (InputModel videoInput in this.ActiveWallConnection.VideoInputs)
      {
        videoInput.IsSelected = videoInput == input;
        if (videoInput.IsSelected)
          this.ActiveVideoInput = videoInput;
      }
      this.ActiveWallConnection.WallModel.VideoInputIndex = this.ActiveVideoInput.Id;
    }

    public void OnKeyDown(object sender, KeyEventArgs e)
    {
    }

    public void OnMinimizeClick(object sender, RoutedEventArgs e) => this.WindowState = WindowState.Minimized;

    public void OnMinMaxClick(object sender, RoutedEventArgs e)
    {
      // The flag is toggled first, and WindowState follows it.
      this.IsWindowMaximized = !this.IsWindowMaximized;
      this.WindowState = this.IsWindowMaximized ? WindowState.Maximized : WindowState.Normal;
    }

    public void OnCloseClick(object sender, RoutedEventArgs e) => this.Close();

    public void OnClosing(object sender, CancelEventArgs e)
    {
      // A null worker means login never succeeded, so nothing is written back.
      if (this.schedulerWorker == null)
        return;
      this.schedulerWorker.CancelAsync();
      // Active connections are disposed, and then every known connection's WallData, active or
      // not, replaces the saved wall list.
      foreach (WallConnectionModel activeItem in this.WallsCollection.ActiveItems)
        activeItem.Dispose();
      Configurator.ConfigurationData.WallConnections = new List<WallConnectionData>(this.WallsCollection.Items.Select(item => item.WallData));
      // Swaps the current user's entry with the first one. For example, with the user at index 2,
      // entries 0 and 2 change places, each rebuilt as a new UserData from name and encrypted
      // password.
      for (int index = 0; index < Configurator.ConfigurationData.Users.Count; ++index)
      {
        UserData user = Configurator.ConfigurationData.Users[index];
        if (user.Name == this.CurrentUserName)
        {
          UserData userData = new UserData(user.Name, user.Passsword);
          Configurator.ConfigurationData.Users[index] = new UserData(Configurator.ConfigurationData.Users[0].Name, Configurator.ConfigurationData.Users[0].Passsword);
          Configurator.ConfigurationData.Users[0] = userData;
          break;
        }
      }
      // The layouts go to LayoutsFileName under the roaming application data folder, and then the
      // whole configuration is saved.
      this.SaveLayouts(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Configurator.ConfigurationData.LayoutsFileName));
      Configurator.SaveConfiguration(Configurator.ConfigFileName);
    }

    /// <summary>
    /// These forward clicks to the item model found in the clicked element's DataContext.
    /// </summary>
    public void OnMenuItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ((sender as FrameworkElement).DataContext as MenuItemModel).OnMouseLeftButtonDown(sender, e);

    public void OnVideoInputMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ((sender as FrameworkElement).DataContext as InputModel).OnMouseLeftButtonDown(sender, e);

    public void OnLayoutMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ((sender as FrameworkElement).DataContext as LayoutModel).OnMouseLeftButtonDown(sender, e);

    public void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      ItemsControl itemsControl = sender as ItemsControl;
      // Hit-testing finds the element under the cursor, and its DataContext decides whether a
      // video input is being dragged.
      DependencyObject visualHit = VisualTreeHelper.HitTest(itemsControl, e.GetPosition(itemsControl)).VisualHit;
      try
      {
        this.DraggedVideoInput = (visualHit as FrameworkElement).DataContext as InputModel;
        if (this.DraggedVideoInput == null)
          return;
        this.IsDraggedVideoInputVisible = true;
        // DoDragDrop blocks until the drop ends, while OnDragOver and OnDrop run. The ghost is
        // hidden afterwards, and an InvalidOperationException from the drag is ignored.
        DragDrop.DoDragDrop(itemsControl, visualHit, DragDropEffects.Move);
        this.IsDraggedVideoInputVisible = false;
      }
      catch (InvalidOperationException)
      {
      }
    }

    public void OnDrop(object sender, DragEventArgs e)
    {
      this.IsDraggedVideoInputVisible = false;
      // The drop point is measured relative to the grid child named WallGridElement.
      WallGridControl child = VisualTreeManager.FindVisualChild<WallGridControl>(sender as DependencyObject, "WallGridElement");
      this.ActiveWallConnection.WallModel.DropVideoInput(e.GetPosition(child), this.DraggedVideoInput);
    }

    public void OnDragOver(object sender, DragEventArgs e)
    {
      if (!this.IsDraggedVideoInputVisible)
        return;
      Point position = e.GetPosition(this);
      // Offsets the ghost from the cursor. A cursor at (200, 100) gives a margin of (160, 84).
      this.DraggedVideoInputPosition = new Thickness(position.X - 40.0, position.Y - 16.0, 0.0, 0.0);
    }

    /// <summary>
    /// Saves only the active connection's layouts, and nothing at all when no connection is active.
    /// Its addressing values are copied into the configuration's top-level fields first.
    /// </summary>
    public void SaveLayouts(string fileName)
    {
      if (this.ActiveWallConnection == null)
        return;
      WallConnectionData wallData = this.ActiveWallConnection.WallData;
      Configurator.ConfigurationData.InputsCount = wallData.InputsCount;
      Configurator.ConfigurationData.NetIP = wallData.NetIP;
      Configurator.ConfigurationData.NetPort = wallData.NetPort;
      Configurator.ConfigurationData.CBDCardIndex = wallData.CBDCardIndex;
      XmlSerializer xmlSerializer = new XmlSerializer(typeof (ObservableCollection<LayoutModel>));
      foreach (LayoutModel layout in this.Layouts)
      {
        // Each layout gets a clear-all command sized by the active wall's columns and rows.
        layout.WallModel.DeactivationCommand = WallGridModel.GetClearAllCommandForWall(this.ActiveWallConnection.WallModel.ColumnsCount, this.ActiveWallConnection.WallModel.RowsCount);
        foreach (FieldModel output in layout.WallModel.Outputs)
        {
          List<byte> deactivationCommand;
          byte[] switchCommand = WallGridModel.GetLinearSwitchCommandForField(output, output.VideoInputIndex, layout.WallModel.ColumnsCount, layout.WallModel.DeviceResolutionWidth, layout.WallModel.DeviceResolutionHeight);
          byte[] outputCommand = WallGridModel.GetLinearOutputCommandForField(output, out deactivationCommand, layout.WallModel.ColumnsCount, layout.WallModel.DeviceResolutionWidth, layout.WallModel.DeviceResolutionHeight);
          // The activation bytes are the switch command followed by the output command. The
          // deactivation bytes come from the out list filled by the output command builder.
          output.ActivationCommand = switchCommand.Concat(outputCommand).ToArray();
          output.DeactivationCommand = deactivationCommand.ToArray();
          if (output is OverlayFieldModel)
          {
            OverlayFieldModel overlayFieldModel = output as OverlayFieldModel;
            // The inner fields of overlay outputs get their own activation commands, built against
            // the whole inner list.
            if (overlayFieldModel.InnerFields != null)
            {
              foreach (SimpleFieldModel innerField in overlayFieldModel.InnerFields)
              {
                byte[] fieldCommand = layout.WallModel.GetLinearOutputCommandForChildField(innerField, overlayFieldModel.InnerFields.ToList(), overlayFieldModel.InnerFields.Count);
                innerField.ActivationCommand = fieldCommand;
              }
            }
          }
        }
      }
      // StreamWriter overwrites the file, and Layouts is serialized as an ObservableCollection.
      using (TextWriter textWriter = new StreamWriter(fileName))
        xmlSerializer.Serialize(textWriter, this.Layouts);
    }

    public void OnAddLayoutClick(object sender, RoutedEventArgs e)
    {
      // A name must be non-empty and unused among the current Layouts.
      if (string.IsNullOrEmpty(this.LayoutName))
      {
        MessageBox.Show("Layout name can not be empty", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
      }
      else if (this.Layouts.Where(item => item.Name == this.LayoutName).Count() > 0)
      {
        MessageBox.Show("This name already exists!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
      }
      else
      {
        // The new layout is a snapshot of the active wall. It is added to WallData, the displayed
        // list is rebuilt, and the new layout is selected.
        LayoutModel layoutModel = new LayoutModel(new WallGridModel(this.ActiveWallConnection.WallModel, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, 0.9), this.LayoutName);
        layoutModel.LayoutClickHandler = new MenuItemClickDelegate(this.SelectLayout);
        layoutModel.LayoutDoubleClickHandler = new MenuItemClickDelegate(this.ApplyLayoutManually);
        if (this.ActiveWallConnection.WallData.Layouts == null)
          this.ActiveWallConnection.WallData.Layouts = new List<LayoutModel>();
        this.ActiveWallConnection.WallData.Layouts.Add(layoutModel);
        this.LoadLayouts();
        this.SelectLayout(layoutModel.Name);
      }
    }

    /// <summary>
    /// Marks only layouts with this name as selected, and LayoutName follows the selection. Add and
    /// save refuse duplicate names, so at most one matches.
    /// </summary>
    private void SelectLayout(string name)
    {
      foreach (LayoutModel layout in this.Layouts)
      {
        layout.IsSelected = layout.Name == name;
        if (layout.IsSelected)
        {
          this.SelectedLayout = layout;
          this.LayoutName = this.SelectedLayout.Name;
        }
      }
    }

    private void ApplyLayoutManually(string name) => this.ApplyLayout(name);

    /// <summary>
    /// With certainly set, the prompt is skipped and the layout is applied. Otherwise only a Yes
    /// answer proceeds.
    /// </summary>
    private void ApplyLayout(string name, bool certainly = false)
    {
      MessageBoxResult messageBoxResult = certainly ? MessageBoxResult.None : MessageBox.Show("Do you really want to replace current layout with selected?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
      if (messageBoxResult != MessageBoxResult.Yes && !certainly)
        return;
      // BeginInvoke queues the rebuild and returns at once, so the scheduler's Invoke completes
      // before the wall changes. The rebuild uses SelectedLayout and restores the input index and
      // edit handler.
      this.Dispatcher.BeginInvoke((Action) (() =>
      {
        this.ActiveWallConnection.CreateWallModel(this.SelectedLayout.WallModel, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight);
        this.ActiveWallConnection.SetVideoInputIndex(this.ActiveVideoInput.Id);
        this.ActiveWallConnection.SetEditFieldSizePositionHandler(new EditFieldSizePositionDelegate(this.EditFieldSizePosition));
        this.ActiveWallConnection.WallModel.RefreshOnWall();
      }));
    }

    /// <summary>
    /// After confirmation, the name must be non-empty and may only change to one not already used.
    /// The selected layout then takes a new snapshot of the active wall and the new name.
    /// </summary>
    public void OnSaveLayoutClick(object sender, RoutedEventArgs e)
    {
      if (this.SelectedLayout == null)
        return;
      if (MessageBox.Show("Do you really want to replace selected layout?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
      {
        if (string.IsNullOrEmpty(this.LayoutName))
        {
          MessageBox.Show("Layout name can not be empty", "Warninh", MessageBoxButton.OK, MessageBoxImage.Warning);
          return;
        }
        if (this.SelectedLayout.Name != this.LayoutName && this.Layouts.Where(item => item.Name == this.LayoutName).Count() > 0)
        {
          MessageBox.Show("This name already exists!", "Warninh", MessageBoxButton.OK, MessageBoxImage.Warning);
          return;
        }
      }
      else
        return;
      this.SelectedLayout.WallModel = new WallGridModel(this.ActiveWallConnection.WallModel, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, 0.9);
      this.SelectedLayout.Name = this.LayoutName;
    }

    public void OnDeleteLayoutClick(object sender, RoutedEventArgs e)
    {
      // Removes the layout from both WallData.Layouts and the displayed collection, since they are
      // separate lists, and clears the selection and name box.
      if (this.SelectedLayout == null || MessageBox.Show("Do you really want to delete selected layout?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
        return;
      this.ActiveWallConnection.WallData.Layouts.Remove(this.SelectedLayout);
      this.Layouts.Remove(this.SelectedLayout);
      this.SelectedLayout = null;
      this.LayoutName = string.Empty;
    }
  }
}
