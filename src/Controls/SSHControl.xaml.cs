using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IxbeZa;
using melleVan.Core;
using Poderosa.ConnectionParam;

namespace melleVan.Controls
{
    /// <summary>
    /// The SSH tab's page: the terminal, the progress of an SCP copy with its abort button, and
    /// the pop-up with the copy's result.
    /// </summary>
    public partial class SSHControl : UserControl
    {
        public readonly ISessionCommunication m_sessionComm;
        public readonly SSHModule SSHModule;
        public readonly List<string> FilesToSend = new List<string>();
        public long m_lastProcessed;
        public long m_TotalProcessed;
        private readonly TerminalControl m_terminal;
        private bool m_connecting;

        public SSHControl(ISessionCommunication sessionComm, SSHModule module)
        {
            InitializeComponent();
            m_sessionComm = sessionComm;
            SSHModule = module;
            m_terminal = new TerminalControl();
            m_terminal.m_ssh = this;
            m_terminal.TerminalPane.MouseUp += TerminalPane_MouseUp;
            m_TerminalHost.Child = m_terminal;
        }

        public TerminalControl Terminal
        {
            get { return m_terminal; }
        }

        public bool IsConnected
        {
            get { return m_terminal.TerminalPane.Connection != null; }
        }

        /// <summary>
        /// Logs in to the session's address as its user, with its password or, without one, with
        /// its certificate (the key named after the user when there is none). The login runs in
        /// the background; the terminal then starts and takes the colours from the SSH settings.
        /// </summary>
        public void Connect()
        {
            if (m_connecting) return;
            m_connecting = true;
            TerminalControl terminal = m_terminal;
            terminal.Host = m_sessionComm.ServerIP;
            terminal.UserName = m_sessionComm.LoginName;
            terminal.Password = m_sessionComm.Password ?? string.Empty;
            terminal.Method = IxbeZa.ConnectionMethod.SSH2;
            terminal.AuthType = terminal.Password.Length != 0 ? AuthType.Password : AuthType.PublicKey;
            terminal.IdentityCert = string.IsNullOrEmpty(m_sessionComm.Certificate) ? terminal.UserName : m_sessionComm.Certificate;
            Task.Run(() =>
            {
                bool connected = terminal.Connect();
                Dispatcher.Invoke(new Action(() =>
                {
                    m_connecting = false;
                    if (!connected) return;
                    terminal.start(terminal.TerminalPane.ConnectionTag);
                    terminal.ApplyColors();
                    terminal.TerminalPane.Focus();
                }));
            });
        }

        /// <summary>
        /// Asks for the files to copy; the copy goes to the shell's current directory, which the
        /// terminal fetches first and hands to ShowSCPDialog.
        /// </summary>
        public void SendFiles()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog() != true || !IsConnected) return;
            FilesToSend.Clear();
            FilesToSend.AddRange(dialog.FileNames);
            m_terminal.GetCurrentDir();
        }

        /// <summary>
        /// Confirms the copy to target ("address:directory"); note tells when the shell has moved
        /// on to another host.
        /// </summary>
        public void ShowSCPDialog(string target, string note)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                string message = "Send " + FilesToSend.Count + " file(s) to " + target + "?";
                if (note != null) message += "\n\n" + note;
                if (App.MessageBox(message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    m_ProgressBorder.Visibility = Visibility.Visible;
                    m_TotalProcessed = 0;
                    m_lastProcessed = 0;
                    m_terminal.StartSending();
                }
                else
                {
                    FilesToSend.Clear();
                    m_terminal.StopSending();
                }
            }));
        }

        /// <summary>
        /// Bytes of the current file copied so far, of its size; the bar counts the whole batch.
        /// </summary>
        public void SCPProgression(int processed, int total)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (m_SCPProgress.Maximum == 0) m_SCPProgress.Maximum = total;
                m_TotalProcessed += processed - m_lastProcessed;
                m_lastProcessed = processed;
                m_SCPProgress.Value = m_TotalProcessed;
            }));
        }

        private void OnAbort(object sender, RoutedEventArgs e)
        {
            m_terminal.AbortSendingFile();
        }

        /// <summary>
        /// Lines selected with the left button are copied; the right button pastes.
        /// </summary>
        private void TerminalPane_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
                m_terminal.PasteTextFromClipboard();
            else if (e.Button == System.Windows.Forms.MouseButtons.Left)
                m_terminal.CopySelectedTextToClipboard();
        }
    }
}
