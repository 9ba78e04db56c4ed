/*
 * Holds a device's screen resolution as a System.Drawing.Size and reports it through
 * NotifyPropertyChanged only when a different size is assigned.
 */
using System.Drawing;

namespace LandaLix.Models
{
	public class DeviceModel : BaseViewModel
	{

        private Size resolution;
        public Size Resolution
        {
            get
            {
                return resolution;
            }
            set
            {
                // Size compares width and height, so assigning an equal size raises no
                // notification.
                if (resolution != value)
                {
                    resolution = value;
                    NotifyPropertyChanged("Resolution");
                }
            }
        }

        #region Constructors
        public DeviceModel()
        {
        }

        public DeviceModel(int horizontalResolution, int verticalResolution)
        {
            // The constructors assign through the property so that the change-notification path
            // runs.
            Resolution = new Size(horizontalResolution, verticalResolution);
        }

        public DeviceModel(Size resolution)
        {
            Resolution = resolution;
        }
        #endregion
    }
}
