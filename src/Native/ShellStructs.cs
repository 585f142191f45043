/*
 * Sequential structs with 4-byte packing that pair a shell item or shell link with a wide-string
 * application ID, the layouts that SHAddToRecentDocs accepts.
 */
using System.Runtime.InteropServices;
using melleVan.Win7;

namespace melleVan.Native
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SHARDAPPIDINFO
    {
        public IShellItem psi;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszAppID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SHARDAPPIDINFOLINK
    {
        public IShellLinkW psl;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszAppID;
    }
}
