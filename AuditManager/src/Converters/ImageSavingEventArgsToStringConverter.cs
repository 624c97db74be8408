/*
 * Cancels the image editor's own save by setting Cancel, then returns the edited image Stream. The
 * binding therefore receives the image data in place of the editor saving it itself.
 */
using System;
using System.Globalization;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class ImageSavingEventArgsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            (value as ImageSavingEventArgs).Cancel = true;
            return (value as ImageSavingEventArgs).Stream;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
