using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using melleVan.Marshalling;

namespace melleVan.Charting
{
    /// <summary>
    /// This wrapper passes license pool free/total counts from native code to the donut chart.
    /// </summary>
    public class CCLicPoolDonutChartWrapper : WpfWrapper<Charting.CCLicPoolDonutChart, CCLicPoolDonutChartWrapper.CallbackLayout>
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

        protected override Charting.CCLicPoolDonutChart CreateControl()
        {
            var control = new Charting.CCLicPoolDonutChart();
            return control;
        }

        protected override void SetCallbacks(ref CallbackLayout callbacks)
        {
            callbacks.AddData = AddData;
        }

        // Function to be called by non-managed programm part.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddDataNative(IntPtr data, int size);

        /// <summary>
        /// Each record holds a free count, a total count and a name, read in that field order. When
        /// a name repeats, its last record wins.
        /// </summary>
        private void AddData(IntPtr data, int size)
        {
            var values = new Dictionary<string, Tuple<int, int>>();

            // Three 4-byte fields give a record size of 12 bytes.
            DataSetReader dr = new(data,sizeof(Int32)*3,size);
            int[] valuesFree = dr.ReadInt();
            int[] valuesTotal = dr.ReadInt();
            string[] names = dr.ReadString();

            for (int i = 0; i < names.Length; ++i)
                values[names[i]] = new(valuesFree[i], valuesTotal[i]);

            Control.AddDataSets(values);
        }
    }
}
