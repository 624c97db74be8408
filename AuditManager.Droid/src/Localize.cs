/*
 * Maps the device's default Java locale to a .NET CultureInfo and applies a chosen culture to the
 * current thread, registered with the Xamarin.Forms dependency service as ILocalize.
 * GetCurrentCultureInfo rewrites the Android tag into .NET form, tries it, then tries a
 * language-only fallback, and finally settles on English.
 */
using System;
using System.Globalization;
using System.Threading;
using AuditManager.Droid;
using AuditManager.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Localize))]

namespace AuditManager.Droid
{
    public class Localize : ILocalize
    {
        /// <summary>
        /// Sets both the formatting culture and the resource lookup culture, but only for the
        /// calling thread.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            CultureInfo ci;
            // Java prints locales with underscores, e.g. "en_US", so it becomes "en-US" before any
            // remapping.
            var netLanguage = AndroidToDotnetLanguage(Java.Util.Locale.Default.ToString().Replace("_", "-"));
            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    // Second attempt uses the language part that PlatformCulture yields, so an
                    // unknown region such as "xx-ZZ" can still resolve from "xx".
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(netLanguage));
                    ci = new CultureInfo(fallback);
                }
                catch (CultureNotFoundException)
                {
                    // Last resort when even the language part is unknown, so this method never
                    // lets CultureNotFoundException escape.
                    ci = new CultureInfo("en");
                }
            }
            return ci;
        }

        /// <summary>
        /// Rewrites Android tags that .NET rejects or spells differently; every other tag is
        /// returned unchanged.
        /// </summary>
        string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            //certain languages need to be converted to CultureInfo equivalent
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    netLanguage = "de-CH"; // closest supported
                    break;
            }
            return netLanguage;
        }

        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            // Only "gsw" gets special handling here; any other language code is passed on as it
            // stands.
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
            }
            return netLanguage;
        }
    }
}
