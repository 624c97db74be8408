/*
 * Supplies the app's version as a string and its build as an integer.
 */
namespace AuditManager.Interfaces
{
    public interface IAppVersionProvider
    {
        string GetVersion();
        int GetBuild();
    }
}
