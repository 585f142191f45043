/*
 * Shows a panel's items in a borderless, topmost form laid out as a grid of equal cells, then puts
 * them back. The constructor saves each item's current bounds and finds the largest measured item
 * to size the cells; OnPaint places visible items row by row, paints them, and then sizes and
 * reveals the form. Mouse events are re-read from the cursor position and passed on to the items.
 * Escape or focus loss calls resetBounds before closing, which reapplies the saved bounds and
 * repaints the ribbon.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;
    public class RibbonPopupWindow : System.Windows.Forms.Form
    {
        private Ribbon m_owner;
        private RibbonPanel m_ownerPanel;
        private int m_numItems;
        private int m_numDDItems;
        private IEnumerable<RibbonItem> m_items;
        private IEnumerable<RibbonItem> m_dditems;

        private int m_numCols = 0;
        private int m_numRows = 0;
	    /// <summary>
	    /// Largest measured width and height over all items and drop-down items; every grid cell in
	    /// OnPaint uses this one size.
	    /// </summary>
	    private int m_itemWidth = 0;
        private int m_itemHeight = 0;
        /// <summary>
        /// Bounds each item had before the popup moved it, in the order m_items yields them;
        /// resetBounds reads them back by index.
        /// </summary>
        private List<Rectangle> m_itemBounds = new List<Rectangle>();
        /// <summary>
        /// Saved bounds of the drop-down items, paired by index with m_dditems.
        /// </summary>
        private List<Rectangle> m_ddItembounds = new List<Rectangle>();
        private List<RibbonItem> m_ribbonItems;
        public RibbonPanel OwnerPanel
        {
            get { return m_ownerPanel; }
        }
        public bool DisableDraw
        {
            get;
            set;
        }
        private bool m_isSingleItem = false;
        /// <summary>
        /// When set, the next focus loss is ignored and the flag is cleared, so the popup survives
        /// one loss of focus.
        /// </summary>
        public bool m_DoNotClose = false;
        private const int SpacerBig = 2;
        private const int SpcaerSmall = 2;
        private const int SpaceLeft = 6;
        private const int SpaceTop = 4;
	    public RibbonPopupWindow(RibbonPanel ownerPanel, Point location, int width, int height, IEnumerable<RibbonItem> items, int numItems, IEnumerable<RibbonItem> dditems, int numDDItems)
        {
            DisableDraw = false;
            m_items = items;
            m_numItems = numItems;
            m_dditems = dditems;
            m_numDDItems = numDDItems;
            m_ownerPanel = ownerPanel;
            // The ribbon is taken from the panel, so ownerPanel must not be null.
            m_owner = m_ownerPanel.Owner;
            this.DoubleBuffered = true;
            this.AllowTransparency = true;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.SetStyle(ControlStyles.SupportsTransparentBackColor,true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // Kept invisible and at zero size until the first OnPaint has computed Width and
            // Height and raised Opacity.
            this.Opacity = 0;
            this.FormBorderStyle = Windows.Forms.FormBorderStyle.None;
            this.Location = location;
            this.Disposed += new EventHandler(RibbonPopupWindow_Disposed);
            // Moves the given location up and left by two pixels.
            this.Location = new Point(this.Location.X - 2, this.Location.Y - 2);
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(RibbonPopupWindow_PreviewKeyDown);
            this.Width = 0;
            this.Height = 0;
            this.LostFocus += new EventHandler(RibbonPopupWindow_LostFocus);
            this.Deactivate += new EventHandler(RibbonPopupWindow_Deactivate);

            int m_currCnt = 0;
            int left = SpaceLeft;
            int top = SpacerBig;
            // Lays items in one row from x 6, y 2, saving each old bounds first; top ends as the
            // last item's height plus 10, e.g. 20 high gives 30, which is the row the drop-down
            // items use.
            foreach (RibbonItem item in m_items)
            {
                this.m_itemBounds.Add(item.Bounds);
                item.SetBounds(new Rectangle(left, SpacerBig, item.LastMeasuredSize.Width, item.LastMeasuredSize.Height));
                left += item.LastMeasuredSize.Width + SpacerBig;
                top = item.LastMeasuredSize.Height + SpcaerSmall * 5; // drop down left top
                if (item.LastMeasuredSize.Width > this.m_itemWidth) this.m_itemWidth = item.LastMeasuredSize.Width;
                if (item.LastMeasuredSize.Height > this.m_itemHeight) this.m_itemHeight = item.LastMeasuredSize.Height;
                
                m_currCnt++;
            }
            if (m_currCnt > 1) this.m_isSingleItem = false;
            else this.m_isSingleItem = true;
            left = SpaceLeft; // drop down left offset               
            // Drop-down items go in a second row at that top, again starting from x 6.
            foreach (RibbonItem dditem in this.m_dditems)
            {
                this.m_ddItembounds.Add(dditem.Bounds);
                dditem.SetBounds(new Rectangle(left, top, dditem.LastMeasuredSize.Width, dditem.LastMeasuredSize.Height));
                left += dditem.LastMeasuredSize.Width + SpacerBig;
                if (dditem.LastMeasuredSize.Width > this.m_itemWidth) this.m_itemWidth = dditem.LastMeasuredSize.Width;
                if (dditem.LastMeasuredSize.Height > this.m_itemHeight) this.m_itemHeight = dditem.LastMeasuredSize.Height;
            }

            this.m_ribbonItems = new List<RibbonItem>();
            // This second pass fills m_ribbonItems, the list OnPaint lays out, and appends the
            // now-current bounds after the saved ones; resetBounds reads only the first entries,
            // so the originals are what it restores.
            foreach (RibbonItem item in items)
            {
                this.m_ribbonItems.Add(item);
                this.m_itemBounds.Add(item.Bounds);
                item.SetBounds(item.Bounds);
                if (item.LastMeasuredSize.Width >= this.m_itemWidth) this.m_itemWidth = item.LastMeasuredSize.Width;
                if (item.LastMeasuredSize.Height >= this.m_itemHeight) this.m_itemHeight = item.LastMeasuredSize.Height;
            }

            // Columns are how many cells fit from the panel's left edge to the ribbon's right
            // edge, capped by numItems minus numDDItems. Example: a span of 300 with cells 60 wide
            // and 7 items of which 2 are drop-down gives min(5, 5) = 5 columns; 7 laid-out items
            // then need 7 / 5 = 1 row plus 1 for the remainder, so 2.
            m_numCols = Math.Min((this.OwnerPanel.Owner.Bounds.Right - m_ownerPanel.Bounds.Left) / this.m_itemWidth, (numItems - numDDItems));
            // At least one column is kept when the span is narrower than a cell or the count is
            // zero.
            if (m_numCols == 0) m_numCols = 1;
            m_numRows = m_ribbonItems.Count / m_numCols;
            if (m_ribbonItems.Count % m_numCols > 0) m_numRows++;
            if (m_numRows == 0) m_numRows = 1;
            this.Focus();
        }

        void RibbonPopupWindow_Deactivate(object sender, EventArgs e)
        {
            // The one-time keep-open flag is left for the focus-loss handler to clear.
            if (m_DoNotClose) return;
            // Clears the panel's reference to this popup before closing.
            if (OwnerPanel != null) OwnerPanel.PanelMore = null;
            resetBounds();
            Close();
            
        }

        private void RibbonPopupWindow_Disposed(object sender, EventArgs e)
        {
            // Once the popup is gone, repaints the ribbon bar of the main window's active session
            // when a session is active.
            if (((melleVan.MainFrame)melleVan.App.Instance.MainWindow).m_activeSession != null) ((melleVan.MainFrame)melleVan.App.Instance.MainWindow).m_activeSession.m_ribbonBar.Invalidate();
        }


        private void RibbonPopupWindow_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                this.resetBounds();
                Close();              
            }
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            // With drawing disabled, the layout, sizing and opacity change below are all skipped.
            if (this.DisableDraw) return;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            int colcnt = 0;
            int left = SpaceLeft ; //spaceleft
            int top = SpaceTop; //spacetop
            int maxleft = 0;
            // m_numRows is recounted on every paint, replacing the constructor's value.
            this.m_numRows = 1;
            Rectangle drawbounds;
            foreach (RibbonItem item in m_ribbonItems) 
            {
                // Hidden items of this derived type are skipped and take no cell.
                if (item is PhionaRibbonItem && !((PhionaRibbonItem)item).Visible) continue;

                
                drawbounds = new Rectangle(left,top, m_itemWidth, m_itemHeight); // set bounds                
                item.SetBounds(new Rectangle(drawbounds.X, drawbounds.Y, m_itemWidth, m_itemHeight));
                // After the last column the row wraps: x returns to 6 and y moves down by the cell
                // height plus 4. A row is counted only if more items follow in the list. Example:
                // 5 visible items in 2 columns wrap after items 1 and 3, giving 3 rows.
                if (colcnt == m_numCols - 1) // next row
                {
                    colcnt = 0;
                    maxleft = left + m_itemWidth;
                    left = SpaceLeft;
                    top += m_itemHeight+SpaceTop; // line spacing
                    if (m_ribbonItems.IndexOf(item) != this.m_ribbonItems.Count-1) this.m_numRows++;
                }
                else
                {
                    // Within a row, columns step by the cell width plus 1.
                    left += m_itemWidth + SpacerBig-1;
                    colcnt++;
                }
                item.OnPaint(this, new RibbonElementPaintEventArgs(item.Bounds, e.Graphics, RibbonElementSizeMode.None));
            }

            // Height is rows times (cell height + 4) plus 4, e.g. 3 rows of 20 give 76.
            int newHeight = this.m_numRows *(this.m_itemHeight + (SpaceTop)) + SpaceTop;
            if (newHeight <= SpaceTop ) newHeight = this.m_itemHeight+8;
			// Raised to the first item's owner minimum height less 28; reading the first item
			// means at least one item is required here.
			if (newHeight < this.m_ribbonItems[0].Owner.MinimumSize.Height - 28) newHeight = this.m_ribbonItems[0].Owner.MinimumSize.Height-28;
            this.Height = newHeight;


            // Width is (cell width + 2) per column plus 4, with a floor of cell width + 14; e.g. 2
            // columns of 60 give 128.
            maxleft = (this.m_itemWidth + SpacerBig) * this.m_numCols;
            if (maxleft < this.m_itemWidth+(SpacerBig*5)) maxleft = this.m_itemWidth + SpacerBig * 5; // minimum width single item
            this.Width = maxleft +SpaceTop;
            // Form opacity is clamped to 1, so this fully shows the form after its first sized
            // paint.
            this.Opacity = 100;
        }
        private void drawBG(Rectangle rc, PaintEventArgs e)
        {
            // White fill with a 2 pixel gray border around the given rectangle.
            using (SolidBrush b = new SolidBrush(Color.FromName("White")))
                e.Graphics.FillRectangle(b, rc);
            using (Pen p = new Pen(Color.Gray, 2))
                e.Graphics.DrawRectangle(p, rc);

        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // BackColor is reset before each base background paint, then the white frame is drawn
            // over the whole client area.
            this.BackColor = Color.Transparent;
            base.OnPaintBackground(e);
            Rectangle rc = new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);
            drawBG(rc, e);
        }
        /// <summary>
        /// close and restore bounds
        /// </summary>
        private void resetBounds()
        {
            int cnt = 0;
            // Walks both sequences in the constructor's order, so they must yield the same items
            // in the same order for the saved indexes to line up.
            foreach (RibbonItem item in m_items)
            {
                item.SetBounds(this.m_itemBounds[cnt]);
                cnt++;
            }
            cnt = 0;
            foreach (RibbonItem item in m_dditems)
            {
                item.SetBounds(this.m_ddItembounds[cnt]);
                cnt++;
            }
			// The ribbon is invalidated and refreshed so the items repaint at once in their
			// restored places.
			m_owner.Invalidate();
			m_owner.Refresh();
        }
        private void RibbonPopupWindow_LostFocus(object sender, EventArgs e)
        {
            if (m_DoNotClose)
            {
                // Toggling clears the flag, so only one focus loss is skipped.
                this.m_DoNotClose = !this.m_DoNotClose;
            }
            else
            {
                resetBounds();
				Close();                  
            }
        }
        #region mouse events methods
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point clientpoint;
            // The position comes from the cursor converted to client coordinates rather than from
            // e, and a new args object carries it.
            clientpoint = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));// set current position
            e = new MouseEventArgs(e.Button, e.Clicks, clientpoint.X, clientpoint.Y, e.Delta);
            // Items under the cursor are selected and get enter, all others are deselected and get
            // leave, and every item gets the move; Invalidate then repaints the selection.
            foreach (RibbonItem item in m_items)
            {
                if (item.Bounds.Contains(clientpoint))
                {
                    item.SetSelected(true);
                    item.OnMouseEnter(e);
                    Point p = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));
                }
                else { item.SetSelected(false); item.OnMouseLeave(e); }// else mark not selected
                
                item.OnMouseMove(e);
            }
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Point clientpoint;
            clientpoint = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));// set current position
            e = new MouseEventArgs(e.Button, e.Clicks, clientpoint.X, clientpoint.Y, e.Delta);
            // Only the first item containing the point gets the click, as RClick for the right
            // button and Click otherwise.
            foreach (RibbonItem item in m_items)
            {
                if (item.Bounds.Contains(clientpoint))
                {
                    if (e.Button == MouseButtons.Right) item.OnRClick(e);
                    else item.OnClick(e);
                    return;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Point clientpoint;
            clientpoint = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));// set current position
            // Mouse up goes to every item whatever the position.
            foreach (RibbonItem item in m_items)
            {

                e = new MouseEventArgs(e.Button, e.Clicks, clientpoint.X, clientpoint.Y, e.Delta);
                item.OnMouseUp(e);
            }
            this.Update();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Point clientpoint;
            clientpoint = PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));// set current position
            // Mouse down goes only to items containing the point; Update then repaints invalid
            // areas at once.
            foreach (RibbonItem item in m_items)
            {
                if (item.Bounds.Contains(clientpoint))
                {
                    e = new MouseEventArgs(e.Button, e.Clicks, clientpoint.X, clientpoint.Y, e.Delta);
                    item.OnMouseDown(e);
                }
            }
            this.Update();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Every item gets a leave with empty args at 0, 0 when the mouse leaves the form.
            foreach (RibbonItem item in m_items)
            {
                item.OnMouseLeave(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            
        }
        #endregion  
    }    
}
