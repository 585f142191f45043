/*
 * Displays one logged message as a user control and converts it to text for the clipboard or for
 * export as a list of lines. SetFlags decodes the same flag layout used by the message box: the
 * low four bits give the button type, bits 4 to 7 pick the icon, and the top four bits mark
 * log-only entries. A storyboard built in the constructor pulses the background when
 * StartHighlight is called.
 */
namespace melleVan.Core.Notification
{
	using System;
	using System.Collections.Generic;
	using System.Media;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Media.Imaging;

	public partial class MessageControl : UserControl
	{
		public uint MessageBoxType { get; private set; }

		bool m_bMessageBoxLogOnly = false;
		public bool MessageBoxLogOnly { get { return m_bMessageBoxLogOnly; } private set { m_bMessageBoxLogOnly = value; } }

		public string MessageBoxTypeString
		{
			get
			{
				// Known type codes map to their constant names; any other value is returned as its
				// decimal number, e.g. 9 gives "9".
				switch ( MessageBoxType )
				{
					case 0 /*MB_OK*/ : return "MB_OK";
					case 1 /*MB_OKCANCEL*/: return "MB_OKCANCEL";
					case 2 /*MB_ABORTTRYIGNORE*/: return "MB_ABORTTRYIGNORE";
					case 3 /*MB_YESNOCANCEL*/: return "MB_YESNOCANCEL";
					case 4 /*MB_YESNO*/: return "MB_YESNO";
					case 5 /*MB_RETRYCANCEL*/: return "MB_RETRYCANCEL";
					case 14 /*MB_AGREECONTINUECANCEL*/: return "MB_AGREECONTINUECANCEL";
				}
				return MessageBoxType.ToString();
			}
		}

		Storyboard m_storyMessageHighlight = null;
		public MessageControl()
		{
			InitializeComponent();

			// Each iteration fades from transparent to light gray and back in 500 ms each way, and
			// five iterations make a pulse of about five seconds.
			ColorAnimation ca = new ColorAnimation()
			{
				From = Colors.Transparent,
				To = Colors.LightGray,
				RepeatBehavior = new System.Windows.Media.Animation.RepeatBehavior( 5f ),
				Duration = new System.Windows.Duration( TimeSpan.FromMilliseconds( 500 ) ),
				AutoReverse = true
			};
			m_storyMessageHighlight = new Storyboard();
			Storyboard.SetTarget( ca, mainGrid );
			// The path requires mainGrid's Background to be a SolidColorBrush that can be
			// animated; otherwise Begin cannot resolve the target.
			Storyboard.SetTargetProperty( ca, new PropertyPath( "(Grid.Background).(SolidColorBrush.Color)" ) );
			m_storyMessageHighlight.Children.Add( ca );
		}

		/// <summary>
		/// Time, title and header lines are always included, each ended by CRLF; Info and Details
		/// lines only when their text is non-empty.
		/// </summary>
		public string Text
		{
			get
			{
				string text = "Message Time: " + m_Time.Text + "\r\n";
				text += "Title: " + m_Title.Text + "\r\n";
				text += "Header: " + m_Header.Text + "\r\n";

				if ( m_Info.Text.Length > 0 )
					text += "Info: " + m_Info.Text + "\r\n";

				if ( m_Details.Text.Length > 0 )
					text += "Details: " + m_Details.Text + "\r\n";

				return text;
			}
		}

		public void CopyToClip()
		{
			Clipboard.SetText( Text );
		}

		public void StartHighlight()
		{
			m_storyMessageHighlight.Begin();
		}

		///////////////////////////////////////////////////
		public void m_DetailExpander_Expanded( object sender, System.Windows.RoutedEventArgs e )
		{
			// Returns early if the expander raises the event before m_DetailBorder has been
			// assigned.
			if ( m_DetailBorder == null )
				return;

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

		public void SetupImage( uint flags )
		{
			imgIcon.Source = null;
			string imag = string.Empty;
			string app = "pack://application:,,,/ngadminX;component/Images";
			switch ( flags & 0x000000f0 )
			{
				case 0x00000010 /*MB_ICONHAND*/: imag = "msbBox_Hand.png"; break;
				case 0x00000020 /*MB_ICONQUESTION*/: imag = "msbBox_Question.png"; break;
				case 0x00000030 /*MB_ICONEXCLAMAION*/: imag = "msbBox_Exclamation.png"; break;
				case 0x00000040 /*MB_ICONASTERISK*/: imag = "msbBox_Asterisk.png"; break;
				default: break;
			}
			if ( imag != string.Empty )
			{
				string path = string.Format( "{0}/{1}", app, imag );
				imgIcon.Source = new BitmapImage( new Uri( path ) );
				imgIcon.Visibility = Visibility.Visible;
			}
			else
			{
				imgIcon.Visibility = Visibility.Collapsed;
			}
		}
		public void SetFlags( uint flags )
		{
			SetupImage( flags );

			MessageBoxType = 0x0000000f & flags;
			// True only when the top four bits equal exactly 0x10000000, so 0x30000000 gives
			// false; e.g. flags 0x10000031 give type 1, the exclamation icon and log-only.
			MessageBoxLogOnly = ( ( flags & 0xF0000000 ) == 0x10000000 /*MB_LOGONLY*/ );
		}

		/// <summary>
		/// Unlike Text, this returns one entry per section with the section text on a new line,
		/// leaves out the time and ends with the type name.
		/// </summary>
		public List<string> GetMessageControlAsString()
		{
			List<string> data = new List<string>()
			{
				"Title: " + m_Title.Text,
				"Header:\r\n" + m_Header.Text,
			};

			if ( m_Info.Text.Length > 0 )
				data.Add( "Info:\r\n" + m_Info.Text );

			if ( m_Details.Text.Length > 0 )
				data.Add( "Details:\r\n" + m_Details.Text );
			data.Add( "Message Type: " + MessageBoxTypeString );

			return data;
		}
	}
}
