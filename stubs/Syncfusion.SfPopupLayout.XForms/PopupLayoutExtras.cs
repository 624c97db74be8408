// Stand-in for Syncfusion SfPopupLayout (Syncfusion.SfPopupLayout.XForms and its Android part):
// the localisation hook the app sets, the Android renderer's Init and the assembly-named namespace.
using System.Resources;

namespace Syncfusion.XForms
{
    public static class PopupLayoutResourceManager
    {
        public static ResourceManager Manager { get; set; }
    }
}

namespace Syncfusion.XForms.Android.PopupLayout
{
    public static class SfPopupLayoutRenderer
    {
        // Nothing renders here, so there is no renderer to register.
        public static void Init()
        {
        }
    }
}

namespace Syncfusion.SfPopupLayout.XForms
{
    internal static class PopupLayoutAssembly
    {
    }
}
