// Stand-in for the Android root classes (Manifest, Resource) and the Android Support v4 helpers
// (Xamarin.Android.Support.Compat / Core.Utils): runtime permissions and the file provider.
// Asking for a permission is answered as a user tapping "Allow": it is granted, written to
// standard output, and the activity hears the result on the main thread.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static Permission CheckSelfPermission(Context context, string permission)
        {
            lock (Granted)
            {
                return Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }
    }

    public class FileProvider : Java.Lang.Object
    {
        // A content URI naming the file under the provider's root.
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = string.Join("/", file.AbsolutePath.Split('/', '\\').Where(p => p != "").Select(System.Uri.EscapeDataString));
            return Android.Net.Uri.Parse("content://" + authority + "/root/" + path);
        }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            var results = new Permission[permissions.Length];
            lock (Android.Support.V4.Content.ContextCompat.Granted)
            {
                foreach (var permission in permissions)
                {
                    Android.Support.V4.Content.ContextCompat.Granted.Add(permission);
                    System.Console.WriteLine("PERMISSION: " + permission + " | Allow");
                }
            }
            Android.OS.Looper.MainLooper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}
