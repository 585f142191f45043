/*
 * Stand-in for the ribbon library's panel: a captioned group of items on a tab. When the ribbon is
 * too narrow the panel shows only its first MaxElementsVisible items (never fewer than
 * MinElementsVisible) and its more button opens the rest in a RibbonPopupWindow.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;

    public class RibbonPanel : Component
    {
        private string _text;
        private bool _visible = true;

        public RibbonPanel()
            : this(string.Empty)
        {
        }

        public RibbonPanel(string text)
        {
            _text = text;
            Items = new RibbonItemCollection(this);
            BtnMore = new RibbonPanelMoreButton();
            BtnMore.SetParent(this, null);
            BtnMore.Click += BtnMore_Click;
            MaxElementsVisible = int.MaxValue;
        }

        /// <summary>
        /// How items take their width: each its own (Button), or the widest of the panel (Panel).
        /// </summary>
        public static PhionaButtonWidthToTextMode PhionaButtonWidthMode = PhionaButtonWidthToTextMode.Button;

        /// <summary>
        /// Widest item of the panel, raised by the items while they are measured in Panel mode.
        /// </summary>
        public int PhionaSmallButtonWidth { get; set; }

        public RibbonItemCollection Items { get; private set; }
        public RibbonPanelMoreButton BtnMore { get; private set; }
        public RibbonPopupWindow PanelMore { get; set; }
        public RibbonTab OwnerTab { get; internal set; }
        public Rectangle Bounds { get; internal set; }
        public Image Image { get; set; }
        public int MinElementsVisible { get; set; }

        /// <summary>
        /// Number of items shown on the ribbon, set by the last layout.
        /// </summary>
        public int MaxElementsVisible { get; internal set; }

        public Ribbon Owner
        {
            get { return OwnerTab != null ? OwnerTab.Owner : null; }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                if (Owner != null) Owner.Invalidate(Bounds);
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                if (Owner != null) Owner.OnRegionsChanged();
            }
        }

        internal bool Folded
        {
            get { return MaxElementsVisible < Items.Count; }
        }

        /// <summary>
        /// Lets the panel adjust its items right before they are measured.
        /// </summary>
        protected virtual void BevoreUpdateItemsRegion()
        {
        }

        internal void PrepareLayout()
        {
            BevoreUpdateItemsRegion();
        }

        private void BtnMore_Click(object sender, EventArgs e)
        {
            if (Owner == null || !Folded) return;
            List<RibbonItem> hidden = new List<RibbonItem>();
            for (int i = MaxElementsVisible; i < Items.Count; i++)
                hidden.Add(Items[i]);
            Point location = Owner.PointToScreen(new Point(Bounds.Left, Bounds.Bottom));
            PanelMore = new RibbonPopupWindow(this, location, 0, 0, hidden, hidden.Count, new List<RibbonItem>(), 0);
            PanelMore.FormClosed += delegate { if (Owner != null) Owner.OnRegionsChanged(); };
            PanelMore.Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (RibbonItem item in Items)
                    item.Dispose();
                if (PanelMore != null && !PanelMore.IsDisposed)
                    PanelMore.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
