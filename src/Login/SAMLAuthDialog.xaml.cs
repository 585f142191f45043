/*
 * A WPF window hosts a WebView2 browser that loads the model's website and watches document POST
 * requests for a SAML form post, then closes itself once the model holds both a response and a
 * relay state. The constructor adds the browser and starts initialization without awaiting it.
 * Navigation begins from whichever of Loaded or initialization finishes last, because each step
 * sets Source only when the other is already done. A dispatcher timer closes the window after
 * ConnectTimeout seconds. On close, the timer stops, session cookies for the current page are
 * deleted and the browser is disposed.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;


namespace melleVan.Login
{
    /// <summary>
    /// Interaction logic for SAMLAuthDialog.xaml
    /// </summary>
    public partial class SAMLAuthDialog : Window
    {
        private System.Windows.Threading.DispatcherTimer windowCloseTimer = new System.Windows.Threading.DispatcherTimer();

        private static Uri EMPTY_URI = new Uri("about:blank");

        public SAMLAuthDialogModel Model;

        private Microsoft.Web.WebView2.Wpf.WebView2? _edgeBrowser = null;

        /// <summary>
        /// Set only by the timer tick, so callers can tell a timeout apart from a successful SAML
        /// capture, since both close through AutoClose.
        /// </summary>
        public bool HasTimedOut { get; private set; } = false;

        /// <summary>
        /// Starts true and only AutoClose clears it, so a window the user closes directly still
        /// reads as canceled.
        /// </summary>
        public bool HasCanceled { get; private set; } = true;

        public SAMLAuthDialog(SAMLAuthDialogModel model)
            : base()
        {
            this.Model = model;

            InitializeComponent();
            /* Create web browser */
            _edgeBrowser = new Microsoft.Web.WebView2.Wpf.WebView2();
            _edgeBrowser.Name = "_edgeBrowser";
            this.MainGrid.Children.Add(_edgeBrowser);  // add our browser to MainGrid
            // Not awaited, so CoreWebView2 may still be null when Loaded fires.
            InitializeEdgeAsync(true, false);

            Topmost = true;
        }

        private void StartWindowCloseTimer()
        {
            // A timeout of zero or less never starts the timer. Stop uses the same guard, so it
            // removes the handler only when Start added it.
            if (this.Model.ConnectTimeout > 0)
            {
                this.windowCloseTimer.Interval = TimeSpan.FromSeconds(this.Model.ConnectTimeout);
                this.windowCloseTimer.Tick += new EventHandler(TimerCloseWindowTick);
                this.windowCloseTimer.Start();
            }
        }

        private void StopWindowCloseTimer()
        {
            if (this.Model.ConnectTimeout > 0)
            {
                this.windowCloseTimer.Stop();
                // Removing a new delegate works because delegate equality compares the target and
                // the method, not the instance.
                this.windowCloseTimer.Tick -= new EventHandler(TimerCloseWindowTick);
            }
        }

        private void TimerCloseWindowTick(object? sender, EventArgs e)
        {
            this.HasTimedOut = true;
            this.AutoClose();
        }

        private void BrowserAuthWindow_Loaded(object sender, RoutedEventArgs e)
        {
            StartWindowCloseTimer();

            // If initialization is still running, CoreWebView2 is null here, and
            // InitializeEdgeAsync sets Source later once it sees IsLoaded.
            if (this._edgeBrowser != null && this._edgeBrowser.CoreWebView2 != null)
            {
                this._edgeBrowser.Source = this.Model.WebsiteURL;
            }
        }

        private void AutoClose()
        {
            // Clearing HasCanceled marks both the timeout path and the SAML success path as closes
            // that were not cancels.
            this.HasCanceled = false;
            this.Close();
        }

        public bool IsSAMLValid
        {
            get => this.Model.IsSAMLValid;
        }

        private void BrowserAuthWindow_Closed(object? sender, EventArgs e)
        {
            StopWindowCloseTimer();
            if (this._edgeBrowser != null && this._edgeBrowser.CoreWebView2 != null)
            {
                // Passing false removes only session cookies for the current Source, so persistent
                // cookies stay in the profile folder for later sign-ins.
                DeleteCookies(false);
                _edgeBrowser.Stop();
                _edgeBrowser.Dispose();
            }
        }

        private async void DeleteCookies(bool deleteAll = false)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            if (this._edgeBrowser.CoreWebView2 != null)
            {
                if (deleteAll)
                {
                    _edgeBrowser.CoreWebView2.CookieManager.DeleteAllCookies();
                }
                else
                {
                    try
                    {
                        // Only cookies that apply to the current Source URL are returned, so
                        // cookies set by other hosts during the flow are left in place.
                        var cookies = await _edgeBrowser.CoreWebView2.CookieManager.GetCookiesAsync(_edgeBrowser.Source.ToString());
                        foreach (var cookie in cookies)
                        {
                            if (cookie.IsSession)
                            {
                                _edgeBrowser.CoreWebView2.CookieManager.DeleteCookie(cookie);
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // The browser was disposed while the cookies were being read.
                    }
                }
            }
#pragma warning restore CA1416
        }

        private async void InitializeEdgeAsync(bool activateSSO, bool deleteAllCookies)
        {
            try
            {
                // Define the profile folder
                string userDataFolder = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "melleVan",
                        "SAMLAuth_WebView2Data"
                    );

                // Ensure the folder exists
                if (!Directory.Exists(userDataFolder))
                {
                    // The folder is the same for every dialog instance, so the browser profile and
                    // its persistent cookies carry over between sign-ins.
                    Directory.CreateDirectory(userDataFolder);
                }

                // Initialize WebView2 with the new user profile
#pragma warning disable CA1416 // Validate platform compatibility
                var options = new CoreWebView2EnvironmentOptions();
                // When true, WebView2 may sign in with the Windows primary account for identity
                // providers that support it.
                options.AllowSingleSignOnUsingOSPrimaryAccount = activateSSO;
                // Create WebView2 environment with the user profile settings
                var customEnv = await CoreWebView2Environment.CreateAsync(userDataFolder: userDataFolder,
                    options: options);
#pragma warning restore CA1416
                // Initialize WebView2 with the custom environment
                await _edgeBrowser.EnsureCoreWebView2Async(customEnv);

                if (deleteAllCookies)
                {
                    DeleteCookies(deleteAllCookies);
                }

#pragma warning disable CA1416
                // The "*" filter with the Document context raises WebResourceRequested only for
                // document loads such as the form post to the service provider, not for scripts or
                // images.
                this._edgeBrowser.CoreWebView2.AddWebResourceRequestedFilter(
                    "*",
                    CoreWebView2WebResourceContext.Document);
                this._edgeBrowser.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
#pragma warning restore CA1416

                if (this.IsLoaded)
                {
                    this._edgeBrowser.Source = this.Model.WebsiteURL;
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup leaves the window open with no page loaded, and the
                // close timer can still end it.
                App.MessageBox(ex.Message);
            }
        }

        private void CoreWebView2_WebResourceRequested(object? sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            var request = e.Request;
            if (request != null && request.Method.Equals("POST"))
            {
                MemoryStream stream = new MemoryStream();
#pragma warning disable CA1416 
                // The whole request body is copied into memory before parsing.
                request.Content.CopyTo(stream);
#pragma warning restore CA1416 
                // Every document POST is parsed, and ParseSAMLData only overwrites the fields it
                // finds, so values from an earlier post remain on the model.
                this.Model.ParseSAMLData(stream.ToArray());
                if (this.IsSAMLValid)
                {
                    // Stopping the navigation keeps the posted-to page from loading while the
                    // window closes.
                    this._edgeBrowser.Stop();
                    this.AutoClose();
                }
            }
        }
    }
}

namespace melleVan
{
    /// <summary>
    /// SAML Authentication callbacks
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate bool SAMLAuthenticationCallback(
        string url,
        System.Text.StringBuilder SAMLResponse,
        System.Text.StringBuilder SAMLRelayState,
        System.Text.StringBuilder ErrorDesc
    );


}
