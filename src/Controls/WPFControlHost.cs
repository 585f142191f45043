/*
 * Wraps a WPF element in a native child window under a given parent window handle, so it can be
 * embedded in non-WPF window code. All setup happens in the constructor. The properties expose the
 * resulting handle, the HwndSource and the hosted element.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;

namespace melleVan.Controls
{
    public class WPFControlHost
    {
        private IntPtr m_hWnd;
        private IntPtr m_hWndParent;
        private HwndSource m_hwndSource;
        private FrameworkElement m_ctrl;

        public IntPtr HWnd { get { return m_hWnd; } }
        public HwndSource HwndSource { get { return m_hwndSource; } }
        public FrameworkElement RootVisual { get { return m_ctrl; } }
        public bool SizeVisualToWindow { get; set; }

        public WPFControlHost(FrameworkElement rootVisual, IntPtr hWndParent)
        {
            m_hWnd = IntPtr.Zero;
            m_hWndParent = hWndParent;
            m_hwndSource = null;
            m_ctrl = rootVisual;

            HwndSourceParameters parameters = new HwndSourceParameters();
            parameters.ParentWindow = hWndParent;
            parameters.UsesPerPixelOpacity = false;
            parameters.WindowStyle = unchecked((int)0x50000000);//(WS_VISIBLE | WS_CHILD);
            parameters.AdjustSizingForNonClientArea = false;
            m_hwndSource = new HwndSource(parameters);
            // With manual sizing the window keeps whatever size is set on it instead of following
            // its content, and a white background shows behind the element.
            m_hwndSource.SizeToContent = SizeToContent.Manual;
            m_hwndSource.CompositionTarget.BackgroundColor = Colors.White;
            m_hwndSource.RootVisual = rootVisual;
            m_hWnd = m_hwndSource.Handle;
        }
    }
}
