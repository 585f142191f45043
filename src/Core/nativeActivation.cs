/*
 * Declares P/Invoke entry points into the native DLL for product activation and license handling.
 * Every call except ActivationDone takes an int session id. There is no managed logic here:
 * callers pass pre-sized StringBuilder buffers, plus their length where the signature has one, and
 * read the native text back after the call. Strings marshal as ANSI unless the import sets
 * CharSet.Unicode, as SilentActivation, GetActivationTerms and OpenActivationDialog do, so the
 * buffers of those three hold wide characters.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan.Core 
{
	internal class nativeActivation
	{
		/// <summary>
		/// The I1 return attribute reads the native result as a one-byte bool; without it the
		/// marshaller would expect a four-byte Win32 BOOL and could misread the upper bytes.
		/// licState is passed by ref so the native side fills the caller's struct in place.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_GetLicenseStatus")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool GetLicenseState(ref LicenseState licState, int sessionId);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_ActivationPossible")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool ActivationPossible(int sessionId, ref uint state, StringBuilder message, int messageLength);
		
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_SetProxyForActivation")]
		public static extern void SetProxyForActivation(int sessionId, StringBuilder proxy, StringBuilder port);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_ActivationDone")]
		public static extern void ActivationDone();
		
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_QueryBOSLicenseState")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool QueryBOSLicenseState(int sessionId, bool forHASecond, ref int evalStatus, StringBuilder message, int messageLength);
		
		/// <summary>
		/// licHashHA defaults to null, so C# callers may leave it out; a null string reaches the
		/// native side as a null pointer.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_InstallLicsIfDifferent")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool InstallLicsIfDifferent(int sessionId, string licHash, StringBuilder message, int messageLength, 
			string licHashHA = null);
		
		[DllImport("ngadmin.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_SilentActivation")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SilentActivation(int sessionId, StringBuilder message, int messageLength, string activationData);
		
		/// <summary>
		/// None of these StringBuilder parameters comes with a length argument, so the capacity the
		/// caller gives each buffer is the only size the native side receives.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_GetActivationData")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool GetActivationData(int sessionId, StringBuilder serial, StringBuilder serialMD5, StringBuilder mac, 
			StringBuilder model, StringBuilder customerData, StringBuilder errMessage, StringBuilder customerDataInput);
		
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_WaitForActivationSuccess")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool WaitForActivationSuccess(int sessionId, string serial, StringBuilder errMessage);
		
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_GetGetSerialForVM")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool GetSerialForVM(int sessionId, string token, StringBuilder message);
		
		[DllImport("ngadmin.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_GetActivationTerms")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool GetActivationTerms(int sessionID, StringBuilder terms);
		
		[DllImport("ngadmin.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Activation_OpenActivationDialog")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool OpenActivationDialog(int sessionId, StringBuilder serial, StringBuilder mac, StringBuilder model, 
			StringBuilder errMessage, string customerData, int status);
	}	
}
