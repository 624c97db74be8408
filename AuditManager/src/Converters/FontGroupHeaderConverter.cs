using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// Font of a group header from its level: bound to FontAttributes it gives bold for level 1,
    /// bound to FontSize it gives a larger size for level 1.
    /// </summary>
    public class FontGroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var outer = value != null && System.Convert.ToInt32(value) == 1;
            if (targetType == typeof(FontAttributes))
                return outer ? FontAttributes.Bold : FontAttributes.None;
            return outer ? 16d : 14d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
