/*
 * Maps a selection flag to a text colour: true gives the white resource and false the black
 * resource. ConvertBack compares a Color with white, so black, any other colour, or a value that
 * is not a Color gives false.
 */
using AuditManager.Helpers;
using AuditManager.Shared.Constants;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class SelectionBoolToTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value throws on this unboxing cast.
            if ((bool)value)
            {
                return FunctionsHelper.GetColorFromResource(Constants.ColoreBianco);
            }
            return FunctionsHelper.GetColorFromResource(Constants.ColoreNero);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Color color)
            {
                return color.Equals(FunctionsHelper.GetColorFromResource(Constants.ColoreBianco));
            }
            return false;
        }
    }
}
