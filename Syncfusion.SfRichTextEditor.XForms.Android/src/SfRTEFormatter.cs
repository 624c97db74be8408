/*
 * Turns editor commands into JavaScript calls run inside the Android WebView that hosts the editor
 * page. Each method casts the passed native object to a WebView and evaluates one page function,
 * passing no result callback, so every call returns at once with no value. String arguments go
 * inside single-quoted literals. Free text such as content, placeholders and link fields first
 * passes through EscapeJavaScriptString, so quotes, backslashes and line breaks in it stay inside
 * the literal. EscapeJavaScriptString is also used by the renderer's chrome client when it loads
 * the initial content.
 */
using System.Security;
using System.Text;
using Android.Views;
using Android.Views.InputMethods;
using Syncfusion.XForms.RichTextEditor;
using Android.Webkit;

[assembly: Xamarin.Forms.Dependency(typeof(Syncfusion.XForms.Android.RichTextEditor.SfRTEFormatter))]

namespace Syncfusion.XForms.Android.RichTextEditor
{
    [SecuritySafeCritical]
    internal class SfRTEFormatter : IFormatter
    {

        /// <summary>
        /// Skips the call for a null nativeObject. Any other non-null argument must be a WebView,
        /// because the cast result is used directly.
        /// </summary>
        [SecuritySafeCritical]
        public void LoadData(object nativeObject, string data)
        {
            if (nativeObject != null)
            {
                var webView = nativeObject as global::Android.Webkit.WebView;
                webView.EvaluateJavascript("javascript: load('" + EscapeJavaScriptString(data) + "')", null);
            }
        }

        /// <summary>
        /// Like most commands here, this requires nativeObject to be a WebView. There is no null
        /// check, so a null or another type throws NullReferenceException.
        /// </summary>
        [SecuritySafeCritical]
        public void ToggleBold(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: toggleBold()", null);
        }

        [SecuritySafeCritical]
        public void ToggleItalic(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: toggleItalic()", null);
        }
        [SecuritySafeCritical]
        public void ToggleUnderline(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: toggleUnderline()", null);
        }

        [SecuritySafeCritical]
        public void ToggleNumberedList(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: toggleNumberedList()", null);
        }

        [SecuritySafeCritical]
        public void ToggleBulletList(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: toggleBulletList()", null);
        }

        /// <summary>
        /// heading is placed in the literal as given, without escaping, so it must contain no
        /// single quote or backslash. A null or non-WebView argument skips the call.
        /// </summary>
        [SecuritySafeCritical]
        public void SetParagraphFormat(object nativeObject, string heading)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            if (webView != null)
            {
                webView.EvaluateJavascript("javascript: setParagraphFormat('" + heading + "')", null);
            }
        }

        [SecuritySafeCritical]
        public void ClearFormat(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: clearFormat()", null);
        }

