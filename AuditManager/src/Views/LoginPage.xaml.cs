/*
 * Runs the login screen: it binds a LoginViewModel, places the login container for tablet or
 * phone, and reacts to messages the view model sends through MessagingCenter. Each time the page
 * appears it subscribes to the alert, operation-started and operation-finished messages and resets
 * the controls to their idle state. Each time it disappears it unsubscribes and hands off to the
 * view model, so handlers are not added twice when the page shows again.
 */
using AuditManager.ViewModels;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BasePage
    {
        /// <summary>
        /// Login Page builder
        /// </summary>
        public LoginPage() : base()
        {
            try
            {
                // The view model gets this page's Navigation and is set before
                // InitializeComponent, so the XAML bindings attach to it as they load.
                BindingContext = new LoginViewModel(Navigation);
                InitializeComponent();
                // Set grid columns depending on the Idiom.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    // On tablets the container spans two columns; on other idioms it is limited to
                    // the first column.
                    Grid.SetColumnSpan(loginContainer, 2);
                }
                else
                {
                    Grid.SetColumnSpan(loginContainer, 1);
                    Grid.SetColumn(loginContainer, 0);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region "Override Methods"

        protected override void OnAppearing()
        {
            MessagingCenter.Subscribe<ViewModels.LoginViewModel, Models.AlertModel>(this, Models.Messages.DisplayAlertMessage.ToString(), async (sender, alertValues) =>
            {
                await AlertVibrate(alertValues);
            });

            MessagingCenter.Subscribe<ViewModels.LoginViewModel>(this, Models.Messages.OperationStarted.ToString(), (sender) =>
            {
                // Busy state: hide the form, show the waiting label and disable the login button
                // so a second login cannot start while one is running.
                dataForm.IsVisible = false;
                LabelWaiting.IsVisible = true;
                ButtonLogin.IsEnabled = false;
                Indicator.Start();
            });
            MessagingCenter.Subscribe<ViewModels.LoginViewModel>(this, Models.Messages.OperationFinished.ToString(), (sender) =>
            {
                // Restores the idle state set when the operation started.
                dataForm.IsVisible = true;
                LabelWaiting.IsVisible = false;
                ButtonLogin.IsEnabled = true;
                Indicator.Stop();
            });

            base.OnAppearing();
            // Begin in the idle state even if the page was left while busy.
            dataForm.IsVisible = true;
            LabelWaiting.IsVisible = false;
            ButtonLogin.IsEnabled = true;
            // When the client logo's source does not name logo_focus_dark, show it and move the
            // focus logo to the first column, left-aligned.
            if (!logoClienteImage.Source.ToString().Contains("logo_focus_dark"))
            {
                logoClienteImage.IsVisible = true;
                Grid.SetColumnSpan(logoFocusImage, 1);
                Grid.SetColumn(logoFocusImage, 0);
                logoFocusImage.HorizontalOptions = LayoutOptions.StartAndExpand;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ViewModels.LoginViewModel,Models.AlertModel>(this, Models.Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<ViewModels.LoginViewModel>(this, Models.Messages.ConnectionMessage.ToString());
            MessagingCenter.Unsubscribe<ViewModels.LoginViewModel>(this, Models.Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<ViewModels.LoginViewModel>(this, Models.Messages.OperationFinished.ToString());
            var _bindingContext = (BindingContext as LoginViewModel);
            _bindingContext.OnDisappearing();
        }
        #endregion
    }
}
