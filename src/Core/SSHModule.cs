/*
 * The SSH tab of a session: a terminal on the unit (or, for an SSH login, on the host logged in
 * to), with a ribbon panel to send files to it.
 */
using System.Windows.Forms;
using melleVan.Controls;

namespace melleVan.Core
{
    public class SSHModule : phionaModule
    {
        public PhionaRibbonButton m_SendFile;
        private SSHControl m_control;

        /// <summary>
        /// isSSHSession is set when the whole session is an SSH login rather than a box's SSH tab.
        /// </summary>
        public SSHModule(ISessionCommunication sessionComm, SessionFrame frame, bool isSSHSession)
            : base(sessionComm)
        {
            m_bIsNative = false;
            m_strModuleName = "SSH";
            m_moduleType = ModuleType.ModuleTypeBox;
            m_idBoxModul = BoxModules.SSH_Session;
            ParentFrame = frame;
        }

        protected override void createAllRibbonPanels()
        {
            RibbonPanel panel = new RibbonPanel("File Transfer");
            m_SendFile = new PhionaRibbonButton("Send File");
            m_SendFile.CalcIndividualWidth = true;
            m_SendFile.ToolTip = "Copy files to the unit";
            m_SendFile.Click += (sender, e) => m_control.SendFiles();
            panel.Items.Add(m_SendFile);
            m_rtModuleTab.Panels.Add(panel);
            // The terminal reads the SSH settings when it connects.
            m_control = new SSHControl(m_sessionCom, this);
            m_ctrlModule = m_control;
        }

        /// <summary>
        /// The tab's first activation, and the first after Disconnect, logs in.
        /// </summary>
        public override void ModuleActivated()
        {
            base.ModuleActivated();
            if (!m_control.IsConnected)
                m_control.Connect();
        }

        public override void Disposing(bool disposing)
        {
            if (disposing && m_control != null)
                m_control.Terminal.Close();
            base.Disposing(disposing);
        }

        /// <summary>
        /// Ends the terminal's connection; the next activation connects again.
        /// </summary>
        public void Disconnect()
        {
            m_control.Terminal.Close();
        }
    }
}
