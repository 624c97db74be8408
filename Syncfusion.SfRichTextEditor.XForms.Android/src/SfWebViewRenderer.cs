/*
 * Hosts the rich text editor in an Android WebView and links it both ways with the shared editor
 * element. The renderer loads the editor page from an embedded resource and registers JSBridge
 * under the name jsBridge. JavascriptWebViewClient then injects small forwarding functions after
 * every page load, so page script can call back into C#. When loading reaches 100 percent,
 * WebClientExtenstion pushes the element's content, colour, placeholder, direction and read-only
 * state into the page. Calls from the page update element properties or raise its events, and size
 * changes resize the page through fitHeight.
 */
using System;
using System.ComponentModel;
using System.IO;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Syncfusion.XForms.RichTextEditor;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebView = Android.Webkit.WebView;
using Environment = System.Environment;
using Syncfusion.XForms.Android.RichTextEditor;
using Syncfusion.XForms.Android.PopupLayout;
using System.Security;
using System.Runtime.Serialization.Json;
using System.Reflection;

[assembly: ExportRenderer(typeof(SfRichTextEditorView), typeof(Syncfusion.XForms.Android.RichTextEditor.SfRichTextEditorRenderer))]

namespace Syncfusion.XForms.Android.RichTextEditor
{
    [SecuritySafeCritical]
    internal class SfRichTextEditorRenderer : ViewRenderer<SfRichTextEditorView, global::Android.Webkit.WebView>
    {
        /// <summary>
        /// Defines global script functions that forward their argument to the jsBridge object. Each
        /// target name must match an Export attribute on JSBridge; note that
        /// invokeCSharpSelectedValue maps to invokeSelectedText.
        /// </summary>
        const string JavascriptFunction = "function invokeCSharpAction(data){jsBridge.invokeAction(data);}function invokeCSharpText(data){jsBridge.invokeText(data);}function invokeCSharpHtmlText(data){jsBridge.invokeHtmlText(data);}" +
        "function invokeCSharpSelectedValue(data){jsBridge.invokeSelectedText(data);}function invokeFormatChange(data){jsBridge.invokeFormatChange(data);}function invokeHyperLink(data){jsBridge.invokeHyperLink(data);}" +
        "function invokeTitleText(data){jsBridge.invokeTitleText(data);}function invokeHyperlinkEvent(){jsBridge.invokeHyperlinkEvent();}";

        /// <summary>
        /// Android context given to the base renderer, kept to create the WebView.
        /// </summary>
        Context context;
        /// <summary>
        /// The WebView this renderer created. The size handler and Dispose use this field rather
        /// than Control.
        /// </summary>
        WebView webView;

        public SfRichTextEditorRenderer(Context context) : base(context)
        {
            this.context = context;
            SfPopupLayoutRenderer.Init();
        }

        /// <summary>
        /// The element currently rendered. It is set in OnElementChanged and read by every JSBridge
        /// callback.
        /// </summary>
        internal SfRichTextEditorView FormWebView { get; set; }

        /// <summary>
        /// Reads an embedded resource of this assembly by its manifest name. A null or empty path
        /// throws ArgumentException. An unknown name gives a null stream, which the StreamReader in
        /// OnElementChanged then rejects with ArgumentNullException.
        /// </summary>
        [SecuritySafeCritical]
        internal Stream OpenResource(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("path");
            }
            var assembly = typeof(SfRichTextEditorRenderer).GetTypeInfo().Assembly;
            return assembly.GetManifestResourceStream(path);
        }

