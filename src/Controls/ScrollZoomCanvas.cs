/*
 * A canvas that serves as the scrolling content of a ScrollViewer by implementing IScrollInfo
 * itself, and turns scroll requests into moves of an IMap rather than of its own children. Every
 * line and page command goes through SetHorizontalOffset or SetVerticalOffset. These clamp the
 * offset, pass the difference to the map through translate2, then ask the ScrollViewer to refresh
 * its bars. Setup (or the IMap constructor) must run, and the ScrollViewer must have assigned
 * ScrollOwner, before any offset is set, because the setters use both without null checks.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows;
using melleVan.Controls.SVG;

namespace melleVan.Controls
{
    public class ScrollZoomCanvas : Canvas, IScrollInfo
    {
        static Size InfiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
        /// <summary>
        /// Distance moved by each LineUp, LineDown, LineLeft and LineRight call.
        /// </summary>
        private const double LineSize = 16;
        private const double ScrollSize = 64;
        private bool m_canScrollHorz = false;
        private bool m_canScrollVert = false;
        /// <summary>
        /// Current scroll position. It stays in step with how far the map has been translated
        /// through the offset setters.
        /// </summary>
        private Vector m_offset = new Vector();
        /// <summary>
        /// Extent and viewport sizes report the scrollable area to the ScrollViewer and serve as
        /// the bounds in clampOffset.
        /// </summary>
        private Size m_extent = new Size();
        private Size m_viewport = new Size();
        private ScrollViewer m_scrollViewer;

        /// <summary>
        /// Both axes start out scrollable.
        /// </summary>
        public ScrollZoomCanvas() : base()
        {
            CanHorizontallyScroll = true;
            CanVerticallyScroll = true;
        }

        /// <summary>
        /// The map that actually moves when the scroll offset changes.
        /// </summary>
        IMap m_parent;
        public ScrollZoomCanvas(IMap parent) : this()
        {
            Setup(parent);

        }

        public void Setup(IMap parent)
        {
            m_parent = parent;
        }

        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + LineSize);
        }
        public void LineLeft()
        {
            SetHorizontalOffset(HorizontalOffset - LineSize);
        }
        public void LineRight()
        {
            SetHorizontalOffset(HorizontalOffset + LineSize);
        }
        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - LineSize);
        }
        public void MouseWheelDown()
        {
        }
        public void MouseWheelLeft()
        {
        }
        public void MouseWheelRight()
        {
        }
        public void MouseWheelUp()
        {
        }
        /// <summary>
        /// Page commands move by one full viewport on that axis, and the setters then clamp the
        /// result.
        /// </summary>
        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + ViewportHeight);
        }
        public void PageLeft()
        {
            SetHorizontalOffset(HorizontalOffset - ViewportWidth);
        }
        public void PageRight()
        {
            SetHorizontalOffset(HorizontalOffset + ViewportWidth);
        }
        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - ViewportHeight);
        }
        /// <summary>
        /// Assigned by the hosting ScrollViewer. The offset setters call InvalidateScrollInfo on
        /// it, so it has to be set before scrolling.
        /// </summary>
        public ScrollViewer ScrollOwner
        {
            get { return m_scrollViewer; }
            set
            {
                m_scrollViewer = value;
            }
        }
        public bool CanHorizontallyScroll
        {
            get { return m_canScrollHorz; }
            set { m_canScrollHorz = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return m_canScrollVert; }
            set { m_canScrollVert = value; }
        }
        public double ExtentHeight
        {
            get { return m_extent.Height; }
        }
        public double ExtentWidth
        {
            get { return m_extent.Width; }
        }
        public double HorizontalOffset
        {
            get { return m_offset.X; }
        }
        public double VerticalOffset
        {
            get { return m_offset.Y; }
        }
        public double ViewportHeight
        {
            get { return m_viewport.Height; }
        }
        public double ViewportWidth
        {
            get { return m_viewport.Width; }
        }
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return Rect.Empty;
        }

        /// <summary>
        /// Keeps an offset within what the ScrollViewer says it can be: from 0 to the extent less
        /// the viewport, and 0 when the viewport is not smaller than the extent.
        /// </summary>
        private static double clampOffset(double offset, double viewport, double extent)
        {
            // If the point is beyond the bounds of what the ScrollViewer says it should be, adjust to be within bounds
            if (offset < 0 || viewport >= extent)
            {
                offset = 0;
            }
            else
            {
                if (offset + viewport >= extent)
                {
                    // For example, offset 300 with viewport 200 and extent 400 becomes 200, the
                    // last position where the viewport still ends at the extent.
                    offset = extent - viewport;
                }
            }
            return offset;
        }

        public void SetHorizontalOffset(double offset)
        {
            offset = clampOffset(offset, m_viewport.Width, m_extent.Width);

            // The map moves by the old offset minus the new one, opposite to the scroll: going
            // from 100 to 150 calls translate2(-50, 0). The translate has to come before m_offset
            // is overwritten, or the difference would be zero.
            double ofs = m_offset.X - offset;
            m_parent.translate2(ofs, 0);
            m_offset.X = offset;
                
            // Cause the ScrollViewer and ItemsHost to resync with their new desired values defined above
            m_scrollViewer.InvalidateScrollInfo();
        }
        public void SetVerticalOffset(double offset)
        {
            // Same steps as SetHorizontalOffset, clamped against the heights and translating only
            // along Y.
            offset = clampOffset(offset, m_viewport.Height, m_extent.Height);

            double ofs = m_offset.Y - offset;
            m_parent.translate2(0, ofs);
            m_offset.Y = offset;
            // Cause the ScrollViewer and ItemsHost to resync with their new desired values defined above
            m_scrollViewer.InvalidateScrollInfo();
        }

        public void UpdateScrollData(double imgWidth, double imgHeight)
        {
        }
    }
}
