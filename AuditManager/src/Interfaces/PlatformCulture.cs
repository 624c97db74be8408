/*
 * A platform locale tag ("en-US", "it") split into its language code and locale code.
 */
using System;

namespace AuditManager.Interfaces
{
    /// <summary>
    /// Underscores and the first dash split the tag: "en-US" gives LanguageCode "en" and LocaleCode
    /// "US", while "it" gives LanguageCode "it" and an empty LocaleCode.
    /// </summary>
    public class PlatformCulture
    {
        public string PlatformString { get; private set; }
        public string LanguageCode { get; private set; }
        public string LocaleCode { get; private set; }

        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
                throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));

            // Underscores become dashes, so "en_US" is handled like "en-US", and ToString returns
            // the dashed form.
            PlatformString = platformCultureString.Replace("_", "-");
            var dashIndex = PlatformString.IndexOf("-", StringComparison.Ordinal);
            // A dash at index 0 ("-US") is not treated as a separator, so the whole string becomes
            // LanguageCode.
            if (dashIndex > 0)
            {
                LanguageCode = PlatformString.Substring(0, dashIndex);
                // Everything after the first dash stays together, so "zh-Hans-CN" yields
                // LocaleCode "Hans-CN".
                LocaleCode = PlatformString.Substring(dashIndex + 1);
            }
            else
            {
                LanguageCode = PlatformString;
                LocaleCode = "";
            }
        }

        public override string ToString()
        {
            return PlatformString;
        }
    }
}
