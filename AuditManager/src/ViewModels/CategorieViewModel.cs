/*
 * Backs the page that lists the categories of one audit checklist, with per-category answer
 * counts, a colour key and badges, a filter on answer values, and a switch between the list and a
 * chart view. The parameterised constructor takes the audit and checklist from the navigation
 * parameter, wires the commands, sets visibilities and creates the chart model. RefreshList is the
 * load path: an optional sync, then GetCategorie fills both collections from the local database,
 * GetConteggioCategorie computes counts on the shown items, and FiltraCategorie rebuilds the shown
 * list from the full copy. The filter selection lives in App-level lists shared with other pages,
 * and navigation, progress and filter closing are signalled through MessagingCenter messages
 * rather than direct calls.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using static AuditManager.Models.Messages;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using AuditManager.Shared.Extensions;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class CategorieViewModel : BaseViewModel
    {
        #region Properties

        private Audit audit;
        /// <summary>
        /// Oggetto dell'audit in questione
        /// </summary>
        public Audit Audit
        {
            get => audit;
            set
            {
                audit = value;
                OnPropertyChanged(nameof(Audit));
            }
        }

        private AuditChecklist checklist;
        /// <summary>
        /// Checklist dell'audit in questione
        /// </summary>
        public AuditChecklist Checklist
        {
            get => checklist;
            set
            {
                checklist = value;
                OnPropertyChanged(nameof(Checklist));
            }
        }

        private ObservableCollection<ViewAuditCategorie> listaCategorie;
        /// <summary>
        /// Collezione osservabile delle categorie per l'audit in questione
        /// </summary>
        public ObservableCollection<ViewAuditCategorie> ListaCategorie
        {
            get => listaCategorie;
            set
            {
                listaCategorie = value;
                OnPropertyChanged(nameof(ListaCategorie));
            }
        }

        /// <summary>
        /// Unfiltered copy loaded by GetCategorie; FiltraCategorie always rebuilds ListaCategorie
        /// from this collection, so filters can be changed or cleared without reloading from the
        /// database.
        /// </summary>
        private ObservableCollection<ViewAuditCategorie> listaCategorieFull;
        /// <summary>
        /// Collezione osservabile delle categorie per l'audit in questione - Backup completo
        /// </summary>
        public ObservableCollection<ViewAuditCategorie> ListaCategorieFull
        {
            get => listaCategorieFull;
            set
            {
                listaCategorieFull = value;
                OnPropertyChanged(nameof(ListaCategorieFull));
            }
        }

        private string immaginePagina;
        /// <summary>
        /// Stringa dell'immagine da mostrare sull'azione secondaria della pagina
        /// </summary>
        public string ImmaginePagina
        {
            get => immaginePagina;
            set
            {
                immaginePagina = value;
                OnPropertyChanged(nameof(ImmaginePagina));
            }
        }

        private string labelImmaginePagina;
        /// <summary>
        /// Stringa della tooltip dell'immagine della pagina
        /// </summary>
        public string LabelImmaginePagina
        {
            get => labelImmaginePagina;
            set
            {
                labelImmaginePagina = value;
                OnPropertyChanged(nameof(LabelImmaginePagina));
            }
        }

        /// <summary>
        /// True while the category list is shown and false while the chart is shown; RefreshList
        /// reads it to decide whether chart data must be reloaded.
        /// </summary>
        private bool isVisibleListaCategorie;
        /// <summary>
        /// Flag di visibilità lista
        /// </summary>
        public bool IsVisibleListaCategorie
        {
            get => isVisibleListaCategorie;
            set
            {
                isVisibleListaCategorie = value;
                OnPropertyChanged(nameof(IsVisibleListaCategorie));
            }
        }

        /// <summary>
        /// Comando dello switch stato
        /// </summary>
        public Command SwitchCommand { get; set; }

        private bool isOpen;
        /// <summary>
        /// Flag di aperto/chiuso
        /// </summary>
        public bool IsOpen
        {
            get => isOpen;
            set
            {
                // The old value is kept so the closed-filter message with "F" is sent only on a
                // real change from open to closed, not when false is assigned again.
                var oldValue = isOpen;
                isOpen = value;
                OnPropertyChanged(nameof(IsOpen));
                if (oldValue != isOpen)
                {
                    if (!isOpen)
                    {
                        MessagingCenter.Send(this, ClosedFilterMessage.ToString(), "F");
                    }
                }
            }
        }

        private bool _IsThirdChartVisible;
        public bool IsThirdChartVisible
        {
            get { return _IsThirdChartVisible; }
            set
            {
                _IsThirdChartVisible = value;
                OnPropertyChanged(nameof(IsThirdChartVisible));
            }
        }

        private bool _IsFourthChartVisible;
        public bool IsFourthChartVisible
        {
            get { return _IsFourthChartVisible; }
            set
            {
                _IsFourthChartVisible = value;
                OnPropertyChanged(nameof(IsFourthChartVisible));
            }
        }

        private ChartViewModel modelloGrafico;
        /// <summary>
        /// Modello di dati per i grafici
        /// </summary>
        public ChartViewModel ModelloGrafico
        {
            get => modelloGrafico;
            set
            {
                modelloGrafico = value;
                OnPropertyChanged(nameof(ModelloGrafico));
            }
        }

        /// <summary>
        /// True when at least one answer value is selected in App.ListaValoriRisposteSelezionati;
        /// GetFiltersData and ExecuteToggleFilterListCommand use it to choose the lit or unlit
        /// filter icon.
        /// </summary>
        private bool filtroStato;
        /// <summary>
        /// Flag di filtro valori applicato
        /// </summary>
        public bool FiltroStato 
        {
            get => filtroStato;
            set
            {
                filtroStato = value;
                OnPropertyChanged(nameof(FiltroStato));
            }
        }
        #endregion

        #region Costruttore
        /// <summary>
        /// Costruttore di classe
        /// </summary>
        public CategorieViewModel() 
        {
           
        }

        /// <summary>
        /// Audit must be assigned before SetVisibilities and the ChartViewModel, which both read
        /// it; the parameterless constructor sets none of these members, so commands, lists and the
        /// chart model stay null there.
        /// </summary>
        public CategorieViewModel(NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;
            Audit = parametro.Audit;
            // These assignments change the Audit object taken from the navigation parameter, so
            // the flattened header texts are also seen by anyone else holding that same instance.
            Audit.BloccoApp1 = Audit.BloccoApp1.ReplaceNewlines(" - ");
            // BloccoApp4 is overwritten with BloccoApp2 and BloccoApp3 joined by " - ", then
            // passed through ReplaceNewlines so it shows as one line.
            Audit.BloccoApp4 = Audit.BloccoApp2 + " - " + Audit.BloccoApp3;
            Audit.BloccoApp4 = Audit.BloccoApp4.ReplaceNewlines(" - ");
            Checklist = parametro.Checklist;
            ImmaginePagina = FunctionsHelper.SetImageString("icon_indicatori_big_light.png");
            LabelImmaginePagina = Resx.AppResources.StringLabelGrafici;
            ListaCategorie = new ObservableCollection<ViewAuditCategorie>();
            ListaCategorieFull = new ObservableCollection<ViewAuditCategorie>();

            //Comando dettaglio audit
            DettaglioAuditCommand = new Command(async () => await ExecuteDettaglioAuditCommand());

            //Comando allegato principale
            AllegatoPrincipaleCommand = new Command(async () => await ExecuteAllegatoPrincipaleCommand());

            //Comando completa audit
            CompletaCommand = new Command(async () => await ExecuteCompletaCommand());

            //Comando stampa
            StampaCommand = new Command(async () => await ExecuteStampaCommand());

            //Comando visualizzazione lsita lavori
            ListaLavoriCommand = new Command(async () => await ExecuteListaLavoriCommand());

            //Comando notifica lista lavori
            NotificaListaLavoriCommand = new Command(async () => await ExecuteNotificaListaLavoriCommand());

            //Comando convalida
            ConvalidaCommand = new Command(async () => await ExecuteConvalidaCommand());

            //Comando di sincronizzazione
            SyncCommand = new Command(async () => await ExecuteSyncCommand());

            // Comando cambio vista
            OpenFiltersCommand = new Command<string>(item => ExecuteOpenFiltersCommand(item));

            // Comando del filtro
            ToggleFilterListCommand = new Command<string>(s => ExecuteToggleFilterListCommand(s));

            //Comando di navigazione
            NavigateCommand = new Command<object>(async s => await ExecuteNavigateCommand(s));

            //Comando di switch
            SwitchCommand = new Command(() => ExecuteSwitchCommand());
            // Runs after every command is created and uses Audit.IdStato to decide whether the
            // page is editable.
            SetVisibilities();
            ModelloGrafico = new ChartViewModel(Audit);
        }


        #endregion
        #region Task
        /// <summary>
        /// Metodo per il caricamento della lista delle categorie
        /// </summary>
        public async Task GetCategorie()
        {
            // Categories are read for this audit and checklist pair only.
            var list = await App.Database.GetAuditCategorieAsync(Audit.IdAudit, Checklist.IdCheckList);
            // Both collections are built from the same list, so they hold the same item objects;
            // counts and colours set later on ListaCategorie are therefore also present in
            // ListaCategorieFull, which FiltraCategorie relies on.
            ListaCategorie = new ObservableCollection<ViewAuditCategorie>(list);
            ListaCategorieFull = new ObservableCollection<ViewAuditCategorie>(list);
            // Marks the chart data as stale so that the next switch to the chart view reloads it
            // from the new categories.
            ModelloGrafico.IsViewModelLoaded = false;
        }

        /// <summary>
        /// Metodo per il caricamento dei dati del filtro
        /// </summary>
        public void GetFiltersData()
        {
            // Reuses the app-wide list of answer values and the current selection, so a filter
            // chosen earlier stays applied when the page is reloaded.
            ListaValoriRisposte = App.ListaValoriRisposte;
            FiltroStato = App.ListaValoriRisposteSelezionati.Count > 0;
            if (FiltroStato)
            {
                
                ImmagineFiltro = FunctionsHelper.SetImageString(Shared.Constants.Constants.ImmagineFiltroAcceso);
            }
            else
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Shared.Constants.Constants.ImmagineFiltroSpentoLight);
            }
        }

        /// <summary>
        /// Metodo per l'assegnazione del colore in base allo stato della risposta
        /// Metodo per il calcolo del conteggio delle categorie
        /// </summary>
        public void GetConteggioCategorie()
        {
            foreach (var item in ListaCategorie)
            {
                // Answers with attachments are counted as OK and removed from the to-be-evaluated
                // count; for example RisposteOK 3, RisposteAllegati 2 and RisposteDV 5 give
                // NumeroOK 5 and NumeroDV 3.
                item.NumeroOK = item.RisposteOK + item.RisposteAllegati;
                item.NumeroKO = item.RisposteKO;
                item.NumeroNA = item.RisposteNA;
                item.NumeroNT = item.RisposteNT;
                item.NumeroDV = item.RisposteDV - item.RisposteAllegati;
                //L'eventuale colore viene assegnato in base allo stato della risposta
                if (item.NumeroDV == 0)
                {
                    // With nothing left to evaluate the colour follows a fixed priority KO, then
                    // NT, then OK, then NA; for example KO 0, NT 1, OK 4 gives "ColoreStatoNT",
                    // and all counts zero falls back to "ColoreStatoDV".
                    if (item.NumeroKO > 0)
                    {
                        item.ColoreCategoria = "ColoreStatoKO";
                    }
                    else if (item.NumeroNT > 0)
                    {
                        item.ColoreCategoria = "ColoreStatoNT";
                    }
                    else if (item.NumeroOK > 0)
                    {
                        item.ColoreCategoria = "ColoreStatoOK";
                    }
                    else if (item.NumeroNA > 0)
                    {
                        item.ColoreCategoria = "ColoreStatoNA";
                    }
                    else
                    {
                        item.ColoreCategoria = "ColoreStatoDV";
                    }
                }
                else
                {
                    // Any remaining answer to evaluate forces the DV colour, whatever the other
                    // counts are.
                    item.ColoreCategoria = "ColoreStatoDV";
                }
                //Badge visibili o meno
                item.BadgeKOVisibile = item.NumeroKO > 0;
                item.BadgeNTVisibile = item.NumeroNT > 0;
                item.BadgeOKVisibile = item.NumeroOK > 0;
                item.BadgeNAVisibile = item.NumeroNA > 0;
                item.BadgeDVVisibile = item.NumeroDV > 0;
            }
            // Sent at the end of every count pass; when called from RefreshList, OperationFinished
            // is sent again at the end of the refresh.
            MessagingCenter.Send(this, OperationFinished.ToString());
        }

        /// <summary>
        /// Metodo per il filtraggio delle categorie in base allo stato delle risposte
        /// </summary>
        public void FiltraCategorie()
        {
            // Reads the Numero* fields, so GetConteggioCategorie must have run on the same items
            // first or every category with a filter applied would count as zero.
            List<ViewAuditCategorie> listFiltrata = new List<ViewAuditCategorie>();
            if (App.ListaValoriRisposteSelezionati.Count == 0)
            {
                // With no selected value the whole unfiltered list is shown, still sorted by the
                // step at the end.
                listFiltrata.AddRange(ListaCategorieFull);
            }
            else
            {
                // The answer code meaning "to be evaluated" comes from a global parameter and
                // defaults to 4 when the parameter is missing; a stored value that is not an
                // integer makes int.Parse throw.
                var paramGlob = App.Database.GetParametroGlobale(Shared.Constants.Constants.ConstValoreDaValutare);
                var codParametroGlobale = 4;
                if (paramGlob != null)
                {
                    codParametroGlobale = int.Parse(paramGlob.ValoreParametroString);
                }
                // Selected values act as a union: every value adds the categories having at least
                // one answer of that kind, so a category with both KO and NT answers is added
                // twice when both are selected.
                foreach (var item in App.ListaValoriRisposteSelezionati)
                {
                    #region KO
                    if (item.CodValoreRisposta == 0)
                    {
                        listFiltrata.AddRange(ListaCategorieFull.Where(w => w.NumeroKO > 0).ToList());
                    }
                    #endregion

                    #region OK
                    if (item.CodValoreRisposta == 1)
                    {
                        listFiltrata.AddRange(ListaCategorieFull.Where(w => w.NumeroOK > 0).ToList());
                    }
                    #endregion

                    #region NA
                    if (item.CodValoreRisposta == 2)
                    {
                        listFiltrata.AddRange(ListaCategorieFull.Where(w => w.NumeroNA > 0).ToList());
                    }

                    #endregion

                    #region NT
                    if (item.CodValoreRisposta == 3)
                    {
                        listFiltrata.AddRange(ListaCategorieFull.Where(w => w.NumeroNT > 0).ToList());
                    }
                    #endregion

                    #region DV
                    // Checked separately from the fixed codes 0 to 3, so if the global parameter
                    // equals one of them a single selected value adds both sets; Distinct removes
                    // the overlap.
                    if (item.CodValoreRisposta == codParametroGlobale)
                    {
                        listFiltrata.AddRange(ListaCategorieFull.Where(w => w.NumeroDV > 0).ToList());
                    }
                    #endregion
                }
                // Removes repeats added by several selected values, using the element type's
                // equality; because items are the same objects from ListaCategorieFull, repeated
                // references collapse to one.
                listFiltrata = listFiltrata.Distinct().ToList();
            }
            // Sorted by Ordine and then by description; the new collection replaces ListaCategorie
            // so the bound list refreshes through the property setter.
            ListaCategorie = new ObservableCollection<ViewAuditCategorie>(listFiltrata.OrderBy(o => o.Ordine).ThenBy(t => t.DescCategoria));
        }

        /// <summary>
        /// Metodo per la selezione della visibilità dell'audit
        /// </summary>
        public void SetVisibilities()
        {
            // Editing is allowed only while the state's integer value is below Completato, so this
            // depends on the order of the StatoAudit values.
            IsEnabled = Audit.IdStato < (int)StatoAudit.Completato;
            SetVisibilities(Audit.IdAudit);
            // Hides actions that do not apply on this page and starts on the list view rather than
            // the chart.
            AddAuditVisible = false;
            SearchVisible = false;
            IsVisibleListaCategorie = true;
            RispostaMultiplaVisible = false;
        }

        /// <summary>
        /// Metodo per il refresh della pagina
        /// </summary>
        public async Task RefreshList(bool doSync = true)
        {
            // Order matters: sync, reload, count, then filter, because filtering reads the counts
            // and counts are computed on the freshly loaded items.
            MessagingCenter.Send(this, OperationStarted.ToString());
            if (doSync)
            {
                // Skipped when doSync is false, so the page can be rebuilt from local data only.
                await ToggleSync(() => SyncDB(false));
            }
            await GetCategorie();
            GetConteggioCategorie();
            FiltraCategorie();
            // Chart data is reloaded here only while the chart is shown; otherwise GetCategorie
            // has marked it stale and ExecuteSwitchCommand loads it on demand.
            if (!IsVisibleListaCategorie)
            {
                await ModelloGrafico.GetChartData();
            }
            MessagingCenter.Send(this, OperationFinished.ToString());
        }
        #endregion

        #region Comandi

        /// <summary>
        /// Metodo per l'apertura dei filtri
        /// </summary>
        /// <param name="item"></param>
        private void ExecuteOpenFiltersCommand(string item)
        {
            // Opens the filter panel with only the answer-value list visible and every other
            // filter list hidden.
            IsOpenFilters = true;
            IsOpenFiltersList = true;
            IsVisibleListTipiAudit = false;
            IsVisibleListSoggetti = false;
            IsVisibleListMotivazioni = false;
            IsVisibleListaValoriRisposte = true;
            IsVisibleListaStatiNC = false;
            LabelFilter = item.ToTitleCase();
        }

        /// <summary>
        /// Metodo per la verifica e chiusura del filtro
        /// </summary>
        /// <param name="s"></param>
        private void ExecuteToggleFilterListCommand(string s)
        {
            // "R" clears every selected value before saving, so the filter is reset; any other
            // argument saves the current selections as they are.
            if (s.Equals("R"))
            {
                foreach (var item in ListaValoriRisposte.Where(w => w.IsSelected == true).ToList())
                {
                    item.IsSelected = false;
                }
            }
            // The selection is stored app-wide, where FiltraCategorie and GetFiltersData read it;
            // this method does not re-filter the list itself.
            App.ListaValoriRisposteSelezionati = ListaValoriRisposte.Where(w => w.IsSelected == true).ToList();
            FiltroStato = App.ListaValoriRisposteSelezionati.Count > 0;
            if (FiltroStato)
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Shared.Constants.Constants.ImmagineFiltroAcceso);
            }
            else
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Shared.Constants.Constants.ImmagineFiltroSpentoLight);
            }
            // The argument is passed on with the message so receivers can tell a reset ("R") from
            // another closing.
            MessagingCenter.Send(this, ClosedFilterMessage.ToString(), s);
        }


        /// <summary>
        /// Metodo per il cambio dell'immagine - Refresh della pagina
        /// </summary>
        private async void ExecuteSwitchCommand()
        {
            // The icon and label show the view the user can switch back to: while moving to the
            // chart they show categories, and while moving to the list they show charts.
            if (IsVisibleListaCategorie)
            {
                ImmaginePagina = FunctionsHelper.SetImageString("icon_categorie_big_light.png");
                LabelImmaginePagina = Resx.AppResources.StringCategorie;
                // Chart data is loaded only once per category load; GetCategorie resets the flag
                // so fresh categories trigger a new load.
                if (!ModelloGrafico.IsViewModelLoaded)
                {
                    await ModelloGrafico.GetChartData();
                }
            }
            else
            {
                ImmaginePagina = FunctionsHelper.SetImageString("icon_indicatori_big_light.png");
                LabelImmaginePagina = Resx.AppResources.StringLabelGrafici;
            }
            // Flipped after the chart data is awaited, so the chart becomes visible with its data
            // already in place before the switch message is sent.
            IsVisibleListaCategorie = !IsVisibleListaCategorie;
            MessagingCenter.Send(this, SwitchCategoryToChart.ToString());
        }

        /// <summary>
        /// Metodo del comando di sincronizzazione
        /// </summary>
        private async Task ExecuteSyncCommand()
        {
            await FunctionsHelper.Log(nameof(ExecuteSyncCommand), string.Empty);
            // A manual sync is the full refresh path including database synchronisation.
            await RefreshList();
        }

        /// <summary>
        /// Metodo del comando destro - Visualizzazione dell'eventuale allegato principale dell'audit
        /// </summary>
        private async Task ExecuteAllegatoPrincipaleCommand()
        {
            await FunctionsHelper.Log(nameof(ExecuteAllegatoPrincipaleCommand), string.Empty);
            var allegato = App.Database.GetAllegatoPrincipale(Audit.IdAudit);
            // An empty attachment path means there is no main attachment, and the command does
            // nothing.
            if (!string.IsNullOrEmpty(allegato.PathAllegato))
            {
                if (!allegato.Scaricato)
                {
                    // Without a connection a missing download is silently skipped; when connected
                    // the file is downloaded but not opened, since the viewer is only called for
                    // an attachment already marked as downloaded.
                    if (!Settings.IsDeviceConnected)
                    {
                        return;
                    }
                    else
                    {
                        await FunctionsHelper.DownloadFile(allegato);
                    }
                }
                else
                {
                    DependencyService.Get<Interfaces.IDocumentViewer>().ShowDocumentFile(allegato.PathAllegato);
                }
            }
        }

        /// <summary>
        /// Metodo del comando della visualizzazione del dettaglio dell'audit
        /// </summary>
        private async Task ExecuteDettaglioAuditCommand()
        {
            MessagingCenter.Send(this, OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteDettaglioAuditCommand), string.Empty);
            // Navigation is requested through a message carrying the audit, checklist and target
            // page type.
            NavigationParameterModel parametro = new NavigationParameterModel
            {
                Audit = Audit,
                Checklist = Checklist,
                TargetType = typeof(Views.AuditDetailPage)
            };
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AuditDetail.ToString(), parametro);
            // Sent right after the navigation message, unlike the validation and work-list
            // commands, which send only OperationStarted.
            MessagingCenter.Send(this, OperationFinished.ToString());
        }

        /// <summary>
        /// Metodo del comando sinistro stampa
        /// </summary>
        private async Task ExecuteStampaCommand()
        {
            // Only logs the invocation; no printing step runs here.
            await FunctionsHelper.Log(nameof(ExecuteStampaCommand), string.Empty);
        }

        /// <summary>
        /// Metodo del comando sinistro convalida
        /// </summary>
        private async Task ExecuteConvalidaCommand()
        {
            MessagingCenter.Send(this, OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteConvalidaCommand), string.Empty);
            NavigationParameterModel parametro = new NavigationParameterModel
            {
                Audit = Audit,
                Checklist = Checklist,
                TargetType = typeof(Views.ConvalidaPage)
            };
            // The target page is the validation page, reached through the ConvalidaFirma
            // navigation message.
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.ConvalidaFirma.ToString(), parametro);
        }

        /// <summary>
        /// Metodo del comando secondario lista lavori
        /// </summary>
        private async Task ExecuteListaLavoriCommand()
        {
            MessagingCenter.Send(this, OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteListaLavoriCommand), string.Empty);            
            NavigationParameterModel parametro = new NavigationParameterModel
            {
                Audit = Audit,
                Checklist = Checklist,
                TargetType = typeof(Views.ListaLavoriPage)
            };
            // The message carries the audit and checklist so the work-list page opens for this
            // audit.
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.ListaLavori.ToString(), parametro);
        }

        /// <summary>
        /// Metodo del comando terziario lista lavori
        /// </summary>
        private async Task ExecuteNotificaListaLavoriCommand()
        {
            await FunctionsHelper.Log(nameof(ExecuteNotificaListaLavoriCommand), string.Empty);
            // Sends the audit id paired with a null second value, as the int and nullable int
            // tuple the message expects.
            MessagingCenter.Send<object, ValueTuple<int, int?>>(this, Messages.NotificaListaLavori.ToString(), (Audit.IdAudit, null));
        }

        /// <summary>
        /// Metodo del comando di completamento dell'audit
        /// </summary>
        private async Task ExecuteCompletaCommand()
        {
            MessagingCenter.Send(this, OperationStarted.ToString());
            // Unlike the other navigation commands this one is not logged, and
            // CheckCompletaENaviga receives both the audit id and the prepared parameter.
            NavigationParameterModel parametro = new NavigationParameterModel
            {
                Audit = Audit,
                Checklist = Checklist,
                TargetType = typeof(Views.CompletaAuditPage)
            };
            await CheckCompletaENaviga(Audit.IdAudit, parametro);
        }

        /// <summary>
        /// Metodo del comando di navigazione
        /// </summary>
        /// <param name="obj"></param>
        private async Task ExecuteNavigateCommand(object obj)
        {
            // A null argument is ignored before OperationStarted is sent; a non-null argument that
            // is not a tap event sends OperationStarted but does not navigate.
            if (obj != null)
            {
                MessagingCenter.Send(this, OperationStarted.ToString());
                await FunctionsHelper.Log(nameof(ExecuteNavigateCommand), obj.ToString(), false);
                if (obj is Syncfusion.ListView.XForms.ItemTappedEventArgs args)
                {
                    // The tapped item is cast with as, so a tapped object that is not an
                    // AuditCategorie leaves Categoria null in the navigation parameter.
                    var selectedObj = args.ItemData as AuditCategorie;
                    NavigationParameterModel parametro = new NavigationParameterModel
                    {
                        Audit = Audit,
                        Checklist = Checklist,
                        Categoria = selectedObj,
                        TargetType = typeof(Views.QuestionarioPage)
                    };
                    MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.Questionario.ToString(), parametro);
                }
            }
        }
        #endregion
    }
}
