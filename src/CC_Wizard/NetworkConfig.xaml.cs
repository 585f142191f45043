/*
 * Fills a WPF wizard page with an appliance's current network settings read over the wizard
 * session. It checks each field while the user edits and again on Next, then copies the results
 * into the CCWizard's NetworkSettings and AdditionalGatewayRoutes for sending. Init must run
 * first: it ties each text box to its error box and loads values from a key=value reply. Verify
 * runs every check so all error boxes refresh, and OnNext runs it on the UI thread. Exit rebuilds
 * NetworkSettings from the controls, while the Add and Delete buttons change gateway routes at
 * once and add or clear one grid row per route.
 */
using melleVan.CC_Wizard;
using melleVan.Core;
using melleVan.CustomUserControls;
using melleVan.Validation;
using melleVan.Wizzard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace melleVan.CC_Wizard
{
    /// <summary>
    /// Interaction logic for NetworkConfig.xaml
    /// </summary>
    public partial class NetworkConfig : WizardPageBase
    {
	    public NetworkConfig(WizardMaster master) : base()
        {
            InitializeComponent();

            // create netmask dropdown list
            for (int i = 1; i < 33; i++)
            {
                var nw = new IPNetwork(IPAddress.Any, (byte)i);
                comboNetmask.Items.Add(string.Format("{0}-Bit / {1}", i, nw.Netmask));
                comboCCNetmask.Items.Add(string.Format("{0}-Bit / {1}", i, nw.Netmask));
            }

        }

        public override void Init()
        {
	        // avoid being executed twice.
	        if (Initialized == true)
		        return;
	        
	        base.Init();

	        // Each checked text box is linked to its error box here, so checking that box can show
	        // its message beside it.
	        tbBoxName.MyErrorBox = errBoxName;
            tbManIp.MyErrorBox = errManIp;
            tbCCIp.MyErrorBox = errCCIp;
            tbDefGateway.MyErrorBox = errDefGateway;
            tbNetwork.MyErrorBox = errNetwork;
            tbNwGateway.MyErrorBox = errNwGateway;
            tbACL.MyErrorBox = errACL;

            int session = TheWizard.SessionInfo.SessionID;

            // fetch data from box
            const int MAX_BUFLEN = 2048;
            StringBuilder sb = new StringBuilder(MAX_BUFLEN);
            // The reply is read into a builder capped at 2048 characters and is expected as
            // newline-separated key=value lines; the switch ignores keys it does not know.
            nativeSessionCommunication.SessionReadAll(session, "ccwizard getnetworkconfig", sb, sb.Capacity, true);

            // Set before parsing so a ccip_netmask line can override it; index 7 is the "8-Bit"
            // entry, by the same 32 - n - 1 rule used below.
            comboCCNetmask.SelectedIndex = 32-8-1; // 24 bit = 8 bit host
            var data = sb.ToString().Trim().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in data)
            {
                // Only the first two '=' parts are used, so a value that contains '=' is cut at
                // that sign.
                var split = line.Split('=');
                var key = split[0];
                var value = split[1];

                switch (key)
                {
                    case "hostname":
                        tbBoxName.Text = value;
                        break;
                    case "management_ip":
                        tbManIp.Text = value;
                        break;
                    case "netmask":
                        var netmask = int.Parse(value);
                        // Maps a reply value n to index 32 - n - 1: a reply of 24 gives index 7,
                        // the "8-Bit" entry.
                        comboNetmask.SelectedIndex = 32 - netmask - 1;
                        break;
                    case "controlcenter_ip":
                        if (value != "127.0.0.9" && value != "")
                            tbCCIp.Text = value;
                        break;
                    case "default_gateway":
                        if (value != string.Empty)
                            tbDefGateway.Text = value;
                        break;
                    case "devices":
                        // Entries are added in reply order and the first is selected; an empty
                        // value still adds one empty entry.
                        var items = value.Split(',');
                        foreach (var item in items)
                            comboCCInterface.Items.Add(item);

                        comboCCInterface.SelectedIndex = 0;

                        break;
                    case "ccip_netmask":
                        var ccnetmask = int.Parse(value);
                        comboCCNetmask.SelectedIndex = 32 - ccnetmask - 1;
                        break;
                    case "ccip_device":
                        if (value != string.Empty)
                        {
                            // Relies on the devices line having come earlier; if the name is not
                            // among the items, IndexOf returns -1, which clears the selection.
                            comboCCInterface.SelectedIndex = comboCCInterface.Items.IndexOf(value);
                        }
                        break;
                }
            }

            // hide network settings if not a suitable appliance revision
            if (norraTec.Is801VersionOrNewer(session) == false)
            {
                // Hidden rows also keep Exit from storing ccip_device and ccip_netmask, since Exit
                // checks this visibility.
                CCInterfaceLabel.Visibility = Visibility.Collapsed;
                comboCCInterface.Visibility = Visibility.Collapsed;
                CCNetmaskLabel.Visibility = Visibility.Collapsed;
                comboCCNetmask.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Each check runs even after an earlier one fails, so every error box shows its current
        /// message; because &amp;&amp; stops at false, base.Verify is called only when all of them
        /// passed.
        /// </summary>
        public override bool Verify()
        {
            bool retval = true;

            // check if the device name is fine.
            if (InputDataValidator.CheckIfEmpty(tbBoxName) == false)
                retval = false;

            // check if mgmt_ip is fine.
            if (InputDataValidator.CheckIpAddress(tbManIp, false) == false)
                retval = false;

            // check if the controlcenter ip address is fine.
            if (InputDataValidator.CheckIpAddress(tbCCIp, false) == false)
                retval = false;

            // check if the default gateway is fine.
            if (InputDataValidator.CheckIpAddress(tbDefGateway, false) == false)
                retval = false;

            // check if hostname is fine
            if (CheckHostName() == false)
                retval = false;

            // check if the selected netmask is fine
            if (CheckNetmaskSelection() == false)
                retval = false;

            if (CheckACLInput() == false)
                retval = false;

            return retval && base.Verify();
        }

	     
        /// <summary>
        /// Requires one or more letters, digits or hyphens and nothing else, so empty text fails
        /// too; sets or clears the error text to match.
        /// </summary>
        private bool CheckHostName()
        {
            bool retval = InputDataValidator.InputMatchesRegEx(tbBoxName.Text, @"^([a-zA-Z0-9-]+)$");
            if (retval == false)
            {
                errBoxName.ErrorText = "Hostname must not be empty and it can only contains chars, numbers and hyphens";
            }
            else
            {
                errBoxName.ErrorText = "";
            }
            return retval;
        }
        private bool CheckACLInput()
        {
            if (tbACL.Text == string.Empty)
            {
                errACL.ErrorText = "";
                return true;
            }

            const string SEPARATORS = " ,;";
            char[] split = SEPARATORS.ToCharArray();
            var splitted = tbACL.Text.Split(split, StringSplitOptions.RemoveEmptyEntries);

            // Check if the user did something stupid
            if (splitted.Length == 1)
            {
                if (tbACL.Text.Trim() == "0.0.0.0")
                {
                    tbACL.Text = "0.0.0.0/0";
                    MessageBox.Show("The input IP address 0.0.0.0 would lock out everyone. It was automatically changed to the network 0.0.0.0/0 which does not restrict access.", "ACL Corrected");
                    errACL.ErrorText = "";
                    return true;
                }
                // check single ip
                bool allowSingleHost = InputDataValidator.CheckIpAddress(tbACL, false);
                if (allowSingleHost)
                {
                    errACL.ErrorText = "Your ACL limits management access to a single IP-address. Please make sure that this is what you want!";
                    errACL.SeverityLevel = ErrorBox.Severity.Warning;
                    return true;
                }
            }

            StringBuilder sb = new StringBuilder();
            // check multiple networks
            foreach (var item in splitted)
            {
                if (InputDataValidator.CheckNetworkCIDR(item) == false)
                {
                    sb.Append(item);
                    sb.Append(", ");
                }
            }

            if (sb.ToString() != string.Empty)
            {
                errACL.ErrorText = "Invalid networks: " + sb.ToString();
                return false;
            }
            else
            {
                errACL.ErrorText = "";
                return true;
            }
        }

        private bool CheckNetmaskSelection()
        {
            // Fails only when nothing is selected; any of the 32 entries is accepted.
            errNetmask.ErrorText = comboNetmask.SelectedValue == null ? "Please select an entry" : "";

            return errNetmask.ErrorText == "";
        }

        public override Task<bool> OnNext()
        {
            // Verify reads and writes controls, so the task is queued to the synchronization
            // context captured here. OnNext must therefore be called on the UI thread, and the
            // checks then run there.
            var task = Task<bool>.Factory.StartNew(() =>
            {
                return Verify();
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            return task;
        }

        public override void GetSummary(System.Text.StringBuilder sb)
        {
            base.GetSummary(sb);
        }

        public override void GetConfig(StringBuilder sb, ref bool reconnect)
        {
            base.GetConfig(sb, ref reconnect);
        }

	     
        public override void Enter()
        {
            base.Enter();
	        TheWizard.EnableBackButton(true);

        }
        public override void Exit()
        {
            var master = TheWizard as CCWizard;

            // store network-options in globally accessible object and make them available for sending
            master.NetworkSettings.Clear();
            master.NetworkSettings.Add("hostname", tbBoxName.Text);
            master.NetworkSettings.Add("management_ip", tbManIp.Text);
            master.NetworkSettings.Add("netmask", (31 - comboNetmask.SelectedIndex).ToString());
            master.NetworkSettings.Add("controlcenter_ip", tbCCIp.Text);
            master.NetworkSettings.Add("default_gateway", tbDefGateway.Text);
            if (tbACL.Text != string.Empty)
            {
                master.NetworkSettings.Add("trusted_networks", tbACL.Text);
            }
            if (comboCCInterface.Visibility == Visibility.Visible)
            {
                master.NetworkSettings.Add("ccip_device", (string)comboCCInterface.SelectedValue);
                master.NetworkSettings.Add("ccip_netmask", (31 - comboCCNetmask.SelectedIndex).ToString());
            }
        }


        /// <summary>
        /// Both checks run before returning so both error boxes update. The route goes into
        /// AdditionalGatewayRoutes before any grid change, so a rejected duplicate adds no row;
        /// only then is a new grid row built with the pair and a Delete button.
        /// </summary>
        private void btnAddGWRoute_Click(object sender, RoutedEventArgs e)
        {
            bool error = false;
            if (InputDataValidator.CheckNetworkCIDR(tbNetwork, false) == false)
            {
                error = true;
            }
            if (InputDataValidator.CheckIpAddress(tbNwGateway, false) == false)
            {
                error = true;
            }

            if (error == true)
                return;

            try
            {
	            var master = TheWizard as CCWizard;
	            master.AdditionalGatewayRoutes.Add(tbNetwork.Text, tbNwGateway.Text);
	        }
            catch (ArgumentException)
            {
                // An ArgumentException from Add, raised for a network already present, is reported
                // as a duplicate route, and the grid is left unchanged.
                MessageBox.Show("You cannot specify more than one gateway for a network.", "Duplicate route");
                return;
            }

            // Rows are appended below the fixed rows and numbered from the definition count.
            // delButton_Click never removes row definitions, so each new row gets a higher number
            // than any used before.
            RowDefinition rd = new RowDefinition();
            gridMain.RowDefinitions.Add(rd);
            int row = gridMain.RowDefinitions.Count - 1;

            // add text.
            TextBlock tblock = new TextBlock();
            tblock.Margin = new Thickness(5);
            tblock.Text = "Network:";
            // Names carry the row number so delButton_Click can find this row's controls by name;
            // columns 0, 1, 3, 4 and 6 match the input row's layout.
            tblock.Name = "tblockNWLabel_" + row.ToString();
            Grid.SetColumn(tblock, 0);
            Grid.SetRow(tblock, row);
            gridMain.Children.Add(tblock);
            // add data
            tblock = new TextBlock();
            tblock.Margin = new Thickness(5);
            tblock.Text = tbNetwork.Text;
            tblock.Name = "tblockNW_" + row.ToString();
            Grid.SetColumn(tblock, 1);
            Grid.SetRow(tblock, row);
            gridMain.Children.Add(tblock);

            // add text.
            tblock = new TextBlock();
            tblock.Margin = new Thickness(5);
            tblock.Text = "Gateway:";
            tblock.Name = "tblockGWLabel_" + row.ToString();
            Grid.SetColumn(tblock, 3);
            Grid.SetRow(tblock, row);
            gridMain.Children.Add(tblock);
            // add data
            tblock = new TextBlock();
            tblock.Margin = new Thickness(5);
            tblock.Text = tbNwGateway.Text;
            tblock.Name = "tblockGW_" + row.ToString();
            Grid.SetColumn(tblock, 4);
            Grid.SetRow(tblock, row);
            gridMain.Children.Add(tblock);

            // add button
            Button delButton = new Button();
            delButton.Margin = new Thickness(5);
            delButton.Content = "Delete";
            // Every Delete button shares one handler, which finds its row through Grid.GetRow.
            delButton.Click += delButton_Click;
            delButton.Name = "btnDelete_" + row.ToString();
            Grid.SetColumn(delButton, 6);
            Grid.SetRow(delButton, row);
            gridMain.Children.Add(delButton);

            // clean up
            tbNetwork.Text = "";
            tbNwGateway.Text = "";
        }

        /// <summary>
        /// Returns the first grid child whose Name equals the given name; First throws if none
        /// matches.
        /// </summary>
        private UIElement FindControlByName(string name)
        {
            return gridMain.Children.Cast<UIElement>().First(elem => elem.GetValue(FrameworkElement.NameProperty).ToString() == name);
        }

        /// <summary>
        /// The network text is read before its TextBlock is removed because it is the key used to
        /// drop the route from AdditionalGatewayRoutes. The row's five controls are removed, but
        /// its row definition stays, which keeps later row numbers unique.
        /// </summary>
        void delButton_Click(object sender, RoutedEventArgs e)
        {
            Button delButton = sender as Button;
            int row = Grid.GetRow(delButton);

            TextBlock tblockNW;
            tblockNW = FindControlByName("tblockNW_" + row.ToString()) as TextBlock;
            var nw = tblockNW.Text;

            gridMain.Children.Remove(FindControlByName("tblockNWLabel_" + row.ToString()));
            gridMain.Children.Remove(tblockNW);

            gridMain.Children.Remove(FindControlByName("tblockGWLabel_" + row.ToString()));
            gridMain.Children.Remove(FindControlByName("tblockGW_" + row.ToString()));
            gridMain.Children.Remove(FindControlByName("btnDelete_" + row.ToString()));
	         
            var master = TheWizard as CCWizard;
            master.AdditionalGatewayRoutes.Remove(nw);
        }

        /// <summary>
        /// Checks while typing only drive the error boxes; Verify runs the checks again before the
        /// page can be left.
        /// </summary>
        private void tbBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckHostName();
        }
        
        private void tbManIp_TextChanged(object sender, TextChangedEventArgs e)
        {
            InputDataValidator.CheckIpAddress(tbManIp, false);
        }

        private void tbCCIp_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A valid control center address can change whether it shares a subnet with the
            // gateway, so the interface and mask state is recomputed.
            if (InputDataValidator.CheckIpAddress(tbCCIp, false) == true)
                UpdateCCInterfaceAndMask();
        }

        private void tbNetwork_TextChanged(object sender, TextChangedEventArgs e)
        {
            InputDataValidator.CheckNetworkCIDR(tbNetwork, true);
        }

        private void comboNetmask_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CheckNetmaskSelection())
                UpdateCCInterfaceAndMask();
        }

        private void tbDefGateway_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (InputDataValidator.CheckIpAddress(tbDefGateway, false) == true)
                UpdateCCInterfaceAndMask();
        }

        private void tbNwGateway_TextChanged(object sender, TextChangedEventArgs e)
        {
            InputDataValidator.CheckIpAddress(tbNwGateway, true);
        }

        private void tbACL_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckACLInput();
        }

        /// <summary>
        /// Enables the control center interface and netmask pickers only when the control center
        /// address lies outside the default gateway's subnet under the chosen netmask, and greys
        /// them out otherwise. Does nothing on appliances where these rows are hidden, or until the
        /// gateway, control center address and netmask all pass their checks.
        /// </summary>
        private void UpdateCCInterfaceAndMask()
        {
            int session = TheWizard.SessionInfo.SessionID;

            if (norraTec.Is801VersionOrNewer(session) == false)
                return;
            if (InputDataValidator.CheckIpAddress(tbDefGateway, false) == false
                || InputDataValidator.CheckIpAddress(tbCCIp, false) == false
                || CheckNetmaskSelection() == false)
                return;

            // netmask
            string netmask = comboNetmask.SelectedItem as string;
            // Keeps the text after the last '/', turning the "n-Bit / mask" label into the dotted
            // mask for IPAddress.Parse.
            netmask = netmask.Substring(netmask.LastIndexOf('/') + 1).Trim();

            // read data/create objects
            IPAddress gw = IPAddress.Parse(tbDefGateway.Text);
            IPAddress cc = IPAddress.Parse(tbCCIp.Text);
                
            IPAddress subnetMask = IPAddress.Parse(netmask);

            if (IPAddressExtensions.IsInSameSubnet(gw, cc, subnetMask) == true)
            {
                CCInterfaceLabel.IsEnabled = false;
                comboCCInterface.IsEnabled = false;
                comboCCInterface.Foreground = Brushes.Gray;
                CCNetmaskLabel.IsEnabled = false;
                comboCCNetmask.IsEnabled = false;
                comboCCNetmask.Foreground = Brushes.Gray;
            }
            else
            {
                CCInterfaceLabel.IsEnabled = true;
                comboCCInterface.IsEnabled = true;
                comboCCInterface.Foreground = Brushes.Black;
                CCNetmaskLabel.IsEnabled = true;
                comboCCNetmask.IsEnabled = true;
                comboCCNetmask.Foreground = Brushes.Black;
            }

        }
    }
}
