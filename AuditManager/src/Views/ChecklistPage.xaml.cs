using System;
using AuditManager.ViewModels;
using Xamarin.Forms.Xaml;
using Plugin.DeviceOrientation.Abstractions;
using AuditManager.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using AuditManager.Models.Tables;
using Rg.Plugins.Popup.Services;
using Microsoft.AppCenter.Crashes;
using AuditManager.Resx;
using AuditManager.Helpers;

using Syncfusion.ListView.XForms;

using Plugin.DeviceOrientation;
using Microsoft.AppCenter.Analytics;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistPage : BasePage
    {
        /// <summary>
        /// Assigned in OnAppearing rather than in the constructor, so OnDisappearing and
        /// FilterButton_Clicked expect OnAppearing to have run first.
        /// </summary>
        private ChecklistViewModel Modello { get; set; }
        private NavigationParameterModel Parametro { get; set; }
        public ChecklistPage(NavigationParameterModel parametro)
        {
            // Kept so that each appearance can build a new view model from the same navigation
            // data.
            Parametro = parametro;
            InitializeComponent();          
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Every Subscribe here has a matching Unsubscribe in OnDisappearing with the same type
            // arguments and message key, so returning to the page does not add a second handler
            // for each message.
            MessagingCenter.Subscribe<ChecklistViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, alertValues) =>
            {
                await AlertVibrate(alertValues);
            }); 
            
            // When the filter panel closes, the menu is hidden and the checklist is filtered again
            // with the current selections.
            MessagingCenter.Subscribe<ChecklistViewModel, string>(this, Messages.ClosedFilterMessage.ToString(), (sender, s) =>
            {
                HideMenu();
                Modello.FiltraChecklist();

            });
            // The content is hidden and the busy indicator shown until OperationFinished reverses
            // both.
            MessagingCenter.Subscribe<ChecklistViewModel>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });
            MessagingCenter.Subscribe<ChecklistViewModel>(this, Messages.OperationFinished.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
            });




            // A new view model is made on each appearance, so checklist state from an earlier
            // visit is not carried over.
            Modello = new ChecklistViewModel(Parametro);

            // The audit's category images are awaited before the binding context is set.
            await FunctionsHelper.DownloadImagesCategorieAudit(Parametro.Audit.IdAudit);
            BindingContext = Modello;
            

            // The checklist is loaded first because the counts, filter data and filtering below
            // all work on it, and filter data is built before FiltraChecklist applies it.
            await Modello.GetChecklist();

            Modello.GetConteggioChecklist();
          
            Modello.GetFiltersData();
            Modello.FiltraChecklist();

            // The layout is set here for the current orientation because the OrientationChanged
            // handler only runs when the orientation changes.
            var orientation = Plugin.DeviceOrientation.CrossDeviceOrientation.Current.CurrentOrientation;
            ChangeOrientation(orientation);

            // These app-wide indexes and selected-filter lists are reset each time the page
            // appears.
            App.IndexDettaglio = 0;
            App.IndexDomanda = 0;
            App.ValoriSelezionatiQuestionario = new List<Data.ValoriFiltroSelezionati>();
            App.ValoriSelezionatiListaLavori = new List<Data.ValoriFiltroSelezionati>();
            // Removed again in OnDisappearing so handlers do not pile up across visits.
            CrossDeviceOrientation.Current.OrientationChanged += CurrentOnOrientationChanged;
            listView.IsVisible = true;
            // The value returned here is passed to DispatcherTimerEnd, with the audit id, when the
            // page disappears.
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<ChecklistViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<ChecklistViewModel, string>(this, Messages.ClosedFilterMessage.ToString());
            MessagingCenter.Unsubscribe<ChecklistViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<ChecklistViewModel>(this, Messages.OperationFinished.ToString());
            Modello.OnDisappearing();
            base.OnDisappearing();
            CrossDeviceOrientation.Current.OrientationChanged -= CurrentOnOrientationChanged;
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "CategoriePage");
        }

        /// <summary>
        /// Shows the filter menu, sets both open flags and opens the filter list with the status
        /// label as the argument.
        /// </summary>
        protected override void FilterButton_Clicked(object sender, EventArgs e)
        {
            ShowMenu();
            Modello.IsOpenFilters = true;
            Modello.IsOpenFiltersList = true;
            Modello.OpenFiltersCommand.Execute(AppResources.LabelFilterStato);
        }
        private void ShowMenu()
        {
            filterMenu.IsVisible = true;
        }
        private void HideMenu()
        {
            filterMenu.IsVisible = false;
        }
        /// <summary>
        /// A tap on the bound element closes the filter menu without running FiltraChecklist.
        /// </summary>
        private void Handle_Tapped(object sender, EventArgs e)
        {
            HideMenu();
        }
        private void ChangeOrientation(Plugin.DeviceOrientation.Abstractions.DeviceOrientations orientation)
        {

            // On tablets and other non-phone idioms the grid always has 4 columns, whatever the
            // orientation.
            if (Device.Idiom != TargetIdiom.Phone)
            {
                listView.LayoutManager = new GridLayout() { SpanCount = 4 };
                return;
            }
            // Phones get 4 columns in either landscape and 2 in either portrait; any other
            // orientation value leaves the current layout manager as it is.
            if (orientation == Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Landscape || orientation == Plugin.DeviceOrientation.Abstractions.DeviceOrientations.LandscapeFlipped)
            {
                listView.LayoutManager = new GridLayout()
                {
                    SpanCount = 4
                };
            }
            if (orientation == Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Portrait || orientation == Plugin.DeviceOrientation.Abstractions.DeviceOrientations.PortraitFlipped)
            {
                listView.LayoutManager = new GridLayout()
                {
                    SpanCount = 2
                };
            }
        }
        private void CurrentOnOrientationChanged(object sender, OrientationChangedEventArgs orientationChangedEventArgs)
        {
            ChangeOrientation(orientationChangedEventArgs.Orientation);
        }
        

    }

}
