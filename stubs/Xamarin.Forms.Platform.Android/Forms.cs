// Stand-in for the Xamarin.Forms Android platform's Forms.Init and ExportRendererAttribute
// (Xamarin.Forms.Platform.Android): Init registers the loaded assemblies' [assembly: Dependency]
// and [assembly: ExportRenderer] attributes and puts Forms on the headless platform.
using System;
using global::Android.Content;
using global::Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;
            HeadlessPlatform.Start(activity);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }

        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals)
        {
        }
    }
}
