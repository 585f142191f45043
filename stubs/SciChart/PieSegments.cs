/*
 * Stand-in for SciChart's pie and donut segment types: the segment data a donut shows (name,
 * value, fill) and the shape of one drawn segment.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SciChart.Charting.Visuals
{
    public interface IPieSegmentViewModel : INotifyPropertyChanged
    {
        string Name { get; set; }
        double Value { get; set; }
        Brush Fill { get; set; }
    }

    public class PieSegmentItem : IPieSegmentViewModel
    {
        private string m_name;
        private double m_value;
        private Brush m_fill;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; Changed("Name"); }
        }

        public double Value
        {
            get { return m_value; }
            set { m_value = value; Changed("Value"); }
        }

        public Brush Fill
        {
            get { return m_fill; }
            set { m_fill = value; Changed("Fill"); }
        }

        private void Changed(string property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}

namespace SciChart.Charting.Visuals.Shapes
{
    /// <summary>
    /// One drawn segment of a donut; its DataContext is the segment it shows.
    /// </summary>
    public class DonutSegment : Shape
    {
        public Geometry Geometry { get; set; }

        protected override Geometry DefiningGeometry
        {
            get { return Geometry ?? Geometry.Empty; }
        }
    }
}
