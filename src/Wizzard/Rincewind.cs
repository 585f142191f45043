/*
 * The box setup wizard: welcome, basic settings, (for a guided setup) evaluation mode and TLS
 * interception, summary, and the configuration update that sends it all to the box.
 */
using System.Text;
using System.Threading.Tasks;
using melleVan.Core;

namespace melleVan.Wizzard
{
    public class Rincewind : WizardMaster
    {
        public Rincewind(WizzardWindow window, ISessionCommunication session)
            : base(window, session)
        {
            AddStep("Welcome", new WelcomePage());
            AddStep(WelcomePage.BasicSettings, new BasicSetup(true));
            AddStep("Summary", new Summary());
            AddStep("Configuration Update", new ConfigUpdate());
        }

        /// <summary>
        /// Runs the wizard for the session. On success a changed password becomes the session's;
        /// a cancelled or failed wizard is removed from the box again.
        /// </summary>
        public static ConfigSubmissionResult ShowWizard(ISessionCommunication session)
        {
            WizzardWindow window = new WizzardWindow();
            Rincewind wizard = new Rincewind(window, session);
            window.Setup(wizard);
            window.Owner = App.Instance.MainFrameWnd;
            window.ShowDialog();

            if (window.Result == ConfigSubmissionResult.Success && !string.IsNullOrEmpty(window.ReconnectPwd))
                norraTec.SetPassword(session.SessionID, window.ReconnectPwd);
            if (window.Result != ConfigSubmissionResult.Success || wizard.GetData<string>("error") != null)
            {
                int sessionId = session.SessionID;
                Task.Factory.StartNew(() =>
                {
                    StringBuilder reply = new StringBuilder(4096);
                    nativeSessionCommunication.SessionCommand(sessionId, "wizard remove\n", reply, reply.Capacity, (int)ServiceType.Control);
                });
            }
            return window.Result;
        }
    }
}
