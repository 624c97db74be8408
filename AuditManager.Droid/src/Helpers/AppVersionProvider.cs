/*
 * Reads this app's package info from the Android package manager to report the user-facing version
 * name and the integer version code to shared code through the dependency service.
 */
using AuditManager.Interfaces;
using AuditManager.Droid.Helpers;


[assembly: Xamarin.Forms.Dependency(typeof(AppVersionProvider))]
namespace AuditManager.Droid.Helpers
{
    public class AppVersionProvider : IAppVersionProvider
    {
        public string GetVersion()
        {
            var context = global::Android.App.Application.Context;
            var pm = context.PackageManager;
            // Flags of 0 request basic package info only.
            var appInfo = pm.GetPackageInfo(context.PackageName, 0);
            return appInfo.VersionName;
        }

        public int GetBuild()
        {      
            var context = global::Android.App.Application.Context;
            var pm = context.PackageManager;
            var appInfo = pm.GetPackageInfo(context.PackageName, 0);
            return appInfo.VersionCode;
        }



    }
}
