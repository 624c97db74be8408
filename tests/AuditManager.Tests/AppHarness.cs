/*
 * Boots the Android app without a device for tests. The static constructor starts the backend once
 * on a free loopback port, publishes its URL through AUDITMANAGER_ROOT_URL and prepares the main
 * looper. Each AppHarness then points AUDITMANAGER_DATA at its own folder, resets the app's static
 * database field and runs MainApplication.OnCreate and MainActivity creation, draining the main
 * loop before returning. Tests act through Ui, which posts to the main looper, and RunUntil, which
 * pumps that looper until a condition holds. The server, environment variables and
 * Application.Current are shared by the whole process, so test parallelization is turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.OS;
using Environment = System.Environment;
using Android.Runtime;
using AuditManager.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AuditManager.Tests
{
    /// <summary>
    /// Starts the program as Android does (MainApplication, then MainActivity) on a fresh data
    /// folder, against the backend stand-in on a loopback port, and acts on its pages.
    /// </summary>
    public class AppHarness
    {
        /// <summary>
        /// One server folder per test process, named with a GUID in its "N" form (32 hex digits, no
        /// dashes), so runs never share backend state.
        /// </summary>
        public static readonly string ServerData = Path.Combine(Path.GetTempPath(), "am-server-" + Guid.NewGuid().ToString("N"));
        static readonly Microsoft.AspNetCore.Builder.WebApplication server;

        static AppHarness()
        {
            // Port 0 lets the system pick a free port; the address actually bound is read back
            // from server.Urls on the next line.
            server = AuditManager.Server.Program.Start("http://127.0.0.1:0", ServerData);
            Environment.SetEnvironmentVariable("AUDITMANAGER_ROOT_URL", server.Urls.First());
            Looper.PrepareMainLooper();
        }

        public string DataFolder { get; }

        public AppHarness(string dataFolder = null)
        {
            // Passing an existing folder restarts the app on data an earlier harness left;
            // otherwise each harness gets a new, empty folder.
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "am-app-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("AUDITMANAGER_DATA", DataFolder);
            Plugin.Connectivity.CrossConnectivity.SetConnected(true);
            // A freshly started app has shown no dialogs yet.
            HeadlessPlatform.Dialogs.Clear();
            // Clears the private static "database" field by reflection, so the new app does not
            // keep what the previous harness left in it.
            typeof(App).GetField("database", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            // A null bundle starts the activity as a first launch with no saved state.
            new MainActivity().PerformCreate(null);
            // Startup queues its work on the main loop; draining it here means the first page is
            // in place when the constructor returns.
            HeadlessPlatform.RunUntilIdle();
        }

        /// <summary>The app's local database, opened beside the app.</summary>
        public SQLite.SQLiteConnection Db => new SQLite.SQLiteConnection(Path.Combine(DataFolder, "Database", "AuditManager.db3"));

        public static Page MainPage => Application.Current.MainPage;

        /// <summary>Runs the main-thread loop until the condition holds; fails after the timeout.</summary>
        public static void RunUntil(Func<bool> condition, int seconds = 60)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            // Posting an empty action every 50 ms wakes the loop even when nothing else is queued,
            // so the condition and the deadline keep being rechecked.
            using (new Timer(_ => Looper.MainLooper.Post(() => { }), null, 50, 50))
            {
                HeadlessPlatform.Run(() => condition() || DateTime.UtcNow > deadline);
            }
            HeadlessPlatform.RunUntilIdle();
            // The condition is checked again after idling, so a timeout fails here with the last
            // three dialogs in the message.
            Assert.True(condition(), "condition not reached in " + seconds + " s; dialogs: " + string.Join(" / ", HeadlessPlatform.Dialogs.TakeLast(3)));
        }

        public static IEnumerable<Element> Descendants(Element root)
        {
            // Depth-first pre-order: each child is yielded before its own descendants, so First
            // over this sequence finds the topmost match.
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                yield return child;
                foreach (var d in Descendants(child))
                    yield return d;
            }
        }

        /// <summary>Runs a user's action on the main thread, as the platform would.</summary>
        public static void Ui(Action action)
        {
            // Posting rather than calling runs the action as a queued main-thread message;
            // RunUntilIdle then processes it and anything it queues.
            Looper.MainLooper.Post(action);
            HeadlessPlatform.RunUntilIdle();
        }

        public void LogIn(string user = "mrossi", string password = "rossi2026")
        {
            Ui(() =>
            {
                // The login page's first two Entry descendants are taken as user name and
                // password, in that order.
                var entries = Descendants(MainPage).OfType<Entry>().ToList();
                entries[0].Text = user;
                entries[1].Text = password;
                // The login button is the first Button with a bound Command.
                var login = Descendants(MainPage).OfType<Button>().First(b => b.Command != null);
                ((IButtonController)login).SendClicked();
            });
        }
    }
}
