/*
 * Stand-in for the ribbon library's control: a strip of tab headers and, below it, the panels of
 * the active tab with their items. It lays the panels out left to right (the last AlignPanelsRight
 * at the right edge), shrinks them when the width runs short, paints everything through its
 * renderer and routes mouse moves, presses and clicks to the item under the cursor.
 */
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;
    using Size = System.Drawing.Size;

    public class Ribbon : Control
    {
        public const int TabStripHeight = 25;
        private const int PanelSpacing = 2;
        private const int ItemSpacing = 1;

        private RibbonTab _activeTab;
        private bool _showNoAutoUpdate;
        private RibbonItem _hotItem;
        private RibbonItem _pressedItem;
        private readonly ToolTip _toolTip = new ToolTip();

        /// <summary>
        /// The owner is the element that hosts the ribbon; the ribbon itself does not use it.
        /// </summary>
        public Ribbon(object owner)
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Renderer = new RibbonRenderer();
            ItemMargin = new Padding(3);
            Tabs = new RibbonTabCollection(this);
            Dock = DockStyle.Fill;
            UpdateMaximumSize();
        }

        public RibbonTabCollection Tabs { get; private set; }
        public RibbonRenderer Renderer { get; set; }
        public Padding ItemMargin { get; set; }

        /// <summary>
        /// Shows in the tab strip that the appliance does no automatic updates.
        /// </summary>
        public bool ShowNoAutoUpdate
        {
            get { return _showNoAutoUpdate; }
            set { _showNoAutoUpdate = value; Invalidate(); }
        }

        /// <summary>
        /// Setting another tab deselects the old one and selects the new one, raising TabSelected
        /// on both.
        /// </summary>
        public RibbonTab ActiveTab
        {
            get { return _activeTab; }
            set
            {
                if (_activeTab == value) return;
                RibbonTab old = _activeTab;
                _activeTab = value;
                SetHotItem(null, null);
                OnRegionsChanged();
                if (old != null) old.SetActive(false);
                if (value != null) value.SetActive(true);
            }
        }

        private int PanelHeight
        {
            get { return ItemMargin.Vertical + 32 + Font.Height + 4; }
        }

        private void UpdateMaximumSize()
        {
            MaximumSize = new Size(0, TabStripHeight + PanelHeight);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateMaximumSize();
            OnRegionsChanged();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            OnRegionsChanged();
        }

        /// <summary>
        /// Lays out the tab strip and the active tab's panels again and repaints.
        /// </summary>
        public void OnRegionsChanged()
        {
            if (_activeTab != null && !_activeTab.EnableRefresh)
                return;
            UpdateRegions();
            Invalidate();
        }

        private void UpdateRegions()
        {
            using (Graphics g = CreateGraphics())
            {
                int x = 4;
                foreach (RibbonTab tab in Tabs)
                {
                    int w = TextRenderer.MeasureText(g, tab.Text, Font).Width + 16;
                    tab.Bounds = new Rectangle(x, 3, w, TabStripHeight - 3);
                    x += w + 2;
                }
                if (_activeTab == null || !_activeTab.UseRibbon)
                    return;

                List<RibbonPanel> panels = new List<RibbonPanel>();
                foreach (RibbonPanel panel in _activeTab.Panels)
                    if (panel.Visible) panels.Add(panel);

                _activeTab.MakePanelsSmaller = false;
                int available = Width - 2 * PanelSpacing;
                if (MeasurePanels(g, panels) > available)
                {
                    _activeTab.MakePanelsSmaller = true;
                    int width = MeasurePanels(g, panels);
                    while (width > available && FoldOneItem(g, panels))
                        width = PanelsWidth(g, panels);
                }
                PlacePanels(g, panels);
            }
        }

        /// <summary>
        /// Measures every item, shows all of them and returns the width the panels need.
        /// </summary>
        private int MeasurePanels(Graphics g, List<RibbonPanel> panels)
        {
            foreach (RibbonPanel panel in panels)
            {
                panel.PrepareLayout();
                panel.PhionaSmallButtonWidth = 0;
                foreach (RibbonItem item in panel.Items)
                    item.MeasureSize(this, new RibbonElementMeasureSizeEventArgs(g, RibbonElementSizeMode.Large));
                panel.MaxElementsVisible = panel.Items.Count;
            }
            return PanelsWidth(g, panels);
        }

        private int PanelsWidth(Graphics g, List<RibbonPanel> panels)
        {
            int width = 0;
            foreach (RibbonPanel panel in panels)
                width += PanelWidth(g, panel) + PanelSpacing;
            return width;
        }

        private int PanelWidth(Graphics g, RibbonPanel panel)
        {
            int width = ItemMargin.Horizontal;
            for (int i = 0; i < panel.MaxElementsVisible; i++)
                width += panel.Items[i].LastMeasuredSize.Width + ItemSpacing;
            if (panel.Folded)
                width += panel.BtnMore.MeasureSize(this, new RibbonElementMeasureSizeEventArgs(g, RibbonElementSizeMode.Large)).Width;
            int caption = TextRenderer.MeasureText(g, panel.Text, Font).Width + 8;
            return Math.Max(width, caption);
        }

        /// <summary>
        /// Moves the last shown item of the widest panel that may fold into its overflow.
        /// </summary>
        private bool FoldOneItem(Graphics g, List<RibbonPanel> panels)
        {
            RibbonPanel widest = null;
            int widestWidth = 0;
            foreach (RibbonPanel panel in panels)
            {
                if (!panel.BtnMore.UseDDWindow || panel.MaxElementsVisible <= Math.Max(1, panel.MinElementsVisible))
                    continue;
                int width = PanelWidth(g, panel);
                if (width > widestWidth)
                {
                    widest = panel;
                    widestWidth = width;
                }
            }
            if (widest == null) return false;
            widest.MaxElementsVisible--;
            return true;
        }

        private void PlacePanels(Graphics g, List<RibbonPanel> panels)
        {
            int right = Math.Min(Math.Max(_activeTab.AlignPanelsRight, 0), panels.Count);
            int left = PanelSpacing;
            for (int i = 0; i < panels.Count - right; i++)
                left = PlacePanel(g, panels[i], left) + PanelSpacing;
            int rightEdge = Width - PanelSpacing;
            int start = rightEdge;
            for (int i = panels.Count - right; i < panels.Count; i++)
                start -= PanelWidth(g, panels[i]) + PanelSpacing;
            start = Math.Max(start, left);
            for (int i = panels.Count - right; i < panels.Count; i++)
                start = PlacePanel(g, panels[i], start) + PanelSpacing;
        }

        private int PlacePanel(Graphics g, RibbonPanel panel, int left)
        {
            int width = PanelWidth(g, panel);
            panel.Bounds = new Rectangle(left, TabStripHeight + 1, width, PanelHeight - 2);
            int x = left + ItemMargin.Left;
            int top = TabStripHeight + 1 + ItemMargin.Top;
            for (int i = 0; i < panel.MaxElementsVisible; i++)
            {
                RibbonItem item = panel.Items[i];
                item.SetBounds(new Rectangle(x, top, item.LastMeasuredSize.Width, item.LastMeasuredSize.Height));
                x += item.LastMeasuredSize.Width + ItemSpacing;
            }
            if (panel.Folded)
                panel.BtnMore.SetBounds(new Rectangle(x, top, panel.BtnMore.LastMeasuredSize.Width, 32));
            return left + width;
        }

        /// <summary>
        /// Items that are shown on the ribbon now, more buttons included.
        /// </summary>
        private IEnumerable<RibbonItem> ShownItems()
        {
            if (_activeTab == null || !_activeTab.UseRibbon)
                yield break;
            foreach (RibbonPanel panel in _activeTab.Panels)
            {
                if (!panel.Visible) continue;
                for (int i = 0; i < panel.MaxElementsVisible && i < panel.Items.Count; i++)
                    yield return panel.Items[i];
                if (panel.Folded)
                    yield return panel.BtnMore;
            }
        }

        private RibbonItem ItemAt(Point p)
        {
            foreach (RibbonItem item in ShownItems())
                if (item.Bounds.Contains(p))
                    return item;
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Only the background, the tab headers, the active tab's panels and the items on show
            // are painted here, whereas the library's ribbon also paints its orb and its quick
            // access toolbar.
            Renderer.DrawBackground(g, ClientRectangle, TabStripHeight);
            foreach (RibbonTab tab in Tabs)
                Renderer.DrawTab(g, tab, tab == _activeTab, Font);
            if (_showNoAutoUpdate)
                TextRenderer.DrawText(g, "Automatic updates disabled", Font, new Rectangle(0, 3, Width - 6, TabStripHeight - 3),
                                      Color.DarkRed, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            if (_activeTab == null || !_activeTab.UseRibbon || !_activeTab.EnableRefresh)
                return;
            foreach (RibbonPanel panel in _activeTab.Panels)
                if (panel.Visible)
                    Renderer.DrawPanel(g, panel, Font);
            foreach (RibbonItem item in ShownItems())
                if (item.Bounds.IntersectsWith(e.ClipRectangle))
                    item.OnPaint(this, new RibbonElementPaintEventArgs(item.Bounds, g, RibbonElementSizeMode.Large));
        }

        private void SetHotItem(RibbonItem item, MouseEventArgs e)
        {
            if (_hotItem == item) return;
            MouseEventArgs args = e ?? new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0);
            if (_hotItem != null) _hotItem.OnMouseLeave(args);
            _hotItem = item;
            if (item != null)
            {
                item.OnMouseEnter(args);
                _toolTip.ToolTipTitle = item.ToolTipTitle ?? string.Empty;
                _toolTip.SetToolTip(this, item.ToolTip ?? string.Empty);
            }
            else
                _toolTip.SetToolTip(this, string.Empty);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetHotItem(ItemAt(e.Location), e);
            if (_hotItem != null) _hotItem.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            foreach (RibbonTab tab in Tabs)
            {
                if (tab.Bounds.Contains(e.Location))
                {
                    if (e.Button == MouseButtons.Left) ActiveTab = tab;
                    return;
                }
            }
            _pressedItem = ItemAt(e.Location);
            if (_pressedItem != null) _pressedItem.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_pressedItem != null) _pressedItem.OnMouseUp(e);
            _pressedItem = null;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            RibbonItem item = ItemAt(e.Location);
            if (item == null) return;
            if (e.Button == MouseButtons.Right) item.OnRClick(e);
            else item.OnClick(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            SetHotItem(null, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
                foreach (RibbonTab tab in Tabs)
                    tab.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
