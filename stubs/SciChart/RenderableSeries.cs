/*
 * Stand-in for SciChart's renderable series: lines, stacked mountains and stacked columns, each
 * drawing one data series against its y axis, and the palette providers that recolour points.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.PaletteProviders;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }
        bool IsVisible { get; set; }
        string YAxisId { get; set; }
        Color Stroke { get; set; }
    }

    public class HitTestInfo
    {
        public bool IsHit { get; internal set; }
    }

    /// <summary>
    /// Tells whether a point of the surface lies on what the series drew last.
    /// </summary>
    public class HitTestProvider
    {
        internal readonly List<Rect> Areas = new List<Rect>();

        /// <summary>
        /// The interpolate argument is ignored, and only the column rectangles the surface stored
        /// in Areas during the last draw count, so lines and mountains are never hit here, unlike
        /// SciChart, which tests against the data points of any series type.
        /// </summary>
        public HitTestInfo HitTest(Point point, bool interpolate)
        {
            HitTestInfo info = new HitTestInfo();
            foreach (Rect area in Areas)
                if (area.Contains(point))
                    info.IsHit = true;
            return info;
        }
    }

    public abstract class BaseRenderableSeries : DependencyObject, IRenderableSeries
    {
        private IDataSeries m_dataSeries;
        private bool m_isVisible = true;

        protected BaseRenderableSeries()
        {
            YAxisId = "DefaultAxisId";
            Stroke = Colors.SteelBlue;
            StrokeThickness = 1;
            HitTestProvider = new HitTestProvider();
        }

        internal SciChartSurface Surface { get; set; }

        public IDataSeries DataSeries
        {
            get { return m_dataSeries; }
            set { m_dataSeries = value; Redraw(); }
        }

        public bool IsVisible
        {
            get { return m_isVisible; }
            set { m_isVisible = value; Redraw(); }
        }

        public string YAxisId { get; set; }
        public Color Stroke { get; set; }
        public int StrokeThickness { get; set; }
        public HitTestProvider HitTestProvider { get; private set; }
        public IPaletteProvider PaletteProvider { get; set; }

        protected void Redraw()
        {
            if (Surface != null) Surface.InvalidateVisual();
        }
    }

    public class FastLineRenderableSeries : BaseRenderableSeries
    {
        public double[] StrokeDashArray { get; set; }
    }

    public class StackedMountainRenderableSeries : BaseRenderableSeries
    {
        public Brush Fill { get; set; }
    }

    public class StackedColumnRenderableSeries : BaseRenderableSeries
    {
        public StackedColumnRenderableSeries()
        {
            DataPointWidth = 0.8;
            Fill = Brushes.SteelBlue;
        }

        public Brush Fill { get; set; }

        /// <summary>
        /// Width of a column as a share of the distance between two x values.
        /// </summary>
        public double DataPointWidth { get; set; }
    }
}

namespace SciChart.Charting.Visuals.PaletteProviders
{
    public interface IPaletteProvider
    {
        void OnBeginSeriesDraw(SciChart.Charting.Visuals.RenderableSeries.IRenderableSeries rSeries);
    }

    public interface IFillPaletteProvider : IPaletteProvider
    {
        Brush OverrideFillBrush(SciChart.Charting.Visuals.RenderableSeries.IRenderableSeries rSeries, int index, IPointMetadata metadata);
    }

    public interface IStrokePaletteProvider : IPaletteProvider
    {
        Color? OverrideStrokeColor(SciChart.Charting.Visuals.RenderableSeries.IRenderableSeries rSeries, int index, IPointMetadata metadata);
    }
}
