/*
 * Hands a command the text of the Entry that raised a focus event. The event's VisualElement must
 * be an Entry, and ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class FocusEventArgsToCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Entry)(value as FocusEventArgs).VisualElement).Text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
