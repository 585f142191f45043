/*
 * Modal window that collects a licence token: ShowNew opens it centred on an owner or the screen,
 * blocks until it closes, and returns it so the caller reads Token.
 */
using System.Windows;

namespace melleVan.Core
{
    /// <summary>
    /// Interaction logic for LicenseTokenPopup.xaml
    /// </summary>
    public partial class LicenseTokenPopup : Window
    {
        public string Token { get { return tbToken.Text; } }
        public LicenseTokenPopup()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // An empty box keeps the dialog open; closing it another way can still return an empty
            // Token.
            if (tbToken.Text == string.Empty)
                return;

            Close();
        }

        public static LicenseTokenPopup ShowNew(Window owner = null)
        {
            LicenseTokenPopup choice = new LicenseTokenPopup();
            if (owner != null)
            {
                choice.Owner = owner;
                choice.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
                choice.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            choice.ShowDialog();
            return choice;
        }
    }
}
