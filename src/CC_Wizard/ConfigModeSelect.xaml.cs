/*
 * A wizard page where the user chooses between setting up a new CC and re-configuring an existing
 * one, and the choice is stored in the wizard's ReconfigMode flag. The lifecycle overrides only
 * defer to WizardPageBase. The mode is set by the two radio-button handlers, and the first switch
 * to re-configure shows a data-loss warning once per page instance.
 */
using melleVan.Wizzard;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.CC_Wizard
{
    /// <summary>
    /// Interaction logic for ConfigModeSelect.xaml
    /// </summary>
    public partial class ConfigModeSelect : WizardPageBase
    {
        /// <summary>
        /// Set after the first warning, so toggling back to re-configure on this page instance does
        /// not show the message box again.
        /// </summary>
        bool WarnedOnce = false;

        public ConfigModeSelect(WizardMaster master) : base(master)
        {
            InitializeComponent();
        }

        public override void Init()
        {
            base.Init();
        }

        public override bool Verify()
        {
            return base.Verify();
        }

        public override void GetSummary(StringBuilder sb)
        {
            base.GetSummary(sb);
        }

        public override void GetConfig(StringBuilder sb, ref bool reconnect)
        {
            base.GetConfig(sb, ref reconnect);
        }

        public override void Enter()
        {
            base.Enter();
        }

        public override void Exit()
        {
            base.Exit();
        }

        private void RadioButtonReConf_Checked(object sender, RoutedEventArgs e)
        {
            if (!WarnedOnce)
            {
                MessageBox.Show("When you re-configure an existing CC, the entire configuration will be reset to the initial configuration. Everything you configured so far will be lost! We advise to create a backup (par-File) of your CC before proceeding.", "Warning! Read carefully!", MessageBoxButton.OK, MessageBoxImage.Warning);
                WarnedOnce = true;
            }
            // Set on every check, whether or not the warning was shown, so the flag follows the
            // selected radio button.
            TheWizard.ReconfigMode = true;
        }

        private void RadioButtonNewCC_Checked(object sender, RoutedEventArgs e)
        {
            TheWizard.ReconfigMode = false;
        }
    }
}
