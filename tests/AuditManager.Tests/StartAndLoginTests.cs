/*
 * Checks start-up through the harness. A fresh data folder opens on the login page, and logging in
 * downloads the user's audits. A new harness over the same folder starts on the splash page, which
 * logs in again by itself, while empty or wrong credentials raise a dialog and stay on login.
 */
using System.Linq;
using AuditManager.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AuditManager.Tests
{
    public class StartAndLoginTests
    {
        [Fact]
        public void StartShowsLoginThenLogsInAndSplashReLogsIn()
        {
            var app = new AppHarness();
            Assert.IsType<LoginPage>(AppHarness.MainPage);

            app.LogIn();
            AppHarness.RunUntil(() => AppHarness.MainPage is HomePage);
            Assert.Equal(new[] { 101, 102, 103 }, app.Db.Table<AuditManager.Models.Tables.Audit>().ToList().Select(a => a.IdAudit).OrderBy(i => i));

            // A second harness over the same data folder plays an app restart with a user already
            // stored.
            new AppHarness(app.DataFolder);
            Assert.IsType<SplashScreenPage>(AppHarness.MainPage);
            AppHarness.RunUntil(() => AppHarness.MainPage is HomePage);
        }

        [Fact]
        public void WrongPasswordOrEmptyFieldShowsAlertAndStaysOnLogin()
        {
            var app = new AppHarness();
            // Dialogs accumulate across the run, so each check counts from a baseline.
            var before = HeadlessPlatform.Dialogs.Count;
            app.LogIn("mrossi", "");
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.Count > before);
            app.LogIn("mrossi", "wrong");
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.Count > before + 1);
            Assert.IsType<LoginPage>(AppHarness.MainPage);
        }
    }
}
