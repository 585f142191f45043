/*
 * Shows a modal choice between CIDR and another netmask notation, swaps an image and explanatory
 * text to match the combo box, and on OK stores the choice under "Netmask_Notation" in
 * AppSettings. Callers should check IsCanceled after the window closes before reading IsCIDR.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace melleVan.Controls
{
    /// <summary>
    /// Interaction logic for SelectNetmaskDialog.xaml
    /// </summary>
    public partial class SelectNetmaskDialog : Window
    {
        private bool m_IsCIDR = false; //notation to display a netmask
        /// <summary>
        /// Starts true, so closing the window with X leaves the dialog marked as canceled.
        /// </summary>
        private bool m_canceled = true; //flag that dialog was cancel (X or Cancel) so main application knowns vars are not filled

        #region properties
        public bool IsCanceled
        {
            get { return m_canceled; }
        }
        public bool IsCIDR
        {
            // Index 0 means CIDR and index 1 the other notation; the direct handler call refreshes
            // the visuals even when the index did not change.
            set { 
                m_IsCIDR = value;
                if (m_combo != null)
                {
                    if (m_IsCIDR)
                        m_combo.SelectedIndex = 0;
                    else
                        m_combo.SelectedIndex = 1;
                    ComboBox_SelectionChanged(null, null);
                }
            }
            get { return m_IsCIDR; }
        }
        #endregion properties

        public SelectNetmaskDialog()
        {
            InitializeComponent();
            m_Apply.Focus();
            this.KeyDown +=new KeyEventHandler(SelectNetmaskDialog_KeyDown);

            // Syncs the image and texts with the combo box's initial selection.
            this.ComboBox_SelectionChanged(null, null);
        }

        void SelectNetmaskDialog_KeyDown(object sender, KeyEventArgs e)
        {
            // Return takes the same path as OK, so it saves the setting and closes.
            if (e.Key == Key.Return)
                this.Button_Click(this, null);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler can be reached before m_image exists, so it does nothing then.
            if (m_image == null)
                return;

            // Reset on every call because index 1 lowers it to 80.
            m_image.MaxHeight = 140;

            if (m_combo.SelectedIndex == 1)
            {
                m_image.Source = new BitmapImage(new Uri("pack://application:,,,/ngadminX;component/Images/sign_warning.png"));
                m_image.MaxHeight = 80;
                m_CIDRText.Visibility = System.Windows.Visibility.Hidden;
                m_NORLALIOText.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                m_image.Source = new BitmapImage(new Uri("pack://application:,,,/ngadminX;component/Images/CorporateIdentity/MainBackround.png"));
                m_CIDRText.Visibility = System.Windows.Visibility.Visible;
                m_NORLALIOText.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Any index other than 0 is treated as the non-CIDR notation.
            if(m_combo.SelectedIndex == 0)
                m_IsCIDR = true;
            else
                m_IsCIDR = false;

            if (!m_IsCIDR)
                melleVan.Core.AppSettings.write("", "Netmask_Notation", "norlalio");
            else
                melleVan.Core.AppSettings.write("", "Netmask_Notation", "CIDR");

            // Only this path clears the flag.
            m_canceled = false; //OK clicked - fill vars in main application
            this.Close();
        }

        private void m_Cancel_Click(object sender, RoutedEventArgs e)
        {
            m_canceled = true;
            this.Close();
        }
    }
}
