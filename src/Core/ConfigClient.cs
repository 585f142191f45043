/*
 * Holds one configuration session's login data and wraps native config client calls. The handle
 * taken at construction is passed to Command, while CommandSessionless and UpdateSessionIP work
 * without it, the latter by session ID. Both command calls fill a 1024-character buffer and return
 * its text through line. UnitLoginTimeHelper turns the stored login time string into a DateTime.
 * ConnectionConstants holds a latency threshold and 100-nanosecond conversion factors.
 */
using System;
using System.Text;

namespace melleVan.Core
{
    public class ConfigClient : ISessionCommunication, IDisposable
    {
        public IntPtr Handle { get { return m_instancePtr; } }
        public string LoginName { get { return m_login; } set { m_login = value; } }
        public string Password { get { return m_password; } set { m_password = value; } }
        public string ServerName { get { return m_serverName; } set { m_serverName = value; } }
        public string CipherName { get { return m_cipherName; } set { m_cipherName = value; } }
        public string Timezone { get { return m_timeZone; } set { m_timeZone = value; } }
        public string Certificate { get { return m_certLoaded; } set { m_certLoaded = value; } }
        public string AvailableServices { get { return m_availServices; } set { m_availServices = value; } }
        public string ServerIP { get { return m_serverIP; } set { m_serverIP = value; } }
        public String ResolvedServerIP { get; set; }
        public String SessionFwdID { get; set; }
        public String Hostname { get; set; }
        public String Organization { get; set; }
        /// <summary>
        /// Box info is never allowed: the getter returns false and the setter drops the value.
        /// AllServices is likewise always false.
        /// </summary>
        public bool AllowBoxInfo { get { return false; } set { } }
        public bool AllServices { get { return false; } }
        public int SessionID { get { return m_sessionID; } set { m_sessionID = value; } }

        public enum CCType { Standard, Parent, Child }
        private bool m_AutoUpdatesDisabled = false;

        private IntPtr m_instancePtr;
        private string m_login;
        private string m_password;
        private string m_availServices;
        private string m_cipherName;
        private string m_timeZone;
        private string m_certLoaded;
        private string m_serverIP;
        private string m_serverName;
        private int m_sessionID;
        public CCType m_ccType;
        private int m_latency_ms = 0;

        /// <summary>
        /// The native handle comes from the given window; the parameterless constructor leaves
        /// Handle as IntPtr.Zero.
        /// </summary>
        public ConfigClient(IntPtr hwnd)
        {
            m_instancePtr = nativeConfigClient.GetConfigClient(hwnd);
        }
        public ConfigClient()
        { }

        public void Dispose()
        { }

        public bool AutoUpdateDisabled
        {
            get { return m_AutoUpdatesDisabled; }
            set { m_AutoUpdatesDisabled = value; }
        }

        public int Latency_ms
        {
            get { return m_latency_ms; }
            set { m_latency_ms = value; }
        }
        /// <summary>
        /// Reads at most 128 characters. Hostname, ServerIP and ResolvedServerIP all get the same
        /// text, and an empty result leaves them unchanged.
        /// </summary>
        public void UpdateSessionIP()
        {
            StringBuilder sb = new StringBuilder(128);
            norraTec.GetSessionIP(SessionID, sb, 128);
            if (sb.Length > 0)
            {
                Hostname = sb.ToString();
                ServerIP = sb.ToString();
                ResolvedServerIP = sb.ToString();
            }
        }
        /// <summary>
        /// Succeeds only when both the native return value and retCode are 0; line holds the output
        /// text either way.
        /// </summary>
        public bool CommandSessionless(string username, string password, string deviceIp, bool peerIsCC, string command, ref int retCode, ref string line)
        {
            StringBuilder sb = new StringBuilder(1024);
            int peerCC = peerIsCC ? 1 : 0;
            int ret = nativeConfigClient.CommandSessionless(username, password, deviceIp, peerCC, command, ref retCode, sb, sb.Capacity);
            line = sb.ToString();
            if (ret != 0 || retCode != 0) return false; else return true;
        }
        public bool Command(string command, ref int retCode, ref string line, ServiceType type = ServiceType.Control)
        {
            StringBuilder sb = new StringBuilder(1024);
            // Unlike CommandSessionless, success here depends on retCode alone.
            int ret = nativeConfigClient.Command(m_instancePtr, command, ref retCode, sb, sb.Capacity);
            line = sb.ToString();
            if (retCode != 0) return false; else return true;
        }
        public String UnitLoginTime { get; set; }
        public DateTime? UnitLoginTimeDT
        {
            get { return UnitLoginTimeHelper.UnitLoginTimeDT(UnitLoginTime); }
        }
        public String FirmwareVersion { get; set; }
    }
    public class ConnectionConstants
    {
        public const int DefaultLatencyThreshold_ms = 400;
        /// <summary>
        /// Ticks of 100 ns: 10,000,000 per second and 10,000 per millisecond. For example,
        /// 25,000,000 / Nano100_to_Seconds gives 2 seconds in integer division.
        /// </summary>
        public const Int64 Nano100_to_Seconds = 10000000;
        public const Int64 Nano100_to_MilliSeconds = 10000;
    }
    public class UnitLoginTimeHelper
    {
        /// <summary>
        /// Null or empty input gives null. Otherwise only the exact invariant pattern
        /// year-month-day-hour:minute:second parses, with a dash before the hour and 24-hour time.
        /// Any other text also gives null.
        /// </summary>
        public static DateTime? UnitLoginTimeDT(String dateTime)
        {
            if (dateTime is object && dateTime != String.Empty)
            {
                if (DateTime.TryParseExact(dateTime, "yyyy-MM-dd-HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None, out DateTime parsedDate))
                    return parsedDate;
                else
                    return null;
            }
            else
                return null;
        }
    }
}
