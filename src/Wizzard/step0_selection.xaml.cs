/*
 * Selection page that adds an Evaluation Mode step right after its own step when rbEvalMode is
 * checked. It removes that step when rbManualDeplMode is checked, looking it up by label so it is
 * never added twice.
 */
using melleVan.Core.ErrorHandling;
using melleVan.Core;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Wizzard
{
    /// <summary>
    /// Interaction logic for SetupSelection0.xaml
    /// </summary>
    public partial class SetupSelection0 : WizardPageBase
    {
        const string EvalMode = "Evaluation Mode";

        public SetupSelection0() : base()
        {
            InitializeComponent();
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Enter and Exit skip the base versions, so this page neither enables the Next button nor
        /// resets or sets its Skipped flag.
        /// </summary>
        public override void Enter()
        {
        }

        public override void Exit()
        {
        }

        private void rbEvalMode_Checked(object sender, RoutedEventArgs e)
        {
           object o = Parent;
            WizardStep step = WizardParent.FindStep(EvalMode);

            if (step == null)
            {
                step = new WizardStep(WizardStep.StepType.Simple);
                step.Label = EvalMode;
                step.Page = new EvalMode();
                // Inserting after this page's own step makes the new page the next one in the
                // sequence.
                WizardParent.AddStep(step, WizardStep);
            }
        }

        private void rbManualDeplMode_Checked(object sender, RoutedEventArgs e)
        {
            if (WizardParent == null)
                return;

            WizardStep step = WizardParent.FindStep(EvalMode);

            if (step != null)
            {
                WizardParent.RemoveStep(step);
            }
        }
    }
}
