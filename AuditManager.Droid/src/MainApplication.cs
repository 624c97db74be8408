/*
 * The application object starts Shiny with AuditManagerStartup through its base class. It keeps
 * the CurrentActivity plugin pointing at whichever activity was last created, started or resumed.
 * It registers itself for activity lifecycle callbacks in OnCreate and unregisters in OnTerminate.
 */
using System;
using System.Diagnostics;
using Android.App;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using Shiny;
using Activity = Android.App.Activity;

namespace AuditManager.Droid
{
    [Application(Debuggable = false)]
    public class MainApplication : ShinyAndroidApplication<AuditManagerStartup>, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android needs this handle constructor to create the managed peer of the Java
        /// application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {
        }

        public override void OnCreate()
        {        
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {       
            CrossCurrentActivity.Current.Activity = activity;      
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        /// <summary>
        /// Updating on resume means that returning to an earlier activity makes it the current one
        /// again.
        /// </summary>
        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
