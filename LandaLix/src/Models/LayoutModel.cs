/*
 * Holds a named wall layout: its wall model, name and selection flag, each raising a change
 * notification when set. Left-button clicks on the layout are passed on by click count to its two
 * handlers, which receive the layout's name.
 */
using System.Windows.Input;
using System.Xml.Serialization;

namespace LandaLix.Models
{
    // saved state of a wall, kept in config.xml and exported to the layouts file
    public class LayoutModel : BaseViewModel
    {
        private string name;
        private WallGridModel wallModel;
        private bool isSelected;

        /// <summary>
        /// These handlers are left out of XML, so a layout read back from XML has none until they
        /// are set again.
        /// </summary>
        [XmlIgnore]
        public MenuItemClickDelegate LayoutClickHandler;
        [XmlIgnore]
        public MenuItemClickDelegate LayoutDoubleClickHandler;

        // name of the layout
        public string Name
        {
            get { return name; }
            set
            {
                // Assigning an equal value raises no notification.
                if (name != value)
                {
                    name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        // wall model of the layout
        public WallGridModel WallModel
        {
            get { return wallModel; }
            set
            {
                if (wallModel != value)
                {
                    wallModel = value;
                    NotifyPropertyChanged("WallModel");
                }
            }
        }

        // flag indicating whether this layout is selected
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        // constructors
        public LayoutModel()
        {
        }

        /// <summary>
        /// Setting through the properties, not the fields, raises the WallModel and Name
        /// notifications.
        /// </summary>
        public LayoutModel(WallGridModel wallModel, string name)
        {
            WallModel = wallModel;
            Name = name;
        }

        // mouse click handler: one click selects, a double click applies
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click count of three or more matches no case and does nothing. A null handler is
            // skipped rather than called.
            switch (e.ClickCount)
            {
                case 1:
                    if (LayoutClickHandler != null)
                        LayoutClickHandler(Name);
                    break;

                case 2:
                    if (LayoutDoubleClickHandler != null)
                        LayoutDoubleClickHandler(Name);
                    break;
            }
        }
    }
}
