/*
 * Runs a WPF login dialog that takes a server address, user name and password for a Box, CC or SSH
 * session, and logs in on a background worker. The constructors pick the mode, and autoSelection
 * then fills the recent-server list and the stored login name. Pressing Return or the login button
 * calls doConnect, which checks the input, locks the fields and starts loginProc on a
 * BackgroundWorkerEx. loginProc resolves the address and either builds an SSH session object or
 * calls the native SessionLogin and wraps its result. worker_RunWorkerCompleted then handles a
 * cancel, an error or a success, which may run a setup wizard, adds the session to the main frame
 * and closes the window. m_IsConnecting stops a second start while a login runs, and
 * LoginTriggeredAt lets a cancel ask the native layer to kill the pending login.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using melleVan.Core;


namespace melleVan
{
	/// <summary>
	/// Interaktionslogik für Login.xaml
	/// </summary>
	public partial class LoginWindow : Window
	{
		/// <summary>
		/// Current session mode; it decides which controls are visible, which field gets focus,
		/// which recent list is shown and which session object loginProc builds.
		/// </summary>
		private SessionMode m_mode;

		/// <summary>
		/// Holds the top session in the lock constructor, or the worker's result;
		/// worker_RunWorkerCompleted sets it to null at the end, so SessionComObj reads null after
		/// a completed login.
		/// </summary>
		internal Core.ISessionCommunication m_sessionComObj;

		/// <summary>
		/// UTC ticks written by loginProc just before the native login; a nonzero value lets a
		/// cancelled worker name the login to kill, and it is reset to zero afterwards.
		/// </summary>
		public long LoginTriggeredAt { get; set; }

		/// <summary>
		/// Replaced with a fresh worker on every doConnect call.
		/// </summary>
		private Core.BackgroundWorkerEx m_worker;

		private static readonly object LoginResult_PasswordReset = new object();


		/// <summary>
		/// Added to the centered position in centerWindow.
		/// </summary>
		public Point Offset { get; set; }

		public ISessionCommunication SessionComObj
		{
			get { return this.m_sessionComObj; }
		}

		/// <summary>
		/// This property is true when a connection to a device is currently in progress.
		/// </summary>
		public bool IsConnecting { get {  return m_IsConnecting; } }
		/// <summary>
		/// Set by doConnect and cleared on failed validation or at the end of the completion
		/// handler; the login button uses it to choose between connect and cancel.
		/// </summary>
		private bool m_IsConnecting = false;

		/// <summary>
		/// Returns the combo text as typed, without trimming.
		/// </summary>
		public string TargetServer
		{
			get { return m_AddressCombo.Text; }
		}

		/// <summary>
		/// autoSelection gets an empty target, so the address defaults to the first recent server
		/// of the mode.
		/// </summary>
		public LoginWindow( SessionMode mode )
		{
			this.Offset = new Point(0,0);
			this.Cursor = Cursors.AppStarting;
			InitializeComponent();
			this.setBackground();
			this.autoSelection( mode, "" );

			// Set focus to the login name field
			this.setFocusToDefControl();

			this.setupSpaceChecking();
			this.setupCapsCheck();

			// Reset 'login triggered at' timestamp
			this.LoginTriggeredAt = 0;
		}
		public LoginWindow()
		{
			this.Offset = new Point(0, 0);
			this.Cursor = Cursors.AppStarting;
			InitializeComponent();
			this.setBackground();
			// A stored value of 1 opens in CC mode; any other value, including the default 0,
			// opens in Box mode.
			int master = AppSettings.read( "Startup", "master", 0 );
			if( master == 1 )
				this.autoSelection( SessionMode.CC, "" );
			else
				this.autoSelection( SessionMode.Box, "" );
			// Set focus to ...
			this.setFocusToDefControl();

			this.setupSpaceChecking();
			this.setupCapsCheck();

			// Reset 'login triggered at' timestamp
			this.LoginTriggeredAt = 0;
		}

		public LoginWindow( SessionMode mode, string target )
		{
			this.Offset = new Point(0, 0);
			this.Cursor = Cursors.AppStarting;
			InitializeComponent();
			this.setBackground();
			// A nonempty target replaces the default recent-server address.
			this.autoSelection( mode, target );

			// Set focus to the login name field
			this.setFocusToDefControl();
			this.setupSpaceChecking();
			this.setupCapsCheck();

			// Reset 'login triggered at' timestamp
			this.LoginTriggeredAt = 0;
		}


		/// <summary>
		/// Prepares the window as login dialog to a to-be destroyed top session. The
		/// topSession argument allows the user to cancel a hang login and reset the
		/// to-be destroyed session.
		/// </summary>
		/// <param name="topSession">The to-be destroyed top session</param>
		public LoginWindow( ISessionCommunication topSession )
		{
			this.Offset = new Point( 0, 0 );
			this.Cursor = Cursors.AppStarting;
			InitializeComponent();
			this.setBackground();

			this.m_captionTitle.Text =  Themes.CI.Product + " - Locked";
			this.label1.Text = "IP-Address";

			this.m_sessionComObj = topSession;

			// Disable mode selection
			this.m_boxMode.Visibility = System.Windows.Visibility.Hidden;
			this.m_mcMode.Visibility = System.Windows.Visibility.Hidden;

			// The address shows IP and server name separated by a space, and the address and user
			// fields are locked, so only the password can be entered.
			this.m_AddressCombo.Text = this.m_sessionComObj.ServerIP + " " + this.m_sessionComObj.ServerName;
			this.m_AddressCombo.IsEnabled = false;
			this.m_userName.Text = this.m_sessionComObj.LoginName;
			this.m_userName.IsEnabled = false;

			// Set focus to the password field
			this.setFocusToDefControl();

			this.setupSpaceChecking();
			this.setupCapsCheck();

			// Reset 'login triggered at' timestamp
			this.LoginTriggeredAt = 0;
		}

		/// <summary>
		/// PasswordChanged and KeyDown both place the caps warning below the password box and open
		/// it only while Caps Lock is toggled. Mouse enter detaches the warning as the box's
		/// tooltip and mouse leave attaches it again.
		/// </summary>
		private void setupCapsCheck()
		{
			m_pwd.PasswordChanged += delegate(object sender, RoutedEventArgs e)
			{
				ToolTipService.SetPlacement( m_capsWarning, PlacementMode.Bottom );
				ToolTipService.SetPlacementTarget( m_capsWarning, m_pwd );

				if( Keyboard.IsKeyToggled( Key.Capital ) )
				{
					m_capsWarning.IsOpen = true;
				}
				else
				{
					m_capsWarning.IsOpen = false;
				}
			};
			// Repeats the same check on every key press, including keys that leave the password
			// unchanged.
			m_pwd.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				ToolTipService.SetPlacement(m_capsWarning, PlacementMode.Bottom);
				ToolTipService.SetPlacementTarget(m_capsWarning, m_pwd);

				if (!Keyboard.IsKeyToggled(Key.Capital))
				{
					m_capsWarning.IsOpen = false;
				}
				else
				{
					m_capsWarning.IsOpen = true;
				}
			};

			m_pwd.MouseEnter += delegate(object sender, System.Windows.Input.MouseEventArgs e)
			{
				this.m_pwd.ToolTip = null;
			};
			this.m_pwd.MouseLeave += delegate(object sender, System.Windows.Input.MouseEventArgs e)
			{
				this.m_pwd.ToolTip = m_capsWarning;
			};

			// Also disable the tooltip when the box loses focus
			this.m_pwd.LostFocus += delegate(object sender, RoutedEventArgs e)
			{
				m_capsWarning.IsOpen = false;
			};
		}

		/// <summary>
		/// Preview events run before text input, so marking Space as handled keeps it out of both
		/// fields.
		/// </summary>
		private void setupSpaceChecking()
		{
			this.m_userName.PreviewKeyDown += new KeyEventHandler(input_KeyDown);
			this.m_pwd.PreviewKeyDown += new KeyEventHandler(input_KeyDown);
		}

		void input_KeyDown(object sender, KeyEventArgs e)
		{
			// Don't allow SPACE in username or password
			if (e.Key == System.Windows.Input.Key.Space)
			{
				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Sets up radio selections and Server combo box.
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="target"></param>
		private void autoSelection( SessionMode mode, string target )
		{
			// m_mode must be set first, because adjustControlsToMode, fillRecentServers and the
			// focus logic all read it; SSH checks no radio button.
			m_mode = mode;

			switch( mode)
			{
			case SessionMode.Box:
				this.m_boxMode.IsChecked = true;
				this.m_captionTitle.Text = "Log In";
				break;
			case SessionMode.CC:
				this.m_mcMode.IsChecked = true;
				this.m_captionTitle.Text = "Log In";
				break;
			case SessionMode.SSH:
				this.m_captionTitle.Text = "SSH Log In";
				break;
			}

			this.adjustControlsToMode();

			this.fillRecentServers( target );

			// This overwrites any typed name with the stored login, which is why updateData
			// restores the previous name after a mode change.
			this.m_userName.Text = AppSettings.read( "Startup", "login", "" );
		}


		/// <summary>
		/// For SSH the mode radios, the password box and its label are hidden, because loginProc
		/// ignores the password in that mode; Hidden keeps their layout space.
		/// </summary>
		private void adjustControlsToMode()
		{
			System.Windows.Visibility vis = System.Windows.Visibility.Visible;

			if( this.m_mode == SessionMode.SSH )
				vis = System.Windows.Visibility.Hidden;

			this.m_boxMode.Visibility = vis;
			this.m_mcMode.Visibility = vis;

			this.m_pwd.Visibility = vis;
			this.label3.Visibility = vis;
		}

		/// <summary>
		/// SSH focuses the user name because the password is hidden; other modes focus the
		/// password, since the name is usually prefilled.
		/// </summary>
		private void setFocusToDefControl()
		{
			if( this.m_mode == SessionMode.SSH )
				this.setFocus( m_userName );
			else
				this.setFocus( m_pwd );
		}

		public void updateData( SessionMode mode, string target, string user )
		{
			this.updateData( mode, target );
			// An empty user keeps whatever name is already shown.
			if( user != String.Empty )
				this.m_userName.Text = user;
		}
		/// <summary>
		/// In the same mode only a nonempty target replaces the address. A mode change reruns
		/// autoSelection and then restores the trimmed previous name unless the new text starts
		/// with it. Example: typed "adm" with stored "admin" keeps "admin", while typed "root" with
		/// stored "admin" gives "root".
		/// </summary>
		public void updateData( SessionMode mode, string target )
		{
			if( mode == this.m_mode )
			{
				if( target.Length > 0 )
					this.m_AddressCombo.Text = target;
			}
			else
			{
				string user = this.m_userName.Text;

				// Change mode
				this.autoSelection( mode, target );

				// Restore user name
				user = user.Trim();
				if( user.Length > 0 )
					if( !this.m_userName.Text.StartsWith( user ) )
						this.m_userName.Text = user;
			}
			this.setFocusToDefControl();
		}

		/// <summary>
		/// SSH reuses the Box recent list. An unknown mode leaves the old list in place. An
		/// explicit target wins; otherwise the Server of the first entry, read as
		/// SessionInformation, is used, and an empty list leaves the text unchanged.
		/// </summary>
		private void fillRecentServers( string target )
		{
			switch( this.m_mode )
			{
			case SessionMode.Box:
				this.m_AddressCombo.ItemsSource = RecentSessionCollection.getRecentSessions( m_mode );
				label1.Text = "Management IP";
				break;
			case SessionMode.CC:
				this.m_AddressCombo.ItemsSource = RecentSessionCollection.getRecentSessions( m_mode );
				label1.Text = "Management IP";
				break;
			case SessionMode.SSH:
				this.m_AddressCombo.ItemsSource = RecentSessionCollection.getRecentSessions( SessionMode.Box );
				label1.Text = "IP-Address";
				break;
			default:
				label1.Text = "unkown mode";
				break;
			}

			if( target != String.Empty )
				m_AddressCombo.Text = target;
			else if( m_AddressCombo.Items.Count >= 1 )
				this.m_AddressCombo.Text = ((SessionInformation)(this.m_AddressCombo.Items[0])).Server;
		}

		/// <summary>
		/// The flag blocks a second start while a login runs, and every validation exit clears it
		/// again. An empty user name is allowed only for SSH, and the password is not checked.
		/// </summary>
		public void doConnect( string addr, string user, string pwd )
		{
			if( m_IsConnecting == true )
				return;
			m_IsConnecting = true;

			if( addr == String.Empty )
			{
				App.MessageBox( "Server address is empty", MessageBoxImage.Error );
				m_IsConnecting = false;
				return;
			}
			else if( user == String.Empty && m_mode != SessionMode.SSH )
			{
				App.MessageBox( "User name is empty", MessageBoxImage.Error );
				m_IsConnecting = false;
				return;
			}

			enableElements( false );

			this.Cursor = Cursors.AppStarting;
			this.m_AddressCombo.Text = addr;
			this.m_AddressCombo.Cursor = Cursors.Wait;
			this.m_pwd.Cursor = Cursors.Wait;
			this.m_userName.Text = user;
			this.m_userName.Cursor = Cursors.Wait;

			// Passes this window along so loginProc can write LoginTriggeredAt on it.
			ConnectParams param = new ConnectParams( addr, user, pwd, m_mode, this );

			// Do connect...
			if( m_worker != null )
			{
				// The old worker's handlers are detached before it is disposed, so it cannot raise
				// loginProc or the completion handler again.
				m_worker.DoWork -= new DoWorkEventHandler( this.loginProc );
				m_worker.RunWorkerCompleted -= this.worker_RunWorkerCompleted;
				m_worker.Dispose();
				m_worker = null;
			}
			m_worker = new BackgroundWorkerEx();
			m_worker.WorkerSupportsCancellation = true;
			m_worker.DoWork += new DoWorkEventHandler( this.loginProc );
			m_worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;
			m_worker.RunWorkerAsync( param );
		}

		/// <summary>
		/// Stops only a busy worker and ignores any error from the stop; worker_RunWorkerCompleted
		/// handles a cancelled run.
		/// </summary>
		private void doCancel()
		{
			if( this.m_worker != null && m_worker.IsBusy )
			{
				try
				{
					m_worker.StopImmediately();
				}
				catch( Exception ) { }
			}
		}


		/// <summary>
		/// There are three outcomes: cancel, a LoginError result, or a session object. Each path
		/// that returns early inside the try first closes the window, so it skips the final reset.
		/// </summary>
		void worker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			enableElements( true );

			try
			{
				if( e.Cancelled )
				{
					// Zero means no native login had started yet, for example when the cancel came
					// during address resolution, so there is nothing to kill.
					if( LoginTriggeredAt != 0 )
					{
						// Request termination of login process
						nativeSessionCommunication.SessionKillCanceled( LoginTriggeredAt );

						// Reset timestamp for termination request
						LoginTriggeredAt = 0;
					}
				}
				else if( e.Result != null && e.Result is Core.ErrorHandling.LoginError )
				{
					Core.ErrorHandling.LoginError err = e.Result as Core.ErrorHandling.LoginError;
					Core.ErrorHandling.ErrorMsgStd.Show( err, m_AddressCombo.Text );

					// Focus goes back to the default field, so the user can retry at once.
					this.setFocusToDefControl();
				}
				else
				{
					this.m_sessionComObj = e.Result as Core.ISessionCommunication;

					if( this.m_sessionComObj == null )
					{
						// This mustnt be NULL after a succesful login!
						throw new Exception( "Session Communication object is null. Unexpected program state." );
					}

					// A root login that offers launchccwiz closes this window before the CC wizard
					// runs. On success nothing is added here; otherwise the code falls through to
					// addSession.
					if( m_sessionComObj.AvailableServices.Contains( "launchccwiz" ) && m_sessionComObj.LoginName == "root" )
					{
						// First login after update
						this.Close();

						CC_Wizard.CCWizard wiz = CC_Wizard.CCWizard.Show( m_sessionComObj );

						if( wiz.CompletedSuccessfully )
							return;
					}
					else if( m_sessionComObj.AvailableServices.Contains( "wizard" ) )
					{
						try
						{
							// The login window is hidden while the modal wizard runs and shown
							// again afterwards.
							this.Hide();
							Wizzard.WizzardWindow wiz = new Wizzard.WizzardWindow();
							Wizzard.Rincewind wizModel = new Wizzard.Rincewind( wiz, m_sessionComObj );
							wiz.Setup( wizModel );
							wiz.Owner = App.Instance.MainFrameWnd;
							wiz.WindowStartupLocation = WindowStartupLocation.CenterOwner;
							wiz.ShowDialog();

							if( wiz.Result == Wizzard.ConfigSubmissionResult.Success )
							{
								if( wiz.ReconnectPwd != null && wiz.ReconnectPwd.Length > 0 )
								{
									// A nonempty reconnect password from a successful wizard is
									// stored for the session.
									norraTec.SetPassword( m_sessionComObj.SessionID, wiz.ReconnectPwd );
								}
							}
							// When the wizard was cancelled or its model holds "error", the wizard
							// session is dropped. The command runs on a separate thread with the
							// session id copied into a local, so the UI does not wait for the
							// reply.
							if(
								wiz.Result != Wizzard.ConfigSubmissionResult.Success ||
								wizModel.GetData<string>( "error" ) != null
							)
							{
								// Wizard cancelled or finished with a failure.
								// Drop session created by 'wizard' command
								int wizSessionId = m_sessionComObj.SessionID;
								System.Threading.ThreadStart proc = delegate()
								{
									System.Text.StringBuilder buf = new StringBuilder( 4096 );

									Core.nativeSessionCommunication.SessionCommand(
										wizSessionId,
										"wizard remove\n",
										buf,
										buf.Capacity,
										3
									);
								};
								System.Threading.Thread unlock = new System.Threading.Thread( proc );
								unlock.Start();
							}
							this.Show();

							if (wiz.Result == Wizzard.ConfigSubmissionResult.Success)
							{
								// A reconnect IP closes this window and opens a new login dialog
								// that connects as root with the wizard password; the current
								// session is not added.
								if (wiz.ReconnectIP != null && wiz.ReconnectIP != String.Empty)
								{
									this.Close();
									int loginDialog = App.Instance.createLoginDialog();
									LoginWindow login = App.Instance.GetLoginWindow(loginDialog);
									if (login != null)
									{
										// Trigger connect to LiBX
										login.doConnect(wiz.ReconnectIP.Trim(), "root", wiz.ReconnectPwd);
									}
									// Leave inner scope of method
									return;
								}
							}
						}
						catch( Exception )
						{
						}
					}
					// Every mode gets a session window. SSH closes without being recorded, while
					// other modes append the address, server name and user to the recent sessions.
					App.Instance.MainFrameWnd.addSession( m_mode, m_sessionComObj, 0 );
					if( m_mode == SessionMode.SSH )
					{
						this.Close();
						return;
					}
					Core.RecentSessionCollection.AppendSession( m_mode, m_AddressCombo.Text, m_sessionComObj.ServerName, m_userName.Text );
					// Close connect window after adding a session window. Missing the opportunity
					// to open a login dialog after deleting the last session just causes scattered
					// login dialogs and increases complexity far too much.
					this.Close();
				}
				// Reached only while the window is still open, that is after a cancel or a login
				// error.
				this.Cursor = Cursors.Arrow;
				this.m_AddressCombo.Cursor = Cursors.IBeam;
				this.m_pwd.Cursor = Cursors.IBeam;
				this.m_userName.Cursor = Cursors.IBeam;
			}
			catch( Exception ex )
			{
				// Any failure while handling the result closes the window and shows the message
				// and stack trace.
				this.Close();
				Core.ErrorHandling.ErrorMsgStd.Show(
					"Log In Process failed",
					"An error occurred while connecting.",
					ex.Message,
					ex.StackTrace
				);
			}

			// Cleared on every path that reaches this point, so the next login starts with no
			// session object and the connect button works again.
			this.m_sessionComObj = null;
			this.m_IsConnecting = false;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed( e );
			App.Instance.MainFrameWnd.Activate();
		}

		public static bool ResolveAddr( string stringAddr, ref string resolvedAddr, ref string stringErr )
		{
			System.Net.IPAddress address;

			// Valid address string
			try
			{
				address = System.Net.IPAddress.Parse( stringAddr );
				resolvedAddr = address.ToString();

				return true;
			}
			catch( ArgumentNullException ) { }
			catch( FormatException ) { }
			catch( Exception ) { }

			// try to resolve the stringAddr
			try
			{
				System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry( stringAddr );
				System.Net.IPAddress[] addrList = entry.AddressList;
				if( addrList.GetLength( 0 ) > 0 )
				{
					resolvedAddr = addrList[ 0 ].ToString();
					return true;
				}

				stringErr = String.Format( "Failed to resolve \"{0}\"", stringAddr );
			}
			catch( Exception ex )
			{
				stringErr = ex.Message;
				return false;
			}
			return false;
		}

		/// <summary>
		/// Runs on the worker thread, or synchronously through connectProc. It always reports
		/// through e.Result, as a LoginError or as a session object, and it casts OwnerInstance to
		/// LoginWindow.
		/// </summary>
		public void loginProc( object sender, DoWorkEventArgs e )
		{
			ISessionCommunication comObj = null;
			ConnectParams param = (ConnectParams) e.Argument;
			SessionMode mode = param.Mode;
			LoginWindow wnd = (LoginWindow)param.OwnerInstance;

			// Resolve host name if necessary
			string resolvedAddr = "";
			string dnsErrStr = "";
			if( !ResolveAddr( param.Server, ref resolvedAddr, ref dnsErrStr ) )
			{
				e.Result = new Core.ErrorHandling.LoginError(
					String.Format( "Could not resolve Hostname: \"{0}\"", param.Server ),
					dnsErrStr
				);
				return;
			}

			// With the disableSSL setting at 1, a confirmation box shows on this thread; Cancel
			// ends the run with a bare LoginError.
			if( melleVan.Core.AppSettings.read( "", "disableSSL", 0 ) == 1 )
			{
				MessageBoxResult result = MessageBox.Show( "You are about to connect to an appliance without SSL encryption. No certificate or license checks are done. Data will be sent in cleartext! Only proceed if you are DEBUGGING!", "Warning: SSL disabled", MessageBoxButton.OKCancel );
				if( result == MessageBoxResult.Cancel)
				{
					e.Result = new Core.ErrorHandling.LoginError();
					return;
				}
			}

			// SSH does no native login here; the object only carries the host, the user and the
			// resolved IP.
			if( SessionMode.SSH == mode )
			{
				Core.SSHCommunication ssh = new SSHCommunication();
				ssh.Hostname = param.Server;
				ssh.ServerName = param.Server;
				ssh.LoginName = param.User;
				ssh.ServerIP = resolvedAddr;
				ssh.ResolvedServerIP = resolvedAddr;

				e.Result = ssh;
			}
			else
			{
				Core.BasicSessionInfo info = new BasicSessionInfo();
				info.SessionId = -1;
				info.UserName = param.User;
				info.Password = param.Pwd;
				info.DeviceIp = resolvedAddr;
				info.IsCC = mode == SessionMode.CC;

				// New login request, set the timestamp
				info.LoginTriggeredAt = DateTime.UtcNow.Ticks;
				wnd.LoginTriggeredAt = info.LoginTriggeredAt;

				StringBuilder errbuf = new StringBuilder( 1024 );
				int sessionId = nativeSessionCommunication.SessionLogin(
					ref info,
					errbuf,
					errbuf.Capacity
				);

				// A result of -1 with text becomes a LoginError with that text, and -1 without
				// text becomes a bare LoginError. A positive id with text shows the text as a
				// notice and the login goes on.
				if( sessionId == -1 && errbuf.Length > 0 )
				{
					e.Result = new Core.ErrorHandling.LoginError(
						String.Format( "Could not log in at {0}", param.Server ),
						errbuf.ToString()
					);
					return;
				}

				if( sessionId > 0 && errbuf.Length > 0 )
				{
					App.MessageBox( errbuf.ToString() );
				}
				else if( sessionId == -1 )
				{
					e.Result = new Core.ErrorHandling.LoginError();
					return;
				}

				if( SessionMode.Box == mode )
				{
					// Box builds a SessionCommunication carrying the CC-managed flag from the
					// native result; CC builds a ConfigClient.
					comObj = new Core.SessionCommunication();
					(comObj as SessionCommunication).IsCC_Managed = info.IsCC_Managed;
				}
				else
					comObj = new Core.ConfigClient();

				comObj.Hostname = param.Server;
				// When the device reports an empty unit name, the resolved IP is used as the
				// server name.
				comObj.ServerName = info.UnitName == String.Empty ? info.DeviceIp : info.UnitName;
				comObj.SessionID = sessionId;
				comObj.ServerIP = resolvedAddr;
				comObj.ResolvedServerIP = resolvedAddr;
				comObj.LoginName = param.User;
				comObj.AvailableServices = info.AvailableServices;
				comObj.CipherName = info.CipherName;
				comObj.Latency_ms = info.Latency;
				// The inverse of the native auto-update flag; SlowConnectionNotification reads it.
				comObj.AutoUpdateDisabled = !info.AutoUpdateEnabled;
				comObj.Certificate = info.CertIssuedFor;
				comObj.Timezone = info.TimeZone;
				comObj.UnitLoginTime = info.LoginTime;
				comObj.FirmwareVersion = info.FirmwareVersion;

				e.Result = comObj;

				SlowConnectionNotification( comObj );
			}
		}

		/// <summary>
		/// The warning shows only when native login disabled auto-update. The
		/// Settings/SlowConnection threshold, default 40, appears only in the text. Example:
		/// latency 55 and a stored 40 give "Latency is: 55 ms" and "threshold value of 40 ms".
		/// </summary>
		private void SlowConnectionNotification( ISessionCommunication comObj )
		{
			if( comObj.AutoUpdateDisabled )
			{
				String res = "This connection to " + comObj.ServerIP + " is considered as slow!\n";

				res += "For performance reasons, automatic data refresh is disabled for this session.\n";
				res += "\n";
				res += "Latency is: ";
				res += comObj.Latency_ms.ToString() + " ms\n";
				res += "\n";
				res += "The threshold value of ";
				res += AppSettings.read( "Settings", "SlowConnection", 40 ).ToString();
				res += " ms can be changed in Settings / Client Settings";

				App.MessageBox( String.Format( "Auto-Update disabled for {0}\n\n{1}", comObj.ServerIP, res ) );
			}
		}

		/// <summary>
		/// Runs loginProc on the caller's thread with a null sender. It returns the session object,
		/// or null after showing any LoginError; the override cursor is cleared first so the dialog
		/// gets a normal cursor.
		/// </summary>
		public ISessionCommunication connectProc( ConnectParams param )
		{
			ISessionCommunication comObj = null;

			DoWorkEventArgs ev = new DoWorkEventArgs( param );
			this.loginProc( comObj, ev );

			if( ev.Result is ISessionCommunication )
			{
				comObj = (ISessionCommunication) ev.Result;
				return comObj;
			}

			if( ev.Result is Core.ErrorHandling.LoginError )
			{
				Mouse.OverrideCursor = null;
				Core.ErrorHandling.LoginError loginErr = ev.Result as Core.ErrorHandling.LoginError;
				Core.ErrorHandling.ErrorMsgStd.Show(
					loginErr,
					param.Server
				);
			}
			return null;
		}

		private void Window_Loaded( object sender, EventArgs e )
		{
			this.Cursor = Cursors.Arrow;

			// Centering waits for Loaded, because ActualWidth and ActualHeight are only known
			// after layout.
			this.centerWindow();
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			base.OnKeyDown( e );
			// Return goes through doConnect, which ignores the key while a login runs; Escape
			// closes the window.
			if( e.Key == Key.Return )
			{
				this.doConnect( this.m_AddressCombo.Text.Trim(), this.m_userName.Text, this.m_pwd.Password );
			}
			else if( e.Key == Key.Escape )
				this.Close();
		}

		private void m_btnClose_Click( object sender, RoutedEventArgs e )
		{
			this.Close();
		}

		private void m_btnLogin_Click( object sender, RoutedEventArgs e )
		{
			// While connecting, the same button acts as Cancel, and enableElements switches its
			// text.
			if( m_IsConnecting == false )
			{
				this.doConnect( this.m_AddressCombo.Text.Trim(), this.m_userName.Text, this.m_pwd.Password );
			}
			else
			{
				// Cancel connection procedure
				this.doCancel();
			}
		}

		private void m_boxMode_Selected( object sender, RoutedEventArgs e )
		{
			m_mode = SessionMode.Box;
			// m_AddressCombo can still be null when this fires while the XAML is loading. These
			// handlers change only the mode and the recent list, not the caption or the user name.
			if( m_AddressCombo != null )
				this.fillRecentServers( "" );
			this.setFocusToDefControl();
		}

		private void m_mcMode_Selected( object sender, RoutedEventArgs e )
		{
			m_mode = SessionMode.CC;

			if( m_AddressCombo != null )
				this.fillRecentServers( "" );
			this.setFocusToDefControl();
		}
		private void setBackground()
		{
			int background = 0;
			// A custom LoginBgr takes precedence. Otherwise DES-only gives index 2, a low-quality
			// resolution gives 1 and anything else gives 0. Only these three values are produced,
			// so the default branch is never taken.
			if( App.Instance.LoginBgr != null )
			{
				App.Instance.LoginBgr.SetProperties( m_background );

				App.Instance.LoginBgr.SetBgr( this );
			}
			else
			{
				if( !App.Instance.IsDESOnly )
				{
					if( App.Instance.IsLowQualityResolution )
						background = 1;
					else
						background = 0;
				}
				else
					background = 2;

				string uri;
				switch( background )
				{
				case 0:
					uri = "planet.bmp";
					break;
				case 1:
					uri = "planet-256.bmp";
					break;
				case 2:
					uri = "planet_DES_only.bmp";
					break;
				default:
					uri = "planet-256.bmp";
					System.Diagnostics.Debugger.Break();
					break;
				}

				// The bitmap is loaded as a pack URI from the ngadminX assembly's
				// CorporateIdentity images.
				uri = String.Format( "pack://application:,,,/ngadminX;component/Images/CorporateIdentity/{0}", uri );
				BitmapImage bgImage = new BitmapImage( new Uri( uri ) );
				this.m_background.Source = bgImage;
			}
		}

		public void centerWindow()
		{
			// Example: center (960,540), size 400x300 and Offset (20,10) give Left 780 and Top
			// 400.
			Point center = App.Instance.getCenter();
			this.Left = center.X - this.ActualWidth / 2;
			this.Top = center.Y - this.ActualHeight / 2;
			{
				this.Left = this.Left + this.Offset.X;
				this.Top = this.Top + this.Offset.Y;
			}
		}

		private void enableElements( bool enable )
		{
			// Only toggle enable on text boxes to let the mouse cursor
			// propperly change: on text areas the 'rightwards-only' cursor
			// is displayed, on buttons 'default'.
			this.m_pwd.IsEnabled = enable;
			this.m_userName.IsEnabled = enable;
			this.m_AddressCombo.IsEnabled = enable;

			// The button stays enabled during a login, so it can serve as Cancel.
			if( enable )
				m_btnLogin.Content = "Log In";
			else
				m_btnLogin.Content = "Cancel";
		}

		private void setFocus( UIElement element )
		{
			if (element != null)
			{
				// Sets logical focus inside this window's focus scope.
				DependencyObject scope = FocusManager.GetFocusScope( this );
				FocusManager.SetFocusedElement( scope, element );
			}
		}

		private void m_pwd_GotKeyboardFocus( object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e )
		{
			// Selecting all means the next keystroke replaces the old content.
			this.m_pwd.SelectAll();
		}

		private void m_userName_GotKeyboardFocus( object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e )
		{
			this.m_userName.SelectAll();
		}
	}
}
