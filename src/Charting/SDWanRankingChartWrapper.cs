using System;
using System.Runtime.InteropServices;
using melleVan.Marshalling;

namespace melleVan.Charting
{
    /// <summary>
    /// This wrapper has no unpacking step of its own.
    /// </summary>
    public class SDWanRankingChartWrapper : WpfWrapper<Charting.SDWanRankingChart, SDWanRankingChartWrapper.CallbackLayout>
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

        protected override Charting.SDWanRankingChart CreateControl()
        {
            return new Charting.SDWanRankingChart();
        }

        protected override void SetCallbacks(ref CallbackLayout callbacks)
        {
            // This binds the chart method directly, so its signature has to match AddDataNative
            // exactly (IntPtr data, int size).
            callbacks.AddData = Control.AddDataSets;
        }

        // Function to be called by non-managed programm part.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddDataNative(IntPtr data, int size);
    }
}
