/*
 * Drives WallGridModel through the calls the view makes: drops, moves, maximize, occupy, CBD mode,
 * a resolution change and a layout reload. Each test checks both the resulting field rectangles
 * and the byte commands the wall sends. Every wall gets a SendCommandToComHandler that records
 * each command as a BitConverter hex string in the shared sent list. Tests therefore clear that
 * list just before the step they check and compare the exact sequence. Drop points are in view
 * pixels and field rectangles in wall pixels. NewWall and NewWallWithOverlay also serve
 * ConfigurationTests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using LandaLix.Models;
using Xunit;
using Size = System.Drawing.Size;

namespace LandaLix.Tests
{
    // A 2 x 2 wall of 1920 x 1080 displays drawn 900 x 506.25 (scale 0.234375): a display is 450 view pixels wide.
    public class WallGridModelTests
    {
        /// <summary>
        /// Collects the hex form of every command the wall sends, in order.
        /// </summary>
        private readonly List<string> sent = new List<string>();
        private readonly WallGridModel wall;

        public WallGridModelTests()
        {
            // xUnit creates a new instance for each test, so each test starts with an empty list
            // and a wall without outputs.
            wall = NewWall(sent);
        }

        internal static WallGridModel NewWall(List<string> sent)
        {
            // A 1000 x 600 view with factor 0.9 leaves 900 x 540; the expected values fit the 3840
            // x 2160 wall by width: 900 / 3840 = 0.234375, and 2160 × 0.234375 = 506.25, under
            // 540.
            var wall = new WallGridModel(new Size(1920, 1080), 2, 2, 1000, 600, 0.9) { CBDCardIndex = 1, CBDInputIndex = 7 };
            // BitConverter.ToString gives dash-separated hex pairs, the form in which every
            // expected command below is written.
            wall.SendCommandToComHandler = command => sent.Add(BitConverter.ToString(command));
            return wall;
        }

        // a simple output on display 1 and an overlay on display 4 holding one painted block
        internal static WallGridModel NewWallWithOverlay(List<string> sent)
        {
            WallGridModel wall = NewWall(sent);
            // View point (10, 10) lies on display 1 and (460, 300) on display 4: x past 450 is
            // column 2, and y past 253.125 is row 2.
            wall.DropVideoInput(new Point(10, 10), new InputModel(2, "HDMI-2"));
            wall.DropVideoInput(new Point(460, 300), new InputModel(3, "HDMI-3"));
            // CBDModeHandler turns the second output into an OverlayFieldModel, which the cast on
            // the next line relies on.
            wall.Outputs[1].CBDModeHandler(wall.Outputs[1]);
            ((OverlayFieldModel)wall.Outputs[1]).AddInnerField(new Point(0, 0), new Point(225.1, 112.6), new System.Windows.Size(450, 229));
            return wall;
        }

        // as FieldModel.OnMaximizeClick and OnOccupyClick keep it before they call their handlers
        private static void KeepNormalField(FieldModel field)
        {
            // Copies the current Field into NormalField, the rectangle that the un-maximize and
            // un-occupy steps return to in the test below.
            typeof(FieldModel).GetProperty("NormalField").SetValue(field, field.Field);
        }

        [Fact]
        public void ResizeFitsTheWallAndAnEmptyViewGivesZeroScale()
        {
            // A zero-sized view leaves nothing to fit the wall into, so the scale and the view
            // width stay 0.
            var empty = new WallGridModel(new Size(1920, 1080), 2, 2, 0, 0, 0.9);
            Assert.Equal(0, empty.Scale);
            Assert.Equal(0, empty.ViewWidth);

            Assert.Equal(0.234375, wall.Scale, 12);
            Assert.Equal(900, wall.ViewWidth, 9);
            Assert.Equal(506.25, wall.ViewHeight, 9);
            Assert.Equal(6, wall.GridLines.Count);
            Assert.Equal(new[] { 1, 2, 3, 4 }, wall.Indexes.Select(item => item.Index));
            // Display 2's index sits at 675, the middle of the second 450-pixel column (450 +
            // 225).
            Assert.Equal(675, wall.Indexes[1].HorizontalPosition, 9);
        }

        [Fact]
        public void DropOnAnEmptyDisplayMakesASelectedOutputThere()
        {
            // x 950 lies past the 900-pixel view, so no display is hit and nothing is created or
            // sent.
            wall.DropVideoInput(new Point(950, 10), new InputModel(3, "HDMI-3"));
            Assert.Empty(wall.Outputs);

            // x 460 falls in column 2 of row 1, so the output takes display 2's wall rectangle
            // (1920, 0, 1920, 1080).
            wall.DropVideoInput(new Point(460, 10), new InputModel(3, "HDMI-3"));

            FieldModel field = Assert.Single(wall.Outputs);
            Assert.Equal(new Int32Rect(1920, 0, 1920, 1080), field.Field);
            Assert.True(field.IsSelected);
            Assert.Same(wall, field.OwnerWall);
            Assert.Equal(new[] { 2 }, field.LinearPositions);
            // A drop on an empty display sends exactly these two commands, in this order.
            Assert.Equal(new[] { "02-02-00-00-00-00-07-80-04-38-00-00-00-00-27-10-27-10", "03-02-03" }, sent);
        }

        [Fact]
        public void AnOutputTakesAnInputByDropOrFromTheInputsPanelWhenSelected()
        {
            wall.DropVideoInput(new Point(460, 10), new InputModel(3, "HDMI-3"));
            FieldModel field = wall.Outputs[0];
            wall.DropVideoInput(new Point(10, 10), new InputModel(1, "HDMI-1"));
            FieldModel other = wall.Outputs[1];
            sent.Clear();

            // the press that starts the drag reaches the inputs panel after the drop
            wall.DropVideoInput(new Point(500, 50), new InputModel(5, "HDMI-5"));
            wall.VideoInputIndex = 5;
            Assert.True(field.IsSelected);
            Assert.False(other.IsSelected);
            wall.VideoInputIndex = 6;
            // With no output selected, setting VideoInputIndex to 8 sends nothing and changes no
            // output.
            wall.SelectField(null);
            wall.VideoInputIndex = 8;

            Assert.Equal(2, wall.Outputs.Count);
            Assert.Equal(1, other.VideoInputIndex);
            Assert.Equal(6, field.VideoInputIndex);
            // A selection from the panel names the input "HDMI 6", with a space, unlike the names
            // that dropped InputModels carry.
            Assert.Equal("HDMI 6", field.VideoInputName);
            Assert.Equal(new[] { "03-02-05", "03-02-05", "03-02-06" }, sent);
        }

        [Fact]
        public void ADropOnAnOverlayGoesToTheBlockUnderItOrNowhere()
        {
            WallGridModel overlayWall = NewWallWithOverlay(sent);
            var overlay = (OverlayFieldModel)overlayWall.Outputs[1];
            overlayWall.SelectField(null);
            sent.Clear();

            // This point on display 4 misses the painted block, so the drop is ignored and nothing
            // is sent.
            overlayWall.DropVideoInput(new Point(460, 260), new InputModel(9, "HDMI-9"));
            Assert.Empty(sent);

            // A drop on the block sets the block's input, not the overlay's, and selects the
            // overlay.
            overlayWall.DropVideoInput(new Point(460, 300), new InputModel(9, "HDMI-9"));
            Assert.Equal(9, overlay.InnerFields[0].VideoInputIndex);
            Assert.True(overlay.IsSelected);
            Assert.Equal(new[] { "04-01-01-01-00-00-00-00-03-C0-02-12", "06-01-01-09" }, sent);
        }

        [Fact]
        public void AMoveAcrossTwoDisplaysClosesTheOutputItNowOverlaps()
        {
            wall.DropVideoInput(new Point(10, 10), new InputModel(1, "HDMI-1"));
            wall.DropVideoInput(new Point(460, 10), new InputModel(2, "HDMI-2"));
            FieldModel moved = wall.Outputs[0];
            sent.Clear();

            // x 960 in wall pixels puts the left half on display 1 and the right half on display
            // 2, where the second output was; once the move finishes, that output is gone.
            wall.MoveOutputField(moved, 960, 0);
            moved.MoveFinishedHandler(moved);

            Assert.Equal(new[] { moved }, wall.Outputs);
            Assert.Equal(new[] { 1, 2 }, moved.LinearPositions);
            Assert.Equal(new[]
            {
                "01-01", "01-02",
                "02-01-03-C0-00-00-03-C0-04-38-00-00-00-00-13-88-27-10-02-02-00-00-00-00-03-C0-04-38-13-88-00-00-13-88-27-10",
                "03-01-01-03-02-01"
            }, sent);
        }

        [Fact]
        public void MaximizeAndOccupyTakeTheWallOrTheTouchedDisplaysAndGiveThemBack()
        {
            wall.DropVideoInput(new Point(10, 10), new InputModel(1, "HDMI-1"));
            FieldModel field = wall.Outputs[0];
            KeepNormalField(field);
            sent.Clear();

            // Maximize widens the field to the whole 3840 x 2160 wall and all four displays.
            field.MaximizeHandler(field, true);
            Assert.Equal(new Int32Rect(0, 0, 3840, 2160), field.Field);
            Assert.Equal(new[] { 1, 2, 3, 4 }, field.LinearPositions);
            Assert.Equal("01-01", sent[0]);

            sent.Clear();
            // Un-maximizing returns to the NormalField kept above, back on display 1 only.
            field.MaximizeHandler(field, false);
            Assert.Equal(new Int32Rect(0, 0, 1920, 1080), field.Field);
            Assert.Equal(new[] { 1 }, field.LinearPositions);
            Assert.Equal("01-01-01-02-01-03-01-04", sent[0]);

            // At (2000, 100), the 1920 x 1080 field spans x 2000 to 3920 and y 100 to 1180, which
            // touches displays 2 and 4 in column 2.
            wall.MoveOutputField(field, 2000, 100);
            KeepNormalField(field);
            // Occupy snaps the field to the full column it touches, (1920, 0, 1920, 2160).
            field.OccupyHandler(field, true);
            Assert.Equal(new Int32Rect(1920, 0, 1920, 2160), field.Field);
            Assert.Equal(new[] { 2, 4 }, field.LinearPositions);

            // Releasing occupy gives back the off-grid rectangle kept by KeepNormalField, not a
            // snapped one.
            field.OccupyHandler(field, false);
            Assert.Equal(new Int32Rect(2000, 100, 1920, 1080), field.Field);
        }

        [Fact]
        public void CBDModeMakesAnOverlayWhoseBlocksGoToTheCard()
        {
            wall.DropVideoInput(new Point(10, 10), new InputModel(1, "HDMI-1"));
            // CBD mode replaces the simple output with an overlay that takes input 7, the wall's
            // CBDInputIndex.
            wall.Outputs[0].CBDModeHandler(wall.Outputs[0]);

            OverlayFieldModel overlay = Assert.IsType<OverlayFieldModel>(Assert.Single(wall.Outputs));
            Assert.Equal(7, overlay.VideoInputIndex);
            Assert.True(overlay.IsSelected);
            Assert.Equal("03-01-07", sent.Last());

            // two blocks painted, each sent as a mouse-up does
            overlay.AddInnerField(new Point(0, 0), new Point(225.1, 112.6), new System.Windows.Size(450, 229));
            overlay.UpdateFieldOnOverlay(overlay.PaintingField);
            overlay.AddInnerField(new Point(225.1, 0), new Point(450, 112.6), new System.Windows.Size(450, 229));
            overlay.UpdateFieldOnOverlay(overlay.PaintingField);
            // The first painted block gets Id 1 and the second Id 2, as the close step below
            // shows.
            SimpleFieldModel block = overlay.InnerFields[0];
            sent.Clear();
            // Moving the first block by 96 x 48 wall pixels and finishing the move sends these
            // three commands, in order.
            block.Move(96, 48);
            block.MoveFinishedHandler(block);
            Assert.Equal(new[]
            {
                "05-01-03-05-01-04",
                "04-01-02-01-00-60-00-35-03-C0-02-12",
                "06-01-01-01"
            }, sent);

            sent.Clear();
            // Closing the first block leaves only the block with Id 2.
            block.CloseHandler(block);
            Assert.Equal("2", Assert.Single(overlay.InnerFields).Id);
            Assert.Equal(new[] { "05-01-01-05-01-03-05-01-04" }, sent);

            sent.Clear();
            // Calling CBDModeHandler on the overlay turns it back into a simple output.
            overlay.CBDModeHandler(overlay);
            Assert.IsType<SimpleFieldModel>(Assert.Single(wall.Outputs));
            Assert.Equal("05-01-01-05-01-02-05-01-03-05-01-04", sent[0]);
        }

        [Fact]
        public void ALayoutReadBackFromTheLayoutsFileIsAppliedThroughTheCopysHandlers()
        {
            // A wall is built from the overlay wall at the same view size, and the layout holding
            // it is serialized to a string and read back.
            var layouts = new ObservableCollection<LayoutModel> { new LayoutModel(new WallGridModel(NewWallWithOverlay(sent), 1000, 600, 0.9), "Morning") };
            var serializer = new XmlSerializer(typeof(ObservableCollection<LayoutModel>));
            var writer = new StringWriter();
            serializer.Serialize(writer, layouts);
            var read = ((ObservableCollection<LayoutModel>)serializer.Deserialize(new StringReader(writer.ToString())))[0].WallModel;
            // XmlSerializer does not restore OwnerWall, which is why a new wall is built from the
            // read one below.
            Assert.Null(read.Outputs[0].OwnerWall);

            // Every output of the new wall must have that wall as its OwnerWall, and none starts
            // out selected.
            var copy = new WallGridModel(read, 1000, 600, 0.9);
            sent.Clear();
            // The handler is attached after construction, so only the commands from RefreshOnWall
            // onward are recorded.
            copy.SendCommandToComHandler = command => sent.Add(BitConverter.ToString(command));

            Assert.All(copy.Outputs, output => Assert.Same(copy, output.OwnerWall));
            Assert.All(copy.Outputs, output => Assert.False(output.IsSelected));
            copy.RefreshOnWall();
            // Commands starting with 02 are left out of the comparison; the rest must arrive in
            // exactly this order.
            Assert.Equal(new[] { "01-01-01-02-01-03-01-04", "03-01-02", "03-04-07", "04-01-01-01-00-00-00-00-03-C0-02-12", "06-01-01-01" },
                sent.Where(item => !item.StartsWith("02")));

            sent.Clear();
            // Closing the simple output and then the overlay's only block shows that the copy's
            // handlers send the commands; after the first close, Outputs[0] is the overlay.
            copy.Outputs[0].CloseHandler(copy.Outputs[0]);
            var overlay = (OverlayFieldModel)copy.Outputs[0];
            overlay.InnerFields[0].CloseHandler(overlay.InnerFields[0]);
            Assert.Equal(new[] { "01-01", "05-01-01-05-01-02-05-01-03-05-01-04" }, sent);
        }

        [Fact]
        public void SetResolutionSendsItAndScalesTheOutputs()
        {
            wall.DropVideoInput(new Point(460, 10), new InputModel(1, "HDMI-1"));
            sent.Clear();

            // Going from 1920 x 1080 to 1280 x 720 sends one command and scales each field by 1280
            // / 1920 = 2/3, so x 1920 becomes 1280.
            wall.SetResolution(new ResolutionModel(1920, 1080), new ResolutionModel(1280, 720), 1);

            Assert.Equal(new[] { "07-01-05-00-02-D0" }, sent);
            Assert.Equal(new Size(1280, 720), wall.DeviceResolution);
            Assert.Equal(new Int32Rect(1280, 0, 1280, 720), wall.Outputs[0].Field);
            // The view width stays 900 because the wall is now 2560 pixels wide: 900 / 2560 =
            // 0.3515625.
            Assert.Equal(900, wall.ViewWidth, 9);
        }

        [Fact]
        public void TheStaticCommandsWorkFromTheRectangleAlone()
        {
            // The static helpers need no wall instance: the rectangle (960, 0, 1920, 1080)
            // straddles the first two displays of a 2-column wall of 1920 x 1080 displays.
            var field = new SimpleFieldModel { Field = new Int32Rect(960, 0, 1920, 1080) };
            List<byte> deactivation;

            // The out parameter receives the deactivation bytes for the displays the rectangle
            // covers.
            WallGridModel.GetLinearOutputCommandForField(field, out deactivation, 2, 1920, 1080);

            Assert.Equal("01-01-01-02", BitConverter.ToString(deactivation.ToArray()));
            Assert.Equal("03-01-04-03-02-04", BitConverter.ToString(WallGridModel.GetLinearSwitchCommandForField(field, 4, 2, 1920, 1080)));
            Assert.Equal("01-01-01-02-01-03-01-04", BitConverter.ToString(WallGridModel.GetClearAllCommandForWall(2, 2)));
        }
    }
}
