/*
 * Measures and lays out a ribbon button made of an optional icon and a label, then paints it
 * through the owner's renderer. MeasureSize works out the width from one of three cases: a fixed
 * exact width, an icon-only independent item, or the label width plus the icon width. In panel
 * width mode it records the widest item in the owning panel, and equalizeForPanel later gives
 * every non-individual visible item that panel width. SetBounds then splits the assigned bounds
 * into _imageBounds and _textBounds, which OnPaint uses. Compact mode (OwnerTab.MakePanelsSmaller)
 * halves exact widths and can hide the label.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace System.Windows.Forms
{
    using Size = System.Drawing.Size;
    public abstract class PhionaRibbonItem : RibbonItem
    {
        /// <summary>
        /// Default measured size of an item; equalizeForPanel uses its width as the minimum width
        /// and its height for every item it equalizes.
        /// </summary>
        protected static Size _phionaSizeItemSmall = new Size(75, 32);
        /// <summary>
        /// Upper limit for icon size through DefImageSize; SetBounds also centres a labelled icon
        /// inside a slot of this width.
        /// </summary>
        protected static Size _phionaSizeImageSmall = melleVan.Core.RibbonIcons.WiderIconSize;

        TextAlignment _textAlignment;
        private bool _DisplayText=true;
        private bool _HideTextWhenSmall = false;
        protected Rectangle _imageBounds;
        protected Rectangle _textBounds;
        protected bool _readOnly = false;
        protected bool _individualCalculatedWidth;
        protected bool _isStatic;
        protected bool _isVisible;
        protected bool _forceTextSingleLine;
        protected bool _independent;
        protected int _independentOffset;
        protected int _exactWidth;

        public int IndepnedentOffset
        {
            get
            {
                return _independentOffset;
            }
            set
            {
                _independentOffset = value;
            }
        }

        public bool DisplayText
        {
            get
            {
                // In compact mode the label shows only when HideTextWhenSmall is off. Both
                // MeasureSize and OnPaint read this getter, so a hidden label also takes no width.
                if (OwnerTab != null)
                    if (OwnerTab.MakePanelsSmaller)
                        return _DisplayText && !_HideTextWhenSmall;
                return _DisplayText;
            }
            set
            {
                _DisplayText = value;
            }
        }

        public bool HideTextWhenSmall
        {
            get
            {
                return _HideTextWhenSmall;
            }
            set
            {
                _HideTextWhenSmall = value;
            }
        }

        public bool Independent
        {
            get
            {
                return _independent;
            }
            set
            {
                _independent = value;
            }
        }

        public bool UsesExactWidth
        {
            get
            {
                return _exactWidth > 0;
            }
            set
            {
                // true stores 100 and false stores -1; any positive _exactWidth counts as exact,
                // so setting ExactWidth to 0 also turns the mode off.
                if (value) _exactWidth = 100;
                else _exactWidth = -1;
            }
        }

        public int ExactWidth
        {
            get
            {
                // Compact mode halves the stored width by integer division, so 101 gives 50; the
                // stored value stays unchanged.
                if (_exactWidth > 0 && OwnerTab != null)
                    if (OwnerTab.MakePanelsSmaller) return _exactWidth / 2;
                return _exactWidth;
            }
            set
            {
                _exactWidth = value;
            }
        }

        public bool Static
        {
            get
            {
                return _isStatic;
            }
            set
            {
                _isStatic = value;
            }
        }

        public bool Visible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                // Asks the owner to redo its regions; MeasureSize and SetBounds then collapse a
                // hidden item to zero size.
                if(this.Owner != null)
                    Owner.OnRegionsChanged();
            }
        }

        public bool CalcIndividualWidth
        {
            get
            {
                // An independent item always counts as individually sized, so equalizeForPanel
                // never overrides its width.
                return _individualCalculatedWidth || _independent ;
            }
            set
            {
                _individualCalculatedWidth = value;                
            }
        }

        public bool ForceSingleLine
        {
            get
            {
                return _forceTextSingleLine;
            }
            set
            {
                _forceTextSingleLine = value;
            }
        }
 
        protected Size DefItemSize
        {
            get
            {                
                return PhionaRibbonItem._phionaSizeItemSmall;                
            }
        }
        protected virtual Size DefImageSize
        {
            get
            {
                return _phionaSizeImageSmall;
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return _textAlignment;
            }
            set { _textAlignment = value; }
        }

        public Rectangle ImageBounds { get { return _imageBounds; } }
        public Rectangle TextBounds { get { return _textBounds; } }



        /// <summary>
        /// Minimum and maximum size modes are both Large, so the item never switches size mode.
        /// DefItemSize is its measured size until the first MeasureSize call.
        /// </summary>
        public PhionaRibbonItem()
        {
            this.Text = string.Empty;
            this.Image = null;
            this.MaxSizeMode = RibbonElementSizeMode.Large;
            this.MinSizeMode = RibbonElementSizeMode.Large;
            this.SetSizeMode(RibbonElementSizeMode.Large);
            this.SetLastMeasuredSize(DefItemSize);

            _textAlignment = TextAlignment.South;
            _isVisible = true;
            _isStatic = false;
            _independentOffset = 0;
        }

        /// <summary>
        /// The base item has no children and returns null; subclasses can override this to search
        /// their children by tag.
        /// </summary>
        public virtual PhionaRibbonItem GetChildItemByTag(uint tag)
        {
            return null;
        }

        /// <summary>
        /// Draws the background first, then the image in _imageBounds, then the label in
        /// _textBounds. These rectangles come from the last SetBounds call, so SetBounds must run
        /// before painting.
        /// </summary>
        public override void OnPaint(object sender, RibbonElementPaintEventArgs e)
        {
            if (this.Owner == null) return;
            if (!Visible) return;
            try
            {
                this.Owner.Renderer.OnRenderRibbonItem(new RibbonItemRenderEventArgs(this.Owner, e.Graphics, e.Clip, this));

                if (this.Image != null)
                {
                    this.Owner.Renderer.OnRenderRibbonItemImage(new RibbonItemBoundsEventArgs(this.Owner, e.Graphics, e.Clip, this, this._imageBounds));
                }
                if (this.DisplayText)
                    this.Owner.Renderer.OnRenderRibbonItemText(new RibbonItemBoundsEventArgs(this.Owner, e.Graphics, e.Clip, this, this._textBounds));

                // A closeable button gets its close mark drawn last, on top of the image and
                // label.
                if (this is CaldanorRibbonButtonCloseable)
                    this.Owner.Renderer.DrawCloseX(e.Graphics, (CaldanorRibbonButtonCloseable)this);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores bounds through the base class and skips this class's visibility and independence
        /// handling; MeasureSize and SetBounds use it for that reason.
        /// </summary>
        protected void SetBoundsDirect(Rectangle bounds)
        {
            base.SetBounds(bounds);
        }

        public override void SetBounds(Rectangle bounds)
        {
            // A hidden item keeps its location but gets zero width and height.
            if (!Visible)
            {
                bounds.Width = 0;
                bounds.Height = 0;
                SetBoundsDirect(bounds);
            }
            else
                if (_independent)
            {
                // An independent item with no image returns before storing anything, so its
                // earlier Bounds and rectangles stay in place.
                if (this.Image == null) return;
                Size marginedImageSize = adjustImageSize(DefImageSize);
                SetBoundsDirect(bounds);
                bounds.Width = marginedImageSize.Width + IndepnedentOffset;

                // The icon starts half the offset in from the left and is centred vertically in
                // the stored Bounds. An independent item has no label area.
                _imageBounds = new Rectangle(bounds.Left + IndepnedentOffset / 2,
                                              bounds.Top + (Bounds.Height - marginedImageSize.Height) / 2,
                                              marginedImageSize.Width, marginedImageSize.Height);
                _textBounds = Rectangle.Empty;
            }
            else
            {
                SetBoundsDirect(bounds);

                // With neither image nor label, both rectangles are empty; the no-image branch
                // below then replaces _imageBounds with a zero-size anchor.
                if (this.Image == null && this.Text.Length == 0)
                {
                    _imageBounds = Rectangle.Empty;
                    _textBounds = Rectangle.Empty;
                }
                if (this.Image != null)
                {
                    if (this.Text.Length != 0)
                    {
                        Size marginedImageSize;
                        marginedImageSize = adjustImageSize(this.DefImageSize);

                        // The icon is scaled to fit DefImageSize and centred in a slot of
                        // _phionaSizeImageSmall width after the left margin. For example, a left
                        // margin of 3, a slot of 32 and an icon 24 wide give a left edge of
                        // Bounds.Left + 3 + 4.
                        _imageBounds = new Rectangle(Bounds.Left + Owner.ItemMargin.Left + (_phionaSizeImageSmall.Width - marginedImageSize.Width) / 2,
                                                     Bounds.Top + (Bounds.Height - marginedImageSize.Height) / 2,
                                                     marginedImageSize.Width, marginedImageSize.Height);
                    }
                    else
                    {//Exakt the Image
                        // An image with no label fits inside the bounds minus the margins and is
                        // centred in the whole item. For example, 75x32 bounds with horizontal and
                        // vertical margins of 6 allow at most 69x26.
                        Size marginedImageSize = bounds.Size;
                        marginedImageSize.Width = marginedImageSize.Width - Owner.ItemMargin.Horizontal;
                        marginedImageSize.Height = marginedImageSize.Height - Owner.ItemMargin.Vertical;
                        marginedImageSize = adjustImageSize(marginedImageSize);
                        
                        _imageBounds = new Rectangle(Bounds.Left + (Bounds.Width - marginedImageSize.Width) / 2,
                                                       Bounds.Top + (Bounds.Height - marginedImageSize.Height) / 2,
                                                       marginedImageSize.Width, marginedImageSize.Height);
                    }
                }
                else
                {
                    // A zero-size anchor at the top-left margin corner, so the label starts right
                    // after the left margin.
                    _imageBounds = new Rectangle(Bounds.Left + Owner.ItemMargin.Left, Bounds.Top + Owner.ItemMargin.Top, 0, 0);
                }
                if (this.Text.Length != 0)
                {
                    // The label runs from one pixel right of the image to the right margin and
                    // fills the height between the top and bottom margins.
                    _textBounds = Rectangle.FromLTRB(_imageBounds.Right + 1,
                                                     Bounds.Top + Owner.ItemMargin.Top,
                                                     Bounds.Right - Owner.ItemMargin.Right,
                                                     Bounds.Bottom - Owner.ItemMargin.Bottom);
                }
                else _textBounds = Rectangle.Empty;
            }
        }

        public override Size MeasureSize(object sender, RibbonElementMeasureSizeEventArgs e)
        {
            if (!Visible)
            {
                SetLastMeasuredSize(Size.Empty);
                SetBoundsDirect(Rectangle.Empty);
                return Size.Empty;
            }

            // An exact width replaces any text measurement, and the height is always
            // DefItemSize.Height.
            if (UsesExactWidth)
            {
                SetLastMeasuredSize(new Size(ExactWidth, DefItemSize.Height));
                return this.LastMeasuredSize;
            }
            if (_independent)
            {
                if (Image != null)
                {
                    Size marginedImageSize = adjustImageSize(DefImageSize);
                    // The stored measured width adds IndepnedentOffset to the scaled icon width,
                    // which matches the width SetBounds places.
                    SetLastMeasuredSize(new Size(marginedImageSize.Width + IndepnedentOffset, marginedImageSize.Height));
                    return marginedImageSize;
                }
                return Size.Empty;
            }

            Size textSize;


            textSize = this.MeasureTextSize(e.Graphics);
            
            // The margin is added before the DisplayText check, so a hidden label gives zero width
            // with no margin.
            textSize.Width += Owner.ItemMargin.Horizontal + 1;

            if (!DisplayText)
                textSize = new Size(0, 0);
            

            int imageWidth = 0;
            // The icon width is capped at DefImageSize.Width. The horizontal margin is added even
            // when there is no image.
            if (this.Image != null)
                imageWidth = Math.Min(this.Image.Width, this.DefImageSize.Width);

            imageWidth += Owner.ItemMargin.Horizontal;



            // Example: a 60 px label with a horizontal margin of 6 gives 67, and a 40 px icon
            // capped at 32 plus 6 gives 38, so the width is 105 and the height is
            // DefImageSize.Height.
            var itemSize = new Size(textSize.Width + imageWidth, DefImageSize.Height);

            if (CalcIndividualWidth)
            {
                SetLastMeasuredSize(itemSize);
            }
            else
            {

                // Panel mode only raises the owning panel's PhionaSmallButtonWidth to the widest
                // item and leaves LastMeasuredSize unchanged. Button mode makes the item at least
                // DefItemSize wide and DefItemSize high.
                switch (RibbonPanel.PhionaButtonWidthMode)
                {
                    case PhionaButtonWidthToTextMode.Panel:
                        if (OwnerPanel.PhionaSmallButtonWidth < itemSize.Width)
                            OwnerPanel.PhionaSmallButtonWidth = itemSize.Width;
                        break;
                    case PhionaButtonWidthToTextMode.Button:
                        SetLastMeasuredSize(new Size(Math.Max(itemSize.Width, DefItemSize.Width), DefItemSize.Height));
                            break;
                }

            }
            return LastMeasuredSize;
        }

        public Size MeasureTextSize(Graphics g)
        {
            // A null or empty label measures as zero size.
            if (string.IsNullOrEmpty(this.Text))
            {
                return Size.Empty;
            }

            if (this.ForceSingleLine)
            {
                // A single-line label gets its measured width plus 6 pixels of padding.
                Size ret = g.MeasureString(this.Text, Owner.Font).ToSize();
                ret.Width += 6;
                return ret;
            }
            // Explicit line breaks give the width of the widest line and the height of the tallest
            // single line, not the sum of the heights.
            if (this.Text.Contains("\n"))
            {
                string[] lines = this.Text.Split(new char[] { '\n' });
                Size ret = Size.Empty;
                for (int i = 0; i < lines.Length; i++)
                {
                    Size fromString = g.MeasureString(lines[i], Owner.Font).ToSize();
                    ret.Width = Math.Max(ret.Width, fromString.Width);
                    ret.Height = Math.Max(ret.Height, fromString.Height);
                }
                return ret;
            }


            // Otherwise the label is planned as two lines: the height is doubled, and the target
            // first-line width is half the full width, so 121 px gives (121 + 1) / 2 = 61.
            Size textPx = g.MeasureString(this.Text, Owner.Font).ToSize();
            textPx.Height *= 2;

            float wantedWidth = (textPx.Width + 1) / 2;
            float widthOfSpace = g.MeasureString(" ", Owner.Font).Width;

            // Words are added to the first line until one brings it to the target. That word stays
            // on the first line, and the result width is the smaller of that first line and the
            // text from that word to the end. The inner loop moves i to the end, which stops the
            // outer loop. A single word ends up at its own full width.
            string[] words = this.Text.Split(new char[] { ' ' });
            float lineLenght = 0;
            for (int i = 0; i < words.Length; i++)
            {
                float wordWidth = g.MeasureString(words[i], Owner.Font).Width;
                if (lineLenght > 0)
                    wordWidth += widthOfSpace;

                if ((lineLenght + wordWidth >= wantedWidth))
                {
                    string remainingText = string.Empty;
                    while (i < words.Length)
                    {
                        remainingText = remainingText + words[i] + " ";
                        i++;
                    }
                    textPx.Width = (int)Math.Min(lineLenght + wordWidth,
                        g.MeasureString(remainingText, Owner.Font).Width);
                }//if
                lineLenght += wordWidth;
            }//for
            // Same 6-pixel padding as the single-line case.
            textPx.Width += 6;
            return textPx;
        }

        protected Size adjustImageSize(Size maxSize)
        {
            // Needs a non-null Image. It only shrinks, keeps the aspect ratio, fits the height
            // first and then the width. For example, 64x48 in 32x32 becomes 42x32 and then 32x24.
            Size marginedImageSize = this.Image.Size;
            if (marginedImageSize.Height > maxSize.Height)
            {
                var rheight = (double)marginedImageSize.Width * (double)maxSize.Height / (double)marginedImageSize.Height;
                marginedImageSize.Width = (int)rheight;
                marginedImageSize.Height = maxSize.Height;
            }
            if (marginedImageSize.Width > maxSize.Width)
            {
                var rheight = (double)marginedImageSize.Height * (double)maxSize.Width / (double)marginedImageSize.Width;
                marginedImageSize.Height = (int)rheight;
                marginedImageSize.Width = maxSize.Width;
            }
            return marginedImageSize;
        }

        public static void equalizeForPanel(RibbonPanel panel)
        {
            // Asserts that buttons are sized in Panel width mode, which records the panel's width.
            melleVan.Assert.AreEqual(RibbonPanel.PhionaButtonWidthMode, PhionaButtonWidthToTextMode.Panel);
            for (int i = 0; i < panel.Items.Count; i++)
            {

                // Each visible, non-individually sized PhionaRibbonItem gets the panel's
                // PhionaSmallButtonWidth as its width, at least DefItemSize width, and DefItemSize
                // height.
                if (panel.Items[i] is PhionaRibbonItem)
                    if (((PhionaRibbonItem)panel.Items[i]).CalcIndividualWidth == false)
                    {
                        PhionaRibbonItem phiItem = (PhionaRibbonItem)panel.Items[i];
                        if (!phiItem.Visible) continue;
                        phiItem.SetLastMeasuredSize(
                            new Size(
                                Math.Max(panel.PhionaSmallButtonWidth,_phionaSizeItemSmall.Width), 
                                _phionaSizeItemSmall.Height));
                    }
            }
        }
    }
}
