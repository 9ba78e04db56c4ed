/*
 * Collects connection settings for the caller: a serial port and baud rate, or a network IP and
 * port, plus a wall color. The constructor reads the system's port names, seeds the network
 * values, selects the first color and then picks a port and a rate. Serial and network mode
 * exclude each other through the two check handlers. OK and Cancel set ModalResult and close the
 * window, so the caller reads the chosen values after the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Diagnostics;

using LandaLix.Models;

namespace LandaLix
{
    public partial class SettingsDialog : Window, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name when called from inside a property; the setters here
        /// pass their names explicitly.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Members

        public SettingsDialog(String desiredSerialPortName, int desiredSerialPortRate, string desiredNetIP, int desiredNetPort) : base()
        {
            InitializeComponent();

            // Because the network values are set inside the same try, an exception from
            // GetPortNames leaves the IP and port unset as well.
            try
            {
                SerialPortNames = SerialPort.GetPortNames().ToList();

                SelectedNetIP = desiredNetIP;
                SelectedNetPort = desiredNetPort;
            }
            catch (Exception)
            {
            }

            // First() throws on an empty sequence, so this needs the manager to provide at least
            // one color.
            ColorsManager = new WallColorsManager();
            SelectColor(ColorsManager.WallColors.First());

            // Bindings read the values already set above when the DataContext is assigned.
            this.DataContext = this;

            // The desired port is kept only if the system lists it. For example, with ports COM1
            // and COM3, a desired COM5 falls back to COM1, and an empty name also gives COM1.
            if (SerialPortNames.Count > 0)
            {
                if (String.IsNullOrEmpty(desiredSerialPortName))
                {
                    SelectedPortName = SerialPortNames.First();
                }
                else
                {
                    if (SerialPortNames.Contains(desiredSerialPortName))
                    {
                        SelectedPortName = desiredSerialPortName;
                    }
                    else
                    {
                        SelectedPortName = SerialPortNames.First();
                    }
                }

                // Rates are filled only when some port exists; with no ports, SerialPortRates
                // stays unset and SelectedPortRate stays 0.
                UpdateRates(desiredSerialPortRate);
            }
        }

        /// <summary>
        /// Fixed list offered for every port; index 5, 115200, is the default that UpdateRates
        /// picks.
        /// </summary>
        static int[] SerialBaudRates = new int[] { 9600, 14400, 19200, 38400, 57600, 115200, 128000 };

        public String ConnectionName
        {
            get => connectionName;
            set
            {
                if (connectionName != value)
                {
                    connectionName = value;
                    NotifyPropertyChanged("ConnectionName");
                }
            }
        }

        public List<String> SerialPortNames
        {
            get => serialPortNames;
            set
            {
                if (serialPortNames != value)
                {
                    serialPortNames = value;
                    NotifyPropertyChanged("SerialPortNames");
                }
            }
        }
        public String SelectedPortName
        {
            get => selectedPortName;
            set
            {
                if (selectedPortName != value)
                {
                    selectedPortName = value;
                    NotifyPropertyChanged("SelectedPortName");
                }
            }
        }
        public List<int> SerialPortRates
        {
            get => serialPortRates;
            set
            {
                if (serialPortRates != value)
                {
                    serialPortRates = value;
                    NotifyPropertyChanged("SerialPortRates");
                }
            }
        }
        public int SelectedPortRate
        {
            get => selectedPortRate;
            set
            {
                if (selectedPortRate != value)
                {
                    selectedPortRate = value;
                    NotifyPropertyChanged("SelectedPortRate");
                }
            }
        }

        public string SelectedNetIP
        {
            get => selectedNetIP;
            set
            {
                if (selectedNetIP != value)
                {
                    selectedNetIP = value;
                    NotifyPropertyChanged("SelectedNetIP");
                }
            }
        }

        public int SelectedNetPort
        {
            get => selectedNetPort;
            set
            {
                if (selectedNetPort != value)
                {
                    selectedNetPort = value;
                    NotifyPropertyChanged("SelectedNetPort");
                }
            }
        }

        public bool IsSerialConnectionEnabled
        {
            get => isSerialConnectionEnabled;
            set
            {
                if (isSerialConnectionEnabled != value)
                {
                    isSerialConnectionEnabled = value;
                    NotifyPropertyChanged("IsSerialConnectionEnabled");
                }
            }
        }

        /// <summary>
        /// Starts true while the serial flag defaults to false, so network mode is preselected.
        /// </summary>
        bool isNetworkConnectionEnabled = true;
        public bool IsNetworkConnectionEnabled
        {
            get => isNetworkConnectionEnabled;
            set
            {
                if (isNetworkConnectionEnabled != value)
                {
                    isNetworkConnectionEnabled = value;
                    NotifyPropertyChanged("IsNetworkConnectionEnabled");
                }
            }
        }

        public WallColorModel SelectedColor
        {
            get => selectedColor;
            set
            {
                if (selectedColor != value)
                {
                    selectedColor = value;
                    NotifyPropertyChanged("SelectedColor");
                }
            }
        }

        public WallColorsManager ColorsManager { get; private set; } = null;

        /// <summary>
        /// A new list is built on each call, so the reference-comparing setter always raises
        /// SerialPortRates. A negative rate gives 115200. Any other rate is kept only if it is in
        /// the list: for example, 4800 or 0 falls back to 9600.
        /// </summary>
        void UpdateRates(int desiredSerialPortRate = -1)
        {
            try
            {
                SerialPortRates = new List<int>(SerialBaudRates);
                if (desiredSerialPortRate < 0)
                {
                    SelectedPortRate = SerialPortRates[5];
                }
                else
                {
                    if (SerialPortRates.Contains(desiredSerialPortRate))
                    {
                        SelectedPortRate = desiredSerialPortRate;
                    }
                    else
                    {
                        SelectedPortRate = SerialPortRates.First();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stays false unless OK was pressed; closing the window any other way leaves it false.
        /// </summary>
        public bool ModalResult { get; private set; } = false;

        public void SerialConnectionCheck(object sender, RoutedEventArgs e)
        {
            // Both flags are set on each check, so only one connection kind is enabled.
            IsSerialConnectionEnabled = true;
            IsNetworkConnectionEnabled = false;
        }
        public void NetworkConnectionCheck(object sender, RoutedEventArgs e)
        {
            IsSerialConnectionEnabled = false;
            IsNetworkConnectionEnabled = true;
        }

        public void OnSerialPortNamesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No rate is passed, so picking another port resets the rate to 115200 and drops the
            // rate given to the constructor.
            UpdateRates();
        }

        /// <summary>
        /// Starts the service program at ServicePath, unless a process named ServiceProcessName
        /// is already running.
        /// </summary>
        public void OnServiceClick(object sender, RoutedEventArgs e)
        {
            // GetProcessesByName matches the process name without its extension; any failure, such
            // as a missing file at ServicePath, is shown in a message box instead of propagating.
            try
            {
                if (Process.GetProcessesByName(Configurator.ConfigurationData.ServiceProcessName).Length == 0)
                {
                    Process.Start(Configurator.ConfigurationData.ServicePath);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The direct cast means this handler must be attached only to TextBoxes; selecting all
            // lets typing replace the old value.
            TextBox box = (TextBox)sender;
            box.SelectAll();
        }

        public void OnOkClick(object sender, RoutedEventArgs e)
        {
            ModalResult = true;
            Close();
        }

        public void OnCancelClick(object sender, RoutedEventArgs e)
        {
            ModalResult = false;
            Close();
        }

        public void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down, so the state is checked before
            // moving the window.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        void SelectColor(WallColorModel colorModel)
        {
            // Cleared first, so a null model, or one that is not in the manager's list, leaves no
            // color selected.
            SelectedColor = null;
            if (colorModel != null)
            {
                foreach (var item in ColorsManager.WallColors)
                {
                    // Each item's flag is rewritten, so exactly the matching item ends selected
                    // and any earlier selection is cleared.
                    item.IsSelected = item == colorModel;
                    if (item.IsSelected){
                        SelectedColor = item;
                    }
                }
            }
        }

        public void OnColorMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The clicked element's DataContext must be a WallColorModel from the manager's list
            // for it to become selected.
            WallColorModel model = (WallColorModel)(sender as FrameworkElement).DataContext;
            SelectColor(model);
        }

        /// <summary>
        /// Backing fields for the notifying properties above.
        /// </summary>
        String connectionName;
        List<String> serialPortNames;
        String selectedPortName;
        List<int> serialPortRates;
        int selectedPortRate;

        String selectedNetIP;
        Int32 selectedNetPort;
        bool isSerialConnectionEnabled;

        WallColorModel selectedColor;
    }
}
