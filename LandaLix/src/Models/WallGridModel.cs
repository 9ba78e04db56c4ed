using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Size = System.Drawing.Size;

namespace LandaLix.Models
{
    /// <summary>
    /// The wall being edited. Displays are numbered from 1, row by row; outputs are kept in wall
    /// pixels and drawn at one scale for both axes. Every change goes to the wall as a command, a
    /// byte array of records: a record starts with its code, display, input, card, block and
    /// resolution numbers take one byte, every other number two bytes, high byte first.
    /// </summary>
    public class WallGridModel : BaseViewModel
    {
        private double viewWidth;
        private double viewHeight;
        private double areaWidth;
        private double areaHeight;
        private double fill;
        private int videoInputIndex;
        private ObservableCollection<WallGridLineModel> gridLines = new ObservableCollection<WallGridLineModel>();
        private ObservableCollection<WallIndexModel> indexes = new ObservableCollection<WallIndexModel>();
        private ObservableCollection<FieldModel> outputs = new ObservableCollection<FieldModel>();

        [XmlIgnore]
        public SendCommandDelegate SendCommandToNetHandler;
        [XmlIgnore]
        public SendCommandDelegate SendCommandToComHandler;
        [XmlIgnore]
        public EditFieldSizePositionDelegate EditFieldSizePositionHandler;

        // size of one display in its own pixels
        [XmlIgnore]
        public Size DeviceResolution { get; set; }

        public int DeviceResolutionWidth
        {
            get { return DeviceResolution.Width; }
            set { DeviceResolution = new Size(value, DeviceResolution.Height); }
        }

        public int DeviceResolutionHeight
        {
            get { return DeviceResolution.Height; }
            set { DeviceResolution = new Size(DeviceResolution.Width, value); }
        }

        public int ColumnsCount { get; set; }
        public int RowsCount { get; set; }
        public int CBDCardIndex { get; set; }
        public int CBDInputIndex { get; set; }

        // outputs (windows) placed on the wall
        public ObservableCollection<FieldModel> Outputs
        {
            get { return outputs; }
            set
            {
                if (outputs != value)
                {
                    outputs = value;
                    NotifyPropertyChanged("Outputs");
                }
            }
        }

        [XmlElement(DataType = "hexBinary")]
        public byte[] DeactivationCommand { get; set; }

        // wall size in wall pixels
        public int WallWidth { get { return ColumnsCount * DeviceResolution.Width; } }
        public int WallHeight { get { return RowsCount * DeviceResolution.Height; } }

        // view pixels per wall pixel
        [XmlIgnore]
        public double Scale { get; private set; }

        // size of the drawn wall
        [XmlIgnore]
        public double ViewWidth
        {
            get { return viewWidth; }
            set
            {
                if (viewWidth != value)
                {
                    viewWidth = value;
                    NotifyPropertyChanged("ViewWidth");
                }
            }
        }

        [XmlIgnore]
        public double ViewHeight
        {
            get { return viewHeight; }
            set
            {
                if (viewHeight != value)
                {
                    viewHeight = value;
                    NotifyPropertyChanged("ViewHeight");
                }
            }
        }

        // borders of the displays
        [XmlIgnore]
        public ObservableCollection<WallGridLineModel> GridLines
        {
            get { return gridLines; }
            set
            {
                if (gridLines != value)
                {
                    gridLines = value;
                    NotifyPropertyChanged("GridLines");
                }
            }
        }

        // numbers of the displays
        [XmlIgnore]
        public ObservableCollection<WallIndexModel> Indexes
        {
            get { return indexes; }
            set
            {
                if (indexes != value)
                {
                    indexes = value;
                    NotifyPropertyChanged("Indexes");
                }
            }
        }

        // input picked in the inputs panel; the selected simple output takes it
        [XmlIgnore]
        public int VideoInputIndex
        {
            get { return videoInputIndex; }
            set
            {
                videoInputIndex = value;
                NotifyPropertyChanged("VideoInputIndex");
                FieldModel field = Outputs.FirstOrDefault(item => item.IsSelected && item is SimpleFieldModel);
                if (field != null)
                    SwitchField(field, value);
            }
        }

        // constructors
        public WallGridModel()
        {
        }

        public WallGridModel(Size deviceResolution, int columnsCount, int rowsCount, double viewWidth, double viewHeight, double fill)
        {
            DeviceResolution = deviceResolution;
            ColumnsCount = columnsCount;
            RowsCount = rowsCount;
            Resize(viewWidth, viewHeight, fill);
        }

