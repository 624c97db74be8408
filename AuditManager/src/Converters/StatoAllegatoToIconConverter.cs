/*
 * Turns an answer attachment into an image source for its icon, passing the attachment's
 * GetImmagine result to FunctionsHelper.SetImageSource; it works in one direction only.
 */
using AuditManager.Helpers;
using AuditManager.Models.Tables;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AuditManager.Converters
{
    /// <summary>
    /// Icon of an attachment from its type and download state (AuditAllegatiRisposta.GetImmagine).
    /// </summary>
    public class StatoAllegatoToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an AuditAllegatiRisposta, null included, gives null instead of
            // an image source.
            return value is AuditAllegatiRisposta allegato ? FunctionsHelper.SetImageSource(allegato.GetImmagine()) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
