/*
 * Modal window for choosing a count of inputs between 2 and 32. The increment and decrement
 * buttons step the bound InputsCount and stop at the limits, while typed values are checked only
 * when OK is pressed. An out-of-range value on OK shows a warning, replaces the value and keeps
 * the window open so the user can confirm again. A valid value sets ModalResult to true and closes
 * the window.
 */
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls;

namespace LandaLix
{
	public partial class InputsCountDialog : Window, INotifyPropertyChanged
	{
    	public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName = "") {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        private const int MinInputsCount = 2;
        private const int MaxInputsCount = 32;
        
        private int inputsCount;
        public int InputsCount
        {
            get { return inputsCount; }
            set
            {
                if (inputsCount != value)
                {
                    inputsCount = value;
                    
                    NotifyPropertyChanged("InputsCount");
                }
            }
        }

        public bool ModalResult { get; private set; }
        
        //---------------------------------------------------
        
        public InputsCountDialog(int inputsCount)
        {
		    InitializeComponent();

		    // The starting value is taken as given, even outside 2..32; OnOkClick checks it later.
		    this.InputsCount = inputsCount;
		    this.DataContext = this;
        }

		//---------------------------------------------------

        public void OnGotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        public void OnIncClick(object sender, RoutedEventArgs e)
        {
			// The buttons never push past the limits; for example, 32 stays 32 and 2 stays 2.
			if (this.InputsCount < MaxInputsCount)
			{
			    this.InputsCount++;
			}
        }

        public void OnDecClick(object sender, RoutedEventArgs e)
        {
		    if (this.InputsCount > MinInputsCount)
			{
			    this.InputsCount--;
			}
        }
        
        public void OnOkClick(object sender, RoutedEventArgs e)
        {
		    if (this.InputsCount < MinInputsCount)
		    {
			    MessageBox.Show("Invalid inputs count", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                // A count that is too small is reset to 8, not to the minimum. The early return
                // keeps the dialog open so the user sees the new value before confirming.
                this.InputsCount = 8;
                
            	return;
		    }
			
			if (this.InputsCount > MaxInputsCount)
			{
			    MessageBox.Show("Can not set more than 32 inputs", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                // A count that is too large is pulled down to the maximum rather than reset, and
                // the dialog stays open.
                this.InputsCount = MaxInputsCount;
                
				return;
			}
			
		    this.ModalResult = true;
			this.Close();
		}

        public void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.ModalResult = false;
			this.Close();
        }
	    
		//---------------------------------------------------

        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
	}
}
