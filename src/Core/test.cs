/*
 * Exposes a native helper library to managed code and hosts a native window handle inside a WPF
 * layout. norraTec is a static class of P/Invoke declarations into ngadmin.dll, plus a
 * process-wide initialization flag. phionaWrappedWnd does not create its window. The caller
 * supplies an existing handle through HWnd, and WPF's BuildWindowCore returns that handle and
 * attaches the focus and message hooks. Focus that reaches the host is pushed into the first tab
 * stop of the native child. When WPF destroys the host, the stored session id and handle go to
 * nativeModuleInterface.destroyModule.
 */
namespace melleVan.Core
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.ConstrainedExecution;
    using Microsoft.Win32;

    using System.Text;

    using System.Windows.Interop;
    using System.Windows;

    /// <summary>
    /// Every import binds to ngadmin.dll with the Cdecl convention. Each signature here has to
    /// match the exported native declaration argument for argument.
    /// </summary>
    internal class norraTec
    {
        /// <summary>
        /// Backing store for Initialized. It is static, so the whole process shares one value, and
        /// it is read and written without any locking.
        /// </summary>
        private static bool m_initialized = false;

        //-----------------------------------------------------------------
        // Imports to DLLs (befor creating window)
        // resource needed information
        //-----------------------------------------------------------------
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GDI_LoadGlobalAppIcons(int sessionId);

        // flash tray
        [DllImport("ngadmin.dll", EntryPoint = "flashTrayIcon", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FlashTrayIcon(IntPtr wndToFlash);

        // Ressource check
        [DllImport("ngadmin.dll", EntryPoint = "checkGuiGDIResources", CallingConvention = CallingConvention.Cdecl)]
        public static extern int checkGDIResources(int needed);

        /// <summary>
        /// Like checkGDIResources, it takes a needed count and returns an int whose meaning is set
        /// by the native side.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "checkGuiObjResources", CallingConvention = CallingConvention.Cdecl)]
        public static extern int checkObjResources(int needed);

        // Hash
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void HashPassword(
            string inPwd,
            System.Text.StringBuilder sb, int sbCount);

        // check is internal build
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsInternalRelease();

        // certificate
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint CheckCertificate(
            string pathname,
            IntPtr hwndGui);

        /// <summary>
        /// No CharSet is given, so passwd is marshalled as an ANSI string. The label comes back
        /// through the StringBuilder, marshalled as a writable buffer, with strengthLabelLen passed
        /// as its size. The builder's capacity should therefore be at least that value.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "GetPasswordStrengthRate", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getPasswordStrengthRate(
            string passwd,
            StringBuilder strengthLabel,
            int strengthLabelLen);


        /// <summary>
        /// Uses the same buffer-and-length pattern: native code fills the builder, and bufferLen is
        /// the size sent with it.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getTimezones(
            StringBuilder buffer,
            int bufferLen);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ClosePopupMenu();

        // initialize dll
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int initializeNative(bool checkSignature,
                                                   CreateNativeModuleCallback openModuleCallback,
                                                   SessionNativeStatusCallback statusBarCallback,
                                                   ModuleCreatedMessageCallback moduleCreatedCallback,
                                                   ModuleConnectCompleteCallback moduleConnectCompleteCallback,
                                                   ApplicationClosedCallback appClosedCallback,
                                                   SetFocusToFirstCtrlCallback setFocusToFirstCtrlCallback,
                                                   DumpHandleCallback dumpHandleCallback,
                                                   SetFocusDefaultCallback setFocusDefault,
                                                   HtmlEncodingCallback encodeHtml,
                                                   HtmlEncodingCallback decodeHtml,
                                                   NotifySessionEventCallback notifySessionEventCallback,
                                                   LoginWindowCallback loginWindowCallback,
                                                   MessageBoxCallback messageBoxCallback,
                                                   CreateWpfControlCallback createWpfControlCallback,
                                                   DestroyWPFControlCallback destroyWPFControlCallback);

        /// <summary>
        /// A bool return without MarshalAs is read as a 4-byte Win32 BOOL. Is801VersionOrNewer and
        /// NeedsBCCCredentials instead read a single byte because of their U1 attribute.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "isRunningOnTerminalServer", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsRunningOnTerminalServer();

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void enshureDLLExit();

        /// <summary>
        /// Receives the application's main window handle. detachMainWindow takes no argument and
        /// pairs with this call.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void attachMainWindow(IntPtr mainHWnd);

        /// <summary>
        /// All three strings are marshalled as ANSI, because no CharSet is set.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CheckPubSSH(string key,
                                              string finterprint,
                                              string IP);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void detachMainWindow();

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSlicedPageCanceled(IntPtr evt);

        /// <summary>
        /// CharSet.Unicode sends these strings as UTF-16, while imports without a CharSet use the
        /// default ANSI marshalling. The native parameter types must match whichever applies.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void LaunchModuleForFavorite(uint sessionID, uint moduleID, string ip);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void LaunchConfigForFavorite(uint sessionID, string name);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void AlternativeFavoriteForLogin(uint sessionID, string ip);

        /// <summary>
        /// pwd goes out as an ANSI string, with sessionId selecting the target session.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "setPassword", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPassword(int sessionId, string pwd);


        /// <summary>
        /// The session's address is written into the builder, with sessionIPLen as the buffer size.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "getSessionIP", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetSessionIP(int sessionID,
                                                System.Text.StringBuilder sessionIP,
                                                int sessionIPLen);


        /// <summary>
        /// EntryPoint has to match the exported name character for character. The returned IntPtr
        /// is passed back to the caller unchanged.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "OpenDefaultBrwoser", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenDefaultBrwoserNative(System.String url);

        /// <summary>
        /// Build date, DLL version and temp path all use the builder-plus-length pattern: the
        /// builder's capacity should cover the length passed.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getBuildDate(System.Text.StringBuilder Date, int Length);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getDllVersion(System.Text.StringBuilder ver,
                                                 int length);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getTempPath(System.Text.StringBuilder tempPath,
                                               int length);

        // ExternalSSH
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ExternalSSHCall(
            string ipAddr,
            string user);

        /// <summary>
        /// The IntPtr returned is the handle that every other NativeECDH_ import takes.
        /// NativeECDH_Delete receives the same handle, so the handle must not be used after that
        /// call.
        /// </summary>
        [DllImport("ngadmin.dll", EntryPoint = "NativeECDH_Create", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NativeECDH_CreateNew(int curveNID);

        /// <summary>
        /// Declared unsafe: the key arrives as a raw byte pointer and a length, both returned by
        /// reference. Callers need an unsafe context to read them.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int NativeECDH_GetPublicKey(IntPtr nativeECDHPointer, ref byte* publicKey, ref int length);

        /// <summary>
        /// Passes a caller-owned pointer and its byte length, and the curve id is given again
        /// alongside the handle.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int NativeECDH_SetRemotePublicKey(IntPtr nativeECDHPointer, byte* remotePublicKey, int length, int curveNID);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int NativeECDH_GetSharedSecret(IntPtr nativeECDHPointer, ref byte* sharedSecret, ref int length);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void NativeECDH_Delete(IntPtr nativeECDHPointer);

        /// <summary>
        /// The file name is marshalled as ANSI. The hash text is written into the builder, length
        /// is its size, and an int status is returned.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int xMD5File(string fileName, System.Text.StringBuilder hash, int length);

        /// <summary>
        /// MarshalAs U1 reads the native return as one byte instead of the 4-byte default.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool Is801VersionOrNewer(int sessionId);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool NeedsBCCCredentials(int sessionId);

        /// <summary>
        /// The bool return uses the 4-byte default. The dump file name comes back through the
        /// builder.
        /// </summary>
        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CreateAppDump(StringBuilder file, int length);

        [DllImport("ngadmin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool LoggerLogUsage(string text);

        #region "WPF Methodes"
        /// <summary>
        /// Makes no native call, so it reports only the value managed code last assigned.
        /// </summary>
        public static bool Initialized
        {
            get { return m_initialized; }
            set { m_initialized = value; }
        }
        #endregion

    }

    /// <summary>
    /// HwndHost subclass wrapping an already existing native window. HWnd must hold a valid handle
    /// before WPF first calls BuildWindowCore.
    /// </summary>
    public class phionaWrappedWnd : HwndHost
    {

        /// <summary>
        /// Marked Obsolete with error set to true. Referencing these fields from any non-obsolete
        /// member is a compile error.
        /// </summary>
        [Obsolete("replaced by enum melleVan.Core.BoxModules", true)]
        private phionaWindowInstance m_type;

        [Obsolete("replaced by enum m_module.ModuleType",true)]
        private ModuleType m_eNativeModuleType;
        [Obsolete("replaced by enum m_module.BoxModuleID", true)]
        private BoxModules m_eBoxModuleType;
        [Obsolete("replaced by enum m_module.MCModuleID", true)]
        private MCModules m_eMCModuleType;
        /// <summary>
        /// Starts as IntPtr.Zero in the constructor. BuildWindowCore returns it as the hosted
        /// window, and DestroyWindowCore passes it to destroyModule.
        /// </summary>
        private IntPtr m_hWnd;
        /// <summary>
        /// Set only by constructors and read in DestroyWindowCore to identify the session whose
        /// module is destroyed.
        /// </summary>
        private int m_sessionID;

        /// <summary>
        /// Exposed through Module. Dispose uses whether it is non-null to decide whether to clear
        /// state and unhook.
        /// </summary>
        private nativeModule m_module;
        /// <summary>
        /// Assigned only by the obsolete constructors, so it stays null when the current
        /// constructor is used.
        /// </summary>
        private CaldanorDllCallbackWrapper m_ctrlSheetWrapper;

        #region properties
        public nativeModule Module
        {
            get { return m_module; }
            set { m_module = value; }
        }

        public IntPtr HWnd
        {
            get { return m_hWnd; }
            set { m_hWnd = value; }
        }
        #endregion

        // Method called when creating the hosted window.
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // Both DestroyWindowCore and Dispose remove this hook. Removing a handler that is no
            // longer attached is a no-op, so both removals may run.
            MessageHook += new HwndSourceHook(phionaWrappedWnd_MessageHook);

            // Both keyboard-focus and logical-focus arrivals forward focus into the native child.
            GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(phionaWrappedWnd_GotKeyboardFocus);
            GotFocus += new RoutedEventHandler(phionaWrappedWnd_GotFocus);

            // handling tab into child window
            System.Windows.Input.KeyboardNavigation.SetTabNavigation(this, System.Windows.Input.KeyboardNavigationMode.Contained);
            // The stored handle is returned as-is. If HWnd was never set, WPF receives a zero
            // handle.
            return new HandleRef(this, m_hWnd);
        }

        // forwarding WPF focus into the hosted Win32 window
        private void phionaWrappedWnd_GotFocus(object sender, RoutedEventArgs e)
        {
            ((System.Windows.Interop.IKeyboardInputSink)sender)
                .TabInto(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
        }
        /// <summary>
        /// The sender is this host, and HwndHost implements IKeyboardInputSink, so the cast holds.
        /// TabInto with First moves focus to the first tab stop inside the hosted window.
        /// </summary>
        private void phionaWrappedWnd_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            ((System.Windows.Interop.IKeyboardInputSink)sender)
                .TabInto(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
        }

        /// <summary>
        /// Every path returns IntPtr.Zero and leaves handled false, so no message is consumed and
        /// all of them reach normal processing.
        /// </summary>
        private IntPtr phionaWrappedWnd_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            // Only messages addressed to the hosted handle enter this branch. Others fall through
            // to the same zero result.
            if (hwnd == m_hWnd)
            {
                switch (msg)
                {
                    case 135: // WM_GETDLGCODE
                        break;
                    case 8: // WM_KILLFOCUS
                        break;
                }

                handled = false;
                return IntPtr.Zero;
            }

            return IntPtr.Zero;
        }

        protected override void ParentLayoutInvalidated(UIElement child)
        {
            base.ParentLayoutInvalidated(child);
        }

        /// <summary>
        /// Passes every message straight to HwndHost's default handling.
        /// </summary>
        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            return (base.WndProc(hwnd, msg, wParam, lParam, ref handled));
        }

        // Method called when destroying the hosted window
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // Uses the stored session id and handle rather than the hwnd parameter. Both refer to
            // the window that BuildWindowCore returned.
            nativeModuleInterface.destroyModule(m_sessionID, m_hWnd);
            MessageHook -= phionaWrappedWnd_MessageHook;
        }

        public phionaWrappedWnd(int sessionID)
        {
            m_sessionID = sessionID;
            // Zero until the HWnd setter runs, so a window can be assigned after construction but
            // before WPF builds it.
            m_hWnd = IntPtr.Zero;
        }

        /// <summary>
        /// Obsolete with error set to true: calling this constructor, or the three overloads after
        /// it, is a compile error.
        /// </summary>
        [Obsolete("replaced by one Constructor", true)]
        public phionaWrappedWnd(int sessionID, BoxModules moduleType)
        {
            m_eNativeModuleType = ModuleType.ModuleTypeBox;
            m_eBoxModuleType = moduleType;
            m_ctrlSheetWrapper = null;
            m_sessionID = sessionID;
        }

        [Obsolete("replaced by one Constructor", true)]
        public phionaWrappedWnd(int sessionID, BoxModules moduleType, CaldanorDllCallbackWrapper sheetWrapper)
        {
            m_eNativeModuleType = ModuleType.ModuleTypeBox;
            m_eBoxModuleType = moduleType;
            m_ctrlSheetWrapper = sheetWrapper;
            m_sessionID = sessionID;
        }

        [Obsolete("replaced by one Constructor", true)]
        public phionaWrappedWnd(int sessionID, MCModules moduleType)
        {
            m_eNativeModuleType = ModuleType.ModuleTypeMC;
            m_eMCModuleType = moduleType;
            m_ctrlSheetWrapper = null;
            m_sessionID = sessionID;
        }

        [Obsolete("replaced by one Constructor", true)]
        public phionaWrappedWnd(int sessionID, MCModules moduleType, CaldanorDllCallbackWrapper sheetWrapper)
        {
            m_eNativeModuleType = ModuleType.ModuleTypeMC;
            m_eMCModuleType = moduleType;
            m_ctrlSheetWrapper = sheetWrapper;
            m_sessionID = sessionID;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The wrapper is cleared and the hook removed only when a module was assigned.
                // With m_module null, this block changes nothing.
                if (m_module != null)
                {
                    m_module = null;
                    if (m_ctrlSheetWrapper != null)
                    {
                        m_ctrlSheetWrapper = null;
                    }
                    MessageHook -= phionaWrappedWnd_MessageHook;
                }
            }

            // Runs after the references are cleared. m_sessionID and m_hWnd are left untouched, so
            // any DestroyWindowCore call made during base disposal still has both values.
            base.Dispose(disposing);
        }
    }
}
