/*
 * Shared types for the WPF session client: input field and settings enums, two fixed-layout
 * structures exchanged with native code, session modes, module masks for Box and MC sessions, tab
 * content kinds and the session communication contract. LicenseState and BasicSessionInfo use
 * sequential layout with no padding and fixed-size inline strings, so their field order, types and
 * sizes must match the native side byte for byte.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using melleVan.Controls;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using melleVan.Marshalling;

namespace melleVan.Controls
{
    public enum InputFieldType { Text = 0, Selection = 1, EditableSelection = 2 };

    public enum MaskType { Any = 0, Integer = 1, Decimal = 2 };

    public enum SettingsElementFocus { None = 0, SSHPreferences = 1 };

    public enum SettingsGroup { None = 0, Client = 1, AdminMC = 2, Certificates = 3, PublicHostKeys = 4 };

    public delegate void TabSwitch(TabItem ti);
    public delegate void VoidDelegate();
}

namespace melleVan.Core
{

    /// <summary>
    /// With no CharSet the structure uses ANSI, so each ByValTStr is a buffer of SizeConst bytes
    /// and the whole is 4 + 256 + 512 = 772 bytes. A longer string is cut to fit, keeping room for
    /// the terminating null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct LicenseState
    {
        [MarshalAs(UnmanagedType.I4)]
        public int DaysUntilExpiration;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string StateName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string AdditionalInfo;
    }

    /// <summary>
    /// Pack = 1 drops alignment padding: SessionId sits at byte 0, IsCC at 4, IsCC_Managed at 5,
    /// Latency at 6 and LoginTriggeredAt at 10, where default packing would put it at 16. The whole
    /// is 19485 bytes, 16384 of them AvailableServices.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct BasicSessionInfo
    {


        [MarshalAs(UnmanagedType.I4)]
        public int SessionId;

        /// <summary>
        /// U1 marshals the bool as a single byte; the default would be a four-byte BOOL and would
        /// shift every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool IsCC;


        [MarshalAs(UnmanagedType.U1)]
        public bool IsCC_Managed;

        [MarshalAs(UnmanagedType.I4)]
        public int Latency;


        [MarshalAs(UnmanagedType.I8)]
        public long LoginTriggeredAt;


        [MarshalAs(UnmanagedType.U1)]
        public bool AutoUpdateEnabled;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DeviceIp;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string UserName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Password;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string UnitName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string FirmwareVersion;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CipherName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DeviceTime; // Time of device

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string CertIssuedFor;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string TimeZone; // Time zone of the device

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string LoginTime;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16384)]
        public string AvailableServices; // Comma separated list of services available on server

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string OrganizationName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string SessionFwdID;

        /// <summary>
        /// IsAsgForward and IsBoxserver are four-byte integers, unlike the one-byte bools around
        /// them.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 IsAsgForward;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 IsBoxserver;

        [MarshalAs(UnmanagedType.U1)]
        public bool IsChildCC;

        [MarshalAs(UnmanagedType.U1)]
        public bool IsParentCC;
    };


    public enum SessionMode { Box = 0, CC = 1, SSH = 2, ParentCC = 3, ChildCC = 4 };

    public delegate void SheetButtonPressed(object sender, EventArgs e);


    public enum ServiceType { Control = 3, MgmtAccess = 7 };

    /// <summary>
    /// Obsolete with error set to true, so any code that names this enum fails to compile.
    /// </summary>
    [Obsolete("Not needed any more", true)]
    public enum phionaWindowInstance
    {
        TestWindow = 0,
        FrameWindow = 1,
        StatusView = 2,
        BoxControl = 3,

    };

    public enum nativeCreationState
    {
        Untouched = 0,
        Creating = 1,
        Created = 2,
    };

    /// <summary>
    /// Login sets all 32 bits, so a test such as (Login &amp; Config) != 0 holds for every module;
    /// SSH_Session clears only the low four bits, so it leaves out Control, Config, Firewall and
    /// Firewall7 and keeps Policy and every higher bit.
    /// </summary>
    [Flags]
    public enum BoxModules : uint
    {
        None=0,
        Login   = 0xFFFFFFFF,
        SSH_Session = 0xFFFFFFF0,

        Control=0x0001,
        Config=0x0002,
        Firewall=0x0004,
        Firewall7=0x0008,
        Policy=0x0010,
        VPN=0x0020,
        MailGW=0x0040,

        DHCP=0x0080,
        Logs=0x0200,
        Statistics=0x0400,
        Proxy=0x0800,
        FwAudit=0x1000,

        Event=0x2000,
        Status= 0x4000,

        SSH = 0x8000,

        Wifi = 0x00010000,
        ATD = 0x00020000,


    };

    /// <summary>
    /// The values are powers of two but there is no Flags attribute, so ToString on a combination
    /// such as Control | Config prints the number 3.
    /// </summary>
    public enum MCModules : uint
    {
        None = 0,
        Control=0x0001,
        Config=0x0002,
        Statistics=0x0004,
        PKI=0x0008,
        Admin=0x0010,
        Events=0x0020,
        Policy=0x0080,
        FWAudit=0x0100
    };

    /// <summary>
    /// The modules a geo-map favourite opens through norraTec.LaunchModuleForFavorite, by their box
    /// module ids.
    /// </summary>
    public enum ModuleID : uint
    {
        ACCESSOR_Firewall = BoxModules.Firewall,
        VpnAccessor = BoxModules.VPN,
        ACCESSOR_SSHClient = BoxModules.SSH,
        ACCESSOR_NGAdmin = BoxModules.Control,
        ACCESSOR_Log = BoxModules.Logs,
        ACCESSOR_Statistics = BoxModules.Statistics,
        ACCESSOR_Event = BoxModules.Event
    };

    //* binary mask for type of module
    public enum ModuleType : uint { ModuleTypeUndefined = 0x00, ModuleTypeMC = 0x01, ModuleTypeBox = 0x04 };


    // Chrome like tabs stuff
    public enum ChromeTabContentType { Session, Settings, MiniMap, Login };

    public interface IChromeTabContent : IDisposable
    {
        String Title { get; }

        /// <summary>
        /// Tooltip
        /// </summary>
        String ExTitle { get; }

        //* caption used in dropdown list
        String Caption{ get; }


        ChromeTabContentType Type { get; }
    }

    public interface ISessionCommunication : IDisposable
    {
        string Timezone { get; set; }
        string Certificate { get; set; }
        string LoginName { get; set; }
        string Hostname { get; set; }
        string Organization { get; set; }
        string ServerIP { get; set; }
        string ResolvedServerIP { get; set; }

        string ServerName { get; set; } // Device complete name

        string SessionFwdID{ get; set; }

        string Password { get; set; }

        string CipherName { get; set; }

        string AvailableServices { get; set; } // Comma separated list of services available on server

        bool AllowBoxInfo { get; set; }

        bool AllServices { get; }

        Int32  SessionID { get; set; }

        bool AutoUpdateDisabled { get; set; }

        Int32 Latency_ms{ get; set; }

        String FirmwareVersion { get; set; }

        /// <summary>
        /// retCode and line are passed by reference so the call can hand back a code and a line of
        /// text beside its bool result; type defaults to ServiceType.Control.
        /// </summary>
        bool Command(string command, ref int retCode, ref string line, ServiceType type = ServiceType.Control);

        string UnitLoginTime { get; set; }

        void UpdateSessionIP();
    }
}

namespace melleVan.Core.UnmanagedCallbackFunctions
{
    /// <summary>
    /// Same shape as ApplicationClosedCallback and SetFocusToFirstCtrlCallback: Cdecl, no
    /// arguments, no result.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)] 
    public delegate void CallbackNoParam();

    /// <summary>
    /// What a native notification listener is told about.
    /// </summary>
    public enum NotificationType { LicenseUpdate = 0 };
}
