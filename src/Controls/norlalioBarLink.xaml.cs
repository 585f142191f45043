/*
 * Code-behind for a UserControl that loads its XAML and then collapses the m_img element.
 */
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Controls
{
    /// <summary>
    /// Interaction logic for norlalioBarLink.xaml
    /// </summary>
    public partial class norlalioBarLink : UserControl
    {
        public norlalioBarLink()
        {
            InitializeComponent();
            m_img.Visibility = Visibility.Collapsed;
        }
    }
}
