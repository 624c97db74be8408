/*
 * Unwraps a Syncfusion list view tap event into the tapped item's data, so a bound command
 * receives the item rather than the event arguments.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// Passes the tapped list item to the command.
    /// </summary>
    public class SfItemTappedEventArgsToItemTappedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value, null included, gives null through the as cast and the
            // null-conditional access.
            return (value as Syncfusion.ListView.XForms.ItemTappedEventArgs)?.ItemData;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
