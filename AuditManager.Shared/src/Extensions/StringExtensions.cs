/*
 * String helpers that pass null through instead of throwing, except SplitString, which needs a
 * non-null text. Two object helpers sit beside them: a deep copy made by serializing to JSON and
 * back, and an attribute lookup by the attribute class's short name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace AuditManager.Shared.Extensions
{
    public static class StringExtensions
    {
        public static string ReplaceNewlines(this string text, string replacement)
        {
            // The "\r\n" pair is replaced first, so a Windows line break becomes one replacement,
            // not two: "a\r\nb" with " " gives "a b".
            return text?.Replace("\r\n", replacement).Replace("\n", replacement).Replace("\r", replacement);
        }

        public static string ReplaceWithNullControl(this string text, string oldValue, string newValue)
        {
            return text?.Replace(oldValue, newValue);
        }

        public static string ToTitleCase(this string text)
        {
            // Lowered first because ToTitleCase leaves all-capital words as they are: "AUDIT
            // REPORT" gives "Audit Report".
            return text == null ? null : CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
        }

        public static string[] SplitString(this string text, string separator)
        {
            // Empty pieces are dropped: "a,,b" split on "," gives two items.
            return text.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// Deep copy through a JSON round trip.
        /// </summary>
        public static T CloneJson<T>(this T source)
        {
            return source == null ? default : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }

        /// <summary>
        /// The attribute data of the type's attribute with that class name, or null.
        /// </summary>
        public static CustomAttributeData GetAttribute(this Type type, string attributeName)
        {
            return type.CustomAttributes.FirstOrDefault(a => a.AttributeType.Name == attributeName);
        }
    }
}