        [SecuritySafeCritical]
        protected override void OnElementChanged(ElementChangedEventArgs<SfRichTextEditorView> e)
        {
            // Detach from the old element first, so its size changes no longer reach this
            // renderer.
            if (e.OldElement != null)
            {
                e.OldElement.SizeChanged -= FormWebView_SizeChanged;
            }

            // With no new element, the method returns before the base call and leaves the control
            // untouched.
            if (e.NewElement == null)
            {
                return;
            }

            base.OnElementChanged(e);

            this.FormWebView = e.NewElement;
            var richText = this.FormWebView.SfRichTextEditor;
            // An editor with no toolbar options and no toolbar items still has its toolbar set up
            // through the helper, with ToolbarOptions.None.
            if ((richText.ToolbarOptions == ToolbarOptions.None)
                    && (richText.Toolbar.ToolbarItems.Count == 0))
            {
                richText.ToolbarHelper.InitializeParentToolbar(ToolbarOptions.None, richText.Toolbar);
            }

            // The WebView is created only once per renderer; later element changes reuse Control.
            if (this.Control == null)
            {
                webView = new WebView(context);
                // The client evaluates the forwarding functions each time a page finishes loading,
                // so they exist in every loaded page.
                webView.SetWebViewClient(new JavascriptWebViewClient("javascript: " + JavascriptFunction));
                this.SetNativeControl(webView);
                // Density is the number of pixels per density-independent unit, for example 3.
                this.FormWebView.displayDensity = webView.Resources.DisplayMetrics.Density;
            }

            // NewElement is non-null at this point, so this block runs on every element change and
            // reloads the page.
            if (e.NewElement != null || e.OldElement != null)
            {
                this.FormWebView.NativeObject = this.Control;
                string text;
                using (var reader = new StreamReader(OpenResource(this.FormWebView.Uri)))
                {
                    text = reader.ReadToEnd();
                }
                // An added interface takes effect on the next page load. Script is therefore
                // enabled and the bridge added before the page is loaded, so the page can reach
                // jsBridge.
                this.Control.Settings.JavaScriptEnabled = true;
                this.Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
                this.Control.LoadDataWithBaseURL("file:///android_asset/", text, "text/html", null, null);
                // The chrome client pushes the element's state into the page once loading reaches
                // 100 percent.
                this.Control.SetWebChromeClient((global::Android.Webkit.WebChromeClient)new WebClientExtenstion(this.FormWebView));
            }

            // Removing before adding keeps exactly one subscription when the same element is set
            // again.
            this.FormWebView.SizeChanged -= FormWebView_SizeChanged;
            this.FormWebView.SizeChanged += FormWebView_SizeChanged;
        }

        protected override void OnCreateContextMenu(IContextMenu menu)
        {
            base.OnCreateContextMenu(menu);
        }

        /// <summary>
        /// Unsubscribes, disposes the base renderer, then disposes the WebView. It also clears the
        /// element's NativeObject so it no longer refers to the disposed view.
        /// </summary>
        [SecuritySafeCritical]
        protected override void Dispose(bool disposing)
        {
            if (this.FormWebView != null)
            {
                this.FormWebView.SizeChanged -= FormWebView_SizeChanged;
            }

            base.Dispose(disposing);
            if (webView != null)
            {
                webView.Dispose();
                if (this.FormWebView != null && this.FormWebView.NativeObject != null)
                {
                    this.FormWebView.NativeObject = null;
                }
            }
        }

