/*
 * Stand-in for SciChart's axes: a numeric and a date axis with an id, a side, a title, the
 * visible range and, for labels, a label provider. The surface draws them.
 */
using System;
using System.Windows;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    public enum AxisAlignment
    {
        Right,
        Left,
        Top,
        Bottom
    }

    public interface IAxis
    {
        string Id { get; set; }
        AxisAlignment AxisAlignment { get; set; }
        string AxisTitle { get; set; }
        IRange VisibleRange { get; set; }
        ILabelProvider LabelProvider { get; set; }
        Visibility Visibility { get; set; }
    }

    public abstract class AxisBase : FrameworkElement, IAxis
    {
        private string m_title;
        private IRange m_visibleRange;
        private ILabelProvider m_labelProvider;

        protected AxisBase()
        {
            Id = "DefaultAxisId";
            AxisAlignment = AxisAlignment.Left;
        }

        internal SciChartSurface Surface { get; set; }

        public string Id { get; set; }
        public AxisAlignment AxisAlignment { get; set; }

        public string AxisTitle
        {
            get { return m_title; }
            set { m_title = value; Redraw(); }
        }

        public IRange VisibleRange
        {
            get { return m_visibleRange; }
            set { m_visibleRange = value; Redraw(); }
        }

        public ILabelProvider LabelProvider
        {
            get { return m_labelProvider; }
            set { m_labelProvider = value; Redraw(); }
        }

        /// <summary>
        /// The text of a value on this axis.
        /// </summary>
        internal abstract string Format(double value);

        protected void Redraw()
        {
            if (Surface != null) Surface.InvalidateVisual();
        }
    }

    public class NumericAxis : AxisBase
    {
        internal override string Format(double value)
        {
            return LabelProvider != null ? LabelProvider.FormatLabel(value) : value.ToString("0.##");
        }
    }

    /// <summary>
    /// Its range starts empty (both ends the same moment) until a range is set.
    /// </summary>
    public class DateTimeAxis : AxisBase
    {
        public DateTimeAxis()
        {
            AxisAlignment = AxisAlignment.Bottom;
            VisibleRange = new DateRange(DateTime.MinValue, DateTime.MinValue);
        }

        internal override string Format(double value)
        {
            DateTime time = new DateTime((long)Math.Max(DateTime.MinValue.Ticks, Math.Min(DateTime.MaxValue.Ticks, value)));
            return LabelProvider != null ? LabelProvider.FormatLabel(time) : time.ToString("g");
        }
    }
}

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    /// <summary>
    /// Declares only FormatLabel, whereas SciChart's label provider interface also has
    /// FormatCursorLabel, Init and OnBeginAxisDraw.
    /// </summary>
    public interface ILabelProvider
    {
        string FormatLabel(IComparable dataValue);
    }

    public class NumericLabelProvider : ILabelProvider
    {
        /// <summary>
        /// Always formats with at most two decimals, so 3.14159 gives 3.14 in the current culture,
        /// whereas SciChart's numeric label provider follows its axis's TextFormatting.
        /// </summary>
        public virtual string FormatLabel(IComparable dataValue)
        {
            return Convert.ToDouble(dataValue).ToString("0.##");
        }
    }
}
