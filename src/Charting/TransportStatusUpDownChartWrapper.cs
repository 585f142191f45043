/*
 * Connects native code to the paired upstream/downstream chart control. Native code configures the
 * control and sends it data through the CallbackLayout entries that SetCallbacks fills. Strings
 * arrive as ANSI pointers and colours as integers. The single outbound entry, OnAxisChanged, is
 * invoked whenever the control raises AxisSelectionChanged, together with the window handle from
 * Accessors.
 */
using System;
using System.Runtime.InteropServices;
using SciChart.Data.Model;
using melleVan.Marshalling;

namespace melleVan.Charting
{
    public class TransportStatusUpDownChartWrapper : WpfWrapper<Charting.TransportStatusUpDownChart, TransportStatusUpDownChartWrapper.CallbackLayout>
    {
        /// <summary>
        /// Structure managed by the holder of the wrapper object i.e. non-Managed code
        /// <remark>Notice: this structure has to stay binary compatible to the UI dll function table</remark>
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CallbackLayout
        {
            /// <summary>
            /// The struct is sequential with Pack = 1, so the field order is the table's slot
            /// order. OnAxisChanged is the only entry that SetCallbacks does not assign.
            /// </summary>
            public SetTransportNameNative? SetTransportName;
            public AddDataNative? AddData;
            public AddYSeriesNative? AddYSeries;
            public AddRightAxisLabelNative? AddRightAxisLabel;
            public ShowLegendNative? ShowLegend;
            public AddLegendEntryNative? AddLegendEntry;
            public SetVisibleRangeXNative? SetVisibleRangeX;
            public ChangeAxisSelectionNative? ChangeAxisSelection;
            public OnAxisChangedNative? OnAxisChanged;
        }

        protected override Charting.TransportStatusUpDownChart CreateControl()
        {
            var control = new Charting.TransportStatusUpDownChart();

            control.AxisSelectionChanged += OnAxisSelectionChanged;

            return control;
        }

        private void OnAxisSelectionChanged(object sender, int selected )
        {
            Callbacks.OnAxisChanged?.Invoke(Accessors.HWnd, selected);
        }

        protected override void SetCallbacks(ref CallbackLayout callbacks)
        {
            callbacks.SetTransportName = SetTransportName;
            callbacks.AddData = AddData;
            callbacks.ChangeAxisSelection = ChangeAxisSelection;
            callbacks.AddRightAxisLabel = AddRightAxisLabel;
            callbacks.AddYSeries = AddYSeries;
            callbacks.ShowLegend = ShowLegend;
            callbacks.AddLegendEntry = AddLegendEntry;
            callbacks.SetVisibleRangeX = SetVisibleRangeX;
        }

        // Function to be called by non-managed programm part...
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetTransportNameNative(IntPtr title);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddDataNative(IntPtr data, int size, int seriesCountLeft, int seriesCountRight);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddYSeriesNative(int type, int axisID, IntPtr name, int color);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddRightAxisLabelNative(IntPtr data, int size);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ShowLegendNative(int show);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddLegendEntryNative(int axisID, IntPtr name, int color);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetVisibleRangeXNative(long min, long max);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ChangeAxisSelectionNative(int selection);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnAxisChangedNative(IntPtr sender, int selection);

        public void SetTransportName(IntPtr title)
        {
            Control.SetTransportName(Marshal.PtrToStringAnsi(title));
        }

        public void AddYSeries(int type, int axisID, IntPtr name, int color)
        {
            // The integer is cast directly to TransportDataChart.SeriesTypes. The control adds the
            // series to both charts so that their data columns line up.
            Control.AddYSeries((Charting.TransportDataChart.SeriesTypes)type, axisID, Marshal.PtrToStringAnsi(name), MFCColorManipulation.ColorFromArgbInt(color));
        }

        public void AddLegendEntry(int axisID, IntPtr name, int color)
        {
            Control.AddLegendEntry(axisID, Marshal.PtrToStringAnsi(name), MFCColorManipulation.ColorFromArgbInt(color));
        }

        public void AddData(IntPtr data, int size, int seriesCountBandwidth, int seriesCountLatency)
        {
            // Each record is a timestamp plus four pointer columns, read as bandwidth left,
            // latency left, bandwidth right, latency right. Changing this order breaks the match
            // with the native layout.
            DataSetReader dr = new(data, sizeof(Int32) * 4 + sizeof(Int64), size);

            // With no records, nothing is read and neither chart is updated.
            if (dr.ElementCount <= 0)
                return;

            long[] dsTimestamps = dr.ReadLong();
            IntPtr[] psDatapointsBandwidthLeft = dr.ReadIntPtr(), psDatapointsLatencyLeft = dr.ReadIntPtr();
            IntPtr[] psDatapointsBandwidthRight = dr.ReadIntPtr(), psDatapointsLatencyRight = dr.ReadIntPtr();

            // The left columns feed the upstream chart and the right columns feed the downstream
            // chart. seriesCountBandwidth sizes both bandwidth groups and seriesCountLatency sizes
            // both latency groups, and ReadDatapoints transposes each group into per-series
            // arrays.
            Control.m_chartUpstream.AddDataSets(dsTimestamps,
                TransportStatusChartWrapper.ReadDatapoints(psDatapointsBandwidthLeft, seriesCountBandwidth, dsTimestamps.Length),
                TransportStatusChartWrapper.ReadDatapoints(psDatapointsLatencyLeft, seriesCountLatency, dsTimestamps.Length));

            Control.m_chartDownstream.AddDataSets(dsTimestamps,
                TransportStatusChartWrapper.ReadDatapoints(psDatapointsBandwidthRight, seriesCountBandwidth, dsTimestamps.Length),
                TransportStatusChartWrapper.ReadDatapoints(psDatapointsLatencyRight, seriesCountLatency, dsTimestamps.Length));
        }

        public void AddRightAxisLabel(IntPtr data, int size)
        {
            DataSetReader dr = new(data, sizeof(Int32) * 2, size);

            if (dr.ElementCount <= 0)
                return;

            string[] comboEntries = dr.ReadString(), axisLabels = dr.ReadString();

            // Options are replaced, not appended. Each AddRightAxisLabel call rebuilds the combo
            // and resets the selection to 0. Once an option exists, AxisSelectionChanged fires, so
            // OnAxisChanged may reach native code once per entry, for example three times with 0
            // for three entries.
            Control.ClearRightAxisLabels();
            for (int i = 0; i < dr.ElementCount; i++)
                Control.AddRightAxisLabel(comboEntries[i], axisLabels[i]);
        }

        public void ShowLegend(int show)
        {
            // Any nonzero value shows the legend, and 0 collapses it.
            Control.ShowLegend = (show != 0);
        }

        public void SetVisibleRangeX(Int64 min, Int64 max)
        {
            // Both bounds are converted from Unix timestamps with the chart's own helper. The same
            // range is then set on both charts so that their time axes stay aligned.
            DateTime tmin = Charting.TransportDataChart.UnixTimeStampToDateTime(min);
            DateTime tmax = Charting.TransportDataChart.UnixTimeStampToDateTime(max);

            Control.m_chartUpstream.VisibleRangeX = new DateRange(tmin, tmax);
            Control.m_chartDownstream.VisibleRangeX = new DateRange(tmin, tmax);
        }

        public void ChangeAxisSelection(int selection)
        {
            // The value goes through the clamping setter, so an out-of-range value lands on the
            // nearest valid index. OnAxisChanged fires only when the clamped value differs from
            // the current one and a matching option exists.
            Control.AxisSelection = selection;
        }
    }
}
