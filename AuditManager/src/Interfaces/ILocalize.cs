/*
 * Reads the current culture and sets the locale from a given CultureInfo.
 */
using System.Globalization;

namespace AuditManager.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
