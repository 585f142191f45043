/*
 * Adorner that overlays a SizeChrome on a ContentControl and sets the adorned item as the chrome's
 * DataContext, so the chrome's bindings read that item. The chrome is the only visual child,
 * exposed through the count and index overrides, and it is stretched over the whole adorner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace melleVan.MiniMap
{
    public class SizeAdorner : Adorner
    {
        private SizeChrome chrome;
        private VisualCollection visuals;
        private ContentControl designerItem;

        protected override int VisualChildrenCount
        {
            get
            {
                return visuals.Count;
            }
        }

        public SizeAdorner(ContentControl designerItem)
            : base(designerItem)
        {
            this.SnapsToDevicePixels = true;
            this.designerItem = designerItem;
            chrome = new SizeChrome();
            chrome.DataContext = designerItem;

            // Owning the chrome through this collection makes it a real visual child of the
            // adorner, so it can render.
            visuals = new VisualCollection(this);
            visuals.Add(chrome);
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            chrome.Arrange(new Rect(new Point(0, 0), arrangeBounds));
            return arrangeBounds;
        }
    }
}
