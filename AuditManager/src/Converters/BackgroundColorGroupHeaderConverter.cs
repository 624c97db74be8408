/*
 * Picks a group header background colour from the application resources. When the converter
 * parameter is "CONVALIDA", the value is read as a Syncfusion GroupResult: a null value or a
 * level-1 group gets AppBackgroundColor, and deeper levels get the white resource. Without that
 * parameter, the value is a category number: 1 gets AppBackgroundColor and any other number gets
 * white. ConvertBack throws.
 */
using AuditManager.Helpers;
using AuditManager.Models.Views;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using System;
using System.Globalization;
using System.Linq;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class BackgroundColorGroupHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null && !string.IsNullOrEmpty(parameter.ToString()) && parameter.ToString().Equals("CONVALIDA"))
            {
                if (value != null)
                {
                    // With the "CONVALIDA" parameter, a non-null value must be a GroupResult for
                    // the Level check to work.
                    GroupResult result = value as GroupResult;
                    if (result.Level == 1)
                    {
                        return FunctionsHelper.GetColorFromResource("AppBackgroundColor");
                    }
                    var hasDetails = result.Items.ToList<ViewAuditConvalidaFirme>().ToList()[0].HaDettagli;
                    return FunctionsHelper.GetColorFromResource(Constants.ColoreBianco);
                }
                return FunctionsHelper.GetColorFromResource("AppBackgroundColor");
            }
            else
            {
                // The value must be a boxed int; a null or non-int value throws on this cast.
                int category = (int)value;
                if (category == 1)
                {
                    return FunctionsHelper.GetColorFromResource("AppBackgroundColor");
                }
                return FunctionsHelper.GetColorFromResource(Constants.ColoreBianco);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
