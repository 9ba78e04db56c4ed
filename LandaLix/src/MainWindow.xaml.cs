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
using System.Windows.Media.Media3D;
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
    private ObservableCollection<LayoutModel> layouts = new ObservableCollection<LayoutModel>();
    private LayoutModel selectedLayout;
    private string layoutName;
    private BackgroundWorker schedulerWorker;
    private string debugText = "Hello";

    public event PropertyChangedEventHandler PropertyChanged;

    public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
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
        this.ActiveWallConnection = this.ActiveWallIndex >= 0 ? this.WallsCollection.ActiveItems[this.ActiveWallIndex] : (WallConnectionModel) null;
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

    public bool IsAdminMode { get; private set; }

    private bool IsSchedulerPaused { get; set; }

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
      if (!Configurator.LoadConfiguration(Configurator.ConfigFileName))
      {
        int num = (int) System.Windows.MessageBox.Show("Configuration file is corrupted!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      }
      else
      {
        Console.WriteLine("Done");
        ResolutionData resolutionData = Enumerable.FirstOrDefault<ResolutionData>(Enumerable.Where<ResolutionData>((IEnumerable<ResolutionData>) Configurator.ConfigurationData.Resolutions, (Func<ResolutionData, bool>) (item => item.IsDefault)));
        this.ActiveResolution = new ResolutionModel(resolutionData.Width, resolutionData.Height);
        this.DataContext = (object) this;
      }
    }

    public void OnLoaded(object sender, RoutedEventArgs e)
    {
      if (this.TryToAuthorize())
      {
        this.MainMenu = new MainMenuModel();
        this.MainMenu.AddItem("SetExistingConnection", "CONNECTIONS", "Show existing connection", "001b.png", false, new MenuItemClickDelegate(this.SetExistingConnection));
        this.MainMenu.AddItem("CreateConnection", "CONNECT", "Create and set connection", "002.png", false, new MenuItemClickDelegate(this.CreateAndSetNewConnection));
        this.MainMenu.AddItem("VideoWall", "SETTINGS", "Change videowall settings", "005.png", false, new MenuItemClickDelegate(this.SetVideoWallParameters));
        this.MainMenu.AddItem("Users", "USERS", "Manage users", "007.png", false, new MenuItemClickDelegate(this.SetUsersParameters));
        this.MainMenu.AddItem("Scheduler", "SCHEDULER", "Manage schedule", "008.png", false, new MenuItemClickDelegate(this.SetSchedules));
        this.WallsCollection = new WallCollectionModel();
        this.WallsCollection.ConnectionClosed = new Action(this.ConnectionClosedHandler);
        this.RestoreConnections();
        this.LoadTasks();
        this.StartScheduler();
      }
      else
        this.Close();
    }

    private bool TryToAuthorize()
    {
      bool flag = false;
      this.CurrentUserName = string.Empty;
      while (true)
      {
        UserEnterDialog userEnterDialog = new UserEnterDialog(Configurator.ConfigurationData.Users);
        userEnterDialog.Owner = (Window) this;
        userEnterDialog.ShowDialog();
        if (!userEnterDialog.ModalResult)
          break;
        this.CurrentUserName = userEnterDialog.SelectedUser.UserName;
        UserData userData = Enumerable.FirstOrDefault<UserData>(Enumerable.Where<UserData>((IEnumerable<UserData>) Configurator.ConfigurationData.Users, (Func<UserData, bool>) (item => item.Name == this.CurrentUserName)));
        if (userData == null)
        {
          if (System.Windows.MessageBox.Show("This user doen't exists! Try again?", "Error", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            break;
          continue;
        }
        string str = Encryptor.DecryptString(userData.Passsword, Encryptor.Password);
        int length = str.IndexOf("_N_i_M_d_A");
        if (length >= 0)
          str = str.Remove(length);
        if (str != userEnterDialog.UserPassword)
        {
          if (System.Windows.MessageBox.Show("Wrong password! Try with other?", "Error", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            break;
          continue;
        }
        this.IsAdminMode = length >= 0;
        flag = true;
        break;
      }
      return flag;
    }

    private void RestoreConnections()
    {
      Size screenResolution = new Size(Configurator.ConfigurationData.ScreenWidth, Configurator.ConfigurationData.ScreenHeight);
      foreach (WallConnectionData wallConnection in Configurator.ConfigurationData.WallConnections)
      {
        WallConnectionModel wallConnectionModel = new WallConnectionModel(screenResolution, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, wallConnection.InputsCount, wallConnection.ColumnsCount, wallConnection.RowsCount, wallConnection.CBDCardIndex, wallConnection.CBDInputIndex, wallConnection.Name, wallConnection.NetIP, wallConnection.NetPort, wallConnection.ComName, wallConnection.ComRate);
        wallConnectionModel.WallColor = new BrushConverter().ConvertFromString(wallConnection.BrushColor) as SolidColorBrush;
        wallConnectionModel.WallData.Layouts = new List<LayoutModel>((IEnumerable<LayoutModel>) wallConnection.Layouts);
        wallConnectionModel.WallData.CBDModeActive = wallConnection.CBDModeActive;
        foreach (LayoutModel layout in wallConnectionModel.WallData.Layouts)
        {
          layout.LayoutClickHandler = new MenuItemClickDelegate(this.SelectLayout);
          layout.LayoutDoubleClickHandler = new MenuItemClickDelegate(this.ApplyLayoutManually);
        }
        wallConnectionModel.Dispose();
        this.SetConnection(wallConnectionModel);
      }
    }

    private void LoadLayouts()
    {
      this.Layouts = new ObservableCollection<LayoutModel>();
      if (this.ActiveWallConnection.WallData.Layouts == null)
        return;
      this.ActiveWallConnection.WallData.Layouts.ForEach((Action<LayoutModel>) (layout => this.Layouts.Add(layout)));
    }

    private void LoadTasks()
    {
      this.Tasks = new List<TaskModel>();
      foreach (TaskData task in Configurator.ConfigurationData.Tasks)
      {
        TaskData taskData = task;
        string layoutName = Enumerable.Count<LayoutModel>(Enumerable.Where<LayoutModel>((IEnumerable<LayoutModel>) this.Layouts, (Func<LayoutModel, bool>) (item => item.Name == taskData.LayoutName))) > 0 ? taskData.LayoutName : string.Empty;
        TaskModel taskModel = new TaskModel(taskData.Name, layoutName, taskData.BeginTime, taskData.EndTime);
        this.Tasks.Add(taskModel);
      }
    }

    private void StartScheduler()
    {
      this.schedulerWorker = new BackgroundWorker();
      this.schedulerWorker.DoWork += new DoWorkEventHandler(this.schedulerWorker_DoWork);
      this.schedulerWorker.WorkerSupportsCancellation = true;
      this.schedulerWorker.RunWorkerAsync();
    }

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
            int minutes = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
            if (task.BeginTime.Date <= DateTime.Now.Date && task.EndTime.Date >= DateTime.Now.Date && minutes >= task.BeginTime.Hour * 60 + task.BeginTime.Minute && minutes <= task.EndTime.Hour * 60 + task.EndTime.Minute)
            {
              if (!task.IsRunning)
              {
                this.Dispatcher.Invoke((Action) (() =>
                {
                  if (!Enumerable.Any<LayoutModel>((IEnumerable<LayoutModel>) this.Layouts, (Func<LayoutModel, bool>) (item => item.Name == task.LayoutName)))
                    return;
                  this.SelectLayout(task.LayoutName);
                  this.ApplyLayout(task.LayoutName, true);
                }));
                task.IsRunning = true;
              }
            }
            else
              task.IsRunning = false;
          }
        }
      }
    }

    private void UpdateVideoInputs(bool isOverlayModeActive)
    {
      if (this.ActiveWallConnection == null)
        return;
      this.ActiveWallConnection.WallData.CBDModeActive = isOverlayModeActive;
      this.ActiveWallConnection.UpdateVideoInputs(new InputClickDelegate(this.ChangeVideoInput));
      this.ActiveVideoInput = Enumerable.First<InputModel>((IEnumerable<InputModel>) this.ActiveWallConnection.VideoInputs);
    }

    public void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      foreach (WallConnectionModel activeItem in this.WallsCollection.ActiveItems)
        activeItem.ResizeWall(this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight);
    }

    public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (e.LeftButton != MouseButtonState.Pressed)
        return;
      this.DragMove();
    }

    private void SetExistingConnection(string id)
    {
      this.IsSchedulerPaused = true;
      ConnectionsListDialog connectionsListDialog = new ConnectionsListDialog(this.WallsCollection.Items);
      connectionsListDialog.Owner = (Window) this;
      connectionsListDialog.ShowDialog();
      for (int index = this.WallsCollection.Items.Count - 1; index >= 0; --index)
      {
        if (Enumerable.FirstOrDefault<WallConnectionModel>(Enumerable.Where<WallConnectionModel>((IEnumerable<WallConnectionModel>) connectionsListDialog.ConnectionsList, (Func<WallConnectionModel, bool>) (item => item.Name == this.WallsCollection.Items[index].Name))) == null)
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

    private void ConnectionClosedHandler()
    {
      if (this.WallsCollection.HasConnections())
      {
        this.ActiveWallConnection = Enumerable.Last<WallConnectionModel>((IEnumerable<WallConnectionModel>) this.WallsCollection.ActiveItems);
        this.ActiveWallIndex = this.WallsCollection.ActiveItems.Count - 1;
      }
      else
      {
        this.Layouts.Clear();
        this.ActiveWallConnection = (WallConnectionModel) null;
        this.ActiveWallIndex = -1;
      }
    }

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
        int index = this.WallsCollection.Items.FindIndex((Predicate<WallConnectionModel>) (item => item == connectionModel));
        this.ActiveWallConnection = this.WallsCollection.AddWallConnection(screenResolution, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, connectionModel.WallData);
        if (index >= 0)
        {
          this.WallsCollection.Items[index] = this.ActiveWallConnection;
          this.WallsCollection.Items.RemoveAt(this.WallsCollection.Items.Count - 1);
        }
        this.ActiveWallConnection.WallColor = connectionModel.WallColor;
        this.ActiveWallConnection.SetEditFieldSizePositionHandler(new EditFieldSizePositionDelegate(this.EditFieldSizePosition));
        this.ActiveWallConnection.IsActive = true;
        this.WallsCollection.UpdateConnections();
        this.UpdateVideoInputs(this.ActiveWallConnection.WallData.CBDModeActive);
        this.ActiveWallConnection.SetVideoInputIndex(this.ActiveVideoInput.Id);
        this.ActiveWallIndex = this.WallsCollection.ActiveItems.IndexOf(this.ActiveWallConnection);
      }
    }

    private void CreateVideoWallAndConnectToNet(string id)
    {
      while (true)
      {
        this.IsSchedulerPaused = true;
        SettingsDialog settingsDialog = new SettingsDialog(Configurator.ConfigurationData.DefaultComName, Configurator.ConfigurationData.DefaultComRate, Configurator.ConfigurationData.DefaultNetIP, Configurator.ConfigurationData.DefaultNetPort);
        settingsDialog.Owner = (Window) this;
        settingsDialog.ShowDialog();
        if (settingsDialog.ModalResult)
        {
          bool flag = true;
          bool repeat = false;
          foreach (WallConnectionModel activeItem in this.WallsCollection.ActiveItems)
          {
            if (activeItem.WallData.NetIP == settingsDialog.SelectedNetIP)
            {
              flag = false;
              if (System.Windows.MessageBox.Show("Selected connection already exists. Try again?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
              {
                repeat = true;
                break;
              }
              this.IsSchedulerPaused = false;
              break;
            }
          }
          if (flag)
          {
            Size screenResolution = new Size(Configurator.ConfigurationData.ScreenWidth, Configurator.ConfigurationData.ScreenHeight);
            string name = string.IsNullOrEmpty(settingsDialog.ConnectionName) ? settingsDialog.SelectedNetIP : settingsDialog.ConnectionName;
            this.ActiveWallConnection = this.WallsCollection.AddWallConnection(screenResolution, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, Configurator.ConfigurationData.DefaultInputsCount, Configurator.ConfigurationData.DefaultColumnsCount, Configurator.ConfigurationData.DefaultRowsCount, -1, -1, name, settingsDialog.SelectedNetIP, settingsDialog.SelectedNetPort, settingsDialog.IsSerialConnectionEnabled ? settingsDialog.SelectedPortName : null, settingsDialog.SelectedPortRate);
            this.ActiveWallConnection.SetEditFieldSizePositionHandler(new EditFieldSizePositionDelegate(this.EditFieldSizePosition));
            this.ActiveWallConnection.IsActive = true;
            this.ActiveWallConnection.WallColor = settingsDialog.SelectedColor.WallBrush;
            this.WallsCollection.UpdateConnections();
            this.UpdateVideoInputs(false);
            this.ActiveWallConnection.SetVideoInputIndex(this.ActiveVideoInput.Id);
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
      WallConnectionModel dataContext = (sender as FrameworkElement).DataContext as WallConnectionModel;
      if (dataContext == null)
        return;
      this.WallsCollection.RemoveWall(dataContext);
      if (this.WallsCollection.HasConnections())
        return;
      this.ActiveWallConnection = (WallConnectionModel) null;
    }

    private void SetVideoWallParameters(string id)
    {
      if (this.ActiveWallConnection == null)
        return;
      if (!this.IsAdminMode)
      {
        int num1 = (int) System.Windows.MessageBox.Show("You don't have permission to manage video wall parameters", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
      }
      else
      {
        this.IsSchedulerPaused = true;
        VideoWallDialog videoWallDialog = new VideoWallDialog(Configurator.ConfigurationData.Resolutions, this.ActiveResolution, this.ActiveWallConnection.WallData.RowsCount, this.ActiveWallConnection.WallData.ColumnsCount, this.ActiveWallConnection.WallData.InputsCount, this.ActiveWallConnection.WallData.CBDModeActive, this.ActiveWallConnection.WallData.CBDCardIndex, this.ActiveWallConnection.WallData.CBDInputIndex);
        videoWallDialog.DisplayWidth = this.ActiveWallConnection.WallModel.DeviceResolution.Width;
        videoWallDialog.DisplayHeight = this.ActiveWallConnection.WallModel.DeviceResolution.Height;
        videoWallDialog.Owner = (Window) this;
        videoWallDialog.ShowDialog();
        if (videoWallDialog.ModalResult)
        {
          Size screenResolution = new Size(videoWallDialog.DisplayWidth, videoWallDialog.DisplayHeight);
          this.ActiveWallConnection.CreateWallModel(screenResolution, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight, videoWallDialog.InputsCount, videoWallDialog.ColumnsCount, videoWallDialog.RowsCount, videoWallDialog.CBDCardIndex, videoWallDialog.CBDInputIndex);
          this.ActiveWallConnection.SetEditFieldSizePositionHandler(new EditFieldSizePositionDelegate(this.EditFieldSizePosition));
          this.UpdateVideoInputs(videoWallDialog.IsOverlayMode);
          this.ActiveWallConnection.SetVideoInputIndex(this.ActiveVideoInput.Id);
        }
        else if (videoWallDialog.ResolutionChanged)
        {
          Configurator.ConfigurationData.ScreenWidth = videoWallDialog.ActiveResolution.Width;
          Configurator.ConfigurationData.ScreenHeight = videoWallDialog.ActiveResolution.Height;
          ResolutionModel activeResolution = this.ActiveResolution;
          this.ActiveResolution = new ResolutionModel(videoWallDialog.ActiveResolution);
          this.ActiveWallConnection.WallModel.SetResolution(activeResolution, this.ActiveResolution, videoWallDialog.Resolutions.IndexOf(videoWallDialog.ActiveResolution));
        }
        this.IsSchedulerPaused = false;
      }
    }

    private void SetUsersParameters(string id)
    {
      if (!this.IsAdminMode)
      {
        int num = (int) System.Windows.MessageBox.Show("You don't have permission to manage users", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
      }
      else
      {
        this.IsSchedulerPaused = true;
        UsersListDialog usersListDialog = new UsersListDialog(this.IsAdminMode);
        usersListDialog.SetUsers(Configurator.ConfigurationData.Users);
        usersListDialog.Owner = (Window) this;
        usersListDialog.ShowDialog();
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
        int num = (int) System.Windows.MessageBox.Show("You don't have permission to manage schedules", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
      }
      else
      {
        this.IsSchedulerPaused = true;
        SchedulesDialog schedulesDialog = new SchedulesDialog();
        schedulesDialog.SetTasks(this.Tasks, this.Layouts);
        schedulesDialog.Owner = (Window) this;
        schedulesDialog.ShowDialog();
        this.Tasks = new List<TaskModel>((IEnumerable<TaskModel>) schedulesDialog.Tasks);
        Configurator.ConfigurationData.Tasks.Clear();
        foreach (TaskModel task in this.Tasks)
          Configurator.ConfigurationData.Tasks.Add(new TaskData(task.TaskName, task.LayoutName, task.BeginTime, task.EndTime));
        this.IsSchedulerPaused = false;
      }
    }

    private void EnableSound(string id) => this.ActiveWallConnection.WallModel.EnableSound();

    private void EditFieldSizePosition(FieldModel field, int maxWidth, int maxHeight)
    {
      FieldSizePositionDialog sizePositionDialog = new FieldSizePositionDialog(field.Field, maxWidth, maxHeight);
      sizePositionDialog.Owner = (Window) this;
      sizePositionDialog.ShowDialog();
      if (!sizePositionDialog.ModalResult)
        return;
      this.ActiveWallConnection.WallModel.MoveOutputField(field, sizePositionDialog.PositionX, sizePositionDialog.PositionY);
      this.ActiveWallConnection.WallModel.ResizeOutputField(field, sizePositionDialog.SizeX, sizePositionDialog.SizeY);
      this.ActiveWallConnection.WallModel.ResizeFieldFinished(field);
    }

    private void ChangeVideoInput(InputModel input)
    {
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
      this.IsWindowMaximized = !this.IsWindowMaximized;
      this.WindowState = this.IsWindowMaximized ? WindowState.Maximized : WindowState.Normal;
    }

    public void OnCloseClick(object sender, RoutedEventArgs e) => this.Close();

    public void OnClosing(object sender, CancelEventArgs e)
    {
      if (this.schedulerWorker == null)
        return;
      this.schedulerWorker.CancelAsync();
      foreach (WallConnectionModel activeItem in this.WallsCollection.ActiveItems)
        activeItem.Dispose();
      Configurator.ConfigurationData.WallConnections = new List<WallConnectionData>(Enumerable.Select<WallConnectionModel, WallConnectionData>((IEnumerable<WallConnectionModel>) this.WallsCollection.Items, (Func<WallConnectionModel, WallConnectionData>) (item => item.WallData)));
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
      this.SaveLayouts(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Configurator.ConfigurationData.LayoutsFileName));
      Configurator.SaveConfiguration(Configurator.ConfigFileName);
    }

    public void OnMenuItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ((sender as FrameworkElement).DataContext as MenuItemModel).OnMouseLeftButtonDown(sender, e);

    public void OnVideoInputMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ((sender as FrameworkElement).DataContext as InputModel).OnMouseLeftButtonDown(sender, e);

    public void OnLayoutMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ((sender as FrameworkElement).DataContext as LayoutModel).OnMouseLeftButtonDown(sender, e);

    public void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      ItemsControl itemsControl = sender as ItemsControl;
      DependencyObject visualHit = VisualTreeHelper.HitTest((Visual) itemsControl, e.GetPosition((IInputElement) itemsControl)).VisualHit;
      try
      {
        this.DraggedVideoInput = (visualHit as FrameworkElement).DataContext as InputModel;
        if (this.DraggedVideoInput == null)
          return;
        this.IsDraggedVideoInputVisible = true;
        DragDrop.DoDragDrop((DependencyObject) itemsControl, (object) visualHit, DragDropEffects.Move);
        this.IsDraggedVideoInputVisible = false;
      }
      catch (InvalidOperationException)
      {
      }
    }

    public void OnDrop(object sender, DragEventArgs e)
    {
      this.IsDraggedVideoInputVisible = false;
      WallGridControl child = VisualTreeManager.FindVisualChild<WallGridControl>(sender as DependencyObject, "WallGridElement");
      this.ActiveWallConnection.WallModel.DropVideoInput(e.GetPosition((IInputElement) child), this.DraggedVideoInput);
    }

    public void OnDragOver(object sender, DragEventArgs e)
    {
      if (!this.IsDraggedVideoInputVisible)
        return;
      Point position = e.GetPosition((IInputElement) this);
      this.DraggedVideoInputPosition = new Thickness(position.X - 40.0, position.Y - 16.0, 0.0, 0.0);
    }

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
      foreach (LayoutModel layout in (Collection<LayoutModel>) this.Layouts)
      {
        layout.WallModel.DeactivationCommand = WallGridModel.GetClearAllCommandForWall(this.ActiveWallConnection.WallModel.ColumnsCount, this.ActiveWallConnection.WallModel.RowsCount);
        foreach (FieldModel output in (Collection<FieldModel>) layout.WallModel.Outputs)
        {
          List<byte> deactivationCommand = (List<byte>) null;
          byte[] switchCommand = WallGridModel.GetLinearSwitchCommandForField(output, output.VideoInputIndex, layout.WallModel.ColumnsCount, layout.WallModel.DeviceResolutionWidth, layout.WallModel.DeviceResolutionHeight);
          byte[] linearOutputCommandForField = WallGridModel.GetLinearOutputCommandForField(output, out deactivationCommand, layout.WallModel.ColumnsCount, layout.WallModel.DeviceResolutionWidth, layout.WallModel.DeviceResolutionHeight);
          output.ActivationCommand = Enumerable.ToArray<byte>(Enumerable.Concat<byte>((IEnumerable<byte>) Enumerable.ToList<byte>((IEnumerable<byte>) switchCommand), (IEnumerable<byte>) Enumerable.ToList<byte>((IEnumerable<byte>) linearOutputCommandForField)));
          output.DeactivationCommand = deactivationCommand.ToArray();
          if (output is OverlayFieldModel)
          {
            OverlayFieldModel overlayFieldModel = output as OverlayFieldModel;
            if (overlayFieldModel.InnerFields != null)
            {
              foreach (SimpleFieldModel innerField in overlayFieldModel.InnerFields)
              {
                byte[] fieldCommand = layout.WallModel.GetLinearOutputCommandForChildField(innerField, Enumerable.ToList<SimpleFieldModel>((IEnumerable<SimpleFieldModel>) overlayFieldModel.InnerFields), overlayFieldModel.InnerFields.Count);
                innerField.ActivationCommand = fieldCommand;
              }
            }
          }
        }
      }
      using (TextWriter textWriter = (TextWriter) new StreamWriter(fileName))
        xmlSerializer.Serialize(textWriter, (object) this.Layouts);
    }

    public void OnAddLayoutClick(object sender, RoutedEventArgs e)
    {
      if (string.IsNullOrEmpty(this.LayoutName))
      {
        int num1 = (int) System.Windows.MessageBox.Show("Layout name can not be empty", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
      }
      else if (Enumerable.Count<LayoutModel>(Enumerable.Where<LayoutModel>((IEnumerable<LayoutModel>) this.Layouts, (Func<LayoutModel, bool>) (item => item.Name == this.LayoutName))) > 0)
      {
        int num2 = (int) System.Windows.MessageBox.Show("This name already exists!", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
      }
      else
      {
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

    private void SelectLayout(string name)
    {
      foreach (LayoutModel layout in (Collection<LayoutModel>) this.Layouts)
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

    private void ApplyLayout(string name, bool certainly = false)
    {
      MessageBoxResult messageBoxResult = certainly ? MessageBoxResult.None : System.Windows.MessageBox.Show("Do you really want to replace current layout with selected?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
      if (messageBoxResult != MessageBoxResult.Yes && !certainly)
        return;
      this.Dispatcher.BeginInvoke((Action) (() =>
      {
        this.ActiveWallConnection.CreateWallModel(this.SelectedLayout.WallModel, this.WallsTabControl.ActualWidth - 160.0, this.WallsTabControl.ActualHeight);
        this.ActiveWallConnection.SetVideoInputIndex(this.ActiveVideoInput.Id);
        this.ActiveWallConnection.SetEditFieldSizePositionHandler(new EditFieldSizePositionDelegate(this.EditFieldSizePosition));
        this.ActiveWallConnection.WallModel.RefreshOnWall();
      }));
    }

    public void OnSaveLayoutClick(object sender, RoutedEventArgs e)
    {
      if (this.SelectedLayout == null)
        return;
      if (System.Windows.MessageBox.Show("Do you really want to replace selected layout?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
      {
        if (string.IsNullOrEmpty(this.LayoutName))
        {
          int num = (int) System.Windows.MessageBox.Show("Layout name can not be empty", "Warninh", MessageBoxButton.OK, MessageBoxImage.Exclamation);
          return;
        }
        if (this.SelectedLayout.Name != this.LayoutName && Enumerable.Count<LayoutModel>(Enumerable.Where<LayoutModel>((IEnumerable<LayoutModel>) this.Layouts, (Func<LayoutModel, bool>) (item => item.Name == this.LayoutName))) > 0)
        {
          int num = (int) System.Windows.MessageBox.Show("This name already exists!", "Warninh", MessageBoxButton.OK, MessageBoxImage.Exclamation);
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
      if (this.SelectedLayout == null || System.Windows.MessageBox.Show("Do you really want to delete selected layout?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
        return;
      this.ActiveWallConnection.WallData.Layouts.Remove(this.SelectedLayout);
      this.Layouts.Remove(this.SelectedLayout);
      this.SelectedLayout = (LayoutModel) null;
      this.LayoutName = string.Empty;
    }
  }
}
