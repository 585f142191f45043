/*
 * Stand-in for the ribbon library's item base and its plain button. An item belongs to a panel or
 * to the drop-down list of another item; it is measured, placed and painted by whoever shows it,
 * and takes the mouse events that the ribbon routes to it.
 */
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    using Size = System.Drawing.Size;

    public abstract class RibbonItem : Component, IRibbonElement
    {
        private RibbonPanel _ownerPanel;
        private RibbonItem _ownerItem;
        private Control _canvas;
        private Rectangle _bounds;
        private Size _lastMeasuredSize;
        private RibbonElementSizeMode _sizeMode;
        private string _text;
        private Image _image;
        private bool _enabled = true;
        private bool _checked;
        private bool _highlighted;
        private bool _selected;
        private bool _pressed;

        public event EventHandler Click;

        internal void SetParent(RibbonPanel panel, RibbonItem item)
        {
            _ownerPanel = panel;
            _ownerItem = item;
        }

        public RibbonPanel OwnerPanel
        {
            get { return _ownerPanel != null ? _ownerPanel : (_ownerItem != null ? _ownerItem.OwnerPanel : null); }
        }

        public RibbonTab OwnerTab
        {
            get { return OwnerPanel != null ? OwnerPanel.OwnerTab : null; }
        }

        public Ribbon Owner
        {
            get { return OwnerTab != null ? OwnerTab.Owner : null; }
        }

        /// <summary>
        /// The control the item is drawn on: the ribbon, unless a drop-down shows the item.
        /// </summary>
        public Control Canvas
        {
            get { return _canvas != null ? _canvas : (_ownerItem != null ? _ownerItem.Canvas : Owner); }
            set { _canvas = value; }
        }

        public Rectangle Bounds { get { return _bounds; } }
        public Size LastMeasuredSize { get { return _lastMeasuredSize; } }
        public RibbonElementSizeMode SizeMode { get { return _sizeMode; } }
        public RibbonElementSizeMode MaxSizeMode { get; set; }
        public RibbonElementSizeMode MinSizeMode { get; set; }
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public string ToolTipTitle { get; set; }
        public bool Selected { get { return _selected; } }
        public bool Pressed { get { return _pressed; } }

        public virtual string Text
        {
            get { return _text; }
            set { _text = value; NotifyOwnerRegionsChanged(); }
        }

        public virtual Image Image
        {
            get { return _image; }
            set { _image = value; NotifyOwnerRegionsChanged(); }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; RedrawItem(); }
        }

        public virtual bool Checked
        {
            get { return _checked; }
            set { _checked = value; RedrawItem(); }
        }

        public virtual bool Highlighted
        {
            get { return _highlighted; }
            set { _highlighted = value; RedrawItem(); }
        }

        public abstract void OnPaint(object sender, RibbonElementPaintEventArgs e);
        public abstract Size MeasureSize(object sender, RibbonElementMeasureSizeEventArgs e);

        public virtual void SetBounds(Rectangle bounds)
        {
            _bounds = bounds;
        }

        protected void SetLastMeasuredSize(Size size)
        {
            _lastMeasuredSize = size;
        }

        protected void SetSizeMode(RibbonElementSizeMode mode)
        {
            _sizeMode = mode;
        }

        public void SetSelected(bool selected)
        {
            if (_selected == selected) return;
            _selected = selected;
            RedrawItem();
        }

        public void RedrawItem()
        {
            Control canvas = Canvas;
            if (canvas != null && !canvas.IsDisposed)
                canvas.Invalidate(Rectangle.Inflate(_bounds, 1, 1));
        }

        protected void NotifyOwnerRegionsChanged()
        {
            if (Owner != null)
                Owner.OnRegionsChanged();
        }

        public virtual void OnMouseEnter(MouseEventArgs e)
        {
            if (Enabled) SetSelected(true);
        }

        public virtual void OnMouseLeave(MouseEventArgs e)
        {
            _pressed = false;
            SetSelected(false);
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
            if (!Enabled) return;
            _pressed = true;
            RedrawItem();
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
            if (!_pressed) return;
            _pressed = false;
            RedrawItem();
        }

        public virtual void OnClick(MouseEventArgs e)
        {
            if (Enabled && Click != null)
                Click(this, e);
        }

        /// <summary>
        /// A right click does nothing unless the item has a use for it.
        /// </summary>
        public virtual void OnRClick(MouseEventArgs e)
        {
        }
    }

    /// <summary>
    /// Plain button: image left of its label, drawn by the owner's renderer.
    /// </summary>
    public class RibbonButton : RibbonItem
    {
        private Rectangle _imageBounds;
        private Rectangle _textBounds;

        public RibbonButton()
        {
            Text = string.Empty;
        }

        public RibbonButton(string text)
        {
            Text = text;
        }

        /// <summary>
        /// The requested size mode is ignored here, so the height is always 32 and the image sits
        /// to the left of the label; the library's button sizes itself by mode and puts the image
        /// above the text when the button is large.
        /// </summary>
        public override Size MeasureSize(object sender, RibbonElementMeasureSizeEventArgs e)
        {
            Padding margin = Owner != null ? Owner.ItemMargin : new Padding(3);
            Font font = Owner != null ? Owner.Font : Control.DefaultFont;
            Size text = string.IsNullOrEmpty(Text) ? Size.Empty : TextRenderer.MeasureText(e.Graphics, Text, font);
            int image = Image != null ? Math.Min(Image.Width, 32) + margin.Left : 0;
            SetLastMeasuredSize(new Size(margin.Horizontal + image + text.Width, 32));
            return LastMeasuredSize;
        }

        public override void SetBounds(Rectangle bounds)
        {
            base.SetBounds(bounds);
            Padding margin = Owner != null ? Owner.ItemMargin : new Padding(3);
            Rectangle inner = new Rectangle(bounds.Left + margin.Left, bounds.Top + margin.Top,
                                            Math.Max(0, bounds.Width - margin.Horizontal), Math.Max(0, bounds.Height - margin.Vertical));
            int imageSide = Image != null ? Math.Min(Math.Min(Image.Width, 32), inner.Height) : 0;
            _imageBounds = new Rectangle(inner.Left, inner.Top + (inner.Height - imageSide) / 2, imageSide, imageSide);
            _textBounds = Rectangle.FromLTRB(_imageBounds.Right + (imageSide > 0 ? margin.Left : 0), inner.Top, inner.Right, inner.Bottom);
        }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            if (Owner == null) return;
            Owner.Renderer.OnRenderRibbonItem(new RibbonItemRenderEventArgs(Owner, e.Graphics, e.Clip, this));
            if (Image != null)
                Owner.Renderer.OnRenderRibbonItemImage(new RibbonItemBoundsEventArgs(Owner, e.Graphics, e.Clip, this, _imageBounds));
            Owner.Renderer.OnRenderRibbonItemText(new RibbonItemBoundsEventArgs(Owner, e.Graphics, e.Clip, this, _textBounds));
        }
    }

    /// <summary>
    /// The arrow at a panel's right edge that opens the items which do not fit. With UseDDWindow
    /// off the panel never folds its items away.
    /// </summary>
    public class RibbonPanelMoreButton : RibbonButton
    {
        public RibbonPanelMoreButton()
            : base(string.Empty)
        {
            UseDDWindow = true;
        }

        public bool UseDDWindow { get; set; }

        public override Size MeasureSize(object sender, RibbonElementMeasureSizeEventArgs e)
        {
            SetLastMeasuredSize(new Size(14, 32));
            return LastMeasuredSize;
        }

        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            if (Owner == null) return;
            Owner.Renderer.OnRenderRibbonItem(new RibbonItemRenderEventArgs(Owner, e.Graphics, e.Clip, this));
            Owner.Renderer.DrawArrow(e.Graphics, Bounds);
        }
    }
}
