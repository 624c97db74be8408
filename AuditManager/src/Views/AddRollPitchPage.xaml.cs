/*
 * A Xamarin.Forms page that creates its view model from the navigation parameter each time it
 * appears and reacts to the view model's messages. The GoBack message pops the page, and the start
 * and finish messages switch between the content and the busy indicator. Editable content is shown
 * only on UWP; other platforms see a not-supported panel. The button captures the scroll view as
 * an image and passes the base64 result to the save command. Subscriptions made on appearing are
 * removed on disappearing, which also ends the timer started on appearing.
 */
using System;
using Xamarin.Forms;
using Sello = AuditManager.ViewModels.AddRollPitchViewModel;
using Modello = AuditManager.ViewModels.AddRollPitchViewModel;
using AuditManager.Models;
using AuditManager.Shared.Types;
using AuditManager.Interfaces;
using AuditManager.Services;
using AuditManager.Helpers;
using Syncfusion.SfBusyIndicator.XForms;

namespace AuditManager.Views
{
    public partial class AddRollPitchPage : BasePage
    {
        /// <summary>
        /// Replaced in every OnAppearing, so a page that reappears gets a fresh view model built
        /// from the same parameter.
        /// </summary>
        private Modello Modello { get; set; }
        private NavigationParameterModel Parametro { get; set; }
        public AddRollPitchPage(NavigationParameterModel parametro)
        {
            Parametro = parametro;
            InitializeComponent();
        }

        #region OVERRIDED FUNCTIONS
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Both branches pop one page; any other NavigationFrom value leaves the page where it
            // is.
            MessagingCenter.Subscribe<Sello>(this, Messages.GoBack.ToString(), async (sender) =>
            {
                if (Parametro.NavigationFrom == NavigationFrom.Domanda ||
                    Parametro.NavigationFrom == NavigationFrom.ListaLavori)
                {
                    await Navigation.PopAsync();
                }
                else if (Parametro.NavigationFrom == NavigationFrom.Dettaglio)
                {
                    await Navigation.PopAsync();
                }
            });

            // Hides both panels so only the busy indicator shows while the view model works.
            MessagingCenter.Subscribe<Sello>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                platformNotSupportedContent.IsVisible = false;
                busyindicator.IsBusy = true;
            });

            // Restores the same platform-dependent visibility that OnAppearing sets.
            MessagingCenter.Subscribe<Sello>(this, Messages.OperationFinished.ToString(), (sender) =>
            {
                content.IsVisible = Device.RuntimePlatform == Device.UWP;
                platformNotSupportedContent.IsVisible = Device.RuntimePlatform != Device.UWP;
                busyindicator.IsBusy = false;
            });

            // Created after subscribing, so messages sent from its constructor already reach the
            // handlers above.
            Modello = new Modello(Parametro);
            BindingContext = Modello;

            content.IsVisible = Device.RuntimePlatform == Device.UWP;
            platformNotSupportedContent.IsVisible = Device.RuntimePlatform != Device.UWP;
            busyindicator.IsBusy = false;

            // The returned start time is passed to DispatcherTimerEnd with the audit id when the
            // page disappears.
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            // Matches each subscription from OnAppearing, so repeated appearances do not stack
            // handlers.
            MessagingCenter.Unsubscribe<Sello>(this, Messages.GoBack.ToString());
            MessagingCenter.Unsubscribe<Sello>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<Sello>(this, Messages.OperationFinished.ToString());
            Modello.OnDisappearing();
            base.OnDisappearing();
            // Reads Modello.Audit, so OnAppearing must have created Modello first.
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, nameof(AddRollPitchPage));
        }
        #endregion

        #region UI EVENTS

        private async void Button_Clicked(object sender, EventArgs e)
        {
            string fileName = AttachHelper.SetAttachFullPath(Parametro.Audit.IdAudit, EnumTipoAllegato.Rollpitch, "tmpfile");
            string immagineBase64 = await DependencyService.Get<IScreenshotManager>().Capture(scrollViewToExport, fileName);
            // A null or empty capture result skips saving entirely.
            if (!string.IsNullOrEmpty(immagineBase64))
            {
                Modello.SaveCommand.Execute(immagineBase64);
            }
        }

        #endregion


    }
}
