/*
 * Stand-in for the ribbon library's renderer: plain flat drawing of the tab strip, the panels and
 * the items' background, image, label and close mark.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;

    /// <summary>
    /// This stub draws flat fills, borders, images, labels and the close mark itself. In the ribbon
    /// library, the base renderer's virtual methods have empty bodies, and the drawing is done by
    /// its professional renderer subclass.
    /// </summary>
    public class RibbonRenderer
    {
        private static readonly Color Back = Color.FromArgb(240, 243, 248);
        private static readonly Color Line = Color.FromArgb(170, 185, 205);
        private static readonly Color Hot = Color.FromArgb(255, 232, 166);
        private static readonly Color Down = Color.FromArgb(250, 200, 110);
        private static readonly Color Marked = Color.FromArgb(200, 220, 245);

        internal void DrawBackground(Graphics g, Rectangle bounds, int tabStripHeight)
        {
            g.Clear(Back);
            using (Pen pen = new Pen(Line))
                g.DrawLine(pen, bounds.Left, tabStripHeight, bounds.Right, tabStripHeight);
        }

        internal void DrawTab(Graphics g, RibbonTab tab, bool active, Font font)
        {
            Rectangle r = tab.Bounds;
            Color fill = active ? Color.White : (tab.Highlight ? Hot : Back);
            using (Brush brush = new SolidBrush(fill))
                g.FillRectangle(brush, r);
            if (active)
                using (Pen pen = new Pen(Line))
                    g.DrawLines(pen, new[] { new Point(r.Left, r.Bottom), new Point(r.Left, r.Top), new Point(r.Right, r.Top), new Point(r.Right, r.Bottom) });
            TextRenderer.DrawText(g, tab.Text, font, r, Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        internal void DrawPanel(Graphics g, RibbonPanel panel, Font font)
        {
            Rectangle r = panel.Bounds;
            using (Pen pen = new Pen(Line))
                g.DrawRectangle(pen, r.Left, r.Top, r.Width - 1, r.Height - 1);
            Rectangle caption = new Rectangle(r.Left, r.Bottom - font.Height - 3, r.Width, font.Height + 2);
            TextRenderer.DrawText(g, panel.Text, font, caption, Color.DimGray, TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
        }

        internal void DrawArrow(Graphics g, Rectangle r)
        {
            int cx = r.Left + r.Width / 2, cy = r.Top + r.Height / 2;
            g.FillPolygon(Brushes.Black, new[] { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) });
        }

        public virtual void OnRenderRibbonItem(RibbonItemRenderEventArgs e)
        {
            RibbonItem item = e.Item;
            Color? fill = null;
            if (item.Pressed) fill = Down;
            else if (item.Selected && item.Enabled) fill = Hot;
            else if (item.Checked || item.Highlighted) fill = Marked;
            if (fill == null) return;
            using (Brush brush = new SolidBrush(fill.Value))
                e.Graphics.FillRectangle(brush, item.Bounds);
            using (Pen pen = new Pen(Line))
                e.Graphics.DrawRectangle(pen, item.Bounds.Left, item.Bounds.Top, item.Bounds.Width - 1, item.Bounds.Height - 1);
        }

        public virtual void OnRenderRibbonItemImage(RibbonItemBoundsEventArgs e)
        {
            if (e.Item.Image == null || e.Bounds.Width <= 0 || e.Bounds.Height <= 0) return;
            if (e.Item.Enabled)
                e.Graphics.DrawImage(e.Item.Image, e.Bounds);
            else
                using (Image scaled = new Bitmap(e.Item.Image, e.Bounds.Size))
                    ControlPaint.DrawImageDisabled(e.Graphics, scaled, e.Bounds.Left, e.Bounds.Top, Color.Transparent);
        }

        public virtual void OnRenderRibbonItemText(RibbonItemBoundsEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Item.Text) || e.Owner == null) return;
            Color color = e.Item.Enabled ? Color.Black : System.Drawing.SystemColors.GrayText;
            TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Owner.Font, e.Bounds, color,
                                  TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
        }

        public virtual void DrawCloseX(Graphics g, CaldanorRibbonButtonCloseable item)
        {
            Rectangle r = item.CloseButtonBounds;
            if (item.CloseButtonHightlighted)
                using (Brush brush = new SolidBrush(item.CloseButtonPressed ? Down : Hot))
                    g.FillRectangle(brush, r);
            using (Pen pen = new Pen(Color.DimGray, 1.5f))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawLine(pen, r.Left + 4, r.Top + 4, r.Right - 4, r.Bottom - 4);
                g.DrawLine(pen, r.Right - 4, r.Top + 4, r.Left + 4, r.Bottom - 4);
                g.SmoothingMode = SmoothingMode.Default;
            }
        }
    }
}
