/*
 * Gives a group header the number of its items, as text.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// Number of items of a group, as text; null gives "0".
    /// </summary>
    public class ListCountGroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Counts by walking the sequence, so non-generic and lazy collections work. Any value
            // that is not enumerable also gives "0".
            return ((value as IEnumerable)?.Cast<object>().Count() ?? 0).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
