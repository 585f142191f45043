/*
 * Delegate and data types for calls between managed code and native modules. The Cdecl-marked
 * delegates are the signatures of function pointers handed to native code, covering module
 * creation and connection, message boxes, WPF control hosting, status text, focus and session
 * events; the rest are for managed code only. Session IDs travel as Int32 and module IDs as UInt32
 * throughout.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Text;

namespace melleVan
{
    /// <summary>
    /// A delegate passed to native code as a function pointer must stay referenced on the managed
    /// side while native code can still call it, or the garbage collector may reclaim it. With no
    /// CharSet given, string parameters cross as ANSI strings.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CloseConfigSubModuleCallback(Int32 sessionID,string entryPath);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ConfigSubModuleCreatedMessageCallback(Int32 sessionID, IntPtr moduleMainWnd, string entryPath);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ModuleConnectCompleteCallback(Int32 sessionID, UInt32 module_NG_ID);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ModuleCreatedMessageCallback(Int32 sessionID, UInt32 module_NG_ID, IntPtr moduleMainWnd);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void HtmlEncodingCallback(StringBuilder html);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int MessageBoxCallback(string title, string message, string details, uint flags, int showDetails);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int ActivateBoxLicsCallback(string serial, int sessionId, string mac, int doFullAuto, string regData);
    /// <summary>
    /// accessors is passed by reference, so the handler can read and change the caller's structure.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CreateWpfControlCallback(IntPtr parent, int chartType, ref Marshalling.CWndAccessors accessors, IntPtr callbacks);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DestroyWPFControlCallback(IntPtr controlWnd);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DumpHandleCallback(string errorMsg, string dumpfile);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SessionNativeStatusCallback(int sessionID, uint module_NG_ID, string Text);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr LoginWindowCallback(string text);     
    /// <summary>
    /// Passed by value to CreateNativeModuleCallback; with no StructLayout it is laid out
    /// sequentially, and its string fields cross as pointers, not inline buffers. isCC and
    /// isASGForward are ints, not bools.
    /// </summary>
    public struct SessionNativeCallbackData
    {
        public string Server;
        public string User;
        public string Password;
        public uint desiredModul;
        public int isCC;
        public string SessionFWDID;
        public int isASGForward;
    };

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr CreateNativeModuleCallback([In, MarshalAs(UnmanagedType.Struct)] SessionNativeCallbackData data);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SetFocusToFirstCtrlCallback();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SetFocusDefaultCallback(IntPtr wnd);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ApplicationClosedCallback();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OnBoxActivationClickCallback(int sessionID);

    /// <summary>
    /// No UnmanagedFunctionPointer attribute: this and the delegates after it, up to
    /// NotifySessionEventCallback, are for managed callers.
    /// </summary>
    public delegate void ModuleConnectCompleteDelegate(System.Windows.Controls.TabControl tab, int  sessionID, uint module_NG_ID);

    public delegate void BasicDelegate();
    public delegate void SessionChanged(int sessionId, bool closed, IntPtr newOnTop_hWnd);
    
    
    public delegate void UpdateStatusInfoDelegate(string statusInfo);

    public delegate void InitializeComplete();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void NotifySessionEventCallback(int sessionID, int eventType);
}
