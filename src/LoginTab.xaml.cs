/*
 * Collects a server address, user name, password and session mode, then runs the login on a
 * background worker so the tab stays responsive. doConnect checks the input, packs it into
 * ConnectParams, locks the input controls and starts the worker with loginProc. loginProc resolves
 * the address and then either builds an SSH communication object or calls the native SessionLogin
 * and builds a box or config-client object from the filled session info. worker_RunWorkerCompleted
 * then unlocks the controls and does one of three things: kills a cancelled attempt, shows an
 * error, or registers the new session and raises LoginFinishedHandles. m_IsConnecting blocks a
 * second login and makes the login button cancel a running one.
 */
using System;
using System.ComponentModel;

namespace melleVan
{
	/// <summary>
	/// Worker argument for loginProc, which unboxes it from e.Argument and casts OwnerInstance to
	/// LoginTab, so OwnerInstance must be a LoginTab.
	/// </summary>
	public struct ConnectParams
	{
		public string User;
		public string Pwd;
		public string Server;
		public Core.SessionMode Mode;
		public string SessionFWDID;
		public int AsgForward;
		public object OwnerInstance;

		/// <summary>
		/// SessionFWDID and AsgForward start empty and 0 here; loginProc copies them into
		/// BasicSessionInfo unchanged.
		/// </summary>
		public ConnectParams(string addr, string user, string pwd, Core.SessionMode mode, object ownerInstance)
		{
			Server = addr;
			Pwd = pwd;
			User = user;
			Mode = mode;
			OwnerInstance = ownerInstance;
			SessionFWDID = "";
			AsgForward = 0;
		}
	};

	public partial class LoginTab : System.Windows.Controls.UserControl, Core.IChromeTabContent, IDisposable
	{
		public delegate void LoginFinishedHandler(LoginTab sender, Core.ISessionCommunication sessionCom, Core.SessionMode mode);

	    /// <summary>
	    /// Set in doConnect and cleared in the completion handler's finally block; Login_Click uses
	    /// it to choose between connecting and cancelling.
	    /// </summary>
	    private bool m_IsConnecting = false;
		/// <summary>
		/// Replaced on every doConnect; the previous worker's handlers are detached first.
		/// </summary>
		private Core.BackgroundWorkerEx m_worker;

		public LoginTab()
		{
			Initialisation();
		}

		public LoginTab(Core.SessionMode mode, string target)
			: this()
		{
			updateData(mode, target);
		}
		public LoginTab(Core.SessionMode mode, string target, string username)
			: this()
		{
			updateData(mode, target, username);
		}

		private void Initialisation()
		{
			// Must run before m_input and m_favouritesList are touched below.
			InitializeComponent();
            
			ParentTabItem = null;

			m_input.LoginPressed += Login_Click;
			m_favouritesList.ParentLogin = this;
			m_favouritesList.SelectFirstEntry();
			enableElements(true);
		}

		public string Title { get { return "New Session"; } }
		public string ExTitle { get { return ""; } }
		public string Caption { get { return Themes.CI.Product + " - New Session"; } }
		public Core.ChromeTabContentType Type { get { return Core.ChromeTabContentType.Login; } }
		/// <summary>
		/// Drops every LoginFinishedHandles subscriber, so a later successful login notifies no
		/// one.
		/// </summary>
		public void Dispose()
		{
			LoginFinishedHandles = null;
		}

        public Core.SessionMode Mode => m_input.Mode;

	    public void SetModeInput(Core.SessionMode mode)
		{
			m_input.Mode = mode;
		}

		public void SetIP(string ip)
		{
			m_input.IPAddress = ip;
		}

		public void SetUserName(string userName)
		{
			m_input.Username = userName;
		}

		/// <summary>
		/// Mode and target are set first, then the user name.
		/// </summary>
		public void updateData(Core.SessionMode mode, string target, string user)
		{
			updateData(mode, target);
			SetUserName(user);
		}

		public void updateData(Core.SessionMode mode, string target)
		{
			SetModeInput(mode);
			SetIP(target);
		}
        public event LoginFinishedHandler LoginFinishedHandles;
		/// <summary>
		/// UTC ticks of the running native login, copied here by loginProc; on cancel this value
		/// tells the native layer which attempt to kill, and 0 means none.
		/// </summary>
		public long LoginTriggeredAt { get; set; }
		public Controls.TabItem ParentTabItem { get; set; }
		public bool IsConnecting { get { return m_IsConnecting; } }

