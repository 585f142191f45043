/*
 * The session data of an SSH login: the address and credentials the terminal connects with. An
 * SSH session has no session in the native library, so it sends no commands.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace melleVan.Core
{
    public class SSHCommunication : ISessionCommunication
    {
        public SSHCommunication()
        {
            Timezone = Certificate = LoginName = Hostname = Organization = ServerIP = ResolvedServerIP = string.Empty;
            ServerName = SessionFwdID = Password = CipherName = AvailableServices = FirmwareVersion = UnitLoginTime = string.Empty;
        }

        public string Timezone { get; set; }

        /// <summary>
        /// Key file to log in with instead of the password, if set.
        /// </summary>
        public string Certificate { get; set; }
        public string LoginName { get; set; }
        public string Hostname { get; set; }
        public string Organization { get; set; }
        public string ServerIP { get; set; }
        public string ResolvedServerIP { get; set; }
        public string ServerName { get; set; }
        public string SessionFwdID { get; set; }
        public string Password { get; set; }
        public string CipherName { get; set; }
        public string AvailableServices { get; set; }
        public bool AllowBoxInfo { get; set; }
        public bool AllServices { get { return false; } }
        public int SessionID { get; set; }
        public bool AutoUpdateDisabled { get; set; }
        public int Latency_ms { get; set; }
        public string FirmwareVersion { get; set; }
        public string UnitLoginTime { get; set; }

        public bool Command(string command, ref int retCode, ref string line, ServiceType type = ServiceType.Control)
        {
            return false;
        }

        /// <summary>
        /// Resolves the host name again, for a unit whose address has changed.
        /// </summary>
        public void UpdateSessionIP()
        {
            try
            {
                IPAddress address = Dns.GetHostAddresses(Hostname).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                if (address != null)
                    ResolvedServerIP = ServerIP = address.ToString();
            }
            catch (SocketException)
            {
            }
        }

        public void Dispose()
        {
        }
    }
}
