/*
 * Models one button of the video-input selection panel. Caption, IsOverlay and IsSelected notify
 * only when their value changes, while Id is a plain property with no notification. A left-button
 * press is passed to InputClickHandler if one has been assigned.
 */
using System.Windows.Input;

namespace LandaLix.Models
{
    /// <summary>
    /// Модель состояния кнопки на панели выбора видеовхода.
    /// </summary>
    public class InputModel : BaseViewModel
    {
        public int Id { get; set; }
        private string caption;
        public string Caption 
        { 
            get 
            {
                return caption;
            }
            set 
            { 
                if (caption != value)
                {
                    caption = value;
                    NotifyPropertyChanged("Caption");
                }
            }
        }

        private bool isOverlay;
        public bool IsOverlay
        {
            get
            {
                return isOverlay;
            }
            set
            {
                if (isOverlay != value)
                {
                    isOverlay = value;
                    NotifyPropertyChanged("IsOverlay");
                }
            }
        }

        private bool isSelected;
        public bool IsSelected 
        { 
            get 
            { 
                return isSelected;
            }
            set 
            { 
                if (isSelected != value)
                {
                    isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public InputClickDelegate InputClickHandler;
        public InputModel(int id, string caption, bool isSelected = false)
        {
            Id = id; Caption = caption;
            // IsSelected defaults to false, so constructing with false raises no IsSelected
            // notification.
            IsSelected = isSelected;
        }

        /// <summary>
        /// Unlike the FieldModel handlers, this one leaves e.Handled unchanged, so the routed event
        /// keeps travelling.
        /// </summary>
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (InputClickHandler != null)
                InputClickHandler(this);
        }
    }
}
