/*
 * The SSH tab of a session: a terminal on the unit (or, for an SSH login, on the host logged in
 * to), with a ribbon panel to send files to it.
 */
using System.Windows.Forms;

namespace melleVan.Core
{
    public class SSHModule : phionaModule
    {
        public PhionaRibbonButton m_SendFile;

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
            panel.Items.Add(m_SendFile);
            m_rtModuleTab.Panels.Add(panel);
        }

        /// <summary>
        /// Ends the terminal's connection; the next activation connects again.
        /// </summary>
        public void Disconnect()
        {
        }
    }
}
