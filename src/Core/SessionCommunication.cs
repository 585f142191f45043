/*
 * Holds the state of one session with a box and passes commands, service refreshes, bulk reads and
 * address lookups to native session functions, keyed by the session ID. Each working method
 * allocates a StringBuilder, hands it and its capacity to a native call, and copies the text back
 * into a property or out parameter. GetLicensState builds on Command: it picks the command from
 * the FirmwareVersion major number and maps the bracketed reply to a license state, under a lock.
 * SessionID must be set before any native call.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace melleVan.Core
{
    public class SessionCommunication : ISessionCommunication, IDisposable
    {
        #region fields
        /// <summary>
        /// Native handles for the login connection; they start at IntPtr.Zero and are exposed
        /// read-only through the LoginSock to LoginOut properties.
        /// </summary>
        private IntPtr m_instancePtr = IntPtr.Zero;
        private IntPtr m_loginSock = IntPtr.Zero;
        private IntPtr m_loginSSL = IntPtr.Zero;
        private IntPtr m_loginSSLCtx = IntPtr.Zero;
        private IntPtr m_loginIn = IntPtr.Zero;
        private IntPtr m_loginOut = IntPtr.Zero;

        // The login name and password of the user
        private string m_login;
        private string m_pwd;
        private string m_cipherName;
        private string m_availServices;

        private string m_timeZone;
        private DateTime m_boxTimeAtLogin;
        private DateTime m_thisTimeAtLogin;

        private string m_certificateLoaded;

        private string m_serverIP;
        private string m_serverName;
        private string m_sessionForwardID;

        private string m_boxInfoStr;
        private string m_boxInfoStatusFile;
        private bool m_allowBoxInfo;
        private bool m_allSerivces;

        /// <summary>
        /// Key passed to every native session call in this class; it stays 0 until SessionID is
        /// set.
        /// </summary>
        private int m_sessionID = 0;

        #endregion
        #region properties

        /// <summary>
        /// Plain get/set wrappers over the fields above, with no validation.
        /// </summary>
        public string Timezone { get { return m_timeZone; } set { m_timeZone = value; } }
        public string Certificate { get { return m_certificateLoaded; } set { m_certificateLoaded = value; } }
        public string LoginName { get { return m_login; } set { m_login = value; } }
        public string Organization { get; set; }
        public string CipherName { get { return m_cipherName; } set { m_cipherName = value; } }
        public string AvailableServices { get { return m_availServices; } set { m_availServices = value; } }
        public string Hostname { get; set; }
        public string ServerIP { get { return m_serverIP; } set { m_serverIP = value; } }
        public string ResolvedServerIP { get; set; }
        public string ServerName { get { return m_serverName; } set { m_serverName = value; } }
        public string SessionFwdID { get { return m_sessionForwardID; } set { m_sessionForwardID = value; } }
        public bool AllowBoxInfo { get { return m_allowBoxInfo; } set { m_allowBoxInfo = value; } }
        /// <summary>
        /// Has no setter, so the value is only readable here.
        /// </summary>
        public bool AllServices { get { return m_allSerivces; } }

        public int SessionID
        {
            get { return m_sessionID; }

            set { m_sessionID = value; }
        }

        public bool IsCC_Managed { get; set; }
        public bool IsBoxserver { get; set; }

        public string BoxStatusPath { get { return m_boxInfoStatusFile; } }

        #endregion

        public string Password
        {
            get { return m_pwd; }
            set { m_pwd = value; }
        }

        public IntPtr LoginSock
        {
            get { return m_loginSock; }
        }

        public IntPtr LoginSSL
        {
            get { return m_loginSSL; }
        }

        public IntPtr LoginSSLCtx
        {
            get { return m_loginSSLCtx; }
        }

        public IntPtr LoginIn
        {
            get { return m_loginIn; }
        }

        public IntPtr LoginOut
        {
            get { return m_loginOut; }
        }

        /// <summary>
        /// Serializes GetLicensState only; Command, ReadAll and the other native calls take no
        /// lock.
        /// </summary>
        private object m_lock = new object();
        
        private bool m_AutoUpdatesDisabled = false;

        // higher is slower... lower faster... gets added to minimal timeouts for commands
        private int m_latency_ms = 0;

        public string SessionPasword { get; set; }

        public SessionCommunication()
        {
        }

        public void Dispose()
        {
            try
            {
                // File.Exists returns false for a null or empty path, so nothing is deleted when
                // no status path is set; the catch keeps IO or permission errors from escaping
                // Dispose.
                if (File.Exists(m_boxInfoStatusFile)) 
                {
                    File.Delete(m_boxInfoStatusFile);
                }
            }
            catch(Exception) { } // don't care if restricted or not existent
        }

        public bool AutoUpdateDisabled
        {
            get
            {
                return m_AutoUpdatesDisabled;
            }
            set
            {
                m_AutoUpdatesDisabled = value;
            }
        }

        public int Latency_ms
        {
            get { return m_latency_ms; }
            set { m_latency_ms = value; }
        }

        /// <summary>
        /// asks the native session for possibly updated ip or name address
        /// </summary>
        public void UpdateSessionIP()
        {
            StringBuilder sb = new StringBuilder(128);
            // The native side writes at most 128 characters; an empty reply leaves the previous
            // host and IP values untouched.
            norraTec.GetSessionIP(SessionID, sb, 128);
            if (sb.Length > 0)
            {
                // The same returned string goes into all three properties, whether it is a name or
                // an address.
                Hostname = sb.ToString();
                ServerIP = sb.ToString();
                ResolvedServerIP = sb.ToString();
            }
        }

        /// <summary>
        /// call license command "showboxmode licstate" on the box (firmware 7 and later uses the newer "showboxmode licstateext" command)
        /// </summary>
        public bool GetLicensState(ref int licState, ref string licInfo)
        {
            // No license check in developer mode!
            if (AppSettings.IsDeveloperSetting)
            {
                licState = (int)LicActivation.LicState.LIC_NORMAL;
                licInfo = "Box normal mode";
                return true;
            }

            // The whole check, including the native command, runs under m_lock, so concurrent
            // callers wait for each other.
            lock (m_lock)
            {
                int ec = 0;
                string line = "";

                // to support older firmware ...
                string command = "showboxmode licstate";
                // FirmwareVersion must be set and must start with a numeric part, or
                // Convert.ToInt32 throws; for example "7.2.1" gives major 7 and selects
                // licstateext, while "6.4" keeps licstate.
                var fwv = FirmwareVersion.Split(new[] { '.' });

                if (fwv.Length > 0
                && Convert.ToInt32(fwv[0]) >= 7)
                {
                    command = "showboxmode licstateext";
                }

                // If the native command fails, false is returned and licState and licInfo keep
                // their incoming values.
                if (!Command(command, ref ec, ref line, ServiceType.MgmtAccess))
                    return false;

                // parse output, e.g.
                //354: [NORMAL - 700 days]
                // 354: [FIRST_ERROR]
                var strArr = line.Split(new char[] { '[', ']' });

                // The text between the first '[' and ']' must hold at least two dash-separated
                // parts; the second part is the state keyword and the optional third part is the
                // day count.
                if (strArr.Length < 2)
                    return false;
                strArr = strArr[1].Split(new char[] { '-' });

                if (strArr.Length < 2)
                    return false;

                // 900 is used when the reply carries no day count; a third part that is not an
                // integer, such as "45 days", gives -1, while " 45" parses to 45 because
                // surrounding whitespace is allowed.
                int daysLeft = 900;

                if (strArr.Length >= 3)
                {
                    try
                    {
                        daysLeft = Convert.ToInt32(strArr[2]);
                    }
                    catch (Exception)
                    {
                        daysLeft = -1;
                    }
                }

                // Keywords must match exactly, including case and spacing; an unknown keyword
                // leaves licState and licInfo unchanged, yet the method still returns true.
                switch (strArr[1])
                {
                    case "demo":
                        licState = (int)LicActivation.LicState.LIC_DEMO;
                        licInfo = "Box is in Demo Mode";
                        break;

                    case "ok":
                        // With a threshold of 30: 10 days is below 15 and gives LIC_DEMO, 20 days
                        // gives LIC_FIRST_ERROR, and 30 or more gives LIC_NORMAL; an unparseable
                        // count of -1 falls into the LIC_DEMO branch.
                        int th = LicActivation.LicExpireThreshold;
                        if (daysLeft < th / 2)
                        {
                            licState = (int)LicActivation.LicState.LIC_DEMO;
                            licInfo = string.Format("A box license will enter grace mode in {0} days.\nClick here to check the box licenses.", daysLeft);
                        }
                        else if (daysLeft < th)
                        {
                            licState = (int)LicActivation.LicState.LIC_FIRST_ERROR;
                            licInfo = string.Format("A box license will enter grace mode in {0} days.\nClick here to check the box licenses.", daysLeft);
                        }
                        else
                        {
                            licState = (int)LicActivation.LicState.LIC_NORMAL;
                            licInfo = "Box normal mode";
                        }

                        break;

                    case "grace":
                        licState = (int)LicActivation.LicState.LIC_ALMOST_DEAD;
                        licInfo = string.Format("A box license has entered grace mode.\nThe grace mode expires in {0} days.\nClick here to check the box licenses.", daysLeft);
                        break;

                    case "invalid":
                        licState = (int)LicActivation.LicState.LIC_DEAD;
                        licInfo = "A box license is expired or invalid.\nClick here to check the box licenses.";
                        break;

                    case "payg":
                        // for hourly licenses we dont need an alert ... because payg never expires
                        licState = (int)LicActivation.LicState.LIC_NORMAL;
                        licInfo = "Box normal mode - hourly Licence";
                        break;

                    default:
                        break;
                }
                return true;
            }
        }

        /// <summary>
        /// Sends a command through the native session with an 8192-character reply buffer; retCode
        /// is passed through untouched, and callers rely on the bool result and on line.
        /// </summary>
        public bool Command(string command, ref int retCode, ref string line, ServiceType type = ServiceType.Control)
        {
            StringBuilder sb = new StringBuilder(8192);

            // Only a native result of 1 counts as success; on any other result line keeps its
            // previous value.
            if (nativeSessionCommunication.SessionCommand(m_sessionID, command, sb, sb.Capacity, (int)type) == 1)
            {
                line = sb.ToString();
                return true;
            }

            return false;
        }

        public String UnitLoginTime { get; set; }
        public String FirmwareVersion { get; set; }

        /// <summary>
        /// Recomputed on each read from the UnitLoginTime string, so it follows any change to that
        /// property.
        /// </summary>
        public DateTime? UnitLoginTimeDT 
        {
            get
            {
                return UnitLoginTimeHelper.UnitLoginTimeDT(UnitLoginTime);
            }
        }

        /// <summary>
        /// RefreshAvailableServices asks the native session for available services
        /// </summary>
        internal void RefreshAvailableServices()
        {
            StringBuilder sb = new StringBuilder(2048);
            // AvailableServices is replaced only when the native refresh reports success, so a
            // failed refresh keeps the old list.
            if(nativeSessionCommunication.SessionRefreshBoxServices(m_sessionID, sb, sb.Capacity))
                AvailableServices = sb.ToString();
        }

        /// <summary>
        /// wrapper method to readAll from a native session
        /// </summary>
        /// <param name="command">command to be executed</param>
        /// <param name="moreData">result string</param>
        internal void ReadAll(String command, ref String moreData, bool dropFirstLine)
        {
            // The native return value is ignored and moreData is always overwritten, with an empty
            // string if nothing was written into the 4096-character buffer.
            StringBuilder sb = new StringBuilder(4096);
            nativeSessionCommunication.SessionReadAll(m_sessionID, command, sb, sb.Capacity, dropFirstLine);
            moreData = sb.ToString();
        }
    }
}
