/*
 * A button that is only a picture: one for its normal look, one while pressed, one while the mouse
 * is over it. The pictures are given as resource paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace melleVan.Controls
{
    public class ImageButton : Button
    {
        /// <summary>
        /// A single Image is the button's whole content; only its Source changes between states.
        /// </summary>
        private readonly Image m_image = new Image();
        private string m_imageNormal;
        private string m_imagePressed;
        private string m_imageHover;

        public ImageButton()
        {
            Content = m_image;
            Background = System.Windows.Media.Brushes.Transparent;
            BorderThickness = new Thickness(0);
            Padding = new Thickness(0);
        }

        public string ImageNormal
        {
            get { return m_imageNormal; }
            // Each setter redraws at once, so paths can be set in any order and the picture still
            // matches the current state.
            set { m_imageNormal = value; UpdateImage(); }
        }

        public string ImagePressed
        {
            get { return m_imagePressed; }
            set { m_imagePressed = value; UpdateImage(); }
        }

        public string ImageHover
        {
            get { return m_imageHover; }
            set { m_imageHover = value; UpdateImage(); }
        }

        /// <summary>
        /// The pressed, enter and leave overrides all call the same refresh, so every state change
        /// picks the picture anew from the three paths.
        /// </summary>
        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            UpdateImage();
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateImage();
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateImage();
        }

        private void UpdateImage()
        {
            // Pressed wins over hover, and hover over normal. A state whose path is null or empty
            // shows no picture rather than falling back, so hovering while ImageHover is unset
            // leaves the button blank.
            string path = IsPressed ? m_imagePressed : (IsMouseOver ? m_imageHover : m_imageNormal);
            // A new bitmap is loaded from the path on every refresh.
            m_image.Source = string.IsNullOrEmpty(path) ? null : new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
        }
    }
}
