/*
 * Collects the callback signatures shared between managed code and native modules, plus the list
 * of chart types. Each delegate marked UnmanagedFunctionPointer with Cdecl can be marshaled into a
 * native function pointer, so the managed delegate instance must stay referenced for as long as
 * native code may call it; otherwise the garbage collector can reclaim it. String parameters in
 * these callbacks use the default ANSI string marshaling.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using melleVan.Marshalling;
using melleVan.Native;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Threading;
using melleVan.Controls;
using melleVan.Core;
using melleVan.Core.ConfigWS;

namespace melleVan.Core
{
    /// <summary>
    /// Declared without an UnmanagedFunctionPointer attribute, so if it is ever marshaled it uses
    /// the platform default calling convention rather than Cdecl.
    /// </summary>
    public delegate void NotifyUpdate ();
}

namespace melleVan
{
    /// <summary>
    /// SessionID and ModuleID are unsigned 32-bit values, which matches a native unsigned int.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ProcessChangesCompleteCallback(uint SessionID, uint ModuleID);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarExpandExpanderCallback(int Expander, int IsExpanded);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int SideBarCreateExpanderCallback(IntPtr Parent, String Caption, int Expanded, int InsertAt, int CollapsedSideBar);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarDeleteExpanderCallback(int Expander);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarDeleteEntryCallback(int Expander, int Entry);

    // Show/Hide Item
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarShowEntryCallback(int Expander, int Entry, int show);

    // Show/Hide Expander
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarShowExpanderCallback(int Expander, int Show);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarClearItemsCallback(int Expander);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarChangeCaptionCallback(int Expander, int Entry, String Caption);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarAddItemCallback(IntPtr HWND, int ID, String Caption, int Expander);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarSelectItemCallback(IntPtr HWNd, int expander, int item);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarSetModifiedEntryCallback(int Expander, int Entry, int Modified);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarDisableEntryCallback(int Expander, int Entry);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SideBarEnableEntryCallback(int Expander, int Entry);
}

namespace melleVan.Core.ConfigWS
{
    /// <summary>
    /// Sibling paths and titles each arrive as a single string, so the caller must pack a whole
    /// list of siblings into one string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int ConfigWSNavigateToSlicedConfPage(IntPtr hwnd, IntPtr evt, string title, string path, string siblingPaths, string siblingTitles);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int ConfigWSNavigateCallback(string fullkey);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int ConfigWSEditCallback(string fullKey);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ConfigWSRefreshCallback(String fullkey);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ConfigWSRefreshAllCallback();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ConfigWSActionStateCallback(int state);
}

namespace melleVan.Marshalling
{
    /// <summary>
    /// Enumeration der einzelnen GraphTypen
    /// </summary>
    internal enum WpfControlID
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so SciLineChart is 0 and
        /// SciFastMountainRenderableSeries is 6; inserting a member shifts every later value wherever
        /// they are exchanged as integers. The HTML viewer takes the next value, 7.
        /// </summary>
        SciLineChart,
        SciPieChart,
        SciBarChart,
        SciHeatmapChart,
        SciTransportUpDown,
        SciDonutChartPoolLic,
        SciFastMountainRenderableSeries,
        htmlHTMLControl
    }
}
