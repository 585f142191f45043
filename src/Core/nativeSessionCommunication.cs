/*
 * Declares native session calls keyed by an int session id: login, querying and updating session
 * info, running commands, killing and recreating sessions, and reserving connections. SessionLogin
 * and SessionQueryInfo pass BasicSessionInfo by ref, so the native code can read and fill the
 * caller's struct. Reserving a connection returns an int, and three further calls take a
 * connectionId. Text results come back in StringBuilder buffers whose length the caller supplies.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan.Core
{
	internal class nativeSessionCommunication
	{
		/// <summary>
		/// timestamp is a C# long, so the native parameter receives a 64-bit value.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SessionKillCanceled(long timestamp);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SessionMgmtLogin")]
		public static extern int SessionLogin(ref BasicSessionInfo info, StringBuilder sb, int msgLength);

		/// <summary>
		/// The one-byte I1 return matches the native result size; without it the marshaller would
		/// read four bytes.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SessionRefreshBoxServices(int sessionId, StringBuilder sb, int length);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void RecreateSession(int sessionId, int queryPassword);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SessionKill(int sessionId);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SessionGoingToKill(int sessionId);

		/// <summary>
		/// Private, so callers go through the ServiceType overload at the end of the class, which
		/// casts the enum to its int value.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SessionReserveConnection")]
		private static extern int ReserveConnection(int sessionID, int serviceType, StringBuilder errMessage);

		/// <summary>
		/// readTimeout defaults to -1 for C# callers that omit it; the value is passed straight to
		/// the native code.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SessionCommandViaConnection")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool CommandViaConnection(int connectionId, string command, StringBuilder mess, 
			int messLen, int readTimeout = -1);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SessionDestroyReservedConnection")]
		public static extern void DestroyReservedConnection(int sessionId, int connectionId);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SessionReturnReservedConnection")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern void ReturnReservedConnection(int sessionId, int connectionId);

		/// <summary>
		/// dropFirstLine has no MarshalAs, so it is sent as a four-byte BOOL; this import sets
		/// CharSet.Ansi explicitly, which is the same as the default the other imports use.
		/// </summary>
		[DllImport("ngadmin.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SessionReadAll(int sessionId, string command, StringBuilder buffer, int bufferSize, bool dropFirstLine);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SessionCommand(int sessionId, string command, StringBuilder line, int len, int serviceType);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void SessionQueryInfo(int sessionId, ref BasicSessionInfo info);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SCUpdateNativeSessionInfo")]
		public static extern void UpdateNativeSessionInfo(int sessionId, string key, string val);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int IsSessionDialogWaiting(int sessionID);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetActiveSession(int sessionID);

		public static int ReserveConnection(int sessionId, ServiceType serviceType, StringBuilder errMessage)
        {
			return ReserveConnection(sessionId, (int)serviceType, errMessage);
        }
	}
}
