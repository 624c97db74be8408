using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// A string that names an app colour resource gives that colour; otherwise the string is read
    /// as a colour ("#RRGGBB", "#AARRGGBB" or a colour name). Empty or unreadable gives transparent.
    /// </summary>
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text))
                return Color.Transparent;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(text, out var resource) && resource is Color color)
                return color;

            try
            {
                return (Color)new ColorTypeConverter().ConvertFromInvariantString(text);
            }
            catch (InvalidOperationException)
            {
                return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
