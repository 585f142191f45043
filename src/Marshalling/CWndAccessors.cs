/*
 * What native code hands over, by reference, when it asks for a WPF control: the window handle of
 * the control's host, set by the client (zero when no control could be made).
 */
using System;
using System.Runtime.InteropServices;

namespace melleVan.Marshalling
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CWndAccessors
    {
        public IntPtr HWnd;
    }
}
