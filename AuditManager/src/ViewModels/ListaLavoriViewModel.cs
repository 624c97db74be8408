/*
 * Drives a screen that lists the answer details of one audit and checklist, optionally narrowed to
 * a category and an answer, with chip filters, free-text search and per-detail attachment actions.
 * The constructor takes its context from a NavigationParameterModel and loads the audit type. It
 * then sets visibilities, filter options and attachment buttons in that order. GetDettagli fills
 * ListaDettagliFull from the database, and FiltraDettagli derives the shown ListaDettagli from it,
 * using the static App.ValoriSelezionatiListaLavori. RecollectValoriSelezionati rebuilds that
 * static list from the IsSelected flags of the option lists after every toggle or chip removal.
 * Commands reach other pages and popups mostly through MessagingCenter messages that carry a
 * NavigationParameterModel from GeneraParametro, and they record the chosen row's position in
 * App.IndexDettaglio.
 */
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using AuditManager.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    /// <summary>
    /// The class is not partial, so members set here but not declared here come from BaseViewModel.
    /// These include IsEnabled, the Aggiungi...Visible flags, ListaValoriRisposte, ListaStatiNC,
    /// the five attribute option lists, ImmagineFiltro and commands such as SyncCommand,
    /// NavigateCommand and SearchCommand.
    /// </summary>
    public class ListaLavoriViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Starts empty, so FiltraDettagli skips the text search step until a value is typed.
        /// </summary>
        private string searchValue = string.Empty;
        /// <summary>
        /// Set once by the constructor, from the category image when there is a category and from
        /// the audit image otherwise.
        /// </summary>
        private string immaginePagina = string.Empty;
        /// <summary>
        /// Audit, checklist, category and answer come from the navigation parameter. Audit and
        /// checklist are read by almost every database query in this class, while category and
        /// answer may be null and only narrow the results.
        /// </summary>
        private Audit audit;
        private AuditChecklist checklist;
        private AuditCategorie categoria;
        private AuditDomandeRisposte domanda;
        /// <summary>
        /// The row that the last command acted on. The parameterless attachment commands and
        /// GeneraParametro read it, so a command that takes an id sets it first.
        /// </summary>
        private ViewListaLavori dettaglioSelezionato;
        /// <summary>
        /// Loaded once in the constructor from the first audit type row of the audit.
        /// SetVisibilities, GetFiltersData and ExecuteNavigateCommand dereference it without a null
        /// check.
        /// </summary>
        private AuditTipiAudit TipoAudit { get; set; }
        /// <summary>
        /// The rows currently shown, after chips and search are applied. Positions stored in
        /// App.IndexDettaglio refer to this list.
        /// </summary>
        private ObservableCollection<ViewListaLavori> listaDettagli;
        /// <summary>
        /// The unfiltered rows from the last GetDettagli. FiltraDettagli starts from it every time,
        /// so removing a chip can bring rows back.
        /// </summary>
        private ObservableCollection<ViewListaLavori> listaDettagliFull;
        /// <summary>
        /// A bindable snapshot of App.ValoriSelezionatiListaLavori, shown as chips. It is a
        /// separate collection, so changing it does not change the static list.
        /// </summary>
        private ObservableCollection<ValoriFiltroSelezionati> listaValoriSelezionati;
        /// <summary>
        /// True when at least one chip exists. It selects the lit or unlit filter icon.
        /// </summary>
        private bool valoriSelezionati;
        /// <summary>
        /// Per-group highlight flags. Only RecollectValoriSelezionati sets them, each to whether
        /// its group has at least one selection.
        /// </summary>
        private bool filtroStato;
        private bool filtroStatiNc;
        private bool filtroAttributo1;
        private bool filtroAttributo2;
        private bool filtroAttributo3;
        private bool filtroAttributo4;
        private bool filtroAttributo5;
        /// <summary>
        /// The add-attachment buttons built by GeneraBottoniAllegati from the visibility flags.
        /// </summary>
        private ObservableCollection<BottoneDomanda> allegatiDisponibili;
        /// <summary>
        /// Whether each attribute column is shown. SetVisibilities derives them from
        /// TipoAudit.NrAttributiNC.
        /// </summary>
        private bool visibileAttributo1;
        private bool visibileAttributo2;
        private bool visibileAttributo3;
        private bool visibileAttributo4;
        private bool visibileAttributo5;

        /// <summary>
        /// Whether the filter entry for each attribute is offered. GetFiltersData sets them only
        /// when the macro attribute exists, so otherwise they stay false.
        /// </summary>
        private bool isVisibleFilterAttributo1;
        private bool isVisibleFilterAttributo2;
        private bool isVisibleFilterAttributo3;
        private bool isVisibleFilterAttributo4;
        private bool isVisibleFilterAttributo5;

        /// <summary>
        /// Upper-cased attribute titles. They are displayed, used as chip label prefixes and
        /// matched in ExecuteOpenFiltersCommand, and they stay null for a missing macro attribute.
        /// </summary>
        private string testoFilterAttributo1;
        private string testoFilterAttributo2;
        private string testoFilterAttributo3;
        private string testoFilterAttributo4;
        private string testoFilterAttributo5;

        #endregion

        #region Properties

        /// <summary>
        /// Each setter raises PropertyChanged on every assignment, even when the value is the same.
        /// </summary>
        public Audit Audit { get => audit; set { audit = value; OnPropertyChanged(nameof(Audit)); } }
        public AuditChecklist Checklist { get => checklist; set { checklist = value; OnPropertyChanged(nameof(Checklist)); } }
        public AuditCategorie Categoria { get => categoria; set { categoria = value; OnPropertyChanged(nameof(Categoria)); } }
        public AuditDomandeRisposte Domanda { get => domanda; set { domanda = value; OnPropertyChanged(nameof(Domanda)); } }
        public ViewListaLavori DettaglioSelezionato { get => dettaglioSelezionato; set { dettaglioSelezionato = value; OnPropertyChanged(nameof(DettaglioSelezionato)); } }
        /// <summary>
        /// Both lists are replaced with new collections rather than edited in place, so a bound
        /// view sees one property change per refresh.
        /// </summary>
        public ObservableCollection<ViewListaLavori> ListaDettagli { get => listaDettagli; set { listaDettagli = value; OnPropertyChanged(nameof(ListaDettagli)); } }
        public ObservableCollection<ViewListaLavori> ListaDettagliFull { get => listaDettagliFull; set { listaDettagliFull = value; OnPropertyChanged(nameof(ListaDettagliFull)); } }
        /// <summary>
        /// Replaced at the end of GetFiltersData and RecollectValoriSelezionati with a copy of the
        /// static selections.
        /// </summary>
        public ObservableCollection<ValoriFiltroSelezionati> ListaValoriSelezionati { get => listaValoriSelezionati; set { listaValoriSelezionati = value; OnPropertyChanged(nameof(ListaValoriSelezionati)); } }
        public bool ValoriSelezionati { get => valoriSelezionati; set { valoriSelezionati = value; OnPropertyChanged(nameof(ValoriSelezionati)); } }
        public string SearchValue { get => searchValue; set { searchValue = value; OnPropertyChanged(nameof(SearchValue)); } }
        public bool FiltroStato { get => filtroStato; set { filtroStato = value; OnPropertyChanged(nameof(FiltroStato)); } }
        public bool FiltroStatiNc { get => filtroStatiNc; set { filtroStatiNc = value; OnPropertyChanged(nameof(FiltroStatiNc)); } }

        public bool FiltroAttributo1 { get => filtroAttributo1; set { filtroAttributo1 = value; OnPropertyChanged(nameof(FiltroAttributo1)); } }
        public bool FiltroAttributo2 { get => filtroAttributo2; set { filtroAttributo2 = value; OnPropertyChanged(nameof(FiltroAttributo2)); } }
        public bool FiltroAttributo3 { get => filtroAttributo3; set { filtroAttributo3 = value; OnPropertyChanged(nameof(FiltroAttributo3)); } }
        public bool FiltroAttributo4 { get => filtroAttributo4; set { filtroAttributo4 = value; OnPropertyChanged(nameof(FiltroAttributo4)); } }
        public bool FiltroAttributo5 { get => filtroAttributo5; set { filtroAttributo5 = value; OnPropertyChanged(nameof(FiltroAttributo5)); } }

        public ObservableCollection<BottoneDomanda> AllegatiDisponibili { get => allegatiDisponibili; set { allegatiDisponibili = value; OnPropertyChanged(nameof(AllegatiDisponibili)); } }
        public string ImmaginePagina { get => immaginePagina; set { immaginePagina = value; OnPropertyChanged(nameof(ImmaginePagina)); } }

        public bool VisibileAttributo1 { get => visibileAttributo1; set { visibileAttributo1 = value; OnPropertyChanged(nameof(VisibileAttributo1)); } }
        public bool VisibileAttributo2 { get => visibileAttributo2; set { visibileAttributo2 = value; OnPropertyChanged(nameof(VisibileAttributo2)); } }
        public bool VisibileAttributo3 { get => visibileAttributo3; set { visibileAttributo3 = value; OnPropertyChanged(nameof(VisibileAttributo3)); } }
        public bool VisibileAttributo4 { get => visibileAttributo4; set { visibileAttributo4 = value; OnPropertyChanged(nameof(VisibileAttributo4)); } }
        public bool VisibileAttributo5 { get => visibileAttributo5; set { visibileAttributo5 = value; OnPropertyChanged(nameof(VisibileAttributo5)); } }

        /// <summary>
        /// Any argument that is not a ValoriFiltroSelezionati deselects nothing, but the selections
        /// are still rebuilt and the list filtered again.
        /// </summary>
        public Command<object> RemoveChipCommand { get; set; }
        /// <summary>
        /// AggiungiAllegatoCommand, ListaAllegatiCommand and GoToProcessoCommand receive a detail's
        /// IdRispostaDettaglioGuid. OpenAttachCommand and DeleteAttachCommand receive an
        /// attachment's IdAllegatoGuid. GoToMappaCommand ignores its id.
        /// </summary>
        public Command<Guid> AggiungiAllegatoCommand { get; set; }
        public Command<Guid> ListaAllegatiCommand { get; set; }
        public Command<Guid> GoToMappaCommand { get; set; }
        /// <summary>
        /// The parameterless add commands take no row, and they act on DettaglioSelezionato as it
        /// was last set.
        /// </summary>
        public Command AddAttachFsCommand { get; set; }
        public Command AddAttachPhotoCommand { get; set; }
        public Command AddAttachPhotoNoEditCommand { get; set; }
        public Command AddGalleryCommand { get; set; }
        public Command AddAttachDrawingCommand { get; set; }
        public Command AddAttachVideoCommand { get; set; }
        public Command AddAttachAudioCommand { get; set; }
        public Command AddAttachEvidenzaCommand { get; set; }
        public Command AddAttachTabellaCommand { get; set; }
        public Command AddAttachDocumentiCommand { get; set; }
        public Command AddAttachMappaCommand { get; set; }
        public Command AddAttachBarcodeCommand { get; set; }
        public Command<Guid> OpenAttachCommand { get; set; }
        public Command<Guid> DeleteAttachCommand { get; set; }
        public Command<Guid> GoToProcessoCommand { get; set; }

        public bool IsVisibleFilterAttributo1 { get => isVisibleFilterAttributo1; set { isVisibleFilterAttributo1 = value; OnPropertyChanged(nameof(IsVisibleFilterAttributo1)); } }
        public bool IsVisibleFilterAttributo2 { get => isVisibleFilterAttributo2; set { isVisibleFilterAttributo2 = value; OnPropertyChanged(nameof(IsVisibleFilterAttributo2)); } }
        public bool IsVisibleFilterAttributo3 { get => isVisibleFilterAttributo3; set { isVisibleFilterAttributo3 = value; OnPropertyChanged(nameof(IsVisibleFilterAttributo3)); } }
        public bool IsVisibleFilterAttributo4 { get => isVisibleFilterAttributo4; set { isVisibleFilterAttributo4 = value; OnPropertyChanged(nameof(IsVisibleFilterAttributo4)); } }
        public bool IsVisibleFilterAttributo5 { get => isVisibleFilterAttributo5; set { isVisibleFilterAttributo5 = value; OnPropertyChanged(nameof(IsVisibleFilterAttributo5)); } }

        public string TestoFilterAttributo1 { get => testoFilterAttributo1; set { testoFilterAttributo1 = value; OnPropertyChanged(nameof(TestoFilterAttributo1)); } }
        public string TestoFilterAttributo2 { get => testoFilterAttributo2; set { testoFilterAttributo2 = value; OnPropertyChanged(nameof(TestoFilterAttributo2)); } }
        public string TestoFilterAttributo3 { get => testoFilterAttributo3; set { testoFilterAttributo3 = value; OnPropertyChanged(nameof(TestoFilterAttributo3)); } }
        public string TestoFilterAttributo4 { get => testoFilterAttributo4; set { testoFilterAttributo4 = value; OnPropertyChanged(nameof(TestoFilterAttributo4)); } }
        public string TestoFilterAttributo5 { get => testoFilterAttributo5; set { testoFilterAttributo5 = value; OnPropertyChanged(nameof(TestoFilterAttributo5)); } }

        #endregion

        /// <summary>
        /// Leaves every command, list and context object unset, so only the parameterized
        /// constructor produces a working screen.
        /// </summary>
        public ListaLavoriViewModel()
        {

        }

        /// <summary>
        /// Sets up the screen from the navigation parameter. Audit and Checklist must not be null,
        /// because both are dereferenced here and later, while Categoria and Domanda are optional
        /// narrowers. The order at the end matters: TipoAudit must be loaded before SetVisibilities
        /// and GetFiltersData, which read it. GeneraBottoniAllegati relies on the
        /// Aggiungi...Visible flags that SetVisibilities sets.
        /// </summary>
        public ListaLavoriViewModel(NavigationParameterModel navigationParameter)
        {
            IsVisible = true;
            // Read once here, so a later change of the online setting is not reflected by this
            // property.
            IsOnline = Settings.IsAppOnline;
            AddAuditVisible = false;
            SearchVisible = false;
            // The four context values are copied as references from the parameter.
            Audit = navigationParameter.Audit;
            Checklist = navigationParameter.Checklist;
            Categoria = navigationParameter.Categoria;
            Domanda = navigationParameter.Domanda;
            // The page image comes from the category when there is one, and otherwise from the
            // audit.
            if (Categoria != null)
            {
                ImmaginePagina = Categoria.Immagine;
            }
            else
            {
                ImmaginePagina = Audit.Immagine;
            }
            // The constructor does not load details. These lists stay empty until GetDettagli and
            // then FiltraDettagli run.
            ListaDettagli = new ObservableCollection<ViewListaLavori>();
            ListaDettagliFull = new ObservableCollection<ViewListaLavori>();
            AllegatiDisponibili = new ObservableCollection<BottoneDomanda>();
            ListaValoriSelezionati = new ObservableCollection<ValoriFiltroSelezionati>();
            // Each handler is wrapped in a lambda. The async ones are awaited inside the lambda,
            // while Command itself does not wait for them.
            SyncCommand = new Command(async () => await ExecuteSyncCommand());
            OpenFiltersCommand = new Command<string>((item) => ExecuteOpenFiltersCommand(item));
            ToggleFilterListCommand = new Command<string>((s) => ExecuteToggleFilterListCommand(s));
            RemoveChipCommand = new Command<object>(async (obj) => await ExecuteRemoveChipCommand(obj));
            NotificaListaLavoriCommand = new Command(async () => await ExecuteNotificaListaLavoriCommand());
            NavigateCommand = new Command<object>(async (id) => await ExecuteNavigateCommand(id));
            AggiungiAllegatoCommand = new Command<Guid>(async (obj) => await ExecuteAggiungiAllegatoCommand(obj));
            ListaAllegatiCommand = new Command<Guid>(async (obj) => await ExecuteListaAllegatiCommand(obj));
            GoToMappaCommand = new Command<Guid>(async (id) => await ExecuteGoToMappaCommand(id));
            AddAttachFsCommand = new Command(async () => await ExecuteAddAttachFsCommand());
            AddAttachPhotoCommand = new Command(async () => await ExecuteAddAttachPhotoCommand());
            AddAttachPhotoNoEditCommand = new Command(async () => await ExecuteAddAttachPhotoNoEditCommand());
            AddGalleryCommand = new Command(async () => await ExecuteAddGalleryCommand());
            AddAttachDrawingCommand = new Command(async () => await ExecuteAddAttachDrawingCommand());
            AddAttachVideoCommand = new Command(async () => await ExecuteAddAttachVideoCommand());
            AddAttachAudioCommand = new Command(async () => await ExecuteAddAttachAudioCommand());
            AddAttachEvidenzaCommand = new Command(async () => await ExecuteAddAttachEvidenzaCommand());
            AddAttachTabellaCommand = new Command(async () => await ExecuteAddAttachTabellaCommand());
            AddAttachDocumentiCommand = new Command(async () => await ExecuteAddAttachDocumentiCommand());
            AddAttachMappaCommand = new Command(async () => await ExecuteAddAttachMappaCommand());
            AddAttachBarcodeCommand = new Command(async () => await ExecuteAddAttachBarcodeCommand());
            CompletaCommand = new Command(async () => await ExecuteCompletaCommand());
            // The search is synchronous, because filtering works only on the lists already in
            // memory.
            SearchCommand = new Command(() => ExecuteSearchCommand());
            OpenAttachCommand = new Command<Guid>(async (id) => await ExecuteOpenAttachCommand(id));
            DeleteAttachCommand = new Command<Guid>(async (id) => await ExecuteDeleteAttachCommand(id));
            GoToProcessoCommand = new Command<Guid>(async (id) => await ExecuteGoToProcessoCommand(id));
            // Only the first audit type row is used. SetVisibilities and GetFiltersData both
            // dereference it.
            TipoAudit = App.Database.GetAuditTipiAudit(Audit.IdAudit).FirstOrDefault();
            // The order of the three calls follows the constructor's own notes: visibilities
            // first, then the filter data and buttons that depend on them.
            SetVisibilities();
            GetFiltersData();
            GeneraBottoniAllegati();
        }

        #region Methods

        /// <summary>
        /// Editing is allowed only while Audit.IdStato is below 4, and with a category it also
        /// needs the category not to be read-only. IsEnabled is then copied into every attachment
        /// button, so it must be set before GeneraBottoniAllegati runs.
        /// </summary>
        public void SetVisibilities()
        {
            // StatoAudit.Completato is compared as an int against IdStato, so editing stays
            // enabled only below that state value.
            if (Categoria != null)
            {
                IsEnabled = Audit.IdStato < (int)StatoAudit.Completato && !(Categoria.Readonly);
            }
            else
            {
                IsEnabled = Audit.IdStato < (int)StatoAudit.Completato;
            }
            // The overload that takes the audit id runs before the six assignments below, so those
            // assignments win over any value it gives the same flags.
            SetVisibilities(Audit.IdAudit);
            // These sections of the shared layout are turned off for this screen.
            AllegatoPrincipaleVisible = false;
            RispostaMultiplaVisible = false;
            DettaglioAuditVisible = false;
            StampaVisible = false;
            ListaLavoriVisible = false;
            ListaLavoriCompletaVisible = false;
            // NrAttributiNC turns on the attribute columns in sequence. For example, a value of 3
            // shows attributes 1 to 3 and hides 4 and 5.
            VisibileAttributo1 = TipoAudit.NrAttributiNC > 0;
            VisibileAttributo2 = TipoAudit.NrAttributiNC > 1;
            VisibileAttributo3 = TipoAudit.NrAttributiNC > 2;
            VisibileAttributo4 = TipoAudit.NrAttributiNC > 3;
            VisibileAttributo5 = TipoAudit.NrAttributiNC > 4;
        }

        /// <summary>
        /// Loads the filter option lists, and restores the chips from
        /// App.ValoriSelezionatiListaLavori, which is static and outlives this view model. A filter
        /// chosen earlier is therefore still active when the screen is rebuilt.
        /// </summary>
        void GetFiltersData()
        {
            // Assigned by reference, so IsSelected flags on these items are shared with
            // App.ListaValoriRisposte and stay set after this view model is gone.
            ListaValoriRisposte = App.ListaValoriRisposte;
            // A fresh collection is built from the audit's NC states on each call, including after
            // a sync.
            ListaStatiNC = new ObservableCollection<StatiDomandeRisposteDettaglio>(App.Database.GetStatiNC(Audit.IdAudit));

            // The macro attributes are fetched by position 1 to 5 for this audit type, and only
            // the first row for each position is used.
            RisposteDettaglioMacroAttributo attributo1 = App.Database.GetRisposteDettaglioMacroAttributo(1, TipoAudit.IdTipoAudit).FirstOrDefault();
            RisposteDettaglioMacroAttributo attributo2 = App.Database.GetRisposteDettaglioMacroAttributo(2, TipoAudit.IdTipoAudit).FirstOrDefault();
            RisposteDettaglioMacroAttributo attributo3 = App.Database.GetRisposteDettaglioMacroAttributo(3, TipoAudit.IdTipoAudit).FirstOrDefault();
            RisposteDettaglioMacroAttributo attributo4 = App.Database.GetRisposteDettaglioMacroAttributo(4, TipoAudit.IdTipoAudit).FirstOrDefault();
            RisposteDettaglioMacroAttributo attributo5 = App.Database.GetRisposteDettaglioMacroAttributo(5, TipoAudit.IdTipoAudit).FirstOrDefault();

            // A missing macro attribute leaves its filter hidden, its title null, and its option
            // list unchanged.
            if (attributo1 != null)
            {
                // The filter is offered only when the attribute is marked as a filter and has no
                // filter condition.
                IsVisibleFilterAttributo1 = !attributo1.CondizioneFiltro && attributo1.AttributoFiltro;
                // The upper-cased title is also the key ExecuteOpenFiltersCommand matches to
                // choose the attribute list, so both must use the same text.
                TestoFilterAttributo1 = attributo1.DescRisposteDettaglioMacroAttributo.ToUpper();
                // The options are read for this macro attribute, audit and audit type. Each option
                // carries its own Ordine, which later routes its chip.
                ListaRisposteDettaglioAttributo1 = new ObservableCollection<RisposteDettaglioAttributoFiltro>(App.Database.GetRisposteDettaglioAttributo(attributo1.IdRisposteDettaglioMacroAttributo, Audit.IdAudit, TipoAudit.IdTipoAudit));
            }

            // Attributes 2 to 5 follow the same rules as attribute 1.
            if (attributo2 != null)
            {
                IsVisibleFilterAttributo2 = !attributo2.CondizioneFiltro && attributo2.AttributoFiltro;
                TestoFilterAttributo2 = attributo2.DescRisposteDettaglioMacroAttributo.ToUpper();
                ListaRisposteDettaglioAttributo2 = new ObservableCollection<RisposteDettaglioAttributoFiltro>(App.Database.GetRisposteDettaglioAttributo(attributo2.IdRisposteDettaglioMacroAttributo, Audit.IdAudit, TipoAudit.IdTipoAudit));
            }

            if (attributo3 != null)
            {
                IsVisibleFilterAttributo3 = !attributo3.CondizioneFiltro && attributo3.AttributoFiltro;
                TestoFilterAttributo3 = attributo3.DescRisposteDettaglioMacroAttributo.ToUpper();
                ListaRisposteDettaglioAttributo3 = new ObservableCollection<RisposteDettaglioAttributoFiltro>(App.Database.GetRisposteDettaglioAttributo(attributo3.IdRisposteDettaglioMacroAttributo, Audit.IdAudit, TipoAudit.IdTipoAudit));
            }

            if (attributo4 != null)
            {
                IsVisibleFilterAttributo4 = !attributo4.CondizioneFiltro && attributo4.AttributoFiltro;
                TestoFilterAttributo4 = attributo4.DescRisposteDettaglioMacroAttributo.ToUpper();
                ListaRisposteDettaglioAttributo4 = new ObservableCollection<RisposteDettaglioAttributoFiltro>(App.Database.GetRisposteDettaglioAttributo(attributo4.IdRisposteDettaglioMacroAttributo, Audit.IdAudit, TipoAudit.IdTipoAudit));
            }

            if (attributo5 != null)
            {
                IsVisibleFilterAttributo5 = !attributo5.CondizioneFiltro && attributo5.AttributoFiltro;
                TestoFilterAttributo5 = attributo5.DescRisposteDettaglioMacroAttributo.ToUpper();
                ListaRisposteDettaglioAttributo5 = new ObservableCollection<RisposteDettaglioAttributoFiltro>(App.Database.GetRisposteDettaglioAttributo(attributo5.IdRisposteDettaglioMacroAttributo, Audit.IdAudit, TipoAudit.IdTipoAudit));
            }

            // The static list decides whether a filter is active on entry, so the icon matches any
            // chips left from an earlier visit.
            ValoriSelezionati = App.ValoriSelezionatiListaLavori.Count > 0;
            if (ValoriSelezionati)
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroAcceso);
            }
            else
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroSpentoLight);
            }
            // The chips shown are a copy of the static selections as they stand now.
            ListaValoriSelezionati = new ObservableCollection<ValoriFiltroSelezionati>(App.ValoriSelezionatiListaLavori);
        }

        /// <summary>
        /// Loads this audit's details, narrowed by checklist and, when set, by category and answer,
        /// and builds the display text and the attachment list for each. The parameter
        /// ConstUsaAttributo4 chooses which database query supplies the rows. ListaDettagliFull is
        /// refreshed at the end, so it is the base for every later FiltraDettagli.
        /// </summary>
        public void GetDettagli()
        {
            // Any value other than true selects the Auditor query. Both queries take the same four
            // arguments.
            if (App.Database.GetParametroGlobale(Constants.ConstUsaAttributo4).ValoreParametroBool == true)
            {
                // Categoria?.IdCategoria and Domanda?.IdRispostaGuid pass null when the screen was
                // opened without a category or answer.
                ListaDettagli = new ObservableCollection<ViewListaLavori>(App.Database.GetListRisposteDettaglio(Audit.IdAudit, Checklist.IdCheckList, Categoria?.IdCategoria, Domanda?.IdRispostaGuid));
            }
            else
            {
                ListaDettagli = new ObservableCollection<ViewListaLavori>(App.Database.GetListRisposteDettaglioAuditor(Audit.IdAudit, Checklist.IdCheckList, Categoria?.IdCategoria, Domanda?.IdRispostaGuid));
            }
            // The rows are changed in place. TestoCompleto, DescAttr1, ListaAllegati,
            // ContaAllegati, ProcessoVisible and DettagliVisibile are all written here.
            foreach (ViewListaLavori dettaglio in ListaDettagli)
            {
                // Multi-field texts are stored joined with "|", and their labels are stored the
                // same way in PlaceholderTestoNc. The parts are paired by position, for example
                // "Area|Cause" with "A1|Wet" gives "<strong>Area</strong>: A1 -
                // <strong>Cause</strong>: Wet".
                if (dettaglio.NrCampiTestoNc > 1)
                {
                    // Labels are split with RemoveEmptyEntries, so empty labels are dropped. The
                    // values in the next line keep their empty parts, so labels and values are
                    // paired by their positions in these two arrays.
                    string[] ph = dettaglio.PlaceholderTestoNc?.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    // For example, "A1||Wet" splits into "A1", "" and "Wet", three slots with the
                    // middle one empty.
                    string[] ts = dettaglio.Testo.Split(new string[] { "|" }, StringSplitOptions.None);
                    // tss holds four slots, so a text with fewer parts than NrCampiTestoNc leaves
                    // the missing values null, and they interpolate as empty text. Empty parts keep
                    // their slot, and parts beyond four are ignored.
                    string[] tss = new string[4];
                    for (int i = 0; i < Math.Min(ts.Length, tss.Length); i++)
                    {
                        tss[i] = ts[i];
                    }
                    // Only counts of 2 to 4 reach a case here. A larger count hits default and
                    // leaves TestoCompleto as the query supplied it before the paragraph wrap.
                    switch (dettaglio.NrCampiTestoNc)
                    {
                        case 1:
                            dettaglio.TestoCompleto = $"<strong>{ph[0]}</strong>: {tss[0]}";
                            break;
                        case 2:
                            // With two fields, labels "Area|Cause" and text "A1|Wet" give
                            // "<strong>Area</strong>: A1 - <strong>Cause</strong>: Wet".
                            dettaglio.TestoCompleto = $"<strong>{ph[0]}</strong>: {tss[0]} - <strong>{ph[1]}</strong>: {tss[1]}";
                            break;
                        case 3:
                            dettaglio.TestoCompleto = $"<strong>{ph[0]}</strong>: {tss[0]} - <strong>{ph[1]}</strong>: {tss[1]} - <strong>{ph[2]}</strong>: {tss[2]}";
                            break;
                        case 4:
                            dettaglio.TestoCompleto = $"<strong>{ph[0]}</strong>: {tss[0]} - <strong>{ph[1]}</strong>: {tss[1]} - <strong>{ph[2]}</strong>: {tss[2]} - <strong>{ph[3]}</strong>: {tss[3]}";
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // A single-field text is used unchanged, with no label.
                    dettaglio.TestoCompleto = dettaglio.Testo;
                }
                // TestoCompleto is HTML, wrapped in a paragraph, and the attachment popups and
                // pages receive it as their title.
                dettaglio.TestoCompleto = $"<p>{dettaglio.TestoCompleto}</p>";
                // DescAttr1 may carry extra parts after "|||", and only the first part is kept for
                // display; an NC without attribute 1 has none.
                dettaglio.DescAttr1 = dettaglio.DescAttr1?.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                // Attachments are fetched for each row by audit, answer and detail guid, so the
                // number of queries grows with the number of rows.
                List<AuditAllegatiRisposta> listaAllegati = App.Database.GetListAllegatiRisposta(dettaglio.IdAudit, dettaglio.IdRispostaGuid, dettaglio.IdRispostaDettaglioGuid);
                foreach (AuditAllegatiRisposta attach in listaAllegati)
                {
                    // Each stored attachment is passed to GetImmagineAllegato, the same call
                    // ExecuteOpenAttachCommand makes after a download.
                    GetImmagineAllegato(attach);
                }
                // Evidence records are merged into the same attachment list, wrapped as
                // AuditAllegatiRisposta.
                foreach (AuditEvidenze evidenza in App.Database.GetListAuditEvidenze(dettaglio.IdAudit, dettaglio.IdRispostaGuid, dettaglio.IdRispostaDettaglioGuid))
                {
                    // Evidence entries are appended after the stored attachments, and they do not
                    // go through GetImmagineAllegato here.
                    listaAllegati.Add(new AuditAllegatiRisposta(evidenza));
                }
                if (dettaglio.IsMappata == true)
                {
                    // A mapping entry is added to the attachments with PKID -1 as a marker. The
                    // open and delete commands check for this marker to route to the mapping page
                    // or to clear the map fields, instead of treating it as a stored attachment.
                    // It goes at index 0, so it is always listed first, and it counts toward
                    // ContaAllegati.
                    listaAllegati.Insert(0, new AuditAllegatiRisposta { PKID = -1, NomeAllegato = AppResources.StringEditMappatura, TipoAllegato = "Mappa", IdRispostaDettaglioGuid = dettaglio.IdRispostaDettaglioGuid, Immagine = FunctionsHelper.SetImageString("icon_azioni_mappatura_dark.png") });
                    // The count is increased on the row object itself, so DettagliVisibile below
                    // sees the mapping entry.
                    dettaglio.ContaAllegati++;
                }
                // The merged list is copied into a new collection that the row's attachment
                // template binds to.
                dettaglio.ListaAllegati = new ObservableCollection<AuditAllegatiRisposta>(listaAllegati);

                // The process button is hidden when IdStatoNC is 3, even if the detail provides
                // for a process.
                dettaglio.ProcessoVisible = dettaglio.PrevedeProcesso && !(dettaglio.IdStatoNC == 3);
                // The details section is shown when attributes are visible or when the detail has
                // at least one attachment, counting the mapping entry.
                dettaglio.DettagliVisibile = AttributiVisibile || dettaglio.ContaAllegati > 0;
            }
            // A new collection holding the same row objects as ListaDettagli. Changes made to a
            // row later show in both lists.
            ListaDettagliFull = new ObservableCollection<ViewListaLavori>(ListaDettagli);
        }

        /// <summary>
        /// Rebuilds the visible list from ListaDettagliFull using App.ValoriSelezionatiListaLavori
        /// and SearchValue. Values within one filter group are OR-ed; groups are applied one after
        /// another, each narrowing the list built so far. With no selections the whole list passes
        /// through to the search step.
        /// </summary>
        public void FiltraDettagli()
        {
            // The OperationStarted and OperationFinished messages bracket the whole rebuild, so a
            // listener can show a busy state.
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            // Starts empty. When chips exist but select nothing, it stays empty, and the search
            // and sort steps then have no rows to work on.
            List<ViewListaLavori> dettagli = new List<ViewListaLavori>();

            if (App.ValoriSelezionatiListaLavori.Count == 0)
            {
                // With no chips every row is kept, and only the search below can narrow it.
                dettagli.AddRange(ListaDettagliFull);
            }
            else
            {
                // Seven buckets, one per filter group. They hold nullable ints so they can be
                // matched against the nullable ids on the rows.
                List<int?> listaFiltriValoriRisposta = new List<int?>();
                List<int?> listaFiltriStati = new List<int?>();
                List<int?> listaFiltriAttributi1 = new List<int?>();
                List<int?> listaFiltriAttributi2 = new List<int?>();
                List<int?> listaFiltriAttributi3 = new List<int?>();
                List<int?> listaFiltriAttributi4 = new List<int?>();
                List<int?> listaFiltriAttributi5 = new List<int?>();

                // Each chip is sorted into a bucket by its TargetType, and attribute chips are
                // further sorted by Ordine (1 to 5). A chip with any other Ordine matches no
                // bucket and has no effect.
                foreach (ValoriFiltroSelezionati filtro in App.ValoriSelezionatiListaLavori)
                {
                    // Each chip stores a plain int id, and it is widened to int? when added to a
                    // bucket.
                    int id = filtro.ID;
                    // The checks are independent ifs, but each chip has one TargetType, so it
                    // lands in at most one bucket.
                    if (filtro.TargetType == typeof(ValoriRisposta))
                    {
                        listaFiltriValoriRisposta.Add(id);
                    }
                    if (filtro.TargetType == typeof(StatiDomandeRisposteDettaglio))
                    {
                        listaFiltriStati.Add(id);
                    }
                    if (filtro.TargetType == typeof(RisposteDettaglioAttributo))
                    {
                        if (filtro.Ordine == 1)
                        {
                            listaFiltriAttributi1.Add(id);
                        }
                        if (filtro.Ordine == 2)
                        {
                            listaFiltriAttributi2.Add(id);
                        }
                        if (filtro.Ordine == 3)
                        {
                            listaFiltriAttributi3.Add(id);
                        }
                        if (filtro.Ordine == 4)
                        {
                            listaFiltriAttributi4.Add(id);
                        }
                        if (filtro.Ordine == 5)
                        {
                            listaFiltriAttributi5.Add(id);
                        } 
                    }
                }

                // The first group with selections fills the empty list from ListaDettagliFull;
                // each later group narrows that result, even when it is empty.
                int gruppiApplicati = 0;
                // The post-increment tests the old count. For example, with a response-value chip
                // for 2 and an attribute 1 chip for 7, the first group sees 0 and copies rows
                // whose StatoDomanda is 2. The counter becomes 1, so the attribute group narrows
                // those rows to IdRisposteDettaglioAttributo1 equal to 7.
                if (listaFiltriValoriRisposta.Count > 0)
                {
                    if (gruppiApplicati++ > 0)
                    {
                        // Response-value chips are matched against the row's StatoDomanda.
                        dettagli = dettagli.Where(w => listaFiltriValoriRisposta.Contains(w.StatoDomanda)).ToList();
                    }
                    else
                    {
                        dettagli.AddRange(ListaDettagliFull.Where(w => listaFiltriValoriRisposta.Contains(w.StatoDomanda)).ToList());
                    }
                }

                // NC-state chips are matched against the row's IdStatoNC.
                if (listaFiltriStati.Count > 0)
                {
                    if (gruppiApplicati++ > 0)
                    {
                        dettagli = dettagli.Where(w => listaFiltriStati.Contains(w.IdStatoNC)).ToList();
                    }
                    else
                    {
                        dettagli.AddRange(ListaDettagliFull.Where(w => listaFiltriStati.Contains(w.IdStatoNC)).ToList());
                    }
                }

                // Attribute chips with Ordine 1 are matched against IdRisposteDettaglioAttributo1,
                // and the same pattern holds for Ordine 2 to 5.
                if (listaFiltriAttributi1.Count > 0)
                {
                    if (gruppiApplicati++ > 0)
                    {
                        dettagli = dettagli.Where(w => listaFiltriAttributi1.Contains(w.IdRisposteDettaglioAttributo1)).ToList();
                    }
                    else
                    {
                        dettagli.AddRange(ListaDettagliFull.Where(w => listaFiltriAttributi1.Contains(w.IdRisposteDettaglioAttributo1)).ToList());
                    }
                }

                if (listaFiltriAttributi2.Count > 0)
                {
                    if (gruppiApplicati++ > 0)
                    {
                        dettagli = dettagli.Where(w => listaFiltriAttributi2.Contains(w.IdRisposteDettaglioAttributo2)).ToList();
                    }
                    else
                    {
                        dettagli.AddRange(ListaDettagliFull.Where(w => listaFiltriAttributi2.Contains(w.IdRisposteDettaglioAttributo2)).ToList());
                    }
                }

                if (listaFiltriAttributi3.Count > 0)
                {
                    if (gruppiApplicati++ > 0)
                    {
                        dettagli = dettagli.Where(w => listaFiltriAttributi3.Contains(w.IdRisposteDettaglioAttributo3)).ToList();
                    }
                    else
                    {
                        dettagli.AddRange(ListaDettagliFull.Where(w => listaFiltriAttributi3.Contains(w.IdRisposteDettaglioAttributo3)).ToList());
                    }
                }

                if (listaFiltriAttributi4.Count > 0)
                {
                    if (gruppiApplicati++ > 0)
                    {
                        dettagli = dettagli.Where(w => listaFiltriAttributi4.Contains(w.IdRisposteDettaglioAttributo4)).ToList();
                    }
                    else
                    {
                        dettagli.AddRange(ListaDettagliFull.Where(w => listaFiltriAttributi4.Contains(w.IdRisposteDettaglioAttributo4)).ToList());
                    }
                }

                if (listaFiltriAttributi5.Count > 0)
                {
                    if (gruppiApplicati++ > 0)
                    {
                        dettagli = dettagli.Where(w => listaFiltriAttributi5.Contains(w.IdRisposteDettaglioAttributo5)).ToList();
                    }
                    else
                    {
                        dettagli.AddRange(ListaDettagliFull.Where(w => listaFiltriAttributi5.Contains(w.IdRisposteDettaglioAttributo5)).ToList());
                    }
                }
            }

            // The search is case-insensitive on the texts. The ids are compared through ToString,
            // so only their digits can match.
            if (!string.IsNullOrEmpty(SearchValue))
            {
                // The first clause calls ToLower on Testo before any null test. The later Testo
                // clause repeats the same check behind a null guard.
                dettagli = dettagli.Where(w => w.Testo.ToLower().Contains(SearchValue.ToLower()) ||
                                          w.TestoDomanda != null && w.TestoDomanda.ToLower().Contains(SearchValue.ToLower()) ||
                                          w.Testo != null && w.Testo.ToLower().Contains(SearchValue.ToLower()) ||
                                          w.PKIDBackEnd != null && w.PKIDBackEnd.ToString().Contains(SearchValue.ToLower()) ||
                                          w.PKIDOrigine != null && w.PKIDOrigine.ToString().Contains(SearchValue.ToLower())).ToList();
            }

            // Sorting runs before Distinct, so the list shows by Ordine, then question text,
            // creation date and answer text, and Distinct collapses repeated references picked up
            // across filters.
            dettagli = dettagli.OrderBy(o => o.Ordine).ThenBy(t => t.TestoDomanda).ThenBy(t => t.DataCreazione).ThenBy(t => t.Testo).Distinct().ToList();
            // The shown list is replaced as a whole, which updates bindings to ListaDettagli.
            ListaDettagli = new ObservableCollection<ViewListaLavori>(dettagli);
            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// Rebuilds the static selection list from the IsSelected flags of every option list, so
        /// those flags are the source of truth. Clearing it first avoids duplicate chips. Response
        /// values and NC states use Ordine 0, while attribute chips carry the option's own Ordine,
        /// which FiltraDettagli uses to pick the attribute bucket.
        /// </summary>
        private void RecollectValoriSelezionati()
        {
            // Clearing the static list affects every screen that reads
            // App.ValoriSelezionatiListaLavori.
            App.ValoriSelezionatiListaLavori.Clear();

            // ToList takes a snapshot of the selected items before the loop adds to the static
            // list.
            foreach (ValoriRisposta v in ListaValoriRisposte.Where(w => w.IsSelected == true).ToList())
            {
                // The chip ID is the response value code, which FiltraDettagli compares with each
                // row's StatoDomanda.
                App.ValoriSelezionatiListaLavori.Add(new ValoriFiltroSelezionati { ID = v.CodValoreRisposta, Nome = v.DescValoreRisposta, TargetType = typeof(ValoriRisposta), NomeFiltro = AppResources.LabelFilterStato + ": " + v.DescValoreRisposta, Ordine = 0 });
            }

            foreach (StatiDomandeRisposteDettaglio s in ListaStatiNC.Where(w => w.IsSelected == true).ToList())
            {
                // The chip ID is the NC state id, which FiltraDettagli compares with each row's
                // IdStatoNC.
                App.ValoriSelezionatiListaLavori.Add(new ValoriFiltroSelezionati { ID = s.IdStatoNC, Nome = s.DescStatoNC, TargetType = typeof(StatiDomandeRisposteDettaglio), NomeFiltro = AppResources.LabelFilterStatoNC + ": " + s.DescStatoNC, Ordine = 0 });
            }

            foreach (RisposteDettaglioAttributoFiltro a in ListaRisposteDettaglioAttributo1.Where(w => w.IsSelected == true).ToList())
            {
                // The bucket is chosen by a.Ordine, not by which of the five lists the option came
                // from. The label prefix is the upper-cased attribute title.
                App.ValoriSelezionatiListaLavori.Add(new ValoriFiltroSelezionati { ID = a.IdRisposteDettaglioAttributo, Nome = a.DescRisposteDettaglioAttributo, TargetType = typeof(RisposteDettaglioAttributo), NomeFiltro = TestoFilterAttributo1 + ": " + a.DescRisposteDettaglioAttributo, Ordine = a.Ordine });
            }

            foreach (RisposteDettaglioAttributoFiltro a in ListaRisposteDettaglioAttributo2.Where(w => w.IsSelected == true).ToList())
            {
                App.ValoriSelezionatiListaLavori.Add(new ValoriFiltroSelezionati { ID = a.IdRisposteDettaglioAttributo, Nome = a.DescRisposteDettaglioAttributo, TargetType = typeof(RisposteDettaglioAttributo), NomeFiltro = TestoFilterAttributo2 + ": " + a.DescRisposteDettaglioAttributo, Ordine = a.Ordine });
            }

            foreach (RisposteDettaglioAttributoFiltro a in ListaRisposteDettaglioAttributo3.Where(w => w.IsSelected == true).ToList())
            {
                App.ValoriSelezionatiListaLavori.Add(new ValoriFiltroSelezionati { ID = a.IdRisposteDettaglioAttributo, Nome = a.DescRisposteDettaglioAttributo, TargetType = typeof(RisposteDettaglioAttributo), NomeFiltro = TestoFilterAttributo3 + ": " + a.DescRisposteDettaglioAttributo, Ordine = a.Ordine });
            }

            foreach (RisposteDettaglioAttributoFiltro a in ListaRisposteDettaglioAttributo4.Where(w => w.IsSelected == true).ToList())
            {
                App.ValoriSelezionatiListaLavori.Add(new ValoriFiltroSelezionati { ID = a.IdRisposteDettaglioAttributo, Nome = a.DescRisposteDettaglioAttributo, TargetType = typeof(RisposteDettaglioAttributo), NomeFiltro = TestoFilterAttributo4 + ": " + a.DescRisposteDettaglioAttributo, Ordine = a.Ordine });
            }

            foreach (RisposteDettaglioAttributoFiltro a in ListaRisposteDettaglioAttributo5.Where(w => w.IsSelected == true).ToList())
            {
                App.ValoriSelezionatiListaLavori.Add(new ValoriFiltroSelezionati { ID = a.IdRisposteDettaglioAttributo, Nome = a.DescRisposteDettaglioAttributo, TargetType = typeof(RisposteDettaglioAttributo), NomeFiltro = TestoFilterAttributo5 + ": " + a.DescRisposteDettaglioAttributo, Ordine = a.Ordine });
            }

            // The per-group flags drive the filter highlights, and the icon shows the on or off
            // state of the filter as a whole.
            ValoriSelezionati = App.ValoriSelezionatiListaLavori.Count > 0;
            // The response-value and NC-state flags are read from the static list, while the
            // attribute flags are read from the option lists. Both sources hold the same
            // selections at this point.
            FiltroStato = App.ValoriSelezionatiListaLavori.Where(w => w.TargetType == typeof(ValoriRisposta)).Count() > 0;
            FiltroStatiNc = App.ValoriSelezionatiListaLavori.Where(w => w.TargetType == typeof(StatiDomandeRisposteDettaglio)).Count() > 0;
            FiltroAttributo1 = ListaRisposteDettaglioAttributo1.Where(w => w.IsSelected == true).Count() > 0;
            FiltroAttributo2 = ListaRisposteDettaglioAttributo2.Where(w => w.IsSelected == true).Count() > 0;
            FiltroAttributo3 = ListaRisposteDettaglioAttributo3.Where(w => w.IsSelected == true).Count() > 0;
            FiltroAttributo4 = ListaRisposteDettaglioAttributo4.Where(w => w.IsSelected == true).Count() > 0;
            FiltroAttributo5 = ListaRisposteDettaglioAttributo5.Where(w => w.IsSelected == true).Count() > 0;
            // The icon is chosen the same way as in GetFiltersData.
            if (ValoriSelezionati)
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroAcceso);
            }
            else
            {
                ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroSpentoLight);
            }
            // The bound chip list is replaced with a copy, so the chips shown match the static
            // list just built.
            ListaValoriSelezionati = new ObservableCollection<ValoriFiltroSelezionati>(App.ValoriSelezionatiListaLavori);
        }

        /// <summary>
        /// Builds the navigation parameter for the selected detail. When the screen was opened
        /// without an answer or a category, they are looked up from the detail, so the target page
        /// always gets the most specific context available. With no selection, Dettaglio is an
        /// array holding one null.
        /// </summary>
        NavigationParameterModel GeneraParametro()
        {
            // Locals are used so that a looked-up answer or category goes only into the parameter
            // and does not overwrite the screen's own Domanda and Categoria.
            AuditDomandeRisposte domanda = Domanda;
            AuditCategorie categoria = Categoria;
            // The selected ViewListaLavori is stored as an AuditRisposteDettaglio in the
            // parameter.
            AuditRisposteDettaglio dettaglio = DettaglioSelezionato;
            if (DettaglioSelezionato != null)
            {
                if (domanda == null)
                {
                    // The answer is resolved from the selected row's IdRispostaGuid within this
                    // audit.
                    domanda = App.Database.GetAuditDomandaByIdRisposta(Audit.IdAudit, DettaglioSelezionato.IdRispostaGuid);
                }
                // A category is looked up only when an answer was found, because its IdCategoria
                // is the key.
                if (domanda != null && categoria == null)
                {
                    categoria = App.Database.GetAuditCategoriaById(Audit.IdAudit, Checklist.IdCheckList, domanda.IdCategoria);
                }
            }
            NavigationParameterModel param = new NavigationParameterModel
            {
                Audit = Audit,
                Checklist = Checklist,
                Categoria = categoria,
                Domanda = domanda,
                Dettaglio = new[] { dettaglio },
                NavigationFrom = NavigationFrom.ListaLavori
            };
            // The index is taken from ListaDettagli, which holds the filtered view, so it only
            // matches positions in the list as currently shown.
            App.IndexDettaglio = (DettaglioSelezionato != null) ? ListaDettagli.IndexOf(DettaglioSelezionato) : 0;
            return param;
        }

        /// <summary>
        /// Builds the attachment buttons from the visibility flags. The photo flag adds three
        /// buttons, for photo without edit, photo and gallery. Mapping is offered even when general
        /// attachments are hidden.
        /// </summary>
        void GeneraBottoniAllegati()
        {
            // Buttons are added in a fixed order, which is the order they appear in
            // AllegatiDisponibili.
            List<BottoneDomanda> listaBottoniDisponibili = new List<BottoneDomanda>();
            // The outer flag gates every button except the mapping button below.
            if (AggiungiAllegatoVisible)
            {
                if (AggiungiAllegatoFSNCVisible)
                {
                    // IsButtonEnabled copies IsEnabled as it is now. A later change of IsEnabled
                    // does not reach these buttons unless this method runs again.
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachFsCommand, TestoBottone = AppResources.StringAddFileSystem, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_caricaAllegato_dark.png") });
                }
                if (AggiungiAllegatoBarcodeNCVisible)
                {
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachBarcodeCommand, TestoBottone = AppResources.StringAddBarcode, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_caricaAllegato_dark.png") });
                }
                if (AggiungiAllegatoFotoNCVisible)
                {
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachPhotoNoEditCommand, TestoBottone = "Foto", ButtonImage = FunctionsHelper.SetImageString("icon_azioni_fotoEdit_dark.png") });
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachPhotoCommand, TestoBottone = AppResources.StringAddPhoto, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_fotoEdit_dark.png") });
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddGalleryCommand, TestoBottone = AppResources.StringAddGallery, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_gallery_dark.png") });
                }
                if (AggiungiAllegatoDisegnoNCVisible)
                {
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachDrawingCommand, TestoBottone = AppResources.StringAddDrawing, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_disegno_dark.png") });
                }
                if (AggiungiAllegatoVideoNCVisible)
                {
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachVideoCommand, TestoBottone = AppResources.StringAddVideo, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_video_dark.png") });
                }
                if (AggiungiAllegatoAudioNCVisible)
                {
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachAudioCommand, TestoBottone = AppResources.StringAddAudio, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_audio_dark.png") });
                }
                if (AggiungiAllegatoEvidenzaNCVisible)
                {
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachEvidenzaCommand, TestoBottone = AppResources.StringAddEvidenza, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_evidenze_dark.png") });
                }
                if (AggiungiAllegatoTabellaNCVisible)
                {
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachTabellaCommand, TestoBottone = AppResources.StringAddTable, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_tabelle_dark.png") });
                }
                if (AggiungiAllegatoDocumentiNCVisible)
                {
                    listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachDocumentiCommand, TestoBottone = AppResources.StringAddDocs, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_documenti_dark.png") });
                }
            }
            if (AggiungiAllegatoMappaVisible)
            {
                listaBottoniDisponibili.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachMappaCommand, TestoBottone = AppResources.StringAddMaps, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_mappatura_dark.png") });
            }
            // The whole button collection is replaced, so the bound list refreshes once.
            AllegatiDisponibili = new ObservableCollection<BottoneDomanda>(listaBottoniDisponibili);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the combined chip and text filter, then tells listeners that the search UI can
        /// close.
        /// </summary>
        private void ExecuteSearchCommand()
        {
            FiltraDettagli();
            MessagingCenter.Send(this, Messages.ClosedSearchMessage.ToString());
        }

        /// <summary>
        /// item is the filter title that was tapped. Exactly one list is shown, the one whose label
        /// or attribute title equals it. Two attributes with the same title would both show.
        /// </summary>
        private void ExecuteOpenFiltersCommand(string item)
        {
            // Opens the filter panel and hides the lists that belong to other filter screens.
            IsOpenFiltersList = true;
            IsVisibleListTipiAudit = false;
            IsVisibleListSoggetti = false;
            IsVisibleListMotivazioni = false;
            // String.Equals is ordinal and case-sensitive, so item has to match the resource label
            // or the upper-cased title exactly.
            IsVisibleListaValoriRisposte = item.Equals(AppResources.LabelFilterStato);
            IsVisibleListaStatiNC = item.Equals(AppResources.LabelFilterStatoNC);

            IsVisibleRisposteDettaglioAttributo1 = item.Equals(TestoFilterAttributo1);
            IsVisibleRisposteDettaglioAttributo2 = item.Equals(TestoFilterAttributo2);
            IsVisibleRisposteDettaglioAttributo3 = item.Equals(TestoFilterAttributo3);
            IsVisibleRisposteDettaglioAttributo4 = item.Equals(TestoFilterAttributo4);
            IsVisibleRisposteDettaglioAttributo5 = item.Equals(TestoFilterAttributo5);

            // The tapped title is shown in title case as the panel heading.
            LabelFilter = item.ToTitleCase();
        }

        /// <summary>
        /// Codes starting with "R" reset one group: RS for response values, RSN for NC states, RA1
        /// to RA5 for attributes. ALL resets every group. Any other code changes nothing, but the
        /// chips are still rebuilt and the filter reapplied.
        /// </summary>
        private void ExecuteToggleFilterListCommand(string s)
        {
            // The reset codes all begin with "R", and each one clears only the items that are
            // currently selected in its list.
            if (s.StartsWith("R"))
            {
                if (s.Equals("RS"))
                {
                    foreach (ValoriRisposta v in ListaValoriRisposte.Where(w => w.IsSelected == true).ToList())
                    {
                        v.IsSelected = false;
                    }
                }
                if (s.Equals("RSN"))
                {
                    foreach (StatiDomandeRisposteDettaglio v in ListaStatiNC.Where(w => w.IsSelected == true).ToList())
                    {
                        v.IsSelected = false;
                    }
                }
                if (s.Equals("RA1"))
                {
                    foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo1.Where(w => w.IsSelected == true).ToList())
                    {
                        v.IsSelected = false;
                    }
                }
                if (s.Equals("RA2"))
                {
                    foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo2.Where(w => w.IsSelected == true).ToList())
                    {
                        v.IsSelected = false;
                    }
                }
                if (s.Equals("RA3"))
                {
                    foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo3.Where(w => w.IsSelected == true).ToList())
                    {
                        v.IsSelected = false;
                    }
                }
                if (s.Equals("RA4"))
                {
                    foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo4.Where(w => w.IsSelected == true).ToList())
                    {
                        v.IsSelected = false;
                    }
                }
                if (s.Equals("RA5"))
                {
                    foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo5.Where(w => w.IsSelected == true).ToList())
                    {
                        v.IsSelected = false;
                    }
                }
            }

            // ALL does not start with "R", so it is checked separately. It clears the selections
            // in all seven option lists.
            if (s.Equals("ALL"))
            {
                foreach (ValoriRisposta v in ListaValoriRisposte.Where(w => w.IsSelected == true).ToList())
                {
                    v.IsSelected = false;
                }
                foreach (StatiDomandeRisposteDettaglio v in ListaStatiNC.Where(w => w.IsSelected == true).ToList())
                {
                    v.IsSelected = false;
                }
                foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo1.Where(w => w.IsSelected == true).ToList())
                {
                    v.IsSelected = false;
                }
                foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo2.Where(w => w.IsSelected == true).ToList())
                {
                    v.IsSelected = false;
                }
                foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo3.Where(w => w.IsSelected == true).ToList())
                {
                    v.IsSelected = false;
                }
                foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo4.Where(w => w.IsSelected == true).ToList())
                {
                    v.IsSelected = false;
                }
                foreach (RisposteDettaglioAttributoFiltro v in ListaRisposteDettaglioAttributo5.Where(w => w.IsSelected == true).ToList())
                {
                    v.IsSelected = false;
                }
            }
            // The static chips are rebuilt from the flags, the list is filtered again, and then
            // the panel closes.
            RecollectValoriSelezionati();
            FiltraDettagli();
            IsOpenFiltersList = false;
            // The code that was received is passed along with the close message.
            MessagingCenter.Send(this, Messages.ClosedFilterMessage.ToString(), s);
        }

        /// <summary>
        /// The chip's ID and Ordine locate the option that the chip was built from, which is then
        /// deselected. The selections are then rebuilt, and the list is filtered again.
        /// </summary>
        private async Task ExecuteRemoveChipCommand(object obj)
        {
            // The log call is awaited before any selection changes.
            await FunctionsHelper.Log("ExecuteRemoveChipCommand", string.Empty, true);
            // The remembered position is reset, because the filtered list changes.
            App.IndexDettaglio = 0;
            if (obj is ValoriFiltroSelezionati itemToRemove)
            {
                // A response-value chip is matched to its option by CodValoreRisposta, the same
                // field RecollectValoriSelezionati put into ID.
                if (itemToRemove.TargetType == typeof(ValoriRisposta))
                {
                    ValoriRisposta vr = ListaValoriRisposte.Where(w => w.CodValoreRisposta == itemToRemove.ID).FirstOrDefault();
                    vr.IsSelected = false;
                }
                // An NC-state chip is matched by IdStatoNC.
                if (itemToRemove.TargetType == typeof(StatiDomandeRisposteDettaglio))
                {
                    StatiDomandeRisposteDettaglio sd = ListaStatiNC.Where(w => w.IdStatoNC == itemToRemove.ID).FirstOrDefault();
                    sd.IsSelected = false;
                }
                // An attribute chip is routed to one of the five lists by its Ordine and matched
                // there by IdRisposteDettaglioAttributo.
                if (itemToRemove.TargetType == typeof(RisposteDettaglioAttributo))
                {
                    if (itemToRemove.Ordine == 1)
                    {
                        RisposteDettaglioAttributoFiltro vr = ListaRisposteDettaglioAttributo1.Where(w => w.IdRisposteDettaglioAttributo == itemToRemove.ID).FirstOrDefault();
                        vr.IsSelected = false;
                    }
                    if (itemToRemove.Ordine == 2)
                    {
                        RisposteDettaglioAttributoFiltro vr = ListaRisposteDettaglioAttributo2.Where(w => w.IdRisposteDettaglioAttributo == itemToRemove.ID).FirstOrDefault();
                        vr.IsSelected = false;
                    }
                    if (itemToRemove.Ordine == 3)
                    {
                        RisposteDettaglioAttributoFiltro vr = ListaRisposteDettaglioAttributo3.Where(w => w.IdRisposteDettaglioAttributo == itemToRemove.ID).FirstOrDefault();
                        vr.IsSelected = false;
                    }
                    if (itemToRemove.Ordine == 4)
                    {
                        RisposteDettaglioAttributoFiltro vr = ListaRisposteDettaglioAttributo4.Where(w => w.IdRisposteDettaglioAttributo == itemToRemove.ID).FirstOrDefault();
                        vr.IsSelected = false;
                    }
                    if (itemToRemove.Ordine == 5)
                    {
                        RisposteDettaglioAttributoFiltro vr = ListaRisposteDettaglioAttributo5.Where(w => w.IdRisposteDettaglioAttributo == itemToRemove.ID).FirstOrDefault();
                        vr.IsSelected = false;
                    }
                }
            }
            // Rebuilding from the flags, rather than removing the one chip, keeps the static list,
            // the chips and the group highlights in step.
            RecollectValoriSelezionati();
            FiltraDettagli();
        }

        /// <summary>
        /// After syncing, the filter options, the details and the filtered view are all reloaded in
        /// that order. FiltraDettagli needs the fresh ListaDettagliFull from GetDettagli.
        /// </summary>
        private async Task ExecuteSyncCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteSyncCommand", string.Empty, true);
            // SyncDB(false) is handed to ToggleSync as a delegate, and it is awaited before any
            // reload.
            await ToggleSync(() => SyncDB(false));
            // The filter data is reloaded before the details, and the chips are restored from the
            // static list.
            GetFiltersData();
            GetDettagli();
            FiltraDettagli();
            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// Only a Guid opens a detail. The value of TipoAudit.TipoInserimentoNC chooses which
        /// detail page is the target, and anything other than 2, 3 or 4 uses DettaglioPage.
        /// </summary>
        private async Task ExecuteNavigateCommand(object id)
        {
            // Any argument that is not a Guid is ignored without a message.
            if (id != null && id is Guid parmId)
            {
                MessagingCenter.Send(this, Messages.OperationStarted.ToString());
                await FunctionsHelper.Log("ExecuteNavigateCommand", parmId.ToString(), true);
                // The row is looked up in the shown list, so only a visible row can be selected.
                DettaglioSelezionato = ListaDettagli.Where(w => w.IdRispostaDettaglioGuid == parmId).FirstOrDefault();
                App.IndexDettaglio = (DettaglioSelezionato != null) ? ListaDettagli.IndexOf(DettaglioSelezionato) : 0;
                // GeneraParametro also writes App.IndexDettaglio, to the same position computed
                // just above.
                NavigationParameterModel navigationParameter = GeneraParametro();
                switch (TipoAudit.TipoInserimentoNC)
                {
                    case 2:
                        navigationParameter.TargetType = typeof(DettaglioConEvidenzaPage);
                        break;
                    case 3:
                    case 4:
                        navigationParameter.TargetType = typeof(DettaglioCodificatoPage);
                        break;
                    default:
                        navigationParameter.TargetType = typeof(DettaglioPage);
                        break;
                }
                // The page is opened by whoever handles the AddNC message, with TargetType telling
                // it which page to build.
                MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AddNC.ToString(), navigationParameter);
            }
        }

        private async Task ExecuteListaAllegatiCommand(Guid id)
        {
            await FunctionsHelper.Log("ExecuteListaAllegatiCommand", id.ToString(), true);
            // Any popup that is open is closed before the attachment list popup is pushed, so the
            // popups do not stack.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }
            // The detail is taken from the shown list by its guid, and its HTML TestoCompleto
            // becomes the popup title.
            DettaglioSelezionato = ListaDettagli.Where(w => w.IdRispostaDettaglioGuid == id).FirstOrDefault();
            App.IndexDettaglio = (DettaglioSelezionato != null) ? ListaDettagli.IndexOf(DettaglioSelezionato) : 0;
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            // The popup receives the navigation parameter with the selected detail and its
            // resolved answer and category.
            PopupListaAllegatiPage popupPage = new PopupListaAllegatiPage(navigationParameter);
            await PopupNavigation.Instance.PushAsync(popupPage);
        }

        private async Task ExecuteAggiungiAllegatoCommand(Guid id)
        {
            await FunctionsHelper.Log("ExecuteAggiungiAllegatoCommand", id.ToString(), true);
            // The open popup is closed before the add-attachment request is sent.
            await PopupNavigation.Instance.PopAsync();
            DettaglioSelezionato = ListaDettagli.Where(w => w.IdRispostaDettaglioGuid == id).FirstOrDefault();
            App.IndexDettaglio = (DettaglioSelezionato != null) ? ListaDettagli.IndexOf(DettaglioSelezionato) : 0;
            // The selected row is sent as the message argument, so the handler receives it
            // directly.
            MessagingCenter.Send(this, QuestionMessages.AggiungiAllegato.ToString(), DettaglioSelezionato);
        }

        /// <summary>
        /// The popup is closed before the mapping page opens. The command relies on
        /// DettaglioSelezionato having been set earlier, because the id is not used to select the
        /// detail.
        /// </summary>
        private async Task ExecuteGoToMappaCommand(Guid id)
        {
            await FunctionsHelper.Log("ExecuteGoToMappaCommand", id.ToString(), true);
            await PopupNavigation.Instance.PopAsync();
            // Execute starts the async mapping command and does not wait for it to finish.
            AddAttachMappaCommand.Execute(null);
        }

        /// <summary>
        /// The file is saved under the given answer, or under the selected detail's answer when the
        /// screen has none. The audit state and the signatures are updated only when at least one
        /// file was saved.
        /// </summary>
        private async Task ExecuteAddAttachFsCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachFsCommand", string.Empty, true);
            // Without a screen answer, the answer is looked up from the selected row, so
            // DettaglioSelezionato has to be set.
            AuditDomandeRisposte domanda = Domanda;
            if (domanda == null)
            {
                domanda = App.Database.GetAuditDomandaByIdRisposta(Audit.IdAudit, DettaglioSelezionato.IdRispostaGuid);
            }
            // The file is attached to the selected detail, which is passed in a one-element array.
            int result = await AttachHelper.SaveFileFromFilesystem(Audit.IdAudit, domanda.IdRispostaGuid, new[] { DettaglioSelezionato });
            if (result > 0)
            {
                await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                // The signatures of the selected row's answer are updated with false after the
                // audit state is set to Lavorazione.
                await App.Database.UpdateSignaturesAsync(DettaglioSelezionato.IdRispostaGuid, false);
            }
            // The position is recorded after saving, from the row's place in the shown list.
            App.IndexDettaglio = (DettaglioSelezionato != null) ? ListaDettagli.IndexOf(DettaglioSelezionato) : 0;
            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        private async Task ExecuteAddAttachBarcodeCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachBarcodeCommand", string.Empty, true);
            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        private async Task ExecuteAddAttachMappaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachMappaCommand", string.Empty, true);
            // The mapping page receives the full context from GeneraParametro and the detail's
            // HTML text as its title.
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.TargetType = typeof(AddMappaturaPage);
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            // The AttachMappa handler opens AddMappaturaPage from this parameter.
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachMappa.ToString(), navigationParameter);
        }

        private async Task ExecuteAddAttachDocumentiCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachDocumentiCommand", string.Empty, true);
            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        private async Task ExecuteAddAttachTabellaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachTabellaCommand", string.Empty, true);
            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        private async Task ExecuteAddAttachEvidenzaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachEvidenzaCommand", string.Empty, true);
            // No Evidenza is put on the parameter here, unlike the open path in
            // ExecuteOpenAttachCommand, which passes the stored record.
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.TargetType = typeof(AddEvidenzaPage);
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachEvidenza.ToString(), navigationParameter);
        }

        private async Task ExecuteAddAttachAudioCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachAudioCommand", string.Empty, true);
            // Audio and video each have their own page type and message. Otherwise they are built
            // in the same way as the evidence request.
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.TargetType = typeof(AddAudioPage);
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachAudio.ToString(), navigationParameter);
        }

        private async Task ExecuteAddAttachVideoCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachVideoCommand", string.Empty, true);
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.TargetType = typeof(AddVideoPage);
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachVideo.ToString(), navigationParameter);
        }

        /// <summary>
        /// The drawing, photo, photo-without-edit and gallery commands all target AddPhotoPage
        /// through the AttachPhoto message, and only the flags set on the parameter tell them
        /// apart.
        /// </summary>
        private async Task ExecuteAddAttachDrawingCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachDrawingCommand", string.Empty, true);
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.TargetType = typeof(AddPhotoPage);
            // Drawing is the only flag set here, while the photo commands set Photo and the
            // gallery command sets Gallery.
            navigationParameter.Drawing = true;
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachPhoto.ToString(), navigationParameter);
        }

        private async Task ExecuteAddAttachPhotoCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachPhotoCommand", string.Empty, true);
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.TargetType = typeof(AddPhotoPage);
            navigationParameter.Photo = true;
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachPhoto.ToString(), navigationParameter);
        }

        private async Task ExecuteAddAttachPhotoNoEditCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachPhotoCommand", string.Empty, true);
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.TargetType = typeof(AddPhotoPage);
            navigationParameter.Photo = true;
            // Photo together with HideEdit gives the variant that the "Foto" button starts.
            navigationParameter.HideEdit = true;
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachPhoto.ToString(), navigationParameter);
        }

        private async Task ExecuteAddGalleryCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddGalleryCommand", string.Empty, true);
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.TargetType = typeof(AddPhotoPage);
            navigationParameter.Gallery = true;
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachPhoto.ToString(), navigationParameter);
        }

        /// <summary>
        /// Going on to completion goes through CheckCompletaENaviga, which receives the audit id
        /// along with the target page.
        /// </summary>
        private async Task ExecuteCompletaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            // The parameter comes from the current selection, which can be null, and its target is
            // CompletaAuditPage.
            NavigationParameterModel navigationParameter = GeneraParametro();
            navigationParameter.TargetType = typeof(CompletaAuditPage);
            await CheckCompletaENaviga(Audit.IdAudit, navigationParameter);
        }

        private async Task ExecuteOpenAttachCommand(Guid id)
        {
            await FunctionsHelper.Log("ExecuteOpenAttachCommand", id.ToString(), true);
            // The attachment is found by flattening the attachment lists of the shown rows, so
            // only attachments of visible rows can be opened.
            AuditAllegatiRisposta allegato = ListaDettagli.SelectMany(s => s.ListaAllegati).Where(w => w.IdAllegatoGuid == id).FirstOrDefault();
            if (allegato != null)
            {
                // PKID -1 marks the mapping entry added in GetDettagli. It has no file or record
                // of its own, so opening it goes to the mapping page.
                if (allegato.PKID == -1)
                {
                    DettaglioSelezionato = ListaDettagli.Where(w => w.IdRispostaDettaglioGuid == allegato.IdRispostaDettaglioGuid).FirstOrDefault();
                    App.IndexDettaglio = (DettaglioSelezionato != null) ? ListaDettagli.IndexOf(DettaglioSelezionato) : 0;
                    AddAttachMappaCommand.Execute(null);
                }
                else
                {
                    // The owning row is selected by the attachment's detail guid, so later
                    // navigation carries that row's context.
                    DettaglioSelezionato = ListaDettagli.Where(w => w.IdRispostaDettaglioGuid == allegato.IdRispostaDettaglioGuid).FirstOrDefault();
                    App.IndexDettaglio = (DettaglioSelezionato != null) ? ListaDettagli.IndexOf(DettaglioSelezionato) : 0;
                    // The type is compared to the literal "Evidenza", the value used for evidence
                    // entries merged into the attachment list.
                    if (allegato.TipoAllegato == "Evidenza")
                    {
                        // For an evidence entry, IdAllegatoGuid is passed as the evidence id to
                        // fetch the stored record. Nothing happens when no record is found.
                        AuditEvidenze evidenza = App.Database.GetAuditEvidenzeFromIdEvidenza(allegato.IdAudit, allegato.IdAllegatoGuid);
                        if (evidenza != null)
                        {
                            NavigationParameterModel navigationParameter = GeneraParametro();
                            navigationParameter.TargetType = typeof(AddEvidenzaPage);
                            navigationParameter.Evidenza = evidenza;
                            navigationParameter.Titolo = DettaglioSelezionato.Testo;
                            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachEvidenza.ToString(), navigationParameter);
                        }
                    }
                    else
                    {
                        // An attachment with no path is left alone.
                        if (!String.IsNullOrEmpty(allegato.PathAllegato))
                        {
                            // A file that has not been downloaded can only be fetched while the
                            // device is connected. Otherwise the tap does nothing.
                            if (!allegato.Scaricato && !Settings.IsDeviceConnected)
                            {
                                return;
                            }
                            // The first tap downloads the file and refreshes its icon. The viewer
                            // opens only on a tap where Scaricato is already true.
                            if (!allegato.Scaricato)
                            {
                                // The path is replaced with the value returned by the download,
                                // and the icon is refreshed for the new state.
                                allegato.PathAllegato = await FunctionsHelper.DownloadFile(allegato);
                                GetImmagineAllegato(allegato);
                            }
                            else
                            {
                                // The file is opened by the platform service registered for
                                // IDocumentViewer.
                                DependencyService.Get<Interfaces.IDocumentViewer>().ShowDocumentFile(allegato.PathAllegato);
                            }
                        }
                    }
                }
            }
        }

        private async Task ExecuteDeleteAttachCommand(Guid id)
        {
            await FunctionsHelper.Log("ExecuteDeleteAttachCommand", id.ToString(), true);
            // The attachment is looked up across the shown rows in the same way as in
            // ExecuteOpenAttachCommand.
            AuditAllegatiRisposta auditAllegatiRisposta = ListaDettagli.SelectMany(s => s.ListaAllegati).Where(w => w.IdAllegatoGuid == id).FirstOrDefault();
            if (auditAllegatiRisposta != null)
            {
                // This is the mapping entry, not a stored attachment. Deleting it clears the map
                // fields on the detail itself, and nothing is removed from the attachment tables.
                if (auditAllegatiRisposta.PKID == -1)
                {
                    DettaglioSelezionato = ListaDettagli.Where(w => w.IdRispostaDettaglioGuid == auditAllegatiRisposta.IdRispostaDettaglioGuid).FirstOrDefault();
                    // Nothing changes unless the user confirms the deletion prompt.
                    if (await App.ShowConfirmAlert(ConfermaCancellazione))
                    {
                        DettaglioSelezionato.IsMappata = false;
                        DettaglioSelezionato.NomeMappa = string.Empty;
                        DettaglioSelezionato.CoordinataX = null;
                        DettaglioSelezionato.CoordinataY = null;
                        // The cleared mapping fields are saved on the detail row in the database.
                        App.Database.UpdateAuditRispostaDettaglio(DettaglioSelezionato);
                        // The detail change is saved first, then passed on to the duplicated
                        // details. The audit state and the signatures are updated after that, and
                        // finally the list is reloaded, so the marker entry disappears.
                        await DuplicazioneHelper.CercaDettagliDaDuplicare(DettaglioSelezionato.IdAudit, DettaglioSelezionato.IdRispostaDettaglioGuid, DettaglioSelezionato.IdRispostaGuid, "MOD_DETT");
                        await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                        await App.Database.UpdateSignaturesAsync(DettaglioSelezionato.IdRispostaGuid, false);
                        GetDettagli();
                        FiltraDettagli();
                    }
                }
                else
                {
                    if (await App.ShowConfirmAlert(ConfermaCancellazione))
                    {
                        // Evidence and attachments are removed in different ways. An evidence
                        // record is deleted, while a file attachment is only flagged inactive with
                        // a deletion date, so it stays in the database.
                        if (auditAllegatiRisposta.TipoAllegato == "Evidenza")
                        {
                            // The evidence is fetched by the entry's IdAllegatoGuid, deleted, and
                            // the deletion is then passed on with the code "DEL".
                            AuditEvidenze evidenza = App.Database.GetAuditEvidenzeFromIdEvidenza(auditAllegatiRisposta.IdAudit, auditAllegatiRisposta.IdAllegatoGuid);
                            App.Database.DeleteAuditEvidenza(evidenza);
                            await DuplicazioneHelper.CercaEvidenzeDaDuplicare(evidenza.IdAudit, evidenza.IdEvidenza, evidenza.IdRispostaGuid, "DEL");
                        }
                        else
                        {
                            // The attachment is flagged inactive with the current local time as
                            // its deletion date and saved. The change is then passed on with the
                            // code "CANC_ALL".
                            auditAllegatiRisposta.Attivo = false;
                            auditAllegatiRisposta.DataCancellazione = DateTime.Now;
                            App.Database.UpdateAuditAllegatoRisposta(auditAllegatiRisposta, false);
                            await DuplicazioneHelper.CercaAllegatiDaDuplicare(auditAllegatiRisposta.IdAudit, auditAllegatiRisposta.IdAllegatoGuid, auditAllegatiRisposta.IdRispostaGuid, "CANC_ALL");
                        }
                        // After any deletion the audit state is set and the signatures of the
                        // answer are updated with false. The list is then rebuilt and the filter
                        // is reapplied, so counts and chips stay consistent.
                        await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                        await App.Database.UpdateSignaturesAsync(auditAllegatiRisposta.IdRispostaGuid, false);
                        GetDettagli();
                        FiltraDettagli();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the audit id and the optional category id to whoever handles the notification.
        /// </summary>
        private async Task ExecuteNotificaListaLavoriCommand()
        {
            await FunctionsHelper.Log("ExecuteNotificaListaLavoriCommand", string.Empty, true);
            // The message payload is a tuple of the audit id and the category id, which is null
            // when the screen has no category.
            MessagingCenter.Send<object, (int, int?)>(this, Messages.NotificaListaLavori.ToString(), (Audit.IdAudit, Categoria?.IdCategoria));
        }

        /// <summary>
        /// The process id is read from the answer resolved by GeneraParametro, so that answer must
        /// exist and have an IdProcesso.
        /// </summary>
        private async Task ExecuteGoToProcessoCommand(Guid id)
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteGoToProcessoCommand", id.ToString(), true);
            // The row is selected from the shown list by its guid before the parameter is built,
            // so GeneraParametro can resolve the answer.
            DettaglioSelezionato = ListaDettagli.Where(w => w.IdRispostaDettaglioGuid == id).FirstOrDefault();
            App.IndexDettaglio = (DettaglioSelezionato != null) ? ListaDettagli.IndexOf(DettaglioSelezionato) : 0;
            NavigationParameterModel navigationParameter = GeneraParametro();
            // The process page is AddRollPitchPage, and it receives the detail's HTML text as its
            // title.
            navigationParameter.TargetType = typeof(AddRollPitchPage);
            navigationParameter.Titolo = DettaglioSelezionato.TestoCompleto;
            // The process record is loaded by the answer's IdProcesso and attached to the
            // parameter before the AggiungiProcesso message is sent.
            Processi processo = App.Database.GetProcesso(navigationParameter.Domanda.IdProcesso.Value);
            navigationParameter.Processo = processo;
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AggiungiProcesso.ToString(), navigationParameter);
        }

        #endregion
    }
}
