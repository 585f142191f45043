/*
 * Stand-in for SciChart's chart surface: it draws its renderable series plainly into the area left
 * by its axes. Lines are polylines, mountains and columns stack on the series drawn before them
 * against the same axis, and a legend modifier lists the series by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.PaletteProviders;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals
{
    public class SciChartSurface : FrameworkElement
    {
        private const double AxisSpace = 44;
        private const double LabelSpace = 18;
        private IAxis m_xAxis;
        private IAxis m_yAxis;
        private ChartModifierBase m_modifier;

        private ObservableCollection<IRenderableSeries> m_series;
        private ObservableCollection<IAxis> m_yAxes;

        public SciChartSurface()
        {
            RenderableSeries = new ObservableCollection<IRenderableSeries>();
            YAxes = new ObservableCollection<IAxis>();
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries
        {
            get { return m_series; }
            set
            {
                if (m_series != null) m_series.CollectionChanged -= Series_CollectionChanged;
                m_series = value;
                m_series.CollectionChanged += Series_CollectionChanged;
                Series_CollectionChanged(this, null);
            }
        }

        public ObservableCollection<IAxis> YAxes
        {
            get { return m_yAxes; }
            set
            {
                if (m_yAxes != null) m_yAxes.CollectionChanged -= Axes_CollectionChanged;
                m_yAxes = value;
                m_yAxes.CollectionChanged += Axes_CollectionChanged;
                Axes_CollectionChanged(this, null);
            }
        }

        public IAxis XAxis
        {
            get { return m_xAxis; }
            set { m_xAxis = Adopt(value); InvalidateVisual(); }
        }

        public IAxis YAxis
        {
            get { return m_yAxis; }
            set { m_yAxis = Adopt(value); InvalidateVisual(); }
        }

        public ChartModifierBase ChartModifier
        {
            get { return m_modifier; }
            set { m_modifier = value; InvalidateVisual(); }
        }

        /// <summary>
        /// The element mouse positions are taken against for hit tests: the surface itself.
        /// </summary>
        public object GridLinesPanel
        {
            // SciChart returns the separate panel that holds the grid lines inside the axes; here
            // it is the surface itself, and the column areas used for hit tests are stored in
            // these same surface coordinates.
            get { return this; }
        }

        private IAxis Adopt(IAxis axis)
        {
            if (axis is AxisBase) ((AxisBase)axis).Surface = this;
            return axis;
        }

        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (BaseRenderableSeries series in RenderableSeries.OfType<BaseRenderableSeries>())
                series.Surface = this;
            InvalidateVisual();
        }

        private void Axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (IAxis axis in YAxes)
                Adopt(axis);
            InvalidateVisual();
        }

        private IEnumerable<IAxis> AllYAxes
        {
            get { return m_yAxis != null ? YAxes.Concat(new[] { m_yAxis }) : YAxes; }
        }

        private IAxis AxisOf(IRenderableSeries series)
        {
            return AllYAxes.FirstOrDefault(a => a.Id == series.YAxisId) ?? AllYAxes.FirstOrDefault();
        }

        private static bool Shown(IAxis axis)
        {
            return axis != null && axis.Visibility == Visibility.Visible;
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            // The plot is inset by a fixed 44 pixels on each side that has a shown y axis (4
            // otherwise) and 18 below for a shown x axis, whereas SciChart measures its axes'
            // labels and titles to size them.
            double left = AllYAxes.Any(a => Shown(a) && a.AxisAlignment == AxisAlignment.Left) ? AxisSpace : 4;
            double right = AllYAxes.Any(a => Shown(a) && a.AxisAlignment == AxisAlignment.Right) ? AxisSpace : 4;
            double bottom = Shown(m_xAxis) ? LabelSpace : 4;
            Rect plot = new Rect(left, 4, Math.Max(0, RenderSize.Width - left - right), Math.Max(0, RenderSize.Height - 4 - bottom));

            List<IRenderableSeries> visible = RenderableSeries.Where(s => s.IsVisible && s.DataSeries != null && s.DataSeries.Count > 0).ToList();
            double xMin, xMax;
            Range(m_xAxis != null ? m_xAxis.VisibleRange : null, visible.SelectMany(s => s.DataSeries.XValuesAsDouble), out xMin, out xMax);
            Func<double, double> toX = x => plot.Left + (x - xMin) / (xMax - xMin) * plot.Width;

            foreach (IGrouping<IAxis, IRenderableSeries> byAxis in visible.GroupBy(AxisOf))
            {
                IAxis axis = byAxis.Key;
                Dictionary<double, double> stackTop = new Dictionary<double, double>();
                double yMin, yMax;
                Range(axis != null ? axis.VisibleRange : null, StackedValues(byAxis), out yMin, out yMax);
                Func<double, double> toY = y => plot.Bottom - (y - yMin) / (yMax - yMin) * plot.Height;
                foreach (IRenderableSeries series in byAxis)
                    Draw(dc, series, toX, toY, stackTop, plot, xMax - xMin);
                if (Shown(axis))
                    DrawYAxis(dc, axis, plot, yMin, yMax);
            }
            if (Shown(m_xAxis))
                DrawXAxis(dc, (AxisBase)m_xAxis, plot, xMin, xMax);
            if (m_modifier != null && m_modifier.ShowsLegend)
                DrawLegend(dc, visible, plot);
        }

        /// <summary>
        /// The axis range where one is set, else the data's (with room for a single value).
        /// </summary>
        private static void Range(IRange range, IEnumerable<double> values, out double min, out double max)
        {
            if (range != null && !range.IsZero)
            {
                min = range.MinAsDouble;
                max = range.MaxAsDouble;
                return;
            }
            List<double> all = values.ToList();
            // With no range set, or one whose ends are equal, the lower end is never above zero,
            // so data from 5 to 9 gives 0 to 9 and no data gives 0 to 1; SciChart's auto range
            // fits a line series to its own data without pulling it down to zero.
            min = all.Count > 0 ? Math.Min(0, all.Min()) : 0;
            max = all.Count > 0 ? all.Max() : 1;
            if (max <= min) max = min + 1;
        }

        /// <summary>
        /// The values the series reach, stacked series on top of each other.
        /// </summary>
        private static IEnumerable<double> StackedValues(IEnumerable<IRenderableSeries> series)
        {
            Dictionary<double, double> stack = new Dictionary<double, double>();
            List<double> values = new List<double>();
            foreach (IRenderableSeries s in series)
            {
                IList<double> xs = s.DataSeries.XValuesAsDouble, ys = s.DataSeries.YValuesAsDouble;
                bool stacked = s is StackedColumnRenderableSeries || s is StackedMountainRenderableSeries;
                for (int i = 0; i < xs.Count; i++)
                {
                    double below = 0;
                    if (stacked) stack.TryGetValue(xs[i], out below);
                    values.Add(below + ys[i]);
                    if (stacked) stack[xs[i]] = below + ys[i];
                }
            }
            return values;
        }

        private static void Draw(DrawingContext dc, IRenderableSeries series, Func<double, double> toX, Func<double, double> toY,
                                 Dictionary<double, double> stackTop, Rect plot, double xSpan)
        {
            IList<double> xs = series.DataSeries.XValuesAsDouble, ys = series.DataSeries.YValuesAsDouble;
            BaseRenderableSeries baseSeries = series as BaseRenderableSeries;
            IPaletteProvider palette = baseSeries != null ? baseSeries.PaletteProvider : null;
            if (palette != null) palette.OnBeginSeriesDraw(series);
            // Stroke palette providers are never asked here, and fill providers only by stacked
            // columns, always with null metadata, whereas SciChart consults a series' palette
            // provider point by point with that point's metadata.
            Pen pen = new Pen(new SolidColorBrush(series.Stroke), baseSeries != null ? baseSeries.StrokeThickness : 1);
            if (baseSeries != null) baseSeries.HitTestProvider.Areas.Clear();

            if (series is StackedColumnRenderableSeries)
            {
                StackedColumnRenderableSeries columns = (StackedColumnRenderableSeries)series;
                double step = xs.Count > 1 ? Math.Abs(toX(xs[1]) - toX(xs[0])) : plot.Width / Math.Max(1, xSpan);
                double width = Math.Max(1, step * columns.DataPointWidth);
                for (int i = 0; i < xs.Count; i++)
                {
                    double below;
                    stackTop.TryGetValue(xs[i], out below);
                    stackTop[xs[i]] = below + ys[i];
                    Brush fill = palette is IFillPaletteProvider ? ((IFillPaletteProvider)palette).OverrideFillBrush(series, i, null) : columns.Fill;
                    Rect bar = new Rect(new Point(toX(xs[i]) - width / 2, toY(below)), new Point(toX(xs[i]) + width / 2, toY(below + ys[i])));
                    dc.DrawRectangle(fill ?? columns.Fill, columns.StrokeThickness > 0 ? pen : null, bar);
                    columns.HitTestProvider.Areas.Add(bar);
                }
                return;
            }

            List<Point> top = new List<Point>(), bottom = new List<Point>();
            bool mountain = series is StackedMountainRenderableSeries;
            for (int i = 0; i < xs.Count; i++)
            {
                double below = 0;
                if (mountain)
                {
                    stackTop.TryGetValue(xs[i], out below);
                    stackTop[xs[i]] = below + ys[i];
                }
                top.Add(new Point(toX(xs[i]), toY(below + ys[i])));
                bottom.Add(new Point(toX(xs[i]), toY(below)));
            }
            if (mountain && top.Count > 1)
            {
                StreamGeometry area = new StreamGeometry();
                using (StreamGeometryContext ctx = area.Open())
                {
                    ctx.BeginFigure(top[0], true, true);
                    ctx.PolyLineTo(top.Skip(1).Concat(Enumerable.Reverse(bottom)).ToList(), false, false);
                }
                dc.DrawGeometry(((StackedMountainRenderableSeries)series).Fill, null, area);
            }
            FastLineRenderableSeries line = series as FastLineRenderableSeries;
            if (line != null && line.StrokeDashArray != null)
                pen.DashStyle = new DashStyle(line.StrokeDashArray, 0);
            for (int i = 1; i < top.Count; i++)
                dc.DrawLine(pen, top[i - 1], top[i]);
        }

        private void DrawYAxis(DrawingContext dc, IAxis axis, Rect plot, double min, double max)
        {
            bool left = axis.AxisAlignment == AxisAlignment.Left;
            double x = left ? plot.Left : plot.Right;
            dc.DrawLine(new Pen(Brushes.Gray, 1), new Point(x, plot.Top), new Point(x, plot.Bottom));
            AxisBase axisBase = axis as AxisBase;
            // Only the two ends of the range get labels, and no ticks or grid lines are drawn,
            // whereas SciChart spreads major ticks and labels across the whole range.
            foreach (double value in new[] { min, max })
            {
                FormattedText text = Text(axisBase != null ? axisBase.Format(value) : value.ToString(CultureInfo.CurrentCulture), Brushes.Black);
                double y = plot.Bottom - (value - min) / (max - min) * plot.Height - text.Height / 2;
                dc.DrawText(text, new Point(left ? x - text.Width - 2 : x + 2, Math.Max(0, y)));
            }
            if (!string.IsNullOrEmpty(axis.AxisTitle))
            {
                FormattedText title = Text(axis.AxisTitle, Brushes.DimGray);
                dc.DrawText(title, new Point(left ? 0 : RenderSize.Width - title.Width, plot.Top + plot.Height / 2));
            }
        }

        private void DrawXAxis(DrawingContext dc, AxisBase axis, Rect plot, double min, double max)
        {
            dc.DrawLine(new Pen(Brushes.Gray, 1), new Point(plot.Left, plot.Bottom), new Point(plot.Right, plot.Bottom));
            // A numeric axis spanning at most 50 gets a label at every whole number, so 0 to 9
            // gives ten labels; any other axis gets only its two ends, whereas SciChart takes its
            // ticks from the axis's tick provider.
            bool whole = axis is NumericAxis && max - min <= 50;
            IEnumerable<double> ticks = whole ? Enumerable.Range((int)Math.Ceiling(min), (int)Math.Floor(max) - (int)Math.Ceiling(min) + 1).Select(v => (double)v)
                                              : new[] { min, max };
            foreach (double value in ticks)
            {
                FormattedText text = Text(axis.Format(value), Brushes.Black);
                double x = plot.Left + (value - min) / (max - min) * plot.Width - text.Width / 2;
                dc.DrawText(text, new Point(Math.Max(0, Math.Min(x, RenderSize.Width - text.Width)), plot.Bottom + 2));
            }
        }

        private void DrawLegend(DrawingContext dc, List<IRenderableSeries> series, Rect plot)
        {
            double y = plot.Top + 2;
            foreach (IRenderableSeries s in series.Where(s => !string.IsNullOrEmpty(s.DataSeries.SeriesName)))
            {
                dc.DrawRectangle(new SolidColorBrush(s.Stroke), null, new Rect(plot.Left + 4, y + 3, 10, 10));
                dc.DrawText(Text(s.DataSeries.SeriesName, Brushes.Black), new Point(plot.Left + 18, y));
                y += 16;
            }
        }

        private FormattedText Text(string text, Brush brush)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 10, brush, 1.0);
        }
    }
}

namespace SciChart.Charting.ChartModifiers
{
    public abstract class ChartModifierBase : DependencyObject
    {
        internal virtual bool ShowsLegend
        {
            get { return false; }
        }
    }

    [ContentProperty("ChildModifiers")]
    public class ModifierGroup : ChartModifierBase
    {
        public ModifierGroup()
        {
            ChildModifiers = new ObservableCollection<ChartModifierBase>();
        }

        public ObservableCollection<ChartModifierBase> ChildModifiers { get; private set; }

        internal override bool ShowsLegend
        {
            get { return ChildModifiers.Any(m => m.ShowsLegend); }
        }
    }

    public class LegendModifier : ChartModifierBase
    {
        public bool ShowLegend { get; set; }

        internal override bool ShowsLegend
        {
            get { return ShowLegend; }
        }
    }
}
