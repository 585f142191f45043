/*
 * Binds the native module layer. It creates a module from a callback struct, routes ribbon
 * actions, focus moves, connect state and page activation to a module window, and asks whether
 * that window may close. Most imports are public externs called directly. The focus import is
 * private and is reached only through SetFocusToNextCtlr, which turns any exception into
 * IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;
using melleVan.Core.ErrorHandling;
using System.Text;

namespace melleVan.Core
{
	/// <summary>
	/// Wrapper for native access to compiled model specific code.
	/// </summary>
	internal class nativeModuleInterface
	{
		// messages for keyboard combinations
		public const int MSG_PhionaDLL = 0xDEE;
		public const int MSG_Refresh = 0xDEF;
		public const int MSG_ApplyFilter = 0xDF0;

		/// <summary>
		/// Hook to the native code to set the focus on the next control on a page.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "setFocusToNextCtrl")]
		private static extern IntPtr PrivSetFocusToNextCtrl(IntPtr wnd, [MarshalAs(UnmanagedType.Bool)] bool prev, int sessionId);

		/// <summary>
		/// The managed variant below returns a module pointer that ManagedModuleAction takes, while
		/// this one returns only an int.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int createModuleWithCallbackStruct(CaldanorDllCallbackWrapper.DLL_CALLBACKS callbackStruct, UInt16 box0_MC1, UInt32 moduleID, 
			int sessionID);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr createManagedModuleWithCallbackStruct(CaldanorDllCallbackWrapper.DLL_CALLBACKS callbackStruct, UInt16 isMultiClient, UInt32 moduleID,
			int sessionID);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ManagedModuleAction(IntPtr module, UInt32 action, StringBuilder result, int resultLen);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int destroyModule(int sessionId, IntPtr wnd);
		
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void OnConnect(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool disconnect);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void activatePropertyPage(IntPtr hWnd, int iPageIndex);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void OnSessionModuleOnTop(int sessionID, IntPtr hWnd, int frameDeactivationMessage);

		/// <summary>
		/// canCloseModule writes any cancel message into cancelCloseMsg, limited by
		/// cancelCloseMsgLen; applicationClosing is passed as an int flag.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint canCloseModule(IntPtr hWnd, StringBuilder cancelCloseMsg, int cancelCloseMsgLen,
			int applicationClosing);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ribbonButtonPressed(IntPtr hWnd, UInt32 idButton);

		/// <summary>
		/// Two imports share the name ribbonItemAction but bind different exports, so the C#
		/// argument type, string or int, selects which native function runs.
		/// </summary>
		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ribbonItemActionStr")]
		public static extern void ribbonItemAction(IntPtr hWnd, UInt32 idItem, string strParam);

		[DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ribbonItemActionInt")]
		public static extern void ribbonItemAction(IntPtr hWnd, UInt32 idItem, int intParam);

		/// <summary>
		/// Wraps the private import so that a failing native call, including a missing DLL or entry
		/// point, returns IntPtr.Zero instead of throwing; callers must be ready for a zero handle.
		/// </summary>
		static public IntPtr SetFocusToNextCtlr(IntPtr wnd, bool prev, int sessionId)
		{
			try
			{
				return PrivSetFocusToNextCtrl(wnd, prev, sessionId);
			}
			catch (Exception ex)
			{
				// The error dialog appears only when norraTec.IsInternalRelease() returns nonzero;
				// otherwise the exception is swallowed without a message.
				if (norraTec.IsInternalRelease() != 0)
				{
					ErrorMsgStd.Show("Internal Error", "Caught Exception in SetFocusToFirstCtrl()", ex.Message);
				}
				return IntPtr.Zero;
			}
		}
	}
}
