/*
 * Wizard page that starts the configuration submission and then shows its progress and outcome.
 * Init is expected to run before Enter, because the events raised by the submission that Enter
 * starts are received only once Init has subscribed. Status texts and the final result are applied
 * through the application dispatcher. On completion the progress circle is hidden and a success or
 * error image replaces it. Next is then enabled and the result is passed back to the wizard.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace melleVan.Wizzard
{
    /// <summary>
    /// Interaktionslogik für ConfigUpdate.xaml
    /// </summary>
    public partial class ConfigUpdate : WizardPageBase
    {
        /// <summary>
        /// Both images are built once here and swapped into bdrContent when the result arrives.
        /// </summary>
        private Image imgFail;
        private Image imgSuccess;
        /// <summary>
        /// Becomes true on the first completion event and stays true; Next is enabled from it.
        /// </summary>
        private bool m_completed;

        public ConfigUpdate()
        {
            InitializeComponent();

            imgFail = new Image();
            imgFail.Width = 64;
            imgFail.Height = 64;
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(@"pack://application:,,,/ngadminX;component/Images/error.png");
            bi.EndInit();
            imgFail.Source = bi;

            imgSuccess = new Image();
            imgSuccess.Width = 64;
            imgSuccess.Height = 64;
            bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(@"pack://application:,,,/ngadminX;component/Images/ok.png");
            bi.EndInit();
            imgSuccess.Source = bi;

            m_completed = false;
            this.lblStatus.Text = string.Empty;
            this.lblStatus.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            this.lblStatus.FontWeight = System.Windows.FontWeights.Bold;

            this.lblReason.Text = string.Empty;
            this.lblReason.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        }

        public override void Enter()
        {
            // On entry Back is disabled and Next stays off unless a result has already arrived.
            this.TheWizard.EnableBackButton(false);
            this.TheWizard.EnableNextButton(m_completed);
            TheWizard.SubmitConfig();
        }

        public override void Init()
        {
            // avoid subscribing twice when the page is entered again.
            if (Initialized)
                return;
            this.prgCircle.Visibility = System.Windows.Visibility.Visible;
            TheWizard.ConfigSubmitted += WizardMaster_ConfigSubmitted;
            TheWizard.WizardStatusChange += WizardMaster_WizardStatusChange;
            base.Init();
        }

        //Message event raised by the master when the submission statys is changed
        private void WizardMaster_WizardStatusChange(string newStatus)
        {
            // Invoke marshals the label update onto the application dispatcher's thread and waits
            // for it.
            App.Instance.Dispatcher.Invoke(DispatcherPriority.Normal, new Controls.VoidDelegate(() =>
            {
                lblStatus.Text = newStatus;
            }));
        }

        //Event raised by the master when the submission is finished
        private void WizardMaster_ConfigSubmitted(ConfigSubmissionResult result, string message)
        {
            // Set before dispatching, so the completion methods enable Next.
            m_completed = true;
            App.Instance.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Controls.VoidDelegate(() =>
            {
                // The old child is removed before the result image is placed.
                bdrContent.Child = null;
                if(result == ConfigSubmissionResult.Fail)
                {
                    CompleteFail();
                }
                else
                {
                    CompleteSuccess();
                }
                
            }));
            
        }

        private void CompleteSuccess()
        {
            TheWizard.EnableNextButton(m_completed);
            bdrContent.Child = imgSuccess;
            prgCircle.Visibility = System.Windows.Visibility.Hidden;

            lblStatus.Text = "Successfully updated configuration!";
            // Reports the outcome back to the wizard.
            TheWizard.SetResult(ConfigSubmissionResult.Success);
        }

        private void CompleteFail()
        {
            string statusMessage = "Failed to update configuration!";
            // The reason comes from the wizard's "error" data and is shown only when non-empty.
            string reason = TheWizard.GetData<string>("error");
            
            TheWizard.EnableNextButton(m_completed);
            bdrContent.Child = imgFail;
            prgCircle.Visibility = System.Windows.Visibility.Hidden;

            lblStatus.Text = statusMessage;
            if(reason != null && reason != string.Empty) lblReason.Text = reason;

            TheWizard.SetResult(ConfigSubmissionResult.Fail);
        }
        
 
    }
}
