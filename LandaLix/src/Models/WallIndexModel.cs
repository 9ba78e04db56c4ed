/*
 * Bindable index label for the wall view: a number plus horizontal and vertical positions. Each of
 * the three raises a change notification only when its value actually differs.
 */
using System;

namespace LandaLix.Models
{
    // wall index model (means index hint displayed on the wall model)
    public class WallIndexModel : BaseViewModel
    {
        private double horizontalPosition;
        private double verticalPosition;
        private int index;

        // horizontal position on the wall model
        public double HorizontalPosition
        {
            get { return horizontalPosition; }
            set
            {
                // The doubles are compared exactly, so even a tiny change in position raises a
                // notification.
                if(horizontalPosition != value)
                {
                    horizontalPosition = value;
                    NotifyPropertyChanged("HorizontalPosition");
                }
            }
        }

        // vertical position on the wall model
        public double VerticalPosition
        {
            get { return verticalPosition; }
            set
            {
                if(verticalPosition != value)
                {
                    verticalPosition = value;
                    NotifyPropertyChanged("VerticalPosition");
                }
            }
        }

        // index
        public int Index
        {
            get { return index; }
            set
            {
                // Notifies "Index" only when the number differs from the current one.
                if(index != value)
                {
                    index = value;
                    NotifyPropertyChanged("Index");
                }
            }
        }

        // constructors
        public WallIndexModel()
        {
        }
        /// <summary>
        /// Values go through the setters, so any argument equal to the default of zero raises no
        /// notification.
        /// </summary>
        public WallIndexModel(double horizontalPosition, double verticalPosition, int index)
        {
            HorizontalPosition = horizontalPosition;
            VerticalPosition = verticalPosition;
            Index = index;
        }
    }
}
