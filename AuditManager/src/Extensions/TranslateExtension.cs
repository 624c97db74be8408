/*
 * XAML markup extension that uses Text as a key into the app's resource strings and returns the
 * localized value. When no entry exists, it falls back to the key itself.
 */
using AuditManager.Interfaces;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Extensions
{
    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "AuditManager.Resx.AppResources";

        readonly CultureInfo ci;

        /// <summary>
        /// The culture comes from the platform ILocalize service only on iOS and Android. Elsewhere
        /// ci stays null, and ResourceManager then uses the current UI culture.
        /// </summary>
        public TranslateExtension()
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        /// <summary>
        /// Lazy creates one ResourceManager, shared by every instance, on the first lookup.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() =>
                new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));


        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key gives an empty string rather than null.
            if (Text == null)
                return string.Empty;

            var translation = ResMgr.Value.GetString(Text, ci);

            if(translation == null){
                translation = Text;
            }

            return translation;
        }

    }
}
