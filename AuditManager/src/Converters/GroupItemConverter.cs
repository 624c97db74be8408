/*
 * Serves two group header bindings and tells them apart by the target type's name. For a Color
 * target, the value is enumerated as ViewAuditConvalidaFirme items and the first item's
 * ColoreDomanda is returned. Otherwise the value is a GroupResult: level 1 gives true, and deeper
 * levels give the first item's HaDettagli. A null value gives Transparent for Color targets and
 * false for others.
 */
using Newtonsoft.Json.Linq;
using Syncfusion.DataSource.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    public class GroupItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (targetType.Name == "Color")
                {
                    // Only the first element is read; an empty collection throws on index 0.
                    var first = (value as IEnumerable).ToList<Models.Views.ViewAuditConvalidaFirme>().ToList()[0];
                    return first.ColoreDomanda;
                }

                var result = value as GroupResult;
                if (result.Level == 1)
                {
                    return true;
                }
                var firstItem = result.Items.ToList<Models.Views.ViewAuditConvalidaFirme>().ToList()[0];
                return firstItem.HaDettagli;
            }

            if (targetType.Name == "Color")
            {
                return Color.Transparent;
            }
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
