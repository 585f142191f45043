/*
 * Hosts a native configuration page window that native code already made: the window is adopted
 * as a child of the host. Native code keeps ownership and destroys it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using melleVan.Native;

namespace melleVan.Controls
{
    public class ConfigNGWindowHost : HwndHost
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_POPUP = unchecked((int)0x80000000);

        public IntPtr HWnd { get; set; }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            int style = User32.GetWindowLongPtr(HWnd, GWL.STYLE).ToInt32();
            User32.SetWindowLongPtr(HWnd, GWL.STYLE, new IntPtr((style & ~WS_POPUP) | WS_CHILD));
            User32.SetParent(HWnd, hwndParent.Handle);
            return new HandleRef(this, HWnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
        }
    }
}