		public void SetKeyboardFocus()
		{
			m_input.SetKeyboardFocus();
		}
		/// <summary>
		/// An empty address or user shows an error and returns before any state changes; the
		/// password is not checked.
		/// </summary>
		public void doConnect(string addr, string user, string pwd, Core.SessionMode mode)
		{
			if (addr == String.Empty)
			{
				App.MessageBox("Server address is empty", System.Windows.MessageBoxImage.Error);
				return;
			}
			if (user == String.Empty)
			{
				App.MessageBox("User name is empty", System.Windows.MessageBoxImage.Error);
				return;
			}

			// The re-entry guard comes after validation, so a second click during a login still
			// gets the empty-field messages.
			if (m_IsConnecting) return;

			m_IsConnecting = true;

			enableElements(false);
			// The AppStarting cursor stays until the completion handler's finally block restores
			// Arrow.
			Cursor = System.Windows.Input.Cursors.AppStarting;
			ConnectParams param = new ConnectParams(addr, user, pwd, mode, this);

			// The old worker's handlers are detached before it is disposed, so a late completion
			// from it cannot run worker_RunWorkerCompleted for this attempt.
			if (m_worker != null)
			{
				m_worker.DoWork -= loginProc;
				m_worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
				m_worker.Dispose();
				m_worker = null;
			}

			// Background Worker for connecting to appliance
			m_worker = new Core.BackgroundWorkerEx();
			m_worker.WorkerSupportsCancellation = true;
			m_worker.DoWork += loginProc;
			m_worker.RunWorkerCompleted += worker_RunWorkerCompleted;
			// The struct is boxed as e.Argument for loginProc.
			m_worker.RunWorkerAsync(param);
		}

