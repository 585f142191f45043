/*
 * Host of a wizard's pages: it owns the sequence of steps and the data the pages hand each other,
 * drives the wizard window's buttons for the pages and sends the configuration the pages build.
 * SubmitConfig collects every page's configuration lines on the UI thread, then sends them one by
 * one over the session on a worker thread, reporting progress through WizardStatusChange and the
 * outcome through ConfigSubmitted; a failure's text is kept under "error".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using melleVan.Core;

namespace melleVan.Wizzard
{
    public class WizardMaster
    {
        private readonly Dictionary<string, object> m_data = new Dictionary<string, object>();
        protected readonly WizzardWindow m_window;

        public event ConfigSubmittedHandler ConfigSubmitted;
        public event WizardStatusChangeHandler WizardStatusChange;

        public WizardMaster(WizzardWindow window, ISessionCommunication session)
        {
            m_window = window;
            SessionInfo = session;
            Sequence = new WizardSequence(this);
        }

        public ISessionCommunication SessionInfo { get; private set; }
        public WizardSequence Sequence { get; private set; }

        /// <summary>
        /// Set by the CC wizard when an existing control centre is configured anew.
        /// </summary>
        public bool ReconfigMode { get; set; }

        public void AddStep(string label, WizardPageBase page)
        {
            Sequence.AddStep(new WizardStep { Label = label, Page = page });
        }

        public void EnableNextButton(bool enable)
        {
            m_window.EnableNext(enable);
        }

        public void EnableBackButton(bool enable)
        {
            m_window.EnableBack(enable);
        }

        public void SetBackButtonVisible(bool visible)
        {
            m_window.SetBackVisible(visible);
        }

        public void NotifyUpdateWizardWindow()
        {
            m_window.UpdateSteps();
        }

        public void SetWizardSequence(WizardSequence sequence)
        {
            Sequence = sequence;
            m_window.UpdateSteps();
        }

        /// <summary>
        /// The value stored under key, or the type's default where there is none.
        /// </summary>
        public T GetData<T>(string key)
        {
            object value;
            if (m_data.TryGetValue(key, out value) && value is T)
                return (T)value;
            return default(T);
        }

        public void SetData<T>(string key, T value)
        {
            m_data[key] = value;
        }

        public void SetReconnectIP(string ip, string password)
        {
            m_window.ReconnectIP = ip;
            m_window.ReconnectPwd = password;
        }

        public void SetResult(ConfigSubmissionResult result)
        {
            m_window.Result = result;
        }

        public void SubmitConfig()
        {
            List<string> commands = CollectCommands();
            Task.Factory.StartNew(() => Send(commands));
        }

        /// <summary>
        /// The commands to send, one per line of the pages' configuration.
        /// </summary>
        protected virtual List<string> CollectCommands()
        {
            StringBuilder sb = new StringBuilder();
            bool reconnect = false;
            foreach (WizardStep step in Sequence.Steps)
                if (!step.Page.Skipped)
                    step.Page.GetConfig(sb, ref reconnect);
            List<string> commands = new List<string>();
            foreach (string line in sb.ToString().Split('\n'))
                if (line.Trim().Length != 0)
                    commands.Add(line.Trim());
            return commands;
        }

        private void Send(List<string> commands)
        {
            foreach (string command in commands)
            {
                // Names the setting only (such as "wizard timezone"), never its value.
                string[] words = command.Split(' ');
                string setting = words.Length > 1 ? words[0] + " " + words[1] : words[0];
                OnStatus(string.Format("Sending {0} ...", setting));
                // Over the session's id, as a CC session's ConfigClient holds no native handle;
                // only a return of 1 counts as success.
                StringBuilder reply = new StringBuilder(8192);
                if (nativeSessionCommunication.SessionCommand(SessionInfo.SessionID, command + "\n", reply, reply.Capacity, (int)ServiceType.Control) != 1)
                {
                    string error = reply.Length == 0 ? string.Format("The unit refused \"{0}\".", setting) : reply.ToString();
                    SetData("error", error);
                    if (ConfigSubmitted != null) ConfigSubmitted(ConfigSubmissionResult.Fail, error);
                    return;
                }
            }
            if (ConfigSubmitted != null) ConfigSubmitted(ConfigSubmissionResult.Success, string.Empty);
        }

        private void OnStatus(string status)
        {
            if (WizardStatusChange != null) WizardStatusChange(status);
        }
    }
}
