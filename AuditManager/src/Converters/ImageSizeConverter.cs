using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// Size of an image as a share of the bound size: the parameter is the share (0.5 = half);
    /// without it the size is kept.
    /// </summary>
    public class ImageSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var size = value == null ? 0d : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            var share = parameter == null ? 1d : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return size * share;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
