/*
 * Represents one controllable video wall: its stored settings, a grid model sized to the view, a
 * list of selectable inputs, and a UDP socket and serial port over which the grid's commands are
 * sent. Constructors build WallData, create the WallGridModel, give it the two send methods
 * through RouteCommandHandlers, then try to connect both channels. The grid calls SendCommandToNet
 * or SendCommandToCom with raw bytes, and each command is first appended in hex to a log file.
 * Dispose closes both channels and clears IsActive. Equals and GetHashCode depend on NetIP alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Media;
using Size = System.Drawing.Size;

namespace LandaLix.Models
{
    // wall model
    public class WallConnectionModel : BaseViewModel, IDisposable, IEquatable<WallConnectionModel>
    {
        /// <summary>
        /// These are relative file names, so the logs are written in the process's current
        /// directory.
        /// </summary>
        private const string netReportName = @"netcommands.log";
        private const string comReportName = @"comcommands.log";
        /// <summary>
        /// Bytes per log line: a 20-byte command prints 15 hex pairs on one line and the remaining
        /// 5 on the next.
        /// </summary>
        private const int CommandReportLength = 15;
        private string name;
        private WallGridModel wallModel;
        private SolidColorBrush wallColor;
        private ObservableCollection<InputModel> videoInputs;
        private bool isSelected;
        private bool isActive;

        // wall size
        public Size WallSize { get; private set; }

        // wall data
        public WallConnectionData WallData { get; private set; }

        // wall connection name 
        public string Name
        {
            get { return name; }
            private set
            {
                if (name != value)
                {
                    name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        // wall model
        public WallGridModel WallModel
        {
            get { return wallModel; }
            private set
            {
                if(wallModel != value)
                {
                    wallModel = value;
                    NotifyPropertyChanged("WallModel");
                }
            }
        }

        // wall color
        public SolidColorBrush WallColor
        {
            get { return wallColor; }
            set
            {
                if(wallColor != value)
                {
                    wallColor = value;
                    NotifyPropertyChanged("WallColor");
                    // Keeps WallData in step with the brush by storing the text form that
                    // BrushConverter produces, so the stored settings carry the color as a string.
                    WallData.BrushColor = new BrushConverter().ConvertToString(WallColor);
                }
            }
        }
        
        // set of video inputs
        public ObservableCollection<InputModel> VideoInputs
        {
            get { return videoInputs; }
            private set
            {
                if (videoInputs != value)
                {
                    videoInputs = value;
                    NotifyPropertyChanged("VideoInputs");
                }
            }
        }

        // flag indicating whether this connection is selected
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

        // flag indicating whether this connection is active
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if(isActive != value)
                {
                    isActive = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }

        // com port client
        public SerialPort ComClient { get; private set; } = new SerialPort();

        // net client
        public Socket NetClient { get; private set; } = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        // constructors
        public WallConnectionModel(Size wallSize, double viewWidth, double viewHeight, WallConnectionData wallData)
        {
            WallSize = wallSize;
            // The passed settings go through WallData's copy constructor rather than being stored
            // as the same reference; Name comes from the argument.
            WallData = new WallConnectionData(wallData);
            Name = wallData.Name;
            // The grid is built from WallSize and the stored column and row counts, and the CBD
            // indices are copied onto it right after.
            WallModel = new WallGridModel(WallSize, WallData.ColumnsCount, WallData.RowsCount, viewWidth, viewHeight, 0.9);
            WallModel.CBDCardIndex = WallData.CBDCardIndex;
            WallModel.CBDInputIndex = WallData.CBDInputIndex;
            // Routing comes before connecting, so the grid has both send targets as soon as it
            // exists.
            RouteCommandHandlers();
            // ConnectToNet shows a message box on failure, while ConnectToCom fails silently.
            // Either way the constructor completes, and IsActive keeps its default of false.
            ConnectToNet();
            ConnectToCom();
        }

        public WallConnectionModel(Size wallSize, double viewWidth, double viewHeight, int inputsCount, int columnsCount, int rowsCount, int cbdCardIndex, int cbdInputIndex, string name, string netAddress, int netPort, string comName, int comRate)
        {
            WallSize = wallSize;
            // This overload builds WallData from the individual arguments instead of copying an
            // existing object.
            WallData = new WallConnectionData() { InputsCount = inputsCount, ColumnsCount = columnsCount, RowsCount = rowsCount, CBDCardIndex = cbdCardIndex, CBDInputIndex = cbdInputIndex, Name = name, NetIP = netAddress, NetPort = netPort, ComName = comName, ComRate = comRate };
            Name = name;
            WallModel = new WallGridModel(WallSize, WallData.ColumnsCount, WallData.RowsCount, viewWidth, viewHeight, 0.9);
            WallModel.CBDCardIndex = WallData.CBDCardIndex;
            WallModel.CBDInputIndex = WallData.CBDInputIndex;
            RouteCommandHandlers();
            ConnectToNet();
            ConnectToCom();
        }

        // create wall model
        public void CreateWallModel(WallGridModel wallModel, double viewWidth, double viewHeight)
        {
            // Copies the existing grid's settings into WallData but leaves InputsCount unchanged.
            // Both CreateWallModel overloads reconnect only the network, keeping the serial port
            // as it was.
            WallSize = wallModel.DeviceResolution;
            WallData.ColumnsCount = wallModel.ColumnsCount;
            WallData.RowsCount = wallModel.RowsCount;
            WallData.CBDCardIndex = wallModel.CBDCardIndex;
            WallData.CBDInputIndex = wallModel.CBDInputIndex;
            // The new grid replaces the old one, so RouteCommandHandlers must run again to attach
            // the send methods to it.
            WallModel = new WallGridModel(wallModel, viewWidth, viewHeight, 0.9);
            RouteCommandHandlers();
            ConnectToNet();
        }

        // create wall model
        public void CreateWallModel(Size wallSize, double viewWidth, double viewHeight, int inputsCount, int columnsCount, int rowsCount, int cbdCardIndex, int cbdInputIndex)
        {
            WallSize = wallSize;
            WallData.InputsCount = inputsCount;
            WallData.ColumnsCount = columnsCount;
            WallData.RowsCount = rowsCount;
            WallData.CBDCardIndex = cbdCardIndex;
            WallData.CBDInputIndex = cbdInputIndex;
            // The CBD indices are set both in WallData and on the new grid, so the two stay
            // consistent.
            WallModel = new WallGridModel(wallSize, WallData.ColumnsCount, WallData.RowsCount, viewWidth, viewHeight, 0.9);
            WallModel.CBDCardIndex = WallData.CBDCardIndex;
            WallModel.CBDInputIndex = WallData.CBDInputIndex;
            RouteCommandHandlers();
            ConnectToNet();
        }

        // updates video inputs
        public void UpdateVideoInputs(InputClickDelegate inputClickHandler)
        {
            // A new collection is built on each call, which raises "VideoInputs".
            VideoInputs = new ObservableCollection<InputModel>();
            for (int i = 1; i <= WallData.InputsCount; ++i)
            {
                // The input at CBDInputIndex is skipped only while CBD mode is active. For
                // example, with InputsCount 4, CBDInputIndex 2 and the mode active, the list is
                // HDMI-1, HDMI-3, HDMI-4.
                if (i != WallData.CBDInputIndex || !WallData.CBDModeActive)
                {
                    // The third argument is true only for input 1, so if input 1 is the skipped
                    // CBD input, no entry gets true.
                    InputModel inputModel = new InputModel(i, string.Format("HDMI-{0}", i.ToString()), i == 1);
                    inputModel.InputClickHandler = inputClickHandler;
                    VideoInputs.Add(inputModel);
                }
            }
        }

        // Setsd video input index
        public void SetVideoInputIndex(int videoInputIndex)
        {
            WallModel.VideoInputIndex = videoInputIndex;
        }

        // resize wall
        public void ResizeWall(double viewWidth, double viewHeight)
        {
            WallModel.Resize(viewWidth, viewHeight, 0.9);
        }

        // sets edit field size position handler
        public void SetEditFieldSizePositionHandler(EditFieldSizePositionDelegate editFieldSizePosition)
        {
            WallModel.EditFieldSizePositionHandler = editFieldSizePosition;
        }

        // route command handlers
        public void RouteCommandHandlers()
        {
            WallModel.SendCommandToNetHandler = SendCommandToNet;
            WallModel.SendCommandToComHandler = SendCommandToCom;
        }

        // connects to net
        public bool ConnectToNet()
        {
            try 
            {
                // The old socket is closed and a new one created, so repeated calls are allowed.
                // An invalid or null NetIP makes Parse throw, which shows a message and returns
                // false.
                NetClient.Close();
                NetClient = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // Connect on a UDP socket only sets the default remote endpoint and sends nothing,
                // so success does not show that the wall is reachable.
                NetClient.Connect(new IPEndPoint(IPAddress.Parse(WallData.NetIP), WallData.NetPort));
                return true;
            }
            catch(Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
            return false;
        }

        // connects to com port
        public bool ConnectToCom()
        {
            try
            {
                // SerialPort refuses a PortName change while open, so the port is closed before
                // reconfiguring.
                if(ComClient.IsOpen)
                {
                    ComClient.Close();
                }
                ComClient.PortName = WallData.ComName;
                ComClient.BaudRate = WallData.ComRate;
                ComClient.Open();
                return true;
            }
            catch(Exception)
            {
            }
            // Any failure in opening the port lands here and returns false without a message.
            return false;
        }

        //implementation of IDisposable::Dispose()
        public void Dispose()
        {
            try
            {
                // Shutdown is called only on a connected socket; a successful UDP Connect marks it
                // Connected.
                if (NetClient.Connected)
                {
                    NetClient.Shutdown(SocketShutdown.Both);
                }
                NetClient.Close();
                if (ComClient.IsOpen)
                {
                    ComClient.Close();
                }
            }
            catch(Exception)
            {
            }
            // IsActive is cleared even if closing threw, which is what lets WallCollectionModel
            // drop this connection.
            IsActive = false;
        }

        // write command to report file for debug purposes
        private void WriteCommandReport(string reportFileName, byte[] commandSequence)
        {
            // The log file is opened in append mode and closed after each command.
            StreamWriter streamWriter = new StreamWriter(reportFileName, true);
            streamWriter.WriteLine(string.Format("{0}: send command", DateTime.Now.ToString()));
            int length = 0;
            foreach (byte item in commandSequence)
            {
                // Each byte is written as two uppercase hex digits followed by a space.
                streamWriter.Write("{0:X2} ", item);
                if (++length == CommandReportLength)
                {
                    length = 0;
                    streamWriter.WriteLine();
                }
            }
            streamWriter.WriteLine();
            streamWriter.Close();

        }

        // send command to net
        private void SendCommandToNet(byte[] commandSequence)
        {
            // The command is logged before the send is attempted, so commands that fail to send
            // are logged as well.
            WriteCommandReport(netReportName, commandSequence);
            try
            {
                if (NetClient.Connected)
                {
                    NetClient.SendTo(commandSequence, new IPEndPoint(IPAddress.Parse(WallData.NetIP), WallData.NetPort));
                    // After each successful send, the calling thread pauses for the configured
                    // NetDelay.
                    System.Threading.Thread.Sleep(Configurator.ConfigurationData.NetDelay);
                }
                else
                {
                    MessageBox.Show("Client is not connected");
                }
            }
            catch(Exception)
            {
                MessageBox.Show("Client is not connected");
            }
        }

        //send command to com port
        private void SendCommandToCom(byte[] commandSequence)
        {
            WriteCommandReport(comReportName, commandSequence);
            try
            {
                // If the port is closed, the command is dropped silently after being logged.
                if (ComClient.IsOpen)
                {
                    ComClient.Write(commandSequence, 0, commandSequence.Length);
                }
            }
            catch(Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        // implementation of IEquatable<T>::Equals()
        public bool Equals(WallConnectionModel other)
        {
            // Two models are equal when their NetIP strings match, whatever their port, name or
            // serial settings.
            if (other == null)
                                return false;
            if (Object.ReferenceEquals(this, other))
                return true;

            // check whether the network addresses are equal
            return WallData.NetIP.Equals(other.WallData.NetIP);
        }

        // keeps CS happy
        public override int GetHashCode()
        {
            // Hashes the same NetIP string that Equals compares, so equal models produce equal
            // hashes.
            return WallData.NetIP.GetHashCode();
        }
    }
}
