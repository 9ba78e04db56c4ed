/*
 * Bindable line segment of the wall grid, given by a start point and an end point. Each point
 * raises a change notification only when it is set to different coordinates.
 */
using System.Windows;

namespace LandaLix.Models
{
    // wall grid line (segment of grid) model
    public class WallGridLineModel : BaseViewModel
    {
        private Point startPosition;
        private Point endPosition;

        // start position of the grid line
        public Point StartPosition
        {
            get { return startPosition; }
            set
            {
                // Point is a value type compared by coordinates, so setting the same position
                // again raises nothing.
                if(startPosition != value)
                {
                    startPosition = value;
                    NotifyPropertyChanged("StartPosition");
                }
            }
        }

        // end position of the grid line
        public Point EndPosition
        {
            get { return endPosition; }
            set
            {
                if (endPosition != value)
                {
                    endPosition = value;
                    NotifyPropertyChanged("EndPosition");
                }
            }
        }

        // constructors
        public WallGridLineModel()
        {
        }
        /// <summary>
        /// Assigned through the properties, so each point raises a notification unless it equals
        /// the default (0,0).
        /// </summary>
        public WallGridLineModel(Point startPosition, Point endPosition)
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
        }
    }
}
