/*
 * Bridges native code and a history usage chart. Native code calls AddData, ShowAlldata,
 * SetChartZoomLevel and SetChartMaxZoomLevel through the delegates that SetCallbacks puts in the
 * shared CallbackLayout, and each call is passed on to the control. In the other direction, the
 * control's SaveZoomLevel event runs OnSaveChartZoomLevel, which calls the SaveChartZoomLevel
 * entry with the window handle from Accessors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using melleVan.Marshalling;

namespace melleVan.Charting
{
    public class CCLicPoolHistoryUsageChartWrapper : WpfWrapper<Charting.CCLicPoolHistoryUsageChart, CCLicPoolHistoryUsageChartWrapper.CallbackLayout>
    {
        /// <summary>
        /// Structure managed by the holder of the wrapper object i.e. non-Managed code
        /// <remark>Notice: this structure has to stay binary compatible to the UI dll function table</remark>
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CallbackLayout
        {
            /// <summary>
            /// The order and number of fields define the binary layout that the native function
            /// table reads, so entries must never be reordered, inserted or removed on one side
            /// only.
            /// </summary>
            public AddDataNative? AddData;
            public ShowAllDataNative? ShowAlldata;
            public SetChartZoomLevelNative? SetChartZoomLevel;
            public SetChartMaxZoomLevelNative? SetChartMaxZoomLevel;
            public SaveChartZoomLevelNative? SaveChartZoomLevel;
        }

        protected override Charting.CCLicPoolHistoryUsageChart CreateControl()
        {
            var control = new Charting.CCLicPoolHistoryUsageChart();
            control.SaveZoomLevel += OnSaveChartZoomLevel;
            return control;
        }

        protected override void SetCallbacks(ref CallbackLayout callbacks)
        {
            callbacks.AddData = AddData;
            callbacks.ShowAlldata = ShowAlldata;
            callbacks.SetChartZoomLevel = SetChartZoomLevel;
            // SaveChartZoomLevel is not assigned here. It is only read in OnSaveChartZoomLevel,
            // where the null-conditional call does nothing while the entry is unset.
            callbacks.SetChartMaxZoomLevel = SetChartMaxZoomLevel;
        }

        // Function to be called by non-managed programm part.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddDataNative(IntPtr data, int size);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ShowAllDataNative(bool reset);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetChartZoomLevelNative(IntPtr zoomLevel);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetChartMaxZoomLevelNative(Int32 days);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SaveChartZoomLevelNative(IntPtr sender, [MarshalAs(UnmanagedType.LPStr)] string zoomLevel);

        private void OnSaveChartZoomLevel(object sender, string zoomLevel)
        {
            Callbacks.SaveChartZoomLevel?.Invoke(Accessors.HWnd, zoomLevel);
        }

        private void AddData(IntPtr data, int size)
        {
            var values = new Dictionary<string, List<Tuple<long, int>>>();

            // Each record holds a count, a timestamp and a name. The width passed (2 × 4 + 8 = 16
            // bytes) and the order of the three reads below must match how the native side lays
            // out the records.
            DataSetReader dr = new(data, sizeof(Int32) * 2 + sizeof(Int64), size);
            int[] count = dr.ReadInt();
            long[] timestamps = dr.ReadLong();
            string[] names = dr.ReadString();

            for (int i = 0; i < names.Length; ++i)
            {
                // Rows with the same name are grouped in arrival order: names [A, B, A] with
                // counts [1, 2, 3] give A → [(t0,1), (t2,3)] and B → [(t1,2)].
                if (!values.ContainsKey(names[i]))
                    values[names[i]] = new List<Tuple<long, int>>();

                values[names[i]].Add(new(timestamps[i], count[i]));
            }

            Control.AddDataSets(values);
        }

        private void ShowAlldata(bool reset)
        {
            Control.ShowAllData(reset);
        }

        private void SetChartZoomLevel(IntPtr zoomLevel)
        {
            // The pointer is read as a null-terminated ANSI string before the control receives it.
            Control.SetChartZoomLevel(Marshal.PtrToStringAnsi(zoomLevel));
        }

        private void SetChartMaxZoomLevel(Int32 days)
        {
            Control.SetChartMaxZoomLevel(days);
        }
    }
}
