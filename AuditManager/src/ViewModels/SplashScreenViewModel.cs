/*
 * Drives the startup splash screen. On construction it fills a login model from stored settings
 * and applies the saved theme. CheckLoginAsync then signs in with those credentials before it
 * replaces the main page. A sign-in is attempted only when the device is connected and the app is
 * online.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using AuditManager.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class SplashScreenViewModel : BaseViewModel
    {

        #region Models

        LoginModel login;

        public LoginModel Login
        {
            get { return login; }
            set
            {
                login = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Ctor
        public SplashScreenViewModel()
        {
            ConfigModel();
        }

        /// <summary>
        /// The parameterless constructor skips this assignment, so the navigation field stays
        /// unset.
        /// </summary>
        public SplashScreenViewModel(INavigation navigation)
        {
            _navigation = navigation;
            ConfigModel();
        }
        #endregion

        #region Excute
        void ConfigModel()
        {
            // IsLogin starts false; the model only carries the stored device and credential values
            // to the login service.
            Login = new LoginModel()
            {
                DeviceId = Settings.DeviceId,
                DeviceName = Settings.DeviceName,
                Email = Settings.User,
                Password = Settings.Password,
                IsLogin = false
            };

            //Impostazione tema
            Settings.SetTheme((Themes)Settings.Theme);
        }
        public async Task CheckLoginAsync()
        {
            if (Settings.IsDeviceConnected
                && Settings.IsAppOnline)
            {
                var RispostaApi = await ns.LoginService(Login);
                if (RispostaApi.IsSuccess)
                {
                    await FunctionsHelper.Login(Login.Email, Login.Password, RispostaApi.Response);
                }
                else
                {
                    // A lost connection keeps the stored session; any other failure logs the user
                    // out.
                    if (RispostaApi.Status != ApiStatus.NoConnection)
                    {
                        await FunctionsHelper.Logout();
                    }
                }
            }
            else
            {
                // When no sign-in is attempted, this keeps the splash visible for two seconds.
                await Task.Delay(2000);
            }
              
            // Runs after every branch, so startup reaches the main page whether the login
            // succeeded, failed or was skipped, unless a logout has opened the login page.
            if (!(Application.Current.MainPage is LoginPage))
                Application.Current.MainPage = App.GetMainPage(); 

        }
        #endregion

    }
}
