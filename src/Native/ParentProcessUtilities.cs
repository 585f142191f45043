/*
 * Finds the process that started this one, through the basic process information that ntdll
 * reports (its InheritedFromUniqueProcessId field).
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace melleVan.Native
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ParentProcessUtilities
    {
        internal IntPtr Reserved1;
        internal IntPtr PebBaseAddress;
        internal IntPtr Reserved2_0;
        internal IntPtr Reserved2_1;
        internal IntPtr UniqueProcessId;
        internal IntPtr InheritedFromUniqueProcessId;

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ParentProcessUtilities processInformation, int processInformationLength, out int returnLength);

        /// <summary>
        /// The parent of the current process, or null where it has ended or cannot be read.
        /// </summary>
        public static Process GetParentProcess()
        {
            ParentProcessUtilities pbi = new ParentProcessUtilities();
            int returnLength;
            try
            {
                if (NtQueryInformationProcess(Process.GetCurrentProcess().Handle, 0, ref pbi, Marshal.SizeOf(pbi), out returnLength) != 0)
                    return null;
                return Process.GetProcessById(pbi.InheritedFromUniqueProcessId.ToInt32());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
