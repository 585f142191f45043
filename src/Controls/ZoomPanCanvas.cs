/*
 * Canvas that zooms and pans its content through one shared transform (scale, then translation)
 * and reports the result to a ScrollViewer as IScrollInfo. The mouse wheel zooms around the
 * cursor, a press and drag pans, and Escape animates back to scale 1 with no translation.
 * Scroll-bar calls clamp the offset and move the translation. If the first child is an Image when
 * the control initializes, it gets the transform and its size defines the scroll extent; AddChild
 * gives later children the same transform. When zoom and pan animations end, updateScrollInfo
 * recomputes viewport, extent and offset, and that path and the offset setters need ScrollOwner to
 * be set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace melleVan.Controls {
    public class ZoomPanCanvas : System.Windows.Controls.Canvas, System.Windows.Controls.Primitives.IScrollInfo {
        /// <summary>
        /// Duration in milliseconds of zoom, reset and drag-pan animations.
        /// </summary>
        private const double ZoomSpeed = 256;
        /// <summary>
        /// Pixels moved per line-scroll step, before clamping.
        /// </summary>
        private const double LineSize = 16;
        private const double ScrollSize = 64;
        private static Size InfiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

        public static readonly DependencyProperty ScaleThisChildProperty = DependencyProperty.Register("ScaleThisChild", typeof(bool), typeof(ZoomPanCanvas));
        public static readonly DependencyProperty ScaleOnlyFirstChildProperty = DependencyProperty.Register("ScaleOnlyFirstChild", typeof(bool), typeof(ZoomPanCanvas));

        private bool m_animatedZoom = true;
        private bool m_panRelative = false;
        /// <summary>
        /// Each wheel step multiplies or divides the scale by this; two enlarging steps from 1 give
        /// 5.76.
        /// </summary>
        private double m_zoomFactor = 2.4;

        private bool m_dragging = false;
        private Point m_dragStart = new Point();
        /// <summary>
        /// Translation at mouse press; with m_panRelative false it is stored multiplied by the
        /// scale at that moment.
        /// </summary>
        private Point m_dragStartOffset = new Point();

        private bool m_applyToFirstChildOnly = true;

        public bool ScaleThisChild { get { return (bool)GetValue(ScaleThisChildProperty); } set { SetValue(ScaleThisChildProperty, value); } }
        public bool ScaleOnlyFirstChild { get { return (bool)GetValue(ScaleOnlyFirstChildProperty); } set { SetValue(ScaleOnlyFirstChildProperty, value); } }

        private bool m_canScrollHorz;
        private bool m_canScrollVert;

        private Vector m_offset;
        private Size m_extent;
        private Size m_viewport;

        private ScrollViewer m_scrollViewer;

        private ScaleTransform m_scale;
        private TranslateTransform m_translation;
        private TransformGroup m_transform;

        private IMap m_parent;

        private System.Windows.Controls.Image m_backImage;

        public TransformGroup Transform { get { return m_transform; } }
        public ScaleTransform ScaleMatrix { get { return m_scale; } }
        public TranslateTransform TranslateMatrix { get { return m_translation; } }

        static ZoomPanCanvas() {
            // Lets a style keyed on the ZoomPanCanvas type serve as its default style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ZoomPanCanvas), new FrameworkPropertyMetadata(typeof(ZoomPanCanvas)));
        }

        public ZoomPanCanvas() {
            m_canScrollHorz = true;
            m_canScrollVert = true;
        }

        public ZoomPanCanvas(IMap map) : this() {
            m_parent = map;
        }

        public void SetParent(IMap map) {
            m_parent = map;
        }

        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
            m_scale = new ScaleTransform();
            m_translation = new TranslateTransform();

            // Scale comes before translation in the group, so a content point p lands on screen at
            // p × scale + translation; doZoom and the drag code rely on this order.
            m_transform = new TransformGroup();
            m_transform.Children.Add(m_scale);
            m_transform.Children.Add(m_translation);

            // Only an Image that is already the first child at initialization becomes the
            // background; without one, updateScrollInfo does nothing and the scroll bars keep
            // their last values.
            if (Children.Count > 0) {
                System.Windows.UIElement child0 = Children[0];

                if (child0 is System.Windows.Controls.Image) {
                    m_backImage = child0 as System.Windows.Controls.Image;
                    m_backImage.RenderTransform = Transform;
                }
            }
        }

        public void AddChild(FrameworkElement newChild) {
            // A child that is already present is skipped, so its transform is not set again.
            if (Children.Contains(newChild)) return;

            Children.Add(newChild);
            // Sharing the one TransformGroup instance keeps every added child aligned with the
            // background as it zooms and pans.
            newChild.RenderTransform = Transform;
        }

        private void RenderTransform_Changed(object sender, EventArgs e) {
            if (ScaleOnlyFirstChild) {
                try {
                    int i = 0;
                    foreach (UIElement child in Children) {
                        i++;
                        if (i == 1)
                            continue;

                        ScaleTransform T = (child.RenderTransform as TransformGroup).Children[0] as ScaleTransform;
                            T = ScaleMatrix.Inverse as ScaleTransform;
                    }
                }
                catch (Exception) { }
            }
        }

        #region IScrollInfo Members
        // Line operations

        public void LineDown() {
            // The setter clamps offsets, so stepping past either end stops at the edge.
            SetVerticalOffset(VerticalOffset + LineSize);
        }

        public void LineLeft() {
            SetHorizontalOffset(HorizontalOffset - LineSize);
        }

        public void LineRight() {
            SetHorizontalOffset(HorizontalOffset + LineSize);
        }

        public void LineUp() {
            SetVerticalOffset(VerticalOffset - LineSize);
        }

        // Mouse wheel operations
        public void MouseWheelDown() { /* do nothing */  }

        public void MouseWheelLeft() { /* do nothing */  }

        public void MouseWheelRight() { /* do nothing */  }
        
        public void MouseWheelUp() { /* do nothing */  }

        // Page operations

        public void PageDown() {
            // A page is one viewport height, so PageDown then PageUp returns to the same offset
            // unless clamping cut the first move.
            SetVerticalOffset(VerticalOffset + ViewportHeight);
        }

        public void PageLeft() {
            SetHorizontalOffset(HorizontalOffset - ViewportWidth);
        }

        public void PageRight() {
            SetHorizontalOffset(HorizontalOffset + ViewportWidth);
        }

        public void PageUp() {
            SetVerticalOffset(VerticalOffset - ViewportHeight);
        }

        public ScrollViewer ScrollOwner {
            get {
                return m_scrollViewer;
            }
            set {
                m_scrollViewer = value;
            }
        }

        public bool CanHorizontallyScroll {
            get {
                return m_canScrollHorz;
            }
            set {
                m_canScrollHorz = value;
            }
        }

        public bool CanVerticallyScroll {
            get {
                return m_canScrollVert;
            }
            set {
                m_canScrollVert = value;
            }
        }

        public double ExtentHeight { get { return m_extent.Height; } }

        public double ExtentWidth { get { return m_extent.Width; } }

        public double HorizontalOffset { get { return m_offset.X; } }

        public double VerticalOffset { get { return m_offset.Y; } }

        public double ViewportHeight { get { return m_viewport.Height; } }

        public double ViewportWidth { get { return m_viewport.Width; } }

        public Rect MakeVisible(Visual visual, Rect rectangle) {
            return Rect.Empty;
        }

        public void SetHorizontalOffset(double offset) {
            // Negative offsets, and any offset when the content fits inside the viewport, become
            // 0. An offset past the end is pulled back so the viewport's far edge meets the
            // extent's: extent 1000, viewport 400 and offset 700 give 600.
            if (offset < 0 || m_viewport.Width >= m_extent.Width) {
                offset = 0;
            }
            else {
                if (offset + m_viewport.Width >= m_extent.Width) {
                    offset = m_extent.Width - m_viewport.Width;
                }
            }

            m_offset.X = offset;

            m_scrollViewer.InvalidateScrollInfo();

            // The translation is the negated offset; the 1 ms animation replaces any running one
            // almost at once, and the vertical part keeps its current value.
            doPan(new Point(-offset, m_translation.Y), 1);
        }

        public void SetVerticalOffset(double offset) {
            // Mirrors SetHorizontalOffset on the vertical axis, keeping the current horizontal
            // translation.
            if (offset < 0 || m_viewport.Height >= m_extent.Height) {
                offset = 0;
            }
            else {
                if (offset + m_viewport.Height >= m_extent.Height) {
                    offset = m_extent.Height - m_viewport.Height;
                }
            }

            m_offset.Y = offset;

            m_scrollViewer.InvalidateScrollInfo();

            doPan(new Point(m_translation.X, -offset), 1);
        }
        #endregion

        DoubleAnimation createZoomAnimation(double toValue, double milliseconds) {
            DoubleAnimation da = new DoubleAnimation(toValue, new Duration(TimeSpan.FromMilliseconds(milliseconds)));

            // Most of the run decelerates, so the motion starts fast and eases into the target;
            // HoldEnd keeps the target value after the animation ends.
            da.AccelerationRatio = 0.1;
            da.DecelerationRatio = 0.9;

            da.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;

            // Scroll info is refreshed only once the animation finishes, so the scroll bars show
            // the settled zoom rather than an in-between one.
            da.Completed += new EventHandler(zoomCompleted);

            return da;
        }

        void zoomCompleted(object sender, EventArgs e) {
            updateScrollInfo();
        }

        public void doZoomIn(Point mouse) {
            // A factor below 1 shrinks the content: with 2.4 the scale is divided by 2.4.
            double delta = 1 / m_zoomFactor;
            doZoom(delta, mouse);
        }

        public void doZoomOut(Point mouse) {
            double delta = m_zoomFactor;
            doZoom(delta, mouse);
        }

        public void doZoom(double delta, Point mouse) {
            // The inverse of the whole transform turns the screen point into the content point
            // under it, which doZoom then keeps fixed.
            doZoom(delta, mouse, Transform.Inverse.Transform(mouse));
        }

        public void doZoom(double delta, Point mouse, Point phyiscal) {
            // Only ScaleX is read; every place here that sets the scale sets X and Y together, so
            // they stay equal.
            double currentScale = m_scale.ScaleX;

            currentScale *= delta;

            // New translation = mouse − content point × new scale, so that content point stays
            // under the cursor. For example, scale 1, no translation, mouse (100, 50) and delta
            // 2.4 give scale 2.4 and translation (−140, −70), and 100 × 2.4 − 140 = 100.
            double xTranslation = -1 * ((phyiscal.X * currentScale) - mouse.X);
            double yTranslation = -1 * ((phyiscal.Y * currentScale) - mouse.Y);

            if (m_animatedZoom) {
                // SnapshotAndReplace starts the new animation from the current animated value, so
                // a wheel step during a running zoom continues from where the view is instead of
                // jumping.
                m_translation.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, createZoomAnimation(xTranslation, ZoomSpeed), System.Windows.Media.Animation.HandoffBehavior.SnapshotAndReplace);
                m_translation.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, createZoomAnimation(yTranslation, ZoomSpeed), System.Windows.Media.Animation.HandoffBehavior.SnapshotAndReplace);

                m_scale.BeginAnimation(ScaleTransform.ScaleXProperty, createZoomAnimation(currentScale, ZoomSpeed));
                m_scale.BeginAnimation(ScaleTransform.ScaleYProperty, createZoomAnimation(currentScale, ZoomSpeed));
            }
            else {
                m_scale.ScaleX = currentScale;
                m_scale.ScaleY = currentScale;

                m_translation.X = xTranslation;
                m_translation.Y = yTranslation;

                updateScrollInfo();
            }
        }

        DoubleAnimation createPanAnimation(double toValue, double ms) {
            DoubleAnimation da = new DoubleAnimation(toValue, new Duration(TimeSpan.FromMilliseconds(ms)));

            da.AccelerationRatio = 0.1;
            da.DecelerationRatio = 0.9;

            da.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;

            da.Completed += new EventHandler(panComplete);

            return da;
        }

        void panComplete(object sender, EventArgs e) {
            updateScrollInfo();
        }

        private void doPan(Point pt, double ms) {
            // Targets are absolute translations, not amounts to add. Each call replaces any
            // animation still running on the translation, starting from its current value.
            m_translation.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, createPanAnimation(pt.X, ms), System.Windows.Media.Animation.HandoffBehavior.SnapshotAndReplace);
            m_translation.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, createPanAnimation(pt.Y, ms), System.Windows.Media.Animation.HandoffBehavior.SnapshotAndReplace);
        }

        private void doPan(Point absolute) {
            doPan(absolute, ZoomSpeed);
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);

            if (e.Key == Key.Escape) {
                reset();
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e) {
            base.OnMouseWheel(e);

            Point mouse = e.GetPosition(this);

            // A forward wheel turn (positive Delta) enlarges the content and a backward turn
            // shrinks it, both around the mouse position.
            if (e.Delta > 0)
                doZoomOut(mouse);
            else
                doZoomIn(mouse);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e) {
            base.OnMouseDown(e);

            // Any mouse button starts a drag from the current point and translation.
            m_dragStart = e.GetPosition(this);
            m_dragStartOffset = new Point(m_translation.X, m_translation.Y);

            if (!m_panRelative) {
                m_dragStart = m_scale.Transform(m_dragStart);
                m_dragStartOffset = m_scale.Transform(m_dragStartOffset);
            }

            // Capturing keeps move and up events arriving while the pointer is outside the canvas.
            CaptureMouse();
            Cursor = Cursors.ScrollAll;
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            if (IsMouseCaptured) {
                Point mouse = e.GetPosition(this);
                // The drag start and offset were scaled, so the mouse is scaled with them and the sum is
                // unscaled again before panning.
                if (!m_panRelative)
                    mouse = m_scale.Transform(mouse);

                double xDragDelta = mouse.X - m_dragStart.X;
                double yDragDelta = mouse.Y - m_dragStart.Y;

                Point pt = new Point(xDragDelta, yDragDelta);

                if (m_panRelative)
                    pt = m_scale.Transform(pt);

                // If the scale has not changed since the press, the scaling and unscaling cancel,
                // so the target is the press-time translation plus the mouse movement: (−140, −70)
                // dragged by (10, 5) pans to (−130, −65). In relative mode the movement itself is
                // multiplied by the scale, so the content moves faster when zoomed in.
                Point target = new Point(m_dragStartOffset.X + pt.X, m_dragStartOffset.Y + pt.Y);
                doPan(m_panRelative ? target : m_scale.Inverse.Transform(target));
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e) {
            base.OnMouseUp(e);

            if (IsMouseCaptured) {
                Cursor = Cursors.Arrow;
                ReleaseMouseCapture();
            }
        }

        private void reset() {
            // Each of the four animations refreshes the scroll info when it ends.
            m_scale.BeginAnimation(ScaleTransform.ScaleXProperty, createZoomAnimation(1, ZoomSpeed));
            m_scale.BeginAnimation(ScaleTransform.ScaleYProperty, createZoomAnimation(1, ZoomSpeed));
            m_translation.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, createZoomAnimation(0, ZoomSpeed), System.Windows.Media.Animation.HandoffBehavior.SnapshotAndReplace);
            m_translation.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, createZoomAnimation(0, ZoomSpeed), System.Windows.Media.Animation.HandoffBehavior.SnapshotAndReplace);
        }

        private void updateScrollInfo() {
            // ScaleOnlyFirstChild switches this refresh off entirely.
            if (ScaleOnlyFirstChild || m_backImage == null)
                return;

            Point containerSize = new Point(m_backImage.ActualWidth, m_backImage.ActualHeight);
            // The extent is the background image size times the current scale: an 800 × 600 image
            // at scale 2.4 gives 1920 × 1440.
            containerSize = ScaleMatrix.Transform(containerSize);

            m_viewport.Width = ActualWidth;
            m_viewport.Height = ActualHeight;

            m_extent.Width = containerSize.X;
            m_extent.Height = containerSize.Y;

            // The offset is the negated translation, the reverse of what SetHorizontalOffset and
            // SetVerticalOffset apply.
            Point final = new Point(m_translation.X, m_translation.Y);

            m_offset.X = -final.X;
            m_offset.Y = -final.Y;

            m_scrollViewer.InvalidateScrollInfo();
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
        }
    }
}
