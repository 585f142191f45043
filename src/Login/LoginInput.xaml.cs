/*
 * Provides the login form: a server combobox, user name and password fields, three mode radio
 * buttons, and a login button that raises LoginPressed with a LoginEventArgs snapshot of the
 * fields. Every mode change, whether set from code or picked by radio button, runs OnModeChanged,
 * which syncs the radios and refills the server list from RecentSessions for that mode. The public
 * text setters are queued on the dispatcher, while SetKeyboardFocus is queued at the lower Input
 * priority so that it sees those values. During a connection attempt, SetConnectingStatus locks
 * the inputs and turns the button into Cancel.
 */
using melleVan.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Security.Policy;

namespace melleVan.Login
{
    public delegate void LoginButtonPressedHandler(object sender, LoginEventArgs args);

    public class LoginEventArgs : EventArgs
    {
        /// <summary>
        /// Values are copied when the login is raised; the password is held as plain text.
        /// </summary>
        public string IPAddress;
        public string Username;
        public string Password;
        public SessionMode Mode;

        public LoginEventArgs(string ipAddress, string username, string password, SessionMode mode)
        {
            this.IPAddress = ipAddress;
            this.Username = username;
            this.Password = password;
            this.Mode = mode;
        }
    }

    /// <summary>
    /// Interaktionslogik für LoginInput.xaml
    /// </summary>
    public partial class LoginInput : UserControl
    {
        /// <summary>
        /// The getter reads the combobox text at once, but the setter only queues the change, so
        /// reading right after setting still returns the old text; Username and Password behave the
        /// same way.
        /// </summary>
        public string IPAddress
        {
            get
            {
                return this.m_textIP.Text;
            }
            set
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.m_textIP.Text = value;
                }));
            }
        }

        public string Username
        {
            get
            {
                return this.m_textUsername.Text;
            }
            set
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.m_textUsername.Text = value;
                }));
            }
        }

        public string Password
        {
            get
            {
                return this.m_textPassword.Password;
            }
            set
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.m_textPassword.Password = value;
                }));
            }
        }

        private bool m_capsWarning;
        public bool CapsLockWarning
        {
            get { return m_capsWarning; }
            set
            {
                // The image is only touched when the value changes. Hidden rather than Collapsed
                // keeps its layout space when the warning goes away.
                if (value != m_capsWarning)
                {
                    if (value)
                        m_imgCapsLockWarning.Visibility = Visibility.Visible;
                    else
                        m_imgCapsLockWarning.Visibility = Visibility.Hidden;
                }

                m_capsWarning = value;
            }
        }

        private SessionMode m_mode;
        public SessionMode Mode
        {
            get { return m_mode; }
            // Setting this always runs OnModeChanged, which syncs the radios and reloads the
            // recent server list.
            set
            {
                m_mode = value;
                OnModeChanged();
            }
        }

        public event LoginButtonPressedHandler LoginPressed = null;

        public LoginInput()
        {
            InitializeComponent();
            // The tooltip text is set in code rather than taken from a resource.
            ToolTip toolTip = new ToolTip();
            toolTip.Content = "Caps lock is on.";
            m_imgCapsLockWarning.ToolTip = toolTip;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Runs once the control is initialized, so the radios and server list match whatever
            // Mode was set before that point.
            OnModeChanged();
        }

        private void OnModeChanged()
        {
            // set to correct radio button
            if (ModeRadioButtonsExistent())
            {
                this.m_modeBoxRadio.IsChecked = (Mode == SessionMode.Box);
                // The CC radio is checked for every mode that SessionFrame.IsCC accepts, while
                // choosing that radio by hand always stores SessionMode.CC.
                this.m_modeCCRadio.IsChecked = SessionFrame.IsCC(Mode);
                this.m_modeSshRadio.IsChecked = (Mode == SessionMode.SSH);
            }

            FillRecentCombobox();
        }

        private void FillRecentCombobox()
        {
            // Before the combobox is initialized, the refill is skipped entirely.
            if (m_textIP == null || !m_textIP.IsInitialized) return;

            string currentIpText = m_textIP.Text;

            // The typed text is saved before ItemsSource is replaced and is restored afterwards if
            // it was not empty.
            m_textIP.ItemsSource = RecentSessions.Instance.GetUpdatedListForMode(Mode);

            if (currentIpText.Length > 0)
            {
                m_textIP.Text = currentIpText;
                return;
            }

            // With empty text and a non-empty list, the first recent session's Server fills the
            // field; every item is expected to be a SessionInformation.
            if (m_textIP.Items.Count < 1)
                return;

            m_textIP.Text = ((SessionInformation)m_textIP.Items[0]).Server;
        }



        private void Login_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber nothing happens, not even trimming.
            if (LoginPressed == null)
                return;

            // Trimming writes Text directly instead of using the queued IPAddress setter, so the
            // trimmed value is what the getter reads on the next line.
            TrimHostdata();

            LoginPressed.Invoke(this, new LoginEventArgs(IPAddress, Username, Password, Mode));
        }

        private void TrimHostdata()
        {
            m_textIP.Text = m_textIP.Text.Trim();
        }

        private void ModeButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checks the radios in order and writes the field directly; if none is checked, the
            // mode stays as it was.
            if (m_modeBoxRadio.IsChecked.Value)
                m_mode = SessionMode.Box;
            else if (m_modeCCRadio.IsChecked.Value)
                m_mode = SessionMode.CC;
            else if (m_modeSshRadio.IsChecked.Value)
                m_mode = SessionMode.SSH;

            // The field write plus this call have the same effect as going through the Mode
            // setter.
            OnModeChanged();
            SetKeyboardFocus();
        }

        private void LoginControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter anywhere in the control starts the login; Login_Click ignores its null
            // arguments.
            if (e.Key == Key.Enter)
                Login_Click(null, null);
        }

        private bool ModeRadioButtonsExistent()
        {
            return ControlExistent(m_modeBoxRadio)
                     && ControlExistent(m_modeCCRadio)
                     && ControlExistent(m_modeSshRadio);
        }
        private bool ControlExistent(Control control)
        {
            return (control != null && control.IsInitialized);
        }

        public void SetConnectingStatus(bool connecting)
        {
            // FindResource throws if loginString is not found in scope. The login button itself
            // stays enabled while the inputs are locked.
            this.m_btnLogin.Content = connecting ? "Cancel" : this.FindResource("loginString");
            this.m_modeBoxRadio.IsEnabled = !connecting;
            this.m_modeCCRadio.IsEnabled = !connecting;
            this.m_modeSshRadio.IsEnabled = !connecting;
            this.m_textIP.IsEnabled = !connecting;
            this.m_textPassword.IsEnabled = !connecting;
            this.m_textUsername.IsEnabled = !connecting;
        }

        public void SetKeyboardFocus()
        {
            // Input priority is lower than the default Normal priority used by the queued setters,
            // so pending server, user and mode changes are applied before the empty checks run.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                // Focus goes to the first empty field, in the order server, user name, password.
                if(IPAddress.Length <= 0)
                {
                    // set focus to IP Adress
                    Keyboard.Focus(this.m_textIP);
                }
                else if(Username.Length <= 0)
                {
                    // set focus to Username
                    Keyboard.Focus(this.m_textUsername);
                    this.m_textUsername.SelectAll();
                }
                else
                {
                    // set focus to password
                    Keyboard.Focus(this.m_textPassword);
                    this.m_textPassword.SelectAll();
                }
            }));
        }

        private void Username_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting everything on focus lets typing replace the previous user name.
            SelectUsernameString();
        }

        private void m_textUsername_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The first click only focuses the box and is swallowed, so the selection made on
            // focus is not replaced by a caret placed by that click.
            if (!m_textUsername.IsFocused)
            {
                m_textUsername.Focus();
                e.Handled = true;
            }
        }

        void SelectUsernameString()
        {
            m_textUsername.SelectAll();
        }

        private void Password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.CapsLock)
            {
                // While typing in the password box, only the Caps Lock key itself triggers a
                // recheck.
                UpdateCapsWarningVisibility();
            }
        }

        private void UpdateCapsWarningVisibility()
        {
            CapsLockWarning = Keyboard.IsKeyToggled(Key.CapsLock);
        }

        private void Password_GotFocus(object sender, RoutedEventArgs e)
        {
            // Entering the password box shows the warning if Caps Lock is already on; leaving the
            // box always hides it.
            UpdateCapsWarningVisibility();
        }

        private void Password_LostFocus(object sender, RoutedEventArgs e)
        {
            CapsLockWarning = false;
        }
    }
}
