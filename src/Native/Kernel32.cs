/*
 * The kernel32.dll imports the client calls: INI file access for the custom pictures and the
 * event that releases a native caller waiting on a sliced configuration page.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan.Native
{
    public static class Kernel32
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern bool WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32.dll")]
        public static extern bool SetEvent(IntPtr hEvent);
    }
}
