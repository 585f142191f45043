using melleVan.Marshalling;
using System;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using melleVan.VPN;

namespace melleVan.Charting
{
    /// <summary>
    /// Interaction logic for SDWanTimelineChart.xaml
    /// </summary>
    public partial class SDWanTimelineChart : UserControl
    {
    }

    /// <summary>
    /// This wrapper receives timeline blocks of timestamps and states from native code.
    /// </summary>
    internal class SDWanTimelineChartWrapper : WpfWrapper<SDWanTimelineChart, SDWanTimelineChartWrapper.CallbackLayout>
    {
        /// <summary>
        /// Structure managed by the holder of the wrapper object i.e. non-Managed code
        /// <remark>Notice: this structure has to stay binary compatible to the UI dll function table</remark>
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CallbackLayout
        {
            public AddDataNative? AddData;
        }

        protected override SDWanTimelineChart CreateControl()
        {
            return new SDWanTimelineChart();
        }

        protected override void SetCallbacks(ref CallbackLayout callbacks)
        {
            callbacks.AddData = AddData;
        }

        // Function to be called by non-managed programm part.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddDataNative(IntPtr data, int size, long end);

        /// <summary>
        /// Version for blocks of non-uniformed data points with individual timestamps...
        /// </summary>
        private void AddData(IntPtr data, int size, long end)
        {
            // Each record holds a 64-bit timestamp and a 32-bit state, 12 bytes.
            DataSetReader dr = new(data, sizeof(Int32) + sizeof(Int64), size);

            long[] dsTimestamps = dr.ReadLong();
            int[] states = dr.ReadInt();

            // States arrive 1-based, as in the health chart.
            var frames = new SDWanTimelineChart.TimeSegment[dsTimestamps.Length];
            for (int i = 0; i < frames.Length; i++)
                frames[i] = new SDWanTimelineChart.TimeSegment { start = DateTimeOffset.FromUnixTimeSeconds(dsTimestamps[i]), state = (Tunnelstate)(states[i] - 1) };
            Control.AddDataSets(frames, DateTimeOffset.FromUnixTimeSeconds(end));
        }
    }
}