        /// <summary>
        /// Sends the element's Height, truncated to an integer, with a px suffix; for example,
        /// 250.7 gives fitHeight('250px').
        /// </summary>
        private void FormWebView_SizeChanged(object sender, EventArgs e)
        {
            webView.EvaluateJavascript("javascript: fitHeight('" + (int)FormWebView.Height + "px')", null);
        }
    }

    /// <summary>
    /// Runs a fixed script after each page load. The renderer gives it the forwarding functions
    /// prefixed with javascript:.
    /// </summary>
    [SecuritySafeCritical]
    internal class JavascriptWebViewClient : WebViewClient
    {
        string javascript;

        public JavascriptWebViewClient(string javascript)
        {
            this.javascript = javascript;
        }

        /// <summary>
        /// The base call runs first. The stored script is then evaluated in the finished page, with
        /// no result callback.
        /// </summary>
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            view.EvaluateJavascript(javascript, null);
        }
    }

    /// <summary>
    /// Receives calls from page script through the jsBridge name, and Android runs these methods on
    /// a WebView background thread, not the UI thread. The renderer is held weakly, so this Java
    /// object, which the WebView keeps, does not keep the renderer alive. Once the renderer is
    /// collected, every callback does nothing.
    /// </summary>
    [SecuritySafeCritical]
    internal class JSBridge : Java.Lang.Object
    {
        readonly WeakReference<SfRichTextEditorRenderer> hybridWebViewRenderer;

        public JSBridge(SfRichTextEditorRenderer hybridRenderer)
        {
            hybridWebViewRenderer = new WeakReference<SfRichTextEditorRenderer>(hybridRenderer);
        }

        [JavascriptInterface]
        [Java.Interop.Export("invokeAction")]
        public void InvokeAction(string data)
        {
            SfRichTextEditorRenderer hybridRenderer;
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                // data is JSON for an SfToolbarStatus. It is turned into UTF-16LE bytes, which the
                // JSON reader detects. Malformed input throws, and the toolbar is updated on the
                // calling bridge thread.
                using (var serializer = new System.IO.MemoryStream(System.Text.Encoding.Unicode.GetBytes(data)))
                {
                    var ser = new DataContractJsonSerializer(typeof(SfToolbarStatus));
                    var serialized = (SfToolbarStatus)ser.ReadObject(serializer);
                    hybridRenderer.FormWebView.SfRichTextEditor.ToolbarHelper.UpdateToolbar(serialized);
                }
            }
        }

        [JavascriptInterface]
        [Java.Interop.Export("invokeText")]
        public void InvokeText(string data)
        {
            SfRichTextEditorRenderer hybridRenderer;
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                var hybrid = hybridRenderer.FormWebView.SfRichTextEditor;
                // Text and RawString take the same page text. TextChanged is then raised with it,
                // still on the bridge thread.
                hybrid.Text = hybrid.RawString = data;
                Syncfusion.XForms.RichTextEditor.TextChangedEventArgs args = new Syncfusion.XForms.RichTextEditor.TextChangedEventArgs(data);
                hybrid.OnTextChanged(args);
            }
        }

        [JavascriptInterface]
        [Java.Interop.Export("invokeHtmlText")]
        public void InvokeHmtlText(string data)
        {
            SfRichTextEditorRenderer hybridRenderer;
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                var hybrid = hybridRenderer.FormWebView.SfRichTextEditor;
                // The HTML goes into HtmlText, RawString and HtmlString, and no event is raised.
                hybrid.HtmlText = hybrid.RawString = data;
                hybrid.HtmlString = data;
            }
        }

        [JavascriptInterface]
        [Java.Interop.Export("invokeSelectedText")]
        public void InvokeSelectedText(string data)
        {
            SfRichTextEditorRenderer hybridRenderer;
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                var hybrid = hybridRenderer.FormWebView.SfRichTextEditor;
                // Only stores the selection; no event is raised.
                hybrid.SelectedText = data;
            }
        }

        [JavascriptInterface]
        [Java.Interop.Export("invokeHyperLink")]
        public void InvokeHyperLink(string data)
        {
            SfRichTextEditorRenderer hybridRenderer;
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                var hybrid = hybridRenderer.FormWebView.SfRichTextEditor;
                // Stores the link address that InvokeHyperlinkEvent later reads.
                hybrid.URLString = data;
            }
        }

        [JavascriptInterface]
        [Java.Interop.Export("invokeTitleText")]
        public void InvokeTitleText(string data)
        {
            SfRichTextEditorRenderer hybridRenderer;
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                var hybrid = hybridRenderer.FormWebView.SfRichTextEditor;
                // Stores the link text that InvokeHyperlinkEvent passes along with the address.
                hybrid.TitleText = data;
            }
        }

        [JavascriptInterface]
        [Java.Interop.Export("invokeFormatChange")]
        public void InvokeFormatChange(string data)
        {
            SfRichTextEditorRenderer hybridRenderer;
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                // Parsed on the bridge thread in the same way as InvokeAction, but FormatChanged
                // is raised on the main thread.
                using (var deserializer = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(data)))
                {
                    DataContractJsonSerializer customSerializer = new DataContractJsonSerializer(typeof(SfToolbarStatus));
                    var toolbarStatus = (SfToolbarStatus)customSerializer.ReadObject(deserializer);
                    Device.BeginInvokeOnMainThread(() =>
                     {
                         var hybrid = hybridRenderer.FormWebView.SfRichTextEditor;
                         FormatChangedEventArgs args = new FormatChangedEventArgs(toolbarStatus);
                         hybrid.OnFormatChanged(args);
                     });
                }
            }
        }
        [JavascriptInterface]
        [Java.Interop.Export("invokeHyperlinkEvent")]
        public void InvokeHyperlinkEvent()
        {
            SfRichTextEditorRenderer hybridRenderer;
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                // Both the renderer and its element are checked, since FormWebView is only set
                // once OnElementChanged has run.
                if (hybridRenderer != null && hybridRenderer.FormWebView != null)
                {
                    SfRichTextEditor rte = hybridRenderer.FormWebView.SfRichTextEditor;
                    // URLString and TitleText are read when the main-thread callback runs, so they
                    // hold the latest values from invokeHyperLink and invokeTitleText. An empty
                    // address raises no event.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (rte != null && !string.IsNullOrEmpty(rte.URLString))
                        {
                            HyperlinkSelectedEventArgs args = new HyperlinkSelectedEventArgs(rte.URLString, rte.TitleText);
                            rte.OnHyperlinkSelected(args);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Watches load progress and sends the element's state into the page when loading completes.
    /// </summary>
    [SecuritySafeCritical]
    internal class WebClientExtenstion : WebChromeClient
    {
        SfRichTextEditorView formWebView;

        public WebClientExtenstion(SfRichTextEditorView formWebView)
        {
            this.formWebView = formWebView;
        }

        [SecuritySafeCritical]
        public override void OnProgressChanged(global::Android.Webkit.WebView view, int newProgress)
        {
            base.OnProgressChanged(view, newProgress);
            // At 100 percent the page gets, in order: its height, the content, the background, the
            // placeholder, the direction and the read-only flag.
            if (newProgress == 100)
            {
                var color = formWebView.SfRichTextEditor.BackgroundColor;
                var hex = formWebView.SfRichTextEditor.GetHexString(color);
                // view.Height is in pixels, so dividing by density gives units; 1200 pixels at
                // density 3 gives fitHeight('400px'). The int cast drops any fraction.
                view.EvaluateJavascript("javascript: fitHeight('" + (int)(view.Height /
                    view.Resources.DisplayMetrics.Density) + "px')", null);
                // The element's current string is formatted by the element, escaped, and then
                // loaded as a single-quoted argument.
                view.EvaluateJavascript("javascript: load('" + SfRTEFormatter.EscapeJavaScriptString(formWebView.SfRichTextEditor.
                    FormatInputValue(formWebView.SfRichTextEditor.CurrentString)) + "')", null);
                view.EvaluateJavascript("javascript: setBackgroundColor('" + hex + "')", null);
                view.EvaluateJavascript("javascript: placeHolder('" + SfRTEFormatter.EscapeJavaScriptString(formWebView.
                    SfRichTextEditor.PlaceHolder) + "')", null);
                // Only right-to-left is sent; a left-to-right element gets no enableRTL call.
                if (formWebView.SfRichTextEditor.EffectiveFlowDirection ==
                    EffectiveFlowDirection.RightToLeft)
                {
                    view.EvaluateJavascript("javascript: enableRTL(true)", null);
                }
                // ReadOnly is lowered to true or false, as in the formatter.
                view.EvaluateJavascript("javascript: readonly(" + formWebView.SfRichTextEditor.
                ReadOnly.ToString().ToLower() + ")", null);
            }
        }
    }
}
