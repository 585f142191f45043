/*
 * The wizard of a control centre's first login: welcome, new or re-configured control centre,
 * network settings, and the update that sends the settings to the unit. The settings go as
 * key=value lines, in the form "ccwizard getnetworkconfig" reads them, with the extra gateway
 * routes and the chosen mode.
 */
using System.Collections.Generic;
using System.Text;
using melleVan.Core;
using melleVan.Wizzard;

namespace melleVan.CC_Wizard
{
    public class CCWizard : WizardMaster
    {
        public CCWizard(WizzardWindow window, ISessionCommunication session)
            : base(window, session)
        {
            NetworkSettings = new Dictionary<string, string>();
            AdditionalGatewayRoutes = new Dictionary<string, string>();
            AddStep("Welcome", new EmptyWizardPageBase(this));
            AddStep("Configuration Mode", new ConfigModeSelect(this));
            AddStep("Network Settings", new NetworkConfig(this));
            AddStep("Configuration Update", new ConfigUpdate());
        }

        public Dictionary<string, string> NetworkSettings { get; private set; }

        /// <summary>
        /// Gateways of further networks, keyed by network; a network has one gateway.
        /// </summary>
        public Dictionary<string, string> AdditionalGatewayRoutes { get; private set; }

        public bool CompletedSuccessfully { get; private set; }

        public static CCWizard Show(ISessionCommunication session)
        {
            WizzardWindow window = new WizzardWindow();
            window.Title = "Control Center Wizard";
            CCWizard wizard = new CCWizard(window, session);
            window.Setup(wizard);
            window.Owner = App.Instance.MainFrameWnd;
            window.ShowDialog();
            wizard.CompletedSuccessfully = window.Result == ConfigSubmissionResult.Success;
            return wizard;
        }

        protected override List<string> CollectCommands()
        {
            StringBuilder sb = new StringBuilder("ccwizard setnetworkconfig\n");
            foreach (KeyValuePair<string, string> setting in NetworkSettings)
                sb.AppendFormat("{0}={1}\n", setting.Key, setting.Value);
            foreach (KeyValuePair<string, string> route in AdditionalGatewayRoutes)
                sb.AppendFormat("route={0},{1}\n", route.Key, route.Value);
            sb.AppendFormat("reconfigure={0}", ReconfigMode ? 1 : 0);
            return new List<string> { sb.ToString() };
        }
    }
}
