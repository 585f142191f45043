/*
 * Stand-in for the ribbon library's tab: a header in the ribbon's tab strip and the panels shown
 * while it is the active tab.
 */
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonTab : Component
    {
        private string _text = string.Empty;
        private bool _enableRefresh = true;
        private bool _highlight;

        public RibbonTab()
        {
            Panels = new RibbonPanelCollection(this);
            UseRibbon = true;
        }

        public event RibbonActivationHandler TabSelected;

        public RibbonPanelCollection Panels { get; private set; }
        public Ribbon Owner { get; internal set; }
        public object Tag { get; set; }
        public Rectangle Bounds { get; internal set; }

        /// <summary>
        /// False for a tab that shows no panels, only its header.
        /// </summary>
        public bool UseRibbon { get; set; }

        /// <summary>
        /// Number of panels, counted from the last, that sit at the ribbon's right edge.
        /// </summary>
        public int AlignPanelsRight { get; set; }

        /// <summary>
        /// Set by the layout when the panels only fit with their labels hidden and exact widths
        /// halved.
        /// </summary>
        public bool MakePanelsSmaller { get; internal set; }

        public string Text
        {
            get { return _text; }
            set { _text = value; UpdatePanelsRegions(); }
        }

        public bool Highlight
        {
            get { return _highlight; }
            set { _highlight = value; if (Owner != null) Owner.Invalidate(); }
        }

        /// <summary>
        /// While false the ribbon neither lays out nor repaints this tab; setting it back to true
        /// catches up on both.
        /// </summary>
        public bool EnableRefresh
        {
            get { return _enableRefresh; }
            set
            {
                _enableRefresh = value;
                if (value) UpdatePanelsRegions();
            }
        }

        public void SetActive(bool active)
        {
            if (TabSelected != null)
                TabSelected(this, active);
        }

        public void UpdatePanelsRegions()
        {
            if (Owner != null)
                Owner.OnRegionsChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                foreach (RibbonPanel panel in Panels)
                    panel.Dispose();
            base.Dispose(disposing);
        }
    }
}
