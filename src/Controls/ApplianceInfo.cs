/*
 * Holds an appliance's name, address, eight integer status codes, module text and short name. An
 * external appliance reports its address with a marker word appended.
 */
namespace melleVan.Controls {
    public class ApplianceInfo {
        public const string ExternalIPExtension = "external";

        private string m_ip;

        public string Name { get; set; }
        public string Ip {
            get {
                if (IsExternal)
                    return m_ip + (m_ip.Length>0?" ":"") + ExternalIPExtension;

                return m_ip;
            }
            set {
                m_ip = value;
            }
        }

        public int ServerState { get; set; }
        public int ProcState { get; set; }
        public int NetState { get; set; }
        public int EvtOperativeState { get; set; }
        public int LicState { get; set; }
        public int EvtSecurityState { get; set; }
        public int BoxState { get; set; }
        public int DiskState { get; set; }

        public string Mods { get; set; }
        public string ShortName { get; set; }

        public bool IsExternal { get; set; }

        public ApplianceInfo(string name, string ip, bool external=false) {
            Name = name;
            Ip = ip;
            IsExternal = external;
        }
    }
}
