/*
 * Holds app-wide static timing state (two stopwatches and their time spans) and a shared logout
 * confirmation model; this part of App declares only members, no logic.
 */
using System.Diagnostics;
using Acr.UserDialogs;
using AuditManager.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AuditManager.Services;
using AuditManager.CustomViews;
using AuditManager.Views;
using Shiny;
using Syncfusion.Licensing;
using Xamarin.Essentials;
using System;
using AuditManager.Resx;
using AuditManager.Models;

namespace AuditManager
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Public setter, so any caller can overwrite it; starts at zero.
        /// </summary>
        public static TimeSpan TimeSpan { get; set; } = new TimeSpan(0);
        public static Stopwatch Stopwatch { get; } = new Stopwatch();

        private static TimeSpan timeSpanInner = new TimeSpan(0);
        /// <summary>
        /// Getter-only, so the instance never changes, though callers can still start, stop or
        /// reset it.
        /// </summary>
        public static Stopwatch StopwatchInner { get; } = new Stopwatch();
        private static TimeSpan timeSpanOuter = new TimeSpan(0);
        /// <summary>
        /// Texts are read from AppResources once, when App's statics initialize, so a later culture
        /// change leaves them unchanged.
        /// </summary>
        public static ConfirmModel ConfermaLogout = new ConfirmModel { Title = AppResources.LogoutConfirmTitle, Description = AppResources.LogoutConfirmDescription, OkButton = AppResources.ConfirmButtonText, KoButton = AppResources.CancelButtonText };

    }
}
