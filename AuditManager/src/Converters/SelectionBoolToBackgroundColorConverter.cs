/*
 * Maps a selection flag to a background colour: true gives the FirstMainColor resource and false
 * the white resource. ConvertBack reverses this by comparing the colour with FirstMainColor, so
 * any other colour, or a value that is not a Color, reads as unselected.
 */
using AuditManager.Helpers;
using AuditManager.Shared.Constants;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class SelectionBoolToBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value throws on this unboxing cast.
            if ((bool)value)
            {
                return FunctionsHelper.GetColorFromResource("FirstMainColor");
            }
            return FunctionsHelper.GetColorFromResource(Constants.ColoreBianco);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Color color)
            {
                return color.Equals(FunctionsHelper.GetColorFromResource("FirstMainColor"));
            }
            return false;
        }
    }
}
