/*
 * The recent sessions of the login tab, in groups the user arranges: the default group gets every
 * new login, further groups are made, renamed, hidden, ordered and removed from the favourites
 * list. The groups are kept in the settings (section RecentSessions), one value per group and one
 * line per session, and every change that the list shows is announced through
 * RecentSessionRegistryChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using melleVan.Core;

namespace melleVan
{
    public class RecentSessions
    {
        public const string SectionName = "RecentSessions";
        private const string DefaultGroupName = "Recent Sessions";

        public class SessionGroup
        {
            internal readonly List<SessionInformation> m_sessions = new List<SessionInformation>();

            public SessionGroup()
            {
                GroupName = string.Empty;
                IsVisible = true;
            }

            public string GroupName { get; set; }
            public bool IsVisible { get; set; }
            public bool IsDefault { get; internal set; }

            public string DisplayName
            {
                get { return IsDefault && GroupName.Length == 0 ? DefaultGroupName : GroupName; }
            }

            public IEnumerable<SessionInformation> Sessions
            {
                get { return m_sessions; }
            }
        }

        public delegate void RegistryChangedHandler();
        public event RegistryChangedHandler RecentSessionRegistryChangedEvent;

        private static RecentSessions m_instance;
        private readonly List<SessionGroup> m_groups = new List<SessionGroup>();
        // The list and group of a group just made for a session, to be renamed when shown. The
        // list is kept as object so that this store loads without WPF.
        private object m_freshRenamingList;
        private SessionGroup m_freshRenamingGroup;

        private RecentSessions()
        {
            Load();
        }

        public static RecentSessions Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new RecentSessions();
                return m_instance;
            }
        }

        public SessionGroup[] GetSessionGroups
        {
            get { return m_groups.ToArray(); }
        }

        private SessionGroup DefaultGroup
        {
            get { return m_groups.First(g => g.IsDefault); }
        }

        public bool GroupRenameActive(Login.FavouritesList list, SessionGroup group)
        {
            return list == m_freshRenamingList && group == m_freshRenamingGroup;
        }

        public void ResetFreshRenaming()
        {
            m_freshRenamingList = null;
            m_freshRenamingGroup = null;
        }

        /// <summary>
        /// Records a login: a session seen before moves to the top of its group with the new
        /// description and time, a new one goes to the top of the default group.
        /// </summary>
        public void AppendSession(SessionInformation session)
        {
            SessionGroup group;
            SessionInformation known = Find(session, out group);
            if (known != null)
            {
                group.m_sessions.Remove(known);
                known.Desc = session.Desc;
                session = known;
            }
            else
                group = DefaultGroup;
            session.LoginTime = DateTime.Now;
            group.m_sessions.Insert(0, session);
            WriteSessionGroupsToRegistry(true);
        }

        public void RemoveSingleEntry(SessionInformation session)
        {
            SessionGroup group;
            SessionInformation known = Find(session, out group);
            if (known == null) return;
            group.m_sessions.Remove(known);
            WriteSessionGroupsToRegistry(true);
        }

        public void MoveSessionToGroup(SessionInformation session, SessionGroup target)
        {
            SessionGroup group;
            SessionInformation known = Find(session, out group);
            if (known == null || !m_groups.Contains(target)) return;
            group.m_sessions.Remove(known);
            target.m_sessions.Insert(0, known);
            WriteSessionGroupsToRegistry(true);
        }

        public void MoveSessionBelowOtherSession(SessionInformation session, SessionInformation other)
        {
            SessionGroup group, otherGroup;
            SessionInformation known = Find(session, out group);
            SessionInformation knownOther = Find(other, out otherGroup);
            if (known == null || knownOther == null || known == knownOther) return;
            group.m_sessions.Remove(known);
            otherGroup.m_sessions.Insert(otherGroup.m_sessions.IndexOf(knownOther) + 1, known);
            WriteSessionGroupsToRegistry(true);
        }

        /// <summary>
        /// Puts the session into a new group, which the favourites list then offers for renaming.
        /// </summary>
        public void AppendSessionToFreshGroup(Login.FavouritesList list, SessionInformation session)
        {
            SessionGroup group = new SessionGroup { GroupName = "New Group" };
            m_groups.Add(group);
            m_freshRenamingList = list;
            m_freshRenamingGroup = group;
            MoveSessionToGroup(session, group);
        }

        public void MoveGroupAboveOtherGroup(SessionGroup group, SessionGroup other)
        {
            if (group == other || !m_groups.Contains(group) || !m_groups.Contains(other)) return;
            m_groups.Remove(group);
            m_groups.Insert(m_groups.IndexOf(other), group);
            WriteSessionGroupsToRegistry(true);
        }

        /// <summary>
        /// Removes a group; its sessions go back to the default group, which stays.
        /// </summary>
        public void RemoveGroup(SessionGroup group)
        {
            if (group.IsDefault || !m_groups.Remove(group)) return;
            DefaultGroup.m_sessions.AddRange(group.m_sessions);
            WriteSessionGroupsToRegistry(true);
        }

        /// <summary>
        /// The sessions of one mode, the latest login first, for the address suggestions.
        /// </summary>
        public List<SessionInformation> GetUpdatedListForMode(SessionMode mode)
        {
            return m_groups.SelectMany(g => g.m_sessions).Where(s => s.Type == mode).OrderByDescending(s => s.LoginTime).ToList();
        }

        /// <summary>
        /// Stores all groups; notify also tells the lists to show them again.
        /// </summary>
        public void WriteSessionGroupsToRegistry(bool notify)
        {
            AppSettings.DeleteSection(SectionName);
            AppSettings.write(SectionName, "GroupCount", m_groups.Count);
            for (int i = 0; i < m_groups.Count; i++)
            {
                SessionGroup group = m_groups[i];
                AppSettings.write(SectionName, "Group" + i, string.Join("\t", group.GroupName, group.IsVisible ? 1 : 0, group.IsDefault ? 1 : 0));
                AppSettings.write(SectionName, "Group" + i + "Sessions", string.Join("\n", group.m_sessions.Select(s => string.Join("\t",
                    (int)s.Type, s.Server, s.Desc, s.UserName ?? "", s.LoginTime.Ticks.ToString(CultureInfo.InvariantCulture)))));
            }
            if (notify && RecentSessionRegistryChangedEvent != null)
                RecentSessionRegistryChangedEvent();
        }

        private void Load()
        {
            int count = AppSettings.read(SectionName, "GroupCount", 0);
            for (int i = 0; i < count; i++)
            {
                string[] head = AppSettings.read(SectionName, "Group" + i, "").Split('\t');
                if (head.Length < 3) continue;
                SessionGroup group = new SessionGroup { GroupName = head[0], IsVisible = head[1] == "1", IsDefault = head[2] == "1" };
                foreach (string line in AppSettings.read(SectionName, "Group" + i + "Sessions", "").Split('\n'))
                {
                    string[] f = line.Split('\t');
                    int mode;
                    long ticks;
                    if (f.Length < 5 || !int.TryParse(f[0], out mode) || !long.TryParse(f[4], NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
                        continue;
                    SessionInformation session = new SessionInformation(0, f[1], (SessionMode)mode, f[2], false, f[3]);
                    session.LoginTime = new DateTime(ticks);
                    group.m_sessions.Add(session);
                }
                m_groups.Add(group);
            }
            if (!m_groups.Any(g => g.IsDefault))
                m_groups.Insert(0, new SessionGroup { IsDefault = true });
        }

        private SessionInformation Find(SessionInformation session, out SessionGroup group)
        {
            foreach (SessionGroup g in m_groups)
            {
                SessionInformation known = g.m_sessions.FirstOrDefault(s => s == session) ?? g.m_sessions.FirstOrDefault(s => s.IsEqual(session));
                if (known != null)
                {
                    group = g;
                    return known;
                }
            }
            group = null;
            return null;
        }
    }
}
