/*
 * Shows the add-audio screen for a navigation parameter and reacts to messages from its view
 * model. Busy-state messages toggle the content and the busy indicator, and a go-back message
 * navigates according to where the page was opened from. Each appearance builds a new view model,
 * subscribes the three handlers and records a start time. Each disappearance unsubscribes them,
 * lets the view model clean up, and hands the start time and audit id to the timer helper.
 */
using AuditManager.Models;
using AuditManager.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAudioPage : BasePage
    {
        private AddAudioViewModel Modello { get; set; }
        private NavigationParameterModel Parametro { get; set; }

        public AddAudioPage(NavigationParameterModel parametro)
        {
            Parametro = parametro;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscriptions are keyed by the enum name string, so OnDisappearing must unsubscribe
            // with the same keys or handlers would pile up on each reappearance.
            MessagingCenter.Subscribe<AddAudioViewModel>(
                this, Models.Messages.GoBack.ToString(),  async (sender) =>
            {
                if (Parametro.NavigationFrom == NavigationFrom.Domanda || Parametro.NavigationFrom == NavigationFrom.ListaLavori)
                {
                    await Navigation.PopAsync();
                }

                if (Parametro.NavigationFrom == NavigationFrom.Dettaglio)
                {
                    // The loop body runs once: with a stack of A, Dettaglio, AddAudioPage,
                    // removing the page at Count - 2 drops Dettaglio and the pop then returns to
                    // A.
                    for (int counter = 1; counter < 2; counter++)
                    {
                        Navigation.RemovePage(
                            Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        await Navigation.PopAsync();
                    }
                }
            });

            MessagingCenter.Subscribe<AddAudioViewModel>(
                this, Models.Messages.OperationStarted.ToString(), (sender) =>
                {
                    content.IsVisible = false;
                    busyindicator.IsBusy = true;
                });

            MessagingCenter.Subscribe<AddAudioViewModel>(
                this, Models.Messages.OperationFinished.ToString(), (sender) =>
                {
                    content.IsVisible = true;
                    busyindicator.IsBusy = false;
                });

            Modello = new AddAudioViewModel(Parametro);
            BindingContext = Modello;

            // Resets the view so a reappearance does not keep a busy state left over from an
            // earlier operation.
            content.IsVisible = true;
            busyindicator.IsBusy = false;

            StartTime = Helpers.FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<AddAudioViewModel>(
                this, Models.Messages.GoBack.ToString());
            MessagingCenter.Unsubscribe<AddAudioViewModel>(
                this, Models.Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<AddAudioViewModel>(
                this, Models.Messages.OperationFinished.ToString());
            // Relies on OnAppearing having set Modello first.
            Modello.OnDisappearing();

            base.OnDisappearing();

            Helpers.FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "AddAudioPage");
        }
    }
}
