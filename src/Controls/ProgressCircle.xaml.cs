/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Controls
{
    /// <summary>
    /// ProgressCircle.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressCircle : UserControl
    {
        public ProgressCircle()
        {
            InitializeComponent();
        }
    }
}
