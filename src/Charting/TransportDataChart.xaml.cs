/*
 * Plots time series for one transport against a shared date axis and two value axes. Callers first
 * register series with AddYSeries, choosing a style and the left (axisID 0) or right (axisID 1)
 * axis. AddDataSets then fills the registered series in registration order from row arrays and
 * Unix-second timestamps. Left-axis values are divided by 1024. Each value axis is scaled from
 * zero up to a rounded 1-2-5 step at or above its largest value. Setting an axis label to an empty
 * string hides that axis and the series already registered on it.
 */
#pragma warning disable CS1591, CS0067
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.ChartModifiers;
using melleVan.UtilityFunctions;

namespace melleVan.Charting
{
    /// <summary>
    /// Interaction logic for TransportDataChart.xaml
    /// </summary>
    public partial class TransportDataChart : UserControl
    {
        public enum SeriesTypes
        {
            Line,
            StackedMountain,
            Dotted
        }

        /// <summary>
        /// The order of each list matches the row order of the matching data array passed to
        /// AddDataSets: left series i is filled from leftDatapoints[i].
        /// </summary>
        private List<Tuple<string, BaseRenderableSeries>> m_leftSeries = new List<Tuple<string, BaseRenderableSeries>>();
        private List<Tuple<string, BaseRenderableSeries>> m_rightSeries = new List<Tuple<string, BaseRenderableSeries>>();

