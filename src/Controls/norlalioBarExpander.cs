/*
 * An Expander that stores an integer identifier and a norraTecHWNDControl reference, and sets its
 * own margin in the constructor. After the template is applied, it looks for a TextBlock template
 * part named "ExpanderHeader" and wires a mouse-press handler that flips IsExpanded.
 */
using System.Windows.Controls;
using System.Windows;
using melleVan.Core;
using System.Windows.Input;

namespace melleVan.Controls
{
    public class norlalioBarExpander : Expander
    {
        private int m_ID = 0;
        private norraTecHWNDControl m_HWNDControl = null;

        /// <summary>
        /// ExpanderID and Id read the same field. Id has no setter, so the value can only be
        /// changed through ExpanderID.
        /// </summary>
        public int ExpanderID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        public int Id
        {
            get { return m_ID; }
        }

        public norraTecHWNDControl HWNDControl
        {
            get { return m_HWNDControl; }
            set { m_HWNDControl = value; }
        }
        public norlalioBarExpander()
        {
            this.Margin = new Thickness(3, 3, 3, 15);
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TextBlock headerBlock = this.GetTemplateChild("ExpanderHeader") as TextBlock;
            // If the template has no such part, or the part is not a TextBlock, no handler is
            // attached and the header text does not toggle the expander.
            if (headerBlock == null) return;
            headerBlock.MouseDown += new MouseButtonEventHandler(txt_MouseDown);
        }

        void txt_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsExpanded = !IsExpanded;
        }
    }
}
