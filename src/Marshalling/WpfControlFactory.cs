/*
 * Builds a chart or HTML viewer wrapper for a numeric control type, hosts its UI element in a
 * window under a native parent handle, and keeps the wrapper in a dictionary keyed by that host
 * handle until DestroyControl drops it. Results go back to the caller through the ref accessors,
 * whose HWnd is the host handle on success and zero on failure.
 */
using System;
using System.Collections.Generic;
using melleVan.Charting;
using melleVan.Charting.Wrapper;
using melleVan.Controls;

namespace melleVan.Marshalling
{
    class WpfControlFactory
    {
        /// <summary>
        /// Any exception, including a duplicate host handle in Add, is caught and reported only as
        /// a zero HWnd.
        /// </summary>
        public void CreateControl(IntPtr parent, int chartType, ref CWndAccessors accessors, IntPtr callbacks)
        {
            try
            {
                IWpfWrapper chart = null;

                switch ((WpfControlID) chartType)
                {
                    case WpfControlID.SciLineChart:
                        chart = new TransportStatusChartWrapper();
                        break;
                    case WpfControlID.SciPieChart:
                        chart = new SDWanHealthStateChartWrapper();
                        break;
                    case WpfControlID.SciBarChart:
                        chart = new SDWanRankingChartWrapper();
                        break;
                    case WpfControlID.SciHeatmapChart:
                        chart = new SDWanTimelineChartWrapper();
                        break;
                    case WpfControlID.SciTransportUpDown:
                        chart = new TransportStatusUpDownChartWrapper();
                        break;
                    case WpfControlID.SciDonutChartPoolLic:
                        chart = new CCLicPoolDonutChartWrapper();
                        break;
                    case WpfControlID.SciFastMountainRenderableSeries:
                        chart = new CCLicPoolHistoryUsageChartWrapper();
                        break; 
                    case WpfControlID.htmlHTMLControl:
                        chart = new HtmlViewerWrapper();
                        break; 
                    // An unlisted type number creates nothing and signals failure with a zero
                    // handle.
                    default:
                        accessors.HWnd = IntPtr.Zero;
                        return;
                }

                WPFControlHost host = new WPFControlHost(chart.UIElement, parent);

                // HWnd is set before the accessors are copied into the wrapper and the tracking
                // entry, so both carry the host handle.
                accessors.HWnd = host.HWnd;
                chart.Accessors = accessors;
                chart.RegisterCallbacks(callbacks);

                // Keep track of chart host & wrapper and callbacks
                ControlData ctrlData = default(ControlData);
                ctrlData.m_wrapper = chart;
                ctrlData.m_accessors = accessors;

                m_activeControls.Add(host.HWnd, ctrlData);
            }
            catch (Exception)
            {
                accessors.HWnd = IntPtr.Zero;
            }
        }

        public void DestroyControl(IntPtr chartHWnd)
        {
            // Removing an untracked handle does nothing.
            m_activeControls.Remove(chartHWnd);
        }


        private Dictionary<IntPtr, ControlData> m_activeControls = new Dictionary<IntPtr, ControlData>();
    }
}
