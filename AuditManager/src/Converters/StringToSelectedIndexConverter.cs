/*
 * Parses a bound value's text into a selected index. ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class StringToSelectedIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int rosterPosition = 0;
            if (value != null)
            {
                // TryParse sets the out value to 0 on failure, so "3" gives 3, while "abc" or a
                // null value gives 0.
                int.TryParse(value.ToString(), out rosterPosition);
            }
            return rosterPosition;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
