/*
 * Shows a modal window that hosts a Windows Forms WebBrowser on an activation page, whose address
 * is built from the serial, model, hash and optional MAC, license and master parameters. Customer
 * data from earlier runs arrives as an ampersand-separated string, is parsed into OldCustomerData,
 * and is written into the page's owner and purchase fields once an activation page finishes
 * loading. When the browser next navigates to an activation address, the form's current values are
 * read into NewCustomerData and both browser handlers are detached. On close, unless opened with
 * triggeredFromCC set to 1, the chosen save mode is stored, and NewCustomerData is written to
 * AppSettings only when the mode is nonzero.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;


using System.Windows.Controls;

namespace melleVan.Core
{
	/// <summary>
	/// Interaction logic for WebBrowserActivation.xaml
	/// </summary>
	public partial class WebBrowserActivation : Window
	{
		/// <summary>
		/// Created in the constructor and placed in WinFormsHost, so the Windows Forms control is
		/// shown inside the WPF window.
		/// </summary>
		private System.Windows.Forms.WebBrowser webBrowser;

		/// <summary>
		/// Keys are the raw names from customerData, such as owner_info[first_name], plus
		/// macAddress; values are kept exactly as given, with no URL decoding.
		/// </summary>
		private System.Collections.Generic.SortedDictionary<string, string> OldCustomerData = new System.Collections.Generic.SortedDictionary<string, string>();
		/// <summary>
		/// Filled only by webBrowser_Navigating and read only by the Closing handler.
		/// </summary>
		private System.Collections.Generic.SortedDictionary<string, string> NewCustomerData = new System.Collections.Generic.SortedDictionary<string, string>();

		/// <summary>
		/// When false, the Closing handler writes nothing at all, not even the save mode.
		/// </summary>
		private bool AllowOwnerDataSaving = true;

		/// <summary>
		/// Serves both as the base of the navigation URL and as the substring that identifies
		/// activation pages in both browser handlers.
		/// </summary>
		private string activationBaseUrl = "https://www.vendor.example/activate/ns";

		/// <summary>
		/// ShowDialog blocks the caller until the window closes; the window is centred and owned by
		/// the application's main window.
		/// </summary>
		public static void FunctionToShowWebBrowserActivation(string serial, string serialMD5Hash, string model, string mac, string customerData, string licenseId = "", string managingCCName = "", int triggeredFromCC = 0)
		{
			new WebBrowserActivation(serial, serialMD5Hash, model, mac, customerData, licenseId, managingCCName, triggeredFromCC)
			{
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				Owner = System.Windows.Application.Current.MainWindow,
			}.ShowDialog();
		}

		/// <summary>
		/// Empty strings leave out the optional MAC, license and master parameters; customerData
		/// must not be null because it is split at once.
		/// </summary>
		public WebBrowserActivation(string serial, string serialMD5Hash, string model, string mac, string customerData, string licenseId = "", string managingCCName = "", int triggeredFromCC = 0)
		{
			// Initialize components
			InitializeComponent();

			// Check if webbrowser should be launched from CC or not.
			if (triggeredFromCC == 1)
			{
				// When triggeredFromCC is 1, the save-option panel is hidden and saving is turned
				// off for the whole session.
				this.SaveOwnerDataPanel.Visibility = System.Windows.Visibility.Collapsed;
				this.AllowOwnerDataSaving = false;
			}

			// Fill Dictionary with the Query Parameters
			foreach (string keyValue in customerData.Split(new []{'&'}))
			{
				// Splitting on every '=' means a pair whose value itself contains '=' yields more
				// than two parts and is dropped, as is a bare name; "a=b&c&d=e=f" keeps only a→b.
				string[] item = keyValue.Split(new []{'='});
				// SortedDictionary.Add throws on a repeated key, so customerData must not name the
				// same field twice.
				if (item.Length == 2)
					OldCustomerData.Add(item[0], item[1]);
			}
			webBrowser = new System.Windows.Forms.WebBrowser();
			WinFormsHost.Child = webBrowser;

			string mac_sent = "";
			if (mac != string.Empty)
			{
				// This also throws if customerData already carries a macAddress entry.
				OldCustomerData.Add("macAddress", mac);
				mac_sent = "&mac_sent=1";
			}
			string licenseIdParameter = "";
			if (licenseId != string.Empty)
			{
				licenseIdParameter = "&license_id=" + licenseId;
			}
			string masterCCNameParameter = "";
			if(managingCCName != string.Empty)
			{
				masterCCNameParameter = "&master=" + managingCCName;
			}
			// Values are inserted without escaping; serial "123", model "F18", hash "abc", a MAC
			// and license "L1" give
			// base?serial=BAR-NG-123&product=ngf&model=F18&mode=&locale=en_US&md5=abc&mac_sent=1&license_id=L1.
			string url = string.Format("{4}?serial=BAR-NG-{0}&product=ngf&model={1}&mode=&locale=en_US&md5={2}{3}{5}{6}", serial, model, serialMD5Hash, mac_sent, activationBaseUrl, licenseIdParameter, masterCCNameParameter);

			// Hook Events before navigation starts

			webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
			// Navigation runs asynchronously, which is why the DocumentCompleted handler is
			// attached before this call.
			webBrowser.Navigate(url);

			// The stored index picks the save mode; index 0 makes the Closing handler skip writing
			// customer data.
			int mode = AppSettings.read(@"ActivationInfo", "Mode", 0);
			comboSaveCustData.SelectedIndex = mode;
			Closing += WebBrowserActivation_Closing;

			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(WebBrowserActivation_IsVisibleChanged);
		}

		private void WebBrowserActivation_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.IsVisible)
			{
				this.Focus();
			}
		}

		private void WebBrowserActivation_Closing(object sender, CancelEventArgs e)
		{
			if (!AllowOwnerDataSaving)
				return;

			// The mode is saved even when it is 0, so the next window opens with the same choice.
			AppSettings.write(@"ActivationInfo", "Mode", comboSaveCustData.SelectedIndex);
			if (comboSaveCustData.SelectedIndex == 0)
				return;

			// Only keys captured during this session are written; earlier RegData entries with
			// other keys are left untouched.
			foreach (KeyValuePair<string, string> pair in NewCustomerData)
			{
				AppSettings.write(@"ActivationInfo\RegData", pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Every completed load of an activation page runs this again, so prefilling repeats on
		/// later pages that carry matching element ids.
		/// </summary>
		private void webBrowser_DocumentCompleted(Object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// Checking if the completed URL is the activation website...
			if (!e.Url.ToString().Contains(activationBaseUrl))
			{
				return;
			}

			// With no stored data the method returns before attaching Navigating, so nothing is
			// captured into NewCustomerData in that case.
			if (OldCustomerData.Count == 0)
				return;

			HtmlDocument doc = webBrowser.Document;


			// Manipulate web page to fill out known fields before activation
			// e.g., first-name, last-name, email, phone etc

			// Put the MAC address in if it was provided
			if (OldCustomerData.ContainsKey("macAddress"))
			{
				HtmlElement hMac_Address = doc.GetElementById("mac_address");

				if (hMac_Address != null)
					hMac_Address.SetAttribute("value", OldCustomerData["macAddress"]);
			}
			// Each entry reads "htmlId|dataKey": the part before '|' is the page element id and
			// the part after it is the OldCustomerData key.
			string[] UserInputElements = new[]{
				"first_name|owner_info[first_name]",
				"last_name|owner_info[last_name]",
				"company_name|owner_info[company_name]",
				"email|owner_info[email_address]",
				"phone|owner_info[phone_number]",
				"shipping_street_address|owner_info[address_1]",
				"shipping_city|owner_info[city]",
				"shipping_zip_postal_code|owner_info[zip_code]"
			};
			string value;
			string[] idHtml_SystemValue;
			foreach (string idHtml_valueHtml in UserInputElements)
			{
				idHtml_SystemValue = idHtml_valueHtml.Split(new[] { '|' });
				HtmlElement hBoxElement = doc.GetElementById(idHtml_SystemValue[0]);
				// A field is skipped when either the element or the stored key is missing.
				if (hBoxElement != null && OldCustomerData.TryGetValue(idHtml_SystemValue[1], out value))
					hBoxElement.SetAttribute("value", value);
			}
			// Work on Country/State elements
			HtmlElement hCountry = doc.GetElementById("shipping_country");
			if (hCountry != null)
			{
				if (OldCustomerData.TryGetValue("owner_info[country]", out value))
				{
					hCountry.SetAttribute("value", value);

					// The country is read back from the element rather than from the stored value,
					// so the US and CA branches follow what the page actually holds.
					if (hCountry.GetAttribute("value") == "US")
					{
						HtmlElement hUSState = doc.GetElementById("shipping_state_province_US");
						if (hUSState != null && OldCustomerData.TryGetValue("owner_info[state_us_ca]", out value))
							hUSState.SetAttribute("value", value);
					}
					else if (hCountry.GetAttribute("value") == "CA")
					{
						// For Canada the US state list is hidden and the Canadian list is shown
						// and filled.
						doc.GetElementById("shipping_state_province_US").Style = "display: none;";

						HtmlElement hCAState = doc.GetElementById("shipping_state_province_CA");
						if (hCAState != null && OldCustomerData.TryGetValue("owner_info[state_us_ca]", out value))
						{
							hCAState.Style = "display:inline-block;";
							hCAState.SetAttribute("value", value);
						}
					}
					else
					{
						doc.GetElementById("shipping_state_province_US").Style = "display: none;";
						HtmlElement hOtherState = doc.GetElementById("shipping_state_province");
						if (hOtherState != null && OldCustomerData.TryGetValue("owner_info[state]", out value))
						{
							hOtherState.Style = "display: inline;";
							hOtherState.SetAttribute("value", value);
						}
					}
				}
			}

			// Now handle pre-filling Purchase Information from the last activation
			UserInputElements = new[]{
				"purchased_from|purchase_info[purchased_from]",
				"salesrep_name|purchase_info[name]",
				"pu_email|purchase_info[email_address]",
				"pu_phone|purchase_info[phone_number]",
				"pu_shipping_city|purchase_info[city]",
				"pu_shipping_zip_postal_code|purchase_info[zip]"
			};

			foreach (string idHtml_valueHtml in UserInputElements)
			{
				idHtml_SystemValue = idHtml_valueHtml.Split(new[] { '|' });
				HtmlElement hBoxElement = doc.GetElementById(idHtml_SystemValue[0]);
				if (hBoxElement != null && OldCustomerData.TryGetValue(idHtml_SystemValue[1], out value))
					hBoxElement.SetAttribute("value", value);
			}

			// Work on Purchase Country/State elements
			HtmlElement hPurchaseCountry = doc.GetElementById("pu_shipping_country");
			HtmlElement hPurchaseCAState = doc.GetElementById("pu_shipping_state_province_CA");
			HtmlElement hPurchaseUSState = doc.GetElementById("pu_shipping_state_province_US");
			HtmlElement hPurchaseState = doc.GetElementById("pu_shipping_state_province");

			// When a key is absent, TryGetValue sets value and purchaseStateValue to null, which
			// matches neither "US" nor "CA".
			OldCustomerData.TryGetValue("purchase_info[country]", out value);
			string purchaseStateValue; // This is called multiple times below, so account for it here
			OldCustomerData.TryGetValue("purchase_info[state]", out purchaseStateValue);
			// All four purchase elements must exist, or no purchase country or state is filled.
			if (hPurchaseCountry != null && hPurchaseCAState != null && hPurchaseUSState != null && hPurchaseState != null)
			{
				if (value == "US")
				{
					if (purchaseStateValue != "") hPurchaseUSState.SetAttribute("value", purchaseStateValue);
					// If the select did not take the stored value, the first option whose text
					// contains it is selected instead; an empty stored state matches the first
					// option, since every string contains "".
					if (hPurchaseUSState.GetAttribute("value") != purchaseStateValue)
					{
						var option = hPurchaseUSState.GetElementsByTagName("option")
							   .Cast<HtmlElement>()
							   .FirstOrDefault(el => el.InnerHtml.Contains(purchaseStateValue));
						if (option != null)
						{
							option.SetAttribute("selected", "true");
						}
					}
				}
				else if (value == "CA")
				{
					if (purchaseStateValue != "") hPurchaseCAState.SetAttribute("value", purchaseStateValue);
					if (hPurchaseCAState.GetAttribute("value") != purchaseStateValue)
					{
						var option = hPurchaseCAState.GetElementsByTagName("option")
							   .Cast<HtmlElement>()
							   .FirstOrDefault(el => el.InnerHtml.Contains(purchaseStateValue));
						if (option != null)
						{
							option.SetAttribute("selected", "true");
						}
					}
				}
				else
				{
					// For other countries the stored state goes into the free-text state field.
					if (OldCustomerData.TryGetValue("purchase_info[state]", out value))
						hPurchaseState.SetAttribute("value", value);
				}
			}

			// Add a state based event when the form is ready for submission....

			webBrowser.Navigating -= new WebBrowserNavigatingEventHandler(webBrowser_Navigating);
			// Removing before adding keeps exactly one subscription across repeated loads;
			// delegates compare equal by target and method, so the new delegate removes the
			// earlier one.
			webBrowser.Navigating += new WebBrowserNavigatingEventHandler(webBrowser_Navigating);
		} // webBrowser_DocumentCompleted



		void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			// Navigations outside the two activation address prefixes are ignored and leave the
			// handlers attached.
			if (!e.Url.ToString().Contains(activationBaseUrl) && !e.Url.ToString().Contains("https://www.vendor.example/ns/activation/"))
			{
				return;
			}

			// Found a set of variables to capture and return
			// Disable event listener first - very important to do this or else UnRegistration will Disable all the units
			webBrowser.Navigating -= new WebBrowserNavigatingEventHandler(webBrowser_Navigating);
			// With both handlers gone, later pages are neither prefilled nor captured again, so
			// NewCustomerData is filled at most once.
			webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);

			HtmlDocument doc = webBrowser.Document;
			HtmlElement hCountry = doc.GetElementById("shipping_country");
			if (hCountry != null)
			{

				if (hCountry.GetAttribute("value") == "US")
				{
					// Any country other than US reads the Canadian state list, whether or not it
					// is visible.
					NewCustomerData.Add("owner_info[state_us_ca]", doc.GetElementById("shipping_state_province_US").GetAttribute("value"));
				}
				else
				{
					NewCustomerData.Add("owner_info[state_us_ca]", doc.GetElementById("shipping_state_province_CA").GetAttribute("value"));
				}
			}
			// Besides the prefilled owner fields, this list also captures the country, the
			// free-text state, and the activate_order and terms_conditions_agreement elements.
			string[] UserInputElements = new[]{
				"first_name|owner_info[first_name]",
				"last_name|owner_info[last_name]",
				"company_name|owner_info[company_name]",
				"email|owner_info[email_address]",
				"phone|owner_info[phone_number]",
				"shipping_street_address|owner_info[address_1]",
				"shipping_city|owner_info[city]",
				"shipping_country|owner_info[country]",
				"shipping_zip_postal_code|owner_info[zip_code]",
				"shipping_state_province|owner_info[state]",
				"activate_order|activate",
				"terms_conditions_agreement|misc[terms]"
			};

			foreach (string idHtml_valueHtml in UserInputElements)
			{
				string[] idHtml_SystemValue = idHtml_valueHtml.Split(new[] { '|' });
				HtmlElement hBoxElement = doc.GetElementById(idHtml_SystemValue[0]);
				if (hBoxElement != null)
				{
					NewCustomerData.Add(idHtml_SystemValue[1], hBoxElement.GetAttribute("value"));
				}
			}

			// These two inputs are found by their name attribute rather than by id; a second input
			// with the same name would make Add throw on the repeated key.
			HtmlElementCollection elc2 = doc.GetElementsByTagName("input");
			foreach (HtmlElement el in elc2)
			{
				if (el.GetAttribute("name") == "from_box_flag")
				{
					NewCustomerData.Add("from_box_flag", el.GetAttribute("value"));
				}
				else if (el.GetAttribute("name") == "purchased_unit")
				{
					NewCustomerData.Add("purchased_unit", el.GetAttribute("value"));
				}
			}
		}

		/// <summary>
		/// Function that shows the Activation Dialog box lets us use the same API in other places if required.
		/// </summary>
		public static ShowWebBrowserActivationFunction WebBrowserActivationFunction = WebBrowserActivation.FunctionToShowWebBrowserActivation;
	}
}
