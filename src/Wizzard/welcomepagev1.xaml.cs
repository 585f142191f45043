/*
 * Guided/manual welcome page laid out like WelcomePage. Guided inserts Evaluation Mode after Basic
 * Settings and, unless "noSlice" was true on Enter, TLS Interception after Evaluation Mode; manual
 * removes both. Each choice stores "forceNetChange". Enter also turns m_hasWlan on from the
 * master's "wlan" data. AddWlan and RemoveWlan handle a "Wi-Fi" step built from the master's
 * m_countryList, found by label in the same way.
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
    /// Interaction logic for WelcomePageV1.xaml
    /// </summary>

    public partial class WelcomePageV1 : WizardPageBase
    {
        const string SliceWizardPage = "TLS Interception";
        const string EvalMode = "Evaluation Mode";
        public const string BasicSettings = "Basic Settings";
        public const string WlanSettings = "Wi-Fi";

        /// <summary>
        /// Starts true and is cleared in Enter when the master's "noSlice" data is true; nothing
        /// here sets it back.
        /// </summary>
        bool m_hasSlice = true;
        /// <summary>
        /// Becomes true when the master's "wlan" data is true on Enter; nothing here resets it.
        /// </summary>
        bool m_hasWlan = false;

        public WelcomePageV1() : base()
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
                WizardStep step = WizardParent.FindStep(WelcomePageV1.BasicSettings);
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

            if (TheWizard.GetData<bool>("wlan"))
            {
                m_hasWlan = true;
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

        /// <summary>
        /// Inserts the Wi-Fi step directly after Evaluation Mode, or appends it if that step is
        /// absent. AddStep inserts at the anchor's index plus one, so a later insertion after the
        /// same anchor lands ahead of an earlier one. Calling this after AddSlice would therefore
        /// place Wi-Fi before TLS Interception.
        /// </summary>
        void AddWlan()
        {
            WizardStep step = WizardParent.FindStep(WlanSettings);
            if (step == null)
            {
                step = new WizardStep(WizardStep.StepType.Simple);
                step.Label = WlanSettings;
                step.Page = new WLANSettings(TheWizard.m_countryList);

                WizardStep evalStep = WizardParent.FindStep(EvalMode);
                WizardParent.AddStep(step, evalStep);
            }
        }

        void RemoveWlan()
        {
            if (WizardParent == null)
                return;

            WizardStep step = WizardParent.FindStep(WlanSettings);
            if (step != null)
            {
                WizardParent.RemoveStep(step);
            }
        }

        /// <summary>
        /// The Remove methods return at once when WizardParent is null, so this works even before
        /// the page belongs to a sequence.
        /// </summary>
        void SelectManual()
        {
            rbGuided.IsChecked = false;
            rbManual.IsChecked = true;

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
