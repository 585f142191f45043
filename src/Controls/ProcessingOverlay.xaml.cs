/*
 * A borderless, topmost window with a progress circle that centres itself on the point supplied by
 * the application instance.
 */
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Controls
{
    public partial class ProcessingOverlay : Window
    {

        public ProcessingOverlay()
        {
            InitializeComponent();

            Topmost = true;
        }

        public void CenterWindow()
        {
            System.Windows.Point center = App.Instance.getCenter();
            Left = center.X - Width / 2;
            Top = center.Y - Height / 2;
        }
    }
}
