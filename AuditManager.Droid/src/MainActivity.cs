/*
 * The launcher activity switches from the splash theme, initialises the cross-platform plugins and
 * then loads the shared Forms App. After that it routes Android callbacks back into shared code.
 * Permission results go to each plugin, and configuration changes go to the orientation plugin.
 * The toolbar Home button runs the current page's custom back action, and image-picker results
 * complete PickImageTaskCompletionSource.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AuditManager.Droid.Renderers;
using AuditManager.Interfaces;
using Plugin.CurrentActivity;
using Xamarin.Forms.Platform.Android;
using Java.IO;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Util;
using Plugin.Permissions;
using Syncfusion.XForms.Android.PopupLayout;
using Context = Android.Content.Context;
using Android.Runtime;
using Android.Content.Res;
using Android.Views;
using Shiny;
using AuditManager.Helpers;
using System.Threading.Tasks;
using static Android.Content.ClipDescription;
using Android.Graphics;
using Xamarin.Essentials;
using AuditManager.Controls;
using System.Linq;
using Plugin.DeviceOrientation;
using MediaManager;

namespace AuditManager.Droid
{
    [Activity(Label = "@string/AppDisplayName", Icon = "@drawable/icon", Theme = "@style/Theme.Splash", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        public static MainActivity Current { get; private set; }

        /// <summary>
        /// The caller must set this before starting the picker; OnActivityResult completes it with
        /// the picked item's data string, or with null.
        /// </summary>
        public TaskCompletionSource<string> PickImageTaskCompletionSource { get; set; }

        /// <summary>
        /// Request code that OnActivityResult matches to recognise the image picker's reply.
        /// </summary>
        public static readonly int PickImageId = 1000;

        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // Window features must be requested before content is set, so this comes before
            // base.OnCreate.
            Window.RequestFeature(WindowFeatures.ActionBar);

            //Remove Splash
            SetTheme(Resource.Style.MainTheme);
            // SetTheme runs before base.OnCreate so the layout inflates with the main theme rather
            // than the splash theme.
            base.OnCreate(bundle);

            var statusBarHeightResId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (statusBarHeightResId > 0)
            {
                // Converts pixels to density-independent units, e.g. 72 px at density 3.0 gives
                // 24. The int cast truncates any fraction.
                App.StatusBarHeight = (int)(Resources.GetDimensionPixelSize(statusBarHeightResId) / Resources.DisplayMetrics.Density);
            }

            Rg.Plugins.Popup.Popup.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            Xamarin.Essentials.Platform.Init(this, bundle);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(false);

            LabelHtml.Forms.Plugin.Droid.HtmlLabelRenderer.Initialize();
            // Forms must be initialised before LoadApplication creates the shared App below.
            Xamarin.Forms.Forms.Init(this, bundle);


            MediaManager.CrossMediaManager.Current.Init();

            SfPopupLayoutRenderer.Init();
            Acr.UserDialogs.UserDialogs.Init(this);

            LoadApplication(new App());


            // Asks for the microphone at launch when it is not yet granted; the answer arrives in
            // OnRequestPermissionsResult with request code 1.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.RecordAudio) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.RecordAudio }, 1);
            }

            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentUnhandledExceptionRaiser;

            // MainApplication's lifecycle callbacks also keep this reference current.
            CrossCurrentActivity.Current.Activity = this;
        }    
        
        void AndroidEnvironmentUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
        }

        protected override void OnDestroy()
        {
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentUnhandledExceptionRaiser;
            base.OnDestroy();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Every plugin gets the same result, so whichever one made the request can finish its
            // pending call.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            AndroidShinyHost.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // ConfigurationChanges includes Orientation, so rotation does not recreate the
            // activity; this call forwards the new orientation instead.
            DeviceOrientationImplementation.NotifyOrientationChange(newConfig.Orientation, true);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the toolbar's up or back arrow.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                var currentPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() as CustomToolbarContentPage;
                if (currentPage?.CustomBackButtonAction != null)
                {
                    currentPage.CustomBackButtonAction();
                    // The base handler is skipped, so only the page's own back action runs and no
                    // default navigation happens.
                    return false;
                }
                else
                    return base.OnOptionsItemSelected(item);
            }
            else
                return base.OnOptionsItemSelected(item);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {     
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == PickImageId)
            {
                // A cancelled picker, or a reply without data, completes the task with null.
                if (resultCode == Result.Ok && data != null)
                {
                    PickImageTaskCompletionSource.SetResult(data.DataString);
                }
                else
                {
                    PickImageTaskCompletionSource.SetResult(null);
                }
            }
        }
    }
}
