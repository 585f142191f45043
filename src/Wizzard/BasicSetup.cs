/*
 * Wizard page that collects the admin password, time zone, an optional DNS server and, when
 * enabled, a management address, netmask and gateway, and turns them into configuration commands.
 * Nearly every input change calls Verify. Verify re-runs every field check, shows or hides the
 * matching error boxes, copies accepted values into the m_ fields and returns whether Next may be
 * enabled. GetConfig and GetSummary then read mostly those cached fields, so they reflect the last
 * successful checks rather than the live controls. The wizard supplies forceNetChange to lock the
 * address section on, and it receives the reconnect address and password from Verify.
 */
using melleVan.Core;
using melleVan.Validation;
using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace melleVan.Wizzard
{
    public partial class BasicSetup : WizardPageBase
    {


        public BasicSetup(bool pwdMandatory)
        {
            
            InitializeComponent();
            m_brush = new SolidColorBrush(Colors.White);
            
            // Checked and Unchecked share one handler, which reads IsChecked itself instead of
            // relying on which event fired.
            chkChangePwd.Unchecked += chkChangePwd_OnChange;
            chkChangePwd.Checked += chkChangePwd_OnChange;
            chkChangePwd.IsChecked = pwdMandatory;
            // Called directly because assigning IsChecked raises no event when the value does not
            // change, yet the password boxes must still be enabled or disabled to match; the
            // handler skips Verify while TheWizard is null.
            chkChangePwd_OnChange(null, new RoutedEventArgs());
            // A mandatory password keeps the section checked, and hiding the checkbox means it
            // cannot be turned off.
            if(pwdMandatory) chkChangePwd.Visibility = Visibility.Hidden;
            txtNewPwd.PasswordChanged += txtPasswordChanged;
            txtConPwd.PasswordChanged += txtPasswordChanged;

            txtMIP.TextChanged += txtMIP_TextChanged;
            chkChangeIP.Checked += chkChangeIP_Checked;
            chkChangeIP.Unchecked += chkChangeIP_Unchecked;
            chkChangeIP.IsChecked = false;
            // Called directly for the same reason as the password handler, so the address, gateway
            // and netmask inputs start disabled.
            chkChangeIP_Unchecked(null, new RoutedEventArgs());

            // Index 0 of both combo boxes holds this placeholder, which TimeZoneOk and BMOk reject
            // by requiring an index of at least 1.
            string NotSelected = "<Please select>";
            cbTimezones.Items.Add(NotSelected);
            StringBuilder sb = new StringBuilder(8192);
            // The native call fills the buffer with zone names separated by '|', limited by the
            // 8192-character capacity passed in; empty entries from doubled or trailing separators
            // are dropped below.
            norraTec.getTimezones(sb, sb.Capacity);
            string[] zones = sb.ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // Invoke runs the delegate synchronously on this page's dispatcher, so all zones are
            // listed before the constructor continues.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Controls.VoidDelegate(() =>
            {
                for (int i = 0; i < zones.Length; i++)
                {
                    cbTimezones.Items.Add(zones[i]);
                }
            }));

            cbNetmask.Items.Add(NotSelected);
            // Item i is the i-bit prefix for i from 1 to 32, so SelectedIndex equals the prefix
            // length; the IPNetwork on address 0 is built only to render the dotted mask for the
            // label.
            for (int i = 1; i < 33; i++)
            {
                IPNetwork n = new IPNetwork(IPAddress.Any, (byte)i);
                cbNetmask.Items.Add(string.Format("{0}-Bit / {1}", i, n.Netmask));
            }
            // First-time selection of the placeholders is left to Enter.
            m_initialized = false;
        }

        private bool m_changeIP;
        private bool m_changePwd;

        /// <summary>
        /// The value fields below change only when their check accepts input; a failing check
        /// leaves the previous value in place.
        /// </summary>
        private string m_password;
        private string m_timeZone;
        private string m_ip;
        private string m_dns;
        private string m_defaultGW;
        /// <summary>
        /// Holds 32 minus the selected prefix length, e.g. 8 for a 24-bit choice; GetSummary
        /// converts it back.
        /// </summary>
        private int m_bitMask;
        /// <summary>
        /// Single brush reused by txtPasswordChanged, which only changes its colour.
        /// </summary>
        private SolidColorBrush m_brush;
        /// <summary>
        /// False until the first Enter selects the placeholders and applies forceNetChange.
        /// </summary>
        private bool m_initialized;
        /// <summary>
        /// Controls the DNS row height, the DNS check and the dns command.
        /// </summary>
        private bool m_enableDNSConfig;


        public override void Enter()
        {
            base.Enter();
            // Set on every entry, so the DNS row is always shown when the page is entered.
            m_enableDNSConfig = true;

            // The first entry resets both combo boxes to the placeholder and sets the address
            // checkbox from forceNetChange.
            if (!m_initialized)
            {
                cbNetmask.SelectedItem = cbNetmask.Items[0];
                cbTimezones.SelectedItem = cbTimezones.Items[0];

                if (TheWizard.GetData<bool>("forceNetChange"))
                {
                    chkChangeIP.IsChecked = true;
                    chkChangeIP.Visibility = Visibility.Collapsed;
                    m_changeIP = true;
                }
                else
                {
                    chkChangeIP.IsChecked = false;
                    chkChangeIP.Visibility = Visibility.Visible;
                    m_changeIP = false;
                }
                m_initialized = true;
            }

            else if (TheWizard.GetData<bool>("forceNetChange"))
            {
                // On later entries a forced change locks the section on again.
                chkChangeIP.IsChecked = true;
                chkChangeIP.Visibility = Visibility.Collapsed;
                m_changeIP = true;
            }
            else
            {
                // Without forcing, the user's earlier choice is kept and only the checkbox is
                // shown again.
                chkChangeIP.Visibility = Visibility.Visible;
            }

            if (m_enableDNSConfig)
            {
                // A row height of 0 would hide the DNS row without removing its controls.
                dnsRow.Height = new GridLength(22);
            }
            else
            {
                dnsRow.Height = new GridLength(0);
            }

            // Re-checks all fields so Next reflects values kept from an earlier visit.
            TheWizard.EnableNextButton(this.Verify());
        }

        public override void Exit()
        {
            base.Exit();
            TheWizard.SetBackButtonVisible(true);
        }

        /// <summary>
        /// Appends one command per line, each ending in a space and newline.
        /// </summary>
        public override void GetConfig(StringBuilder sb, ref bool reconnect)
        {
            string newPwd = txtNewPwd.Password;
            if (m_changePwd)
            {
                // Only the native hash of the live password text, written into a 128-character
                // buffer, goes into the command; the plain text is never appended.
                StringBuilder pwdHash = new StringBuilder(128);
                norraTec.HashPassword(newPwd, pwdHash, pwdHash.Capacity);
                sb.AppendFormat("wizard password {0} \n", pwdHash.ToString());
            }
            sb.AppendFormat("wizard timezone {0} \n", m_timeZone);
            // An empty m_dns means no DNS server, so no dns command is written.
            if(m_enableDNSConfig && m_dns != "") sb.AppendFormat("wizard dns {0} \n", m_dns);
            // m_bitMask is sent as stored, that is 32 minus the prefix length, after the address
            // and before the gateway.
            if (m_changeIP)
                sb.AppendFormat("wizard boxnet {0} {1} {2} \n", m_ip, m_bitMask, m_defaultGW);
        }

        #region Verification

        public override bool Verify()
        {
            // Each check runs even after an earlier one fails, so every error box is updated in
            // one pass.
            bool ret = true;
            if (!PasswordOk())
                ret = false;
            if (!TimeZoneOk())
                ret = false;
            if (!DNSOk())
                ret = false;
            if (m_changeIP)
            {
                if (!IPOk())
                    ret = false;
                if (!BMOk())
                    ret = false;
                if (!GWOk())
                    ret = false;
            }
            else
            {
                // With the address section off, its errors are cleared and hidden so stale
                // messages do not stay on screen.
                ebIP.ErrorText = "";
                ebIP.Visibility = Visibility.Hidden;
                ebBM.ErrorText = "";
                ebBM.Visibility = Visibility.Hidden;
                ebGW.ErrorText = "";
                ebGW.Visibility = Visibility.Hidden;
            }
            // Reports the accepted password on every run, and the address only while the address
            // section is on.
            TheWizard.SetReconnectIP(m_changeIP ? m_ip : null, m_password);
            // The non-short-circuit & always evaluates base.Verify() as well.
            return base.Verify() & ret;
        }

        private bool PasswordOk()
        {
            

            
            // With no change requested, m_password is cleared, so the summary and the reconnect
            // data carry an empty password.
            if(!m_changePwd)
            {
                ebNew.Visibility = Visibility.Hidden;
                ebCon.Visibility = Visibility.Hidden;
                m_password = "";
                return true;
            }
            else
            {
                var passWord = txtNewPwd.Password;
                var repeatWord = txtConPwd.Password;
                string errorString = string.Empty;

                // Encoding.ASCII turns each non-ASCII character into '?', so the round trip
                // differs from the input exactly when the input holds such a character.
                if (!(passWord.Length >= 1 && !passWord.Contains(" ")) || passWord != System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(passWord)))
                {
                    if (passWord != System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(passWord)))
                    {
                        errorString += "Password must only contain ASCII-Code characters\n";
                    }


                    if (passWord.Length < 1)
                    {
                        errorString += "Password must have at least 1 character\n";
                    }

                    if (passWord.Contains(" "))
                    {
                        errorString += "Password must not contain space\n";
                    }

                    // The outer condition guarantees at least one message was added, so there is
                    // always a final newline to drop; e.g. "a b" yields only the space message.
                    errorString = errorString.Substring(0, errorString.Length - 1);
                    ebNew.ErrorText = errorString;
                    ebCon.ErrorText = "";
                    ebCon.Visibility = Visibility.Hidden;
                    ebNew.Visibility = Visibility.Visible;

                    return false;
                }

                else if (passWord != repeatWord)
                {
                    // Reached only once length and character rules pass, so the mismatch message
                    // never appears alongside them.
                    errorString = "The passwords you entered did not match";
                    ebCon.ErrorText = errorString;
                    ebNew.ErrorText = "";
                    ebNew.Visibility = Visibility.Hidden;
                    ebCon.Visibility = Visibility.Visible;

                    return false;
                }
                else
                {
                    ebNew.Visibility = Visibility.Hidden;
                    ebCon.Visibility = Visibility.Hidden;
                    m_password = passWord;

                    return true;
                }
            }
        }


        private bool TimeZoneOk()
        {
            // SelectedIndex is -1 with no selection and 0 on the placeholder; both fail.
            int index = cbTimezones.SelectedIndex;
            if (index < 1)
            {
                ebTmzn.Visibility = Visibility.Visible;
                ebTmzn.ErrorText = "Please select a time zone";
                return false;
            }
            else
            {
                m_timeZone = cbTimezones.SelectedItem as string;
                ebTmzn.Visibility = Visibility.Hidden;
                ebTmzn.ErrorText = "";
                return true;
            }
        }

        private bool IPOk()
        {
            string ipAddr = txtMIP.Text;
            string err;
            if(!InputDataValidator.CheckIpAddress(ipAddr, false, out err))
            {
                ebIP.Visibility = Visibility.Visible;
                ebIP.ErrorText = err;
                return false;
            }
            else
            {
                m_ip = ipAddr;
                ebIP.Visibility = Visibility.Hidden;
                ebIP.ErrorText = "";
                // The reconnect address follows each newly accepted address right away.
                TheWizard.SetReconnectIP(ipAddr, m_password);
            }

            return true;
        }

        private bool BMOk()
        {
            int index = cbNetmask.SelectedIndex;
            if (index < 1)
            {
                ebBM.Visibility = Visibility.Visible;
                ebBM.ErrorText = "Please select a netmask";
                return false;
            }
            else
            {
                // Index equals prefix length, so a 24-bit choice stores 32-24 = 8.
                this.m_bitMask = 32-cbNetmask.SelectedIndex;
                ebBM.Visibility = Visibility.Hidden;
                ebBM.ErrorText = "";
                return true;
            }
        }

        private bool GWOk()
        {
            string ipAddr = txtGW.Text;
            IPNetwork net;
            try
            {
                string err;
                // A rejected address shows the validator's own message; the catch shows a fixed
                // message if validation throws.
                if (InputDataValidator.CheckIpAddress(ipAddr, false, out err))
                {

                    ebGW.Visibility = Visibility.Hidden;
                    ebGW.ErrorText = "";                
                    m_defaultGW = ipAddr;
                    TheWizard.SetData<string>("defaultGW", m_defaultGW);
                }
                else
                {
                    ebGW.Visibility = Visibility.Visible;
                    ebGW.ErrorText = err;
                    return false;
                }
            }
            catch (Exception)
            {
                ebGW.Visibility = Visibility.Visible;
                ebGW.ErrorText = "Not a valid gateway address";
                return false;
            }
            return true;
        }

        private bool DNSOk()
        {
            if (m_enableDNSConfig)
            {
                string ipAddr = txtDNS.Text;
                IPNetwork net;
                try
                {
                    string err;
                    // An empty field is accepted and stored as "", which GetConfig and GetSummary
                    // treat as no DNS server.
                    if (ipAddr == "" || InputDataValidator.CheckIpAddress(ipAddr, false, out err))
                    {
                        ebDNS.Visibility = Visibility.Hidden;
                        ebDNS.ErrorText = "";
                        m_dns = ipAddr;
                    }
                    else
                    {
                        ebDNS.Visibility = Visibility.Visible;
                        ebDNS.ErrorText = err;
                        return false;
                    }
                }
                catch (Exception)
                {
                    ebDNS.Visibility = Visibility.Visible;
                    ebDNS.ErrorText = "Not a valid gateway address";
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Events
        private void chkChangePwd_OnChange(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; null counts as unchecked.
            m_changePwd = chkChangePwd.IsChecked.HasValue && chkChangePwd.IsChecked.Value;
            this.txtNewPwd.IsEnabled = m_changePwd;
            this.txtConPwd.IsEnabled = m_changePwd;
            // Skipped while TheWizard is null.
            if (TheWizard != null) TheWizard.EnableNextButton(this.Verify());
        }

        private void txtPasswordChanged(object sender, RoutedEventArgs e)
        {
            string pwd = txtNewPwd.Password;
            StringBuilder sb = new StringBuilder(64);
            // Only the new password is rated; the confirmation box also raises this handler, but
            // its text is not read here.
            int ret = norraTec.getPasswordStrengthRate(pwd, sb, sb.Capacity);
            lblStrength.Text = sb.ToString();
            switch (ret)
            {
                default: m_brush.Color = Colors.Transparent; break;
                case 0: m_brush.Color = Colors.Red; break;
                case 1: m_brush.Color = Colors.Yellow; break;
                case 2:
                case 3: m_brush.Color = Colors.LawnGreen; break;
            }
            bdrStrength.Background = m_brush;
            TheWizard.EnableNextButton(this.Verify());
        }

        private void chkChangeIP_Unchecked(object sender, RoutedEventArgs e)
        {
            m_changeIP = false;
            this.txtMIP.IsEnabled = false;
            this.txtGW.IsEnabled = false;
            this.cbNetmask.IsEnabled = false;
            if (TheWizard != null) TheWizard.EnableNextButton(this.Verify());
        }

        private void chkChangeIP_Checked(object sender, RoutedEventArgs e)
        {
            m_changeIP = true;
            this.txtMIP.IsEnabled = true;
            this.txtGW.IsEnabled = true;
            this.cbNetmask.IsEnabled = true;
            // Unlike the unchecked handler there is no null check, so this needs TheWizard set;
            // the constructor only assigns false here.
            TheWizard.EnableNextButton(this.Verify());
        }

        private void cbTimezones_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            TheWizard.EnableNextButton(this.Verify());
        }

        /// <summary>
        /// Mirrors GetConfig in readable form from the same cached fields; the password shows as
        /// one asterisk per character, so only its length is revealed.
        /// </summary>
        public override void GetSummary(StringBuilder sb)
        {
            if (m_changePwd)
            {
                string star = string.Empty;
                for (int i = 0; i < m_password.Length; i++)
                {
                    star += "*";
                }
                sb.AppendFormat("Password: {0} \n", star);
            }
            sb.AppendFormat("Time Zone: {0} \n", m_timeZone);
            if (m_enableDNSConfig && m_dns != "") sb.AppendFormat("DNS: {0} \n", m_dns);
            if (m_changeIP)
            {
                // Converts m_bitMask back to the prefix length, e.g. 8 becomes 32-8 = 24.
                sb.AppendFormat("Management IP: {0}/{1} \n", m_ip, 32 - m_bitMask);
                sb.AppendFormat("Default Gateway: {0} \n", m_defaultGW);
            }

        }

        private void txtMIP_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TheWizard.EnableNextButton(this.Verify());
        }

        private void txtGW_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TheWizard.EnableNextButton(this.Verify());
        }

        private void txtDNS_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TheWizard.EnableNextButton(this.Verify());
        }

        private void cbNetmask_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            TheWizard.EnableNextButton(this.Verify());
        }

        private void network_LostFocus(object sender, RoutedEventArgs e)
        {

            // Verify runs first so m_ip holds the address just typed if it is valid; otherwise it
            // still holds the last valid one.
            Verify();
            if (m_ip != string.Empty && m_ip != null && cbNetmask.SelectedIndex > 0 && txtGW.Text.Length <= 0)
            {
                try
                {
                    // The selected index is used directly as the prefix length.
                    IPNetwork network = IPNetwork.Parse(m_ip, (byte)cbNetmask.SelectedIndex);
                    // Setting the text raises TextChanged, which re-runs Verify with the suggested
                    // gateway; a parse failure is ignored and leaves the field empty.
                    txtGW.Text = network.FirstUsable.ToString();
                }
                catch (Exception)
                {}
            }

        }
        #endregion
    }
}
