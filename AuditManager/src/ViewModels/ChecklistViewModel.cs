/*
 * Backs a page that lists one audit's checklists with per-answer counts, colours and badges, plus
 * a filter on answer values and commands that hand navigation off to other pages. RefreshList runs
 * the pipeline: optional sync, then GetChecklist loads the rows into ListaChecklistFull and
 * ListaChecklist, GetConteggioChecklist derives the counts, and FiltraChecklist rebuilds the
 * visible ListaChecklist from the full list. The answer-value selection lives on App, so
 * GetFiltersData and ExecuteToggleFilterListCommand read and write that shared state rather than a
 * field of this class. Page progress and navigation are signalled through MessagingCenter
 * messages.
 */
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using AuditManager.Shared.Types;
using AuditManager.Views;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using AuditManager.Helpers;
using AuditManager.Interfaces;

namespace AuditManager.ViewModels
{
    public class ChecklistViewModel : BaseViewModel
    {
        #region Properties

        private Audit audit;
        public Audit Audit
        {
            get { return audit; }
            set
            {
                audit = value;
                OnPropertyChanged("Audit");
            }
        }
        private ObservableCollection<ViewAuditChecklist> listaChecklist;
        public ObservableCollection<ViewAuditChecklist> ListaChecklist
        {
            get { return listaChecklist; }
            set
            {
                listaChecklist = value;
                OnPropertyChanged("ListaChecklist");
            }
        }
        /// <summary>
        /// Unfiltered copy of the loaded rows; FiltraChecklist always starts from this list so that
        /// clearing a filter brings every row back.
        /// </summary>
        private ObservableCollection<ViewAuditChecklist> listaChecklistFull;
        public ObservableCollection<ViewAuditChecklist> ListaChecklistFull
        {
            get { return listaChecklistFull; }
            set
            {
                listaChecklistFull = value;
                OnPropertyChanged("ListaChecklistFull");
            }
        }
        private bool isOpen;
        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                // The old value is kept so the closed-filter message goes out only on a
                // true-to-false change, not on every assignment of false.
                var oldIsOpen = isOpen;
                isOpen = value;
                OnPropertyChanged("IsOpen");
                if (oldIsOpen != isOpen && isOpen == false)
                {
                    // The "F" payload tells this close apart from the one
                    // ExecuteToggleFilterListCommand sends, which carries its own argument.
                    MessagingCenter.Send<ChecklistViewModel, string>(this, AuditManager.Models.Messages.ClosedFilterMessage.ToString(), "F");
                }
            }
        }
        private bool filtroStato;
        public bool FiltroStato
        {
            get { return filtroStato; }
            set
            {
                filtroStato = value;
                OnPropertyChanged("FiltroStato");
            }
        }
        /// <summary>
        /// Global parameter read once in the constructor; its string value selects the sort order
        /// FiltraChecklist applies.
        /// </summary>
        private ParametriGlobali ParametroOrdinamento { get; set; }
        #endregion

        #region Constructor
        public ChecklistViewModel()
        {

        }
        public ChecklistViewModel(NavigationParameterModel parametro)
        {
            // Audit must be assigned before SetVisibilities runs below, because that method reads
            // Audit.IdStato and Audit.IdAudit.
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;
            Audit = parametro.Audit;
            Audit.BloccoApp1 = Audit.BloccoApp1.ReplaceNewlines(" - ");
            // BloccoApp4 is overwritten with BloccoApp2 and BloccoApp3 joined by " - "; the
            // passed-in Audit object itself is changed, not a copy of it.
            Audit.BloccoApp4 = Audit.BloccoApp2 + " - " + Audit.BloccoApp3;
            Audit.BloccoApp4 = Audit.BloccoApp4.ReplaceNewlines(" - ");
            DettaglioAuditCommand = new Command(async () => await ExecuteDettaglioAuditCommand());
            AllegatoPrincipaleCommand = new Command(async () => await ExecuteAllegatoPrincipaleCommand());
            CompletaCommand = new Command(async () => await ExecuteCompletaCommand());
            StampaCommand = new Command(async () => await ExecuteStampaCommand());
            ListaLavoriCommand = new Command(async () => await ExecuteListaLavoriCommand());
            NotificaListaLavoriCommand = new Command(async () => await ExecuteNotificaListaLavoriCommand());
            ConvalidaCommand = new Command(async () => await ExecuteConvalidaCommand());
            SyncCommand = new Command(async () => await ExecuteSyncCommand());
            OpenFiltersCommand = new Command<string>((item) =>
            {
                ExecuteOpenFiltersCommand(item);
            });
            ToggleFilterListCommand = new Command<string>((string s) =>
            {
                ExecuteToggleFilterListCommand(s);
            });
            NavigateCommand = new Command<object>(async (object s) => await ExecuteNavigateCommand(s));
            SetVisibilities();
            ParametroOrdinamento = App.Database.GetParametroGlobale(Constants.ConstOrdinamentoChecklist);
        }

        #endregion

        #region methods

        public async Task GetChecklist()
        {
            // Both collections are built from the same query result, so the filter can later
            // rebuild ListaChecklist without reading the database again.
            var list = await App.Database.GetViewAuditChecklistAsync(Audit.IdAudit);
            ListaChecklist = new ObservableCollection<ViewAuditChecklist>(list);
            ListaChecklistFull = new ObservableCollection<ViewAuditChecklist>(list);
        }
        public void GetFiltersData()
        {
            ListaValoriRisposte = App.ListaValoriRisposte;
            // A selection left non-empty by an earlier visit keeps the filter icon in its lit
            // state when the page opens again.
            FiltroStato = App.ListaValoriRisposteSelezionati.Count > 0;
            if (FiltroStato)
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroAcceso);
            }
            else
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroSpentoLight);
            }
        }
        /// <summary>
        /// Derives the display counts from the raw answer totals, then picks one colour key and
        /// sets a badge flag for each count.
        /// </summary>
        public void GetConteggioChecklist()
        {
            foreach (ViewAuditChecklist checklist in ListaChecklist)
            {
                // Attachment answers move from the DV count to the OK count; for example
                // RisposteOK 2, RisposteDV 3, RisposteAllegati 3 gives NumeroOK 5 and NumeroDV 0.
                checklist.NumeroOK = checklist.RisposteOK + checklist.RisposteAllegati;
                checklist.NumeroKO = checklist.RisposteKO;
                checklist.NumeroNA = checklist.RisposteNA;
                checklist.NumeroNT = checklist.RisposteNT;
                // When RisposteAllegati exceeds RisposteDV this goes negative, which then gives
                // the DV colour but keeps the DV badge hidden.
                checklist.NumeroDV = checklist.RisposteDV - checklist.RisposteAllegati;
                // DV
                if (checklist.NumeroDV == 0)
                {
                    // KO
                    if (checklist.NumeroKO > 0)
                    {
                        checklist.ColoreChecklist = "ColoreStatoKO";
                    }
                    // NT
                    else if (checklist.NumeroNT > 0)
                    {
                        checklist.ColoreChecklist = "ColoreStatoNT";
                    }
                    // OK
                    else if (checklist.NumeroOK > 0)
                    {
                        checklist.ColoreChecklist = "ColoreStatoOK";
                    }
                    // NA
                    else if (checklist.NumeroNA > 0)
                    {
                        checklist.ColoreChecklist = "ColoreStatoNA";
                    }
                    else
                    {
                        checklist.ColoreChecklist = "ColoreStatoDV";
                    }
                }
                else
                {
                    checklist.ColoreChecklist = "ColoreStatoDV";
                }
                // Visibilità conteggio checklist
                checklist.BadgeKOVisibile = checklist.NumeroKO > 0;
                checklist.BadgeNTVisibile = checklist.NumeroNT > 0;
                checklist.BadgeOKVisibile = checklist.NumeroOK > 0;
                checklist.BadgeNAVisibile = checklist.NumeroNA > 0;
                checklist.BadgeDVVisibile = checklist.NumeroDV > 0;
                // Rows without their own image fall back to an embedded generic image, located
                // through the assembly that holds ChecklistPage.
                if (string.IsNullOrEmpty(checklist.ImmagineChecklist))
                {
                    var assembly = typeof(AuditManager.Views.ChecklistPage).GetTypeInfo().Assembly;
                    checklist.ImmagineChecklist = "resource://AuditManager.Img_Checklist_Generica.png?assembly=" + assembly.GetName().Name;
                }
            }
            // OperationFinished is sent here as well as at the end of RefreshList, so a listener
            // can see it twice during one refresh.
            MessagingCenter.Send(this, AuditManager.Models.Messages.OperationFinished.ToString());
        }
        /// <summary>
        /// Reads the Numero counts, so it has to run after GetConteggioChecklist, which is the
        /// order RefreshList uses.
        /// </summary>
        public void FiltraChecklist()
        {
            var listaDaApplicare = new List<ViewAuditChecklist>();
            // An empty selection means no filter: every row of the full list goes on to sorting.
            if (App.ListaValoriRisposteSelezionati.Count == 0)
            {
                listaDaApplicare.AddRange(ListaChecklistFull);
            }
            else
            {
                var paramDaValutare = App.Database.GetParametroGlobale(Constants.ConstValoreDaValutare);
                // The code for the DV answer value comes from a global parameter and falls back to
                // 4 when that parameter is missing; a non-numeric parameter value makes int.Parse
                // throw.
                int? paramDaValutareId = 4;
                if (paramDaValutare != null)
                {
                    paramDaValutareId = int.Parse(paramDaValutare.ValoreParametroString);
                }
                // Selected values are OR-ed: each one appends the rows that have a non-zero count
                // for that answer. If the DV code equals one of 0 to 3, that selection adds both
                // sets of rows.
                foreach (var item in App.ListaValoriRisposteSelezionati)
                {
                    if (item.CodValoreRisposta == 0)
                    {
                        listaDaApplicare.AddRange(ListaChecklistFull.Where(w => w.NumeroKO > 0).ToList());
                    }
                    if (item.CodValoreRisposta == 1)
                    {
                        listaDaApplicare.AddRange(ListaChecklistFull.Where(w => w.NumeroOK > 0).ToList());
                    }
                    if (item.CodValoreRisposta == 2)
                    {
                        listaDaApplicare.AddRange(ListaChecklistFull.Where(w => w.NumeroNA > 0).ToList());
                    }
                    if (item.CodValoreRisposta == 3)
                    {
                        listaDaApplicare.AddRange(ListaChecklistFull.Where(w => w.NumeroNT > 0).ToList());
                    }
                    if (item.CodValoreRisposta == paramDaValutareId)
                    {
                        listaDaApplicare.AddRange(ListaChecklistFull.Where(w => w.NumeroDV > 0).ToList());
                    }
                }
                // A row that matches more than one selected value is appended once for each match;
                // Distinct reduces these repeats under the default equality comparer.
                listaDaApplicare = listaDaApplicare.Distinct().ToList();
            }
            // The sort key comes from the global parameter when it exists, otherwise from the
            // default constant.
            var orderedList = FunctionsHelper.CustomOrderBy(ParametroOrdinamento?.ValoreParametroString ?? Constants.DefaultOrdinamentoChecklist, listaDaApplicare.AsQueryable());
            ListaChecklist = new ObservableCollection<ViewAuditChecklist>(orderedList.ToList());
        }
        /// <summary>
        /// The overload call sets the shared flags for this audit; the three assignments after it
        /// must come later so that this page's values override whatever that call set.
        /// </summary>
        public void SetVisibilities()
        {
            // Editing is enabled only while the status id is numerically below Completato.
            IsEnabled = Audit.IdStato < (int)StatoAudit.Completato;
            SetVisibilities(Audit.IdAudit);
            AddAuditVisible = false;
            SearchVisible = false;
            RispostaMultiplaVisible = false;
        }
        /// <summary>
        /// Passing doSync false skips the database sync and only reloads, recounts and refilters
        /// the local data.
        /// </summary>
        public async Task RefreshList(bool doSync = true)
        {
            MessagingCenter.Send(this, AuditManager.Models.Messages.OperationStarted.ToString());
            if (doSync)
            {
                await ToggleSync(() => SyncDB(false));
            }
            await GetChecklist();
            GetConteggioChecklist();
            FiltraChecklist();
            MessagingCenter.Send(this, AuditManager.Models.Messages.OperationFinished.ToString());
        }
        #endregion
        #region Commands

        /// <summary>
        /// Of the filter lists, only the answer-value list is shown; the tapped item's text, in
        /// title case, becomes the filter label.
        /// </summary>
        private void ExecuteOpenFiltersCommand(string item)
        {
            IsOpenFilters = true;
            IsOpenFiltersList = true;
            IsVisibleListTipiAudit = false;
            IsVisibleListSoggetti = false;
            IsVisibleListMotivazioni = false;
            IsVisibleListaValoriRisposte = true;
            IsVisibleListaStatiNC = false;
            LabelFilter = item.ToTitleCase();
        }
        private void ExecuteToggleFilterListCommand(string s)
        {
            // remove "selected" status
            if (s.Equals("R"))
            {
                foreach (var item in ListaValoriRisposte.Where(w => w.IsSelected == true).ToList())
                {
                    item.IsSelected = false;
                }
            }
            // Stores the selection on App, which is where GetFiltersData and FiltraChecklist read
            // it from.
            App.ListaValoriRisposteSelezionati = ListaValoriRisposte.Where(w => w.IsSelected == true).ToList();
            FiltroStato = App.ListaValoriRisposteSelezionati.Count > 0;
            if (FiltroStato)
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroAcceso);
            }
            else
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroSpentoLight);
            }
            // The argument is passed on with the message so listeners can tell a reset ("R") from
            // other closes.
            MessagingCenter.Send(this, AuditManager.Models.Messages.ClosedFilterMessage.ToString(), s);
        }
        #endregion
        #region async commands
        private async Task ExecuteSyncCommand()
        {
            await FunctionsHelper.Log("ExecuteSyncCommand", string.Empty, true);
            await RefreshList();
        }
        /// <summary>
        /// Opens the audit's main attachment. It does nothing when there is no path, or when the
        /// file is not yet downloaded and the device is offline.
        /// </summary>
        private async Task ExecuteAllegatoPrincipaleCommand()
        {
            await FunctionsHelper.Log("ExecuteAllegatoPrincipaleCommand", string.Empty, true);
            AuditAllegati file = App.Database.GetAllegatoPrincipale(Audit.IdAudit);
            if (!string.IsNullOrEmpty(file.PathAllegato))
            {
                if (!file.Scaricato && !Settings.IsDeviceConnected)
                {
                    return;
                }
                // A file not yet on the device is only downloaded on this tap; the viewer opens it
                // on a later tap once it is marked as downloaded.
                if (!file.Scaricato)
                {
                    await FunctionsHelper.DownloadFile(file);
                }
                else
                {
                    DependencyService.Get<IDocumentViewer>().ShowDocumentFile(file.PathAllegato);
                }
            }
        }
        private async Task ExecuteDettaglioAuditCommand()
        {
            MessagingCenter.Send(this, AuditManager.Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteDettaglioAuditCommand", string.Empty, true);
            var navParameter = new NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = ListaChecklist.FirstOrDefault(),
                TargetType = typeof(AuditDetailPage)
            };
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AuditDetail.ToString(), navParameter);
            MessagingCenter.Send(this, AuditManager.Models.Messages.OperationFinished.ToString());
        }
        /// <summary>
        /// Only writes a log entry; no printing is done here.
        /// </summary>
        private async Task ExecuteStampaCommand()
        {
            await FunctionsHelper.Log("ExecuteStampaCommand", string.Empty, true);
        }
        private async Task ExecuteConvalidaCommand()
        {
            MessagingCenter.Send(this, AuditManager.Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteConvalidaCommand", string.Empty, true);
            var navParameter = new NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = ListaChecklist.FirstOrDefault(),
                TargetType = typeof(ConvalidaPage)
            };
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.ConvalidaFirma.ToString(), navParameter);
        }
        private async Task ExecuteListaLavoriCommand()
        {
            MessagingCenter.Send(this, AuditManager.Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteListaLavoriCommand", string.Empty, true);
            var navParameter = new NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = ListaChecklist.FirstOrDefault(),
                TargetType = typeof(ListaLavoriPage)
            };
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.ListaLavori.ToString(), navParameter);
        }
        private async Task ExecuteNotificaListaLavoriCommand()
        {
            await FunctionsHelper.Log("ExecuteNotificaListaLavoriCommand", string.Empty, true);
            // Sends the audit id with a null category, so the receiver gets no category filter for
            // the work list.
            MessagingCenter.Send<object, (int idAudit, int? idCategoriaFiltro)>(this, AuditManager.Models.Messages.NotificaListaLavori.ToString(), (Audit.IdAudit, null));
        }
        /// <summary>
        /// Starts the progress indicator and passes the completion page parameters to
        /// CheckCompletaENaviga, which takes care of the check and the navigation.
        /// </summary>
        private async Task ExecuteCompletaCommand()
        {
            MessagingCenter.Send(this, AuditManager.Models.Messages.OperationStarted.ToString());

            var navParameter = new NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = ListaChecklist.FirstOrDefault(),
                TargetType = typeof(CompletaAuditPage)
            };
            await CheckCompletaENaviga(Audit.IdAudit, navParameter);
        }
        private async Task ExecuteNavigateCommand(object obj)
        {
            if (obj != null)
            {
                MessagingCenter.Send(this, AuditManager.Models.Messages.OperationStarted.ToString());
                await FunctionsHelper.Log("ExecuteNavigateCommand", obj.ToString(), false);
                // Only Syncfusion item-tap arguments lead to navigation; any other non-null
                // argument is logged and then ignored.
                var itemTappedEventArgs = obj as Syncfusion.ListView.XForms.ItemTappedEventArgs;
                if (itemTappedEventArgs != null)
                {
                    // The "as" cast returns null when ItemData is not an AuditChecklist, and the
                    // navigation message is still sent with a null Checklist in that case.
                    var selectedObject = itemTappedEventArgs.ItemData as AuditChecklist;
                    var navParameter = new NavigationParameterModel()
                    {
                        Audit = Audit,
                        Checklist = selectedObject,
                        TargetType = typeof(CategoriePage)
                    };
                    MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.Categorie.ToString(), navParameter);
                }
            }
        }
        #endregion
    }
}
