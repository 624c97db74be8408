/*
 * Performs the same lookup as TranslateExtension, with Text as the key into the app's resource
 * strings and the key itself as the fallback, but returns the result upper-cased.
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
    public class UpperTranslateExtension : IMarkupExtension
    {
        const string ResourceId = "AuditManager.Resx.AppResources";

        readonly CultureInfo ci;

        public UpperTranslateExtension()
        {
            // Only iOS and Android supply a culture, and on other platforms a null ci makes the
            // lookup use the current UI culture.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        /// <summary>
        /// The manager is located through TranslateExtension's assembly but is a separate Lazy
        /// instance from that class's.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() =>
                new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));


        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            var translation = ResMgr.Value.GetString(Text, ci);

            if(translation == null){
                translation = Text;
            }

            // ToUpper uses the current culture rather than ci, so casing follows the device; under
            // a Turkish culture, for example, "i" becomes a dotted capital İ.
            return translation.ToUpper();
        }

    }
}
