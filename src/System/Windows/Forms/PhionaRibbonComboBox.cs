/*
 * A labelled box that shows the entry chosen from its drop-down list. Clicking the box opens the
 * list; picking an entry shows it in the box and raises the entry's Click.
 */
using System.Drawing;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;

    public class PhionaRibbonComboBox : PhionaRibbonTextBox
    {
        public EventHandler DefaultDropDownClickHandler;
        public EventHandler XDropDownClickHandler;

        public PhionaRibbonComboBox(string label)
            : base(label, string.Empty)
        {
            DropDownItems = new RibbonItemCollection(this);
        }

        public RibbonItemCollection DropDownItems { get; private set; }

        /// <summary>
        /// Entries added by native code keep their label on one line.
        /// </summary>
        public bool SingleLineItems { get; set; }

        public void SelectDropDownItem(uint index)
        {
            RibbonItem chosen = PhionaRibbonDropDown.Choose(DropDownItems, index);
            if (chosen != null)
                TextBoxText = chosen.Text;
        }

        public override PhionaRibbonItem GetChildItemByTag(uint tag)
        {
            return PhionaRibbonDropDown.FindByTag(DropDownItems, tag);
        }

        public override void OnClick(MouseEventArgs e)
        {
            if (!Enabled || DropDownItems.Count == 0 || Canvas == null) return;
            PhionaRibbonDropDown dropDown = new PhionaRibbonDropDown(this, DropDownItems, true, i => SelectDropDownItem((uint)i));
            dropDown.Show(Canvas.PointToScreen(new Point(m_boxBounds.Left, m_boxBounds.Bottom)));
        }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            base.OnPaint(sender, e);
            if (!Visible || Owner == null) return;
            int x = m_boxBounds.Right - 10, y = m_boxBounds.Top + m_boxBounds.Height / 2 - 1;
            e.Graphics.FillPolygon(Enabled ? Brushes.Black : Brushes.Gray, new[] { new Point(x, y), new Point(x + 6, y), new Point(x + 3, y + 3) });
        }
    }
}
