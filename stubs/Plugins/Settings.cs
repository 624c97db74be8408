// Stand-in for Plugin.Settings (Xam.Plugins.Settings): typed key/value settings kept in
// settings.json in the app data folder, written through on every change so they survive restarts.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);

        bool GetValueOrDefault(string key, bool defaultValue);

        int GetValueOrDefault(string key, int defaultValue);

        bool AddOrUpdateValue(string key, string value);

        bool AddOrUpdateValue(string key, bool value);

        bool AddOrUpdateValue(string key, int value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static SettingsImplementation current;

        // Follows the data folder, so a changed AUDITMANAGER_DATA gets its own store.
        public static ISettings Current
        {
            get
            {
                var path = Path.Combine(AppData.Folder(), "settings.json");
                var settings = current;
                if (settings == null || settings.Path != path)
                {
                    current = settings = new SettingsImplementation(path);
                }
                return settings;
            }
        }
    }

    public class SettingsImplementation : ISettings
    {
        readonly JsonObject values;

        public SettingsImplementation(string path)
        {
            Path = path;
            // Values are read from and written to a JSON file, unlike Xam.Plugins.Settings, which
            // keeps them in the platform's own preference store (shared preferences on Android).
            values = File.Exists(path) ? (JsonObject)JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
        }

        public string Path { get; }

        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);

        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);

        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);

        public bool AddOrUpdateValue(string key, string value) => Set(key, value);

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value);

        public bool AddOrUpdateValue(string key, int value) => Set(key, value);

        T Get<T>(string key, T defaultValue)
        {
            lock (values)
            {
                try
                {
                    return values[key] is JsonNode node ? node.GetValue<T>() : defaultValue;
                }
                catch (Exception e) when (e is InvalidOperationException || e is FormatException)
                {
                    return defaultValue;
                }
            }
        }

        bool Set(string key, JsonNode value)
        {
            lock (values)
            {
                values[key] = value;
                var temp = Path + ".tmp";
                File.WriteAllText(temp, values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                File.Move(temp, Path, true);
                return true;
            }
        }
    }
}
