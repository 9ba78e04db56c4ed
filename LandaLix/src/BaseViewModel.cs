/*
 * Base class for view models. Derived setters call NotifyPropertyChanged, and when no name is
 * passed, CallerMemberName fills in the calling property's name.
 */
using System.Runtime.CompilerServices;

namespace LandaLix
{
    public class BaseViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
