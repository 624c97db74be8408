// Stand-in for Shiny (Shiny.Core, Shiny.Jobs): the app's startup class fills a service collection,
// the Android application builds it and starts the job manager, which runs each registered job on
// its period while the app is in the foreground, or at once when asked.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Shiny.Jobs;

namespace Shiny
{
    public abstract class ShinyStartup
    {
        public abstract void ConfigureServices(IServiceCollection services);
    }

    public static class ShinyServiceCollectionExtensions
    {
        public static void RegisterJob(this IServiceCollection services, JobInfo jobInfo)
        {
            services.AddSingleton(jobInfo);
            services.TryAddSingleton<IJobManager, JobManager>();
        }
    }

    // The services built from the startup; the test hook for jobs is Resolve<IJobManager>().Run(id).
    public static class ShinyHost
    {
        public static IServiceProvider Services { get; private set; }

        public static T Resolve<T>()
        {
            return Services.GetService<T>();
        }

        public static void Init(ShinyStartup startup)
        {
            Stop();
            var services = new ServiceCollection();
            startup.ConfigureServices(services);
            services.TryAddSingleton<IJobManager, JobManager>();
            Services = services.BuildServiceProvider();
            ((JobManager)Resolve<IJobManager>()).Start();
        }

        public static void Stop()
        {
            (Services as IDisposable)?.Dispose();
            Services = null;
        }
    }

    public abstract class ShinyAndroidApplication<TStartup> : Android.App.Application where TStartup : ShinyStartup, new()
    {
        protected ShinyAndroidApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            ShinyHost.Init(new TStartup());
        }

        public override void OnTerminate()
        {
            ShinyHost.Stop();
            base.OnTerminate();
        }
    }

    public static class AndroidShinyHost
    {
        // Nothing here asks Android for permissions, so no request waits for this result.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
