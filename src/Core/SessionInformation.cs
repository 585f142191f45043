/*
 * What the client keeps of a session for lists and look-ups: its id, the address and the
 * description that follows the address after the first blank, the mode, the user and whether the
 * session is open. RegistryString gives address and description back in the form they were given.
 */
namespace melleVan.Core
{
    public class SessionInformation
    {
        public SessionInformation(long sessionId, string server, SessionMode mode)
        {
            SessionID = (int)sessionId;
            Type = mode;
            Desc = string.Empty;
            Server = server ?? string.Empty;
            int blank = Server.IndexOf(' ');
            if (blank >= 0)
            {
                Desc = Server.Substring(blank + 1);
                Server = Server.Substring(0, blank);
            }
        }

        public SessionInformation(long sessionId, string server, SessionMode mode, string desc, bool active, string user)
            : this(sessionId, server, mode)
        {
            if (!string.IsNullOrEmpty(desc))
                Desc = desc;
            Active = active;
            UserName = user;
        }

        public int SessionID { get; private set; }
        public string Server { get; private set; }
        public string Desc { get; set; }
        public SessionMode Type { get; set; }
        public bool Active { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// When the session was last logged in to.
        /// </summary>
        public System.DateTime LoginTime { get; set; }

        public string RegistryString
        {
            get { return Desc.Length == 0 ? Server : Server + " " + Desc; }
        }

        /// <summary>
        /// Image under Images/ that stands for the session's mode.
        /// </summary>
        public string ImageSrc
        {
            get { return GetImageSourceFromMode(true); }
        }

        public string GetImageSourceFromMode(bool connected)
        {
            if (!connected)
                return "session_disconnected.png";
            switch (Type)
            {
                case SessionMode.SSH: return "session_ssh.png";
                case SessionMode.Box: return "session_box.png";
                default: return "session_cc.png";
            }
        }

        public bool IsEqual(SessionInformation other)
        {
            return other != null && other.Server == Server && other.Type == Type && other.UserName == UserName;
        }

        public static string GetStringForMode(SessionMode mode)
        {
            return SessionFrame.GetModeString(mode);
        }

        public override string ToString()
        {
            return RegistryString;
        }
    }
}
