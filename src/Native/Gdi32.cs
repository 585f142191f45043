/*
 * The gdi32.dll import the client calls to read the screen's pixel density.
 */
using System;
using System.Runtime.InteropServices;

namespace melleVan.Native
{
    /// <summary>
    /// Indexes for GetDeviceCaps.
    /// </summary>
    public enum DeviceCap
    {
        LOGPIXELSX = 88,
        LOGPIXELSY = 90
    }

    public static class Gdi32
    {
        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, DeviceCap nIndex);
    }
}
