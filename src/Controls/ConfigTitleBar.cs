/*
 * The title bar over a configuration page shown by the configuration tab, with the buttons that
 * end the page: OK keeps what was entered, Cancel drops it.
 */
using System.Windows;
using System.Windows.Controls;

namespace melleVan.Controls
{
    public class ConfigTitleBar : DockPanel
    {
        public enum CNGButtonID
        {
            Ok,
            Cancel
        }

        private readonly TextBlock m_title = new TextBlock();

        public event ConfigNGTitleBarButtonClick ButtonClick;

        public ConfigTitleBar()
        {
            Margin = new Thickness(4);
            AddButton("Cancel", CNGButtonID.Cancel);
            AddButton("OK", CNGButtonID.Ok);
            m_title.FontSize = 16;
            m_title.VerticalAlignment = VerticalAlignment.Center;
            Children.Add(m_title);
        }

        public string Title
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        private void AddButton(string text, CNGButtonID id)
        {
            Button button = new Button { Content = text, MinWidth = 75, Margin = new Thickness(4, 0, 0, 0) };
            button.Click += delegate { if (ButtonClick != null) ButtonClick(id); };
            SetDock(button, Dock.Right);
            Children.Add(button);
        }
    }
}
