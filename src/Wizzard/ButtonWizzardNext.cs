/*
 * Wizard button that switches between three looks, Next, Finish and Skip, each with its own
 * caption, gradient and text colour. The public setters change the look only when the state
 * actually changes. UpdateButtonState records the new state last, so IsNext always matches what is
 * shown.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace melleVan.Wizzard
{
    /// <summary>
    /// Interaktionslogik für ButtonWizzardNext.xaml
    /// </summary>
    public partial class ButtonWizzardNext : Button
    {
        /// <summary>
        /// Starts as Next, set by the constructor.
        /// </summary>
        private ButtonState m_currentState;

        public ButtonWizzardNext()
        {
            InitializeComponent();
            this.UpdateButtonState(ButtonState.Next);
        }

        public bool IsNext
        {
            get
            {
                // Finish and Skip both count as not Next.
                if (m_currentState == ButtonState.Next) return true;
                else return false;
            }
        }

        public void SetFinish()
        {
            if (m_currentState != ButtonState.Finish)
            {
                this.UpdateButtonState(ButtonState.Finish);
            }
        }

        public void SetNext()
        {
            if (m_currentState!=ButtonState.Next)
            {
                this.UpdateButtonState(ButtonState.Next);
            }
        }

        public void SetSkip()
        {
            if (m_currentState != ButtonState.Skip)
            {
                this.UpdateButtonState(ButtonState.Skip);
            }
        }

        private void UpdateButtonState(ButtonState state)
        {
            // Next and Finish share the gradient and white text and differ only in caption.
            if (state == ButtonState.Next || state == ButtonState.Finish)
            {
                //content
                if(state == ButtonState.Next)
                    this.Content = "Next";
                else
                    this.Content = "Finish";
                //gradients
                m_GradientStop0.Color = Color.FromArgb(0xFF, 0x95, 0xE0, 0xFF);
                m_GradientStop1.Color = Color.FromArgb(0xFF, 0x0B, 0x6D, 0xFF);
                //Text
                this.Foreground = new SolidColorBrush(Colors.White);
            }
            if (state == ButtonState.Skip)
            {
                //content
                this.Content = "Skip >>";
                //gradients
                m_GradientStop0.Color = Color.FromArgb(0xFF, 0xFF, 0xE0, 0x95);
                m_GradientStop1.Color = Color.FromArgb(0xFF, 0xFF, 0x6D, 0x0B);
                //Text
                this.Foreground = new SolidColorBrush(Colors.Black);

                // A focused button gives up focus when it turns into Skip, clearing both its focus
                // scope's focused element and keyboard focus.
                if(this.IsFocused)
                {
                    var scope = System.Windows.Input.FocusManager.GetFocusScope(this);
                    System.Windows.Input.FocusManager.SetFocusedElement(scope, null);
                    System.Windows.Input.Keyboard.Focus(null);
                }
            }
            m_currentState = state;
        }
    }
}
