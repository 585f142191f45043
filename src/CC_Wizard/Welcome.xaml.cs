/*
 * Defines EmptyWizardPageBase, a wizard page whose every override only forwards to WizardPageBase,
 * so it shows an empty grid and adds no checks, summary text or configuration of its own. Init,
 * Verify, GetSummary, GetConfig, Enter and Exit behave exactly as in the base class.
 */
using melleVan.Wizzard;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.CC_Wizard
{
    /// <summary>
    /// Interaction logic for EmtpyWizardPageBase.xaml
    /// </summary>
    public partial class EmptyWizardPageBase : WizardPageBase
    {
        public EmptyWizardPageBase(WizardMaster master)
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
        public override void GetSummary(System.Text.StringBuilder sb)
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
    }
}
