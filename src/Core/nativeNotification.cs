/*
 * Declares Cdecl P/Invoke entry points in ngadmin.dll that register and unregister native
 * license-update listeners with managed callbacks.
 */
namespace melleVan.Core
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Native code for handling license changes
    /// </summary>
    internal class nativeNotification
    {
        /// <summary>
        /// Callers must keep both delegate instances referenced while native code may invoke them,
        /// because the marshaled function pointers do not stop garbage collection.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "NativeNotification_RegisterLicUpdateListener", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RegisterListener(UnmanagedCallbackFunctions.CallbackNoParam successFunc, UnmanagedCallbackFunctions.CallbackNoParam errorFunc, UnmanagedCallbackFunctions.NotificationType type, int sessionId);

        [DllImport("ngadmin.dll", EntryPoint = "NativeNotification_UnRegisterListener", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnRegisterListener(int listenerId);
    }
}