        public string TransportName {
            get { return m_transportNameText.Text; }
            set {
                if (m_transportNameText.Text == value)
                    return;

                m_transportNameText.Text = value;
                // An empty name collapses the text block, so it takes up no layout space.
                m_transportNameText.Visibility = value.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public DateRange VisibleRangeX {
            // Returns null if the axis holds a range that is not a DateRange.
            get { return m_timeAxis.VisibleRange as DateRange; }
            set { m_timeAxis.VisibleRange = value; }
        }

        public string LeftAxisLabel {
            get { return m_leftAxis.AxisTitle; }
            set { 
                m_leftAxis.AxisTitle = value;
                // Hidden keeps the axis's layout space. Only series registered before this point
                // are shown or hidden, and series added later keep their own visibility.
                m_leftAxis.Visibility = value == "" ? Visibility.Hidden : Visibility.Visible;

                foreach (var series in m_leftSeries)
                    series.Item2.IsVisible = value != "";
            }
        }

        public string RightAxisLabel {
            get { return m_rightAxis.AxisTitle; }
            set { 
                m_rightAxis.AxisTitle = value;
                m_rightAxis.Visibility = value == "" ? Visibility.Hidden : Visibility.Visible;

                foreach (var series in m_rightSeries)
                    series.Item2.IsVisible = value != "";
            }
        }


        public TransportDataChart()
        {
            InitializeComponent();
            // The XAML bindings resolve against this control's own properties.
            this.DataContext = this;

            TransportName = "";
        }


        public void SetChartTitle(string title)
        {
            TransportName = title;
        }


        /// <summary>
        /// An axisID other than 0 or 1 still adds the series to the surface, but it is stored in
        /// neither list, so AddDataSets never fills it.
        /// </summary>
        public void AddYSeries(SeriesTypes type, int axisID, string seriesName, Color color)
        {
            BaseRenderableSeries renderableSeries = null;

            switch(type)
            {
                case SeriesTypes.Line:
                    renderableSeries = new FastLineRenderableSeries();
                    renderableSeries.Stroke = color;
                    break;

                case SeriesTypes.StackedMountain:
                    renderableSeries = new StackedMountainRenderableSeries();

                    (renderableSeries as StackedMountainRenderableSeries).Fill = color.CreateVerticalGradient();

                    // make lines a bit more transparent to emphasize the gradient
                    color.A = (byte)(color.A * 2 / 3);
                    // The fill gradient was built before the alpha was lowered, so only the stroke
                    // is lighter. Color is a struct, so the caller's colour is untouched. An
                    // opaque alpha of 255 becomes 255 * 2 / 3 = 170.
                    renderableSeries.Stroke = color;
                    break;

                case SeriesTypes.Dotted:
                    renderableSeries = new FastLineRenderableSeries();
                    renderableSeries.Stroke = color;
                    (renderableSeries as FastLineRenderableSeries).StrokeDashArray = new double[] { 3, 3 };
                    break;
            }

            switch (axisID)
            {
                case 0:
                    m_leftSeries.Add(new Tuple<string, BaseRenderableSeries>(seriesName, renderableSeries));
                    // YAxisId names the value axis the series is drawn against.
                    renderableSeries.YAxisId = "leftAxis";
                    break;

                case 1:
                    m_rightSeries.Add(new Tuple<string, BaseRenderableSeries>(seriesName, renderableSeries));
                    renderableSeries.YAxisId = "rightAxis";
                    break;
            }
            
                m_surface.RenderableSeries.Add(renderableSeries);
        }


        /// <summary>
        /// Each data row must have at least as many values as there are timestamps, and each array
        /// must have one row per registered series on its axis.
        /// </summary>
        public void AddDataSets(long[] timestamp, double[][] leftDatapoints, double[][] rightDatapoints)
        {
            var length = timestamp.Length;

            FillAllSeries(leftDatapoints, timestamp, 0);
            FillAllSeries(rightDatapoints, timestamp, 1);

            // put in default empty value
            if (!VisibleRangeX.IsZero)
                m_timeAxis.VisibleRange = VisibleRangeX;
            else
                m_timeAxis.VisibleRange = new DateRange(UnixTimeStampToDateTime(timestamp[0]), UnixTimeStampToDateTime(timestamp[length-1]));
        }


        private void FillAllSeries(double[][] data, long[] timestamp, int axisID)
        {
            List<Tuple<string, BaseRenderableSeries>> dataSeries = axisID == 0 ? m_leftSeries : m_rightSeries;
            // The starting floor keeps the axis maximum at no less than 0.01 on the left and 1 on
            // the right, even when all values are zero.
            double maxPointValue = axisID == 0 ? 0.01 : 1;

            for (int i = 0; i < dataSeries.Count; i++)
            {
                // Left-axis values are divided by 1024, so 3072 is plotted as 3. Right-axis values
                // are plotted as they are.
                var unitConverterBinaryBytes = axisID == 0 ? 1024 : 1;
                // If a data array has fewer rows than registered series, indexing data[i] throws
                // IndexOutOfRangeException.
                maxPointValue = Math.Max(maxPointValue, FillSeries(dataSeries[i], data[i], timestamp, unitConverterBinaryBytes));
            }

            if (axisID == 0)
                m_leftAxis.VisibleRange = new DoubleRange(0, RoundHighpointValue(maxPointValue));
            else
                m_rightAxis.VisibleRange = new DoubleRange(0, RoundHighpointValue(maxPointValue));
        }


        private double FillSeries(Tuple<string, BaseRenderableSeries> series, double[] dataPoints, long[] timestamp, double unitDivider)
        {
            var length = timestamp.Length;

            var dataSeries = new XyDataSeries<DateTime, double>();
            dataSeries.SeriesName = series.Item1;

            for (int t = 0; t < length; t++)
            {
                double currPoint = dataPoints[t] / unitDivider;

                dataSeries.Append(UnixTimeStampToDateTime(timestamp[t]), currPoint);
            }

            // Each call replaces the series' previous data series instead of appending to it.
            series.Item2.DataSeries = dataSeries;

            // YMax is the largest plotted value, after division, and it is fed into the axis
            // maximum.
            return (double)dataSeries.YMax;
        }


        /// <summary>
        /// Returns the smallest value from the sequence 1, 2 and 5 times a power of ten, starting
        /// at 0.01, that is not below the input. For example, 37 steps through 0.01, 0.02, 0.05 …
        /// 20 and stops at 50. An input of exactly 2 returns 2, and 0 or a negative input returns
        /// 0.01.
        /// </summary>
        private double RoundHighpointValue(double value)
        {
            var sequence = new double[] { 1, 2, 5 };
            double multiplier = 0.01;
            double result = 0;

            int i = 0;
            do
            {
                result = sequence[i] * multiplier;
                i++;

                if (i == sequence.Length)
                {
                    i = 0;
                    multiplier *= 10;
                }
            } while (value > result);

            return result;
        }


        public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
        {
            // The result counts seconds from the Unix epoch and has Kind Utc, with no local-time
            // conversion.
            System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dateTime = dateTime.AddSeconds(unixTimeStamp);
            return dateTime;
        }

        private IAxis[] GetRightAxes() => GetAlignedAxes(AxisAlignment.Right);

        private IAxis[] GetLeftAxes() => GetAlignedAxes(AxisAlignment.Left);

        /// <summary>
        /// Collects the surface's Y axes that sit on the given side, in surface order.
        /// </summary>
        private IAxis[] GetAlignedAxes(AxisAlignment alignment)
        {
            var axes = new List<IAxis>();
            foreach (var axis in m_surface.YAxes)
            {
                if (axis.AxisAlignment == alignment)
                    axes.Add(axis);
            }
            return axes.ToArray();
        }
    }
}
