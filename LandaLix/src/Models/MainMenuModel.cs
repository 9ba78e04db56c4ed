/*
 * Holds the menu items a view binds to, and lets callers add items and switch their activity by
 * identifier. MainMenuModel owns an observable list of MenuItemModel objects. Each item loads its
 * picture from application resources when it is built, and keeps a click delegate that it calls
 * with its own Id. Activity is stored inverted as IsInactive, so SetItemActivity(id, true) sets
 * IsInactive to false. Every property setter here raises a change notification only when the new
 * value differs from the stored one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace LandaLix.Models
{
    // main menu model
    public class MainMenuModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for Items; replace it only through the setter so that bound views are
        /// notified.
        /// </summary>
        private ObservableCollection<MenuItemModel> items;

        // set of menu items
        public ObservableCollection<MenuItemModel> Items
        {
            get { return items; }
            set
            {
                // This is a reference comparison: assigning the same collection instance raises
                // nothing, while a new instance raises "Items" and bound views rebind to it.
                if(items != value)
                {
                    items = value;
                    NotifyPropertyChanged("Items");
                }
            }
        }

        // constructor
        public MainMenuModel()
        {
            // Assigned through the property so a notification fires; AddItem and SetItemActivity
            // rely on Items being non-null.
            Items = new ObservableCollection<MenuItemModel>();
        }

        // add item
        public void AddItem(string id, string caption, string tooltip, string pictureName, bool isInactive, MenuItemClickDelegate menuItemClickHandler = null)
        {
            // Items is an ObservableCollection, so the add raises its own collection-changed
            // notification. The handler may be null, in which case the new item ignores clicks.
            Items.Add(new MenuItemModel(id, caption, tooltip, pictureName, isInactive, menuItemClickHandler));
        }

        // sets activity of the item by its identifier
        public void SetItemActivity(string id, bool activity)
        {
            // Only the first item whose Id matches is changed, and later duplicates keep their
            // state. An unknown id yields null, and the call then does nothing.
            MenuItemModel menuItemModel = Items.Where((MenuItemModel item) => { return item.Id == id; }).FirstOrDefault();
            if (menuItemModel != null)
                menuItemModel.IsInactive = !activity;
        }
    }

    // menu item
    public class MenuItemModel : BaseViewModel
    {
        private string caption;
        private string tooltip;
        private System.Windows.Media.Imaging.BitmapImage picture;
        private bool isInactive;

        /// <summary>
        /// A public field rather than a property, so assigning it raises no notification; it is
        /// called with Id when the item is clicked.
        /// </summary>
        public MenuItemClickDelegate MenuItemClickHandler;

        // identifier of the item
        public string Id { get; set; }

        // caption of the item
        public string Caption
        {
            get { return caption; }
            set
            {
                if(caption != value)
                {
                    caption = value;
                    NotifyPropertyChanged("Caption");
                }
            }
        }

        // tooltip of the item
        public string Tooltip
        {
            get { return tooltip; }
            set
            {
                if(tooltip != value)
                {
                    tooltip = value;
                    NotifyPropertyChanged("Tooltip");
                }
            }
        }

        // picture of the item
        public System.Windows.Media.Imaging.BitmapImage Picture
        {
            get { return picture; }
            set
            {
                if(picture != value)
                {
                    picture = value;
                    NotifyPropertyChanged("Picture");
                }
            }
        }

        // indicates whether this item is inactive
        public bool IsInactive
        {
            get { return isInactive; }
            set
            {
                if(isInactive != value)
                {
                    isInactive = value;
                    NotifyPropertyChanged("IsInactive");
                }
            }
        }

        // constructor
        public MenuItemModel(string id, string caption, string tooltip, string pictureName, bool isInactive, MenuItemClickDelegate menuItemClickHandler = null)
        {
            this.Id = id;
            this.Caption = caption;
            this.Tooltip = tooltip;
            // The picture is built in the backing field between BeginInit and EndInit, bypassing
            // the setter's comparison, so the notification is raised by hand right after.
            this.picture = new System.Windows.Media.Imaging.BitmapImage();
            this.picture.BeginInit();
            this.picture.UriSource = new Uri("pack://application:,,,/Resources/Pictures/" + pictureName, UriKind.RelativeOrAbsolute);
            // With OnLoad, the bitmap is read fully into memory at EndInit instead of being
            // decoded lazily from the resource later.
            this.picture.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            this.picture.EndInit();
            this.NotifyPropertyChanged("Picture");
            this.IsInactive = isInactive;
            this.MenuItemClickHandler = menuItemClickHandler;
        }

        // mouse click handler
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Without a handler the click is ignored. The handler receives the item's Id, not the
            // item, so it must look the item up again if it needs it.
            if (MenuItemClickHandler != null)
                MenuItemClickHandler(Id);
        }
    }
}
