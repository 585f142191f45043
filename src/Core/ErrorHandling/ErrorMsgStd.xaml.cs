/*
 * Shows a modal message box styled after the Win32 one and returns the code of the button that was
 * pressed. The static Show overloads lead into one core Show, which may hand a plain log-only OK
 * message to the notification list instead of opening a window. Otherwise it builds the dialog on
 * the UI dispatcher, converts link tags in the info text into hyperlinks, and applies the flag
 * bits through setupButtons and setupImage. It then blocks in ShowDialog until a button handler
 * records ButtonResult. A static counter tracks open dialogs for IsOpen, and LoginError carries
 * the message and detail text for login failures.
 */
namespace melleVan.Core.ErrorHandling
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Windows.Input;
	using System.Windows.Interop;
	using System.Windows.Navigation;

	using melleVan.Controls;
	using melleVan.Native;
	using melleVan.Themes;

	public partial class ErrorMsgStd : Window
	{
		#region Static Highlight definition for "[a href='']" removal
		/// <summary>
		/// Captures the URL in "link" and the visible caption in "text"; the lazy ".*?" stops each
		/// match at the nearest "[/a]", so several links in one string match separately.
		/// </summary>
		static Regex FindLinksRegex = new Regex( @"\[a\s+href='(?<link>[^']+)'\](?<text>.*?)\[/a\]", RegexOptions.Compiled );
		#endregion

		/// <summary>
		/// Counts Show calls that are building or showing a dialog, changed only through
		/// Interlocked so IsOpen can be read from any thread.
		/// </summary>
		static int m_instCounter = 0;
		/// <summary>
		/// Set by the button handlers to one of the ID* codes; it stays 0 if the window closes
		/// without any of them running.
		/// </summary>
		public int ButtonResult
		{
			get;
			private set;
		}

		/// <summary>
		/// False hides the system-menu Close item through the hook added in OnSourceInitialized and
		/// makes Escape do nothing; setupButtons sets it per button layout.
		/// </summary>
		public bool CanClose
		{
			get;
			set;
		}

		/// <summary>
		/// Holds only the low four type bits of the flags, which OnPreviewKeyDown uses to decide
		/// what Escape does.
		/// </summary>
		public uint MessageBoxType
		{
			get;
			private set;
		}

		public const uint MB_OK = 0x00000000;
		public const uint MB_OKCANCEL = 0x00000001;
		public const uint MB_ABORTTRYIGNORE = 0x00000002;
		public const uint MB_YESNOCANCEL = 0x00000003;
		public const uint MB_YESNO = 0x00000004;
		public const uint MB_RETRYCANCEL = 0x00000005;
		public const uint MB_AGREECONTINUECANCEL = 0x0000000E;

		public const uint MB_ICONHAND = 0x00000010;
		public const uint MB_ICONQUESTION = 0x00000020;
		public const uint MB_ICONEXCLAMAION = 0x00000030;
		public const uint MB_ICONASTERISK = 0x00000040;
		public const uint MB_DEFBTN0 = 0x00000000;
		public const uint MB_DEFBTN1 = 0x00000100;
		public const uint MB_DEFBTN2 = 0x00000200;
		public const uint MB_DEFBTN3 = 0x00000300;

		public const uint MB_LOGONLY = 0x10000000;
		public const uint MB_DONOTLOG = 0x20000000;

		/// <summary>
		/// The masks split one flags word into fields, e.g. 0x10000123 gives type 3, icon 0x20,
		/// default button 0x100 and extra bits 0x10000000.
		/// </summary>
		public const uint MB_TYPEMASK = 0x0000000f;
		public const uint MB_ICONMASK = 0x000000f0;
		public const uint MB_DEFBMASK = 0x00000f00;
		public const uint MB_EXTRAMASK = 0xF0000000;

		public const int IDOK = 1 ;   // Return value of OK button
		public const int IDCANCEL = 2 ;   // Return value of CANCEL button
		public const int IDABORT = 3 ;   // Return value of ABORT button
		public const int IDRETRY = 4 ;   // Return value of RETRY button
		public const int IDIGNORE = 5 ;  // Return value of IGNORE button
		public const int IDYES = 6;// Return value of YES button
		public const int IDNO = 7 ;   // Return value of NO button

		public const int SC_CLOSE = 0xf060; //0xf060 Command to close this window (see MSDN)

		public static bool IsOpen()
		{
			return m_instCounter > 0;
		}

		/// <summary>
		/// Shows nothing when the message is empty, which is the state of a default-constructed
		/// LoginError; otherwise the details start expanded (showDetails 1).
		/// </summary>
		public static void Show( LoginError loginError, string server )
		{
			if ( loginError.ErrorMessage != string.Empty )
				Show( "Connection Error", "Connection to " + server + " failed.", loginError.ErrorMessage, loginError.ErrorDetails, MB_OK, 1 );
		}

		public static void Show( string title, string header, string info )
		{
			Show( title, header, info, "", MB_OK, 0 );
		}

		public static void Show( string title, string header, string info, string details )
		{
			Show( title, header, info, details, MB_OK, 0 );
		}

		/// <summary>
		/// Blocks the caller until the dialog closes and returns the ID* code of the pressed
		/// button, IDOK when the message went only to the notification list, or 0 when no button
		/// result was recorded.
		/// </summary>
		public static int Show( string title, string header, string info, string details, uint flags, int showDetails = 0 )
		{
			// When a tab is being closed, that tab is selected again before anything is logged or
			// shown.
			if ( App.Instance.MainFrameWnd.ClosingTabIndex != -1 )
				App.Instance.MainFrameWnd.ChromeTabCtrl.SelectedIndex = App.Instance.MainFrameWnd.ClosingTabIndex;

			// Goes to the notification list only when the extra bits are exactly MB_LOGONLY and
			// the type is MB_OK; if AddMessage returns false, a normal dialog is shown instead.
			if ( ( ( flags & MB_EXTRAMASK ) == MB_LOGONLY ) && ( ( flags & MB_DONOTLOG ) == 0 ) && ( ( flags & MB_TYPEMASK ) == MB_OK ) )
			{
				if ( melleVan.Core.Notification.NotificationControl.AddMessage( title, header, info, details, flags, showDetails, 0 ) )
					return IDOK;
			}

			int res = 0;

			// Raised before the dispatcher call and lowered in finally, so IsOpen is true for the
			// whole time the dialog is open and falls back even if building or showing it throws.
			Interlocked.Increment( ref m_instCounter );
			try
			{
				// Invoke is synchronous, so the lambda runs on the UI thread and res is assigned
				// before Show returns.
				App.Instance.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Normal, new VoidDelegate( () =>
				{
					ErrorMsgStd msg = new ErrorMsgStd();
					msg.Title = title.Length == 0 ? CI.Product : CI.Product + " - " + title;
					msg.m_Header.Text = header;
					if ( info == string.Empty ) msg.m_Info.Visibility = Visibility.Collapsed;
					else msg.m_Info.Visibility = Visibility.Visible;

					// For "Go [a href='x']y[/a] now" the loop produces "Go ", a Hyperlink with
					// caption "y", then " now"; text between two links becomes the afterText of
					// the earlier one.
					MatchCollection matches = FindLinksRegex.Matches( info );
					int count = matches.Count;
					if ( count == 0 )
					{
						msg.m_Info.Text = info;
					}
					else
					{
						List<object> inlines = new List<object>();
						for ( int i = 0; i < matches.Count; i++ )
						{
							Match m = matches[ i ];

							bool is_last = ( i == matches.Count - 1 );
							bool is_first = ( i == 0 );

							string beforeText = string.Empty;
							string afterText = string.Empty;

							string text = m.Groups[ "text" ].Value;
							int textStart = m.Groups[ "text" ].Index;
							int textEnd = m.Groups[ "text" ].Index + text.Length;

							string link = m.Groups[ "link" ].Value;
							// Index of the opening "[" of the link tag and the end of the whole tag,
							// just after "[/a]". For "Go [a href='x']y[/a]" the tag spans 3 to 20.
							int linkStart = m.Index;
							int linkEnd = m.Index + m.Length;

							// Only the first match takes the text before it; later matches get
							// their leading text as the previous match's afterText.
							if ( is_first )
							{
								beforeText = info.Substring( 0, linkStart );
							}
							if ( is_last )
							{
								afterText = info.Substring( linkEnd );
							}
							else
							{
								int next_linkStart = matches[ i + 1 ].Index;
								afterText = info.Substring( linkEnd, next_linkStart - linkEnd );
							}

							Hyperlink val_link = new Hyperlink();
							val_link.NavigateUri = new Uri( link );
							val_link.RequestNavigate += new RequestNavigateEventHandler( hyperlink_RequestNavigate );
							val_link.Inlines.Add( text );
						
							if ( is_first )
								inlines.Add( beforeText );
						
							inlines.Add( val_link );

							if ( afterText.Length > 0 )
								inlines.Add( afterText );
						
						}
						msg.m_Info.Inlines.Clear();

						// Strings become Run inlines and Hyperlinks are added as they are, keeping
						// the order from the loop.
						foreach ( object item in inlines )
						{
							if ( item is string )
							{
								msg.m_Info.Inlines.Add( item as string );
							}
							else if ( item is Hyperlink )
							{
								msg.m_Info.Inlines.Add( item as Hyperlink );
							}
						}
					}

					// setupButtons must run before ShowDialog, because it sets CanClose, which
					// OnSourceInitialized reads when the window's handle is created.
					msg.setupButtons( flags );
					msg.setupImage( flags );

					// With no header, the info text is shown in the header block using the info
					// font, and the info block is hidden.
					if ( header.Length == 0 )
					{
						msg.m_Header.FontFamily = msg.m_Info.FontFamily;
						msg.m_Header.FontSize = msg.m_Info.FontSize;
						msg.m_Header.FontWeight = msg.m_Info.FontWeight;
						msg.m_Header.Foreground = msg.m_Info.Foreground;
						msg.m_Header.Text = info;
						msg.m_Header.Visibility = Visibility.Visible;
						msg.m_Info.Visibility = Visibility.Collapsed;
					}
					if ( details == null || details.Length == 0 )
					{
						// Hidden rather than Collapsed, so the expander keeps its layout space.
						msg.m_DetailExpander.Visibility = Visibility.Hidden;
						msg.m_DetailBorder.Visibility = Visibility.Collapsed;
						msg.btnCopyDetails.Visibility = Visibility.Collapsed;
					}
					else
					{
						msg.m_Details.Text = details;
						msg.m_DetailExpander.IsExpanded = showDetails != 0;
						// Called directly so the border visibility and expander caption match the
						// IsExpanded value just set.
						msg.m_DetailExpander_Expanded( null, null );
						msg.btnCopyDetails.Visibility = Visibility.Visible;
					}

					msg.ShowActivated = true;
					if ( App.Instance.GetTopWindow() != null )
						msg.Owner = App.Instance.GetTopWindow();

					// With no owner or an inactive owner, the tray icon is flashed using the main
					// window's handle and the dialog gets a taskbar button so it can be found.
					if ( msg.Owner == null || !msg.Owner.IsActive )
					{
						IntPtr ptrMainWindow = new System.Windows.Interop.WindowInteropHelper( App.Instance.MainFrameWnd ).Handle;
						norraTec.FlashTrayIcon( ptrMainWindow );
						msg.ShowInTaskbar = true;
					}

					norraTec.ClosePopupMenu();

					msg.ShowDialog();

					res = msg.ButtonResult;
				} ) );
			}
			finally
			{
				Interlocked.Decrement( ref m_instCounter );
			}
			return res;
		}

		static void hyperlink_RequestNavigate( object sender, RequestNavigateEventArgs e )
		{
			// Hands the URL to the shell, which opens it with the registered default handler.
			System.Diagnostics.Process.Start( e.Uri.ToString() );
		}

		public ErrorMsgStd()
		{
			InitializeComponent();
			
			ButtonResult = 0;
			CanClose = true;
			btnCopyDetails.Visibility = Visibility.Collapsed;
		}

		protected override void OnActivated( EventArgs e )
		{
			base.OnActivated( e );
			uint WS_MINIMIZEBOX = 0x00020000;
			uint WS_MAXIMIZEBOX = 0x00010000;
			IntPtr hwnd = new WindowInteropHelper( this ).Handle;
			// Clears the minimize and maximize bits from the window style each time it is
			// activated, leaving the other style bits as they were.
			uint val = (uint) ( melleVan.Native.User32.GetWindowLongPtr( hwnd, GWL.STYLE ).ToInt32() ) &  ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
			melleVan.Native.User32.SetWindowLongPtr( hwnd, GWL.STYLE, new IntPtr( val ) );
		}

		private void m_DetailExpander_Expanded( object sender, System.Windows.RoutedEventArgs e )
		{
			if ( m_DetailExpander.IsExpanded )
			{
				m_DetailBorder.Visibility = Visibility.Visible;
				m_DetailExpander.Header = "Hide details";
			}
			else
			{
				m_DetailBorder.Visibility = Visibility.Collapsed;
				m_DetailExpander.Header = "Show details";
			}
		}

		/// <summary>
		/// Sets the icon from the icon bits of the flags, e.g. 0x30 selects the exclamation image;
		/// any other value collapses the image.
		/// </summary>
		public void setupImage( uint flags )
		{
			imgIcon.Source = null;
			string imag = string.Empty;
			string app = "pack://application:,,,/ngadminX;component/Images";
			switch ( flags & MB_ICONMASK )
			{
				case MB_ICONHAND: imag = "msbBox_Hand.png"; break;
				case MB_ICONQUESTION: imag = "msbBox_Question.png"; break;
				case MB_ICONEXCLAMAION: imag = "msbBox_Exclamation.png"; break;
				case MB_ICONASTERISK: imag = "msbBox_Asterisk.png"; break;
				default: break;
			}
			if ( imag != string.Empty )
			{
				string path = string.Format( "{0}/{1}", app, imag );
				imgIcon.Source = new BitmapImage( new Uri( path ) );
			}
			else
			{
				imgIcon.Visibility = Visibility.Collapsed;
			}
		}

		protected override void OnPreviewKeyDown( System.Windows.Input.KeyEventArgs e )
		{
			base.OnPreviewKeyDown( e );

			// Escape is always consumed; when closing is allowed, MB_OK acts as OK and MB_OKCANCEL
			// or MB_YESNOCANCEL act as Cancel, and other types leave the dialog open.
			if ( e.Key == Key.Escape )
			{
				e.Handled = true;
				if ( CanClose )
				{
					bool bClose = false;
					switch ( MessageBoxType )
					{
						case MB_OK: btnOk_Click(null, null); bClose = true; break;

						case MB_OKCANCEL:
						case MB_YESNOCANCEL:    btnCancel_Click(null, null); bClose = true; break;
						case MB_YESNO: break;
						default: break;
					}
					if ( bClose )
						Close();
				}
			}
		}

		/// <summary>
		/// Also stores MessageBoxType and CanClose, which the Escape handling and the close-button
		/// hook depend on.
		/// </summary>
		public void setupButtons( uint flags )
		{
			MessageBoxType = flags & MB_TYPEMASK;

			btnCancel.Visibility = Visibility.Collapsed;
			btnNo.Visibility = Visibility.Collapsed;
			btnYes.Visibility = Visibility.Collapsed;
			btnOk.Visibility = Visibility.Collapsed;
			btnRetry.Visibility = Visibility.Collapsed;

			switch ( flags & MB_TYPEMASK )
			{
				case MB_OK: btnOk.Visibility = Visibility.Visible; CanClose = true; break;
				case MB_OKCANCEL: btnOk.Visibility = Visibility.Visible; btnCancel.Visibility = Visibility.Visible; CanClose = true; break;
				case MB_YESNO: btnYes.Visibility = Visibility.Visible; btnNo.Visibility = Visibility.Visible; CanClose = false; break;
				case MB_YESNOCANCEL: btnYes.Visibility = Visibility.Visible; btnNo.Visibility = Visibility.Visible; btnCancel.Visibility = Visibility.Visible; CanClose = true; break;
				case MB_AGREECONTINUECANCEL: btnYes.Visibility = Visibility.Visible; btnCancel.Visibility = Visibility.Visible; 
						 // The Yes button is relabeled "Continue" and stays disabled until the
						 // agree box is checked (see btnCheckAgree_Click).
						 btnCheckAgree.Visibility = Visibility.Visible; btnYes.IsEnabled = false; btnYes.Content = "Continue"; CanClose = false; break;
				case MB_RETRYCANCEL: btnRetry.Visibility = Visibility.Visible; btnCancel.Visibility = Visibility.Visible; CanClose = true; break;
				case MB_ABORTTRYIGNORE: break;
				default: break;
			}

			int default_button = 0;
			switch ( flags & MB_DEFBMASK )
			{
				case MB_DEFBTN0: default_button = 0; break;
				case MB_DEFBTN1: default_button = 1; break;
				case MB_DEFBTN2: default_button = 2; break;
				case MB_DEFBTN3: default_button = 3; break;
			}

			// Buttons are ranked Yes, No, Cancel, OK no matter how they are placed, so
			// MB_YESNOCANCEL | MB_DEFBTN1 makes No the default button.
			List<Button> buttonlist = new List<Button>();
			if ( btnYes.Visibility == Visibility.Visible )
				buttonlist.Add( btnYes );

			if ( btnNo.Visibility == Visibility.Visible )
				buttonlist.Add( btnNo );

			if ( btnCancel.Visibility == Visibility.Visible )
				buttonlist.Add( btnCancel );

			if ( btnOk.Visibility == Visibility.Visible )
				buttonlist.Add( btnOk );

			// A default index past the visible buttons falls back to the first one, e.g. MB_OK |
			// MB_DEFBTN2 gives index 2 with one button, so OK is used.
			if ( ( default_button + 1 ) > buttonlist.Count )
			{
				if ( buttonlist.Count > 0 )
				{
					buttonlist[ 0 ].IsDefault = true;
					buttonlist[ 0 ].Focus();
				}
			}
			else
			{
				buttonlist[ default_button ].IsDefault = true;
				buttonlist[ default_button ].Focus();
			}
		}

		protected override void OnGotFocus( RoutedEventArgs e )
		{
			base.OnGotFocus( e );
		}
		protected override void OnGotKeyboardFocus( KeyboardFocusChangedEventArgs e )
		{
			base.OnGotKeyboardFocus( e );
		}

		private void btnCancel_Click( object sender, RoutedEventArgs e )
		{
			ButtonResult = IDCANCEL;
			SetDialogResult( false );
		}

		private void btnRetry_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			ButtonResult = IDRETRY;
			SetDialogResult( true );
		}

		private void btnOk_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			ButtonResult = IDOK;
			SetDialogResult( true );
		}

		private void btnYes_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			ButtonResult = IDYES;
			SetDialogResult( true );
		}

		private void btnNo_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			ButtonResult = IDNO;
			SetDialogResult( false );
		}

		#region InvalidOperation hack
		/// <summary>
		/// WPF throws InvalidOperationException when DialogResult is set on a window not shown
		/// through ShowDialog; the catch reports it through Assert.Break instead of passing it to
		/// the caller.
		/// </summary>
		private void SetDialogResult( bool? result )
		{
			try
			{
				DialogResult = result;
			}
			catch
			{
				Assert.Break( "crash prevented. invastigate what the source is!" );
			}
		}
		#endregion

		private void btnCheckAgree_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			btnYes.IsEnabled = ( btnCheckAgree.IsChecked == true );
		}

		/// <summary>
		/// The hook is added only when CanClose is already false at handle creation, so changing
		/// CanClose afterwards does not add or remove it.
		/// </summary>
		protected override void OnSourceInitialized( EventArgs e )
		{
			base.OnSourceInitialized( e );

			if ( !CanClose )
			{
				HwndSource source = PresentationSource.FromVisual( this ) as HwndSource;
				if ( source != null )
				{
					source.AddHook( new HwndSourceHook( hwndSourceHook ) );
				}
			}
		}

		/// <summary>
		/// On WM_SHOW the Close item of the system menu is grayed; the hook returns zero and leaves
		/// handled false, so normal processing continues.
		/// </summary>
		IntPtr hwndSourceHook( IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled )
		{
			const uint WM_CLOSE = 0x0010; 
			const uint WM_SHOW = 0x0018;

			IntPtr hMenu;
			if ( msg == WM_SHOW )
			{
				hMenu = melleVan.Native.User32.GetSystemMenu( hwnd, false );
				if ( hMenu != IntPtr.Zero )
				{
					melleVan.Native.User32.EnableMenuItem( hMenu, SC.CLOSE, MF.GRAYED );
				}
				else if ( msg == WM_CLOSE )
				{
					//Do nothing!
					handled = true;
				}
			}
			return IntPtr.Zero; 
		}


		private void btnCopyDetails_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			try
			{
				// Copies the raw details text; clipboard access can fail, for example when another
				// process holds the clipboard, and that failure is shown in a standard message
				// box.
				System.Windows.Clipboard.SetText( m_Details.Text );
			}
			catch ( Exception ex )
			{
				System.Windows.MessageBox.Show( "Failed to copy details to clipboard: " + ex.Message, "Copy Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error );
			}
		}

		
	}

	/// <summary>
	/// Holds the message and detail strings for a failed login; the default constructor sets both
	/// to empty, so Show(LoginError, string) displays nothing for it.
	/// </summary>
	public class LoginError
	{
		string m_strErrorMessage;
		string m_strErrorDetails;
		public string ErrorMessage { get { return m_strErrorMessage; } set { m_strErrorMessage = value; } }
		public string ErrorDetails { get { return m_strErrorDetails; } set { m_strErrorDetails = value; } }

		public LoginError()
		{
			m_strErrorMessage = string.Empty;
			m_strErrorDetails = string.Empty;
		}

		public LoginError( string message, string details )
		{
			m_strErrorMessage = message;
			m_strErrorDetails = details;
		}
	}
}
