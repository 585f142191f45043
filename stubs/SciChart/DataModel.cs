/*
 * Stand-in for SciChart's ranges and data series: value ranges of axes, and series of x/y points
 * that renderable series draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SciChart.Data.Model
{
    /// <summary>
    /// Ranges give their bounds as doubles, with dates as ticks. The xy series keeps x and y values
    /// in two parallel lists, converts them to doubles on each read, and raises DataSeriesChanged
    /// after every Append.
    /// </summary>
    public interface IRange
    {
        double MinAsDouble { get; }
        double MaxAsDouble { get; }
        bool IsZero { get; }
    }

    public class DoubleRange : IRange
    {
        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; private set; }
        public double Max { get; private set; }
        public double MinAsDouble { get { return Min; } }
        public double MaxAsDouble { get { return Max; } }
        public bool IsZero { get { return Max - Min == 0; } }
    }

    public class DateRange : IRange
    {
        public DateRange(DateTime min, DateTime max)
        {
            Min = min;
            Max = max;
        }

        public DateTime Min { get; private set; }
        public DateTime Max { get; private set; }
        public double MinAsDouble { get { return Min.Ticks; } }
        public double MaxAsDouble { get { return Max.Ticks; } }
        public bool IsZero { get { return Max == Min; } }
    }
}

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>
    /// Extra data of a point, handed to palette providers.
    /// </summary>
    public interface IPointMetadata
    {
    }

    public interface IDataSeries
    {
        string SeriesName { get; set; }
        int Count { get; }
        IList<double> XValuesAsDouble { get; }
        IList<double> YValuesAsDouble { get; }
        IComparable YMax { get; }
        event EventHandler DataSeriesChanged;
    }

    public class XyDataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        private readonly List<TX> m_x = new List<TX>();
        private readonly List<TY> m_y = new List<TY>();

        public event EventHandler DataSeriesChanged;

        public string SeriesName { get; set; }
        public int Count { get { return m_x.Count; } }

        public void Append(TX x, TY y)
        {
            m_x.Add(x);
            m_y.Add(y);
            if (DataSeriesChanged != null) DataSeriesChanged(this, EventArgs.Empty);
        }

        public IComparable YMax
        {
            get { return m_y.Count == 0 ? default(TY) : m_y.Max(); }
        }

        public IList<double> XValuesAsDouble
        {
            get { return m_x.Select(ToDouble).ToList(); }
        }

        public IList<double> YValuesAsDouble
        {
            get { return m_y.Select(ToDouble).ToList(); }
        }

        private static double ToDouble<T>(T value)
        {
            if (value is DateTime) return ((DateTime)(object)value).Ticks;
            return Convert.ToDouble(value);
        }
    }
}
