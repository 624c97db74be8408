/*
 * Shows the categories of the audit passed in the navigation parameter, binding a
 * CategorieViewModel to the page and letting the user switch between a list and a chart. On each
 * appearance the page subscribes to view model messages, builds a new view model, downloads
 * category images, then loads, counts and filters the categories. It then sets the list's grid
 * columns from the device orientation and starts a timer. On disappearing it removes the
 * subscriptions, behaviors and orientation handler, and ends the timer with the audit id. The
 * filter overlay opens from the filter button and closes when the filter is reported closed or the
 * overlay is tapped.
 */
using AuditManager.Behaviors;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Resx;
using AuditManager.ViewModels;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CategoriePage : BasePage
	{
        /// <summary>
        /// A new instance is built on every OnAppearing, so this is null until the page first
        /// appears, and OnDisappearing depends on it.
        /// </summary>
        private CategorieViewModel Modello { get; set; }
        private NavigationParameterModel Parametro { get; set; }

        public CategoriePage(NavigationParameterModel parametro)
        {
            // Held until OnAppearing, which passes it to the view model and reads the audit id
            // from it.
            Parametro = parametro;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Each subscription here is removed in OnDisappearing with the same type arguments and
            // key. If the two did not match, the page could stay subscribed after disappearing.
            MessagingCenter.Subscribe<CategorieViewModel, AlertModel>(
                this,
                Messages.DisplayAlertMessage.ToString(),
                async (sender, alertValues) => {
                    await AlertVibrate(alertValues);
                });
            MessagingCenter.Subscribe<CategorieViewModel, string>(
                this,
                Messages.ClosedFilterMessage.ToString(),
                (sender, s) =>
                {
                    // The overlay is hidden first, then the current filter selection is applied
                    // again to the category list.
                    HideMenu();
                    Modello.FiltraCategorie();
                });

            MessagingCenter.Subscribe<CategorieViewModel>(this, Messages.OperationStarted.ToString(),
                                                         sender =>
                                                         {
                                                             // The content is hidden while the busy indicator
                                                             // runs; OperationFinished restores both.
                                                             content.IsVisible = false;
                                                             busyindicator.IsBusy = true;
                                                         });

            MessagingCenter.Subscribe<CategorieViewModel>(this, Messages.OperationFinished.ToString(),
                                                          sender =>
                                                          {
                                                              content.IsVisible = true;
                                                              busyindicator.IsBusy = false;
                                                          });

            MessagingCenter.Subscribe<CategorieViewModel>(this, Messages.SwitchCategoryToChart.ToString(),
                                                             sender =>
                                                             {
                                                                 // Both flags are flipped, so list and chart stay
                                                                 // opposite as long as they start opposite, which the
                                                                 // end of OnAppearing sets up.
                                                                 listView.IsVisible = !listView.IsVisible;
                                                                 chart.IsVisible = !chart.IsVisible;
                                                             });

            this.Modello = new CategorieViewModel(Parametro)
            {               
                ImmaginePagina = FunctionsHelper.SetImageString("icon_indicatori_big_light.png"),
                LabelImmaginePagina = AppResources.StringLabelGrafici,
                IsVisibleListaCategorie = true
            };

            // The images are downloaded before the binding context is set and the categories are
            // loaded.
            await FunctionsHelper.DownloadImagesCategorieAudit(Parametro.Audit.IdAudit);   

            BindingContext = Modello;
            chartGridView.Behaviors.Add(new ChartGridViewBehavior(Modello));
            // The categories must be loaded before the counts, filter data and filtering that
            // follow, which all work on the loaded list.
            await Modello.GetCategorie();
            Modello.GetConteggioCategorie();
            Modello.GetFiltersData();
            Modello.FiltraCategorie();

            // The current orientation is applied once here, because the handler only fires on
            // later changes.
            Plugin.DeviceOrientation.Abstractions.DeviceOrientations orientation = CrossDeviceOrientation.Current.CurrentOrientation;
            ChangeOrientation(orientation);
            // Each appearance resets this shared App state to zero indexes and empty filter
            // selections.
            App.IndexDettaglio = 0;
            App.IndexDomanda = 0;
            App.ValoriSelezionatiQuestionario = new List<ValoriFiltroSelezionati>();
            App.ValoriSelezionatiListaLavori = new List<ValoriFiltroSelezionati>();
            // The handler is attached on every appearance and detached in OnDisappearing, so it
            // runs only while the page is shown.
            CrossDeviceOrientation.Current.OrientationChanged += CurrentOnOrientationChanged;

            listView.IsVisible = true;
            chart.IsVisible = false;

            // The returned start time is passed to DispatcherTimerEnd when the page disappears.
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<CategorieViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<CategorieViewModel, string>(this, Messages.ClosedFilterMessage.ToString());
            MessagingCenter.Unsubscribe<CategorieViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<CategorieViewModel>(this, Messages.OperationFinished.ToString());
            MessagingCenter.Unsubscribe<CategorieViewModel>(this, Messages.SwitchCategoryToChart.ToString());
            chartGridView.Behaviors.Clear();
            // This relies on OnAppearing having assigned Modello.
            Modello.OnDisappearing();
            base.OnDisappearing();
            CrossDeviceOrientation.Current.OrientationChanged -= CurrentOnOrientationChanged;
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "CategoriePage");
        }
            
        /// <summary>
        /// The overlay is shown and both filter flags are set before the command runs with the
        /// state filter label as its argument.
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

        private void Handle_Tapped(object sender, EventArgs e)
        {
            HideMenu();
        }

        void ChangeOrientation(Plugin.DeviceOrientation.Abstractions.DeviceOrientations orientation)
        {
            // Devices other than phones always get four columns, whatever the orientation.
            if (Device.Idiom != TargetIdiom.Phone)
            {
                listView.LayoutManager = new Syncfusion.ListView.XForms.GridLayout() { SpanCount = 4 };
            }
            else
            {
                // On a phone, landscape gives four columns and portrait gives two. Any other
                // orientation value leaves the current layout as it is.
                if (orientation == DeviceOrientations.Landscape || orientation == DeviceOrientations.LandscapeRight)
                {
                    listView.LayoutManager = new Syncfusion.ListView.XForms.GridLayout() { SpanCount = 4 };
                }
                if (orientation == DeviceOrientations.Portrait || orientation == DeviceOrientations.PortraitDown)
                {
                    listView.LayoutManager = new Syncfusion.ListView.XForms.GridLayout() { SpanCount = 2 };
                }
            }

        }

        private void CurrentOnOrientationChanged(object sender, OrientationChangedEventArgs orientationChangedEventArgs)
        {
            // Reuses the same layout rule that OnAppearing applies for the starting orientation.
            var orientation = orientationChangedEventArgs.Orientation;
            ChangeOrientation(orientation);
        }    
    }
}
