/*
 * The product's ribbon button. Besides a plain click it can open a list of drop-down items (styles
 * DropDown and SplitDropDown), show the chosen entry as its own caption (SelectDropDownItem) and
 * mark itself as the active one of its panel (Activate). DefaultDropDownClickHandler and
 * XDropDownClickHandler are the handlers given to entries added to the list later, for a click and
 * for the close mark of a closeable entry.
 */
using System.Drawing;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;
    using Size = System.Drawing.Size;

    public class PhionaRibbonButton : PhionaRibbonItem
    {
        private bool m_alwaysSmall;

        public EventHandler DefaultDropDownClickHandler;
        public EventHandler XDropDownClickHandler;

        public PhionaRibbonButton()
            : this(string.Empty)
        {
        }

        public PhionaRibbonButton(string text)
            : this(text, null)
        {
        }

        public PhionaRibbonButton(string text, Image image)
        {
            Text = text;
            Image = image;
            DropDownItems = new RibbonItemCollection(this);
        }

        public RibbonButtonStyle Style { get; set; }
        public RibbonItemCollection DropDownItems { get; private set; }

        /// <summary>
        /// Key named in the tooltip as the shortcut of the button.
        /// </summary>
        public string HotKey { get; set; }

        /// <summary>
        /// The list opens as wide as its widest entry instead of as wide as the button.
        /// </summary>
        public bool DropDownToMaxWidthOfItems { get; set; }

        /// <summary>
        /// Small icon and a single-line label, wherever the button is shown.
        /// </summary>
        public bool AlwaysSmall
        {
            get { return m_alwaysSmall; }
            set
            {
                m_alwaysSmall = value;
                ForceSingleLine = value;
            }
        }

        protected override Size DefImageSize
        {
            get { return m_alwaysSmall ? new Size(16, 16) : base.DefImageSize; }
        }

        private bool HasDropDown
        {
            get { return Style == RibbonButtonStyle.DropDown || Style == RibbonButtonStyle.SplitDropDown; }
        }

        public void Activate()
        {
            if (OwnerPanel != null)
                foreach (RibbonItem item in OwnerPanel.Items)
                    if (item is PhionaRibbonButton && item != this)
                        item.Checked = false;
            Checked = true;
        }

        /// <summary>
        /// Takes over the caption and image of the entry at index; an index past the list is
        /// ignored.
        /// </summary>
        public void SelectDropDownItem(uint index)
        {
            RibbonItem chosen = PhionaRibbonDropDown.Choose(DropDownItems, index);
            if (chosen == null) return;
            Text = chosen.Text;
            Image = chosen.Image;
        }

        public override PhionaRibbonItem GetChildItemByTag(uint tag)
        {
            return PhionaRibbonDropDown.FindByTag(DropDownItems, tag);
        }

        public void ShowDropDown()
        {
            if (DropDownItems.Count == 0 || Canvas == null) return;
            PhionaRibbonDropDown dropDown = new PhionaRibbonDropDown(this, DropDownItems, DropDownToMaxWidthOfItems, null);
            dropDown.Show(Canvas.PointToScreen(new Point(Bounds.Left, Bounds.Bottom)));
        }

        /// <summary>
        /// A drop-down button reports the click, then opens its list.
        /// </summary>
        public override void OnClick(MouseEventArgs e)
        {
            base.OnClick(e);
            if (Enabled && HasDropDown)
                ShowDropDown();
        }

        public override void OnRClick(MouseEventArgs e)
        {
            if (Enabled && HasDropDown)
                ShowDropDown();
        }

        public override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (!string.IsNullOrEmpty(HotKey) && ToolTipTitle == null)
                ToolTipTitle = string.Format("Key: {0}", HotKey);
        }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            base.OnPaint(sender, e);
            if (HasDropDown && Visible && Owner != null)
            {
                int x = Bounds.Right - 9, y = Bounds.Bottom - 8;
                e.Graphics.FillPolygon(Enabled ? Brushes.Black : Brushes.Gray,
                                       new[] { new Point(x, y), new Point(x + 6, y), new Point(x + 3, y + 3) });
            }
        }
    }
}
