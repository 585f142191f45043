/*
 * A donut of segments: each item of ItemsSource (an IPieSegmentViewModel) takes a share of the ring
 * by its Value, in its Fill. The title sits in the hole. Clicking a segment raises SegmentClicked
 * with the DonutSegment as sender, whose DataContext is the item. Nothing but the segments, labels
 * and title paints, so several donuts can lie on top of each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Shapes;

namespace melleVan.Charting
{
    /// <summary>
    /// Rebuild redraws everything from scratch on each resize, each collection change and each
    /// property change of an item. Each pass unhooks PropertyChanged from the previous item list
    /// held in m_items, clears the canvas, legend and selection, then hooks every current item
    /// again. Segments are laid out clockwise from the top, their angles scaled from the sum of the
    /// positive values. Ring builds each segment's band shape, and the click handler moves a black
    /// outline from the previous selection to the clicked segment.
    /// </summary>
    public class DonutChart : UserControl
    {
        private readonly Canvas m_canvas = new Canvas();
        private readonly TextBlock m_title = new TextBlock();
        private readonly StackPanel m_legend = new StackPanel();
        private IEnumerable m_itemsSource;
        /// <summary>
        /// The items hooked by the last Rebuild, kept so the next Rebuild can unhook them before
        /// replacing the list.
        /// </summary>
        private List<IPieSegmentViewModel> m_items = new List<IPieSegmentViewModel>();
        /// <summary>
        /// The outlined segment; reset on Rebuild because all segments are created anew.
        /// </summary>
        private DonutSegment m_selected;

        public event MouseButtonEventHandler SegmentClicked;

        public DonutChart()
        {
            HoleRadiusPercent = 0.5;
            ShowTooltip = true;
            AllowClickSelection = true;
            m_title.HorizontalAlignment = HorizontalAlignment.Center;
            m_title.VerticalAlignment = VerticalAlignment.Center;
            m_title.TextAlignment = TextAlignment.Center;
            m_title.IsHitTestVisible = false;
            m_legend.VerticalAlignment = VerticalAlignment.Center;
            m_legend.HorizontalAlignment = HorizontalAlignment.Right;
            Grid grid = new Grid();
            grid.Children.Add(m_canvas);
            grid.Children.Add(m_title);
            grid.Children.Add(m_legend);
            Content = grid;
            // The geometry depends on ActualWidth and ActualHeight, so each size change redraws.
            SizeChanged += (s, e) => Rebuild();
        }

        public double HoleRadiusPercent { get; set; }
        public double SegmentSpacing { get; set; }
        public bool ShowInsideLabel { get; set; }
        public bool ShowOutsideLabel { get; set; }
        public bool ShowTooltip { get; set; }
        public bool ShowLegend { get; set; }
        public bool AllowClickSelection { get; set; }

        /// <summary>
        /// Milliseconds the segments take to fade in when they are shown; 0 shows them at once.
        /// </summary>
        public double StartSegmentAnimationDuration { get; set; }

        public string ChartTitle
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public IEnumerable ItemsSource
        {
            get { return m_itemsSource; }
            set
            {
                // The old collection is unhooked first, so a replaced source no longer triggers
                // redraws.
                if (m_itemsSource is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)m_itemsSource).CollectionChanged -= Items_CollectionChanged;
                m_itemsSource = value;
                if (m_itemsSource is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)m_itemsSource).CollectionChanged += Items_CollectionChanged;
                Rebuild();
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            // Every item was subscribed, also those without a segment (no value).
            foreach (IPieSegmentViewModel old in m_items)
                old.PropertyChanged -= Item_PropertyChanged;
            m_canvas.Children.Clear();
            m_legend.Children.Clear();
            m_selected = null;
            // Items that are not IPieSegmentViewModel are dropped here and get neither a segment
            // nor a legend entry.
            List<IPieSegmentViewModel> items = m_itemsSource == null ? new List<IPieSegmentViewModel>() : m_itemsSource.OfType<IPieSegmentViewModel>().ToList();
            m_items = items;
            // Negative values count as zero in the total, so they take no share of the ring.
            double total = items.Sum(i => Math.Max(0, i.Value));
            double outer = Math.Min(ActualWidth, ActualHeight) / 2;
            // Before the first layout the size is 0 and nothing is drawn; the later SizeChanged
            // rebuilds.
            if (outer <= 0) return;
            // HoleRadiusPercent is clamped to 0..1; with 0.5 and an outer radius of 100 the hole
            // radius is 50.
            double inner = outer * Math.Max(0, Math.Min(1, HoleRadiusPercent));
            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            // Turns SegmentSpacing, an arc length in pixels on the outer edge, into degrees:
            // spacing 5 at radius 100 gives 5 / (π·100) · 180 ≈ 2.86°.
            double gap = SegmentSpacing > 0 ? SegmentSpacing / (Math.PI * outer) * 180 : 0;
            // -90° points up because the screen's y axis runs downward; positive angles then run
            // clockwise.
            double angle = -90;
            foreach (IPieSegmentViewModel item in items)
            {
                item.PropertyChanged += Item_PropertyChanged;
                if (ShowLegend)
                    m_legend.Children.Add(new TextBlock { Text = item.Name, Foreground = item.Fill ?? Brushes.Black });
                // Zero or negative items keep their legend entry but get no segment and do not
                // advance the angle.
                if (total <= 0 || item.Value <= 0) continue;
                // Values 1 and 3 give a total of 4, so the first sweeps 90° and the second 270°.
                double sweep = item.Value / total * 360;
                DonutSegment segment = new DonutSegment();
                // Half the gap is trimmed from each end; the 0.01° floor keeps a shape when the
                // gap exceeds the sweep.
                segment.Geometry = Ring(center, inner, outer, angle + gap / 2, Math.Max(0.01, sweep - gap));
                segment.Fill = item.Fill;
                segment.DataContext = item;
                if (ShowTooltip) segment.ToolTip = string.Format("{0}: {1}", item.Name, item.Value);
                segment.MouseLeftButtonDown += Segment_MouseLeftButtonDown;
                if (StartSegmentAnimationDuration > 0)
                    segment.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(StartSegmentAnimationDuration)));
                m_canvas.Children.Add(segment);
                // The mid-angle of the segment in radians, where both labels are placed.
                double middle = (angle + sweep / 2) * Math.PI / 180;
                if (ShowInsideLabel) AddLabel(item.Value.ToString(), center, (inner + outer) / 2, middle);
                // Outside labels start 10 units beyond the ring; the point sets the label's
                // top-left corner, not its centre.
                if (ShowOutsideLabel) AddLabel(item.Name, center, outer + 10, middle);
                angle += sweep;
            }
        }

        private void AddLabel(string text, Point center, double radius, double angle)
        {
            TextBlock label = new TextBlock { Text = text, IsHitTestVisible = false };
            Canvas.SetLeft(label, center.X + radius * Math.Cos(angle));
            Canvas.SetTop(label, center.Y + radius * Math.Sin(angle));
            m_canvas.Children.Add(label);
        }

        /// <summary>
        /// The part of the ring between the radii from start over sweep degrees.
        /// </summary>
        private static Geometry Ring(Point c, double inner, double outer, double start, double sweep)
        {
            // For a full circle the arc's start and end points coincide and the arc would draw
            // nothing, so the ring is the outer disc minus the inner one.
            if (sweep >= 359.99)
                return new CombinedGeometry(GeometryCombineMode.Exclude, new EllipseGeometry(c, outer, outer), new EllipseGeometry(c, inner, inner));
            Func<double, double, Point> at = (r, a) => new Point(c.X + r * Math.Cos(a * Math.PI / 180), c.Y + r * Math.Sin(a * Math.PI / 180));
            // Arcs over 180° need the large-arc flag, otherwise WPF takes the shorter arc between
            // the same two points.
            bool large = sweep > 180;
            PathFigure figure = new PathFigure { StartPoint = at(outer, start), IsClosed = true };
            figure.Segments.Add(new ArcSegment(at(outer, start + sweep), new Size(outer, outer), 0, large, SweepDirection.Clockwise, true));
            figure.Segments.Add(new LineSegment(at(inner, start + sweep), true));
            // The inner arc runs back counterclockwise to the start angle, closing the band.
            figure.Segments.Add(new ArcSegment(at(inner, start), new Size(inner, inner), 0, large, SweepDirection.Counterclockwise, true));
            return new PathGeometry(new[] { figure });
        }

        private void Segment_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DonutSegment segment = (DonutSegment)sender;
            if (AllowClickSelection)
            {
                // The previous selection loses its outline before the clicked segment gets one.
                if (m_selected != null) m_selected.Stroke = null;
                m_selected = segment;
                segment.Stroke = Brushes.Black;
                segment.StrokeThickness = 2;
            }
            if (SegmentClicked != null)
                SegmentClicked(segment, e);
        }
    }
}
