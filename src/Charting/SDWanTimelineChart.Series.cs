/*
 * Draws a tunnel's state history as a single stacked column, with one coloured piece per state
 * period. AddDataSets turns each frame's start time and the next frame's start time into a length
 * in whole seconds. For the last frame, the given end time is used instead. It then adds one
 * stacked column series of that height, coloured by the frame's state. Every series has its single
 * point at x = 0, so the pieces stack on each other in frame order. A left click hit-tests every
 * series at the pointer and hands each hit to OnSeriesClicked.
 */
#pragma warning disable CS1591, CS0067
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;
using melleVan.VPN;

namespace melleVan.Charting
{
    /// <summary>
    /// Interaction logic for SDWanTimelineChart.xaml
    /// </summary>
    public partial class SDWanTimelineChart : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// A period has only a start. Its end is the next frame's start, or the end time passed to
        /// AddDataSets for the last frame.
        /// </summary>
        public class TimeSegment
        {
            public DateTimeOffset start;
            public Tunnelstate state;
        }


        public SDWanTimelineChart()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Builds four equal periods over the next 1000 seconds, casting 0 to 3 to the first four
        /// state values. The starts fall at 0, 250, 500 and 750 seconds, so each piece is 250 long.
        /// </summary>
        private void CreateDummyData()
        {
            List<TimeSegment> frames = new List<TimeSegment>();

            var startTime = new DateTimeOffset(DateTime.Now);
            var endTime = new DateTimeOffset(DateTime.Now);
            endTime = endTime.AddSeconds(1000);
            var spanInSeconds = endTime.ToUnixTimeSeconds() - startTime.ToUnixTimeSeconds();

            // The span is cast to int and then divided by 4 as an integer, giving 1000 / 4 = 250
            // seconds.
            TimeSpan delta = new TimeSpan(0, 0, (int)spanInSeconds / 4);
            var currentTime = startTime;
            for (int i = 0; i < 4; i++)
            {
                frames.Add(new TimeSegment { start = currentTime, state = (Tunnelstate)i });
                currentTime = currentTime + delta;
            }

            AddDataSets(frames.ToArray(), endTime);
        }


        /// <summary>
        /// Frames must be ordered by start time; an earlier later frame would give a negative
        /// length. Each call replaces the periods shown before.
        /// </summary>
        public void AddDataSets(TimeSegment[] frames, DateTimeOffset endTime)
        {
            m_surface.RenderableSeries.Clear();
            for (int i = 0; i < frames.Length; i++)
            {
                // Times are truncated to whole Unix seconds. Frames starting at 10:00:00.9 and
                // 10:00:01.1 therefore give a length of 1, not 0.2.
                var currentTime = frames[i].start.ToUnixTimeSeconds();
                long nextTime;
                if (i == frames.Length - 1)
                    nextTime = endTime.ToUnixTimeSeconds();
                else
                    nextTime = frames[i + 1].start.ToUnixTimeSeconds();

                // The difference in seconds is cast to int and becomes the height of this piece in
                // the stack.
                m_surface.RenderableSeries.Add(CreateStatusSeries((int)(nextTime - currentTime), Themes.CI.VpnTheme.GetColor(frames[i].state)));
            }
        }


        private IRenderableSeries CreateStatusSeries(int length, Brush color)
        {
            var series = new StackedColumnRenderableSeries();

            series.Fill = color;
            series.StrokeThickness = 0;
            series.DataSeries = CreateDataSeries(length);
            // A width of 1.0 makes the column fill its whole x slot.
            series.DataPointWidth = 1.0;

            return series;
        }


        private void OnSurfaceLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The pointer position is taken relative to the surface's grid-lines panel. This is
            // the coordinate space that is handed to HitTest.
            var mousePos = e.GetPosition(m_surface.GridLinesPanel as System.Windows.UIElement);

            // The loop casts every series to StackedColumnRenderableSeries. This holds for series
            // added by AddDataSets, but any other series type on the surface would throw
            // InvalidCastException.
            foreach (StackedColumnRenderableSeries series in m_surface.RenderableSeries)
            {
                var hitResult = series.HitTestProvider.HitTest(mousePos, true);

                if (hitResult.IsHit)
                    OnSeriesClicked(series);
            }
        }


        private void OnSeriesClicked(StackedColumnRenderableSeries series)
        {

        }


        private IDataSeries CreateDataSeries(int length)
        {
            // A single point at x = 0 with height length is what makes all the series stack in one
            // column.
            var dataSeries = new XyDataSeries<int, int>();
            dataSeries.Append(0, length);
            return dataSeries;
        }
    }
}
