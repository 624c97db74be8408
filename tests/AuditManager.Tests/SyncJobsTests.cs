/*
 * Tests logout, manual and background sync, the offline switch, settings, connectivity changes and
 * the operation log. A logged-in app is driven through its menu and toolbar commands on the UI
 * thread. The tests then check the local database, the fake server's state file, the dialogs
 * raised and the sync icon. Several tests create a new harness over the same data folder to
 * restart the app, and connectivity is switched through the headless plugin.
 */
using System;
using System.IO;
using System.Linq;
using Android.OS;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.ViewModels;
using AuditManager.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Settings = AuditManager.Settings;

using static AuditManager.Tests.AppHarness;

namespace AuditManager.Tests
{
    /// <summary>
    /// Log out, manual and background sync, offline/online, settings, connectivity and the log.
    /// </summary>
    public class SyncJobsTests
    {
        // A user's action runs on the main thread, so what it awaits goes on there too.
        static AppHarness Home()
        {
            var app = new AppHarness();
            app.LogIn();
            // Login starts a sync, so tests begin only once the home page shows and no sync is
            // running.
            AppHarness.RunUntil(() => Current != null && !Settings.IsSyncing);
            return app;
        }

        /// <summary>
        /// This is the page on top of the home page's detail navigation, or null before the home
        /// page is shown.
        /// </summary>
        static Page Current => ((AppHarness.MainPage as HomePage)?.Detail as NavigationPage)?.CurrentPage;

        /// <summary>
        /// The tap is raised through the view's first gesture recognizer on the UI thread.
        /// </summary>
        static void Tap(View view) => Ui(() => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view));

        static void TapMenu(string text)
        {
            var home = (HomePage)AppHarness.MainPage;
            // The master menu is opened first, then the item with the given text is tapped.
            Ui(() => home.IsPresented = true);
            Tap(AppHarness.Descendants(home.Master).OfType<MainMenuItem>().First(m => m.Testo == text));
        }

        static ToolbarItem Toolbar(string text) => Current.ToolbarItems.FirstOrDefault(t => t.Text == text);

        static AuditDomandeRisposte ChangeAnswer(AppHarness app)
        {
            var db = app.Db;
            var answer = db.Table<AuditDomandeRisposte>().First(r => r.IdAudit == 101);
            // A unique note lets the server state be searched for this change, and clearing
            // Sincronizzato marks the row as pending.
            answer.Note = "sync-" + Guid.NewGuid();
            answer.Sincronizzato = false;
            db.Update(answer);
            return answer;
        }

        static string ServerState => File.ReadAllText(Path.Combine(AppHarness.ServerData, "state.json"));

        static Shiny.Jobs.JobRunResult RunBackgroundJob()
        {
            // The periodic sync job is run by its registered name, the same way the scheduler runs
            // it.
            var run = Shiny.ShinyHost.Resolve<Shiny.Jobs.IJobManager>().Run("PeriodicSyncCall");
            AppHarness.RunUntil(() => run.IsCompleted && !Settings.IsSyncing);
            return run.Result;
        }

        /// <summary>
        /// An empty string is returned when no dialog has been raised, so Contains checks still
        /// work.
        /// </summary>
        static string LastDialog => HeadlessPlatform.Dialogs.LastOrDefault() ?? "";

        static string SyncIcon => ((BaseViewModel)Current.BindingContext).ImmagineSync;

