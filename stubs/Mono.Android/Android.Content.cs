// Stand-in for Android.Content, Android.Content.PM, Android.Content.Res and Android.Util
// (Mono.Android): the context an app and its activities share, intents and package details.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public Context()
        {
        }

        public Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        // The package is named after the assembly holding the app's Application class.
        public virtual string PackageName => AppAssembly.GetName().Name.ToLowerInvariant();

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual Context ApplicationContext => (Context)Android.App.Application.Instance ?? this;

        public virtual Resources Resources { get; } = new Resources();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Only the input method service exists here, and any other name gives null. Android
            // returns a service for each system service name it defines.
            return name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
        }

        // No other app runs here: the intent is written to standard output as its receiver would
        // get it, and kept in Intent.Started.
        public virtual void StartActivity(Intent intent)
        {
            Intent.Started.Add(intent);
            Console.WriteLine("INTENT: " + intent);
        }

        internal static Assembly AppAssembly =>
            (Android.App.Application.Instance?.GetType() ?? typeof(Context)).Assembly;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        // Every intent started, oldest first.
        public static readonly List<Intent> Started = new List<Intent>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public string DataString => Data?.ToString();

        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }

        public override string ToString()
        {
            // The text follows Android's Intent.toString fields, but Android's adds the word
            // Intent in front and shows extras only as (has extras), while this lists each extra
            // as key=value.
            var text = new StringBuilder("{ act=" + Action);
            if (Data != null)
            {
                text.Append(" dat=" + Data);
            }
            if (Type != null)
            {
                text.Append(" typ=" + Type);
            }
            if (Flags != 0)
            {
                text.Append(" flg=0x" + ((int)Flags).ToString("x"));
            }
            foreach (var extra in Extras)
            {
                text.Append(" " + extra.Key + "=" + extra.Value);
            }
            return text.Append(" }").ToString();
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewDocument = 0x80000,
        NewTask = 0x10000000
    }

    public class ClipDescription : Java.Lang.Object
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        // Version name and code come from the app assembly's version (code = its build number).
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var version = Context.AppAssembly.GetName().Version ?? new Version(1, 0, 0);
            return new PackageInfo
            {
                VersionName = version.ToString(3),
                VersionCode = Math.Max(version.Build, 1)
            };
        }
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    // System resources of a phone: density 1 and the status bar height.
    public class Resources : Java.Lang.Object
    {
        static readonly List<string> dimens = new List<string> { "status_bar_height", "navigation_bar_height" };
        static readonly int[] dimenSizes = { 24, 48 };
        const int DimenBase = 0x01050000;

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // Only the status and navigation bar heights resolve here. Any other name gives 0,
            // which Android returns only for names it has no resource for.
            return defType == "dimen" && defPackage == "android" && dimens.Contains(name) ? DimenBase + dimens.IndexOf(name) : 0;
        }

        public int GetDimensionPixelSize(int id)
        {
            var index = id - DimenBase;
            if (index < 0 || index >= dimenSizes.Length)
            {
                // Android throws Resources.NotFoundException for an unknown id, while this stub
                // throws ArgumentException.
                throw new ArgumentException("Resource ID #0x" + id.ToString("x"));
            }
            return (int)(dimenSizes[index] * DisplayMetrics.Density);
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;

        public int WidthPixels { get; set; } = 360;

        public int HeightPixels { get; set; } = 640;
    }
}