        /// <summary>
        /// Copies the wall and its outputs, each owned by the new wall and wired to it, unselected.
        /// The source may come from XML, with outputs that have no owner and no handlers.
        /// </summary>
        public WallGridModel(WallGridModel source, double viewWidth, double viewHeight, double fill)
        {
            DeviceResolution = source.DeviceResolution;
            ColumnsCount = source.ColumnsCount;
            RowsCount = source.RowsCount;
            CBDCardIndex = source.CBDCardIndex;
            CBDInputIndex = source.CBDInputIndex;
            DeactivationCommand = source.DeactivationCommand;
            foreach (FieldModel output in source.Outputs)
            {
                FieldModel copy;
                OverlayFieldModel overlay = output as OverlayFieldModel;
                if (overlay != null)
                {
                    OverlayFieldModel overlayCopy = new OverlayFieldModel(overlay);
                    foreach (SimpleFieldModel block in overlay.InnerFields)
                    {
                        overlayCopy.InnerFields.Add(new SimpleFieldModel(block)
                        {
                            OwnerField = overlayCopy,
                            MoveFinishedHandler = overlayCopy.MoveFieldFinished,
                            MaximizeHandler = overlayCopy.MaximizeField,
                            CloseHandler = overlayCopy.CloseField
                        });
                    }
                    copy = overlayCopy;
                }
                else
                {
                    copy = new SimpleFieldModel(output) { LinearPositions = new List<int>(output.LinearPositions) };
                }
                copy.IsSelected = false;
                AttachField(copy);
                Outputs.Add(copy);
            }
            Resize(viewWidth, viewHeight, fill);
        }

        /// <summary>
        /// Fits the wall into the view: fill times the smaller of the two ratios, the same for both
        /// axes. An empty view or wall gives a zero scale.
        /// </summary>
        public void Resize(double viewWidth, double viewHeight, double fill)
        {
            areaWidth = viewWidth;
            areaHeight = viewHeight;
            this.fill = fill;
            double scale = WallWidth > 0 && WallHeight > 0 ? fill * Math.Min(viewWidth / WallWidth, viewHeight / WallHeight) : 0;
            Scale = Math.Max(scale, 0);
            ViewWidth = WallWidth * Scale;
            ViewHeight = WallHeight * Scale;

            double displayWidth = DeviceResolution.Width * Scale;
            double displayHeight = DeviceResolution.Height * Scale;
            ObservableCollection<WallGridLineModel> lines = new ObservableCollection<WallGridLineModel>();
            for (int column = 0; column <= ColumnsCount; column++)
                lines.Add(new WallGridLineModel(new Point(column * displayWidth, 0), new Point(column * displayWidth, ViewHeight)));
            for (int row = 0; row <= RowsCount; row++)
                lines.Add(new WallGridLineModel(new Point(0, row * displayHeight), new Point(ViewWidth, row * displayHeight)));
            GridLines = lines;

            ObservableCollection<WallIndexModel> numbers = new ObservableCollection<WallIndexModel>();
            for (int row = 0; row < RowsCount; row++)
                for (int column = 0; column < ColumnsCount; column++)
                    numbers.Add(new WallIndexModel((column + 0.5) * displayWidth, (row + 0.5) * displayHeight, row * ColumnsCount + column + 1));
            Indexes = numbers;

            foreach (FieldModel output in Outputs)
            {
                output.ScaleX = output.ScaleY = Scale;
                OverlayFieldModel overlay = output as OverlayFieldModel;
                if (overlay != null)
                {
                    foreach (SimpleFieldModel block in overlay.InnerFields)
                        block.ScaleX = block.ScaleY = Scale;
                }
            }
        }

        // selects the given output alone
        public void SelectField(FieldModel field)
        {
            foreach (FieldModel output in Outputs)
                output.IsSelected = output == field;
        }

