/*
 * Static helpers for the configuration view. create turns a ConfigWSEntry into a styled
 * ConfigNGClickable in three steps: a base style chosen by type, then the entry's attribute
 * overrides, then its active check, so later steps win over earlier ones. ParseMargin and
 * ModuleToImage turn configuration strings into a Thickness or an image name. The two Animate
 * methods start the WPF animations ConfigNGGroup uses for its highlight and resize effects.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using melleVan.Core.ConfigWS;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace melleVan.Controls
{
	class ConfigNGHelper
	{
		internal enum ClickableElement
		{
			Action,
			Node,
			Label
		}

		//"vpnserver" "mailgw" "spamfilter" "virscan" "policyserver" "firewall" "ftpgw" "ospf" "snmp" "sshprx" "dhcpe" "dns"
		internal const string ModNameVPN = "vpnserver";
		internal const string ModNameFirewall = "firewall";
		internal const string ModNamePolSrv = "policyserver";
		internal const string ModNameMailGW = "mailgw";
		internal const string ModNameSpam = "spamfilter";
		internal const string ModNameVirus = "virscan";
		internal const string ModNameFTP = "ftpgw";
		internal const string ModNameOSPF = "ospf";
		internal const string ModNameSNMP = "snmp";
		internal const string ModNameSSHPrx = "sshprx";
		internal const string ModNameDHCP = "dhcpe";
		internal const string ModNameDNS = "dns";

		/// <summary>
		/// Fallbacks ConfigNGGroup uses when columns, columnwidth or rowheight are missing or
		/// malformed.
		/// </summary>
		internal const int DefaultColumns = 5;
		internal const int DefaultColumnWidth = 200;
		internal const double DefaultRowHeight = 30;

		internal static string getImageFromIndex(int idx)
		{
			string name = string.Empty;
			return name;
		}

		internal static ConfigNGClickable create(ConfigWSEntry entry, string text, ConfigNGElementClicked clickCB)
		{
			ConfigNGClickable clickable = null;
			string debugStr = string.Empty;
			ConfigWSEntry.ConfigWSEntryType cwsType = entry.Type;

			//handle exceptions
			if ((entry.Type == ConfigWSEntry.ConfigWSEntryType.SUPERNODE && entry.ParentEntry.Type == ConfigWSEntry.ConfigWSEntryType.SUPERNODE)
				|| (entry.hasAttribute("blind") && entry.getAttribute("blind") == "1"))
			{
				// A supernode directly under another supernode, or any entry with blind="1", is
				// styled as a NODE. The nested check reads ParentEntry.Type, so a supernode passed
				// here needs a ParentEntry.
				cwsType = ConfigWSEntry.ConfigWSEntryType.NODE;
			}


			//create controls
			SolidColorBrush inact = new SolidColorBrush(Colors.Gray);
			clickable = new ConfigNGClickable(entry, text, clickCB);

			// Base styles: ACTION is black and bold, NODE and DIRNODE are blue, LABEL is black and
			// not clickable, and SUPERNODE is black at size 16. Any other type throws
			// ArgumentException.
			switch (cwsType)
			{
				case ConfigWSEntry.ConfigWSEntryType.ACTION:
					clickable.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
					clickable.FontWeight = FontWeights.Bold;
					clickable.FontSize = 12;
					clickable.TextDecorations = null;
					clickable.CanClick = true;
					break;
				case ConfigWSEntry.ConfigWSEntryType.NODE:
				case ConfigWSEntry.ConfigWSEntryType.DIRNODE:
					clickable.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255));
					clickable.FontSize = 12;
					clickable.TextDecorations = null;
					clickable.CanClick = true;
					break;
				case ConfigWSEntry.ConfigWSEntryType.LABEL:
					clickable.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
					clickable.FontSize = 12;
					clickable.TextDecorations = null;
					clickable.CanClick = false;
					break;
				case ConfigWSEntry.ConfigWSEntryType.SUPERNODE:
					clickable.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
					clickable.FontSize = 16;
					clickable.CanClick = true;
					clickable.TextDecorations = null;
					break;
				default:
					throw new ArgumentException("ConfigWSEntry type not supported!");
			}



			//apply Attributes
			if (entry.hasAttribute("hidden") && entry.getAttribute("hidden") == "1")
			{ 
				try {
					clickable.Visibility = Visibility.Collapsed;
				}
				catch (Exception ex)
				{ 
					System.Windows.Forms.MessageBox.Show(ex.Message);
				}
			}
			if (entry.hasAttribute("fontsize"))
			{
				try {
					double fs = Convert.ToDouble(entry.getAttribute("fontsize"));
					clickable.FontSize = fs;
				}
				catch (FormatException ex)
				{
					throw ex;
				}
				catch (OverflowException ex)
				{
					throw ex;
				}
			}
			if (entry.hasAttribute("fontcolor"))
			{
				string hexCol = entry.getAttribute("fontcolor");
				try {
					// fontcolor is six hex digits RRGGBB, and each pair is parsed as a base-16
					// byte, so FF8000 gives 255, 128, 0. A shorter string or a non-hex digit
					// propagates the exception to the caller.
					byte _r = Convert.ToByte(string.Format("0x{0}", hexCol.Substring(0, 2)), 16);
					byte _g = Convert.ToByte(string.Format("0x{0}", hexCol.Substring(2, 2)), 16);
					byte _b = Convert.ToByte(string.Format("0x{0}", hexCol.Substring(4, 2)), 16);
					SolidColorBrush fontCol = new System.Windows.Media.SolidColorBrush(Color.FromRgb(_r, _g, _b));
					clickable.Foreground = fontCol;
				}
				catch (ArgumentException ex) {
					throw ex;
				}
				catch (FormatException ex)
				{
					throw ex;
				}
				catch (OverflowException ex)
				{
					throw ex;
				}
			}
			// The weight is reset here for every entry, after the type styling, so only fontbold=1
			// leaves text bold.
			clickable.FontWeight = FontWeights.Normal;
			if (entry.hasAttribute("fontbold"))
			{
				try {
					int value = Convert.ToInt32(entry.getAttribute("fontbold"));
					if (value == 1) clickable.FontWeight = FontWeights.Bold;
				}
				catch (FormatException ex) {
					throw ex;
				}
				catch (OverflowException ex) {
					throw ex;
				}
			}
			// align is two letters, vertical then horizontal: c, t or b, then l, r or c. An x or
			// any other letter leaves that axis unchanged, and tl gives Top and Left. Any other
			// length shows a message and falls back to Center and Left.
			if (entry.hasAttribute("align"))
			{
				string align = entry.getAttribute("align");
				if (align.Length == 2)
				{
					switch (align[0])
					{
						case ('c'):
							clickable.VerticalAlignment = VerticalAlignment.Center;
							break;
						case ('t'):
							clickable.VerticalAlignment = VerticalAlignment.Top;
							break;
						case ('b'):
							clickable.VerticalAlignment = VerticalAlignment.Bottom;
							break;
						case ('x'): //skip
							break;
					}
					switch (align[1])
					{
						case ('l'):
							clickable.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
							break;
						case ('r'):
							clickable.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
							break;
						case ('c'):
							clickable.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
							break;
						case ('x'): //skip	
							break;
					}
				}
				else
				{
					App.MessageBox(string.Format("Invalid attribute {0}, requires length of 2", align));
					clickable.VerticalAlignment = System.Windows.VerticalAlignment.Center;
					clickable.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				}
			}
			
			// The active check runs last, so an inactive entry ends up disabled, unclickable and
			// normal weight whatever its attributes said.
			if (clickable.CheckActive() == false)
			{
				clickable.CanClick = false;
				clickable.IsEnabled = false;
				clickable.TextDecorations = null;
				clickable.FontWeight = FontWeights.Normal;
			}
			else
			{
				clickable.IsEnabled = true;
			}


			return clickable;
		}

		internal static ConfigNGClickable createTopAction(ConfigWSEntry entry, string text, ConfigNGElementClicked clickCB)
		{
			// Forces normal weight and size 16 after the general styling, overriding the fontsize
			// and fontbold attributes.
			ConfigNGClickable c = ConfigNGHelper.create(entry, text, clickCB);
			c.FontWeight = FontWeights.Normal;
			c.FontSize = 16;
			return c;
		}

		internal static Thickness ParseMargin(string data)
		{
			// Expects four ';'-separated numbers in Thickness order: left, top, right, bottom. A
			// wrong count returns a zero Thickness. A parse failure keeps the values read before
			// it, so 5;x;3;4 gives left 5 and zeros elsewhere.
			string[] param = data.Split(';');
			if (param.Length != 4)
			{
				App.MessageBox(string.Format("Invalid parameter count for imgmargin! {0} instead of 4", param.Length));
				return new Thickness();
			}
			double x;
			double y;
			double z;
			double w;
			x = y = z = w = 0;
			try
			{
				x = Convert.ToDouble(param[0]);
				y = Convert.ToDouble(param[1]);
				z = Convert.ToDouble(param[2]);
				w = Convert.ToDouble(param[3]);
			}
			catch (Exception)
			{
				App.MessageBox(string.Format("Error parsing Margin from '{0}' !", data));
			}
			return new Thickness(x, y, z, w);
		}



		public ConfigNGHelper()
		{ }

		internal static string ModuleToImage(string module)
		{
			return ModuleToImage(module, false);
		}

		/// <summary>
		/// firewall with the extension gives fw.png. An unmapped name gives an empty string, or
		/// just .png when the extension is requested.
		/// </summary>
		internal static string ModuleToImage(string module, bool extentsion)
		{
			string image = string.Empty;
			switch (module)
			{
				case ModNameFirewall: image = "fw"; break;
				case ModNameVPN: image = "vpn"; break;
				case ModNameVirus: image = "shield_red"; break;
				case ModNameSpam: image = "spam"; break;
				case ModNamePolSrv: image = "entegra"; break;
				case ModNameMailGW: image = ModNameMailGW; break;
			}
			if (extentsion)
				image += ".png";
			return image;
		}

		internal static void AnimateBrush(Brush brush, DependencyProperty prop, double timeInSec, System.Windows.Media.Color toColor)
		{
			// No From value is set, so the colour animates from the brush's current colour.
			ColorAnimation anim = new ColorAnimation();
			anim.To = toColor;
			anim.Duration = TimeSpan.FromSeconds(timeInSec);
			brush.BeginAnimation(prop, anim);
		}

		internal static void AnimateDouble(UIElement element, DependencyProperty dp, double animateTo, double timeInSec)
		{
			// With no From value the animation runs from the current value. By WPF's default fill
			// it keeps holding the target afterwards, which masks later plain assignments to the
			// same property.
			Storyboard storyBoard = new Storyboard();
			DoubleAnimation storyAnimation = new DoubleAnimation(animateTo,
				new Duration(TimeSpan.FromSeconds(timeInSec)));
			element.BeginAnimation(dp, storyAnimation);
		}
	}
}
