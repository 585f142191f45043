/*
 * Collects a name, IP, group and description. If any field is empty it shows a message and stays
 * open. When all are set, it stores them under the name in the "boxmap" settings and closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Controls
{
    /// <summary>
    /// Interaction logic for AddGroupDialog.xaml
    /// </summary>
    public partial class AddGroupDialog : Window
    {
        public AddGroupDialog()
        {
            InitializeComponent();
        }

        private void m_ok_Click(object sender, RoutedEventArgs e)
        {
            // Fields are checked in display order, and only the first empty one is reported.
            if (m_name.Text == string.Empty)
            {
                App.MessageBox("Name is not set!");
            }
            else if (m_ip.Text == string.Empty)
            {
                App.MessageBox("IP is not set!");
            }
            else if (m_group.Text == string.Empty)
            {
                App.MessageBox("Group is not set!");
            }
            else if (m_desc.Text == string.Empty)
            {
                App.MessageBox("Desc is not set!");
            }
            else
            {
                string val = string.Format("{0}|{1}|{2}|", m_ip.Text, m_group.Text, m_desc.Text);
                melleVan.Core.AppSettings.write<string>("boxmap", m_name.Text, val);
                this.Close();
            }
        }

        private void m_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