        /// <summary>
        /// A drop on an overlay's block gives the block the input; on a simple output, the output;
        /// on an empty part of the wall, a new output covering the display under the point.
        /// </summary>
        public void DropVideoInput(Point viewPosition, InputModel input)
        {
            if (Scale <= 0 || viewPosition.X < 0 || viewPosition.Y < 0 || viewPosition.X >= ViewWidth || viewPosition.Y >= ViewHeight)
                return;

            FieldModel target = Outputs.Where(item => IsInside(viewPosition, item.Left, item.Top, item.Width, item.Height))
                .OrderBy(item => item.DepthIndex).LastOrDefault();
            OverlayFieldModel overlay = target as OverlayFieldModel;
            if (overlay != null)
            {
                SimpleFieldModel block = overlay.InnerFields
                    .Where(item => IsInside(viewPosition, overlay.Left + item.Left, overlay.Top + OverlayFieldModel.OverlayStripHeight + item.Top, item.Width, item.Height))
                    .OrderBy(item => item.ZOrderIndex).LastOrDefault();
                if (block != null)
                {
                    block.VideoInputIndex = input.Id;
                    SelectField(overlay);
                    overlay.UpdateFieldOnOverlay(block);
                }
            }
            else if (target != null)
            {
                SelectField(target);
                SwitchField(target, input.Id);
            }
            else
            {
                int column = Math.Min((int)(viewPosition.X / Scale) / DeviceResolution.Width, ColumnsCount - 1);
                int row = Math.Min((int)(viewPosition.Y / Scale) / DeviceResolution.Height, RowsCount - 1);
                int id = 1;
                while (Outputs.Any(item => item.Id == id.ToString()))
                    id++;
                SimpleFieldModel field = new SimpleFieldModel(this, id.ToString(), column * DeviceResolution.Width, row * DeviceResolution.Height,
                    DeviceResolution.Width, DeviceResolution.Height, input.Id, Scale, Scale);
                AttachField(field);
                Outputs.Add(field);
                SelectField(field);
                ResizeFieldFinished(field);
            }
        }

        public void MoveOutputField(FieldModel field, int x, int y)
        {
            field.Move(x, y);
        }

        public void ResizeOutputField(FieldModel field, int width, int height)
        {
            field.Resize(width, height);
            field.UpdateResize();
        }

        /// <summary>
        /// Places an output that was moved or resized: its old displays are turned off, each other
        /// output that shares a display with it is closed, then it is sent to its new displays.
        /// </summary>
        public void ResizeFieldFinished(FieldModel field)
        {
            SendCommand(GetDisplaysOffCommand(field.LinearPositions));
            field.LinearPositions = GetCoveredDisplays(field.Field, ColumnsCount, RowsCount, DeviceResolution.Width, DeviceResolution.Height)
                .Select(item => item.Number).ToList();
            foreach (FieldModel output in Outputs.Where(item => item != field && item.IsOverlappedBy(field)).ToList())
                CloseField(output);
            SendFieldOnWall(field);
        }

        // maximize: the whole wall; restore: the field's normal rectangle
        public void MaximizeField(FieldModel field, bool maximize)
        {
            PlaceField(field, maximize ? new Int32Rect(0, 0, WallWidth, WallHeight) : field.NormalField);
        }

        // occupy: the whole displays the field touches; release: the field's normal rectangle
        public void OccupyField(FieldModel field, bool occupy)
        {
            Int32Rect rect = field.NormalField;
            if (occupy)
            {
                var displays = GetCoveredDisplays(field.Field, ColumnsCount, RowsCount, DeviceResolution.Width, DeviceResolution.Height);
                if (displays.Count == 0)
                    return;
                int left = displays.Min(item => item.Display.X), top = displays.Min(item => item.Display.Y);
                int right = displays.Max(item => item.Display.X + item.Display.Width), bottom = displays.Max(item => item.Display.Y + item.Display.Height);
                rect = new Int32Rect(left, top, right - left, bottom - top);
            }
            PlaceField(field, rect);
        }

        // a simple output becomes an overlay on the CBD input, an overlay a simple output again
        public void ChangeCBDMode(FieldModel field)
        {
            int index = Outputs.IndexOf(field);
            FieldModel changed;
            OverlayFieldModel overlay = field as OverlayFieldModel;
            if (overlay == null)
            {
                changed = new OverlayFieldModel(field, Scale, Scale) { VideoInputIndex = CBDInputIndex };
            }
            else
            {
                overlay.CloseAll();
                changed = new SimpleFieldModel(field, Scale, Scale) { LinearPositions = new List<int>(field.LinearPositions) };
            }
            Outputs[index] = changed;
            ResizeFieldFinished(changed);
        }

        // removes the output and turns its displays off
        public void CloseField(FieldModel field)
        {
            OverlayFieldModel overlay = field as OverlayFieldModel;
            if (overlay != null)
                overlay.CloseAll();
            Outputs.Remove(field);
            SendCommand(GetDisplaysOffCommand(field.LinearPositions));
        }

