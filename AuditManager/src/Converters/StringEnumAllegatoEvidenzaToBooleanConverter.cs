/*
 * Maps a value to a bool: true only for the exact string "Evidenza", false for any other string,
 * for null and for non-string values; converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class StringEnumAllegatoEvidenzaToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is string)
            {
                // string.Equals here is ordinal and case-sensitive, so "evidenza" or "Evidenza "
                // gives false.
                return ((string)value).Equals("Evidenza");
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
