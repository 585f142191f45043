/*
 * Thumb that drags the ContentControl set as its DataContext across a Canvas. DragStarted captures
 * that control and its RotateTransform, if it has one. Each DragDelta then rotates the pointer
 * movement by that transform and adds it to the control's Canvas.Left and Canvas.Top.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace melleVan.MiniMap
{
    public class MoveThumb : Thumb
    {
        private RotateTransform rotateTransform;
        private ContentControl designerItem;

        public MoveThumb()
        {
            DragStarted += new DragStartedEventHandler(this.MoveThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(this.MoveThumb_DragDelta);
        }

        private void MoveThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The item is resolved once per drag, so if the DataContext is not a ContentControl,
            // the drag's deltas are ignored.
            designerItem = this.DataContext as ContentControl;
            if (designerItem != null)
            {
                rotateTransform = designerItem.RenderTransform as RotateTransform;
            }
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.designerItem != null)
            {
                Point dragDelta = new Point(e.HorizontalChange, e.VerticalChange);
                if (this.rotateTransform != null)
                {
                    // Turns the movement by the item's rotation before it is applied.
                    dragDelta = this.rotateTransform.Transform(dragDelta);
                }

                double newLeft = Canvas.GetLeft(this.designerItem) + dragDelta.X;
                double newTop = Canvas.GetTop(this.designerItem) + dragDelta.Y;

                Canvas.SetLeft(this.designerItem, newLeft);
                Canvas.SetTop(this.designerItem, newTop);
            }
        }
    }
}
