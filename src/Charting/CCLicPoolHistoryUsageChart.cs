/*
 * The licence pool usage over time: one line per pool, counts over a time axis. The chart shows
 * the last "zoom level" days (all data at level 0), no more than the maximum the host allows; the
 * mouse wheel zooms, and each zoom the user makes is reported through SaveZoomLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

namespace melleVan.Charting
{
    public class CCLicPoolHistoryUsageChart : UserControl
    {
        public delegate void SaveZoomLevelHandler(object sender, string zoomLevel);
        public event SaveZoomLevelHandler SaveZoomLevel;

        private readonly SciChartSurface m_surface = new SciChartSurface();
        private readonly DateTimeAxis m_timeAxis = new DateTimeAxis();
        private int m_days;
        private int m_maxDays;
        private DateTime m_first = DateTime.MinValue;
        private DateTime m_last = DateTime.MinValue;

        public CCLicPoolHistoryUsageChart()
        {
            m_surface.XAxis = m_timeAxis;
            m_surface.YAxis = new NumericAxis { AxisTitle = "Licenses" };
            m_surface.PreviewMouseWheel += OnMouseWheel;
            Content = m_surface;
        }

        /// <summary>
        /// Per pool name, (Unix time, count) pairs.
        /// </summary>
        public void AddDataSets(Dictionary<string, List<Tuple<long, int>>> dataSets)
        {
            m_surface.RenderableSeries.Clear();
            List<DateTime> times = new List<DateTime>();
            foreach (KeyValuePair<string, List<Tuple<long, int>>> pool in dataSets)
            {
                XyDataSeries<DateTime, double> data = new XyDataSeries<DateTime, double> { SeriesName = pool.Key };
                foreach (Tuple<long, int> point in pool.Value.OrderBy(p => p.Item1))
                {
                    DateTime time = TransportDataChart.UnixTimeStampToDateTime(point.Item1);
                    data.Append(time, point.Item2);
                    times.Add(time);
                }
                m_surface.RenderableSeries.Add(new FastLineRenderableSeries
                {
                    DataSeries = data,
                    Stroke = Themes.CI.GlobalGDIStore.GetColorPoolLicense(pool.Key),
                    StrokeThickness = 2
                });
            }
            m_first = times.Count > 0 ? times.Min() : DateTime.MinValue;
            m_last = times.Count > 0 ? times.Max() : DateTime.MinValue;
            ApplyRange();
        }

        /// <summary>
        /// Shows all data; reset also forgets the zoom the user saved.
        /// </summary>
        public void ShowAllData(bool reset)
        {
            m_days = 0;
            ApplyRange();
            if (reset && SaveZoomLevel != null)
                SaveZoomLevel(this, "0");
        }

        /// <summary>
        /// The number of days to show, as the host saved it.
        /// </summary>
        public void SetChartZoomLevel(string zoomLevel)
        {
            int days;
            if (int.TryParse(zoomLevel, out days))
            {
                m_days = Limit(days);
                ApplyRange();
            }
        }

        public void SetChartMaxZoomLevel(int days)
        {
            m_maxDays = days;
            m_days = Limit(m_days);
            ApplyRange();
        }

        private int Limit(int days)
        {
            days = Math.Max(0, days);
            return m_maxDays > 0 && (days == 0 || days > m_maxDays) ? m_maxDays : days;
        }

        private void ApplyRange()
        {
            if (m_last == DateTime.MinValue)
                return;
            DateTime from = m_days > 0 ? m_last.AddDays(-m_days) : m_first;
            m_timeAxis.VisibleRange = new DateRange(from < m_first ? m_first : from, m_last);
        }

        /// <summary>
        /// Wheel up halves the days shown, wheel down doubles them.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (m_last == DateTime.MinValue)
                return;
            int shown = m_days > 0 ? m_days : Math.Max(1, (int)Math.Ceiling((m_last - m_first).TotalDays));
            m_days = Limit(e.Delta > 0 ? Math.Max(1, shown / 2) : shown * 2);
            ApplyRange();
            if (SaveZoomLevel != null)
                SaveZoomLevel(this, m_days.ToString());
            e.Handled = true;
        }
    }
}
