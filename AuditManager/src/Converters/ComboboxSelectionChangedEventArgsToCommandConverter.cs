/*
 * Unwraps a combo box selection event, so an event-to-command binding hands the command the
 * selected value rather than the event args.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// Passes the combo box's newly selected value to the command.
    /// </summary>
    public class ComboboxSelectionChangedEventArgsToCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other argument type, or null, gives null.
            return (value as Syncfusion.XForms.ComboBox.SelectionChangedEventArgs)?.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
