/*
 * The frame of a configuration section: a group box whose header can carry an image before the
 * section's name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace melleVan.Controls
{
    public class FancyGroupBox : GroupBox
    {
        private string m_headerImage;

        public FancyGroupBox()
        {
            Margin = new Thickness(4);
            Padding = new Thickness(4);
        }

        /// <summary>
        /// Resource path of the image shown before the header text.
        /// </summary>
        public string HeaderImage
        {
            get { return m_headerImage; }
            set
            {
                m_headerImage = value;
                StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
                header.Children.Add(new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0), Source = new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute)) });
                header.Children.Add(new TextBlock { Text = Header as string });
                Header = header;
            }
        }
    }
}
