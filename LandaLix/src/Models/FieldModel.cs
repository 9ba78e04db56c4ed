/*
 * Models one field on the video wall. Its rectangle is kept in logical device pixels in Field, and
 * the on-screen Left, Top, Width and Height are derived by multiplying by ScaleX and ScaleY.
 * Setting Field or a scale recomputes the view values through UpdateSize. MoveView and ResizeView
 * go the other way, dividing view values back to logical ones with rounding and a minimum-size
 * clamp. The panel-button handlers mark the mouse event handled and forward to delegates assigned
 * from outside. Runtime-only state is excluded from XML with XmlIgnore.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace LandaLix.Models
{
    /// <summary>
    /// XmlInclude registers both derived types, so XmlSerializer can write and read them where a
    /// FieldModel is declared.
    /// </summary>
    [XmlInclude(typeof(SimpleFieldModel))]
    [XmlInclude(typeof(OverlayFieldModel))]
    public class FieldModel : BaseViewModel
    {
        /// <summary>
        /// Minimums are in logical pixels. ResizeView applies them here, and
        /// OverlayFieldModel.ResizeInnerField applies them to inner blocks.
        /// </summary>
        public static readonly int MinFieldWidth = 320;
        public static readonly int MinFieldHeight = 240;

        private string id;
        public string Id 
        { 
            get 
            { 
                return id; 
            } 
            set 
            { 
                if (id != value)
                {
                    id = value;
                    NotifyPropertyChanged("Id");
                }
            } 
        }

        /// <summary>
        /// The field is protected so MoveView and ResizeView can change single members of the
        /// Int32Rect struct directly; through the property they would be modifying a copy. Those
        /// methods then raise the notification themselves.
        /// </summary>
        protected Int32Rect field;
        public Int32Rect Field 
        { 
            get 
            { 
                return field; 
            } 
            set 
            { 
                if (field != value)
                {
                    field = value;
                    NotifyPropertyChanged("Field");
                    // UpdateSize runs after every real change of the rectangle so the view
                    // coordinates follow it.
                    UpdateSize();
                }
            } 
        }

        /// <summary>
        /// The scale setters have no equality check and no notification of their own. UpdateSize
        /// notifies Left, Top, Width and Height when they change. With the parameterless
        /// constructor the scales stay 0 until set, so every view value computes to 0.
        /// </summary>
        private double scaleX;
        public double ScaleX
        {
            get
            {
                return scaleX;
            }
            set
            {
                scaleX = value;
                UpdateSize();
            }
        }

        private double scaleY;
        public double ScaleY
        {
            get
            {
                return scaleY;
            }
            set
            {
                scaleY = value;
                UpdateSize();
            }
        }

        private double left;
        /// <summary>
        /// View-space coordinates, in the scaled units the UI draws with. Each raises a
        /// notification only when the value actually changes.
        /// </summary>
        public double Left { get { return left; } set { if (left != value) { left = value; NotifyPropertyChanged("Left"); } } }
        private double top;
        public double Top { get { return top; } set { if (top != value) { top = value; NotifyPropertyChanged("Top"); } } }
        private double width;
        public double Width { get { return width; } set { if (width != value) { width = value; NotifyPropertyChanged("Width"); } } }
        private double height;
        public double Height { get { return height; } set { if (height != value) { height = value; NotifyPropertyChanged("Height"); } } }

        /// <summary>
        /// NormalField holds the rectangle saved just before maximizing or occupying, so the field
        /// can be restored later.
        /// </summary>
        [XmlIgnore]
        public Int32Rect NormalField { get; protected set; }
        [XmlIgnore]
        public bool IsOccupied { get; set; }

        /// <summary>
        /// Starts at 2, the same value IsSelected gives to a selected field.
        /// </summary>
        private int depthIndex = 2;
        /// <summary>
        /// Определяет, какое поле будет отображаться поверх других.
        /// </summary>
        public int DepthIndex 
        {
            get
            {
                return depthIndex;
            }
            set
            {
                if(depthIndex != value)
                {
                    depthIndex = value;
                    NotifyPropertyChanged("DepthIndex");
                }
            }
        }

        private int videoInputIndex;
        public int VideoInputIndex 
        { 
            get 
            { 
                return videoInputIndex; 
            } 
            set 
            { 
                if (videoInputIndex != value)
                {
                    videoInputIndex = value;
                    NotifyPropertyChanged("VideoInputIndex");
                    // Derives the display name from the index, for example 3 gives "HDMI 3". It is
                    // set only when the index changes, so a field built with index 0 leaves
                    // VideoInputName unset.
                    VideoInputName = string.Format("HDMI {0}", VideoInputIndex.ToString());
                }
            } 
        }

        private string videoInputName;
        public string VideoInputName
        {
            get
            {
                return videoInputName;
            }
            set
            {
                if (videoInputName != value)
                {
                    videoInputName = value;
                    NotifyPropertyChanged("VideoInputName");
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
                    // A selected field gets DepthIndex 2 and an unselected one gets 1, which puts
                    // the selected field in front.
                    DepthIndex = IsSelected ? 2 : 1;
                }
            }
        }
        [XmlIgnore]
        public bool IsMaximized { get; protected set; }

        [XmlIgnore]
        public WallGridModel OwnerWall { get; set; }

        private List<int> linearPositions = new List<int>();
        /// <summary>
        /// Номера сегментов видеостены, занятые полем. Нумерация начинается с единицы.
        /// </summary>
        public List<int> LinearPositions
        {
            get
            {
                return linearPositions;
            }
            set
            {
                // Replacing the list raises no notification. IsOverlappedBy reads whatever list is
                // current.
                linearPositions = value;
            }
        }

        private byte[] activationCommand;
        /// <summary>
        /// hexBinary makes XmlSerializer write the command bytes as hexadecimal text.
        /// </summary>
        [XmlElement(DataType = "hexBinary")]
        public byte[] ActivationCommand 
        { 
            get
            {
                return activationCommand;
            }
            set
            {
                activationCommand = value;
            }
        }

        private byte[] deactivationCommand;
        [XmlElement(DataType = "hexBinary")]
        public byte[] DeactivationCommand
        {
            get
            {
                return deactivationCommand;
            }
            set
            {
                deactivationCommand = value;
            }
        }

        [XmlIgnore]
        public bool IsProcessed { get; set; }

        /// <summary>
        /// These callbacks are public fields set by the owning code and are never serialized. Each
        /// button handler checks its delegate for null before calling it.
        /// </summary>
        [XmlIgnore]
        public EditSizePositionDelegate EditSizePositionHandler;
        [XmlIgnore]
        public MoveFinishedDelegate MoveFinishedHandler;
        [XmlIgnore]
        public MaximizeDelegate MaximizeHandler;
        [XmlIgnore]
        public OccupyDelegate OccupyHandler;
        [XmlIgnore]
        public CBDModeDelegate CBDModeHandler;
        [XmlIgnore]
        public CloseDelegate CloseHandler;

        public FieldModel()
        {

        }

        public FieldModel(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Field is assigned while both scales are still 0, so the view values come out as 0. The
        /// two scale setters that follow then recompute them. VideoInputIndex is set last, which
        /// also sets VideoInputName.
        /// </summary>
        public FieldModel(WallGridModel owner, string id, int x, int y, int width, int height, int videoInputIndex, double scaleX = 1, double scaleY = 1)
        {
            OwnerWall = owner;
            Id = id;
            Field = new Int32Rect(x, y, width, height);
            ScaleX = scaleX;
            ScaleY = scaleY;
            VideoInputIndex = videoInputIndex;
        }

        public void UpdateSize()
        {
            // Example: Field.X 1920 with ScaleX 0.25 gives Left 480, and Field.Width 1280 gives
            // Width 320.
            Left = Field.X * ScaleX; Top = Field.Y * ScaleY;
            Width = Field.Width * ScaleX; Height = Field.Height * ScaleY;
        }

        public void Move(int x, int y)
        {
            // Builds a new rectangle and assigns it through the property, so the notification and
            // UpdateSize both run. Resize works the same way.
            Field = new Int32Rect(x, y, Field.Width, Field.Height);
        }

        public void Resize(int width, int height)
        {
            Field = new Int32Rect(Field.X, Field.Y, width, height);
        }

        public bool IsOverlappedBy(FieldModel field)
        {
            // Fields overlap when they share at least one segment number, for example {1,2} and
            // {2,3} share 2. If either list is empty the result is false.
            var overlap = LinearPositions.Intersect(field.LinearPositions);
            return overlap.Count() > 0;
        }

        /// <summary>
        /// Изменение положения поля на экране при перетаскивании. Изменяет также значение логического поля.
        /// </summary>
        /// <param name="x">Х-координата.</param>
        /// <param name="y">Y-координата.</param>
        public void MoveView(double x, double y)
        {
            // View values are stored as given, and the logical position is rounded from them.
            // Example: Left 481 at ScaleX 0.25 gives X 1924. UpdateSize is not called here, so
            // Left and Top keep the raw drag values.
            Left = x; Top = y;
            field.X = (int)System.Math.Round(Left / ScaleX);
            field.Y = (int)System.Math.Round(Top / ScaleY);
            NotifyPropertyChanged("Field");
        }

        public void ResizeView(double width, double height)
        {
            Width = width; Height = height;
            // Example: a view width of 60 at ScaleX 0.25 gives 240, which is below 320. It is
            // raised to 320, and Width is reset to 80 so the view matches the clamped logical
            // size.
            field.Width = (int)System.Math.Round(Width / ScaleX);
            field.Height = (int)System.Math.Round(Height / ScaleY);
            if (field.Width < MinFieldWidth)
            {
                field.Width = MinFieldWidth;
                Width = field.Width * ScaleX;
            }
            if (field.Height < MinFieldHeight)
            {
                field.Height = MinFieldHeight;
                Height = field.Height * ScaleY;
            }
            NotifyPropertyChanged("Field");
            // Runs after the logical size is final, so an override sees the clamped rectangle.
            UpdateResize();
        }

        /// <summary>
        /// Hook that is empty here. OverlayFieldModel overrides it to rescale its inner blocks.
        /// </summary>
        public virtual void UpdateResize()
        {

        }

        #region Обработчики кнопок панели управления поля
        
        /// <summary>
        /// Both the position and the size buttons call the same EditSizePositionHandler.
        /// </summary>
        public void OnPositionClick(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (EditSizePositionHandler != null)
                EditSizePositionHandler(this);
        }

        public void OnSizeClick(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (EditSizePositionHandler != null)
                EditSizePositionHandler(this);
        }

        public void OnCBDModeClick(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (CBDModeHandler != null)
                CBDModeHandler(this);
        }

        public void OnMaximizeClick(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (MaximizeHandler != null)
            {
                // The current rectangle is saved only when about to maximize, so restoring uses
                // the size from before maximizing. The handler receives the target state before
                // IsMaximized flips. With no handler assigned, nothing toggles.
                if (!IsMaximized)
                    NormalField = Field;
                MaximizeHandler(this, !IsMaximized);
                IsMaximized = !IsMaximized;
            }
        }

        public void OnOccupyClick(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (OccupyHandler != null)
            {
                // Works the same way as maximize: NormalField is saved before occupying, and the
                // handler gets the new state before IsOccupied flips.
                if (!IsOccupied)
                    NormalField = Field;
                OccupyHandler(this, !IsOccupied);
                IsOccupied = !IsOccupied;
            }
        }

        public void OnCloseClick(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (CloseHandler != null)
                CloseHandler(this);
        }
        #endregion
    }
}
