/*
 * The wizard window: the steps as a progress bar, the current page, and Back and Next (Finish on
 * the last step). Setup enters the host's first step; Next moves on once the page agrees, Back
 * returns, and Finish closes the window. The host leaves its outcome here: Result, and the address
 * and password to log in again with after a change.
 */
using System.Windows;

namespace melleVan.Wizzard
{
    public partial class WizzardWindow : Window
    {
        private WizardMaster m_master;

        public WizzardWindow()
        {
            InitializeComponent();
        }

        public ConfigSubmissionResult Result { get; set; }
        public string ReconnectIP { get; set; }
        public string ReconnectPwd { get; set; }

        public void Setup(WizardMaster master)
        {
            m_master = master;
            m_master.Sequence.Next();
            ShowCurrent();
        }

        public void EnableNext(bool enable)
        {
            m_btnNext.IsEnabled = enable;
        }

        public void EnableBack(bool enable)
        {
            m_btnBack.IsEnabled = enable;
        }

        public void SetBackVisible(bool visible)
        {
            m_btnBack.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Shows the steps as they are now, how far the wizard has come and whether Next finishes.
        /// </summary>
        public void UpdateSteps()
        {
            if (m_master == null) return;
            WizardSequence sequence = m_master.Sequence;
            m_progress.ItemsSource = sequence.Steps;
            if (sequence.Current == null || sequence.Steps.Count == 0) return;
            m_progress.Progress = sequence.GetProgress();
            if (sequence.IsLast())
                m_btnNext.SetFinish();
            else
                m_btnNext.SetNext();
        }

        private void ShowCurrent()
        {
            m_page.Content = m_master.Sequence.Current != null ? m_master.Sequence.Current.Page : null;
            UpdateSteps();
        }

        private async void Next_Click(object sender, RoutedEventArgs e)
        {
            if (m_master.Sequence.IsLast())
            {
                Close();
                return;
            }
            m_btnNext.IsEnabled = false;
            bool moved = await m_master.Sequence.Next();
            if (!moved)
                m_btnNext.IsEnabled = true;
            ShowCurrent();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            m_master.Sequence.Back();
            ShowCurrent();
        }
    }
}
