/*
 * The message beside a wizard input: an error in red, or a warning in orange. It hides itself
 * while it has no text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace melleVan.Wizzard
{
    public class ErrorBox : UserControl
    {
        public enum Severity
        {
            Error,
            Warning
        }

        private readonly TextBlock m_text = new TextBlock();
        private Severity m_severity;

        public ErrorBox()
        {
            m_text.TextWrapping = TextWrapping.Wrap;
            m_text.VerticalAlignment = VerticalAlignment.Center;
            Content = m_text;
            SeverityLevel = Severity.Error;
            Visibility = Visibility.Collapsed;
        }

        public string ErrorText
        {
            get { return m_text.Text; }
            set
            {
                m_text.Text = value ?? string.Empty;
                Visibility = m_text.Text.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
                // A cleared box is an error box again for the next message.
                if (m_text.Text.Length == 0) SeverityLevel = Severity.Error;
            }
        }

        public Severity SeverityLevel
        {
            get { return m_severity; }
            set
            {
                m_severity = value;
                m_text.Foreground = value == Severity.Warning ? Brushes.DarkOrange : Brushes.Red;
            }
        }
    }
}
