/*
 * Keeps login, identity, device, connection, sync, database and theme values as typed key/value
 * pairs in the platform settings store, and applies a theme to the running application. Each
 * public property passes straight through to the store: the getter reads its own key with a fixed
 * default, and the setter writes that key at once. Values therefore survive restarts, and there is
 * no in-memory copy to keep in step. All access goes through AppSettings. SetTheme works only on
 * the application's resources and never reads or writes the stored Theme value.
 */
using AuditManager.Shared.Types;
using AuditManager.Style;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AuditManager
{
    public static class Settings
    {
        /// <summary>
        /// These strings are the identities of stored values. Changing one leaves anything saved
        /// under the old string unreadable through these properties, and two properties sharing a
        /// key would overwrite each other.
        /// </summary>
        const string SettingsKey = "settings_key";
        const string IsDeviceConnectedKey = "connected_key";
        const string UserIdKey = "settings_userid_key";
        const string UserKey = "settings_user_key";
        const string PasswordKey = "settings_password_key";
        const string IsAppOnlineKey = "online_key";
        const string UserNameKey = "username_key";
        const string UserImageKey = "userimage_key";
        const string DeviceIdKey = "deviceid_key";
        const string DeviceNameKey = "devicename_key";
        const string ThemeKey = "theme_key";
        const string IsSyncingKey = "is_syncing_key";
        const string IsDatabaseCreatedKey = "is_database_created_key";

        /// <summary>
        /// A default is returned whenever its key has never been written, so a fresh install reads
        /// empty strings, false flags and zeros. Reading never stores the default.
        /// </summary>
        static readonly string SettingsDefault = string.Empty;
        static readonly bool IsDeviceConnectedDefault = false;
        static readonly int UserIdDefault = 0;
        static readonly string UserDefault = string.Empty;
        static readonly string PasswordDefault = string.Empty;
        static readonly bool IsAppOnlineDefault = false;
        static readonly string UserNameDefault = string.Empty;
        static readonly string UserImageDefault = string.Empty;
        static readonly string DeviceIdDefault = string.Empty;
        static readonly string DeviceNameDefault = string.Empty;
        static readonly int ThemeDefault = 0;
        static readonly bool IsSyncingDefault = false;
        static readonly bool IsDatabaseCreatedDefault = false;

        /// <summary>
        /// Fetches CrossSettings.Current on every access instead of caching it in a field.
        /// </summary>
        static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// A free-form string slot under settings_key; nothing here parses its contents.
        /// </summary>
        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }

        public static string User
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserKey, UserDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UserKey, value);
            }
        }

        public static string Password
        {
            get
            {
                return AppSettings.GetValueOrDefault(PasswordKey, PasswordDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PasswordKey, value);
            }
        }

        /// <summary>
        /// This flag and IsAppOnline have separate keys, and nothing here keeps the two consistent.
        /// </summary>
        public static bool IsDeviceConnected
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsDeviceConnectedKey, IsDeviceConnectedDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsDeviceConnectedKey, value);
            }
        }

        public static bool IsAppOnline
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsAppOnlineKey, IsAppOnlineDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsAppOnlineKey, value);
            }
        }

        /// <summary>
        /// Zero is both the default and a storable value, so a reader cannot tell an unset id from
        /// one set to 0.
        /// </summary>
        public static int UserId
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserIdKey, UserIdDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UserIdKey, value);
            }
        }

        public static string UserName
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserNameKey, UserNameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UserNameKey, value);
            }
        }

        public static string UserImage
        {
            get
            {
                return AppSettings.GetValueOrDefault(UserImageKey, UserImageDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UserImageKey, value);
            }
        }

        public static string DeviceId
        {
            get
            {
                return AppSettings.GetValueOrDefault(DeviceIdKey, DeviceIdDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DeviceIdKey, value);
            }
        }

        public static string DeviceName
        {
            get
            {
                return AppSettings.GetValueOrDefault(DeviceNameKey, DeviceNameDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DeviceNameKey, value);
            }
        }

        /// <summary>
        /// Stored as a plain int rather than a Themes value, and 0 when unset. Converting it for
        /// SetTheme is up to the caller.
        /// </summary>
        public static int Theme
        {
            get
            {
                return AppSettings.GetValueOrDefault(ThemeKey, ThemeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ThemeKey, value);
            }
        }

        /// <summary>
        /// Because this flag is persisted, a true value stays true across an app restart until
        /// something writes false.
        /// </summary>
        public static bool IsSyncing
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsSyncingKey, IsSyncingDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsSyncingKey, value);
            }
        }

        /// <summary>
        /// Once set to true, this stays true on later launches until it is explicitly set back.
        /// </summary>
        public static bool IsDatabaseCreated
        {
            get
            {
                return AppSettings.GetValueOrDefault(IsDatabaseCreatedKey, IsDatabaseCreatedDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IsDatabaseCreatedKey, value);
            }
        }

        /// <summary>
        /// Clearing first drops every previously merged dictionary, so repeated calls do not stack
        /// themes. Afterwards exactly one dictionary, a new MainTheme, is merged. Every listed
        /// Themes value, and any other value including an out-of-range cast, gives that same
        /// result. Application.Current must already be set.
        /// </summary>
        public static void SetTheme(Themes theme)
        {
            Application.Current.Resources.MergedDictionaries.Clear();
            switch (theme)
            {
                case Themes.theme1: Application.Current.Resources.MergedDictionaries.Add(new MainTheme()); break;
                case Themes.theme2: Application.Current.Resources.MergedDictionaries.Add(new MainTheme()); break;
                case Themes.theme3: Application.Current.Resources.MergedDictionaries.Add(new MainTheme()); break;
                case Themes.theme4: Application.Current.Resources.MergedDictionaries.Add(new MainTheme()); break;
                case Themes.theme5: Application.Current.Resources.MergedDictionaries.Add(new MainTheme()); break;
                case Themes.theme6: Application.Current.Resources.MergedDictionaries.Add(new MainTheme()); break;
                case Themes.theme7: Application.Current.Resources.MergedDictionaries.Add(new MainTheme()); break;
                case Themes.theme8: Application.Current.Resources.MergedDictionaries.Add(new MainTheme()); break;
                default: Application.Current.Resources.MergedDictionaries.Add(new MainTheme()); break;
            }
        }
    }
}
