/*
 * Supplies the editor's toolbar button labels. Each label is looked up in a ResourceManager for
 * the culture that a platform IResource service reports, and falls back to a built-in English
 * word. InitializeResource must run after the application exists to copy
 * RTEResourceManager.Manager into ResourceManager; while ResourceManager is null, lookups yield
 * null and the fallbacks are used. When a localized value exists, each label property resolves the
 * culture and queries the manager twice, once to test the value and once to return it.
 */
using System.Linq;
using System.Text;
using System.Globalization;
using System.Resources;

using Xamarin.Forms;
using Syncfusion.XForms.Buttons;

namespace Syncfusion.XForms.RichTextEditor
{
    static class RTEResources
    {

        /// <summary>
        /// Holds Localized resource collection for localization purpose.
        /// </summary>

        internal static ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Does nothing when Application.Current is null, leaving any earlier ResourceManager
        /// unchanged. It copies only the manager reference, so a later change to
        /// RTEResourceManager.Manager needs another call.
        /// </summary>
        internal static void InitializeResource()
        {
            if (Xamarin.Forms.Application.Current != null)
                ResourceManager = RTEResourceManager.Manager;
        }

        /// <summary>
        ///  Represents culture of resource
        /// </summary>

        internal static CultureInfo Culture
        {
            get
            {
                // Resolved through DependencyService on each read, so every label lookup asks the
                // platform service again rather than caching the culture.
                return DependencyService.Get<IResource>().GetCulture();
            }
        }

        /// <summary>
        /// Gets a string from the specified culture
        /// </summary>
        /// <param name="culture">Culture of resource to be queried for</param>
        /// <param name="text">Represents resource key</param>
        /// <returns>Resource character as string</returns>
        internal static string GetString(CultureInfo culture, string text)
        {
            // The empty default is returned only when MissingManifestResourceException is caught;
            // a null manager or an unknown key yields null instead, and other exceptions
            // propagate.
            string resultString = string.Empty;

            try
            {
                resultString = ResourceManager?.GetString(text, culture);
            }

            catch (MissingManifestResourceException)
            {
            }

            return resultString;
        }


        internal static string Sfrte_boldbutton
        {
            get
            {
                // IsNullOrEmpty covers both a null result and an empty localized entry, so either
                // falls back to the English word; for example, with no manager this property
                // returns Bold.
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_boldbutton")))
                {
                    return GetString(Culture, "sfrte_boldbutton");
                }
                return "Bold";
            }
        }
        internal static string Sfrte_italicbutton
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_italicbutton")))
                {
                    return GetString(Culture, "sfrte_italicbutton");
                }
                return "Italic";
            }
        }
        internal static string Sfrte_underlinebutton
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_underlinebutton")))
                {
                    return GetString(Culture, "sfrte_underlinebutton");
                }
                // The fallback is spelled UnderLine, with a capital L.
                return "UnderLine";
            }
        }

        internal static string Sfrte_fontcolorbutton
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_fontcolorbutton")))
                {
                    return GetString(Culture, "sfrte_fontcolorbutton");
                }
                // Fallbacks join words without spaces, as in FontColor, unlike the spaced dialog
                // strings in RichTextEditorResourceManager.
                return "FontColor";
            }
        }
        internal static string Sfrte_backcolorbutton
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_backcolorbutton")))
                {
                    return GetString(Culture, "sfrte_backcolorbutton");
                }
                // The key names back color, but the fallback reads BackgroundColor.
                return "BackgroundColor";
            }
        }
        internal static string Sfrte_fontsizebutton
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_fontsizebutton")))
                {
                    return GetString(Culture, "sfrte_fontsizebutton");
                }
                return "FontSize";
            }
        }
        internal static string Sfrte_fontstylebutton
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_fontstylebutton")))
                {
                    return GetString(Culture, "sfrte_fontstylebutton");
                }
                return "FontStyle";
            }
        }
        internal static string Sfrte_bulletlistbutton
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_bulletlistbutton")))
                {
                    return GetString(Culture, "sfrte_bulletlistbutton");
                }
                return "BulletList";
            }
        }
        internal static string Sfrte_numberlistbutton
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_numberlistbutton")))
                {
                    return GetString(Culture, "sfrte_numberlistbutton");
                }
                return "NumberList";
            }
        }
        internal static string Sfrte_alignmentbutton
        {
            get
            {
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_alignmentbutton")))
                {
                    return GetString(Culture, "sfrte_alignmentbutton");
                }
                return "Alignment";
            }
        }
        internal static string Sfrte_increaseindentbutton
        {
            get
            {
                // The lookup key is sfrte_increaseindenttbutton, with a doubled t, so a resource
                // file must use that exact key for a translation to be found.
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_increaseindenttbutton")))
                {
                    return GetString(Culture, "sfrte_increaseindenttbutton");
                }
                return "IncreaseIndent";
            }
        }
        internal static string Sfrte_decreaseindentbutton
        {
            get
            {
                // Likewise, the key here is sfrte_decreaseindenttbutton; an entry named
                // sfrte_decreaseindentbutton would never be read.
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_decreaseindenttbutton")))
                {
                    return GetString(Culture, "sfrte_decreaseindenttbutton");
                }
                return "DecreaseIndent";
            }
        }
        internal static string Sfrte_clearformattbutton
        {
            get
            {
                // Here the property name and the key share the doubled t, while the fallback is
                // ClearFormat.
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_clearformattbutton")))
                {
                    return GetString(Culture, "sfrte_clearformattbutton");
                }
                return "ClearFormat";
            }
        }
        internal static string Sfrte_hyperlinkbutton
        {
            get
            {
                // As with every label here, a whitespace-only translation is not empty and would
                // be returned as is.
                if (!string.IsNullOrEmpty(GetString(Culture, "sfrte_hyperlinkbutton")))
                {
                    return GetString(Culture, "sfrte_hyperlinkbutton");
                }
                return "Hyperlink";
            }
        }
    }
}
