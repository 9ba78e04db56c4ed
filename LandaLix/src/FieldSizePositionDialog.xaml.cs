/*
 * Modal window for editing a field's position and size within a bounded area. The constructor
 * copies an Int32Rect into four bound properties and stores the area's limits, and the user then
 * edits the values through bindings. On OK, CorrectData clamps the values into the area before
 * ModalResult is set and the window closes. Cancel closes with ModalResult false and leaves the
 * values as typed. Callers read PositionX, PositionY, SizeX and SizeY after the window closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls;

namespace LandaLix
{
	public partial class FieldSizePositionDialog : Window, INotifyPropertyChanged
	{
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName = "") {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Area limits that CorrectData uses to keep a field of at least 24 units inside the range
        /// 0..MaxSize on each axis.
        /// </summary>
        public int MaxSizeX { get; set; }
        public int MaxSizeY { get; set; }

        private int positionX;
        public int PositionX
        {
            get { return positionX; }
            set
            {
                if (positionX != value)
                {
                    positionX = value;
                    
                    NotifyPropertyChanged("PositionX");
                }
            }
        }

        private int positionY;
        public int PositionY
        {
            get { return positionY; }
            set
            {
                if (positionY != value)
                {
                    positionY = value;
                    
                    NotifyPropertyChanged("PositionY");
                }
            }
        }

        private int sizeX;
        public int SizeX
        {
            get { return sizeX; }
            set
            {
                if (sizeX != value)
                {
                    sizeX = value;
                    
                    NotifyPropertyChanged("SizeX");
                }
            }
        }

        private int sizeY;
        public int SizeY
        {
            get { return sizeY; }
            set
            {
                if (sizeY != value)
                {
                    sizeY = value;
					
                    NotifyPropertyChanged("SizeY");
                }
            }
        }

        public bool ModalResult { get; private set; }

        //-------------------------------------------------
        
        public FieldSizePositionDialog(Int32Rect field, int maxSizeX, int maxSizeY)
        {
            InitializeComponent();
            
            this.MaxSizeX = maxSizeX;
            this.MaxSizeY = maxSizeY;
            this.PositionX = field.X;
            this.PositionY = field.Y;
            this.SizeX = field.Width;
            this.SizeY = field.Height;

            // Set after the properties are filled, so the bindings pick up the field's values when
            // they attach.
            this.DataContext = this;
        }

        //-------------------------------------------------

        private void CorrectData()
        {
            // Math.Max runs first and Math.Min last, so the upper bound MaxSize-24 wins; this
            // leaves room for the 24-unit minimum size. For example, MaxSizeX 1920 and PositionX
            // 1910 give 1896.
            this.PositionX = Math.Min(Math.Max(this.PositionX, 0), this.MaxSizeX - 24);
            this.PositionY = Math.Min(Math.Max(this.PositionY, 0), this.MaxSizeY - 24);
			
            // Size is clamped after position, to the range 24..MaxSize-Position, so the field ends
            // inside the area. Continuing the example, SizeX 100 at PositionX 1896 becomes
            // 1920-1896 = 24.
            this.SizeX = Math.Min(Math.Max(this.SizeX, 24), this.MaxSizeX - this.PositionX);
            this.SizeY = Math.Min(Math.Max(this.SizeY, 24), this.MaxSizeY - this.PositionY);
        }
		
		//-------------------------------------------------

        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        //-------------------------------------------------

        public void OnGotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }
		
        //-------------------------------------------------

        public void OnOkClick(object sender, RoutedEventArgs e)
        {
		    // Clamping happens only here, so out-of-range values can be typed freely until OK is
		    // pressed.
		    CorrectData();
		    
            this.ModalResult = true;
			this.Close();
		}

        public void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.ModalResult = false;
			this.Close();
        }
	}
}
