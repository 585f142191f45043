/*
 * Hosts an HtmlViewer control through the WpfWrapper base and exposes it to native code through a
 * table of cdecl function pointers. SetCallbacks fills in the inbound entries, SetContent and
 * Navigate. These forward ANSI strings to the control only when WebView2 is available and the
 * control exists. The outbound EditConfigUserComment entry is not assigned here. When the viewer
 * raises its comment-edit event, the wrapper calls that entry, if it is set, with the host window
 * handle and the entry string.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.Remoting.Messaging;
using System.Runtime.InteropServices;
using melleVan.Charting.Charts;
using melleVan.Marshalling;
using System.Drawing.Imaging;

namespace melleVan.Charting.Wrapper
{
    class HtmlViewerWrapper : WpfWrapper<HtmlViewer, HtmlViewerWrapper.CallbackLayout>
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetContentNative([MarshalAs(UnmanagedType.LPStr)] string htmlContent);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void NavigateNative([MarshalAs(UnmanagedType.LPStr)] string htmlContent);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void EditConfigUserCommentNative(IntPtr sender, [MarshalAs(UnmanagedType.LPStr)] string entry);

        /// <summary>
        /// Fields follow the default sequential layout, so their order defines the order of the
        /// function pointers in the table.
        /// </summary>
        public struct CallbackLayout
        {
            public SetContentNative SetContent;
            public NavigateNative Navigate;
            public EditConfigUserCommentNative EditConfigUserComment;
        }

        protected override HtmlViewer CreateControl()
        {
            HtmlViewer htmlViewer = new HtmlViewer();
            
            // Every comment-edit request raised by the viewer is routed to the native callback
            // through this handler.
            htmlViewer.EditConfigUserComment += new HtmlViewer.EditConfigUserCommentHander(OnEditConfigUserComment);
          
            return htmlViewer;
        }

        protected override void SetCallbacks(ref CallbackLayout callbacks)
        {
            callbacks.SetContent = new SetContentNative(SetContent);
            callbacks.Navigate = new NavigateNative(Navigate);
        }

        private void OnEditConfigUserComment(object sender, string entry)
        {
            // Nothing happens if no handler is present; the sender passed out is the wrapper's
            // window handle, not the viewer object.
            Callbacks.EditConfigUserComment?.Invoke(Accessors.HWnd, entry);
        }

        private void SetContent(string htmlContent)
        {
            // Calls made without WebView2 are dropped silently instead of reaching the control;
            // Navigate applies the same guard.
            if (!App.IsWebView2Available()) return;

            if (Control != null)
                Control.LoadContent(htmlContent);
        }

        private void Navigate(string url)
        {
            if (!App.IsWebView2Available()) return;

            if (Control != null)
                Control.NavigateTo(url);
        }

    }
}
