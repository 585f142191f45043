/*
 * Feeds tunnel health data from native code into the health state chart and reports tunnel
 * selections back. Native code calls AddData through the callback table. When the control raises
 * TunnelSelected, OnTunnelSelected forwards the tunnel name with the window handle to the
 * TunnelSelected entry, which SetCallbacks does not assign.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using melleVan.Marshalling;
using melleVan.VPN;

namespace melleVan.Charting
{
    public class SDWanHealthStateChartWrapper : WpfWrapper<Charting.SDWanHealthStateChart, SDWanHealthStateChartWrapper.CallbackLayout>
    {
        /// <summary>
        /// Structure managed by the holder of the wrapper object i.e. non-Managed code
        /// <remark>Notice: this structure has to stay binary compatible to the UI dll function table</remark>
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CallbackLayout
        {
            public AddDataNative? AddData;
            public TunnelSelectedNative? TunnelSelected;
        }

        protected override Charting.SDWanHealthStateChart CreateControl()
        {
            var control = new Charting.SDWanHealthStateChart();

            control.TunnelSelected += OnTunnelSelected;

            return control;
        }

        protected override void SetCallbacks(ref CallbackLayout callbacks)
        {
            callbacks.AddData = AddData;
        }

        // Function to be called by non-managed programm part.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddDataNative(IntPtr data, int size);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void TunnelSelectedNative(IntPtr sender, [MarshalAs(UnmanagedType.LPStr)] string tunnelName);

        private void AddData(IntPtr data, int size)
        {
            Dictionary<Tunnelstate, List<Tuple<string, string>>> dataset = new();
            // Every Tunnelstate value gets a list first, so the control receives an entry for each
            // state even when no tunnel is in that state.
            foreach (Tunnelstate state in Enum.GetValues(typeof(Tunnelstate)))
                dataset[state] = new List<Tuple<string, string>>();

            DataSetReader dr = new(data, sizeof(Int32) * 3, size);
            string[] location = dr.ReadString();
            string[] tunnel = dr.ReadString();
            int[] states = dr.ReadInt();

            for (int i = 0; i < tunnel.Length; i++)
                dataset[(Tunnelstate)(states[i]-1)].Add(new(location[i], tunnel[i]));

            Control.AddDataSets(dataset);

        }

        private void OnTunnelSelected(object sender, string tunnelName)
        {
            Callbacks.TunnelSelected?.Invoke(Accessors.HWnd, tunnelName);
        }
    }
}
