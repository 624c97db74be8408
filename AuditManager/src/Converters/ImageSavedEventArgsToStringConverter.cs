/*
 * Turns the image editor's saved event into the location of the saved image, for passing to a
 * command; converting back is not supported.
 */
using System;
using System.Globalization;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class ImageSavedEventArgsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ImageSavedEventArgs).Location;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
