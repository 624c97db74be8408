// Stand-in for Android.App (Mono.Android): the application object and activities, with the
// lifecycle Android drives (created, started, resumed) reported to registered callbacks.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        static Android.Content.Context fallback;
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            Instance = this;
        }

        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            Instance = this;
        }

        internal static Application Instance { get; private set; }

        // The running application; before one exists, a bare context.
        public static Android.Content.Context Context => Instance ?? (fallback ??= new Android.Content.Context());

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            callbacks.Remove(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in callbacks.ToArray())
            {
                call(callback);
            }
        }

        /// <summary>
        /// Only the created, started and resumed callbacks exist here. Android's interface also has
        /// paused, stopped, save-instance-state and destroyed callbacks, and this stub never
        /// reports those stages.
        /// </summary>
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);
        }
    }

    public class Activity : Android.Content.Context
    {
        public Activity()
        {
        }

        public Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public Window Window { get; } = new Window();

        public Application Application => Application.Instance;

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// The theme id is ignored here, while Android applies it to the activity's views.
        /// </summary>
        public virtual void SetTheme(int resid)
        {
        }

        // What Android does to start an activity: OnCreate, then the started and resumed
        // callbacks.
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            Application?.Dispatch(c => c.OnActivityStarted(this));
            Application?.Dispatch(c => c.OnActivityResumed(this));
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void Finish()
        {
            // This only sets IsFinishing. On Android, finishing also takes the activity through
            // its pause, stop and destroy stages, and nothing here calls OnDestroy.
            IsFinishing = true;
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
    }
}
