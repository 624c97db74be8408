/*
 * Returns true when a bound collection has at least one element. Observable collections are
 * checked by asking their enumerator for a first element, and lists by Count > 0.
 */
using AuditManager.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class ListEmptyToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (FunctionsHelper.IsObservableCollection(value))
            {
                return (value as IEnumerable).GetEnumerator().MoveNext();
            }
            else if (FunctionsHelper.IsList(value))
            {
                return (value as IList).Count > 0;
            }
            else
            {
                // For values that are neither, the result depends only on whether
                // FunctionsHelper.IsIEnumerable accepts them, not on how many elements they hold.
                return FunctionsHelper.IsIEnumerable(value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
