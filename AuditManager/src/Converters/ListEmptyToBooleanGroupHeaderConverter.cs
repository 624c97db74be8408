/*
 * Tells whether a Syncfusion group holds entries by checking GroupResult.Count > 0.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using AuditManager.Shared.Extensions;

namespace AuditManager.Converters
{
    public class ListEmptyToBooleanGroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GroupResult result = value as GroupResult;
            if (null == result)
            {
                // Null or any value that is not a GroupResult is passed back unchanged instead of
                // being turned into a bool.
                return value;
            }

            return result.Count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