		private void doCancel()
		{
			// Acts only while a login is running; any exception from StopImmediately is swallowed
			// so cancel never fails in the UI.
			if (m_worker != null && m_worker.IsBusy)
			{
				// We do not want to wait for the connection to shut down. This causes unexpected behaviour,
				// when the user clicks cancel while there is a syn-flood attack.
				//
				// Solution: Terminate the thread immediately.
				//
				try
				{
					m_worker.StopImmediately();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
        /// Enable elements
        /// </summary>
		private void enableElements(bool enable)
		{
			// Passing false puts the input into connecting status and makes the favourites
			// read-only.
			m_input.SetConnectingStatus(!enable);
			m_favouritesList.Readonly = !enable;
		}
		/// <summary>
		/// Holds the result only while the completion handler runs; its finally block sets it back
		/// to null.
		/// </summary>
		Core.ISessionCommunication m_sessionComObj;
		/// <summary>
		/// Runs loginProc on the caller's thread with a fresh DoWorkEventArgs (the null retVal is
		/// only passed as sender). Returns the communication object, or null after showing a
		/// LoginError; any other result also gives null, with no message.
		/// </summary>
		public Core.ISessionCommunication connectProc(ConnectParams param)
		{
			Core.ISessionCommunication retVal = null;
			DoWorkEventArgs args = new DoWorkEventArgs(param);
			loginProc(retVal, args);
			if (args.Result is Core.ISessionCommunication)
			{
				retVal = args.Result as Core.ISessionCommunication;
				return retVal;
			}
			else if (args.Result is Core.ErrorHandling.LoginError)
			{
				// Clears any override cursor before the error dialog appears.
				System.Windows.Input.Mouse.OverrideCursor = null;
				var err = args.Result as Core.ErrorHandling.LoginError;
				Core.ErrorHandling.ErrorMsgStd.Show(err, param.Server);
			}
			return null;
		}
		/// <summary>
		/// Leaves in e.Result either a LoginError or an ISessionCommunication; each early return
		/// sets a LoginError first.
		/// </summary>
		public void loginProc(object sender, DoWorkEventArgs e)
		{
			Core.ISessionCommunication retVal = null;

			ConnectParams param = (ConnectParams)e.Argument;
			Core.SessionMode Mode = param.Mode;
			LoginTab parentDlg = (LoginTab)param.OwnerInstance;

			string randomIP = "";
			string stringResolveIPError = "";
			string stringErr = "";

			// Try to start the session
			if (ResolveAddr(param.Server, ref randomIP, ref stringResolveIPError) == false)
			{
				// The resolver's own message is kept as the error detail.
				e.Result = new Core.ErrorHandling.LoginError(String.Format("Could not resolve Hostname: \"{0}\"", param.Server), stringResolveIPError);
				return;
			}
			else
			{
				// disableSSL defaults to 0; when it is 1 the user must confirm, and Cancel yields
				// an empty LoginError.
				if (Core.AppSettings.read("", "disableSSL", 0) == 1)
				{
					var result = System.Windows.MessageBox.Show("You are about to connect to an appliance without TLS encryption. No certificate or license checks are done. Data will be sent in cleartext! Only proceed if you are DEBUGGING!", "Warning: TLS disabled", System.Windows.MessageBoxButton.OKCancel);
					if (result == System.Windows.MessageBoxResult.Cancel)
					{
						e.Result = new Core.ErrorHandling.LoginError();
						return;
					}
				}
				// SSH skips the native login entirely and returns before LoginTriggeredAt is set,
				// so a cancel then kills nothing.
				if (Mode == Core.SessionMode.SSH)
				{
					var sshcomObj = new Core.SSHCommunication();
					sshcomObj.Hostname = param.Server;
					sshcomObj.ServerName = param.Server;
					sshcomObj.LoginName = param.User;
					sshcomObj.ServerIP = randomIP;
					sshcomObj.ResolvedServerIP = randomIP;
					sshcomObj.Password = param.Pwd;

					e.Result = sshcomObj;
					return;
				}

				// Try to start the session
				Core.BasicSessionInfo loginInfo = new Core.BasicSessionInfo();
				// -1 before login; SessionLogin fills loginInfo by ref, and fields such as
				// UnitName, IsParentCC and CipherName are read from it afterwards.
				loginInfo.SessionId = -1;
				loginInfo.UserName = param.User;
				loginInfo.Password = param.Pwd;
				loginInfo.DeviceIp = randomIP;
				loginInfo.IsCC = Core.SessionFrame.IsCC(Mode);
				loginInfo.IsParentCC = false;
				loginInfo.IsChildCC = false;
				// These ticks identify this attempt and are copied to the owning tab below, so a
				// cancel can kill it in the native layer.
				loginInfo.LoginTriggeredAt = DateTime.UtcNow.Ticks;
				loginInfo.SessionFwdID = param.SessionFWDID;
				loginInfo.IsAsgForward = param.AsgForward;

				parentDlg.LoginTriggeredAt = loginInfo.LoginTriggeredAt;

				System.Text.StringBuilder sb;
				// The buffer receives login messages; its capacity is passed as the maximum
				// length.
				sb = new System.Text.StringBuilder(1024);
				// -1 means failure and any other value becomes SessionID. For example, 5 with text
				// in sb shows the text and continues with SessionID 5, while -1 with an empty sb
				// gives an empty LoginError.
				int success = Core.nativeSessionCommunication.SessionLogin(ref loginInfo, sb, sb.Capacity);

				if (success == -1 && sb.Length > 0)
				{
					e.Result = new Core.ErrorHandling.LoginError(String.Format("Could not log in at {0}", param.Server), sb.ToString());
					return;
				}
				else if (success > 0 && sb.Length > 0)
				{
					App.MessageBox(sb.ToString());
				}
				else if (success == -1)
				{
					e.Result = new Core.ErrorHandling.LoginError();
					return;
				}

				Core.ISessionCommunication sessionCom = null;
				// connect has succeeded
				if (Mode == Core.SessionMode.Box)
				{
					// Box mode gets a SessionCommunication; the native int IsBoxserver becomes
					// true when it is above 0.
					sessionCom = new Core.SessionCommunication();
					((sessionCom as Core.SessionCommunication).IsCC_Managed) = loginInfo.IsCC_Managed;
					((sessionCom as Core.SessionCommunication).IsBoxserver) = (loginInfo.IsBoxserver > 0);

				}
				else
				{
					// Other modes get a ConfigClient whose type comes from the flags SessionLogin
					// filled; Parent is checked before Child.
					sessionCom = new Core.ConfigClient();

					if (loginInfo.IsParentCC)
						(sessionCom as Core.ConfigClient).m_ccType = Core.ConfigClient.CCType.Parent;
					else if (loginInfo.IsChildCC)
						(sessionCom as Core.ConfigClient).m_ccType = Core.ConfigClient.CCType.Child;
					else
						(sessionCom as Core.ConfigClient).m_ccType = Core.ConfigClient.CCType.Standard;
				}
				sessionCom.Hostname = param.Server;
				// Uses the resolved device IP when the unit reports no name; the organization is
				// set only for CC logins.
				sessionCom.ServerName = loginInfo.UnitName == String.Empty ? loginInfo.DeviceIp : loginInfo.UnitName;
				sessionCom.Organization = loginInfo.IsCC ? loginInfo.OrganizationName : "";
				sessionCom.SessionID = success;
				sessionCom.ServerIP = randomIP;
				sessionCom.ResolvedServerIP = randomIP;
				sessionCom.SessionFwdID = loginInfo.SessionFwdID;
				sessionCom.LoginName = param.User;
				sessionCom.Password = param.Pwd;
				sessionCom.AvailableServices = loginInfo.AvailableServices;
				sessionCom.CipherName = loginInfo.CipherName;
				sessionCom.Latency_ms = loginInfo.Latency;
				// Inverts AutoUpdateEnabled; a true value triggers SlowConnectionNotification
				// below.
				sessionCom.AutoUpdateDisabled = !loginInfo.AutoUpdateEnabled;
				sessionCom.Certificate = loginInfo.CertIssuedFor;
				sessionCom.Timezone = loginInfo.TimeZone;
				sessionCom.UnitLoginTime = loginInfo.LoginTime;
				sessionCom.FirmwareVersion = loginInfo.FirmwareVersion;

				e.Result = sessionCom;
				// e.Result is already set, so the notice is shown before the completion handler
				// runs.
				SlowConnectionNotification(sessionCom);
			}
		}

		public static bool ResolveAddr(string stringAddr, ref string resolvedAddr, ref string stringErr)
		{
			try
			{
				// Raises an ArgumentNullException if stringAddr is a null reference.
				System.Net.IPAddress address = System.Net.IPAddress.Parse(stringAddr);
				resolvedAddr = address.ToString();
				return true;
			}
			catch (ArgumentNullException) { }
			catch (FormatException) { }
			catch (Exception) { }

			try
			{
				// Try resolving the address, might be a hostname
				System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(stringAddr);
				System.Net.IPAddress[] addr = hostEntry.AddressList;
				// GetLength(0) is the number of addresses returned.
				int num = addr.GetLength(0);
				if (num > 0)
				{
					resolvedAddr = addr[0].ToString();
					return true;
				}
			}
			catch (Exception e)
			{
				stringErr = e.Message;
				return false;
			}
			stringErr = String.Format("Failed to resolve \"{0}\"", stringAddr);
			return false;
		}

		/// <summary>
		/// Shown only when auto-update is off; the SlowConnection setting (default 40) is read only
		/// to print the threshold.
		/// </summary>
		private void SlowConnectionNotification(Core.ISessionCommunication comObj)
		{
			if (comObj.AutoUpdateDisabled)
			{
				string msg = "This connection to " + comObj.ServerIP + " is considered as slow!\n";
				msg += "For performance reasons, automatic data refresh is disabled for this session.\n";
				msg += "\n";
				msg += "Latency is: ";
				msg += comObj.Latency_ms.ToString() + " ms\n";
				msg += "\n";
				msg += "The threshold value of ";
				msg += Core.AppSettings.read("Settings", "SlowConnection", 40).ToString();
				msg += " ms can be changed in Settings / Client Settings";
				App.MessageBox(String.Format("Auto-Update disabled for {0}\n\n{1}", comObj.ServerIP, msg));
			}
		}

		/// <summary>
		/// A null result notifies no subscribers.
		/// </summary>
		private void OnLoginFinished(Core.ISessionCommunication sessionCom, Core.SessionMode mode)
		{
			if (sessionCom == null) return;
			if (this.LoginFinishedHandles != null)
				LoginFinishedHandles(this, sessionCom, mode);
		}

		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Controls are re-enabled first, whatever the outcome.
			enableElements(true);
			try
			{
				if (e.Cancelled)
				{
					// If the cancel button is pressed, be sure to kill the previous login attempt
					// this is needed to stop a syn-flood attack from appliance
					if (LoginTriggeredAt != 0)
					{
						Core.nativeSessionCommunication.SessionKillCanceled(LoginTriggeredAt);
						LoginTriggeredAt = 0;
					}
				}
				else if (e.Result is Core.ErrorHandling.LoginError)
				{
					var err = e.Result as Core.ErrorHandling.LoginError;
					// The error names the address currently in the input rather than the one used
					// for the login.
					Core.ErrorHandling.ErrorMsgStd.Show(err, m_input.IPAddress);
				}
				else
				{
					m_sessionComObj = (Core.ISessionCommunication)e.Result;

					if (m_sessionComObj == null)
					{
						// A null result throws into the catch below, which shows "Log In Process
						// failed".
						throw new Exception("Session Communication object is null. Unexpected program state.");
					}

					// Session has been successfully authenticated and connected
					if (m_sessionComObj.AvailableServices.Contains("launchccwiz") && m_sessionComObj.LoginName == "root")
					{
						// If the CC wizard completes for root, the method returns early and the
						// session is not registered; the finally block still runs.
						melleVan.CC_Wizard.CCWizard cc_wizard = melleVan.CC_Wizard.CCWizard.Show(m_sessionComObj);
						if (cc_wizard.CompletedSuccessfully) { m_IsConnecting = false; return; }
					}
					else if (App.Instance.MainFrameWnd.IsBoxWizardPending(m_sessionComObj.SessionID) || m_sessionComObj.AvailableServices.Contains("wizard"))
					{
						melleVan.Wizzard.Rincewind.ShowWizard(m_sessionComObj);
					}

					// Unregisters the favourites list from the recent-session event.
					m_favouritesList.UnregisterFromRecentSessionEvent();

					// The organization name is preferred for the tab text, with the server name as
					// fallback.
					string tabText = (m_sessionComObj.Organization != null && m_sessionComObj.Organization.Length > 0) ? m_sessionComObj.Organization : m_sessionComObj.ServerName;
					Core.SessionInformation sessionInfo = new Core.SessionInformation(m_sessionComObj.SessionID, m_input.IPAddress, m_input.Mode, tabText, true, m_input.Username);
					App.Instance.MainFrameWnd.AddToOpenSessions(sessionInfo);
					ChangeImageTabItem(sessionInfo);

					// Subscribers are notified after the session is added to the open sessions and
					// the tab icon is set, and before it is added to the recent lists.
					OnLoginFinished(m_sessionComObj, Mode);
					RecentSessions.Instance.AppendSession(sessionInfo);
					Core.RecentSessionCollection.AppendSession(sessionInfo.Type, sessionInfo.Server, sessionInfo.Desc, sessionInfo.UserName);
				}
			}
			catch (Exception ex)
			{
				Core.ErrorHandling.ErrorMsgStd.Show("Log In Process failed",
					"An error occurred while connecting.",
					ex.Message,
					ex.StackTrace
					);
			}
			finally
			{
				// Resets the cursor, result and flag on every path, so the next click starts a new
				// login.
				Cursor = System.Windows.Input.Cursors.Arrow;
				m_sessionComObj = null;

				m_IsConnecting = false;
			}
		}

		private void ChangeImageTabItem(Core.SessionInformation sessionInfo)
		{
			// Without a parent tab there is nothing to update.
			if (ParentTabItem == null) return;
			System.Windows.Controls.Image icon = CreateImageTabItem(sessionInfo);
			ParentTabItem.Icon = icon;
		}

		private System.Windows.Controls.Image CreateImageTabItem(Core.SessionInformation sessionInfo)
		{
			System.Windows.Controls.Image icon = new System.Windows.Controls.Image();
			try
			{
				// Any failure to load the image returns null, and the caller then sets the tab
				// icon to null.
				icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(string.Format("pack://application:,,,/ngadminX;component/Images/{0}", sessionInfo.ImageSrc)));
			}
			catch { return null; }
			// The icon is 16 by 16 pixels with a 2-pixel margin on the left and right.
			icon.Width = 16;
			icon.Height = 16;
			icon.Margin = new System.Windows.Thickness(2, 0, 2, 0);

			return icon;
		}

		/// <summary>
		/// Only the user name is trimmed; the same button starts a login or cancels a running one.
		/// </summary>
		private void Login_Click(object sender, Login.LoginEventArgs e)
		{
            // Login was triggered
		    if (!m_IsConnecting)
			    doConnect(e.IPAddress, e.Username.Trim(), e.Password, Mode);
            else
		        // Login is already running, cancel button was pressed
				doCancel();
		}

		private void LoginTab_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			// Keeps the favourites list as tall as the tab.
			m_favouritesList.Height = this.ActualHeight;
		}
	}
}
