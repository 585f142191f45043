/*
 * Keeps recently used servers in one shared 24-slot collection backed by the "Startup" settings
 * section. Slots 0–11 are CC sessions stored as MC1–MC12, and slots 12–23 are Box sessions stored
 * as Box1–Box12. A slot is null when its setting is empty. The getters return new collections
 * filtered by mode or by count. AppendSession moves an existing server, or inserts a new one, to
 * the top of its half, writes the non-null slots back, records the login and the mode flags, and
 * then raises OnRegistryChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace melleVan.Core
{
    public class RecentSessionCollection : ObservableCollection<SessionInformation>
    {
        public const string sectionName = "Startup";
        public const int maxInRegistry = 12;
        /// <summary>
        /// Shared cache, loaded lazily. Once loaded it always has 24 slots, some of which may be
        /// null.
        /// </summary>
        static private RecentSessionCollection m_instance = null;

        public static event NotifyUpdate OnRegistryChanged;
        /// <summary>
        /// Reads settings only when the cache is empty. Otherwise it returns the cached instance
        /// unchanged.
        /// </summary>
        private static RecentSessionCollection getRecentSessions()
        {
            if (m_instance == null)
            {
                m_instance = new RecentSessionCollection();
                string itIndx;
                string endPointIP;
                for (int i = 1; i <= maxInRegistry; i++)
                {
                    itIndx = String.Format("MC{0}", i);
                    endPointIP = AppSettings.read<string>(RecentSessionCollection.sectionName, itIndx, "");
                    SessionInformation si = new SessionInformation(0, endPointIP, SessionMode.CC);
                    // Active is computed even for empty settings, whose object is then discarded
                    // in favour of a null slot. It reflects the main window's sessions at load
                    // time only.
                    si.Active = isActive(si.Server);
                    if (endPointIP != null && endPointIP.Length != 0)
                        m_instance.InsertItem(i - 1, si);
                    else
                        m_instance.InsertItem(i - 1,null);
                }
                for (int i = 1; i <= maxInRegistry; i++)
                {
                    itIndx = String.Format("Box{0}", i);
                    endPointIP = AppSettings.read<string>(RecentSessionCollection.sectionName, itIndx, "");
                    SessionInformation si = new SessionInformation(0, endPointIP, SessionMode.Box);
                    si.Active = isActive(si.Server);
                    if (endPointIP != null &&  endPointIP.Length != 0)
                        m_instance.InsertItem(i - 1 + RecentSessionCollection.maxInRegistry, si);
                    else
                        m_instance.InsertItem((i - 1 + RecentSessionCollection.maxInRegistry), null);
                }
            }
            return m_instance;
        }

        /// <summary>
        /// True when any active session of the main window has exactly this Server string. Without
        /// a main window it is always false.
        /// </summary>
        private static bool isActive(string ip)
        {
            List<SessionInformation> sessions = null;
            if (App.Instance.MainFrameWnd != null)
                sessions = new List<SessionInformation>(App.Instance.MainFrameWnd.ActiveSessions);
            else
                sessions = new List<SessionInformation>();

            foreach (SessionInformation si in sessions)
                if (si.Server == ip)
                    return true;

            return false;
        }
        /// <summary>
        /// Returns the non-null sessions of the mode's half in slot order, in a new collection. It
        /// uses the cache without rereading settings. Modes other than Box and CC give null.
        /// </summary>
        public static RecentSessionCollection getRecentSessions(SessionMode mode)
        {
            RecentSessionCollection recents = new RecentSessionCollection();

            if (m_instance == null)
                m_instance = getRecentSessions();

            int sIndx, eIndx;

            if (mode == SessionMode.Box)
            {
                sIndx = maxInRegistry;
                eIndx = maxInRegistry + maxInRegistry;
            }
            else if (mode == SessionMode.CC)
            {
                sIndx = 0;
                eIndx = maxInRegistry;
            }
            else
            {
                // error
                return null;;
            }

            for (int i = sIndx; i < eIndx; i++)
            {
                if (m_instance[i] != null)
                    recents.Add(m_instance[i]);
            }

            return recents;
        }

        /// <summary>
        /// Forces a reload from settings, then takes the first maxItems non-null slots, CC before
        /// Box. For example, with 2 CC and 5 Box entries and maxItems 3, it returns both CC
        /// sessions and the first Box session. A maxItems of 0 or less gives an empty collection.
        /// </summary>
        public static RecentSessionCollection getRecentSessions(int maxItems)
        {
            RecentSessionCollection recents = new RecentSessionCollection();
            m_instance = null;
            getRecentSessions();

            for (int i = 0; (recents.Count < maxItems) && (i < maxInRegistry + maxInRegistry); i++)
            {
                if (m_instance[i] != null)
                    recents.Add(m_instance[i]);
            }

            return recents;
        }
        /// <summary>
        /// Requires the cache to be loaded already. It nulls slots whose setting has become empty.
        /// Writing through Items changes the underlying list directly, so no CollectionChanged
        /// event is raised.
        /// </summary>
        public static void UpdateRecentSessions()
        {
            int i = 0;
            while (i < m_instance.Count)
            {
                if (m_instance[i] == null)
                {
                    i++;
                    continue;
                }

                if (AppSettings.read<string>(RecentSessionCollection.sectionName,
                                         registryName(i), "") == "")
                {
                    m_instance.Items[i] = null;
                }
                i++;
            }
        }
        /// <summary>
        /// Writes only non-null slots, so a slot that became null keeps its old setting.
        /// </summary>
        private void writeRecentSessions()
        {
            if (m_instance == null)
                return;

            for (int i = 0; i < (maxInRegistry + maxInRegistry); i++)
            {
                if (this[i] != null)
                    AppSettings.write<string>(RecentSessionCollection.sectionName, registryName(i), this[i].RegistryString);
            }
        }

        /// <summary>
        /// Slots 0 to 11 are stored as MC1 to MC12, and the box slots after them as Box1 to Box12.
        /// </summary>
        private static string registryName(int i)
        {
            if (i < maxInRegistry)
                return String.Format("MC{0}", i + 1);
            return String.Format("Box{0}", i + 1 - maxInRegistry);
        }

        /// <summary>
        /// Searches only the half for the mode, with any non-Box mode searching the CC half.
        /// Returns the slot index, or -1 if the server is not found.
        /// </summary>
        private int findSessionInformation(SessionMode mode, string server)
        {
            int si, ei;

            if (mode == SessionMode.Box)
            {
                si = melleVan.Core.RecentSessionCollection.maxInRegistry;
                ei = maxInRegistry + maxInRegistry;
            }
            else
            {
                si = 0;
                ei = melleVan.Core.RecentSessionCollection.maxInRegistry;
            }
            for (int i = si; i < ei; i++)
            {
                if (this[i] != null &&  this[i].Server == server)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Rotates the entry to the top of its half. For example, with indexToTop 15 the top is 12:
        /// slots 12–14 shift to 13–15, and the old slot 15 moves to 12.
        /// </summary>
        private void moveOnTopOnType(int indexToTop)
        {
            int topInRange = 0;

            if (indexToTop >= melleVan.Core.RecentSessionCollection.maxInRegistry)
                topInRange = melleVan.Core.RecentSessionCollection.maxInRegistry; // top for Box

            SessionInformation si = this[indexToTop];
            for (int i = indexToTop; i >= (topInRange + 1); i--)
                this.Items[i] = this.Items[i - 1];

            this.Items[topInRange] = si;
        }
        /// <summary>
        /// Shifts the half down by one, dropping its last slot (23 for Box, 11 for CC, which are
        /// 2·maxInRegistry−1 and maxInRegistry−1), and puts the session at the top.
        /// </summary>
        private void setToTop(SessionInformation session)
        {
            if (session.Type == SessionMode.Box)
            {
                for (int i = 23; i > maxInRegistry; i--)
                    this.Items[i] = this.Items[i-1];

                this.Items[maxInRegistry] = session;
            }
            else
            {
                for (int i = 11; i > 0; i--)
                    this.Items[i] = this.Items[i-1];

                this.Items[0] = session;
            }
            
        }
        /// <summary>
        /// Inputs are trimmed before use. A known server gets its Desc updated and is moved up. A
        /// new one is built from the server and name joined by a space.
        /// </summary>
        public static void AppendSession(SessionMode mode, string srv, string srvName, string usr)
        {
            string server = srv.Trim();
            string servername = srvName.Trim();
            string user = usr.Trim();

            if (m_instance == null)
                m_instance = getRecentSessions();

            // master and local record which kind of session was last used. Modes other than Box
            // and CC return before any setting is written.
            if (mode == SessionMode.Box)
            {
                AppSettings.write<int>(RecentSessionCollection.sectionName, "master", 0);
                AppSettings.write<int>(RecentSessionCollection.sectionName, "local", 1);
            }
            else if(mode == SessionMode.CC)
            {
                AppSettings.write<int>(RecentSessionCollection.sectionName, "master", 1);
                AppSettings.write<int>(RecentSessionCollection.sectionName, "local", 0);
            }
            else
            {
                return;
            }


            int si = m_instance.findSessionInformation(mode, server);
            if( si != -1)
            {
                m_instance[si].Desc = servername;
                m_instance.moveOnTopOnType(si);
            }
            else
                m_instance.setToTop(new SessionInformation(0, server + " " + servername, mode));

            // The slots are written before the login and the event, so handlers of
            // OnRegistryChanged see the updated settings.
            m_instance.writeRecentSessions();
            AppSettings.write<string>(RecentSessionCollection.sectionName, "login", user);

            if (OnRegistryChanged != null)
                OnRegistryChanged();
        }

    }

}
