/*
 * Stand-in for the ribbon library's event arguments: paint and measure arguments handed to every
 * ribbon element, and the render arguments the renderer draws items with.
 */
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonElementPaintEventArgs : EventArgs
    {
        public RibbonElementPaintEventArgs(Rectangle clip, Graphics graphics, RibbonElementSizeMode mode)
        {
            Clip = clip;
            Graphics = graphics;
            Mode = mode;
        }

        public Rectangle Clip { get; private set; }
        public Graphics Graphics { get; private set; }
        public RibbonElementSizeMode Mode { get; private set; }
    }

    public class RibbonElementMeasureSizeEventArgs : EventArgs
    {
        public RibbonElementMeasureSizeEventArgs(Graphics graphics, RibbonElementSizeMode sizeMode)
        {
            Graphics = graphics;
            SizeMode = sizeMode;
        }

        public Graphics Graphics { get; private set; }
        public RibbonElementSizeMode SizeMode { get; private set; }
    }

    public class RibbonRenderEventArgs : EventArgs
    {
        public RibbonRenderEventArgs(Ribbon owner, Graphics g, Rectangle clip)
        {
            Owner = owner;
            Graphics = g;
            ClipRectangle = clip;
        }

        public Ribbon Owner { get; set; }
        public Graphics Graphics { get; set; }
        public Rectangle ClipRectangle { get; set; }
    }

    public class RibbonItemRenderEventArgs : RibbonRenderEventArgs
    {
        public RibbonItemRenderEventArgs(Ribbon owner, Graphics g, Rectangle clip, RibbonItem item)
            : base(owner, g, clip)
        {
            Item = item;
        }

        public RibbonItem Item { get; set; }
    }

    public class RibbonItemBoundsEventArgs : RibbonItemRenderEventArgs
    {
        public RibbonItemBoundsEventArgs(Ribbon owner, Graphics g, Rectangle clip, RibbonItem item, Rectangle bounds)
            : base(owner, g, clip, item)
        {
            Bounds = bounds;
        }

        public Rectangle Bounds { get; set; }
    }
}
