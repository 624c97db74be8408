/*
 * Reports whether a bound collection is empty, the opposite of ListEmptyToBooleanConverter.
 * Observable collections are checked through their enumerator and lists through Count. Any other
 * value gives true unless FunctionsHelper treats it as IEnumerable.
 */
using AuditManager.Helpers;
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class InvertListEmptyToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (FunctionsHelper.IsObservableCollection(value))
            {
                // MoveNext returns false when there is no first element, so an empty collection
                // gives true.
                return !(value as IEnumerable).GetEnumerator().MoveNext();
            }
            else if (FunctionsHelper.IsList(value))
            {
                return (value as IList).Count == 0;
            }
            else
            {
                return !FunctionsHelper.IsIEnumerable(value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
