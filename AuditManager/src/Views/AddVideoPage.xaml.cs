/*
 * Hosts recording and playback of a video for an audit. On appearing it subscribes to messages
 * from AddVideoViewModel, creates that view model once and starts recording immediately. On
 * disappearing it unsubscribes, calls the view model's own OnDisappearing and ends the timer
 * started on appearing. Playback reads the view model's final file path.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.ViewModels;
using FormsVideoLibrary;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddVideoPage : BasePage
    {
        #region COSTRUTTORI
        private AddVideoViewModel Modello { get; set; }
        private NavigationParameterModel Parametro { get; set; }
        public AddVideoPage(NavigationParameterModel parametro)
        {
            Parametro = parametro;
            InitializeComponent();
        }
        #endregion

        #region OVERRIDE
        protected override void OnAppearing()
        {
            base.OnAppearing();

            #region COMANDI
            MessagingCenter.Subscribe<AddVideoViewModel>(this, Messages.GoBack.ToString(), async (sender) =>
            {
                // Opened from Domanda or ListaLavori, going back pops only this page.
                if (Parametro.NavigationFrom == NavigationFrom.Domanda || Parametro.NavigationFrom == NavigationFrom.ListaLavori)
                    await Navigation.PopAsync();

                if (Parametro.NavigationFrom == NavigationFrom.Dettaglio)
                {
                    // The loop body runs once, for counter 1. It removes the page just below this
                    // one and then pops, so two pages leave the stack.
                    for (int counter = 1; counter < 2; counter++)
                    {
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        await Navigation.PopAsync();
                    }
                }
            });

            // These two messages swap the content for the busy indicator while the view model
            // works.
            MessagingCenter.Subscribe<AddVideoViewModel>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });

            MessagingCenter.Subscribe<AddVideoViewModel>(this, Messages.OperationFinished.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
            });
            #endregion

            // Only the first appearance builds the view model and starts recording. Later
            // appearances keep the existing one.
            if (BindingContext == null)
            {
                Modello = new AddVideoViewModel(Parametro);
                BindingContext = Modello;

                content.IsVisible = true;
                busyindicator.IsBusy = false;
                Modello.RecordCommand.Execute(null);
            }

            // TIMER
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            // COMANDI
            MessagingCenter.Unsubscribe<AddVideoViewModel>(this, Messages.GoBack.ToString());
            MessagingCenter.Unsubscribe<AddVideoViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<AddVideoViewModel>(this, Messages.OperationFinished.ToString());

            // Modello is assigned only in OnAppearing, so this relies on OnAppearing having run
            // first.
            Modello.OnDisappearing();
            base.OnDisappearing();

            // TIMER
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "AddVideoPage");
        }
        #endregion

        private void PlayButton_Clicked(object sender, EventArgs e)
        {
            // Clearing first leaves the player with no source when no recording path exists yet.
            videoPlayer.Source = null;
            if (!String.IsNullOrEmpty(Modello.FinalPathVideoFile))
                videoPlayer.Source = new FileVideoSource { File = Modello.FinalPathVideoFile };
        }
    }
}
