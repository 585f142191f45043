/*
 * A text of a configuration page that can be clicked: it reports its entry to the page's handler.
 * Only while CanClick is set does it react, underlining itself under the mouse.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using melleVan.Core.ConfigWS;

namespace melleVan.Controls
{
    public class ConfigNGClickable : TextBlock
    {
        private readonly ConfigWSEntry m_entry;
        private readonly ConfigNGElementClicked m_clickCB;

        public ConfigNGClickable(string text, ConfigNGElementClicked clickCB)
            : this(null, text, clickCB)
        {
        }

        public ConfigNGClickable(ConfigWSEntry entry, string text, ConfigNGElementClicked clickCB)
        {
            m_entry = entry;
            m_clickCB = clickCB;
            Text = text;
            Margin = new Thickness(2);
            CanClick = true;
        }

        public bool CanClick { get; set; }

        /// <summary>
        /// Whether the entry may be used now: it is not disabled.
        /// </summary>
        public bool CheckActive()
        {
            return m_entry == null || !m_entry.Disabled;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (!CanClick) return;
            Cursor = Cursors.Hand;
            TextDecorations = System.Windows.TextDecorations.Underline;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Cursor = null;
            TextDecorations = null;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (CanClick && IsEnabled && m_clickCB != null)
            {
                e.Handled = true;
                m_clickCB(m_entry);
            }
        }
    }
}
