/*
 * Used one way: Convert maps only a boxed true to italic, while false, null or any other type
 * gives plain text.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// True gives italic text (placeholders), anything else plain text.
    /// </summary>
    public class BoolToItalicConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? FontAttributes.Italic : FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack throws, so only one-way bindings can use this converter.
            throw new NotImplementedException();
        }
    }
}
