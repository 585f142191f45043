/*
 * Welcome page that chooses between a guided and a manual setup. Choosing guided, through the
 * radio button or its text block, inserts an Evaluation Mode step after the Basic Settings step.
 * It also adds a TLS Interception step after that one, unless the master's "noSlice" data was true
 * on Enter. Choosing manual removes both again. Each choice stores "forceNetChange" in the
 * master's data, and steps are found by label, so repeated clicks never add duplicates.
 */
using melleVan.Controls;
using melleVan.Core;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace melleVan.Wizzard
{
    /// <summary>
    /// Interaction logic for WelcomePage.xaml
    /// </summary>

    public partial class WelcomePage : WizardPageBase
    {
        const string SliceWizardPage = "TLS Interception";
        const string EvalMode = "Evaluation Mode";
        public const string BasicSettings = "Basic Settings";
        const string WlanSettings = "WLAN Settings";

        /// <summary>
        /// Starts true and is cleared in Enter when the master's "noSlice" data is true; nothing
        /// here sets it back.
        /// </summary>
        bool m_hasSlice = true;
        bool m_hasWlan = false;

        public WelcomePage() : base()
        {
            InitializeComponent();

            tbGuided.MouseLeftButtonDown += new MouseButtonEventHandler(tbGuide_MouseLeftButtonDown);
            rbGuided.Click += new RoutedEventHandler(rbGuide_Click);

            tbManual.MouseLeftButtonDown += new MouseButtonEventHandler(tbManual_MouseLeftButtonDown);
            rbManual.Click += new RoutedEventHandler(rbManual_Click);
        }

        void AddEvalMode()
        {
            // If no Basic Settings step exists, FindStep returns null and AddStep appends
            // Evaluation Mode at the end.
            WizardStep evalStep = WizardParent.FindStep(EvalMode);

            if (evalStep == null)
            {
                evalStep = new WizardStep(WizardStep.StepType.Simple);
                evalStep.Label = EvalMode;
                evalStep.Page = new EvalMode();

                // insert it right after the basic settings page
                WizardStep step = WizardParent.FindStep(WelcomePage.BasicSettings);
                WizardParent.AddStep(evalStep, step);
            }
        }

        void RemoveEvalMode()
        {
            if (WizardParent == null)
                return;

            WizardStep step = WizardParent.FindStep(EvalMode);
            if (step != null)
            {
                WizardParent.RemoveStep(step);
            }
        }
    
        #region Base Class Override Methods

        /// <summary>
        /// The back button is hidden while this page is shown and made visible again in Exit.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            TheWizard.SetBackButtonVisible(false);

            if (TheWizard.GetData<bool>("noSlice"))
            {
                m_hasSlice = false;
            }
        }

        public override void Exit()
        {
            base.Exit();
            TheWizard.SetBackButtonVisible(true);
        }
        #endregion

        void AddSlice()
        {
            WizardStep step = WizardParent.FindStep(SliceWizardPage);
            if (step == null)
            {
                step = new WizardStep(WizardStep.StepType.Simple);
                step.Label = SliceWizardPage;
                step.Page = new SlicePage();

                // insert it after the evaluation mode page
                WizardStep evalStep = WizardParent.FindStep(EvalMode);
                // Relies on AddEvalMode having run first; without an Evaluation Mode step the
                // anchor is null and the TLS page is appended at the end.
                WizardParent.AddStep(step, evalStep);
            }
        }

        void RemoveSlice()
        {
            if (WizardParent == null)
                return;

            WizardStep step = WizardParent.FindStep(SliceWizardPage);
            if (step != null)
            {
                WizardParent.RemoveStep(step);
            }
        }

        void SelectManual()
        {
            rbGuided.IsChecked = false;
            rbManual.IsChecked = true;

            // RemoveEvalMode and RemoveSlice return at once when WizardParent is null, so this
            // works even before the page belongs to a sequence.
            RemoveEvalMode();
            if (m_hasSlice)
                RemoveSlice();

            TheWizard.SetData<bool>("forceNetChange", false);
        }

        void SelectGuided()
        {
            rbGuided.IsChecked = true;
            rbManual.IsChecked = false;

            AddEvalMode();
            if (m_hasSlice)
                AddSlice();

            TheWizard.SetData<bool>("forceNetChange", true);
        }

        /// <summary>
        /// The radio button and its text block share each handler, so clicking either gives the
        /// same result.
        /// </summary>
        private void rbManual_Click(object sender, RoutedEventArgs e)
        {
            SelectManual();
        }

        private void tbManual_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectManual();
        }

        private void rbGuide_Click(object sender, RoutedEventArgs e)
        {
            SelectGuided();
        }

        private void tbGuide_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectGuided();
        }
    }
}
