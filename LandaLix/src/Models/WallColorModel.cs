/*
 * Supplies the palette of wall colors that a view can bind to and mark as selected.
 * WallColorsManager fills its observable collection with a fixed set of ten brushes when it is
 * built. Each WallColorModel wraps one SolidColorBrush together with an IsSelected flag. Nothing
 * here keeps selection to a single color at a time.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace LandaLix.Models
{
    // wall color model
    public class WallColorModel : BaseViewModel
    {
        private SolidColorBrush wallBrush;
        private bool isSelected;

        // brush corresponding to wall color
        public SolidColorBrush WallBrush
        {
            get { return wallBrush; }
            set
            {
                // Brushes are compared by reference, so a different brush object of the same color
                // still raises a notification.
                if (wallBrush != value)
                {
                    wallBrush = value;
                    NotifyPropertyChanged("WallBrush");
                }
            }
        }

        // flag indicating whether this scheme is selected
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

        /// <summary>
        /// Setting the brush through the property raises "WallBrush" during construction, before
        /// any listener can be attached.
        /// </summary>
        public WallColorModel(SolidColorBrush wallBrush)
        {
            WallBrush = wallBrush;
        }
    }

    // wall color manager
    public class WallColorsManager : BaseViewModel
    {
        private ObservableCollection<WallColorModel> wallColors;

        // set of wall colors
        public ObservableCollection<WallColorModel> WallColors
        {
            get { return wallColors; }
            set
            {
                if(wallColors != value)
                {
                    wallColors = value;
                    NotifyPropertyChanged("WallColors");
                }
            }
        }

        // constructor
        public WallColorsManager()
        {
            // The collection must exist before CreateDefaultSet appends to it.
            WallColors = new ObservableCollection<WallColorModel>();
            CreateDefaultSet();
        }

        // create default wall color set
        public void CreateDefaultSet()
        {
            // Each call appends ten more entries and does not clear first; the order of these
            // calls sets the palette order, and FromRgb produces fully opaque colors.
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(83, 83, 83))));
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(255, 0, 0))));
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(175, 0, 0))));
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(255, 175, 0))));
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(175, 175, 0))));
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(0, 175, 0))));
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(0, 175, 175))));
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(0, 0, 175))));
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(175, 0, 175))));
            WallColors.Add(new WallColorModel(new SolidColorBrush(Color.FromRgb(175, 0, 255))));

        }
    }
}
