/*
 * Shows the audit's detail list grouped by category and question text, with overlay menus for
 * filters, search and attachments. The page talks to its view model through MessagingCenter:
 * OnAppearing subscribes to the view model's messages and OnDisappearing unsubscribes from each of
 * them, so the two methods must stay in step. Layout and grouping are set up only on the first
 * appearance, when BindingContext is still null. The details are reloaded and filtered on every
 * appearance. After an operation finishes, the list scrolls to the row chosen by
 * App.IndexDettaglio.
 */
using System;
using System.Linq;
using AuditManager.Controls;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.ViewModels;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Rg.Plugins.Popup.Services;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class ListaLavoriPage : BasePage
    {
        /// <summary>
        /// The view model is created in the constructor from the navigation parameter, before
        /// InitializeComponent runs. It becomes the BindingContext only on the first OnAppearing.
        /// </summary>
        ListaLavoriViewModel Modello { get; set; }

        public ListaLavoriPage(NavigationParameterModel parametro)
        {
            Modello = new ListaLavoriViewModel(parametro);
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // PopAsync removes only the topmost popup, so at most one open popup is closed per
            // appearance.
            if (PopupNavigation.Instance.PopupStack != null &&
                PopupNavigation.Instance.PopupStack.Count > 0)
            {
                //Se sono aperti Pop-Up chiudiamoli
                await PopupNavigation.Instance.PopAsync(true);
            }

            // While an operation runs, the content is hidden behind the busy indicator.
            // OperationFinished below reverses this.
            MessagingCenter.Subscribe<ListaLavoriViewModel>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });

            MessagingCenter.Subscribe<ListaLavoriViewModel>(this, Messages.OperationFinished.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
                // An App.IndexDettaglio of 0 skips scrolling. The row to scroll to is looked up by
                // its position in the displayed, grouped order, which can differ from its position
                // in ListaDettagli.
                if (App.IndexDettaglio != 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {

                            int indexDetail = 0;
                            // Example with 5 details: an index of 3 scrolls to ListaDettagli[3],
                            // and an index of 5 (equal to the count) falls back to the last
                            // detail. An index above 5 leaves indexDetail at 0, which scrolls to
                            // the top.
                            if (Modello.ListaDettagli.Count > App.IndexDettaglio)
                            {
                                var detail = Modello.ListaDettagli[App.IndexDettaglio];
                                if (detail != null)
                                {
                                    indexDetail = listView.DataSource.DisplayItems.IndexOf(detail);
                                }
                            }
                            else if (Modello.ListaDettagli.Count == App.IndexDettaglio)
                            {
                                var detail = Modello.ListaDettagli.Last();
                                if (detail != null)
                                {
                                    indexDetail = listView.DataSource.DisplayItems.IndexOf(detail);
                                }
                            }

                            listView.LayoutManager.ScrollToRowIndex(indexDetail, ScrollToPosition.Start, true);
                        }
                        catch (Exception e)
                        {
                            // Any failure while scrolling is logged together with the requested
                            // index, and the page carries on.
                            await FunctionsHelper.Log(@"ScrollToRowIndex", $@"{App.IndexDettaglio} - {e.Message}", true);
                        }
                    });
                }
            });

            MessagingCenter.Subscribe<ListaLavoriViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, alertValues) =>
            {
                await AlertVibrate(alertValues);
            });

            MessagingCenter.Subscribe<ListaLavoriViewModel, string>(this, Messages.ClosedFilterMessage.ToString(), (sender, s) =>
            {
                HideMenu();
            });

            MessagingCenter.Subscribe<ListaLavoriViewModel, ViewListaLavori>(this, QuestionMessages.AggiungiAllegato.ToString(), (sender, e) =>
            {
                 ShowAttachmentMenu();
            });

            MessagingCenter.Subscribe<ListaLavoriViewModel>(this, Messages.GoBack.ToString(), async (sender) =>
            {

                await Navigation.PopAsync();
            });

            // This message comes from the attachments view model, not this page's own, and causes
            // the details to be reloaded and refiltered.
            MessagingCenter.Subscribe<ListaAllegatiViewModel>(this, Messages.RefreshListMessage.ToString(), (sender) =>
            {
                Modello.GetDettagli();
                Modello.FiltraDettagli();
            });

            MessagingCenter.Subscribe<ListaLavoriViewModel>(this, Messages.ClosedSearchMessage.ToString(), (sender) =>
            {
                searchMenu.IsVisible = false;
            });

            // BindingContext is null only on the first appearance, so this block runs once. Adding
            // the group descriptors on every appearance would stack duplicate grouping levels.
            if (BindingContext == null)
            {
                BindingContext = Modello;
                if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
                {
                    var orientation = CrossDeviceOrientation.Current.CurrentOrientation;
                    ChangeOrientation(orientation);
                    // With the flags set below, X = 0 and Y = 1 are proportional, which places the
                    // panel at the bottom. Width 1 spans the full page, and the height is an
                    // absolute 130 on tablet or desktop (a horizontal strip) or 320 on phones (a
                    // three-column grid).
                    AbsoluteLayout.SetLayoutBounds(stackLayoutAllegati, new Rectangle(0, 1, 1, 130));
                    listViewAllegati.LayoutManager = new LinearLayout();
                    listViewAllegati.Orientation = Orientation.Horizontal;
                }
                else
                {
                    AbsoluteLayout.SetLayoutBounds(stackLayoutAllegati, new Rectangle(0, 1, 1, 320));
                    listViewAllegati.LayoutManager = new GridLayout { SpanCount = 3 };
                }

                AbsoluteLayout.SetLayoutFlags(stackFilter, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutFlags(stackLayoutAllegati, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

                // The order matters: details are grouped first by DescCategoria and then by
                // TestoDomanda inside each category.
                listView.DataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "DescCategoria" });
                listView.DataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "TestoDomanda" });
                listView.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            }

                // These steps run on every appearance, so returning to the page closes the menus
                // and refreshes the filtered details.
                HideAttachmentMenu();
                HideMenu();
                Modello.GetDettagli();
                Modello.FiltraDettagli();
            App.IndexDomanda = 0;
            // The handler is added on each appearance and removed in OnDisappearing. Without that
            // removal, the same handler would be attached again each time the page reappears.
            CrossDeviceOrientation.Current.OrientationChanged += CurrentOnOrientationChanged;
            // The value returned here is handed back to DispatcherTimerEnd in OnDisappearing,
            // together with the audit id and the page name.
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            // Each Unsubscribe must use the same sender and argument types as its Subscribe in
            // OnAppearing. Otherwise the handlers stay registered and run again after the next
            // appearance.
            MessagingCenter.Unsubscribe<ListaLavoriViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<ListaLavoriViewModel, string>(this, Messages.ClosedFilterMessage.ToString());
            MessagingCenter.Unsubscribe<ListaLavoriViewModel, ViewListaLavori>(this, QuestionMessages.AggiungiAllegato.ToString());
            MessagingCenter.Unsubscribe<ListaLavoriViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<ListaLavoriViewModel>(this, Messages.OperationFinished.ToString());
            MessagingCenter.Unsubscribe<ListaLavoriViewModel>(this, Messages.GoBack.ToString());
            MessagingCenter.Unsubscribe<ListaAllegatiViewModel>(this, Messages.RefreshListMessage.ToString());
            MessagingCenter.Unsubscribe<ListaLavoriViewModel>(this, Messages.ClosedSearchMessage.ToString());
            Modello.OnDisappearing();
            base.OnDisappearing();

            CrossDeviceOrientation.Current.OrientationChanged -= CurrentOnOrientationChanged;
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit,"ListaLavoriPage");
        }

        /// <summary>
        /// Opening the filter menu sets IsOpenFilters and clears IsOpenFiltersList, so the view
        /// model starts from its top-level filter state.
        /// </summary>
        protected override void FilterButton_Clicked(object sender, EventArgs e)
        {
            ShowFilterMenu();
            Modello.IsOpenFilters = true;
            Modello.IsOpenFiltersList = false;
        }

        protected override void OnSearch_Clicked(object sender, EventArgs e)
        {
            searchMenu.IsVisible = true;
        }

        private void ShowFilterMenu()
        {
            filterMenu.IsVisible = true;
        }

        private void ShowAttachmentMenu()
        {
            attachmentMenu.IsVisible = true;
        }

        private void HideMenu()
        {
            filterMenu.IsVisible = false;
        }

        private void HideAttachmentMenu()
        {
            attachmentMenu.IsVisible = false;
        }

        /// <summary>
        /// These tap handlers close their overlay menus, matching the close messages the view model
        /// can also send.
        /// </summary>
        private void Handle_Tapped(object sender, EventArgs e)
        {
            HideMenu();
        }

        private void HandleAttach_Tapped(object sender, EventArgs e)
        {
            HideAttachmentMenu();
        }

        private void HandleSearch_Tapped(object sender, System.EventArgs e)
        {
            searchMenu.IsVisible = false;
        }

        void ChangeOrientation(DeviceOrientations orientation)
        {
        }

        /// <summary>
        /// Orientation changes are passed to ChangeOrientation, the same method that receives the
        /// starting orientation on tablet or desktop.
        /// </summary>
        private void CurrentOnOrientationChanged(object sender, OrientationChangedEventArgs orientationChangedEventArgs)
        {
            var orientation = orientationChangedEventArgs.Orientation;
            ChangeOrientation(orientation);
        }

        /// <summary>
        /// Only on UWP does this wait 100 ms on the main thread and then refresh the attachments
        /// list items. On other platforms the queued action does nothing.
        /// </summary>
        private void ListView_Loaded(object sender, ListViewLoadedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Device.RuntimePlatform == "UWP")
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    listViewAllegati.RefreshListViewItem();
                }
            });
        }
    }
}
