/*
 * Parses one '|'-separated tunnel record into positional fields; a record with fewer than 16
 * fields leaves the object invalid. The box names of both ends are built from fixed field
 * positions.
 */
using System.Collections.Generic;

namespace melleVan.Controls {
    public class TunnelInfo {
        private const string externalKey = "external";

        List<string> m_info = null;

        private bool m_fromIsExternal = false;
        private bool m_toIsExternal = false;

        public string Name { get { return m_info[0]; } }

        /// <summary>
        /// Name, ToBox, FromBox and Status index the list directly, so check this first.
        /// </summary>
        public bool isValid { get { return m_info != null; } }

        public string ToBox {
            get {
                if (m_toIsExternal)
                    return m_info[13] + "_external";

                // For fields 14, 11 and 10 holding "a", "b" and "c" this gives "a_b_c".
                return string.Format("{0}_{1}_{2}", m_info[14], m_info[11], m_info[10]);
            }
        }

        public string FromBox {
            get {
                if(m_fromIsExternal)
                    return m_info[5] + "_external";

                return string.Format("{0}_{1}_{2}", m_info[6], m_info[3], m_info[2]);
            }
        }

        public int Status {
            get {
                string st = m_info[20];
                return System.Convert.ToInt32(st);
            }
        }

        public TunnelInfo(string data) {
            string[] datav = data.Split('|');

            if (datav.Length == 0) return;

            m_info = new List<string>(datav);

            if (m_info.Count < 16) {
                m_info = null;
                return;
            }

            // An end counts as external when its two fields after the one at 5 or 13 are empty but
            // that field is set; its box name is then that field plus "_external".
            m_fromIsExternal = m_info[6].Length == 0 && m_info[7].Length == 0 && m_info[5].Length > 0;
            m_toIsExternal = m_info[14].Length == 0 && m_info[15].Length == 0 && m_info[13].Length > 0;
        }

        public string getInfo(TunnelInfoFields field) {
            if (m_info == null) return null;
            return m_info[(int)field];
        }
    }
}
