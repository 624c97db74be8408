/*
 * Supplies the editor's dialog titles, button captions, placeholders and paragraph format names.
 * Each is read from the public static Manager for the current thread's UI culture, with a built-in
 * English string as the fallback. Host code assigns Manager, which is read on every lookup, so a
 * change takes effect on the next property access. Unlike RTEResources, the culture comes from the
 * calling thread rather than a platform service, and no initialization step copies the manager.
 */
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Syncfusion.XForms.RichTextEditor
{
    /// <summary>
    /// Represents the resource manager class for RichTextEditor component.
    /// </summary>
    public class RichTextEditorResourceManager
    {
        /// <summary>
        /// Sets the specified resource manager to hold colleciton of .Net collection component localized resource 
        /// collection.
        /// </summary>
        public static ResourceManager Manager { get; set; }

        /// <summary>
        /// Private and static, so only the properties in this class use it; it is read afresh on
        /// every call.
        /// </summary>
        static System.Globalization.CultureInfo Culture
        {
            get
            {
                // CurrentUICulture is per thread, so the same property can return different
                // languages when read from different threads.
                return System.Threading.Thread.CurrentThread.CurrentUICulture;
            }
        }

        internal static string Select
        {
            get
            {
                // A localized value is fetched twice, once for the emptiness test and once to
                // return, and each fetch reads the culture at that moment.
                if (!string.IsNullOrEmpty(GetString(Culture, "Select")))
                {
                    return GetString(Culture, "Select");
                }
                // Captions fall back to upper-case text, as do the font size and font format
                // titles, while the link titles keep mixed case.
                return "SELECT";
            }
        }

        internal static string Cancel
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "Cancel")))
                {
                    return GetString(Culture, "Cancel");
                }
                return "CANCEL";
            }
        }

        internal static string FontSizeTitle
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "FontSizeTitle")))
                {
                    return GetString(Culture, "FontSizeTitle");
                }
                return "FONT SIZE";
            }
        }

        internal static string FontFormatTitle
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "FontFormatTitle")))
                {
                    return GetString(Culture, "FontFormatTitle");
                }
                return "FONT FORMAT";
            }
        }
        internal static string EditInsertLinkTitle
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "EditInsertLinkTitle")))
                {
                    return GetString(Culture, "EditInsertLinkTitle");
                }
                // EditInsertLinkTitle falls back to Edit Link and InsertLinkTitle to Insert Link,
                // so the two are separate keys with separate translations.
                return "Edit Link";
            }
        }
        internal static string Update
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "Update")))
                {
                    return GetString(Culture, "Update");
                }
                return "UPDATE";
            }
        }
        internal static string InsertLinkTitle
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "InsertLinkTitle")))
                {
                    return GetString(Culture, "InsertLinkTitle");
                }
                return "Insert Link";
            }
        }
        internal static string Insert
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "Insert")))
                {
                    return GetString(Culture, "Insert");
                }
                return "INSERT";
            }
        }
        internal static string URLTitle
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "URLTitle")))
                {
                    return GetString(Culture, "URLTitle");
                }
                // URLTitle and DisplayTextTitle fall back to mixed-case labels, URL and Display
                // Text, unlike the upper-case captions.
                return "URL";
            }
        }
        internal static string DisplayTextTitle
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "DisplayTextTitle")))
                {
                    return GetString(Culture, "DisplayTextTitle");
                }
                return "Display Text";
            }
        }
        internal static string URLPlaceHolder
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "URLPlaceHolder")))
                {
                    return GetString(Culture, "URLPlaceHolder");
                }
                // A localized entry can replace this sample address with any text, since the value
                // is not checked as a URL here.
                return "http://www.example.com";
            }
        }
        internal static string DisplayTextPlaceHolder
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "DisplayTextPlaceHolder")))
                {
                    return GetString(Culture, "DisplayTextPlaceHolder");
                }
                // Keys here carry no component prefix, unlike the sfrte_ keys in RTEResources, so
                // they must be unique within whatever resource set Manager points to.
                return "Enter the text to display";
            }
        }
        internal static string Heading1
        {
            get
            {
                // Heading1 through Heading4 use keys that match their property names, and fall
                // back to the same names with a space, such as Heading 1.
                if(!string.IsNullOrEmpty(GetString(Culture,"Heading1")))
                {
                    return GetString(Culture, "Heading1");
                }
                return "Heading 1";
            }
        }

        internal static string Heading2
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "Heading2")))
                {
                    return GetString(Culture, "Heading2");
                }
                return "Heading 2";
            }
        }

        internal static string Heading3
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "Heading3")))
                {
                    return GetString(Culture, "Heading3");
                }
                return "Heading 3";
            }
        }

        internal static string Heading4
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "Heading4")))
                {
                    return GetString(Culture, "Heading4");
                }
                return "Heading 4";
            }
        }
        internal static string Code
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "Code")))
                {
                    return GetString(Culture, "Code");
                }
                // Key and fallback are both Code, so a culture without this entry still shows
                // Code.
                return "Code";
            }
        }

        internal static string Quotation
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "Quotation")))
                {
                    return GetString(Culture, "Quotation");
                }
                return "Quotation";
            }
        }

        internal static string Paragraph
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "Paragraph")))
                {
                    return GetString(Culture, "Paragraph");
                }
                // Paragraph, like Code and Quotation, uses its key as the English fallback.
                return "Paragraph";
            }
        }
        /// <summary>
        /// Returns null when Manager is unset or the key is absent, and string.Empty only when
        /// MissingManifestResourceException is thrown; other exceptions from the lookup reach the
        /// caller.
        /// </summary>
        internal static string GetString(CultureInfo culture, string text)
        {
            string resultString = string.Empty;

            try
            {
                // The null-conditional call skips the lookup entirely when no Manager has been
                // assigned.
                resultString = Manager?.GetString(text, culture);
            }

            catch (MissingManifestResourceException)
            {
            }

            return resultString;
        }
    }
}
