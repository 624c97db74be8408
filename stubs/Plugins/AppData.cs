// Shared by the Plugin.* stand-ins below: a folder under the app data folder (the Xamarin.Essentials
// stand-in's FileSystem.AppDataDirectory), made if missing.
using System.IO;
using Xamarin.Essentials;

namespace Plugin
{
    static class AppData
    {
        public static string Folder(params string[] parts)
        {
            return Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, Path.Combine(parts))).FullName;
        }
    }
}