        // sets the displays' output resolution and scales every output to it
        public void SetResolution(ResolutionModel oldResolution, ResolutionModel newResolution, int index)
        {
            List<byte> command = new List<byte> { 0x07, (byte)index };
            AddNumbers(command, newResolution.Width, newResolution.Height);
            SendCommand(command.ToArray());
            DeviceResolution = new Size(newResolution.Width, newResolution.Height);
            foreach (FieldModel output in Outputs)
            {
                Int32Rect rect = output.Field;
                output.Field = new Int32Rect(rect.X * newResolution.Width / oldResolution.Width, rect.Y * newResolution.Height / oldResolution.Height,
                    rect.Width * newResolution.Width / oldResolution.Width, rect.Height * newResolution.Height / oldResolution.Height);
                output.UpdateResize();
            }
            Resize(areaWidth, areaHeight, fill);
        }

        public void EnableSound()
        {
            SendCommand(new byte[] { 0x08, 1 });
        }

        // clears the wall and sends every output and overlay block again
        public void RefreshOnWall()
        {
            SendCommand(GetClearAllCommandForWall(ColumnsCount, RowsCount));
            foreach (FieldModel output in Outputs)
            {
                SendFieldOnWall(output);
                OverlayFieldModel overlay = output as OverlayFieldModel;
                if (overlay != null)
                {
                    foreach (SimpleFieldModel block in overlay.InnerFields)
                    {
                        SendCommand(GetLinearOutputCommandForChildField(block, overlay.InnerFields.ToList(), overlay.InnerFields.Count));
                        SendCommand(GetLinearSwitchCommandForOverlayField(block, block.VideoInputIndex));
                    }
                }
            }
        }

        // 0x01 for every display of the wall
        public static byte[] GetClearAllCommandForWall(int columnsCount, int rowsCount)
        {
            return GetDisplaysOffCommand(Enumerable.Range(1, columnsCount * rowsCount));
        }

        /// <summary>
        /// 0x02 for each display the field touches: the part V of the display D that the field R
        /// covers, in D's pixels, and the part of R it shows, in ten-thousandths of R.
        /// deactivationCommand gets 0x01 for the same displays.
        /// </summary>
        public static byte[] GetLinearOutputCommandForField(FieldModel field, out List<byte> deactivationCommand, int columnsCount, int deviceWidth, int deviceHeight)
        {
            Int32Rect r = field.Field;
            List<byte> command = new List<byte>();
            var displays = GetCoveredDisplays(r, columnsCount, int.MaxValue, deviceWidth, deviceHeight);
            foreach (var display in displays)
            {
                Int32Rect v = display.Part;
                command.Add(0x02);
                command.Add((byte)display.Number);
                AddNumbers(command, v.X - display.Display.X, v.Y - display.Display.Y, v.Width, v.Height,
                    (v.X - r.X) * 10000 / r.Width, (v.Y - r.Y) * 10000 / r.Height, v.Width * 10000 / r.Width, v.Height * 10000 / r.Height);
            }
            deactivationCommand = GetDisplaysOffCommand(displays.Select(item => item.Number)).ToList();
            return command.ToArray();
        }

        // 0x03 for each display the field touches
        public static byte[] GetLinearSwitchCommandForField(FieldModel field, int videoInputIndex, int columnsCount, int deviceWidth, int deviceHeight)
        {
            List<byte> command = new List<byte>();
            foreach (var display in GetCoveredDisplays(field.Field, columnsCount, int.MaxValue, deviceWidth, deviceHeight))
            {
                command.Add(0x03);
                command.Add((byte)display.Number);
                command.Add((byte)videoInputIndex);
            }
            return command.ToArray();
        }

        /// <summary>
        /// 0x04: the block of an overlay on the CBD card, in the card's fixed frame; the block is
        /// measured against the overlay below its strip.
        /// </summary>
        public byte[] GetLinearOutputCommandForChildField(SimpleFieldModel child, List<SimpleFieldModel> children, int count)
        {
            FieldModel overlay = Outputs.First(item => item is OverlayFieldModel && (item as OverlayFieldModel).InnerFields.Contains(child));
            int width = overlay.Field.Width;
            double height = overlay.Field.Height - OverlayFieldModel.OverlayStripHeight / overlay.ScaleY;
            List<byte> command = new List<byte> { 0x04, (byte)CBDCardIndex, (byte)count, Convert.ToByte(child.Id) };
            AddNumbers(command,
                child.Field.X * OverlayFieldModel.FixedHorizontalResolution / width,
                (int)(child.Field.Y * OverlayFieldModel.FixedVerticalResolution / height),
                child.Field.Width * OverlayFieldModel.FixedHorizontalResolution / width,
                (int)(child.Field.Height * OverlayFieldModel.FixedVerticalResolution / height));
            return command.ToArray();
        }

