/*
 * Turns the ElementEventArgs of a child-removed event into the removed element's BindingContext,
 * so the binding receives the data object that was removed; ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class ChildRemovedEventArgsToValoriRispostaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return  (value as ElementEventArgs).Element.BindingContext;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
