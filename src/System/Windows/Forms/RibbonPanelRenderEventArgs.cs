/*
 * Paint event data for a ribbon panel, adding the panel being drawn and the control it is drawn on
 * to the owner, graphics and clip rectangle held by the base arguments.
 */
using System.Drawing;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    public sealed class RibbonPanelRenderEventArgs : RibbonRenderEventArgs
    {
        private RibbonPanel _panel;
        private Control _canvas;

		public RibbonPanelRenderEventArgs(Ribbon owner, System.Drawing.Graphics g, System.Drawing.Rectangle clip, RibbonPanel panel, Control canvas)
			: base(owner, g, clip)
		{

			Panel = panel;
			Canvas = canvas;
	    }

        public RibbonPanel Panel
        {
            get { return _panel; }
            set { _panel = value; }
        }

		public Control Canvas
		{
		    get { return _canvas; }
		    set { _canvas = value; }
		}
    }
}
