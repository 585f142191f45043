/*
 * Declares a cdecl delegate type for marshaling native function pointers, carrying device and
 * license strings plus a trigger flag.
 */
using System.Runtime.InteropServices;
using System.Windows;


namespace melleVan.Core
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void ShowWebBrowserActivationFunction(string serial, string serialMD5Hash, string model, string mac, string customerData, string licenseId, string managingCCName, int triggeredFromCC = 0);
}
