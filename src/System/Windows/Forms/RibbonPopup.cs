/*
 * Hosts a control inside a tool strip drop-down so it can pop up at a screen point and report when
 * it closes. Show builds a fresh drop-down around this control on every call, and that drop-down's
 * Closed event is relayed through OnClosed as this control's Closed event.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing;
using System.ComponentModel;
using System.Security.Permissions;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;
    [ToolboxItem(false)]
    public class RibbonPopup : Control
    {
        public ToolStripDropDown _toolStripDropDown;

        public event EventHandler Closed;

        #region Properties


        public ToolStripDropDown ToolStripDropDown
        {
            get
            {
                return _toolStripDropDown;
            }
            set
            {
                _toolStripDropDown = value;
            }
        }
        #endregion

        #region Methods

        public void Show(Point screenLocation)
        {
            // The previous drop-down is detached from this control before it is released, so that
            // releasing it does not also release the hosted control.
            if (this.ToolStripDropDown != null)
            {
                this.ToolStripDropDown.Closed -= new ToolStripDropDownClosedEventHandler(ToolStripDropDown_Closed);
                this.ToolStripDropDown.Items.Clear();
                this.ToolStripDropDown.Dispose();
            }

            // The control is wrapped in a host, and padding and margin on both the host and the
            // drop-down are zeroed so nothing is added around the control.
            ToolStripControlHost host2 = new ToolStripControlHost(this);
            this.ToolStripDropDown = new ToolStripDropDown();
            this.ToolStripDropDown.Items.Clear();
            this.ToolStripDropDown.Items.Add(host2);
            this.ToolStripDropDown.Padding = Padding.Empty;
            this.ToolStripDropDown.Margin = Padding.Empty;
            host2.Padding = Padding.Empty;
            host2.Margin = Padding.Empty;

            // The handler is attached to each new drop-down, so every close is relayed.
            this.ToolStripDropDown.Closed += new ToolStripDropDownClosedEventHandler(ToolStripDropDown_Closed);

            this.ToolStripDropDown.Show(screenLocation);
        }

        void ToolStripDropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            this.OnClosed(EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing before the first Show; otherwise closing the drop-down raises Closed
        /// through the relay handler.
        /// </summary>
        public void Close()
        {
            if (this.ToolStripDropDown != null)
            {
                this.ToolStripDropDown.Close();
            }
        }

        #endregion Methods

        protected virtual void OnClosed(EventArgs e)
        {
            if (Closed != null)
            {
                Closed.Invoke(this, e);
            }
        }
    }
}