        // 0x05 for each block from 1 to maxBlocks of the CBD card that the overlay does not hold
        public byte[] GetLinearCloseCommandForChildField(OverlayFieldModel overlay, int maxBlocks)
        {
            List<byte> command = new List<byte>();
            for (int block = 1; block <= maxBlocks; block++)
            {
                if (overlay.InnerFields.Any(item => item.Id == block.ToString()))
                    continue;
                command.Add(0x05);
                command.Add((byte)CBDCardIndex);
                command.Add((byte)block);
            }
            return command.ToArray();
        }

        // 0x06: the block of the CBD card takes the input
        public byte[] GetLinearSwitchCommandForOverlayField(SimpleFieldModel child, int input)
        {
            return new byte[] { 0x06, (byte)CBDCardIndex, Convert.ToByte(child.Id), (byte)input };
        }

        // wires an output to this wall
        private void AttachField(FieldModel field)
        {
            field.OwnerWall = this;
            field.EditSizePositionHandler = EditFieldSizePosition;
            field.MoveFinishedHandler = ResizeFieldFinished;
            field.MaximizeHandler = MaximizeField;
            field.OccupyHandler = OccupyField;
            field.CBDModeHandler = ChangeCBDMode;
            field.CloseHandler = CloseField;
        }

        private void EditFieldSizePosition(FieldModel field)
        {
            if (EditFieldSizePositionHandler != null)
                EditFieldSizePositionHandler(field, WallWidth, WallHeight);
        }

        // the output's displays show it and take its input
        private void SendFieldOnWall(FieldModel field)
        {
            List<byte> deactivationCommand;
            SendCommand(GetLinearOutputCommandForField(field, out deactivationCommand, ColumnsCount, DeviceResolution.Width, DeviceResolution.Height));
            SendCommand(GetLinearSwitchCommandForField(field, field.VideoInputIndex, ColumnsCount, DeviceResolution.Width, DeviceResolution.Height));
        }

        // the output's displays take another input
        private void SwitchField(FieldModel field, int videoInputIndex)
        {
            field.VideoInputIndex = videoInputIndex;
            SendCommand(GetLinearSwitchCommandForField(field, videoInputIndex, ColumnsCount, DeviceResolution.Width, DeviceResolution.Height));
        }

        private void PlaceField(FieldModel field, Int32Rect rect)
        {
            field.Field = rect;
            field.UpdateResize();
            ResizeFieldFinished(field);
        }

        // sends a non-empty command to every attached channel
        public void SendCommand(byte[] command)
        {
            if (command.Length == 0)
                return;
            if (SendCommandToComHandler != null)
                SendCommandToComHandler(command);
            if (SendCommandToNetHandler != null)
                SendCommandToNetHandler(command);
        }

        private static bool IsInside(Point point, double left, double top, double width, double height)
        {
            return point.X >= left && point.X < left + width && point.Y >= top && point.Y < top + height;
        }

        private static void AddNumbers(List<byte> command, params int[] numbers)
        {
            foreach (int number in numbers)
            {
                command.Add((byte)(number >> 8));
                command.Add((byte)number);
            }
        }

        private static byte[] GetDisplaysOffCommand(IEnumerable<int> displays)
        {
            List<byte> command = new List<byte>();
            foreach (int display in displays)
            {
                command.Add(0x01);
                command.Add((byte)display);
            }
            return command.ToArray();
        }

        // displays (numbered from 1) that the rectangle covers, each with its own rectangle and the part covered
        private static List<(int Number, Int32Rect Display, Int32Rect Part)> GetCoveredDisplays(Int32Rect field, int columnsCount, int rowsCount, int deviceWidth, int deviceHeight)
        {
            var result = new List<(int Number, Int32Rect Display, Int32Rect Part)>();
            if (deviceWidth <= 0 || deviceHeight <= 0)
                return result;
            for (int row = Math.Max(0, field.Y / deviceHeight); row < rowsCount && row * deviceHeight < field.Y + field.Height; row++)
            {
                for (int column = Math.Max(0, field.X / deviceWidth); column < columnsCount && column * deviceWidth < field.X + field.Width; column++)
                {
                    Int32Rect display = new Int32Rect(column * deviceWidth, row * deviceHeight, deviceWidth, deviceHeight);
                    int left = Math.Max(field.X, display.X), top = Math.Max(field.Y, display.Y);
                    int right = Math.Min(field.X + field.Width, display.X + deviceWidth), bottom = Math.Min(field.Y + field.Height, display.Y + deviceHeight);
                    result.Add((row * columnsCount + column + 1, display, new Int32Rect(left, top, right - left, bottom - top)));
                }
            }
            return result;
        }
    }
}
