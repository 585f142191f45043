/*
 * Relabels the certificate and private key rows to self-signed or imported wording; one handler,
 * wired in the markup to both checkbox events, picks the wording from the checkbox state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace melleVan.Controls.Config
{
    /// <summary>
    /// Interaction logic for CertificateImpGen.xaml
    /// </summary>
    public partial class CertificateImpGen : UserControl
    {
        public CertificateImpGen()
        {
            InitializeComponent();
        }
        private void switchSelfSigned()
        {
            lblCert.Content = "Self Signed Certificate";
            lblKey.Content = "Self Signed Pivate Key";
        }
        private void switchImported()
        {
            lblCert.Content = "Certificate";
            lblKey.Content = "Private Key";
        }
        private void chkSelfSigned_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; comparing with true treats a null state as unchecked.
            if (chkSelfSigned.IsChecked == true)
                switchSelfSigned();
            else switchImported();
        }
    }
}
