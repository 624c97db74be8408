using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// True for a number above zero (a backend id, a count); null gives false.
    /// </summary>
    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && System.Convert.ToInt64(value) > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
