// Stand-in for Android.Webkit (Mono.Android): a web view that runs no page and no script. It tells
// its clients the page finished loading, as the real view does once it has. Of the rich text
// editor's page it plays load('html'): the page shows the html and reports its text and html to the
// "jsBridge" interface (invokeText, invokeHtmlText), as the page's script does on each change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;

namespace Android.Webkit
{
    public interface IValueCallback
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress)
        {
        }
    }

    public class WebView : Android.Views.ViewGroup
    {
        WebViewClient client;
        WebChromeClient chromeClient;

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>
        /// Public here; Android's WebView exposes no such map.
        /// </summary>
        public Dictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new Dictionary<string, Java.Lang.Object>();

        public void SetWebViewClient(WebViewClient webViewClient)
        {
            client = webViewClient;
        }

        public void SetWebChromeClient(WebChromeClient webChromeClient)
        {
            chromeClient = webChromeClient;
        }

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName)
        {
            JavascriptInterfaces[interfaceName] = obj;
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Looper.MainLooper.Post(() =>
            {
                // Only 100 is reported; Android also reports progress while the page loads.
                chromeClient?.OnProgressChanged(this, 100);
                client?.OnPageFinished(this, baseUrl);
            });
        }

        /// <summary>
        /// Any script other than load(...) does nothing here and resultCallback is never called;
        /// Android runs the script and hands its result to the callback.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            // The argument is a quoted script string: its escapes (\' \\ \n \uXXXX) are read back.
            var load = Regex.Match(script, @"^javascript:\s*load\('((?:[^'\\]|\\.)*)'\)$");
            if (load.Success && JavascriptInterfaces.TryGetValue("jsBridge", out var bridge))
            {
                var html = Regex.Unescape(load.Groups[1].Value);
                var text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, @"<br\s*/?>|</p>\s*<p>", "\n"), "<[^>]*>", ""));
                Looper.MainLooper.Post(() =>
                {
                    // The bridge methods run on the main looper here; Android calls a page's
                    // JavaScript interfaces on a background thread.
                    Call(bridge, "invokeText", text);
                    Call(bridge, "invokeHtmlText", html);
                });
            }
        }

        // A page script's call to a method the app exported to it.
        static void Call(Java.Lang.Object bridge, string export, string value)
        {
            bridge.GetType().GetMethods().First(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == export).Invoke(bridge, new object[] { value });
        }
    }

    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only these extensions are known here; others, many of which Android's map knows, give
        /// null.
        /// </summary>
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf",
            ["txt"] = "text/plain",
            ["htm"] = "text/html",
            ["html"] = "text/html",
            ["xml"] = "text/xml",
            ["csv"] = "text/comma-separated-values",
            ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg",
            ["png"] = "image/png",
            ["gif"] = "image/gif",
            ["bmp"] = "image/x-ms-bmp",
            ["mp4"] = "video/mp4",
            ["3gp"] = "video/3gpp",
            ["mp3"] = "audio/mpeg",
            ["wav"] = "audio/x-wav",
            ["m4a"] = "audio/mpeg",
            ["aac"] = "audio/aac",
            ["zip"] = "application/zip",
            ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["ppt"] = "application/vnd.ms-powerpoint",
            ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation"
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension)
        {
            return extension != null && types.TryGetValue(extension.ToLowerInvariant(), out var type) ? type : null;
        }
    }
}

namespace Android.Widget
{
    public class ScrollView : Android.Views.ViewGroup
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }
}
