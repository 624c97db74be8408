/*
 * Lets the user add or edit an evidence item through a rich text editor, with saving and state
 * handled by AddEvidenzaViewModel. OnAppearing subscribes to four view-model messages (navigate
 * back, busy start, busy end, alert), then builds and binds the view model. OnDisappearing removes
 * the same subscriptions, notifies the view model and passes the start time taken in OnAppearing
 * to FunctionsHelper.DispatcherTimerEnd. The soft keyboard resizes the window while the page is
 * shown and pans afterwards.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AndroidSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.RichTextEditor;

using AuditManager.ViewModels;
using AuditManager.Models;
using AuditManager.Helpers;
using AuditManager.Models.Tables;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEvidenzaPage : BasePage
    {
        AddEvidenzaViewModel Modello
        { get; set; }

        NavigationParameterModel Parametro
        { get; set; }

        public AddEvidenzaPage(NavigationParameterModel parametro)
		{
            // Only stored here; the view model is built from it later, in OnAppearing.
            Parametro = parametro;
            InitializeComponent ();
		}

        #region Button Events
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Subscriptions are added on every appearance and removed in OnDisappearing, so they
            // don't pile up when the page is shown again.
            MessagingCenter.Subscribe<AddEvidenzaViewModel>(this, Messages.GoBack.ToString(), async (sender) =>
            {
                if (Parametro.NavigationFrom == NavigationFrom.Domanda || Parametro.NavigationFrom == NavigationFrom.ListaLavori)
                {
                    await Navigation.PopAsync();
                }

                if (Parametro.NavigationFrom == NavigationFrom.Dettaglio)
                {
                    // The loop body runs once. For a stack [Lista, Dettaglio, AddEvidenza], it
                    // removes Dettaglio and then pops this page, returning straight to Lista.
                    for (int counter = 1; counter < 2; counter++)
                    {
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        await Navigation.PopAsync();
                    }
                }
            });

            //REGION BUSY
            MessagingCenter.Subscribe<AddEvidenzaViewModel>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });

            MessagingCenter.Subscribe<AddEvidenzaViewModel>(this, Messages.OperationFinished.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
            });

            MessagingCenter.Subscribe<AddEvidenzaViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, alert) =>
            {
                await AlertVibrate(alert);
            });

            // Built again on each appearance, so view-model state is not kept between visits.
            Modello = new AddEvidenzaViewModel(Parametro);

            BindingContext = Modello;

            // A null Evidenza means a new item, so the page is titled for adding rather than
            // editing.
            if (Modello.Evidenza == null)
            {
                Title = Resx.AppResources.StringAddEvidenzaFull;
            }
            else
            {
                Title = Resx.AppResources.StringModEvidenzaFull;
            }

            // Resets the busy state, since an OperationStarted message may have hidden the content
            // during an earlier visit.
            content.IsVisible = true;
            busyindicator.IsBusy = false;

            AndroidSpecific.Application.SetWindowSoftInputModeAdjust(Application.Current, AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void SaveEvidenzaButton_Clicked(object sender, EventArgs e)
		{
            // The save command receives the editor's current content as an HTML string.
            Modello.SaveAttachCommand.Execute(editor.GetHtmlString());
        }
        #endregion

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<AddEvidenzaViewModel>(this, Messages.GoBack.ToString());
            MessagingCenter.Unsubscribe<AddEvidenzaViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());

            MessagingCenter.Unsubscribe<AddEvidenzaViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<AddEvidenzaViewModel>(this, Messages.OperationFinished.ToString());

            Modello.OnDisappearing();

            base.OnDisappearing();

            AndroidSpecific.Application.SetWindowSoftInputModeAdjust(Application.Current, AndroidSpecific.WindowSoftInputModeAdjust.Pan);

            // Reads Modello.Audit, so it relies on OnAppearing having created Modello.
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "AddEvidenzaPage");
        }
    }
}
