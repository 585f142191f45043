/*
 * Status-bar indicator that shows a warning icon, text and tooltip, with a background chosen by
 * severity: hidden, plain, steady yellow, or a looping orange or red blink. The constructor builds
 * one Storyboard whose only ColorAnimation targets the inner item's background brush color.
 * SetWarning reconfigures and restarts that storyboard on each call. SetWarning can be called from
 * any thread because it marshals its work onto the control's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Threading;

namespace melleVan.Controls {
    /// <summary>
    /// StatusBarGenWarning.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusBarGenWarning : UserControl {

        public enum WarningState {
            Off,
            Low,
            Yellow,
            Orange,
            Red
        }
        private Storyboard m_storyBlinkResourceWarning;
        private ColorAnimation m_blinkAnim;
        private ImageSource m_imageSource;
        private string m_text;
        private string m_toolTip;

        public StatusBarGenWarning() {
            InitializeComponent();

            // The Storyboard resolves its target by name within this control, so the inner item
            // must be registered in this control's name scope before Begin(this) runs.
            this.RegisterName(m_Warning.Name, m_Warning);

            m_blinkAnim = new ColorAnimation();
            m_blinkAnim.From = Colors.Transparent;
            m_blinkAnim.RepeatBehavior = RepeatBehavior.Forever;
            m_storyBlinkResourceWarning = new Storyboard();
            Storyboard.SetTargetName(m_blinkAnim, m_Warning.Name);
            // The path animates the Color of the brush in Background, so that property must hold a
            // SolidColorBrush when a blink starts.
            Storyboard.SetTargetProperty(m_blinkAnim, new PropertyPath("(StatusBarItem.Background).(SolidColorBrush.Color)"));
            m_storyBlinkResourceWarning.Children.Add(m_blinkAnim);
        }

        public void SetWarning(WarningState state, ImageSource image, string text, string toolTip) {
            // Invoke runs synchronously on the UI thread, so the caller waits until the display
            // has been updated.
            m_Warning.Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(delegate {
                // Stopping first ends any blink left from the previous state. Stop(this) has an
                // effect because each Begin passes isControllable as true.
                m_storyBlinkResourceWarning.Stop(this);
                switch (state) {
                    case WarningState.Off:
                        showWarning(false);
                        m_Warning.ToolTip = null;
                        // Returning here hides the control and leaves the image and text from the
                        // last shown state as they were.
                        return;
                    case WarningState.Low:
                        m_Warning.Background = new SolidColorBrush(Colors.Transparent);
                        showWarning(true);
                        break;
                    case WarningState.Yellow:
                        m_Warning.Background = new SolidColorBrush(Colors.Yellow);
                        showWarning(true);
                        break;
                    case WarningState.Orange:
                        m_blinkAnim.To = Colors.Orange;
                        m_blinkAnim.Duration = new Duration(TimeSpan.FromSeconds(1.0));
                        // The colour fades to orange over one second and back over one second,
                        // giving a two-second pulse.
                        m_blinkAnim.AutoReverse = true;
                        m_storyBlinkResourceWarning.Begin(this, true);
                        showWarning(true);
                        break;
                    case WarningState.Red:
                        showWarning(true);
                        m_blinkAnim.To = Colors.Red;
                        m_blinkAnim.Duration = new Duration(TimeSpan.FromMilliseconds(500));
                        // Without AutoReverse, each 500 ms cycle fades from transparent to red and
                        // then jumps back, a faster flash than the orange state.
                        m_blinkAnim.AutoReverse = false;
                        m_storyBlinkResourceWarning.Begin(this, true);
                        break;
                }
                if (image == null) {
                    m_Image.Visibility = Visibility.Collapsed;
                } else {
                    m_Image.Visibility = Visibility.Visible;
                    m_Image.Source = image;
                }
                m_Text.Text = text;
                m_Warning.ToolTip = toolTip;
            }));
        }

        protected void showWarning(bool visible) {
            if (visible) {
                this.Visibility = Visibility.Visible;
                m_Warning.Visibility = Visibility.Visible;
            } else if (!visible) {
                this.Visibility = Visibility.Collapsed;
                m_Warning.Visibility = Visibility.Collapsed;
            }
        }
    }
}
