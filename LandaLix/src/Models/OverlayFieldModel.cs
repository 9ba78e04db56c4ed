/*
 * Models a wall field that holds up to MaxBlocksCount inner SimpleFieldModel blocks, drawn by
 * dragging the mouse inside it. A press starts painting mode and adds a block of minimum size.
 * Moves resize that block, and release finalizes it: it stores its relative geometry, reorders
 * depths and sends commands to the wall through OwnerWall. Block rectangles are in logical pixels
 * relative to the overlay. The LeftRel, TopRel, WidthRel and HeightRel fractions let UpdateResize
 * rescale the blocks when the overlay changes size. Vertical fractions use the overlay height
 * minus the top strip converted to logical units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Threading;

namespace LandaLix.Models
{
    public class OverlayFieldModel : FieldModel
    {
        /// <summary>
        /// The block limit is checked on mouse down. The same value is the top ZOrderIndex and the
        /// count passed when building close commands.
        /// </summary>
        public static readonly int MaxBlocksCount = 4;

        private ObservableCollection<SimpleFieldModel> innerFields = new ObservableCollection<SimpleFieldModel>();
        public ObservableCollection<SimpleFieldModel> InnerFields 
        { 
            get 
            { 
                return innerFields; 
            } 
            set 
            { 
                if (innerFields != value)
                {
                    innerFields = value;
                    NotifyPropertyChanged("InnerFields");
                }
            } 
        }
        [XmlIgnore]
        public bool IsInPaintingMode { get; private set; }
        [XmlIgnore]
        public Point StartFieldPosition;
        [XmlIgnore]
        public Point EndFieldPosition;
        [XmlIgnore]
        public SimpleFieldModel PaintingField { get; private set; }

        public static readonly int FixedHorizontalResolution = 1920;
        public static readonly int FixedVerticalResolution = 1080;

        // height in view pixels of the strip on top of an overlay output
        public const double OverlayStripHeight = 24d;

        /// <summary>
        /// Необходимый конструктор без параметров для XmlSerializer.
        /// </summary>
        public OverlayFieldModel() : base() { }

        public OverlayFieldModel(string id) : base(id) { }

        public OverlayFieldModel(WallGridModel owner, string id, int x, int y, int width, int height, int videoInputIndex, double scaleX = 1.0, double scaleY = 1.0)
               : base(owner, id, x, y, width, height, videoInputIndex, scaleX, scaleY)
        {

        }

        public OverlayFieldModel(WallGridModel owner, string id, Int32Rect field, int videoInputIndex, double scaleX = 1.0, double scaleY = 1.0)
            : this(owner, id, field.X, field.Y, field.Width, field.Height, videoInputIndex, scaleX, scaleY)
        {

        }
        
        /// <summary>
        /// Converts a generic field, taking the scales from the arguments rather than from the
        /// source. LinearPositions is copied into a new list so the two objects do not share one
        /// list, and the source's handlers are carried over.
        /// </summary>
        public OverlayFieldModel(FieldModel field, double scaleX = 1.0, double scaleY = 1.0) 
            : this(field.OwnerWall, field.Id, field.Field.X, field.Field.Y, field.Field.Width, field.Field.Height, field.VideoInputIndex, scaleX, scaleY)
        {
            IsSelected = field.IsSelected;
            LinearPositions = new List<int>(field.LinearPositions);
            EditSizePositionHandler = field.EditSizePositionHandler;
            MoveFinishedHandler = field.MoveFinishedHandler;
            MaximizeHandler = field.MaximizeHandler;
            OccupyHandler = field.OccupyHandler;
            CBDModeHandler = field.CBDModeHandler;
            CloseHandler = field.CloseHandler;
        }

        /// <summary>
        /// Copies geometry, scales, selection and segment list only. Handlers and InnerFields are
        /// not carried over.
        /// </summary>
        public OverlayFieldModel(OverlayFieldModel field) 
            : this(field.OwnerWall, field.Id, field.Field.X, field.Field.Y, field.Field.Width, field.Field.Height, field.VideoInputIndex, field.ScaleX, field.ScaleY)
        {
            IsSelected = field.IsSelected;
            LinearPositions = new List<int>(field.LinearPositions);
        }

        private string GenerateLinearFieldId()
        {
            // Returns the lowest of 1 to 4 not yet used as a block Id. Example: with "1" and "3"
            // present it returns "2". With no blocks, or with all four taken, it returns "1".
            int[] blockIds = { 1, 2, 3, 4 };
            int result = 1;
            if (InnerFields.Count > 0)
            {
                foreach (var id in blockIds)
                {
                    if (InnerFields.Where(item => item.Id == id.ToString()).Count() == 0)
                    {
                        result = id;
                        break;
                    }
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Добавление внутреннего поля.
        /// </summary>
        /// <param name="startFieldPosition">Начальные координаты поля.</param>
        /// <param name="endFieldPosition">Конечные координаты поля.</param>
        /// <param name="ownerFieldSize">Размер оверлейного поля.</param>
        public void AddInnerField(Point startFieldPosition, Point endFieldPosition, Size ownerFieldSize)
        {
            int x = (int)(startFieldPosition.X / ScaleX);
            int y = (int)(startFieldPosition.Y / ScaleY);
            // Width and height are differences of truncated logical values. Example at scale 0.25:
            // start (40,30) and end (120,90) give x 160, y 120, width 480-160=320 and height
            // 360-120=240.
            int width = (int)(endFieldPosition.X / ScaleX) - (int)(startFieldPosition.X / ScaleX);
            int height = (int)(endFieldPosition.Y / ScaleY) - (int)(startFieldPosition.Y / ScaleY);
            Int32Rect field = new Int32Rect(x, y, width, height);
            // Each new block gets video input 1, this overlay as owner and the same scales. Its
            // move, maximize and close callbacks are bound to this overlay's methods.
            PaintingField = new SimpleFieldModel(this, GenerateLinearFieldId(), field, 1, this.ScaleX, this.ScaleY);
            PaintingField.MoveFinishedHandler = MoveFieldFinished;
            PaintingField.MaximizeHandler = MaximizeField;
            PaintingField.CloseHandler = CloseField;
            InnerFields.Add(PaintingField);
        }

        /// <summary>
        /// Изменение размеров внутреннего поля.
        /// </summary>
        /// <param name="field">Изменяемое поле.</param>
        /// <param name="startFieldPosition">Координаты мыши 1.</param>
        /// <param name="endFieldPosition">Координаты мыши 2.</param>
        public void ResizeInnerField(FieldModel field, Point startFieldPosition, Point endFieldPosition)
        {
            // Only width and height change, and the block's origin stays put. Example at ScaleX
            // 0.25: start 40 and end 80 give a width of 160, which is raised to 320. There is no
            // upper clamp here; the mouse handlers limit the end point to the element size.
            int startX = (int)(startFieldPosition.X / ScaleX);
            int startY = (int)(startFieldPosition.Y / ScaleY);
            int endX = (int)(endFieldPosition.X / ScaleX);
            int endY = (int)(endFieldPosition.Y / ScaleY);
            int width = endX - startX; int height = endY - startY;
            width = width < MinFieldWidth ? MinFieldWidth : width;
            height = height < MinFieldHeight ? MinFieldHeight : height;
            field.Resize(width, height);
        }

        public void UpdateFieldRelative(SimpleFieldModel field)
        {
            field.LeftRel = (double)field.Field.X / Field.Width;
            // The usable height excludes the strip. Example: overlay height 1080 at ScaleY 0.25
            // gives 1080-96=984, so a block with Y 492 gets TopRel 0.5. The horizontal fractions
            // use the full width.
            field.TopRel = field.Field.Y / (Field.Height - OverlayStripHeight / ScaleY);
            field.WidthRel = (double)field.Field.Width / Field.Width;
            field.HeightRel = field.Field.Height / (Field.Height - OverlayStripHeight / ScaleY);
        }

        public void ResizeFieldFinished(SimpleFieldModel field)
        {
            // Clears the wall first, then stores the new fractions, then sends the new layout for
            // this block.
            CloseFieldOnWall(field);
            UpdateFieldRelative(field);
            UpdateFieldOnOverlay(field);
        }

        public override void UpdateResize()
        {
            foreach (var item in InnerFields)
            {
                // Inverse of UpdateFieldRelative, truncated to whole pixels. Example: LeftRel 0.5
                // with the overlay resized to width 960 moves the block to X 480.
                item.Move((int)(Field.Width * item.LeftRel), (int)((Field.Height - OverlayStripHeight / ScaleY) * item.TopRel));
                item.Resize((int)(Field.Width * item.WidthRel), (int)((Field.Height - OverlayStripHeight / ScaleY) * item.HeightRel));
                item.UpdateSize();
            }
        }

        public void MoveFieldFinished(FieldModel field)
        {
            CloseFieldOnWall(field);
            // Expects a SimpleFieldModel; other types become null through the as cast.
            UpdateFieldRelative(field as SimpleFieldModel);
            UpdateFieldOnOverlay(field);
        }

        public void MaximizeField(FieldModel field, bool maximize)
        {
            CloseFieldOnWall(field);
            if (maximize)
            {
                field.Move(0, 0);
                // Fills the overlay below the strip. Example: 1920x1080 at ScaleY 0.25 gives a
                // block of 1920x984 at 0,0.
                field.Resize(Field.Width, Field.Height - (int)(OverlayStripHeight / ScaleY));
            }
            else
            {
                // Restores the NormalField that FieldModel.OnMaximizeClick saved before calling
                // this handler.
                field.Move(field.NormalField.X, field.NormalField.Y);
                field.Resize(field.NormalField.Width, field.NormalField.Height);
            }
            UpdateFieldRelative(field as SimpleFieldModel);
            UpdateFieldOnOverlay(field);
        }

        /// <summary>
        /// Closes on the wall every block that the overlay does not hold, on every attached
        /// channel; the field argument does not affect the command.
        /// </summary>
        public void CloseFieldOnWall(FieldModel field)
        {
            // Uses this overlay's OwnerWall, so it must be set. Inner blocks are created with a
            // null OwnerWall.
            OwnerWall.SendCommand(OwnerWall.GetLinearCloseCommandForChildField(this, OverlayFieldModel.MaxBlocksCount));
        }

        /// <summary>
        /// Закрытие всех внутренних полей для изменения их количества.
        /// </summary>
        public void CloseAll()
        {
            // Walks from the end because CloseField removes items. A forward index would skip the
            // element that shifts into a removed slot.
            var last = InnerFields.Count - 1;
            for (int i = last; i > -1; i--)
                CloseField(InnerFields[i]);
        }

        public void CloseField(FieldModel field)
        {
            // The block leaves InnerFields before the close command is built.
            RemoveInnerField(field);
            CloseFieldOnWall(field);
        }

        /// <summary>
        /// Удаление внутреннего поля.
        /// </summary>
        /// <param name="field">Удаляемое поле.</param>
        public void RemoveInnerField(FieldModel field)
        {
            // A null argument is ignored. A field that is not a SimpleFieldModel casts to null and
            // removes nothing.
            if (field != null)
                InnerFields.Remove(field as SimpleFieldModel);
        }

        #region Обработка событий мыши оверлейного поля
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // New painting starts only below the block limit. The event is marked handled in every
            // case, so parents never receive the press.
            if (InnerFields.Count < OverlayFieldModel.MaxBlocksCount)
            {
                FrameworkElement element = sender as FrameworkElement;
                // Capturing the mouse keeps move and release events coming to this element even
                // after the pointer leaves it.
                element.CaptureMouse();
                IsInPaintingMode = true;
                StartFieldPosition = e.GetPosition(element);
                // The initial block has the minimum logical size, converted to view units,
                // starting at the press point.
                AddInnerField(StartFieldPosition, StartFieldPosition + new Vector(FieldModel.MinFieldWidth * ScaleX, FieldModel.MinFieldHeight * ScaleY), new Size(element.ActualWidth, element.ActualHeight));
            }
            e.Handled = true;
        }

        public void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsInPaintingMode)
            {
                IsInPaintingMode = false;
                FrameworkElement element = sender as FrameworkElement;
                if (element.IsMouseCaptured)
                {
                    element.ReleaseMouseCapture();
                    EndFieldPosition = e.GetPosition(element);
                    // Limits the end point to the element's right and bottom edges. Dragging left
                    // or up is not limited here, but ResizeInnerField then enforces the minimum
                    // size.
                    EndFieldPosition.X = Math.Min(EndFieldPosition.X, element.ActualWidth);
                    EndFieldPosition.Y = Math.Min(EndFieldPosition.Y, element.ActualHeight);
                    ResizeInnerField(PaintingField, StartFieldPosition, EndFieldPosition);
                    // Same formulas as UpdateFieldRelative.
                    PaintingField.LeftRel = (double)PaintingField.Field.X / Field.Width;
                    PaintingField.TopRel = PaintingField.Field.Y / (Field.Height - OverlayStripHeight / ScaleY);
                    PaintingField.WidthRel = (double)PaintingField.Field.Width / Field.Width;
                    PaintingField.HeightRel = PaintingField.Field.Height / (Field.Height - OverlayStripHeight / ScaleY);
                    // Every other block above depth 1 drops by one, and the new block takes depth
                    // 4. Example: existing depths 4 and 3 become 3 and 2.
                    foreach (var item in InnerFields)
                    {
                        if (item != PaintingField)
                        {
                            if (item.ZOrderIndex > 1)
                                item.ZOrderIndex -= 1;
                        }
                    }
                    PaintingField.ZOrderIndex = OverlayFieldModel.MaxBlocksCount;

                    // Only the release sends commands; mouse moves resize the block locally.
                    UpdateFieldOnOverlay(PaintingField);
                }
            }
            e.Handled = true;
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (IsInPaintingMode)
            {
                FrameworkElement element = sender as FrameworkElement;
                if (element.IsMouseCaptured)
                {
                    EndFieldPosition = e.GetPosition(element);
                    EndFieldPosition.X = Math.Min(EndFieldPosition.X, element.ActualWidth);
                    EndFieldPosition.Y = Math.Min(EndFieldPosition.Y, element.ActualHeight);
                    ResizeInnerField(PaintingField, StartFieldPosition, EndFieldPosition);
                }
            }
            e.Handled = true;
        }
        #endregion

        public void UpdateFieldOnOverlay(FieldModel field)
        {
            // Nothing is sent unless the overlay is selected. The output layout goes first, then
            // the input switch, each to the COM handler and the network handler when they are set.
            if (IsSelected)
            {
                // Passes a ToList snapshot of the current blocks and their count.
                byte[] outputCmd = OwnerWall.GetLinearOutputCommandForChildField(field as SimpleFieldModel, InnerFields.ToList(), InnerFields.Count);
                if (OwnerWall.SendCommandToComHandler != null)
                    OwnerWall.SendCommandToComHandler(outputCmd);
                if (OwnerWall.SendCommandToNetHandler != null)
                {
                    OwnerWall.SendCommandToNetHandler(outputCmd);
                    // Thread.Sleep blocks the calling thread for NetDelay after each network send;
                    // from the mouse handlers that is the UI thread.
                    Thread.Sleep(Configurator.ConfigurationData.NetDelay);
                }
                // Uses the block's own VideoInputIndex, which is 1 for blocks made by
                // AddInnerField.
                byte[] switchCmd = OwnerWall.GetLinearSwitchCommandForOverlayField(field as SimpleFieldModel, field.VideoInputIndex);
                if (OwnerWall.SendCommandToComHandler != null)
                    OwnerWall.SendCommandToComHandler(switchCmd);
                if (OwnerWall.SendCommandToNetHandler != null)
                {
                    OwnerWall.SendCommandToNetHandler(switchCmd);
                    Thread.Sleep(Configurator.ConfigurationData.NetDelay);
                }
            }
        }
    }
}
