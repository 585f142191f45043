/*
 * Marks one map point with a small black dot; setPosition offsets by half its width and its full
 * height so the bottom-centre lands on the point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace melleVan.Controls
{
    /// <summary>
    /// Interaction logic for MapPin.xaml
    /// </summary>
    public partial class MapPin : UserControl
    {
        public MapPin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Before the first layout the actual size is 0, so the top-left lands on pt.
        /// </summary>
        public void setPosition(Point pt) 
        {
            Point ptNew = pt;

            ptNew.X -= this.ActualWidth / 2;
            ptNew.Y -= this.ActualHeight;
            
            Canvas.SetLeft(this, ptNew.X);
            Canvas.SetTop(this, ptNew.Y);
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
