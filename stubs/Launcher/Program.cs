// Stand-in for the Android system starting the app: prepares the main thread, creates
// MainApplication and MainActivity as Android does, then runs the main-thread loop until standard
// input closes (or the app quits), writing the type and title of each page as it appears.
using System;
using System.Threading;
using Android.OS;
using Android.Runtime;
using AuditManager.Droid;
using Xamarin.Forms.Platform.Android;

namespace AuditManager.Launcher
{
    public static class Program
    {
        public static int Main()
        {
            var inputClosed = false;
            HeadlessPlatform.PageAppeared += page => Console.WriteLine("PAGE: " + page.GetType().FullName + " | " + page.Title);
            try
            {
                Looper.PrepareMainLooper();
                var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                application.OnCreate();
                var activity = new MainActivity();
                activity.PerformCreate(null);
                var input = new Thread(() =>
                {
                    while (Console.In.ReadLine() != null)
                    {
                    }
                    inputClosed = true;
                    Looper.MainLooper.Post(() => { });
                })
                {
                    IsBackground = true
                };
                input.Start();
                HeadlessPlatform.Run(() => inputClosed);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("FATAL EXCEPTION: " + e);
                return 1;
            }
        }
    }
}
