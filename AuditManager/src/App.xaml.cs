/*
 * Sets up the audit app at launch and exposes shared state to the rest of the program. The
 * constructor sets the UI culture and the localized resource managers for the popup, image editor
 * and calendar controls. It then records connectivity and device identity in Settings, resets the
 * selection lists and indexes, checks the database structure and picks the first page. OnStart
 * starts analytics and crash reporting, checks the database structure again asynchronously and
 * requests device permissions. Data access goes through the lazily created static Database, and
 * the alert helpers show dialogs on whatever page is the current MainPage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models;
using static AuditManager.Models.Messages;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using AuditManager.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.DeviceInfo;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Syncfusion.Licensing;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Settings = AuditManager.Settings;

namespace AuditManager
{
    public partial class App : Application
    {

        #region PROPERTIES

        /// <summary>
        /// Stays null until Database is first read, which the constructor does before any page is
        /// built.
        /// </summary>
        private static SQLiteDatabase database;
        private static ObservableCollection<ValoriRisposta> listaValoriRisposte;
        private static TimeSpan timeSpan;
        private static TimeSpan timeSpanInner;

        public static SQLiteDatabase Database
        {
            get
            {
                if (database == null)
                {
                    // The folder under the root path is created before the connection is opened so
                    // that the database file has somewhere to live.
                    var databasePathFolder = Path.Combine(AttachHelper.GetRootPath(), Constants.DatabaseFolder);
                    var databasePath = Path.Combine(databasePathFolder, Constants.DatabaseName);

                    if (!Directory.Exists(databasePathFolder))
                        Directory.CreateDirectory(databasePathFolder);

                    database = new SQLiteDatabase(databasePath);
                }
                return database;
            }
        }

        public static ObservableCollection<ValoriRisposta> ListaValoriRisposte
        {
            get
            {
                // Each read queries the database again and replaces the stored collection. A
                // caller holding an earlier instance will not see later changes, and every access
                // costs one query.
                listaValoriRisposte = new ObservableCollection<ValoriRisposta>(Database.GetValoriRisposte());
                return listaValoriRisposte;
            }
        }

        public static TimeSpan TimeSpan { get => timeSpan; set => timeSpan = value; }
        public static TimeSpan TimeSpanInner { get => timeSpanInner; set => timeSpanInner = value; }
        #endregion

        #region PROPERTIES SELEZIONI
        public static int StatusBarHeight { get; set; }
        public static CultureInfo CultureInfo { get; set; }
        public static int IndexDomanda { get; set; }
        public static int IndexDettaglio { get; set; }

        /// <summary>
        /// All six lists are created empty in the constructor, so they are not null after App is
        /// built unless something assigns null.
        /// </summary>
        public static List<TipiAudit> TipiAuditSelezionati { get; set; }
        public static List<AuditSoggetti> SoggettiSelezionati { get; set; }
        public static List<Motivazioni> MotivazioniSelezionate { get; set; }
        public static List<ValoriRisposta> ListaValoriRisposteSelezionati { get; set; }
        public static List<ValoriFiltroSelezionati> ValoriSelezionatiQuestionario { get; set; }
        public static List<ValoriFiltroSelezionati> ValoriSelezionatiListaLavori { get; set; }
        #endregion


        #region START
        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            VersionTracking.Track();
            // The one culture read here feeds AppResources, the thread UI culture and the platform
            // locale, so all three stay in step.
            CultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            // Each manager points at a resource base name embedded in this assembly, which
            // localizes the built-in strings of the matching control.
            PopupLayoutResourceManager.Manager = new ResourceManager("AuditManager.Resx.Syncfusion.SfPopupLayout.XForms", typeof(App).GetTypeInfo().Assembly);
            ImageEditorResourceManager.Manager = new ResourceManager("AuditManager.Resx.Syncfusion.SfImageEditor.XForms", typeof(App).GetTypeInfo().Assembly);
            CalendarResourceManager.Manager = new ResourceManager("AuditManager.Resx.Syncfusion.SfCalendar.XForms", typeof(App).GetTypeInfo().Assembly);

            AppResources.Culture = CultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo;

            DependencyService.Get<ILocalize>().SetLocale(CultureInfo);

            Settings.IsDeviceConnected = CrossConnectivity.Current.IsConnected;
            // Detaching first keeps the static handler from being attached twice if App is
            // constructed again, because Current is shared.
            CrossConnectivity.Current.ConnectivityChanged -= CurrentConnectivityChanged;
            CrossConnectivity.Current.ConnectivityChanged += CurrentConnectivityChanged;

            // Identity is captured only while no id is stored. A null platform id is saved as an
            // empty string, so the next launch tries again.
            if (string.IsNullOrEmpty(Settings.DeviceId))
            {
                Settings.DeviceId = CrossDeviceInfo.Current.Id ?? "";
                Settings.DeviceName = CrossDeviceInfo.Current.DeviceName ?? "";
            }
            
            // The syncing flag and both indexes are reset to their start values on every
            // construction.
            Settings.IsSyncing = false;
            IndexDomanda = 0;
            IndexDettaglio = 0;

            TipiAuditSelezionati = new List<TipiAudit>();
            SoggettiSelezionati = new List<AuditSoggetti>();
            MotivazioniSelezionate = new List<Motivazioni>();
            ListaValoriRisposteSelezionati = new List<ValoriRisposta>();
            ValoriSelezionatiQuestionario = new List<ValoriFiltroSelezionati>();
            ValoriSelezionatiListaLavori = new List<ValoriFiltroSelezionati>();

            // The structure is checked synchronously before GetFirstPage, so the first page finds
            // the tables in place. OnStart repeats the check asynchronously.
            Database.CheckDatabaseStructure();

            MainPage = GetFirstPage(); 
        }
        #endregion
        #region CONNECTION CHANGED EVENT
        /// <summary>
        /// Settings is updated before the message is sent, so subscribers that read
        /// IsDeviceConnected see the new value.
        /// </summary>
        private static void CurrentConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            Settings.IsDeviceConnected = CrossConnectivity.Current.IsConnected;
            MessagingCenter.Send(Current as App, ConnectionMessage.ToString());
        }
        #endregion
        #region PERMESSI
        /// <summary>
        /// Collects every permission not yet granted and requests them in a single call. It returns
        /// false at the first requested permission whose result is neither Granted nor Unknown, for
        /// example Camera coming back Denied. When everything is already granted, an empty array is
        /// requested, the loop is skipped and the result is true.
        /// </summary>
        public async Task<bool> CheckPermissionListStatusAsync(List<Permission> permissionList)
        {
            var permissionsGranted = true;
            var permissionsNeededList = new List<Permission>();

            try
            {
                foreach (var permission in permissionList)
                {
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(permission) != PermissionStatus.Granted)
                    {
                        permissionsNeededList.Add(permission);
                    }
                }
            }
            catch (Exception ex)
            {
                // If checking throws partway through, the permissions collected so far are still
                // requested below.
                await FunctionsHelper.Log("CheckPermissionListStatusAsync", ex.ToString(), true);
            }

            var permissionStatusList = await CrossPermissions.Current.RequestPermissionsAsync(permissionsNeededList.ToArray());
            try
            {
                foreach (var permission in permissionsNeededList)
                {
                    var permissionStatus = PermissionStatus.Unknown;

                    // A permission missing from the result is treated as Unknown, which counts as
                    // granted.
                    if (permissionStatusList.ContainsKey(permission))
                    {
                        permissionStatus = permissionStatusList[permission];
                    }

                    if (permissionStatus == PermissionStatus.Granted || permissionStatus == PermissionStatus.Unknown)
                    {
                        permissionsGranted = true;
                    }
                    else
                    {
                        permissionsGranted = false;
                        break;
                    }
                }

                // App settings are opened only on UWP when a permission was refused.
                if (!permissionsGranted && Device.RuntimePlatform == "UWP")
                {
                    CrossPermissions.Current.OpenAppSettings();
                }
            }
            catch (Exception ex)
            {
                await FunctionsHelper.Log("CheckPermissionListStatusAsync", ex.ToString(), true);

            }
            return permissionsGranted;
        }
        #endregion

        protected override async void OnStart()
        {
            // The secret is a list of platform=key pairs separated by semicolons, one pair per
            // platform.
            AppCenter.Start("android=" + Constants.AppCenterAndroidKey + ";uwp=" + Constants.AppCenterUWPKey + ";ios=" + Constants.AppCenteriOsKey,
                   typeof(Analytics), typeof(Crashes));

            await Database.CheckDatabaseStructureAsync();
            var permissionList = new List<Permission> { Permission.MediaLibrary, Permission.Photos, Permission.Camera, Permission.Microphone, Permission.Speech };

            if (Device.RuntimePlatform == "Android")
            {
                // Storage is requested only on Android.
                permissionList.Add(Permission.Storage);
            }
            // The returned result is not used, so startup continues even when permissions are
            // refused.
            await CheckPermissionListStatusAsync(permissionList);



        }
        protected override void OnSleep()
        {
            base.OnSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }


        #region Pages
        public static Page GetFirstPage()
        {
            // The login page appears only when both user and password are empty. With a saved user
            // and an empty password, the splash screen is shown instead.
            if (string.IsNullOrEmpty(Settings.User) && string.IsNullOrEmpty(Settings.Password))
                return new LoginPage();
            else
                return new SplashScreenPage();
        }

        public static Page GetMainPage()
        {
            return new HomePage();
        }

        public static async Task ShowAlert(AlertModel model)
        {
            // MainPage must already be set, because the dialog is shown over whichever page is the
            // root at the time.
            await Application.Current.MainPage.DisplayAlert(model.Title, model.Description, model.OkButton);
        }

        public static async Task<bool> ShowConfirmAlert(ConfirmModel model)
        {
            // Returns true when the OK button is pressed and false for the Ko button.
            return await Application.Current.MainPage.DisplayAlert(model.Title, model.Description, model.OkButton, model.KoButton);
        }

        public static async Task<string> ShowActionsAlert(ConfirmModel model)
        {
            // Description becomes the sheet title and Button3 the cancel button, with no
            // destructive button. Button1 and Button2 are the options, and the result is the text
            // of the tapped button.
            return await Application.Current.MainPage.DisplayActionSheet(model.Description, model.Button3, null, model.Button1, model.Button2);
        }
        #endregion
    }
}
