/*
 * The legend above the transport charts: a colour swatch and name per series, the series of the
 * left (bandwidth) axis first, then those of the right axis.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace melleVan.Charting
{
    public class ChartLegend : UserControl
    {
        private readonly StackPanel m_left = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly StackPanel m_right = new StackPanel { Orientation = Orientation.Horizontal };

        public ChartLegend()
        {
            StackPanel all = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            all.Children.Add(m_left);
            all.Children.Add(m_right);
            Content = all;
        }

        /// <summary>
        /// axisID 0 is the left axis, 1 the right one.
        /// </summary>
        public void AddEntry(string name, Brush fill, int axisID)
        {
            StackPanel entry = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(6, 0, 6, 0) };
            entry.Children.Add(new Rectangle { Width = 12, Height = 12, Fill = fill, Margin = new Thickness(0, 0, 4, 0) });
            entry.Children.Add(new TextBlock { Text = name, VerticalAlignment = VerticalAlignment.Center });
            (axisID == 0 ? m_left : m_right).Children.Add(entry);
        }
    }
}
