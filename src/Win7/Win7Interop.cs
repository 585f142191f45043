/*
 * Declares Windows shell interop types for managing an application's taskbar destinations: enums
 * for recent and frequent lists and known-folder options, a subset of HRESULT values, a counted
 * wide-string array and three COM interfaces bound by their interface IDs. With
 * InterfaceIsIUnknown, calls dispatch by vtable slot, so the method order in each interface must
 * match the native declaration exactly.
 */
using System;
using System.Runtime.InteropServices;

namespace melleVan.Win7
{
    public enum APPDOCLISTTYPE
    {
        ADLT_RECENT = 0,
        ADLT_FREQUENT = 1
    }

    /// <summary>
    /// Uses the same numbering as APPDOCLISTTYPE, with an extra NONE of -1 for no list.
    /// </summary>
    public enum ApplicationDestinationType
    {
        NONE = -1,
        Recent = 0,
        Frequent = 1
    }

    /// <summary>
    /// Element count at offset 0 and a pointer to the array of wide-string pointers at the next
    /// pointer-aligned offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CALPWSTR
    {
        internal uint cElems;
        internal IntPtr pElems;
    }

    [Flags]
    public enum DefinitionOptions
    {
        /// <summary>
        /// The values combine bitwise, e.g. Roamable | Precreate is 12.
        /// </summary>
        None = 0,
        LocalRedirectOnly = 2,
        Roamable = 4,
        Precreate = 8
    }

    public enum FolderCategory
    {
        None = 0,
        Virtual = 1,
        Fixed = 2,
        Common = 3,
        PerUser = 4
    }

    /// <summary>
    /// Backed by long so that values above 0x7FFFFFFF, such as the error codes, fit without
    /// overflowing a signed int.
    /// </summary>
    public enum HRESULT : long
    {
        S_FALSE = 0x0001,
        S_OK = 0x0000,
        E_INVALIDARG = 0x80070057,
        E_OUTOFMEMORY = 0x8007000E
    }

    [ComImport]
    [Guid("12337D35-94C6-48A0-BCE7-6A9C69D4D600")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IApplicationDestinations
    {
        void SetAppID([MarshalAs(UnmanagedType.LPWStr)] string pszAppID);
        void RemoveDestination([MarshalAs(UnmanagedType.Interface)] object pvObject);
        void RemoveAllDestinations();
    }

    [ComImport]
    [Guid("3C594F9F-9F30-47A1-979A-C9E83D3D0A06")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IApplicationDocumentLists
    {
        void SetAppID([MarshalAs(UnmanagedType.LPWStr)] string pszAppID);
        void GetList([MarshalAs(UnmanagedType.I4)] APPDOCLISTTYPE listtype, uint cItemsDesired, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
    }

    [ComImport]
    [Guid("6332DEBF-87B5-4670-90C0-5E57B408A49E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICustomDestinationList
    {
        void SetAppID([MarshalAs(UnmanagedType.LPWStr)] string pszAppID);
        /// <summary>
        /// BeginList reports the number of slots the list can show and returns the removed
        /// destinations as the interface that riid asks for; a list begun here ends with CommitList
        /// or AbortList.
        /// </summary>
        void BeginList(out uint cMaxSlots, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
        void AppendCategory([MarshalAs(UnmanagedType.LPWStr)] string pszCategory, [MarshalAs(UnmanagedType.Interface)] IObjectArray poa);
        void AppendKnownCategory([MarshalAs(UnmanagedType.I4)] KNOWNDESTCATEGORY category);
        void AddUserTasks([MarshalAs(UnmanagedType.Interface)] IObjectArray poa);
        void CommitList();
        void GetRemovedDestinations(ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
        void DeleteList([MarshalAs(UnmanagedType.LPWStr)] string pszAppID);
        void AbortList();
    }
}