        /// <summary>
        /// value is wrapped in single quotes unchanged, so the page receives a string; for example,
        /// 12 produces setFontSize('12'). A null webView skips the call.
        /// </summary>
        [SecuritySafeCritical]
        public void SetFontSize(object nativeObject, string value)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            if (webView != null)
                webView.EvaluateJavascript("javascript: setFontSize('" + value + "')", null);
        }

        /// <summary>
        /// color is inserted unescaped, so it must contain no single quote or backslash.
        /// </summary>
        [SecuritySafeCritical]
        public void SetFontColor(object nativeObject, string color)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: setFontColor('" + color + "')", null);
        }

        [SecuritySafeCritical]
        public void HighlightColor(object nativeObject, string color)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: highlightColor('" + color + "')", null);
        }

        [SecuritySafeCritical]
        public void AlignLeft(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: alignLeft()", null);
        }

        [SecuritySafeCritical]
        public void AlignCenter(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: alignCenter()", null);
        }

        [SecuritySafeCritical]
        public void AlignRight(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: alignRight()", null);
        }

        [SecuritySafeCritical]
        public void AlignFull(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: alignFull()", null);
        }

        [SecuritySafeCritical]
        public void IncreaseIndent(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: increaseIndent()", null);
        }

        [SecuritySafeCritical]
        public void DecreaseIndent(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: decreaseIndent()", null);
        }

        /// <summary>
        /// Gives the view Android focus, shows the keyboard, then tells the page through onFocus.
        /// ToggleSoftInput flips the keyboard's visibility rather than setting it, so the result
        /// depends on whether the keyboard is already showing.
        /// </summary>
        [SecuritySafeCritical]
        public void Focus(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.RequestFocus();
            var imm = webView.Context.GetSystemService(global::Android.Content.Context.InputMethodService) as InputMethodManager;
            imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.None);
            webView.EvaluateJavascript("javascript: onFocus()", null);
        }

        /// <summary>
        /// Uses the same toggle as Focus, so a keyboard that Focus showed is hidden here. The
        /// view's Android focus is left as it is, and only the page is told through unFocus.
        /// </summary>
        [SecuritySafeCritical]
        public void Unfocus(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            var imm = webView.Context.GetSystemService(global::Android.Content.Context.InputMethodService) as InputMethodManager;
            imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.None);
            webView.EvaluateJavascript("javascript: unFocus()", null);
        }

        [SecuritySafeCritical]
        public void PlaceHolder(object nativeObject, string data)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: placeHolder('" + EscapeJavaScriptString(data) + "')", null);
        }

        [SecuritySafeCritical]
        public void Undo(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: undo()", null);
        }

        [SecuritySafeCritical]
        public void Redo(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: redo()", null);
        }

        /// <summary>
        /// bool.ToString gives True or False. Lowering it produces the JavaScript literal true or
        /// false, which is passed unquoted.
        /// </summary>
        [SecuritySafeCritical]
        public void EnableRTL(object nativeObject, bool data)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: enableRTL(" + data.ToString().ToLower() + ")", null);
        }

        /// <summary>
        /// The address and the text are escaped separately and passed as two single-quoted
        /// arguments, url first.
        /// </summary>
        [SecuritySafeCritical]
        public void InsertHyperlink(object nativeObject, string url, string text)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: insertHyperlink('" + EscapeJavaScriptString(url) + "','" + EscapeJavaScriptString(text) + "')", null);
        }

        [SecuritySafeCritical]
        public void EditHyperlink(object nativeObject, string url, string text)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: editHyperlink('" + EscapeJavaScriptString(url) + "','" + EscapeJavaScriptString(text) + "')", null);
        }

        /// <summary>
        /// Makes a string safe to place inside a JavaScript literal in single or double quotes.
        /// Each input character is handled on its own, so an escape added for one character is
        /// never escaped again. Example: it's followed by a newline and ok becomes it\'s\nok.
        /// </summary>
        internal static string EscapeJavaScriptString(string value)
        {
            // Null and empty strings are returned unchanged, without allocating a builder.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Capacity starts at the input length. Escapes only lengthen the result, and the
            // builder grows as needed.
            var builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    // A lone backslash would start an escape sequence with the following
                    // character, so it is doubled. That way a \ in the input is still a \ after
                    // JavaScript parses the literal.
                    case '\\': builder.Append("\\\\"); break;
                    // The single quote is escaped because each call site in these files wraps the
                    // result in single quotes. The double-quote case lets the result also sit
                    // inside double quotes.
                    case '\'': builder.Append("\\'"); break;
                    case '"': builder.Append("\\\""); break;
                    // A raw line break would end the literal with a syntax error, so it becomes a
                    // two-character escape.
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    default:
                        if (c < 0x20 || c == '\u2028' || c == '\u2029')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Uses the same lowering as EnableRTL, so true yields readonly(true).
        /// </summary>
        [SecuritySafeCritical]
        public void ReadOnly(object nativeObject, bool data)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: readonly(" + data.ToString().ToLower() + ")", null);
        }

        [SecuritySafeCritical]
        public void BackgroundColor(object nativeObject, string color)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            // color is inserted unescaped, as in SetFontColor.
            webView.EvaluateJavascript("javascript: setBackgroundColor('" + color + "')", null);

        }

        [SecuritySafeCritical]
        public void PreserveRange(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: preserveRange()", null);

        }

        [SecuritySafeCritical]
        public void RemoveHyperlink(object nativeObject)
        {
            var webView = nativeObject as global::Android.Webkit.WebView;
            webView.EvaluateJavascript("javascript: removeHyperlink()", null);
        }
    }
}
