/*
 * Shows audits split into one tab per status, each tab holding a list of the audits that have that
 * status, and reacts to messages sent by its view model. Each time the page appears it subscribes
 * to alert, filter-closed, operation-started and operation-finished messages. It then creates a
 * new view model, loads the filter data and then the audits, clears the app-wide selection lists
 * and starts following device orientation. The view model marks busy work with the started and
 * finished messages, and the finished handler rebuilds the tabs from the view model's status list
 * and audits. OnDisappearing removes the subscriptions and the orientation handler, so appear and
 * disappear calls must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AuditManager.ViewModels;
using AuditManager.Models.Tables;
using Xamarin.Forms;
using AuditManager.Models;
using Syncfusion.ListView.XForms;
using AuditManager.Behaviors;
using Syncfusion.XForms.TabView;


using Plugin.DeviceOrientation.Abstractions;
using Plugin.DeviceOrientation;
using AuditManager.Converters;
using AuditManager.Helpers;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using System.Collections.ObjectModel;

namespace AuditManager.Views
{
    public partial class AuditListPage : BasePage
    {
        /// <summary>
        /// A new instance replaces this on every appearance and also becomes the BindingContext, so
        /// the selected tab and the selected audits do not carry over when the user leaves the page
        /// and comes back.
        /// </summary>
        private AuditListViewModel Modello { get; set; }
        public AuditListPage()
        {
            // Builds only the controls declared in XAML; loading data waits for OnAppearing.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Alerts that the view model asks for are shown through the base page's AlertVibrate.
            MessagingCenter.Subscribe<AuditListViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, alertValues) =>
            {
                await AlertVibrate(alertValues);
            });

            // When the filter panel reports that it closed, the menu is hidden only for the values
            // "F" and "ALL", but the audits are reloaded with false in every case.
            MessagingCenter.Subscribe<AuditListViewModel, String>(this, Messages.ClosedFilterMessage.ToString(), async (sender, parametro) =>
            {               
                if (parametro.Equals("F") || parametro.Equals("ALL")) 
                {    
                    HideMenu();
                }
                await Modello.LoadData(false);                
            });

            // While the view model is working, the page content is hidden behind the busy
            // indicator, and the OperationFinished handler reverses both.
            MessagingCenter.Subscribe<AuditListViewModel>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });

            // The tabs are rebuilt wherever they are shown (IsVisiblePhone), passing along the
            // reload flag from the message.
            MessagingCenter.Subscribe<AuditListViewModel,bool>(this, Messages.OperationFinished.ToString(), (sender, reload) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;

                if (Modello.IsVisiblePhone)
                {
                    CreateListView(reload);
                }

                // After an operation, the cancel-audit toolbar item is found by its localized text
                // and removed; only the first match is removed.
                if (this.ToolbarItems.Where(w => w.Text == AppResources.StringCancellaAudit).Count() > 0)
                {
                    this.ToolbarItems.Remove(this.ToolbarItems.Where(w => w.Text == AppResources.StringCancellaAudit).FirstOrDefault());
                }
            });

            // The subscriptions above are made first, so messages sent during GetFiltersData and
            // LoadData reach their handlers. The filters are awaited before the audits are loaded.
            Modello = new AuditListViewModel();
            this.BindingContext = Modello;
            await Modello.GetFiltersData();
            await Modello.LoadData(true);

            // The app-wide lists of selected answer values and selected filter values are reset to
            // empty on every appearance.
            App.ListaValoriRisposteSelezionati = new List<ValoriRisposta>();
            App.ValoriSelezionatiQuestionario = new List<Data.ValoriFiltroSelezionati>();
            App.ValoriSelezionatiListaLavori = new List<Data.ValoriFiltroSelezionati>();

            // The current orientation is applied once right away, and later changes arrive through
            // the plugin event, which OnDisappearing detaches.
            var orientation = CrossDeviceOrientation.Current.CurrentOrientation;
            ChangeOrientation(orientation);
            CrossDeviceOrientation.Current.OrientationChanged += CurrentOnOrientationChanged;
        }

        /// <summary>
        /// Removes the message subscriptions and the orientation handler, and lets the view model
        /// react to the page going away.
        /// </summary>
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<AuditListViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<AuditListViewModel>(this, Messages.HomePage.ToString());
            MessagingCenter.Unsubscribe<AuditListViewModel, String>(this, Messages.ClosedFilterMessage.ToString());
            MessagingCenter.Unsubscribe<AuditListViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<AuditListViewModel, bool>(this, Messages.OperationFinished.ToString());
            Modello.OnDisappearing();
            base.OnDisappearing();
            CrossDeviceOrientation.Current.OrientationChanged -= CurrentOnOrientationChanged;
        }


        /// <summary>
        /// Opens the filter side menu and sets the view model's filter flags: filters open, filter
        /// list closed.
        /// </summary>
        protected override void FilterButton_Clicked(object sender, EventArgs e)
        {
            ShowMenu();
            Modello.IsOpenFilters = true;
            Modello.IsOpenFiltersList = false;
        }

        /// <summary>
        /// Rebuilds every tab from scratch, one SfTabItem per entry of Modello.ListaStati in list
        /// order, with gridId set to its position, so GridId matches the index used by
        /// SelectedIndex. For example, three statuses give tabs with GridId 0, 1 and 2, and each
        /// list holds only the audits whose IdStato matches that status.
        /// </summary>
        private void CreateListView(bool reCreate = false)
        {
            int gridId = 0;
            sfTabView.Items.Clear();

            foreach (var item in Modello.ListaStati)
            {
                // Each tab gets its own ObservableCollection of the matching audits, so no two
                // tabs share an item source.
                var newdata = new ObservableCollection<Audit>((from q in Modello.Audits where q.IdStato == item.IdStato select q).ToList());
                // The two templates use the same AuditView and differ only in IsSelectedVisible,
                // which is false for normal rows and true for the selected-row template.
                var normalTemplat = new DataTemplate(typeof(AuditView));
                normalTemplat.SetValue(AuditView.IsSelectedVisibleProperty, false);
                var selectedTemplat = new DataTemplate(typeof(AuditView));
                selectedTemplat.SetValue(AuditView.IsSelectedVisibleProperty, true);
                var listview = new SfListView()
                {
                    ItemsSource = newdata,
                    BackgroundColor = (Color)Application.Current.Resources["AppBackgroundColor"],
                    ItemTemplate = normalTemplat,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    AutoFitMode = AutoFitMode.Height,
                    LayoutManager = new GridLayout() { SpanCount = 1 },
                    SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Single,
                    // A tap opens the audit; holding selects it (for deletion), as in the grouped list.
                    SelectionGesture = TouchGesture.Hold,
                    SelectedItemTemplate = selectedTemplat
                };

                listview.SelectionChanged += ListView_SelectionChanged;
                // Taps go to the view model's SelectedItemCommand after the Syncfusion tapped
                // arguments are converted; selection made by holding is handled in
                // ListView_SelectionChanged instead.
                listview.Behaviors.Add(new EventToCommandBehavior
                {
                    Command = ((AuditListViewModel)BindingContext).SelectedItemCommand,
                    Converter = new SfItemTappedEventArgsToItemTappedConverter(),
                    EventName = "ItemTapped"
                });

                // A status with no audits shows a header with the localized no-audit text instead
                // of a blank list.
                if (newdata.Count == 0)
                {
                    listview.HeaderTemplate = new DataTemplate(() =>
                    {
                        var stack = new StackLayout { Margin = 50, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                        var label = new Label { Margin = 20, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, FontSize = 16.0, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, Text = AppResources.StringNoAudit };
                        stack.Children.Add(label);
                        return stack;
                    });
                }

                // The custom header shows the status description in upper case followed by its
                // count; a status with ContaAudit 4 reads "DESC (4)". The count comes from the
                // status item, not from newdata.
                var tabItem = new CustomTabItem
                {
                    Immagine = item.Immagine,
                    Title = $"{item.DescStato.ToUpper()} ({item.ContaAudit})",
                    GridId = gridId,
                    IdStato = item.IdStato,
                    TitleColor = FunctionsHelper.GetColorFromResource(Constants.ColoreBianco)
                };

                // Tapping the custom header records its GridId as the selected tab through
                // TabGesture_Tapped.
                var gesture = new TapGestureRecognizer();
                gesture.Tapped += TabGesture_Tapped;
                tabItem.GestureRecognizers.Add(gesture);

                var newItem = new SfTabItem()
                {
                    Title = tabItem.Title,
                    BindingContext = item,
                    HeaderContent = tabItem,
                    Content = listview,
                    SelectionColor = (Color)Application.Current.Resources["FourthMainColor"]
                };

                sfTabView.Items.Add(newItem);

                gridId = gridId + 1;
            }
                  
            // When reCreate is true, each list's items are filtered again from the current audits
            // using the IdStato stored on its header, and the tab saved in TabItemSelezionato is
            // selected again. When it is false, the saved tab is not restored.
            if(reCreate) 
            {
                foreach (var item in sfTabView.Items)
                {
                    var tabItem = (CustomTabItem)item.HeaderContent;
                    if(tabItem != null) 
                    {
                        var content = item.Content as SfListView;
                        if (content != null)
                        {
                            var newdata = new ObservableCollection<Audit>((from q in Modello.Audits where q.IdStato == tabItem.IdStato select q).ToList());
                            content.ItemsSource = newdata;
                            item.Content = content;
                        }                       
                    }
                }
                sfTabView.SelectedIndex = Modello.TabItemSelezionato;
            }

            // Ends the busy state here as well, matching the OperationFinished handler.
            content.IsVisible = true;
            busyindicator.IsBusy = false;
        }

        /// <summary>
        /// Stores the tapped header's position in the view model, so a later rebuild with reCreate
        /// set can select the same tab again.
        /// </summary>
        private void TabGesture_Tapped(object sender, EventArgs e)
        {
            if (sender is CustomTabItem)
            {
                var item = sender as CustomTabItem;
                Modello.TabItemSelezionato = item.GridId;
                sfTabView.SelectedIndex = Modello.TabItemSelezionato;
            }
        }

        private void Handle_Tapped(object sender, EventArgs e)
        {
            HideMenu();
        }

        void ShowMenu()
        {
            filterMenu.IsVisible = true;
        }

        void HideMenu()
        {            
            filterMenu.IsVisible = false;
        }        

        /// <summary>
        /// Acts only on tablets: landscape lays out each tab's list in two columns and portrait in
        /// one, while any other orientation value leaves the layout as it is.
        /// </summary>
        private void ChangeOrientation(DeviceOrientations orientation)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                foreach (var item in sfTabView.Items)
                {
                    
                    if (item.Content is SfListView)
                    {
                        if (orientation == DeviceOrientations.Landscape || orientation == DeviceOrientations.LandscapeFlipped)
                        {
                            (item.Content as SfListView).LayoutManager = new GridLayout() { SpanCount = 2 };
                        }

                        if (orientation == DeviceOrientations.Portrait || orientation == DeviceOrientations.PortraitFlipped)
                        {
                            (item.Content as SfListView).LayoutManager = new GridLayout() { SpanCount = 1 };
                        }
                    }
                }
                 
            }
        }

        private void CurrentOnOrientationChanged(object sender, OrientationChangedEventArgs orientationChangedEventArgs)
        {
            ChangeOrientation(orientationChangedEventArgs.Orientation);
        }

        /// <summary>
        /// Runs when holding selects or deselects an audit. It vibrates briefly, adds the first
        /// added audit to Modello.AuditSelezionati and removes the first removed audit, then
        /// refreshes the toolbar options from the view model.
        /// </summary>
        void ListView_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            Vibrate(Constants.ShortVibrateTime);

            if (e.AddedItems.FirstOrDefault() as Audit != null)
            {
                Modello.AuditSelezionati.Add(e.AddedItems.FirstOrDefault() as Audit);
            }
            if (e.RemovedItems.FirstOrDefault() as Audit != null)
            {
                Modello.AuditSelezionati.Remove(e.RemovedItems.FirstOrDefault() as Audit);
            }
            RefreshToolbarOptions(Modello, false);
        }
    }
}
