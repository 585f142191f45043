/*
 * Passes a chart title and time series from native code to a TransportDataChart. AddDataSets reads
 * one timestamp column and two pointer columns. ReadDatapoints turns the per-timestamp value rows
 * behind those pointers into one array per series, separately for the left and right groups.
 */
using System;
using System.Runtime.InteropServices;
using melleVan.Marshalling;

namespace melleVan.Charting
{
    public class TransportStatusChartWrapper : WpfWrapper<Charting.TransportDataChart, TransportStatusChartWrapper.CallbackLayout>
    {
        /// <summary>
        /// Structure managed by the holder of the wrapper object i.e. non-Managed code
        /// <remark>Notice: this structure has to stay binary compatible to the UI dll function table</remark>
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CallbackLayout
        {
            public SetChartTitleNative? SetChartTitle;
            public AddDataNative? AddData;
        }

        protected override Charting.TransportDataChart CreateControl()
        {
            return new Charting.TransportDataChart();
        }

        protected override void SetCallbacks(ref CallbackLayout callbacks)
        {
            callbacks.SetChartTitle = SetChartTitle;
            callbacks.AddData = AddDataSets;
        }

        // Function to be called by non-managed programm part.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetChartTitleNative(IntPtr title);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddDataNative(IntPtr data, int size, int seriesCountLeft, int seriesCountRight);

        private void SetChartTitle(IntPtr title)
        {
            Control.SetChartTitle(Marshal.PtrToStringAnsi(title));
        }

        public void AddDataSets(IntPtr data, int size, int seriesCountLeft, int seriesCountRight)
        {
            DataSetReader dr = new(data, sizeof(Int32) * 2 + sizeof(Int64), size);
 
            // Some exception handling if no datapoints are available
            int elementCount = dr.ElementCount;
            // An empty buffer returns before any column is read, and the chart's data stays
            // unchanged.
            if (elementCount == 0)
                return;

            long[] dsTimestamps = dr.ReadLong();
            // For timestamp i, each pointer addresses one row of doubles for its group, with one
            // value per series.
            IntPtr[] psDatapointsLeft = dr.ReadIntPtr(), psDatapointsRight = dr.ReadIntPtr();

            Control.AddDataSets(dsTimestamps, ReadDatapoints(psDatapointsLeft, seriesCountLeft, dsTimestamps.Length), ReadDatapoints(psDatapointsRight, seriesCountRight, dsTimestamps.Length));
        }

        public static double[][] ReadDatapoints(IntPtr[] seriesPointer, int seriesCount, int seriesLength)
        {
            double[][] datapoints = new double[seriesCount][];

            // Create empty dataseries representing value series...
            for (int i = 0; i < seriesCount; i++)
                datapoints[i] = new double[seriesLength];

            // Rows arrive per timestamp and are transposed per series: with seriesCount 2 and row
            // 1 holding [a, b], a goes to datapoints[0][1] and b to datapoints[1][1].
            // seriesPointer needs at least seriesLength entries.
            for (int i = 0; i < seriesLength; i++)
            {
                // An element width of sizeof(double) and a total size of sizeof(double) ×
                // seriesCount make the reader treat the row as seriesCount doubles.
                DataSetReader dr = new(seriesPointer[i],sizeof(double), sizeof(double) * seriesCount);
                double[] values = dr.ReadDouble();
                for (int j = 0; j < seriesCount; j++)
                    datapoints[j][i] = values[j];
            }

            return datapoints;
        }
    }
}
