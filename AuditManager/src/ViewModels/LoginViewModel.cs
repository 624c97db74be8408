/*
 * Drives the login screen: it creates an empty login model and a command bound to the login
 * routine, and fills version and environment labels for display. When the command runs, it checks
 * that email and password are present and free of validation errors. It then calls the network
 * login service with a copy of the model and hands the trimmed credentials and the service
 * response to a helper. Finally it synchronizes the database before replacing the main page. Each
 * failure shows an alert whose text is copied into the inherited alert properties and also
 * published through MessagingCenter.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared;
using AuditManager.Shared.Types;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AuditManager.ViewModels
{
    [Preserve(AllMembers = true)]
    public class LoginViewModel : BaseViewModel
    {
        private readonly Interfaces.INetworkService _apiService = new Services.NetworkService();

        #region Property Changing
        private LoginModel login;
        /// <summary>
        /// Assigned in ConfigModel; the setter raises no change notification, unlike the two
        /// properties below.
        /// </summary>
        public LoginModel Login
        {
            get { return login; }
            set { login = value; }
        }

        private string ambienteApp;
        public string AmbienteApp
        {
            get => ambienteApp;
            set
            {
                ambienteApp = value;
                OnPropertyChanged(nameof(AmbienteApp));
            }
        }

        private string versioneApp;
        public string VersioneApp
        {
            get => versioneApp;
            set
            {
                versioneApp = value;
                OnPropertyChanged(nameof(VersioneApp));
            }
        }
        #endregion

        #region Command
        public Command LoginCommand { get; set; }
        #endregion

        public LoginViewModel()
        {
            ConfigModel();
        }
        public LoginViewModel(INavigation navigation)
        {
            // Stored in the inherited navigation field before the shared setup runs.
            _navigation = navigation;
            ConfigModel();
        }

        /// <summary>
        /// Shared by both constructors, so each new instance sets Settings.IsAppOnline to true.
        /// </summary>
        private void ConfigModel()
        {
            Login = new LoginModel
            {
                IsLogin = true,
            };
            LoginCommand = new Command(OnLogin);
            Settings.IsAppOnline = true;

            // With CurrentVersion "1.2" and CurrentBuild "34", this gives the resource text
            // followed by " 1.2.34".
            VersioneApp = AppResources.StringVersioneApp + " " + VersionTracking.CurrentVersion + "." + VersionTracking.CurrentBuild;
            // The fallback keeps the label an empty string rather than null if the resource lookup
            // yields null.
            AmbienteApp = AppResources.StringAmbienteAppProd ?? "";
        }

        #region Event
        /// <summary>
        /// IsEnabled stays false for the whole request, and it is restored before OperationFinished
        /// is sent on every branch that completes.
        /// </summary>
        async void OnLogin()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            IsEnabled = false;
            if (!Login.HasErrorEmail && !Login.HasErrorPassword && !string.IsNullOrEmpty(Login.Email) && !string.IsNullOrEmpty(Login.Password))
            {
                // The service receives a clone, so it works on a separate object from the bound
                // Login instance.
                var model = FunctionsHelper.Clone(Login);
                var response = await _apiService.LoginService(model);
                if (response.IsSuccess)
                {
                    // Trimmed values are used here, while the clone sent to the service carries
                    // the fields as entered.
                    await FunctionsHelper.Login(Login.Email.Trim(), Login.Password.Trim(), response.Response);

                    // The main page is replaced only if this sync succeeds; otherwise the user
                    // stays on the login page and sees the sync error message.
                    var resp = await SyncDB(true);

                    if (resp.IsSuccess)
                    {
                        Application.Current.MainPage = App.GetMainPage();
                    }
                    else
                        ShowAlert(new AlertModel
                        {
                            Title = AppResources.StringLoginFailedTitle,
                            Description = resp.ErrorMessage,
                            OkButton = AppResources.LabelOK
                        });
                }
                else
                {
                    AlertModel am = new AlertModel
                    {
                        Title = AppResources.StringLoginFailedTitle,
                        OkButton = AppResources.LabelOK
                    };

                    // NotNetwork and Unauthorized get specific descriptions, and every other
                    // status falls to the generic error text.
                    switch (response.Status)
                    {
                        case ApiStatus.NotNetwork:
                            am.Description = AppResources.StringNoConnectivity;
                            break;
                        case ApiStatus.Unauthorized:
                            am.Description = AppResources.StringLoginFailedUnAuthDescription;
                            break;
                        default:
                            am.Description = AppResources.StringLoginFailedErrDescription;
                            break;
                    }
                    ShowAlert(am);
                }
            }
            else
            {
                AlertModel model = new AlertModel
                {
                    Title = AppResources.StringMissingLoginInformationTitle,
                    Description = AppResources.StringMissingLoginInformationDescription,
                    OkButton = AppResources.LabelOK,
                };

                ShowAlert(model);
            }
            IsEnabled = true;

            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// The properties are set before the message is sent, so subscribers and bindings see the
        /// same title, text and button label.
        /// </summary>
        private void ShowAlert(AlertModel am)
        {
            AlertButtonOK = am.OkButton;
            AlertTitle = am.Title;
            AlertText = am.Description;

            MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), am);
        }
        #endregion
    }
}
