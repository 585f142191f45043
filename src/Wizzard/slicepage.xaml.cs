/*
 * Page for the TLS Interception step. Checking chkSlice enables the Show and Export buttons and
 * calls CreateSelfSigned, which fills four 8192-character buffers through a native call and keeps
 * the key and certificate strings in fields. GetSummary writes one line for the checkbox state.
 * GetConfig stores the flag and both strings in the master's data under "slice", "sliceKey" and
 * "sliceCert".
 */
using melleVan.Controls;
using melleVan.Core;
using melleVan.Core.ErrorHandling;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Wizzard
{
    /// <summary>
    /// Interaction logic for SlicePage.xaml
    /// </summary>
    public partial class SlicePage : WizardPageBase
    {
        string m_keyStr;
        string m_certStr;

        public SlicePage() : base()
        {
            InitializeComponent();
        }

        #region Overrides

        /// <summary>
        /// With TLS Interception left off no certificate is needed; with it on, either value being
        /// non-empty is enough, and both start as null.
        /// </summary>
        public override bool Verify()
        {             
            bool ret = false;

            if (chkSlice.IsChecked != true)
                ret = true;

            // if no self signed cert is displayed, prevent going on
            if (!string.IsNullOrEmpty(m_keyStr))
                ret = true;

            if (!string.IsNullOrEmpty(m_certStr))
                ret = true;

            return ret;
        }

        public override void Enter()
        {
            base.Enter();

            // IsChecked.Value throws if the checkbox is ever indeterminate (null). Otherwise,
            // re-entering the page makes the buttons follow the saved checkbox state.
            EnableControls(chkSlice.IsChecked.Value);
        }

        public override void Exit()
        {
            base.Exit();
        }

       public override void GetSummary(StringBuilder sb)
        {
            base.GetSummary(sb);

            // Same Value access as in Enter; a null IsChecked throws here too.
            if(chkSlice.IsChecked.Value)
                sb.AppendFormat("TLS Interception enabled \n");
            else
                sb.AppendFormat("TLS Interception disabled \n");
        }

        public override void GetConfig(StringBuilder sb, ref bool reconnect)
        {
            // Dispatcher.Invoke runs the delegate synchronously on the page's UI thread, so the
            // checkbox can be read even when GetConfig is called from another thread.
            Dispatcher.Invoke(new VoidDelegate(
                delegate
                {
                    TheWizard.SetData<bool>("slice", chkSlice.IsChecked == true);
                    TheWizard.SetData<string>("sliceKey", m_keyStr);
                    TheWizard.SetData<string>("sliceCert", m_certStr);
                }));
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// When a key and certificate already exist, the user is asked before they are replaced.
        /// Every answer except the one handled below goes on to regenerate them.
        /// </summary>
        void CreateSelfSigned()
        {
            if (!string.IsNullOrEmpty(m_keyStr) && !string.IsNullOrEmpty(m_certStr))
            {
                string msg = "TLS Interception extends the Application Control 2.0 feature to be able to inspect TLS web traffic.\n";

                msg += "Unless no custom certificate is installed on affected web browsers, users will receive certificate warning messages ";
                msg += "when accessing URLs beginning with https://.\nContinue to create a custom certificate that can be deployed to any affected web browser.\n";

                int ret = ErrorMsgStd.Show("Create self signed certificate", "Do you want to create a self signed certificate?", msg, string.Empty, ErrorMsgStd.MB_ICONQUESTION | ErrorMsgStd.MB_YESNO);
                if (ret == 7)
                {
                    // user clicked NO, just leave it
                    return;
                }
            }

            // Each buffer's capacity is passed next to it as its size limit for the native call.
            StringBuilder sbKey = new StringBuilder(8192);
            StringBuilder sbCert = new StringBuilder(8192);
            StringBuilder sbSubject = new StringBuilder(8192);
            StringBuilder sbEmail = new StringBuilder(8192);

            // If the native call fails, the earlier key, certificate and labels stay as they were.
            if (!nativeCrypto.CreateSelfSigned(sbCert, sbCert.Capacity, sbKey, sbKey.Capacity, sbEmail, sbEmail.Capacity, sbSubject, sbSubject.Capacity))
                return;

            m_keyStr = sbKey.ToString();
            m_certStr = sbCert.ToString();
            // The labels show the hashes of the key and of the certificate, which the native call
            // writes into the third and fourth buffers.
            lblSKey.Content = sbEmail.ToString();
            lblSCert.Content = sbSubject.ToString();
        }
        #endregion

        /// <summary>
        /// Nothing happens until a certificate exists.
        /// </summary>
        private void btnShow_Click(object sender, RoutedEventArgs e)
        {
            if (m_certStr == string.Empty || m_certStr == null)
                return;

            nativeCrypto.ShowSelfSignedCert(m_certStr);
        }

        /// <summary>
        /// Export needs both the certificate and the key.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (m_certStr == string.Empty || m_certStr == null)
                return;

            if (m_keyStr == string.Empty || m_keyStr == null)
                return;

            nativeCrypto.ExportSelfSigned(m_certStr, m_keyStr);
        }

        void EnableControls(bool enable)
        {
            btnExport.IsEnabled = enable;
            btnShow.IsEnabled = enable;
        }

        /// <summary>
        /// Every check, including re-checking, goes through CreateSelfSigned, which prompts first
        /// when a pair already exists.
        /// </summary>
        private void chkSlice_Checked(object sender, RoutedEventArgs e)
        {
            ErrorMsgStd msgBox = new ErrorMsgStd();

            EnableControls(true);

            CreateSelfSigned();
        }
    
        /// <summary>
        /// Unchecking only disables the buttons. The key and certificate strings remain, and
        /// GetConfig still passes them on.
        /// </summary>
        private void chkSlice_Unchecked(object sender, RoutedEventArgs e)
        {
            EnableControls(false);
        }
    }
}
