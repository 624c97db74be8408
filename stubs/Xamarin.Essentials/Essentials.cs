// Stand-in for Xamarin.Essentials (Xamarin.Essentials), whose portable build throws on this
// machine: the members the app calls, working here. The app's data folder is
// ~/.local/share/AuditManager, or the folder named by the environment variable AUDITMANAGER_DATA;
// the version is the app assembly's; the display is the Android stand-in's phone screen; a link to open is written to
// standard output.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Granted
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
    }

    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("AUDITMANAGER_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    var data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    folder = Path.Combine(string.IsNullOrEmpty(data) ? Path.GetTempPath() : data, "AuditManager");
                }
                return Directory.CreateDirectory(folder).FullName;
            }
        }
    }

    // The version of the app's assembly (the running Forms Application's, else the entry
    // assembly's): CurrentVersion is "major.minor", CurrentBuild the third number.
    public static class VersionTracking
    {
        static Version AppVersion
        {
            get
            {
                var app = Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
                return app?.GetName().Version ?? new Version(1, 0, 0);
            }
        }

        public static string CurrentVersion => AppVersion.ToString(2);

        public static string CurrentBuild => Math.Max(0, AppVersion.Build).ToString();

        // The real one records the launch history; nothing here reads it.
        public static void Track()
        {
        }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Height = height;
            Density = density;
        }

        // In pixels.
        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(360, 640, 1);
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("OPEN: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
