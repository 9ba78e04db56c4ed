/*
 * Forwards UI events from the elements drawn for each output to that output's FieldModel, which it
 * finds through the element's DataContext. Button clicks go to the field's own click handlers. A
 * move or size drag changes the field on every delta and hands it on when the drag ends. Mouse
 * events on an overlay go to its OverlayFieldModel.
 */
using LandaLix.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LandaLix.Controls
{
    /// <summary>
    /// Draws a WallGridModel; the events of each output's elements go to the output's model.
    /// </summary>
    public partial class WallGridControl : UserControl
    {
        public WallGridControl()
        {
            InitializeComponent();
        }

        private static FieldModel GetField(object sender)
        {
            // Every handler depends on this lookup, so each sender must be a FrameworkElement
            // whose DataContext is a FieldModel; otherwise the member access or the cast throws.
            return (FieldModel)(sender as FrameworkElement).DataContext;
        }

        // a click selects the output
        public void OnFieldPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FieldModel field = GetField(sender);
            // Only a field wired to a wall has OwnerWall set, so a click on any other field
            // selects nothing.
            if (field.OwnerWall != null)
                field.OwnerWall.SelectField(field);
        }

        public void OnPositionClick(object sender, MouseButtonEventArgs e) => GetField(sender).OnPositionClick(sender, e);

        public void OnSizeClick(object sender, MouseButtonEventArgs e) => GetField(sender).OnSizeClick(sender, e);

        public void OnCBDModeClick(object sender, MouseButtonEventArgs e) => GetField(sender).OnCBDModeClick(sender, e);

        public void OnMaximizeClick(object sender, MouseButtonEventArgs e) => GetField(sender).OnMaximizeClick(sender, e);

        public void OnOccupyClick(object sender, MouseButtonEventArgs e) => GetField(sender).OnOccupyClick(sender, e);

        public void OnCloseClick(object sender, MouseButtonEventArgs e) => GetField(sender).OnCloseClick(sender, e);

        public void OnMoveDragDelta(object sender, DragDeltaEventArgs e)
        {
            FieldModel field = GetField(sender);
            // The drag change is added to the field's current view position, e.g. Left 40 and
            // HorizontalChange 5 move it to 45.
            field.MoveView(field.Left + e.HorizontalChange, field.Top + e.VerticalChange);
        }

        public void OnMoveDragCompleted(object sender, DragCompletedEventArgs e)
        {
            FieldModel field = GetField(sender);
            // For an output wired to a wall this is the wall's ResizeFieldFinished; for a block
            // inside an overlay it is the overlay's MoveFieldFinished.
            if (field.MoveFinishedHandler != null)
                field.MoveFinishedHandler(field);
        }

        public void OnSizeDragDelta(object sender, DragDeltaEventArgs e)
        {
            FieldModel field = GetField(sender);
            // Same as moving, but the drag change is added to the current width and height.
            field.ResizeView(field.Width + e.HorizontalChange, field.Height + e.VerticalChange);
        }

        // an inner block is placed by its overlay, an output by its wall
        public void OnSizeDragCompleted(object sender, DragCompletedEventArgs e)
        {
            FieldModel field = GetField(sender);
            // The overlay is found only when the field is a SimpleFieldModel whose OwnerField is
            // an OverlayFieldModel; any other field gives null here.
            OverlayFieldModel overlay = field is SimpleFieldModel ? (field as SimpleFieldModel).OwnerField as OverlayFieldModel : null;
            if (overlay != null)
                overlay.ResizeFieldFinished(field as SimpleFieldModel);
            else if (field.OwnerWall != null)
                field.OwnerWall.ResizeFieldFinished(field);
        }

        /// <summary>
        /// These three handlers cast directly, so they must be attached only to elements whose
        /// DataContext is an OverlayFieldModel.
        /// </summary>
        public void OnOverlayMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ((OverlayFieldModel)GetField(sender)).OnMouseLeftButtonDown(sender, e);

        public void OnOverlayMouseMove(object sender, MouseEventArgs e) => ((OverlayFieldModel)GetField(sender)).OnMouseMove(sender, e);

        public void OnOverlayMouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ((OverlayFieldModel)GetField(sender)).OnMouseLeftButtonUp(sender, e);
    }
}
