using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using AuditManager.Services;
using AuditManager.Views.Cells;
using AuditManager.Models.Tables;
using AuditManager.ViewModels;
using DataProvider.Model;
using AuditManager.Utils;
using AuditManager.Utils.Web;
using AuditManager.Models;
using AuditManager.Utils.Azure;
using AuditManager.Controls;
using AuditManager.Resx;
using Rg.Plugins.Popup.Extensions;
using AuditManager.Popup;
using Syncfusion.ListView.XForms;
using System.Diagnostics;

namespace AuditManager.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views\\Audit\\AuditListPage.xaml")]
    public partial class AuditListPage : BasePage
    {
        #region Variabili Globali

        PopupUtentiPage popupUtenti;
        PopupMotiviPage popupMotivi;
        PopupTipoAuditPage popupTipoAudit;

        bool scaricamento = false;

        #endregion

        #region Metodi Base

        public AuditListPage()
        {
            InitializeComponent();
        }

        protected override  async void OnBaseAppearing()
        {
            base.OnAppearing();
           
            #if DEMO
             ToolbarItemSync.IsVisible = false;
            #endif

            await ImpostaVisualizzazioneIniziale();
            await LoadAudit();
        }

        #endregion

        #region Metodi

        private async Task ImpostaVisualizzazioneIniziale()
        {
            scaricamento = await SettingsUtils.GetIsDownloadingInGestioneAudit();

            Boolean visibilitaAuditPrenotati = await SettingsUtils.GetAzioneUtenteAuditInPrenotati();
            Boolean visibilitaAuditInesc = await SettingsUtils.GetAzioneUtenteAuditInInesecuzione();

            toolbarAddAudit.IsEnabled = visibilitaAuditPrenotati;

            foreach (Stati item in Globals.Stati)
            {
                CustomTabItem tabItem = new CustomTabItem();
                tabItem.IdStato = item.IdStato;
                tabItem.Title = item.Descrizione;

                ListView listView = new ListView
                    {
                        ItemsSource = Globals.Audit.Where(w => w.IdStato == item.IdStato),
                        ItemTemplate = new DataTemplate(typeof(AuditListCell)),
                        Margin = new Thickness(0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                tabItem.Content = listView;

                                    
                sfTabView.Items.Add(tabItem);
                
                tabItem.Content.IsEnabled = scaricamento ? false : (tabItem.IdStato == 1 ? visibilitaAuditPrenotati : visibilitaAuditInesc);
            }

            filtersListView.OnAnnullaFilter += OnAnnullaFilterListener;

            filterMenu.IsVisible = false;
            filterMenu.InputTransparent = true;

            await SettaTuttiIFiltri();
            SettaCellaFiltri();
        }

        private void SettaCellaFiltri()
        {
            filtersListView.ItemTemplate = new DataTemplate(
                () =>
                {
                    FilterListCell filterListCell = new FilterListCell();

                    SwipeItem swipeItem = new SwipeItem();
                    swipeItem.SetBinding(SwipeItem.CommandProperty,
                        new Binding("BindingContext.SwipeCommand",
                            source: Globals.FiltersListView));
                    swipeItem.CommandParameter = filterListCell.BubbleContent;
                    swipeItem.BackgroundColor = Color.FromHex(StringConstants.HEX_COLOR_RED_BASE);

                    filtersListView.RightSwipeTemplate = new DataTemplate(
                        () =>
                        {
                            swipeItem.Text =  AppResources.StringAnnulla;
                            return swipeItem;
                        });

                    filterListCell.FilterCommand = Globals.FiltersListView.FilterCommand;

                    return filterListCell;
                });
        }

        public async Task SettaTuttiIFiltri()
        {
            filtersListView.ItemsSource = Globals.FiltersListView.FiltersItems;

            toolbarItemFiltri.IsEnabled = filtersListView.ItemsSource.Count() <= 0;

            if (filtersListView.ItemsSource.Count() <= 0)
            {
                filterMenu.IsVisible = false;
                filterMenu.InputTransparent = true;
            }
            else
            {
                filterMenu.IsVisible = true;
                filterMenu.InputTransparent = false;
            }
        }

        public async Task SettaCellaFiltriConFiltri()
        {
            filterMenu.IsVisible = true;
            filterMenu.InputTransparent = false;
            toolbarItemFiltri.IsEnabled = false;
            filtersListView.ItemsSource = Globals.FiltersListView.FiltersItems;

            filtersListView.RightSwipeTemplate =
                new DataTemplate(
                    () =>
                    {
                        SwipeItem swipeItem = new SwipeItem();
                        swipeItem.SetBinding(SwipeItem.CommandProperty,
                            new Binding("BindingContext.SwipeCommand",
                                source: Globals.FiltersListView));
                        swipeItem.CommandParameter = filtersListView.BindingContext;
                        swipeItem.Text = AppResources.StringAnnulla;
                        swipeItem.BackgroundColor = Color.FromHex(StringConstants.HEX_COLOR_RED_BASE);

                        return swipeItem;
                    });
        }

        private async Task ShowErroreCaricamento(String oggetto)
        {
            await this.DisplayToastAsync(String.Format(Resx.AppResources.ErroreCaricamento, oggetto), 3000);
        }

        private async Task LoadAudit()
        {
            try
            {
                await AnimationUtils.OnApplicationBusy(busyindicator);

                bool isGetAuditOk = true;

                Globals.Audit = new List<Models.Tables.Audit>();
                if (Globals.Audit.Count <= 0)
                {
                    isGetAuditOk = await DataProvider.Instance.GetAudit(null, (o) =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                if (o is Int16)
                                    await ShowErroreCaricamento(Resx.AppResources.String_Error_Audits);
                                else
                                    await ShowMessageBack(o);
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine("AuditListPage -> LoadAudit: " + ex);
                            }
                        });
                    });
                }

                if (isGetAuditOk)
                {
                    //elenco audit passate
                    if (!scaricamento)
                    {
                        bool isOk = await DataProvider.Instance.GetAudit((int)TipoRicerca.PREVENTIVO, (o) =>
                        {
                            new System.Threading.Tasks.Task(async () =>
                            {
                                if (o is Int16)
                                    await ShowErroreCaricamento(Resx.AppResources.String_Error_Preventive_Audits);
                                else
                                    await ShowMessageBack(o);
                            }).Start();
                        });

                        //creo la chiave per le foto fatte dall'utente in history 
                        if (isOk)
                            await DataProvider.Instance.ControllaChiaveFotoDaFareInArchivio();

                        //prendo le audit in stato bozza
                        await DataProvider.Instance.GetAudit(-11, (o) => { });

                        //prendo le audit in stato da rifare assegnate dal responsabile
                        await DataProvider.Instance.GetAudit((int)TipoRicerca.DA_RIFARE, (o) =>
                        {
                            new System.Threading.Tasks.Task(async () =>
                            {
                                if (o is Int16)
                                    await ShowErroreCaricamento(Resx.AppResources.String_Error_Remake_Audits);
                                else
                                    await ShowMessageBack(o);
                            }).Start();
                        });
                    }
                }

                await LoadItemsDaStampare();

                if (isGetAuditOk)
                {
                    DateTime dataUltimoItemsCaricato = await SettingsUtils.GetDateLastTimeLoadListPage();
                    DateTime today = DateTime.Now;

                    Debug.WriteLine("tempo trascorso in secondi dall'ultimo caricamento: " + (today - dataUltimoItemsCaricato).TotalSeconds);

                    if ((today - dataUltimoItemsCaricato).TotalSeconds > 60)
                    {
                        await DataProvider.Instance.SyncDatiSecondari((o) =>
                        {
                            new System.Threading.Tasks.Task(async () =>
                            {
                                if (o is Int16)
                                    await ShowErroreCaricamento(Resx.AppResources.String_Error_Other_Data);
                                else
                                    await ShowMessageBack(o);
                            }).Start();
                        });

                        SettingsUtils.SaveDateLastTimeLoadListPage(today);
                    }

                    DistinctAudit();
                }

                await LoadSideDataAudit();

                if (isGetAuditOk)
                {
                    await LoadContent();
                }

                await AnimationUtils.OnApplicationIdle(busyindicator);
            }
            catch (Exception e)
            {
                Debug.WriteLine("AuditListPage -> LoadAudit: " + e);
                await AnimationUtils.OnApplicationIdle(busyindicator);
                await ShowErroreCaricamento(Resx.AppResources.String_Error_Audits);
            }
        }

        private async Task LoadContent()
        {
            try
            {
                bool trovato = false;
                foreach (CustomTabItem tabItem in sfTabView.Items)
                {
                    if (tabItem.Content is ListView)
                        ((ListView)tabItem.Content).ItemsSource = Globals.Audit.Where(w => w.IdStato == tabItem.IdStato);
                    else
                        ((SfListView)tabItem.Content).ItemsSource = Globals.Audit.Where(w => w.IdStato == tabItem.IdStato);

                    if (!trovato && Globals.Audit.Any(w => w.IdStato == tabItem.IdStato))
                    {
                        trovato = true;
                        sfTabView.SelectedIndex = sfTabView.Items.IndexOf(tabItem);
                    }
                }

                if (Globals.Status.SelectedAudit != null)
                {
                    if (Globals.Audit.Where(w => w.IdStato == Globals.Status.SelectedAudit.IdStato).Any(w => w.Token == Globals.Status.SelectedAudit.Token))
                    {
                        Models.Tables.Audit audit = Globals.Status.SelectedAudit;
                        Globals.Status.ResetState(audit);

                        ListView listView = ((ListView)sfTabView.Items.Cast<CustomTabItem>().SingleOrDefault(w => w.IdStato == audit.IdStato).Content);

                        listView.ScrollTo((Models.Tables.Audit)listView.ItemsSource.Cast<Models.Tables.Audit>().SingleOrDefault(w => w.Token == audit.Token), ScrollToPosition.Center, false);
                    }
                    else
                    {
                        bool isOk = await DataProvider.Instance.GetAudit(null, (o) =>
                        {
                            new System.Threading.Tasks.Task(async () =>
                            {
                                if (o is Int16)
                                    await ShowErroreCaricamento(Resx.AppResources.String_Error_Audits);
                                else
                                    await ShowMessageBack(o);
                            }).Start();
                        }, siStaScaricando: scaricamento);

                        Models.Tables.Audit audit = Globals.Audit.Where(w => w.IdStato == Globals.Status.SelectedAudit.IdStato).SingleOrDefault(w => w.Token == Globals.Status.SelectedAudit.Token);
                        if (audit == null)
                        {
                            await LoadItemsDaStampare();
                            audit = Globals.AuditDaStampare.Where(w => w.IdStato == Globals.Status.SelectedAudit.IdStato).SingleOrDefault(w => w.Token == Globals.Status.SelectedAudit.Token);

                            if (audit != null)
                            {
                                sfTabView.SelectedIndex = sfTabView.Items.IndexOf(sfTabView.Items.Cast<CustomTabItem>().Single(w => w.IdStato == audit.IdStato));
                            }
                        }
                        else
                            sfTabView.SelectedIndex = sfTabView.Items.IndexOf(sfTabView.Items.Cast<CustomTabItem>().Single(w => w.IdStato == audit.IdStato));
                    }
                }

                busyindicator.IsBusy = false;
            }
            catch (Exception e)
            {
                Debug.WriteLine("AuditListPage -> LoadContent: " + e);
                await AnimationUtils.OnApplicationIdle(busyindicator);
            }

        }

        private async Task LoadSideDataAudit()
        {
            try
            {
                await DataProvider.Instance.SetSideDataAudit();

                await AnimationUtils.OnApplicationIdle(busyindicator);

                foreach (CustomTabItem tabItem in sfTabView.Items)
                {
                    if (tabItem.Content is ListView)
                        ((ListView)tabItem.Content).ItemsSource = Globals.Audit.Where(w => w.IdStato == tabItem.IdStato).Where((w) => TempoUtils.LocalDateToUtcDate(w.DataScadenza).Date >= TempoUtils.LocalDateToUtcDate(DateTime.Now).Date || !string.IsNullOrEmpty(w.DataEffettuazione));
                    else
                        ((SfListView)tabItem.Content).ItemsSource = Globals.Audit.Where(w => w.IdStato == tabItem.IdStato).Where((w) => TempoUtils.LocalDateToUtcDate(w.DataScadenza).Date >= TempoUtils.LocalDateToUtcDate(DateTime.Now).Date || !string.IsNullOrEmpty(w.DataEffettuazione));
                }

                busyindicator.IsBusy = false;
            }
            catch (Exception e)
            {
                await AnimationUtils.OnApplicationIdle(busyindicator);
            }

        }

        protected override async Task ReloadData()
        {
            busyindicator.IsBusy = false;

            await LoadAudit();
        }

        async void OnAnnullaFilterListener(object sender)
        {
            try
            {
            Globals.FiltersListView.OnFilterRemoved(sender);
            if (((FilterListCell)sender).FilterType == FilterListCell.Type.ICA)
            {
                try
                {
                    if(Globals.ListMotivoAuditSO_APP == null)
                        Globals.ListMotivoAuditSO_APP = new List<Mo_MotivoAuditSO_APP>();

                    await DataProvider.Instance.GetAudit(null, (o) =>
                    {
                        new System.Threading.Tasks.Task(async () =>
                        {
                            if (o is Int16)
                                await ShowErroreCaricamento(Resx.AppResources.String_Error_Audits);
                            else
                                await ShowMessageBack(o);
                        }).Start();
                    });

                    LoadItemsDaStampare();

                    DistinctAudit();
                }
                catch (Exception e)
                {
                    LoadAudit();
                    Debug.WriteLine("AuditListPage -> OnAnnullaFilterListener: " + e);
                }
            }
            else
            {


                    if (Globals.ListSoggettiAudit != null && ((FilterListCell)sender).BindingContext is Models.Tables.Audit)
                    {
                        Models.Tables.Audit auditSelected = ((Models.Tables.Audit)((FilterListCell)sender).BindingContext);
                        SoggettiAudit soggettoSelected = Globals.ListSoggettiAudit.Where(w => w.IdSoggetto == auditSelected.IdSoggetto && w.IdTipoSoggetto == auditSelected.IdTipoSoggetto).FirstOrDefault();

                        if (soggettoSelected == null)
                        {
                            await DataProvider.Instance.GetSoggettiAudit(Globals.PreferitiAudit, auditSelected.IdSoggetto, auditSelected.IdTipoSoggetto);

                            DistinctAudit();
                        }
                    }
                    else
                    {
                        await DataProvider.Instance.GetSoggettiAudit(Globals.PreferitiAudit);
                    }

                LoadAudit();


                }
            }
            catch (Exception e)
            {
                LoadAudit();
                Debug.WriteLine("AuditListPage -> OnAnnullaFilterListener: " + e);
            }

        }

        private async Task LoadItemsDaStampare()
        {
            if (Session.GetCurrentAuditStamp() != null)
            {
                Applicazione application = (await DatabaseUtility.Select<Applicazione>(App.DatabaseLocation, "*", DataProvider.IDUTENTE + " = " + Session.GetCurrentAuditUser().IdUtente)).SingleOrDefault(
                    (arg) => arg.CodProdotto.ToUpper().Equals(DataProvider.APPLICATIVO, StringComparison.InvariantCultureIgnoreCase));

                if (application != null)
                    Session.GetCurrentAuditStamp().IdAuditore = application.IdAuditor;
            }

            Globals.AuditDaStampare = new List<Models.Tables.Audit>();

            List<AuditStampa> auditStampa = await DatabaseUtility.Select<AuditStampa>(App.DatabaseLocation,
                DataProvider.IDUTENTE + " = " + Session.GetCurrentAuditUser().IdUtente + " and " +
                DataProvider.IDAUDITOR + " = " + (Session.GetCurrentAuditStamp() != null ? Session.GetCurrentAuditStamp().IdAuditore : 0));

            if (auditStampa == null)
                auditStampa = new List<AuditStampa>();

            foreach (AuditStampa audit in auditStampa)
            {
                if (audit.StatoUscita == 1 && Globals.Audit.Any(w => w.IdStato == audit.IdStato && w.Token == audit.Token) == false)
                {
                    Globals.AuditDaStampare.Add(audit);
                }

            }
        }

        void DistinctAudit()
        {
            Globals.Audit = Globals.Audit.DistinctBy(item => item.Token).ToList();
        }

        #endregion

        #region Handler

        private void Handle_ItemSelected(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Log.info(AuditAppConstants.LOG_TAG, "Handle_ItemSelected");

                Globals.Status.SelectedAudit = Globals.Audit.Where(w => w.IdStato == SfTabViewUtils.GetCustomTabItem(sender).IdStato).FirstOrDefault(w => w.Equals(e.CurrentSelection.FirstOrDefault()));

                if (sender is ListView listView)
                    listView.SelectedItem = null;

                PushModalWithLoading(new AuditMainPage(new AuditMainViewModel()));
            }
            catch (Exception ex)
            {
                Log.info(AuditAppConstants.LOG_TAG, "Handle_ItemSelected: " + ex.Message);
            }
        }

        async void OnAggiungiAudit(object sender, System.EventArgs args)
        {
            try
            {
                try
                {
                    PushModalWithLoading(new RicercaSoggettoPage());
                }
                catch (Exception e)
                {
                    PushModalWithLoading(new ContentPage() { Content = new StackLayout { Margin = new Thickness(50), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Children = { new Label { FontSize = 16, Margin = new Thickness(20), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, Text = AppResources.StringNoAudit} } } });

                    Debug.WriteLine("Error aggiungi audit: " + e.Message);
                }
                
            }
            catch (Exception e)
            {
                Debug.WriteLine("Error aggiungi audit: " + e.Message);
            }
        }

        void OnStampaAudit(object sender, System.EventArgs args)
        {
            StampaUtils.AggiungiAdInvioOffline();

            try
            {
                PushModalWithLoading(new StampaAuditors(Globals.AuditDaStampare));
            }
            catch(Exception e)
            {
                Debug.WriteLine("Error stampa audit: " + e.Message);
            }
        }

        void OnFilterButton(object sender, System.EventArgs args)
        {
            filterMenu.IsVisible = !filterMenu.IsVisible;
            filterMenu.InputTransparent = !filterMenu.IsVisible;

            if (btnFilterSoggetto != null)
            {
                btnFilterSoggetto.BackgroundColor = filterMenu.IsVisible ? Color.FromHex(StringConstants.HEX_COLOR_LIGHT_RED) : Color.FromHex(StringConstants.HEX_COLOR_RED_BASE);
                btnFilterSoggetto.ImageSource = ImageSource.FromResource(filterMenu.IsVisible ? "AuditManager.Images.btnReduce.png" : "AuditManager.Images.btnFilter.png", System.Reflection.Assembly.GetAssembly(typeof(AuditListPage)));
                btnFilterSoggetto.InputTransparent = true;
            }

            if (btnFilterMotivo != null)
            {
                btnFilterMotivo.BackgroundColor = filterMenu.IsVisible ? Color.FromHex(StringConstants.HEX_COLOR_LIGHT_RED) : Color.FromHex(StringConstants.HEX_COLOR_RED_BASE);
                btnFilterMotivo.ImageSource = ImageSource.FromResource(filterMenu.IsVisible ? "AuditManager.Images.btnReduce.png" : "AuditManager.Images.btnFilter.png", System.Reflection.Assembly.GetAssembly(typeof(AuditListPage)));
                btnFilterMotivo.InputTransparent = true;
            }

            if (btnFilterTipoAudit != null)
            {
                btnFilterTipoAudit.BackgroundColor = filterMenu.IsVisible ? Color.FromHex(StringConstants.HEX_COLOR_LIGHT_RED) : Color.FromHex(StringConstants.HEX_COLOR_RED_BASE);
                btnFilterTipoAudit.ImageSource = ImageSource.FromResource(filterMenu.IsVisible ? "AuditManager.Images.btnReduce.png" : "AuditManager.Images.btnFilter.png", System.Reflection.Assembly.GetAssembly(typeof(AuditListPage)));
                btnFilterTipoAudit.InputTransparent = true;
            }

            if (stackLayoutButtons != null)
                stackLayoutButtons.InputTransparent = filterMenu.IsVisible;
        }

        async void OnSoggettoButton(object sender, System.EventArgs args)
        {
            await this.Navigation.PushPopupAsync(popupUtenti = new PopupUtentiPage());
        }

        async void OnMotiviButton(object sender, System.EventArgs args)
        {
            await this.Navigation.PushPopupAsync(popupMotivi = new PopupMotiviPage());
        }

        async void OnTipoAuditButton(object sender, System.EventArgs args)
        {
            await this.Navigation.PushPopupAsync(popupTipoAudit = new PopupTipoAuditPage());
        }

        protected override async Task OnVoceChiudiRapportino(Rapportino rapportino)
        {
            await base.OnVoceChiudiRapportino(rapportino);
            await Task.Run(() =>
            {
                return LoadItemsDaStampare();
            });
        }

        #endregion
    }
}
