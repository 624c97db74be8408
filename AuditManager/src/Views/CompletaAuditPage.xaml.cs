/*
 * Page for completing an audit. Each time it appears it subscribes to five MessagingCenter
 * messages from the view model, builds a new view model from the navigation parameter, binds it,
 * and fills the form. Buttons only forward to the view model's commands, and the view model
 * reports progress, alerts and navigation back through those messages. On disappearing it removes
 * all five subscriptions, notifies the view model and closes the timing started in OnAppearing.
 */
using System;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.ViewModels;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletaAuditPage : BasePage
    {
        #region BINDED PROPERTY'S
        /// <summary>
        /// Null until the first OnAppearing, which replaces it with a new instance on every
        /// appearance; the button handlers and OnDisappearing dereference it.
        /// </summary>
        private CompletaAuditViewModel Modello
        {
            get; set;
        }

        /// <summary>
        /// Kept from the constructor so each appearance can build a fresh view model from it.
        /// </summary>
        private NavigationParameterModel Parametro
        {
            get; set;
        }
        #endregion

        #region CONSTRUCTORS
        public CompletaAuditPage(NavigationParameterModel parametro)
        {
            Parametro = parametro;

            InitializeComponent();
        }
        #endregion

        #region METHODS FORM

        /// <summary>
        /// Called only after BindingContext is set; it ends by showing the content and stopping the
        /// busy indicator.
        /// </summary>
        private void SetForm()
        {
            this.listaEsitiCombobox.DataSource = Modello.ListaEsiti;

            this.listaNuoveMotivazioniCombobox.DataSource = Modello.ListaNuoveMotivazioni;

            if (Modello.NuovoAuditSelezionato &&
                Modello.NuovoAuditInCompletamentoVisibile)
            {
                this.panelNuovoAudit.IsVisible = true;
            }

            //Lo visualizzo solo se non ci sono altre motivazioni precedentemente selezionate
            //altrimenti mi trovo incongruenze
            if (Modello.MotiviAudit.Count == 1 &&
                Modello.NuovoAuditInCompletamentoVisibile)
            {
                // The handler is attached only when exactly one audit motive exists and the
                // new-audit option is visible.
                this.checkBoxNuovoAudit.StateChanged += SfCheckBox_StateChanged;
            }

            content.IsVisible = true;
            busyindicator.IsBusy = false;
        }
        /// <summary>
        /// Only an explicit true shows the panel; false and a null (indeterminate) state both hide
        /// it.
        /// </summary>
        private void SfCheckBox_StateChanged(object sender, StateChangedEventArgs e)
        {
            //New audit checked
            if (e.IsChecked.HasValue && e.IsChecked.Value == true)
            {
                this.panelNuovoAudit.IsVisible = true;
            }

            //New audit unchecked
            else if (e.IsChecked.HasValue && e.IsChecked.Value == false)
            {
                this.panelNuovoAudit.IsVisible = false;
            }

            else
            {
                this.panelNuovoAudit.IsVisible = false;
            }
        }
        private void ButtonReset_Clicked(object sender, EventArgs e)
        {
            Modello.ResetCommand.Execute(null);
        }
        private void ButtonSave_Clicked(object sender, EventArgs e)
        {
            Modello.SaveCommand.Execute(null);
        }
        #endregion

        #region EVENTS
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Use Messaging Center to accept messages from the ViewModel
            // Show/Hide ActivityIndicator
            MessagingCenter.Subscribe<CompletaAuditViewModel>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });

            MessagingCenter.Subscribe<CompletaAuditViewModel>(this, Messages.OperationFinished.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
            });

            // Waits for the success alert to be dismissed before replacing the app's main page.
            MessagingCenter.Subscribe<CompletaAuditViewModel>(this, Messages.HomePage.ToString(), async(sender) =>
            {
                await App.ShowAlert(new AlertModel()
                {
                    Description = Resx.AppResources.StringCompletamentoOk,
                    OkButton = Resx.AppResources.StringButtonOK,
                    Title = Resx.AppResources.StringAlertGenericoTitle
                });

                Application.Current.MainPage = App.GetMainPage();
            });

            MessagingCenter.Subscribe<CompletaAuditViewModel, string>(this, Messages.DisplayAlertMessage.ToString(), async (sender, message) =>
            {
                await App.ShowAlert(new AlertModel()
                {
                    Description = message,
                    OkButton = Resx.AppResources.StringButtonOK,
                    Title = Resx.AppResources.StringAlertGenericoTitle
                });
            });

            MessagingCenter.Subscribe<CompletaAuditViewModel>(this, Messages.OpenPicker.ToString(), (sender) =>
            {
                // Toggles the picker, so sending the message twice closes it again.
                picker.IsOpen = !picker.IsOpen;
            });

            // A new view model each appearance discards any state from an earlier one.
            Modello = new CompletaAuditViewModel(Parametro);

            BindingContext = Modello;

            SetForm();

            // StartTime is passed back to DispatcherTimerEnd in OnDisappearing together with the
            // audit id.
            StartTime = Helpers.FunctionsHelper.DispatcherTimerSetup();
        }
        protected override void OnDisappearing()
        {
            // Each unsubscribe uses the same type arguments as its subscription; the
            // string-carrying message needs the two-argument form to match.
            MessagingCenter.Unsubscribe<CompletaAuditViewModel>(this, Messages.OpenPicker.ToString());
            MessagingCenter.Unsubscribe<CompletaAuditViewModel>(this, Messages.HomePage.ToString());
            MessagingCenter.Unsubscribe<CompletaAuditViewModel, string>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<CompletaAuditViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<CompletaAuditViewModel>(this, Messages.OperationFinished.ToString());

            Modello.OnDisappearing();

            base.OnDisappearing();

            // Runs after base.OnDisappearing and reads the audit id from the current view model.
            Helpers.FunctionsHelper.DispatcherTimerEnd(this.StartTime, Modello.Audit.IdAudit, "CompletaAuditPage");
        }
        #endregion
    }
}
