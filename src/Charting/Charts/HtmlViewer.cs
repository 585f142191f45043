/*
 * The HTML viewer native pages show: a WebView2 browser with its own data folder per client
 * process, starting on a blank page. Content and addresses that arrive before the browser is
 * ready are shown once it is. A link to the comment-edit address is not followed: it asks the host
 * to edit the comment of the entry it names.
 */
using System;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace melleVan.Charting.Charts
{
    public class HtmlViewer : UserControl
    {
        public delegate void EditConfigUserCommentHander(object sender, string entry);
        public event EditConfigUserCommentHander EditConfigUserComment;

        private readonly WebView2 m_browser = new WebView2();
        private Action m_pending;
        private bool m_ready;

        public HtmlViewer()
        {
            Content = m_browser;
            InitializeBrowser();
        }

        private async void InitializeBrowser()
        {
            HtmlViewerConstants.RemoveUserDataFolders();
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, HtmlViewerConstants.TempPath);
            await m_browser.EnsureCoreWebView2Async(environment);
            m_browser.CoreWebView2.NavigationStarting += OnNavigationStarting;
            m_ready = true;
            if (m_pending != null)
                m_pending();
            else
                m_browser.CoreWebView2.Navigate(HtmlViewerConstants.InitialURL);
        }

        public void LoadContent(string html)
        {
            Run(() => m_browser.CoreWebView2.NavigateToString(html ?? string.Empty));
        }

        public void NavigateTo(string url)
        {
            Run(() => m_browser.CoreWebView2.Navigate(url));
        }

        private void Run(Action action)
        {
            if (m_ready)
                action();
            else
                m_pending = action;
        }

        private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (!e.Uri.StartsWith(HtmlViewerConstants.EditUserCommentTag, StringComparison.OrdinalIgnoreCase))
                return;
            e.Cancel = true;
            string entry = Uri.UnescapeDataString(e.Uri.Substring(HtmlViewerConstants.EditUserCommentTag.Length));
            if (EditConfigUserComment != null)
                EditConfigUserComment(this, entry);
        }
    }
}
