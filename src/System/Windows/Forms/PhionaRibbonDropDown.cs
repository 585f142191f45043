/*
 * The list a drop-down button or combo box opens: its drop-down items stacked in a RibbonPopup,
 * painted by the ribbon's renderer and taking the mouse like items on the ribbon. A click on an
 * entry raises that entry's Click (or a closeable entry's CloseClick) and closes the list.
 */
using System.Drawing;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;
    using Size = System.Drawing.Size;

    internal class PhionaRibbonDropDown : RibbonPopup
    {
        private readonly RibbonItemCollection m_items;
        private readonly Action<int> m_picked;
        private RibbonItem m_hotItem;

        /// <summary>
        /// picked, if given, learns the index of the entry clicked before the entry's Click runs.
        /// </summary>
        public PhionaRibbonDropDown(PhionaRibbonItem owner, RibbonItemCollection items, bool toMaxWidthOfItems, Action<int> picked)
        {
            m_items = items;
            m_picked = picked;
            this.Font = owner.Owner.Font;
            this.BackColor = Color.White;
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);

            // Entries are measured on their own, each as wide as its label, then all get the
            // width of the list: the widest entry, or the owner's width.
            int width = 0;
            using (Graphics g = owner.Owner.CreateGraphics())
            {
                foreach (RibbonItem item in m_items)
                {
                    if (item is PhionaRibbonItem) ((PhionaRibbonItem)item).CalcIndividualWidth = true;
                    item.MeasureSize(this, new RibbonElementMeasureSizeEventArgs(g, RibbonElementSizeMode.DropDown));
                    width = Math.Max(width, item.LastMeasuredSize.Width);
                }
            }
            if (!toMaxWidthOfItems) width = Math.Max(owner.Bounds.Width, 40);

            int top = 1;
            foreach (RibbonItem item in m_items)
            {
                item.Canvas = this;
                item.SetBounds(new Rectangle(1, top, width, item.LastMeasuredSize.Height));
                top += item.LastMeasuredSize.Height;
            }
            this.Size = new Size(width + 2, top + 1);
            this.Closed += delegate
            {
                foreach (RibbonItem item in m_items)
                    item.Canvas = null;
            };
        }

        /// <summary>
        /// Checks the entry at index and unchecks the others; null for an index past the list.
        /// </summary>
        public static RibbonItem Choose(RibbonItemCollection items, uint index)
        {
            if (index >= items.Count) return null;
            for (int i = 0; i < items.Count; i++)
                items[i].Checked = i == index;
            return items[(int)index];
        }

        public static PhionaRibbonItem FindByTag(RibbonItemCollection items, uint tag)
        {
            foreach (RibbonItem item in items)
                if (item.Tag is uint && (uint)item.Tag == tag)
                    return item as PhionaRibbonItem;
            return null;
        }

        private RibbonItem ItemAt(Point p)
        {
            foreach (RibbonItem item in m_items)
                if (item.Bounds.Contains(p))
                    return item;
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
            foreach (RibbonItem item in m_items)
                item.OnPaint(this, new RibbonElementPaintEventArgs(item.Bounds, e.Graphics, RibbonElementSizeMode.DropDown));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            RibbonItem item = ItemAt(e.Location);
            if (item != m_hotItem)
            {
                if (m_hotItem != null) m_hotItem.OnMouseLeave(e);
                m_hotItem = item;
                if (item != null) item.OnMouseEnter(e);
            }
            if (item != null) item.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            RibbonItem item = ItemAt(e.Location);
            if (item != null) item.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            RibbonItem item = ItemAt(e.Location);
            if (item != null) item.OnMouseUp(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            RibbonItem item = ItemAt(e.Location);
            if (item == null || !item.Enabled) return;
            Close();
            if (m_picked != null) m_picked(m_items.IndexOf(item));
            item.OnClick(e);
        }
    }
}
