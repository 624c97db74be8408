using AuditManager.Helpers;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// Arrow of a group header: up when the group is expanded, down when collapsed.
    /// </summary>
    public class BoolToImageGroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return FunctionsHelper.SetImageSource(value is bool b && b ? "ic_chevron_up_black.png" : "ic_chevron_down_black.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