        [Fact]
        public void LogoutWarnsOfUnsyncedRowsAndWipesOnlyWhenServerLogsOut()
        {
            var app = Home();
            ChangeAnswer(app);
            var before = HeadlessPlatform.Dialogs.Count;
            // While disconnected, logout with unsynced rows only warns and keeps the user and the
            // user's files.
            Ui(() => Plugin.Connectivity.CrossConnectivity.SetConnected(false));
            TapMenu(AppResources.LogoutConfirmTitle);
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.Count > before);
            Assert.Contains(AppResources.LogoutConfirmNotSynched, LastDialog);
            Assert.IsType<HomePage>(AppHarness.MainPage);
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(app.DataFolder, "UtentiApp")));

            // Once connected, the server logs out, and the local audits, user files and stored
            // user are wiped.
            Ui(() => Plugin.Connectivity.CrossConnectivity.SetConnected(true));
            TapMenu(AppResources.LogoutConfirmTitle);
            AppHarness.RunUntil(() => AppHarness.MainPage is LoginPage);
            Assert.Empty(app.Db.Table<Audit>().ToList());
            Assert.Empty(Directory.GetFiles(Path.Combine(app.DataFolder, "UtentiApp")));
            Assert.Equal("", Settings.User);
        }

        [Fact]
        public void ManualSyncSendsChangedAnswerAndRefusesSecondSync()
        {
            var app = Home();
            var answer = ChangeAnswer(app);
            var sync = Toolbar(AppResources.StringSyncDB);
            var before = HeadlessPlatform.Dialogs.Count;
            Ui(() =>
            {
                // Both executions happen in one UI callback, so the second one arrives while the
                // first sync is running and raises exactly one "is syncing" dialog.
                sync.Command.Execute(null);
                sync.Command.Execute(null);
            });
            AppHarness.RunUntil(() => ServerState.Contains(answer.Note) && !Settings.IsSyncing);
            Assert.Contains(AppResources.StringIsSyncing, HeadlessPlatform.Dialogs.Skip(before).Single());
            Assert.True(app.Db.Get<AuditDomandeRisposte>(answer.PKID).Sincronizzato);
            // The light icon means no rows are pending.
            Assert.Equal("icon_sincronizza_big_light.png", SyncIcon);
        }

        [Fact]
        public void FailedSyncStageStopsChainWithErrorAndKeepsRowsUnsynced()
        {
            var app = Home();
            var answer = ChangeAnswer(app);
            // An unknown user makes a sync stage fail on the server.
            Settings.User = "ghost";
            Ui(() => Toolbar(AppResources.StringSyncDB).Command.Execute(null));
            AppHarness.RunUntil(() => !Settings.IsSyncing && LastDialog.Contains(AppResources.StringErroreSincronizzazione));
            Assert.False(app.Db.Get<AuditDomandeRisposte>(answer.PKID).Sincronizzato);
            Assert.DoesNotContain(answer.Note, ServerState);
            Assert.Equal("icon_nosinc_big_colored.png", SyncIcon);
            Assert.NotNull(Toolbar(AppResources.StringSyncDB));
        }

        [Fact]
        public void BackgroundJobSyncsUnsyncedRowsAndRefreshesIcon()
        {
            var app = Home();
            var answer = ChangeAnswer(app);
            // The restart recomputes the icon at start-up, showing the pending row.
            new AppHarness(app.DataFolder);
            AppHarness.RunUntil(() => Current != null);
            Assert.Equal("icon_nosinc_big_colored.png", SyncIcon);
            Assert.True(RunBackgroundJob().Success);
            Assert.Contains(answer.Note, ServerState);
            Assert.True(app.Db.Get<AuditDomandeRisposte>(answer.PKID).Sincronizzato);
            Assert.Equal("icon_sincronizza_big_light.png", SyncIcon);
        }

        [Fact]
        public void SettingsOpensPrivacyLinkAndThemeFollowsUser()
        {
            var app = new AppHarness();
            // No theme is merged before login; the logged-in user's theme is applied afterwards.
            Assert.Empty(Application.Current.Resources.MergedDictionaries);
            Ui(() => app.LogIn("lbianchi", "bianchi2026"));
            AppHarness.RunUntil(() => Current != null && !Settings.IsSyncing);
            Assert.Equal(1, Settings.Theme);
            Assert.IsType<AuditManager.Style.MainTheme>(Application.Current.Resources.MergedDictionaries.Single());

            TapMenu(AppResources.SettingsTitle);
            AppHarness.RunUntil(() => Current is SettingsPage);
            var output = new StringWriter();
            var stdout = Console.Out;
            // In the headless platform opening the privacy link is written to the console, so
            // output is captured and restored in finally for later tests.
            Console.SetOut(output);
            try
            {
                Tap(AppHarness.Descendants(Current).OfType<Label>().First(l => l.Text == AppResources.StringPrivacy));
                AppHarness.RunUntil(() => output.ToString().Contains(AuditManager.Shared.Constants.Constants.PrivacyPolicyLink));
            }
            finally
            {
                Console.SetOut(stdout);
            }

            // After a restart the same theme is applied again.
            new AppHarness(app.DataFolder);
            Assert.IsType<AuditManager.Style.MainTheme>(Application.Current.Resources.MergedDictionaries.Single());
            AppHarness.RunUntil(() => Current != null);
        }

        [Fact]
        public void OfflineHidesSyncAndLosingNetworkForcesOffline()
        {
            var app = Home();
            Ui(() => Toolbar(AppResources.StringOffline).Command.Execute(null));
            AppHarness.RunUntil(() => Toolbar(AppResources.StringOnline) != null);
            Assert.False(Settings.IsAppOnline);
            Assert.Null(Toolbar(AppResources.StringSyncDB));
            var answer = ChangeAnswer(app);
            // The job still reports success while offline, but it sends nothing.
            Assert.True(RunBackgroundJob().Success);
            Assert.DoesNotContain(answer.Note, ServerState);

            Ui(() => Toolbar(AppResources.StringOnline).Command.Execute(null));
            AppHarness.RunUntil(() => Toolbar(AppResources.StringSyncDB) != null);
            // Both toggles, off and on, are logged for the logged-in user.
            Assert.Equal(2, app.Db.Table<Log>().Count(l => l.Operazione == "ExecuteOfflineCommand" && l.UtenteOperazione == "mrossi"));

            // Losing the network forces the app offline, and a sync then reports that there is no
            // connectivity.
            Ui(() => Plugin.Connectivity.CrossConnectivity.SetConnected(false));
            Assert.False(Settings.IsDeviceConnected);
            Assert.False(Settings.IsAppOnline);
            Ui(() => Toolbar(AppResources.StringSyncDB).Command.Execute(null));
            AppHarness.RunUntil(() => LastDialog.Contains(AppResources.StringNoConnectivity));
            Ui(() => Plugin.Connectivity.CrossConnectivity.SetConnected(true));
            Assert.True(Settings.IsDeviceConnected);
            // Regaining the network does not bring the app back online.
            Assert.False(Settings.IsAppOnline);
        }

        [Fact]
        public void SplashReLoginRefusedLogsOutOnlyWhenServerLogsOut()
        {
            var app = Home();
            Settings.User = "ghost";
            // A re-login refused for an unknown user leaves the data in place and still reaches
            // the home page.
            new AppHarness(app.DataFolder);
            AppHarness.RunUntil(() => AppHarness.MainPage is HomePage);
            Assert.NotEmpty(app.Db.Table<Audit>().ToList());

            Settings.User = "mrossi";
            Settings.Password = "wrong";
            // A wrong password makes the server log out, so the splash page falls back to login
            // and the audits are wiped.
            new AppHarness(app.DataFolder);
            AppHarness.RunUntil(() => !(AppHarness.MainPage is SplashScreenPage));
            Assert.IsType<LoginPage>(AppHarness.MainPage);
            Assert.Empty(app.Db.Table<Audit>().ToList());
        }
    }
}
