/*
 * Draws a bar chart of named values read from an unmanaged buffer. AddDataSets reads a name array
 * and a value array through DataSetReader and places one bar per entry at integer x positions, in
 * reverse record order. It gives each position its name through a lookup-based label provider. A
 * palette provider shades the bars from cyan toward blue, and its number of shades is set to the
 * entry count, so each bar gets its own colour. Each AddDataSets call installs a new label
 * provider and a new data series, replacing the earlier ones.
 */
#pragma warning disable CS1591, CS0067
using melleVan.Marshalling;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.PaletteProviders;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace melleVan.Charting
{
    /// <summary>
    /// Interaction logic for SDWanRankingChart.xaml
    /// </summary>
    public partial class SDWanRankingChart : UserControl
    {
        /// <summary>
        /// Labels x-axis ticks by integer position. Ticks with no stored name, such as the margin
        /// positions -1 and numEntries, show an empty string.
        /// </summary>
        class AxisLabelProvider : NumericLabelProvider
        {
            Dictionary<int, string> m_lookup = new Dictionary<int, string>();

            public void AddPair(int value, string label)
            {
                // Dictionary.Add throws on a duplicate position. This is why AddDataSets creates a
                // fresh provider on each call instead of reusing one.
                m_lookup.Add(value, label);
            }

            public override string FormatLabel(IComparable dataValue)
            {
                // Convert.ToInt32 rounds a fractional tick to the nearest integer, so a tick at
                // 1.4 shows the name stored for position 1.
                var value = Convert.ToInt32(dataValue);
                if (m_lookup.ContainsKey(value))
                    return m_lookup[value];
                return "";
            }
        }


        class BarColorProvider : IFillPaletteProvider, IStrokePaletteProvider
        {
            private int m_colorCount = 0;
            private Brush[] m_brushes;

            /// <summary>
            /// Brushes are rebuilt only when the count actually changes, so setting the same count
            /// again keeps the existing array.
            /// </summary>
            public int ColorCount {
                get { return m_colorCount; }
                set {
                    if (m_colorCount == value)
                        return;
                    m_colorCount = value;
                    m_brushes = CreateBrushes();
                } }

            public BarColorProvider()
            {
                // Moving the count from 0 to 1 builds a one-brush array, so OverrideFillBrush has
                // a brush before any data arrives.
                ColorCount = 1;
            }

            public void OnBeginSeriesDraw(IRenderableSeries rSeries)
            {
            }

            public Color? OverrideStrokeColor(IRenderableSeries rSeries, int index, IPointMetadata metadata)
            {
                // A transparent stroke leaves the bars without an outline.
                return Colors.Transparent;
            }

            public Brush OverrideFillBrush(IRenderableSeries rSeries, int index, IPointMetadata metadata)
            {
                // The index wraps around the brush array. With 4 colours, bar 5 uses brush 1.
                return m_brushes[index % ColorCount];
            }

            private Brush[] CreateBrushes()
            {
                var brushes = new Brush[ColorCount];

                for (int i = 0; i < ColorCount; i++)
                {
                    // Green falls from 255 in steps of 255/ColorCount using integer division,
                    // while blue stays at 255. With 4 bars the green values are 255, 192, 128 and
                    // 64.
                    brushes[i] = new SolidColorBrush(Color.FromRgb(0, (byte)(255 - i * 255 / ColorCount), 255));
                }

                return brushes;
            }
        }

        private BarColorProvider m_barColorProvider = new BarColorProvider();

        public SDWanRankingChart()
        {
            InitializeComponent();
            m_series.PaletteProvider = m_barColorProvider;
        }


        private void OnChartMouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        public void AddDataSets(IntPtr data, int size)
        {
            var dataSet = new DataSetReader(data, 12, size);
            var numEntries = dataSet.ElementCount;
            var names = dataSet.ReadString();
            var values = dataSet.ReadDouble();

            // The range from -1 to numEntries leaves one empty position on each side, so the first
            // and last bars are not clipped at the axis edges.
            m_surface.XAxis.VisibleRange = new DoubleRange(-1, numEntries);

            var labelProvider = new AxisLabelProvider();
            m_surface.XAxis.LabelProvider = labelProvider;

            var dataSeries = new XyDataSeries<int, double>();
            for (int pos = 0; pos < numEntries; pos++)
            {
                // Bars run in reverse record order, each value under its own name: with 3
                // entries, bar 0 shows values[2] under names[2].
                dataSeries.Append(pos, values[numEntries - 1 - pos]);
                labelProvider.AddPair(pos, names[numEntries - 1 - pos]);
            }

            // Matching the colour count to the entry count gives every bar a distinct shade, with
            // no wrap-around.
            m_barColorProvider.ColorCount = numEntries;
            m_series.DataSeries = dataSeries;
        }
    }
}
