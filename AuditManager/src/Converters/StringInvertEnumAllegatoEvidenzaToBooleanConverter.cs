/*
 * Negates an ordinal, case-sensitive match between a bound string and the name of
 * EnumTipoAllegato.Evidenza; ConvertBack throws NotSupportedException.
 */
using AuditManager.Shared.Types;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// False only for the attachment type "Evidenza": the opposite of
    /// StringEnumAllegatoEvidenzaToBooleanConverter.
    /// </summary>
    public class StringInvertEnumAllegatoEvidenzaToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Because the whole test is negated, null, non-string values and other type names give
            // true; for example "Mappa" gives true while "Evidenza" gives false.
            return !(value is string tipo && tipo.Equals(EnumTipoAllegato.Evidenza.ToString()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
