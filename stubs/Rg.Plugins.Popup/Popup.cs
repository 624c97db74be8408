// Stand-in for Rg.Plugins.Popup's Android start (Rg.Plugins.Popup): puts the popup stack on the
// headless Android platform, above the app's pages.
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Platform.Android;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        static bool initialized;

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            if (!initialized)
            {
                initialized = true;
                HeadlessPlatform.AddOverlay(() => PopupNavigation.Instance.PopupStack);
            }
        }
    }
}
