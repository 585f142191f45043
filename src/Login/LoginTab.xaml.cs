/*
 * Combines a LoginInput and a FavouritesList into one tab and passes values between them. The
 * constructor registers the tab as the list's ParentLogin, so choosing a favourite calls SetIP,
 * SetModeInput and SetUserName here. It also re-raises the input's LoginPressed with this tab as
 * sender. The IP, user, password and mode setters queue the change on the dispatcher before
 * handing it to LoginInput, whose own text setters queue it once more, so the value lands after
 * two dispatcher passes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using melleVan.Core;

namespace melleVan.Login
{
    /// <summary>
    /// Interaktionslogik für LoginTab.xaml
    /// </summary>
    public partial class LoginTab : UserControl
    {
        public string IPAddress
        {
            get
            {
                return this.m_loginInput.IPAddress;
            }
            set
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.m_loginInput.IPAddress = value;
                }));
            }
        }

        public string Username
        {
            get
            {
                return this.m_loginInput.Username;
            }
            set
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.m_loginInput.Username = value;
                }));
            }
        }

        public string Password
        {
            get
            {
                return this.m_loginInput.Password;
            }
            set
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.m_loginInput.Password = value;
                }));
            }
        }

        public SessionMode Mode
        {
            get
            {
                return this.m_loginInput.Mode;
            }
            set
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.m_loginInput.Mode = value;
                }));
            }
        }

        private bool m_autoExpand = true;
        public bool AutoExpand
        {
            get { return m_autoExpand; }
            set
            {
                m_autoExpand = value;
                UpdateExpand();
            }
        }

        /// <summary>
        /// Turning auto-expand off disables the splitter and collapses the favourites list. Turning
        /// it on only re-enables the splitter and leaves the list's visibility as it is.
        /// </summary>
        public void UpdateExpand()
        {
            if (m_autoExpand)
                this.m_splitter.IsEnabled = true;
            else
            {
                this.m_splitter.IsEnabled = false;
                m_favouriteList.Visibility = Visibility.Collapsed;
            }
        }

        public FavouritesList FavouriteList { get { return this.m_favouriteList; } }

        public event LoginButtonPressedHandler LoginPressed = null;

        public LoginTab()
        {
            InitializeComponent();

            // Must happen after InitializeComponent, because the list exists only once the markup
            // is loaded.
            FavouriteList.ParentLogin = this;
            m_loginInput.LoginPressed += m_loginInput_LoginPressed;
        }

        void m_loginInput_LoginPressed(object sender, LoginEventArgs args)
        {
            // The input's arguments are passed on unchanged; only the sender becomes this tab.
            if (LoginPressed != null)
                LoginPressed.Invoke(this, args);
        }

        public void SetConnectingStatus(bool connecting)
        {
            this.m_loginInput.SetConnectingStatus(connecting);
        }

        public void SetKeyboardFocus()
        {
            this.m_loginInput.SetKeyboardFocus();
        }
        public void SetIP(string ip)
        {
            IPAddress = ip;
        }
        public void SetModeInput(SessionMode mode)
        {
            // Mode is only queued here, but the list reload below runs at once, before the new
            // mode reaches the input.
            Mode = mode;
            OnModeChanged();
        }
        public void SetUserName(string user)
        {
            Username = user;
        }

        private void OnModeChanged()
        {
            // Rebuilds every favourite group from RecentSessions, so entry controls created before
            // this call are replaced.
            m_favouriteList.LoadRecentListEntries();
        }
    }
}
