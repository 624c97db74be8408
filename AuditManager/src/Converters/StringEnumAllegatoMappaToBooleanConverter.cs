/*
 * Compares a bound string with the name of EnumTipoAllegato.Mappa; ConvertBack throws
 * NotSupportedException, so it works in one direction only.
 */
using AuditManager.Shared.Types;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// True only for the attachment type "Mappa".
    /// </summary>
    public class StringEnumAllegatoMappaToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // string.Equals is ordinal and case-sensitive, so "mappa" gives false; null and
            // non-string values give false too.
            return value is string tipo && tipo.Equals(EnumTipoAllegato.Mappa.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
