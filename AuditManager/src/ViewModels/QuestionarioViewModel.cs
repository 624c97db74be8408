/*
 * Drives the questionnaire screen for one audit category: it loads the category's answer rows from
 * the local database, decides which follow-up questions are visible, filters and searches them,
 * and saves each answer the user gives. ListaDomandeFull holds every loaded row and ListaDomande
 * holds the filtered, sorted subset the page binds to. GetDomande fills the first and
 * FiltraDomande derives the second, so after any reload they must run in that order. Each answer
 * handler finds its row in ListaDomande by IdRispostaGuid, keeps it as DomandaSelezionata, saves
 * it, refreshes the audit state and signatures, checks for answers to duplicate and re-evaluates
 * child questions. Other pages are reached through MessagingCenter messages that carry a
 * NavigationParameterModel, while popups are pushed directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using AuditManager.Views;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using Xamarin.Forms;

using AuditManager.Shared.Types;
using System.Collections.ObjectModel;

namespace AuditManager.ViewModels
{
    public class QuestionarioViewModel : BaseViewModel
    {
        #region Private params

        /// <summary>
        /// Starts empty, so FiltraDomande applies no text search until the user types one.
        /// </summary>
        string searchValue = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// The audit being answered. Its IdAudit keys the database calls, and its IdStato decides
        /// in SetVisibilities whether answering is allowed.
        /// </summary>
        Audit audit;
        public Audit Audit
        {
            get => audit;
            set
            {
                audit = value;
                OnPropertyChanged(nameof(Audit));
            }
        }

        /// <summary>
        /// The checklist the category belongs to. Its IdCheckList is used for the work-list count
        /// in SetVisibilities and for the add-question popup.
        /// </summary>
        AuditChecklist checklist;
        public AuditChecklist Checklist
        {
            get => checklist;
            set
            {
                checklist = value;
                OnPropertyChanged(nameof(Checklist));
            }
        }

        /// <summary>
        /// The category whose questions are listed. Its IdCategoria selects the rows in GetDomande,
        /// and its Readonly flag turns editing off.
        /// </summary>
        AuditCategorie categoria;
        public AuditCategorie Categoria
        {
            get => categoria;
            set
            {
                categoria = value;
                OnPropertyChanged(nameof(Categoria));
            }
        }

        /// <summary>
        /// The rows the page shows: ListaDomandeFull after filters, search, ordering and
        /// de-duplication in FiltraDomande. Every handler that receives a Guid or RispostaParametro
        /// looks its row up here, so a row hidden by a filter is not found by those lookups.
        /// </summary>
        ObservableCollection<ViewAuditDomandeRisposte> listaDomande;
        public ObservableCollection<ViewAuditDomandeRisposte> ListaDomande
        {
            get => listaDomande;
            set
            {
                listaDomande = value;
                OnPropertyChanged(nameof(ListaDomande));
            }
        }

        /// <summary>
        /// Every row of the category as loaded by GetDomande, hidden follow-ups included.
        /// FiltraDomande reads it as its source and does not change it.
        /// </summary>
        ObservableCollection<ViewAuditDomandeRisposte> listaDomandeFull;
        public ObservableCollection<ViewAuditDomandeRisposte> ListaDomandeFull
        {
            get => listaDomandeFull;
            set
            {
                listaDomandeFull = value;
                OnPropertyChanged(nameof(ListaDomandeFull));
            }
        }

        /// <summary>
        /// The row the last command acted on. Handlers that receive a Guid or RispostaParametro set
        /// it before use. The attachment commands and GeneraParametro read whatever value was set
        /// last.
        /// </summary>
        ViewAuditDomandeRisposte domandaSelezionata;
        public ViewAuditDomandeRisposte DomandaSelezionata
        {
            get => domandaSelezionata;
            set
            {
                domandaSelezionata = value;
                OnPropertyChanged(nameof(DomandaSelezionata));
            }
        }

        ObservableCollection<AuditRisposteDettaglio> listaDettagli;
        public ObservableCollection<AuditRisposteDettaglio> ListaDettagli
        {
            get => listaDettagli;
            set
            {
                listaDettagli = value;
                OnPropertyChanged(nameof(ListaDettagli));
            }
        }

        bool isOpenCalendar;
        public bool IsOpenCalendar
        {
            get => isOpenCalendar;
            set
            {
                isOpenCalendar = value;
                OnPropertyChanged(nameof(IsOpenCalendar));
            }
        }

        RispostaParametro _RispostaCalendario;
        public RispostaParametro RispostaCalendario
        {
            get => _RispostaCalendario;
            set
            {
                _RispostaCalendario = value;
                OnPropertyChanged(nameof(RispostaCalendario));
            }
        }

        /// <summary>
        /// Passed on, together with OldValue, in the navigation parameters for the NC, help and
        /// process pages. The constructor sets it to false.
        /// </summary>
        bool DoRollback { get; set; }

        string OldValue { get; set; }

        /// <summary>
        /// Chips for the active filters. Each time the selection is rebuilt, they are copied again
        /// from App.ValoriSelezionatiQuestionario.
        /// </summary>
        ObservableCollection<ValoriFiltroSelezionati> listaValoriSelezionati;
        public ObservableCollection<ValoriFiltroSelezionati> ListaValoriSelezionati
        {
            get => listaValoriSelezionati;
            set
            {
                listaValoriSelezionati = value;
                OnPropertyChanged(nameof(ListaValoriSelezionati));
            }
        }

        /// <summary>
        /// True when at least one filter is active. It also chooses between the lit and the unlit
        /// filter icon.
        /// </summary>
        bool valoriSelezionati;
        public bool ValoriSelezionati
        {
            get => valoriSelezionati;
            set
            {
                valoriSelezionati = value;
                OnPropertyChanged(nameof(ValoriSelezionati));
            }
        }

        public string SearchValue
        {
            get => searchValue;
            set
            {
                searchValue = value;
                OnPropertyChanged(nameof(SearchValue));
            }
        }

        /// <summary>
        /// True when an answer-state filter is active. Only RecollectValoriSelezionati sets it.
        /// </summary>
        bool filtroStato;
        public bool FiltroStato
        {
            get => filtroStato;
            set
            {
                filtroStato = value;
                OnPropertyChanged(nameof(FiltroStato));
            }
        }

        /// <summary>
        /// True when an NC-state filter is active. RecollectValoriSelezionati sets it together with
        /// FiltroStato.
        /// </summary>
        bool filtroStatiNc;
        public bool FiltroStatiNc
        {
            get => filtroStatiNc;
            set
            {
                filtroStatiNc = value;
                OnPropertyChanged(nameof(FiltroStatiNc));
            }
        }

        /// <summary>
        /// Buttons for the kinds of attachment that may be added. GeneraBottoniAllegati builds them
        /// from the screen's visibility flags.
        /// </summary>
        ObservableCollection<BottoneDomanda> allegatiDisponibili;
        public ObservableCollection<BottoneDomanda> AllegatiDisponibili
        {
            get => allegatiDisponibili;
            set
            {
                allegatiDisponibili = value;
                OnPropertyChanged(nameof(AllegatiDisponibili));
            }
        }

        /// <summary>
        /// The first audit-type row for this audit, or null when there is none. Its
        /// TipoInserimentoNC chooses the NC entry page in ExecuteAggiungiNCCommand.
        /// </summary>
        AuditTipiAudit TipoAudit { get; set; }

        /// <summary>
        /// Global parameter whose string value is the sort expression passed to
        /// FunctionsHelper.CustomOrderBy. When the parameter or its value is null,
        /// Constants.DefaultOrdinamentoQuestionario is used.
        /// </summary>
        ParametriGlobali ParametroOrdinamento { get; set; }

        #endregion

        #region Setup

        /// <summary>
        /// Parameterless constructor: it leaves every property unset and wires no commands.
        /// </summary>
        public QuestionarioViewModel() { }

        /// <summary>
        /// Takes the audit, checklist and category from the navigation parameter. All three must be
        /// set, because SetVisibilities and the database calls below read them straight away. No
        /// questions are loaded here: the lists stay empty until GetDomande and then FiltraDomande
        /// run.
        /// </summary>
        public QuestionarioViewModel(NavigationParameterModel navigationParameter)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;
            DoRollback = false;

            Audit = navigationParameter.Audit;
            Checklist = navigationParameter.Checklist;
            Categoria = navigationParameter.Categoria;

            // The lists start empty, so bindings have a collection before GetDomande and
            // FiltraDomande replace them.
            ListaDomande = new ObservableCollection<ViewAuditDomandeRisposte>();
            ListaDomandeFull = new ObservableCollection<ViewAuditDomandeRisposte>();

            ListaDettagli = new ObservableCollection<AuditRisposteDettaglio>();

            AllegatiDisponibili = new ObservableCollection<BottoneDomanda>();

            #region Commands

            // Each handler is started from an async lambda, so Execute returns at the handler's
            // first await and the handler finishes on its own.
            DettaglioAuditCommand = new Command(async () => await ExecuteDettaglioAuditCommand());
            AllegatoPrincipaleCommand = new Command(async () => await ExecuteAllegatoPrincipaleCommand());
            CompletaCommand = new Command(async () => await ExecuteCompletaCommand());
            StampaCommand = new Command(async () => await ExecuteStampaCommand());
            ListaLavoriCommand = new Command(async () => await ExecuteListaLavoriCommand());
            NotificaListaLavoriCommand = new Command(async () => await ExecuteNotificaListaLavoriCommand());
            SyncCommand = new Command(async () => await ExecuteSyncCommand());
            // The filter commands take a string: either the label of the filter list to open or a
            // code (RS, RSN, ALL) that clears selections.
            OpenFiltersCommand = new Command<string>((string item) => ExecuteOpenFiltersCommand(item));
            ToggleFilterListCommand = new Command<string>((s) => ExecuteToggleFilterListCommand(s));
            AddCommand = new Command(async () => await ExecuteAddCommand()); //GENERICA
            RispostaMultiplaCommand = new Command(async () => await ExecuteRispostaMultiplaCommand());
            // Commands that take a Guid receive a row's IdRispostaGuid, which their handlers match
            // against ListaDomande.
            AggiungiAllegatoCommand = new Command<Guid>(async (Guid obj) => await ExecuteAggiungiAllegatoCommand(obj));
            ListaAllegatiCommand = new Command<Guid>(async (Guid obj) => await ExecuteListaAllegatiCommand(obj));
            AggiungiNCCommand = new Command<Guid>(async (Guid obj) => await ExecuteAggiungiNCCommand(obj));
            ListaNCCommand = new Command<Guid>(async (Guid obj) => await ExecuteListaNCCommand(obj));
            AzzeraRispostaCommand = new Command<Guid>(async (Guid obj) => await ExecuteAzzeraRispostaCommand(obj));
            HelpCommand = new Command<Guid>(async (Guid obj) => await ExecuteHelpCommand(obj));
            CancellaDomandaCommand = new Command<Guid>(async (Guid obj) => await ExecuteCancellaDomandaCommand(obj));

            // Takes object because the chip passes its ValoriFiltroSelezionati untyped; the
            // handler casts it.
            RemoveChipCommand = new Command<object>(async (object obj) => await ExecuteRemoveChipCommand(obj));

            //ALLEGATB DOMANDA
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

            SearchCommand = new Command(() => ExecuteSearchCommand());
            ListaLavoriCompletaCommand = new Command(async () => await ExecuteListaLavoriCompletaCommand());

            MostraListaEvidenzeCommand = new Command<Guid>(async (Guid obj) => await ExecuteListaEvidenzeCommand(obj));

            #endregion

            RispostaCalendario = null;

            // The order matters. SetVisibilities computes IsEnabled and the attachment flags that
            // GeneraBottoniAllegati copies into each button. GetFiltersData restores the filter
            // selections kept on App.
            SetVisibilities();
            GetFiltersData();
            GeneraBottoniAllegati();

            // TipoAudit is the first audit-type row for the audit, or null when there is none.
            TipoAudit = App.Database.GetAuditTipiAudit(Audit.IdAudit).FirstOrDefault();
            ParametroOrdinamento = App.Database.GetParametroGlobale(Constants.ConstOrdinamentoQuestionario);
        }

        /// <summary>
        /// Answering is allowed only while the audit state is below Completato, the category is not
        /// read-only and RispondereQuestionarioEnabled is true. IsEnabled is computed before the
        /// overload taking the audit id runs. It is then ANDed with that flag afterwards, so the
        /// result can only be narrower.
        /// </summary>
        public void SetVisibilities() 
        {
            IsEnabled = (Audit.IdStato < (int)StatoAudit.Completato) && !Categoria.Readonly;
            SetVisibilities(Audit.IdAudit);
            // Adding audits and adding map attachments are turned off on this screen, whatever the
            // overload set.
            AddAuditVisible = false;
            AggiungiAllegatoMappaVisible = false;

            IsEnabled = IsEnabled && RispondereQuestionarioEnabled;

            // The work list stays visible only if it is allowed and this audit, checklist and
            // category have at least one detail record. For example, a count of 0 hides it even
            // when it is permitted.
            if (ListaLavoriVisible)
                ListaLavoriVisible = App.Database.ContaDettagliAuditCategoria(Audit.IdAudit, Checklist.IdCheckList, @Categoria.IdCategoria) > 0;
        }

        #endregion

        #region Generics

        /// <summary>
        /// Reads the category's answer rows, prepares each one for display and stores them, sorted,
        /// in ListaDomandeFull. ListaDomande is not touched, so FiltraDomande must follow before
        /// the page changes. When finished it sends OperationFinished.
        /// </summary>
        public void GetDomande()
        {
            var domande = App.Database.GetAuditDomande(Audit.IdAudit, Categoria.IdCategoria).ToList();
            var domandeVisibili = new List<ViewAuditDomandeRisposte>();
            foreach (var domanda in domande)
            {
                // Each row's display state is first initialised from its stored data; the
                // visibility flags, commands and actions are added after that.
                domanda.InitRispostaAsDate();
                domanda.InitValori();
                domanda.InitRispostaParametri();
                domanda.InitColori();
                if (domanda.IdDomandaParent.HasValue)
                {
                    // A follow-up question is visible only when the stored answer of its parent
                    // equals the value that triggers it or, for a multi-choice (type 7) parent, is
                    // one of its ";"-joined values, as in ToggleRisposteFiglie. The comparison is
                    // case- and format-sensitive.
                    var risposta = App.Database.GetAuditDomandaFromParent(domanda.IdAudit, domanda.IdDomandaParent);
                    // A child whose parent answer row cannot be found stays hidden.
                    if (risposta == null)
                        domanda.IsDomandaVisibile = false;
                    else if (risposta.IdTipoDomanda == 7)
                        domanda.IsDomandaVisibile = (risposta.Risposta ?? string.Empty).Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Contains(domanda.ValoreDomandaParent);
                    else
                        domanda.IsDomandaVisibile = risposta.Risposta == domanda.ValoreDomandaParent;
                    // A child takes its parent's id as Ordine, so an ordering on Ordine keeps it
                    // next to its parent. For example, parent 10 and its child 25 both get Ordine
                    // 10, and a top-level row keeps its own id.
                    domanda.Ordine = domanda.IdDomandaParent;
                }
                else
                {
                    domanda.Ordine = domanda.IdDomanda;
                    domanda.IsDomandaVisibile = true;
                }

                // For types 1 to 11 exactly one of these eleven flags is true; for any other type
                // none is.
                domanda.Domanda1Visibile = domanda.IdTipoDomanda == 1;
                domanda.Domanda2Visibile = domanda.IdTipoDomanda == 2;
                domanda.Domanda3Visibile = domanda.IdTipoDomanda == 3;
                domanda.Domanda4Visibile = domanda.IdTipoDomanda == 4;
                domanda.Domanda5Visibile = domanda.IdTipoDomanda == 5;
                domanda.Domanda6Visibile = domanda.IdTipoDomanda == 6;
                domanda.Domanda7Visibile = domanda.IdTipoDomanda == 7;
                domanda.Domanda8Visibile = domanda.IdTipoDomanda == 8;
                domanda.Domanda9Visibile = domanda.IdTipoDomanda == 9;
                domanda.Domanda10Visibile = domanda.IdTipoDomanda == 10;
                domanda.Domanda11Visibile = domanda.IdTipoDomanda == 11;

                // Each row gets its own command instances bound to this view model's handlers. The
                // row identifies itself by passing a RispostaParametro, a combo value or its Guid.
                domanda.RispostaBottoneCommand = new Command<RispostaParametro>(async (RispostaParametro obj) => await ExecuteRispostaBottoneCommand(obj));
                domanda.RispostaTestoCommand = new Command<RispostaParametro>(async (RispostaParametro obj) => await ExecuteRispostaTestoCommand(obj));
                domanda.OpenNoteCommand = new Command<RispostaParametro>(async (RispostaParametro obj) => await ExecuteOpenNoteCommand(obj));
                domanda.RispostaDataCommand = new Command<RispostaParametro>(async (RispostaParametro obj) => await ExecuteRispostaDataCommand(obj));
                domanda.CalendarPopUpCommand = new Command<RispostaParametro>(async (RispostaParametro obj) => await ExecuteCalendarPopUpCommand(obj));
                domanda.ApriPopupCommand = new Command<object>(async (object obj) => await ExecuteApriPopupCommand(obj));
                domanda.CambioSelezioneCommand = new Command<ValoriComboboxDomanda>(async (ValoriComboboxDomanda obj) => await ExecuteCambioSelezioneCommand(obj));
                domanda.CambioSelezioneMultiplaCommand = new Command<ValoriComboboxDomandaParametro>(async (ValoriComboboxDomandaParametro obj) => await ExecuteCambioSelezioneMultiplaCommand(obj));

                domanda.MostraAggiungiAllegatoCommand = new Command<Guid>(async (Guid obj) => await ExecuteAggiungiAllegatoCommand(obj));
                domanda.MostraListaAllegatiCommand = new Command<Guid>(async (Guid obj) => await ExecuteListaAllegatiCommand(obj));
                domanda.ApriListaNCCommand = new Command<Guid>(async (Guid obj) => await ExecuteListaNCCommand(obj));
                domanda.GoToProcessoCommand = new Command<Guid>(async (Guid obj) => await ExecuteGoToProcessoCommand(obj));

                // The process button shows only when the question expects a process and has no
                // detail yet. For example, ContaDettagli 1 hides it.
                domanda.ProcessoVisible = domanda.PrevedeProcesso && domanda.ContaDettagli == 0;

                // Process questions are disabled even when the screen is editable.
                domanda.IsEnabled = IsEnabled && !domanda.PrevedeProcesso;
                domanda.VerificaAzioni(AggiungiAllegatoVisible);

                domanda.GeneraNote();
                
                domandeVisibili.Add(domanda);
            }
            // The ordering string comes from the global parameter, or from the default when the
            // parameter or its value is null.
            var domandeOrdinate = FunctionsHelper.CustomOrderBy(ParametroOrdinamento?.ValoreParametroString ?? Constants.DefaultOrdinamentoQuestionario, domandeVisibili.AsQueryable());
            ListaDomandeFull = new ObservableCollection<ViewAuditDomandeRisposte>(domandeOrdinate.ToList());
            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// ListaValoriRisposte is assigned the list held on App. ListaStatiNC is a new collection
        /// of this audit's NC states. The filter icon and the chips come from the selections stored
        /// on App, so filters chosen earlier show again when the screen is reopened.
        /// </summary>
        void GetFiltersData()
        {
            ListaValoriRisposte = App.ListaValoriRisposte;
            ListaStatiNC = new ObservableCollection<StatiDomandeRisposteDettaglio>(App.Database.GetStatiNC(Audit.IdAudit));
            
            ValoriSelezionati = App.ValoriSelezionatiQuestionario.Count > 0;
            if (ValoriSelezionati) ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroAcceso);
            else ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroSpentoLight);

            ListaValoriSelezionati = new ObservableCollection<ValoriFiltroSelezionati>(App.ValoriSelezionatiQuestionario);
        }

        /// <summary>
        /// Builds ListaDomande from ListaDomandeFull. With no filters every row is taken. Otherwise
        /// each filter's matches are appended one after another, so filters combine as OR, and a
        /// row that matches two filters is added twice before Distinct removes the copy.
        /// OperationStarted and OperationFinished are sent around the work.
        /// </summary>
        public void FiltraDomande()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());

            var domande = new List<ViewAuditDomandeRisposte>();
            // No stored filters means every row passes.
            if (App.ValoriSelezionatiQuestionario.Count == 0)
            {
                domande.AddRange(ListaDomandeFull);
            }
            else
            {
                foreach (var item in App.ValoriSelezionatiQuestionario)
                {
                    if (item.TargetType == typeof(ValoriRisposta))
                    {
                        // Answer-state filter: ID is compared with StatoDomanda. For example, 0
                        // matches a cleared answer and 1 matches a text, date or combo question
                        // that has a value, as set by the handlers below.
                        var filtro = item.ID;
                        domande.AddRange(ListaDomandeFull.Where(w => w.StatoDomanda == filtro).ToList());
                    }
                    if (item.TargetType == typeof(StatiDomandeRisposteDettaglio))
                    {
                        // The dashes stop one id from matching inside another. With ConcatStatiNC
                        // "-3-12-", filter 1 looks for "-1-" and misses, while filter 12 finds
                        // "-12-".
                        var filtro = $"-{item.ID}-";
                        domande.AddRange(ListaDomandeFull.Where(w => (w.ConcatStatiNC != null) && (w.ConcatStatiNC.Contains(filtro))).ToList());
                    }
                }
            }

            // The search runs on the combined filter result, so it narrows the filters rather than
            // adding to them.
            if (!string.IsNullOrEmpty(SearchValue))
            {
                // Each field and SearchValue are lower-cased before comparing, so a search for
                // "Pump" matches "PUMP" and "pump".
                domande = domande.Where(w => (w.Testo.ToLower().Contains(SearchValue.ToLower())) || 
                                             ((w.Risposta != null) && (w.Risposta.ToLower().Contains(SearchValue.ToLower()))) ||
                                             ((w.Note != null) && (w.Note.ToLower().Contains(SearchValue.ToLower())))).ToList();
            }

            var domandeOrdinate = FunctionsHelper.CustomOrderBy(ParametroOrdinamento?.ValoreParametroString ?? Constants.DefaultOrdinamentoQuestionario, domande.AsQueryable());
            // Distinct runs after ordering, so the first copy of a duplicated row keeps its place.
            ListaDomande = new ObservableCollection<ViewAuditDomandeRisposte>(domandeOrdinate.Distinct().ToList());
            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// Builds the seven action buttons for a row's popup. Each carries the row's IdRispostaGuid
        /// as its command parameter and is enabled only when the screen is editable. Visible
        /// buttons come first, and each group is in Ordine. For example, with only Lista NC (1) and
        /// Help (4) visible, the order is 1, 4, 0, 2, 3, 5, 6.
        /// </summary>
        void GeneraBottoni(ViewAuditDomandeRisposte item)
        {
            List<BottoneDomanda> BottoniAzioni = new List<BottoneDomanda>()
            {
                new BottoneDomanda
                {
                    Ordine = 0,
                    IdParametro = item.IdRispostaGuid,
                    IsButtonVisible = item.AggiungiNCVisible,
                    IsButtonEnabled = IsEnabled,
                    ButtonCommand = AggiungiNCCommand,
                    ButtonImage = "icon_aggNC_small_dark.png",
                    TestoBottone = AppResources.StringAggiungiNCFull
                },
                new BottoneDomanda
                {
                    Ordine = 1,
                    IdParametro = item.IdRispostaGuid,
                    IsButtonVisible = item.ListaNCVisible,
                    IsButtonEnabled = IsEnabled,
                    ButtonCommand = ListaNCCommand,
                    ButtonImage = "icon_listaLavori_small_dark.png",
                    TestoBottone = AppResources.StringListaNC
                },
                new BottoneDomanda
                {
                    Ordine = 2,
                    IdParametro = item.IdRispostaGuid,
                    IsButtonVisible = AggiungiAllegatoVisible,
                    IsButtonEnabled = IsEnabled,
                    ButtonCommand = AggiungiAllegatoCommand,
                    ButtonImage = "icon_aggAllegato_small_dark.png",
                    TestoBottone = AppResources.StringAggiungiAllegato
                },
                new BottoneDomanda
                {
                    Ordine = 3,
                    IdParametro = item.IdRispostaGuid,
                    IsButtonVisible = item.ListaAllegatiVisible,
                    IsButtonEnabled = IsEnabled,
                    ButtonCommand = ListaAllegatiCommand,
                    ButtonImage = "icon_allegati_dark.png",
                    TestoBottone = AppResources.StringListaAllegati
                },
                new BottoneDomanda
                {
                    Ordine = 4,
                    IdParametro = item.IdRispostaGuid,
                    IsButtonVisible = item.HelpVisible,
                    IsButtonEnabled = IsEnabled,
                    ButtonCommand = HelpCommand,
                    ButtonImage = "icon_help_dark.png",
                    TestoBottone = AppResources.StringHelp
                },
                new BottoneDomanda
                {
                    Ordine = 5,
                    IdParametro = item.IdRispostaGuid,
                    IsButtonVisible = item.AzzeraRispostaVisible,
                    IsButtonEnabled = IsEnabled,
                    ButtonCommand = AzzeraRispostaCommand,
                    ButtonImage = "icon_azzera_small_dark.png",
                    TestoBottone = AppResources.StringAzzeraRisposta
                },
                new BottoneDomanda
                {
                    Ordine = 6,
                    IdParametro = item.IdRispostaGuid,
                    IsButtonVisible = item.CancellaDomandaVisible,
                    IsButtonEnabled = IsEnabled,
                    ButtonCommand = CancellaDomandaCommand,
                    ButtonImage = "icon_trash_dark.png",
                    TestoBottone = AppResources.StringCancellaDomanda
                },
            };

            item.BottoniAzioni = new ObservableCollection<BottoneDomanda>(BottoniAzioni.OrderBy(o => o.IsButtonVisible ? 0 : 1).ThenBy(t => t.Ordine));
        }

        /// <summary>
        /// Rebuilds the selection stored on App from the IsSelected flags of both lists, answer
        /// states first. It then derives the three flags, the icon and the chips from that
        /// selection. The previous contents are discarded, so the IsSelected flags alone decide
        /// which filters are active.
        /// </summary>
        private void RecollectValoriSelezionati()
        {
            App.ValoriSelezionatiQuestionario.Clear();
            foreach (var item in ListaValoriRisposte.Where(w => w.IsSelected == true).ToList())
            {
                // ID holds the code that FiltraDomande compares with StatoDomanda. NomeFiltro is
                // the chip text, prefixed by the filter label.
                App.ValoriSelezionatiQuestionario.Add(new ValoriFiltroSelezionati
                {
                    ID = item.CodValoreRisposta,
                    Nome = item.DescValoreRisposta,
                    TargetType = typeof(ValoriRisposta),
                    NomeFiltro = $"{AppResources.LabelFilterStato}: {item.DescValoreRisposta}"
                });
            }
            foreach (var item in ListaStatiNC.Where(w => w.IsSelected == true).ToList())
            {
                // For NC states, ID is the state id that FiltraDomande looks for as "-ID-" in
                // ConcatStatiNC.
                App.ValoriSelezionatiQuestionario.Add(new ValoriFiltroSelezionati
                {
                    ID = item.IdStatoNC,
                    Nome = item.DescStatoNC,
                    TargetType = typeof(StatiDomandeRisposteDettaglio),
                    NomeFiltro = $"{AppResources.LabelFilterStatoNC}: {item.DescStatoNC}"
                });
            }

            ValoriSelezionati = App.ValoriSelezionatiQuestionario.Count > 0;
            FiltroStato = App.ValoriSelezionatiQuestionario.Where(w => w.TargetType == typeof(ValoriRisposta)).Count() > 0;
            FiltroStatiNc = App.ValoriSelezionatiQuestionario.Where(w => w.TargetType == typeof(StatiDomandeRisposteDettaglio)).Count() > 0;

            if (ValoriSelezionati) ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroAcceso);
            else ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroSpentoLight);

            ListaValoriSelezionati = new ObservableCollection<ValoriFiltroSelezionati>(App.ValoriSelezionatiQuestionario);
        }

        /// <summary>
        /// Saves the selected row's index in ListaDomande to App.IndexDomanda: 0 when nothing is
        /// selected, and -1 from IndexOf when the row is not in the filtered list. It then packs
        /// audit, checklist, category and row into a parameter marked as coming from the question
        /// screen. Callers set TargetType and any other flags on the result.
        /// </summary>
        NavigationParameterModel GeneraParametro()
        {
            App.IndexDomanda = DomandaSelezionata != null ? ListaDomande.IndexOf(DomandaSelezionata) : 0;

            var parametro = new NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = Checklist,
                Categoria = Categoria,
                Domanda = DomandaSelezionata,
                NavigationFrom = NavigationFrom.Domanda
            };

            return parametro;
        }

        /// <summary>
        /// Builds the menu of attachment types from the screen's visibility flags, in a fixed
        /// order. Every button's enabled state is IsEnabled at the time of the call, and the list
        /// is built only from the constructor. On that path the map button is not added, because
        /// SetVisibilities has just turned its flag off.
        /// </summary>
        void GeneraBottoniAllegati()
        {
            var buttonsList = new List<BottoneDomanda>();
            if (AggiungiAllegatoFSVisible) 
            {
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachFsCommand, TestoBottone = AppResources.StringAddFileSystem, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_caricaAllegato_dark.png") });
            }
            if (AggiungiAllegatoBarcodeVisible) 
            {
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachBarcodeCommand, TestoBottone = AppResources.StringAddBarcode, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_caricaAllegato_dark.png") });
            }
            if (AggiungiAllegatoFotoVisible) 
            {
                // The photo permission adds three buttons: camera without editing, camera with
                // editing, and gallery. The first has a fixed "Foto" label instead of a resource
                // string.
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachPhotoNoEditCommand, TestoBottone = "Foto", ButtonImage = FunctionsHelper.SetImageString("icon_azioni_fotoEdit_dark.png") });
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachPhotoCommand, TestoBottone = AppResources.StringAddPhoto, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_fotoEdit_dark.png") });
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddGalleryCommand, TestoBottone = AppResources.StringAddGallery, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_gallery_dark.png") });
            }
            if (AggiungiAllegatoDisegnoVisible) 
            {
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachDrawingCommand, TestoBottone = AppResources.StringAddDrawing, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_disegno_dark.png") });
            }
            if (AggiungiAllegatoVideoVisible) 
            {
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachVideoCommand, TestoBottone = AppResources.StringAddVideo, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_video_dark.png") });
            }
            if (AggiungiAllegatoAudioVisible) 
            {
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachAudioCommand, TestoBottone = AppResources.StringAddAudio, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_audio_dark.png") });
            }
            if (AggiungiAllegatoEvidenzaVisible)
            {
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachEvidenzaCommand, TestoBottone = AppResources.StringAddEvidenza, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_evidenze_dark.png") });
            }
            if (AggiungiAllegatoTabellaVisible) 
            {
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachTabellaCommand, TestoBottone = AppResources.StringAddTable, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_tabelle_dark.png") });
            }
            if (AggiungiAllegatoDocumentiVisible) 
            {
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachDocumentiCommand, TestoBottone = AppResources.StringAddDocs, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_documenti_dark.png") });
            }
            if (AggiungiAllegatoMappaVisible) 
            {
                buttonsList.Add(new BottoneDomanda { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachMappaCommand, TestoBottone = AppResources.StringAddMaps, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_mappatura_dark.png") });
            }

            AllegatiDisponibili = new ObservableCollection<BottoneDomanda>(buttonsList);
        }

        /// <summary>
        /// Saves a button answer for DomandaSelezionata. The code must parse as an integer because
        /// it becomes StatoDomanda; int.Parse throws otherwise. All four button colour pairs are
        /// first reset to outline, then the chosen one is filled: 0 is KO, 1 OK, 2 NA and 3 NT. Any
        /// other code leaves all four in outline.
        /// </summary>
        async Task AggiornaDomanda(string risposta)
        {
            DomandaSelezionata.ColoreRisposta = FunctionsHelper.GetColoreRisposta(risposta, DomandaSelezionata.IdTipoDomanda);
            DomandaSelezionata.Risposta = risposta;
            DomandaSelezionata.AzzeraRispostaVisible = !string.IsNullOrEmpty(risposta);

            DomandaSelezionata.ColoreBackgroundBottoneOK = "";
            DomandaSelezionata.ColoreTestoBottoneOK = Constants.ColoreRispostaOK;
            DomandaSelezionata.ColoreBackgroundBottoneKO = "";
            DomandaSelezionata.ColoreTestoBottoneKO = Constants.ColoreRispostaKO;
            DomandaSelezionata.ColoreBackgroundBottoneNA = "";
            DomandaSelezionata.ColoreTestoBottoneNA = Constants.ColoreRispostaNA;
            DomandaSelezionata.ColoreBackgroundBottoneNT = "";
            DomandaSelezionata.ColoreTestoBottoneNT = Constants.ColoreRispostaNT;

            switch (risposta)
            {
                case "0":
                    DomandaSelezionata.ColoreBackgroundBottoneKO = Constants.ColoreRispostaKO;
                    DomandaSelezionata.ColoreTestoBottoneKO = Constants.ColoreBianco;
                    break;
                case "1":
                    DomandaSelezionata.ColoreBackgroundBottoneOK = Constants.ColoreRispostaOK;
                    DomandaSelezionata.ColoreTestoBottoneOK = Constants.ColoreBianco;
                    break;
                case "2":
                    DomandaSelezionata.ColoreBackgroundBottoneNA = Constants.ColoreRispostaNA;
                    DomandaSelezionata.ColoreTestoBottoneNA = Constants.ColoreBianco;
                    break;
                case "3":
                    DomandaSelezionata.ColoreBackgroundBottoneNT = Constants.ColoreRispostaNT;
                    DomandaSelezionata.ColoreTestoBottoneNT = Constants.ColoreBianco;
                    break;
            }

            // StatoDomanda mirrors the code. For example, answer "2" gives state 2, which an
            // answer-state filter with ID 2 matches.
            DomandaSelezionata.StatoDomanda = int.Parse(DomandaSelezionata.Risposta);
            // Save order: the row, then the audit state, then the signatures keyed by this
            // answer's Guid, then the duplication check. The duplication check gets the question
            // id, or 0 when the row has none.
            await App.Database.UpdateAuditDomandeRisposteAsync(DomandaSelezionata);
            await FunctionsHelper.UpdateStatoAudit(Audit);
            await App.Database.UpdateSignaturesAsync(DomandaSelezionata.IdRispostaGuid);
            DuplicazioneHelper.CercaRisposteDaDuplicare(Audit.IdAudit, DomandaSelezionata.IdDomanda.GetValueOrDefault(), "");

            // Action flags and child visibility are refreshed after the save, since both depend on
            // the new answer.
            DomandaSelezionata.VerificaAzioni(AggiungiAllegatoVisible);
            ToggleRisposteFiglie();
        }

        /// <summary>
        /// Re-evaluates the follow-ups of DomandaSelezionata with the same rule GetDomande uses.
        /// For example, a type 7 parent answered "A;C;" shows a child whose trigger value is "C",
        /// and hides a child waiting for "B".
        /// </summary>
        void ToggleRisposteFiglie()
        {
            // Children are read from the database, not from ListaDomandeFull, and matched to
            // on-screen rows by IdRispostaGuid. Children missing from ListaDomande are skipped.
            var figlie = App.Database.GetAuditDomandeFiglie(DomandaSelezionata.IdAudit, DomandaSelezionata.IdDomanda.GetValueOrDefault());
            foreach (var item in figlie)
            {
                var figlia = ListaDomande.Where(w => w.IdRispostaGuid == item.IdRispostaGuid).FirstOrDefault();
                if (figlia != null)
                {
                    if (DomandaSelezionata.IdTipoDomanda == 7)
                    {
                        var arr = (DomandaSelezionata.Risposta ?? string.Empty).Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                        figlia.IsDomandaVisibile = arr.Contains(item.ValoreDomandaParent);
                    }
                    else
                    {
                        figlia.IsDomandaVisibile = item.ValoreDomandaParent == DomandaSelezionata.Risposta;
                    }

                    // A child that becomes hidden loses its answer both on screen and in the
                    // database, and the database write is synchronous. A child that is shown again
                    // later starts with no answer.
                    if (figlia.IsDomandaVisibile != true)
                    {
                        figlia.Risposta = null;
                        item.Risposta = null;
                        App.Database.UpdateAuditDomandeRisposte(item);
                    }
                }
            }
        }

        #endregion

        #region Lifecycle Methods

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #endregion

        #region Commands

        public Command AddCommand { get; set; }
        public Command<Guid> AggiungiAllegatoCommand { get; set; }
        public Command<Guid> ListaAllegatiCommand { get; set; }
        public Command<Guid> AggiungiNCCommand { get; set; }
        public Command<Guid> ListaNCCommand { get; set; }
        public Command<Guid> AzzeraRispostaCommand { get; set; }
        public Command<Guid> HelpCommand { get; set; }
        public Command<Guid> CancellaDomandaCommand { get; set; }
        public Command<object> RemoveChipCommand { get; set; }

        //ALLEGATO DOMANDA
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

        public Command ListaLavoriCompletaCommand { get; set; }
        public Command<Guid> MostraListaEvidenzeCommand { get; set; }

        #endregion

        #region CommandsMethods

        /// <summary>
        /// Opens the filter panel and shows only the list whose label equals item. The three other
        /// filter lists are hidden. The comparison is exact against the localised labels, so item
        /// must be the same resource string, or neither list is shown.
        /// </summary>
        void ExecuteOpenFiltersCommand(string item)
        {
            IsOpenFiltersList = true;

            IsVisibleListTipiAudit = false;
            IsVisibleListSoggetti = false;
            IsVisibleListMotivazioni = false;

            IsVisibleListaValoriRisposte = item.Equals(AppResources.LabelFilterStato);
            IsVisibleListaStatiNC = item.Equals(AppResources.LabelFilterStatoNC);

            LabelFilter = item.ToTitleCase();
        }

        /// <summary>
        /// Codes: "RS" clears answer-state selections, "RSN" clears NC-state selections and "ALL"
        /// clears both. Any other code clears nothing and just reapplies the current IsSelected
        /// flags. The panel is then closed, and ClosedFilterMessage carries the code to its
        /// subscribers.
        /// </summary>
        void ExecuteToggleFilterListCommand(string s)
        {
            if (s.StartsWith("R"))
            {
                if (s.Equals("RS"))
                {
                    foreach (var item in ListaValoriRisposte.Where(w => w.IsSelected == true).ToList())
                        item.IsSelected = false;
                }

                if (s.Equals("RSN"))
                {
                    foreach (var item in ListaStatiNC.Where(w => w.IsSelected == true).ToList())
                        item.IsSelected = false;
                }
            }

            if (s.Equals("ALL"))
            {
                foreach (var item in ListaValoriRisposte.Where(w => w.IsSelected == true).ToList())
                    item.IsSelected = false;
                foreach (var item in ListaStatiNC.Where(w => w.IsSelected == true).ToList())
                    item.IsSelected = false;
            }

            RecollectValoriSelezionati();
            FiltraDomande();

            IsOpenFiltersList = false;
            MessagingCenter.Send(this, Models.Messages.ClosedFilterMessage.ToString(), s);
        }

        /// <summary>
        /// Removing a chip unticks the matching entry in the list named by its TargetType, then
        /// reapplies all filters. A parameter that is not a ValoriFiltroSelezionati skips the
        /// untick and still reapplies them.
        /// </summary>
        async Task ExecuteRemoveChipCommand(object obj)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteRemoveChipCommand));
            var itemToRemove = obj as ValoriFiltroSelezionati;
            if (itemToRemove != null)
            {
                if (itemToRemove.TargetType == typeof(ValoriRisposta))
                {
                    ListaValoriRisposte.Where(w => w.CodValoreRisposta == itemToRemove.ID).FirstOrDefault().IsSelected = false;
                }
                if (itemToRemove.TargetType == typeof(StatiDomandeRisposteDettaglio))
                {
                    ListaStatiNC.Where(w => w.IdStatoNC == itemToRemove.ID).FirstOrDefault().IsSelected = false;
                }
            }
            RecollectValoriSelezionati();
            FiltraDomande();
        }

        /// <summary>
        /// Search reuses FiltraDomande, so it keeps the active filters, and then sends
        /// ClosedSearchMessage.
        /// </summary>
        void ExecuteSearchCommand()
        {
            FiltraDomande();
            MessagingCenter.Send(this, Models.Messages.ClosedSearchMessage.ToString());
        }

        /// <summary>
        /// Opens the work list for the whole audit; unlike ExecuteListaLavoriCommand, no category
        /// is passed.
        /// </summary>
        async Task ExecuteListaLavoriCompletaCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteListaLavoriCompletaCommand));
            var parametro = new NavigationParameterModel()
            {
                Audit = this.Audit,
                Checklist = this.Checklist,
                TargetType = typeof(ListaLavoriPage)
            };

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.ListaLavori.ToString(), parametro);
        }

        /// <summary>
        /// After syncing, the three loads run in dependency order: filter data, then all rows, then
        /// the filtered view.
        /// </summary>
        async Task ExecuteSyncCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());

            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteSyncCommand));
            await ToggleSync(() => SyncDB(false));

            GetFiltersData();
            GetDomande();
            FiltraDomande();

            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// Handles the audit's main attachment. With no path nothing happens. If the file is not
        /// downloaded and the device is offline, it returns. If the file is not downloaded, it is
        /// downloaded but not opened. If it is already downloaded, the platform document viewer
        /// opens it.
        /// </summary>
        async Task ExecuteAllegatoPrincipaleCommand()
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAllegatoPrincipaleCommand));
            var allegato = App.Database.GetAllegatoPrincipale(this.Audit.IdAudit);
            if (!string.IsNullOrEmpty(allegato.PathAllegato))
            {
                if (!allegato.Scaricato && !Settings.IsDeviceConnected) 
                    return;

                if (!allegato.Scaricato)
                {
                    await FunctionsHelper.DownloadFile(allegato);
                }
                else
                {
                    DependencyService.Get<IDocumentViewer>().ShowDocumentFile(allegato.PathAllegato);
                }
            }
        }

        /// <summary>
        /// Navigates to the audit detail page with audit, checklist and category, then ends the
        /// busy state.
        /// </summary>
        async Task ExecuteDettaglioAuditCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteDettaglioAuditCommand));
            var parametro = new NavigationParameterModel()
            {
                Audit = this.Audit,
                Checklist = this.Checklist,
                Categoria = this.Categoria,
                TargetType = typeof(AuditDetailPage)
            };

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AuditDetail.ToString(), parametro);
            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        async Task ExecuteStampaCommand() 
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteStampaCommand));

            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// Opens the work list for this category. ExecuteListaNCCommand sends the same message with
        /// the selected row added.
        /// </summary>
        async Task ExecuteListaLavoriCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteListaLavoriCommand));
            var parametro = new NavigationParameterModel()
            {
                Audit = this.Audit,
                Checklist = this.Checklist,
                Categoria = this.Categoria,
                TargetType = typeof(ListaLavoriPage)
            };

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.ListaLavori.ToString(), parametro);
        }

        /// <summary>
        /// Sends the audit id and the category id as a tuple; the category id is null when there is
        /// no category.
        /// </summary>
        async Task ExecuteNotificaListaLavoriCommand()
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteNotificaListaLavoriCommand));
            MessagingCenter.Send<object, (int, int?)>(this, Models.Messages.NotificaListaLavori.ToString(), (Audit.IdAudit, Categoria?.IdCategoria));
        }

        /// <summary>
        /// The parameter is built through GeneraParametro, so App.IndexDomanda is saved as well.
        /// CheckCompletaENaviga then decides whether to navigate to the completion page.
        /// </summary>
        async Task ExecuteCompletaCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            var parametro = GeneraParametro();
            parametro.TargetType = typeof(CompletaAuditPage);
            
            await CheckCompletaENaviga(Audit.IdAudit, parametro);
        }

        #region Operazioni sulla Domanda

        /// <summary>
        /// Pushes the popup that adds a question to this audit, checklist and category.
        /// </summary>
        async Task ExecuteAddCommand()
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddCommand));
            var popup = new PopupAddDomandaPage(Audit.IdAudit, Checklist.IdCheckList, Categoria.IdCategoria);
            await PopupNavigation.Instance.PushAsync(popup);
        }

        async Task ExecuteRispostaMultiplaCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteRispostaMultiplaCommand));

            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// Handles the OK, KO, NA and NT buttons. If the row lists the tapped code in RisposteNcDft
        /// as "-code|" and Attributo is 1, the answer is set in memory only and NC entry starts
        /// instead of a save. For example, RisposteNcDft "-0|..." with a KO tap goes straight to NC
        /// entry.
        /// </summary>
        async Task ExecuteRispostaBottoneCommand(RispostaParametro obj)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteRispostaBottoneCommand));
            if (obj != null)
            {
                DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == obj.IdRispostaGuid).FirstOrDefault();
                if (DomandaSelezionata.RisposteNcDft != null)
                {
                    if (DomandaSelezionata.RisposteNcDft.Contains("-" + obj.Risposta + "|") && DomandaSelezionata.Attributo == 1)
                    {
                        DomandaSelezionata.Risposta = obj.Risposta;
                        await ExecuteAggiungiNCCommand(DomandaSelezionata.IdRispostaGuid);
                        return;
                    }
                }
                // When the stored answer is KO ("0") on a row with Attributo 1 that already has
                // NCs, the user must confirm. On confirm the new answer is saved and those NCs are
                // cleared; on cancel nothing changes. Every other case just saves.
                if (DomandaSelezionata.Risposta == "0")
                {
                    if (DomandaSelezionata.Attributo == 1)
                    {
                        if (App.Database.CheckNcPresenti(DomandaSelezionata.IdAudit, DomandaSelezionata.IdRispostaGuid) > 0)
                        {
                            var ret = await App.ShowConfirmAlert(new ConfirmModel { Description = AppResources.StringWarningNC, Title = AppResources.StringAlertGenericoTitle, OkButton = AppResources.ConfirmButtonText, KoButton = AppResources.CancelButtonText });
                            if (ret == false) return;

                            await AggiornaDomanda(obj.Risposta);
                            App.Database.AzzeraNcDomanda(DomandaSelezionata.IdAudit, DomandaSelezionata.IdRispostaGuid);
                            // Action flags are computed again because the NCs are cleared after
                            // AggiornaDomanda has already computed them.
                            DomandaSelezionata.VerificaAzioni(AggiungiAllegatoVisible);
                            return;
                        }
                    }

                    await AggiornaDomanda(obj.Risposta);
                    return;
                }

                await AggiornaDomanda(obj.Risposta);
            }
        }

        /// <summary>
        /// Saves a free-text answer. The state comes from the row's own Risposta (1 with text, 0
        /// when empty). obj.Risposta is used only for the colour and for the visibility of the
        /// reset button.
        /// </summary>
        async Task ExecuteRispostaTestoCommand(RispostaParametro obj)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteRispostaTestoCommand));
            if (obj != null)
            {
                DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == obj.IdRispostaGuid).FirstOrDefault();
                DomandaSelezionata.ColoreRisposta = FunctionsHelper.GetColoreRisposta(obj.Risposta, obj.IdTipoDomanda);
                DomandaSelezionata.AzzeraRispostaVisible = !string.IsNullOrEmpty(obj.Risposta);

                if (!string.IsNullOrEmpty(DomandaSelezionata.Risposta))
                    DomandaSelezionata.StatoDomanda = 1;
                else
                    DomandaSelezionata.StatoDomanda = 0;

                await App.Database.UpdateAuditDomandeRisposteAsync(DomandaSelezionata);
                await FunctionsHelper.UpdateStatoAudit(Audit);
                await App.Database.UpdateSignaturesAsync(DomandaSelezionata.IdRispostaGuid);

                DuplicazioneHelper.CercaRisposteDaDuplicare(Audit.IdAudit, DomandaSelezionata.IdDomanda.GetValueOrDefault(), "");

                DomandaSelezionata.VerificaAzioni(AggiungiAllegatoVisible);
            }
            // Follow-ups are re-evaluated even when obj is null.
            ToggleRisposteFiglie();
        }

        /// <summary>
        /// Stores a date answer built from the row's three date parts, saves it the same way as a
        /// text answer and colours the row again.
        /// </summary>
        async Task ExecuteRispostaDataCommand(RispostaParametro obj)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteRispostaDataCommand), Log: obj.RispostaAsDate.ToString());
            if (obj != null)
            {
                DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == obj.IdRispostaGuid).FirstOrDefault();

                // The date picker returns three parts: day, month key and year. The result is
                // stored in the app's fixed DateTimeFormat so the stored text does not depend on
                // the device locale.
                DomandaSelezionata.Risposta = Controls.CustomDatePicker.ToDate(DomandaSelezionata.RispostaAsDate[0], DomandaSelezionata.RispostaAsDate[1], DomandaSelezionata.RispostaAsDate[2]).ToString(Constants.DateTimeFormat);

                DomandaSelezionata.ColoreRisposta = FunctionsHelper.GetColoreRisposta(DomandaSelezionata.Risposta, obj.IdTipoDomanda);
                DomandaSelezionata.AzzeraRispostaVisible = !string.IsNullOrEmpty(DomandaSelezionata.Risposta);

                if (!string.IsNullOrEmpty(DomandaSelezionata.Risposta))
                    DomandaSelezionata.StatoDomanda = 1;
                else
                    DomandaSelezionata.StatoDomanda = 0;

                await App.Database.UpdateAuditDomandeRisposteAsync(DomandaSelezionata);
                await FunctionsHelper.UpdateStatoAudit(Audit);
                await App.Database.UpdateSignaturesAsync(DomandaSelezionata.IdRispostaGuid);
                
                DuplicazioneHelper.CercaRisposteDaDuplicare(Audit.IdAudit, DomandaSelezionata.IdDomanda.GetValueOrDefault(), "");

                DomandaSelezionata.VerificaAzioni(AggiungiAllegatoVisible);
                DomandaSelezionata.InitColori();
            }
            ToggleRisposteFiglie();
        }

        /// <summary>
        /// Opens the calendar popup; the popup receives the row itself.
        /// </summary>
        async Task ExecuteCalendarPopUpCommand(RispostaParametro obj)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteCalendarPopUpCommand), Log: obj.IdRispostaGuid.ToString());
            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == obj.IdRispostaGuid).FirstOrDefault();
            var popup = new PopupCalendarPage(DomandaSelezionata);
            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Single-choice combo. It saves only when the chosen text differs from the stored answer,
        /// and keeps the chosen value in ValoreSelezionato6. Follow-ups are re-evaluated either
        /// way.
        /// </summary>
        async Task ExecuteCambioSelezioneCommand(ValoriComboboxDomanda obj)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteCambioSelezioneCommand), Log: obj.Testo);
            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == obj.IdRispostaGuid).FirstOrDefault();
            if (string.IsNullOrEmpty(DomandaSelezionata.Risposta) || !DomandaSelezionata.Risposta.Equals(obj.Testo))
            {
                DomandaSelezionata.Risposta = obj.Testo;
                DomandaSelezionata.ValoreSelezionato6 = obj;
                DomandaSelezionata.ColoreRisposta = FunctionsHelper.GetColoreRisposta(DomandaSelezionata.Risposta, DomandaSelezionata.IdTipoDomanda);
                DomandaSelezionata.AzzeraRispostaVisible = !string.IsNullOrEmpty(DomandaSelezionata.Risposta);

                if (!string.IsNullOrEmpty(DomandaSelezionata.Risposta))
                    DomandaSelezionata.StatoDomanda = 1;
                else
                    DomandaSelezionata.StatoDomanda = 0;

                await App.Database.UpdateAuditDomandeRisposteAsync(DomandaSelezionata);
                await FunctionsHelper.UpdateStatoAudit(Audit);
                await App.Database.UpdateSignaturesAsync(DomandaSelezionata.IdRispostaGuid);

                DuplicazioneHelper.CercaRisposteDaDuplicare(Audit.IdAudit, DomandaSelezionata.IdDomanda.GetValueOrDefault(), "");

                DomandaSelezionata.VerificaAzioni(AggiungiAllegatoVisible);
                DomandaSelezionata.InitColori();
            }
            ToggleRisposteFiglie();
        }

        /// <summary>
        /// Multi-choice combo. The selected values are ordered by Id and joined with a trailing
        /// ";". For example, Id 2 "B" and Id 1 "A" give "A;B;", the format that GetDomande and
        /// ToggleRisposteFiglie split. An empty selection gives "" and state 0.
        /// </summary>
        async Task ExecuteCambioSelezioneMultiplaCommand(ValoriComboboxDomandaParametro obj)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteCambioSelezioneMultiplaCommand), Log: obj.IdRispostaGuid.ToString());
            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == obj.IdRispostaGuid).FirstOrDefault();

            var risposta = string.Empty;
            foreach (var item in obj.ValoriComboboxDomanda.OrderBy(o => o.Id))
            {
                risposta = risposta + item.Testo + ";";
            }
            if (string.IsNullOrEmpty(DomandaSelezionata.Risposta) || !DomandaSelezionata.Risposta.Equals(risposta))
            {
                DomandaSelezionata.Risposta = risposta;
                DomandaSelezionata.ColoreRisposta = FunctionsHelper.GetColoreRisposta(DomandaSelezionata.Risposta, DomandaSelezionata.IdTipoDomanda);
                DomandaSelezionata.AzzeraRispostaVisible = !string.IsNullOrEmpty(DomandaSelezionata.Risposta);

                if (!string.IsNullOrEmpty(DomandaSelezionata.Risposta))
                    DomandaSelezionata.StatoDomanda = 1;
                else
                    DomandaSelezionata.StatoDomanda = 0;

                await App.Database.UpdateAuditDomandeRisposteAsync(DomandaSelezionata);
                await FunctionsHelper.UpdateStatoAudit(Audit);
                await App.Database.UpdateSignaturesAsync(DomandaSelezionata.IdRispostaGuid);

                DuplicazioneHelper.CercaRisposteDaDuplicare(Audit.IdAudit, DomandaSelezionata.IdDomanda.GetValueOrDefault(), "");

                DomandaSelezionata.VerificaAzioni(AggiungiAllegatoVisible);
                DomandaSelezionata.InitColori();
            }
            ToggleRisposteFiglie();
        }

        /// <summary>
        /// Opens the per-row action popup from the tapped CachedImage; the image's BindingContext
        /// identifies the row.
        /// </summary>
        async Task ExecuteApriPopupCommand(object sender)
        {
            if (sender != null)
            {
                var image = sender as CachedImage;
                var context = image.BindingContext;
                // The popup page receives the bound row, while DomandaSelezionata becomes the
                // instance with the same Guid in ListaDomande.
                if (context is ViewAuditDomandeRisposte risposta)
                {
                    await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteApriPopupCommand), Log: risposta.IdRispostaGuid.ToString());
                    DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == risposta.IdRispostaGuid).FirstOrDefault();
                    DomandaSelezionata.VerificaAzioni(AggiungiAllegatoVisible);

                    // Buttons are rebuilt on every open, so their visibility and enabled state
                    // follow the row's current flags.
                    GeneraBottoni(DomandaSelezionata);

                    var pos = ListaDomande.IndexOf(DomandaSelezionata);

                    popupLayout = new PopupOperazioniPage(risposta);
                    popupLayout.PopupView.AutoSizeMode = Syncfusion.XForms.PopupLayout.AutoSizeMode.Height;
                    // The popup opens below the image, except for the last row of ListaDomande,
                    // where it opens above. For example, with 5 rows, index 4 aligns to the top.
                    if (pos < ListaDomande.Count - 1)
                    {
                        popupLayout.ShowRelativeToView(image, Syncfusion.XForms.PopupLayout.RelativePosition.AlignBottom, 0, 0);
                    }
                    else
                    {
                        popupLayout.ShowRelativeToView(image, Syncfusion.XForms.PopupLayout.RelativePosition.AlignTop, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// The last action popup opened. Each row-action handler closes it first if one exists;
        /// GeneraBottoni wires those handlers to the popup's buttons.
        /// </summary>
        PopupOperazioniPage popupLayout;

        /// <summary>
        /// After confirmation, clears the answer, the note and both combo selections in memory and
        /// stores the row through the reset update. It then refreshes audit state and signatures,
        /// rebuilds the row's flags, colours, notes and date parts, and re-evaluates follow-ups.
        /// Cancelling leaves everything unchanged.
        /// </summary>
        async Task ExecuteAzzeraRispostaCommand(Guid id)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAzzeraRispostaCommand), Log: id.ToString());

            if (popupLayout != null)
                popupLayout.IsOpen = false;

            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == id).FirstOrDefault();

            var conferma = await App.ShowConfirmAlert(ConfermaAzzeramento);
            if (conferma)
            {
                DomandaSelezionata.Risposta = null;
                DomandaSelezionata.Note = null;
                DomandaSelezionata.ColoreRisposta = FunctionsHelper.GetColoreRisposta(string.Empty, DomandaSelezionata.IdTipoDomanda);

                DomandaSelezionata.StatoDomanda = 0;
                DomandaSelezionata.NoteToView = string.Empty;

                DomandaSelezionata.ValoreSelezionato6 = null;
                DomandaSelezionata.SelectedListValore7 = null;

                // A separate reset update is used here instead of the normal save.
                await App.Database.UpdateAuditDomandeRisposteResetAsync(DomandaSelezionata);
                await FunctionsHelper.UpdateStatoAudit(Audit);
                await App.Database.UpdateSignaturesAsync(DomandaSelezionata.IdRispostaGuid);

                // Attachment and detail counts are zeroed on the row, so ProcessoVisible and the
                // action flags are computed as for a fresh answer.
                DomandaSelezionata.ContaAllegati = 0;
                DomandaSelezionata.ContaDettagli = 0;
                DomandaSelezionata.ProcessoVisible = DomandaSelezionata.PrevedeProcesso && DomandaSelezionata.ContaDettagli == 0;
                DomandaSelezionata.VerificaAzioni(AggiungiAllegatoVisible);
                DomandaSelezionata.InitColori();
                DomandaSelezionata.GeneraNote();
                DomandaSelezionata.InitRispostaAsDate();
                ToggleRisposteFiglie();
            }
        }

        async Task ExecuteListaNCCommand(Guid id)
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteListaNCCommand), Log: id.ToString());

            if (popupLayout != null)
                popupLayout.IsOpen = false;

            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == id).FirstOrDefault();

            var parametro = new NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = Checklist,
                Categoria = Categoria,
                Domanda = DomandaSelezionata,
                TargetType = typeof(ListaLavoriPage)
            };

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.ListaLavori.ToString(), parametro);
        }

        /// <summary>
        /// Chooses the NC entry page from the audit type's TipoInserimentoNC: 3 and 4 use the coded
        /// page, 2 uses the evidence page, and 1 or any other value uses the plain page. With type
        /// 2 and a KO answer, zero or one evidence goes to the evidence page with that evidence,
        /// null when there is none. Two or more open the evidence list instead, and no navigation
        /// message is sent.
        /// </summary>
        async Task ExecuteAggiungiNCCommand(Guid id)
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAggiungiNCCommand), Log: id.ToString());

            if (popupLayout != null)
                popupLayout.IsOpen = false;

            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == id).FirstOrDefault();

            NavigationParameterModel parametro = GeneraParametro();
            parametro.DoRollback = DoRollback;
            parametro.OldValue = OldValue;

            var show = true;
            switch (TipoAudit.TipoInserimentoNC)
            {
                case 2:
                    if (!string.IsNullOrEmpty(DomandaSelezionata.Risposta) && DomandaSelezionata.Risposta.Equals("0"))
                    {
                        if (App.Database.GetListAuditEvidenze(Audit.IdAudit, DomandaSelezionata.IdRispostaGuid).Count() <= 1)
                        {
                            parametro.Evidenza = App.Database.GetListAuditEvidenze(Audit.IdAudit, DomandaSelezionata.IdRispostaGuid).FirstOrDefault();
                            parametro.TargetType = typeof(DettaglioConEvidenzaPage);
                        }
                        else
                        {
                            MostraListaEvidenzeCommand.Execute(id);
                            show = false;
                        }
                    }
                    else
                    {
                        parametro.TargetType = typeof(DettaglioConEvidenzaPage);
                    }

                    break;
                case 3:
                case 4:
                    parametro.TargetType = typeof(DettaglioCodificatoPage);
                    break;
                case 1:
                default:
                    parametro.TargetType = typeof(DettaglioPage);
                    break;
            }

            if (show)
            {
                MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AddNC.ToString(), parametro);
            }
            else
            {
                // Only OperationFinished is sent when the evidence list was shown, which ends the
                // busy state started above.
                MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
            }
        }

        /// <summary>
        /// Opens the popup that lists the row's attachments.
        /// </summary>
        async Task ExecuteListaAllegatiCommand(Guid id)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteListaAllegatiCommand), Log: id.ToString());

            if (popupLayout != null)
                popupLayout.IsOpen = false;

            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == id).FirstOrDefault();

            var popup = new PopupListaAllegatiPage(DomandaSelezionata);
            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Opens the popup that lists the row's evidence. ExecuteAggiungiNCCommand also runs it
        /// when a KO row has more than one evidence.
        /// </summary>
        async Task ExecuteListaEvidenzeCommand(Guid id)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteListaEvidenzeCommand), Log: id.ToString());

            if (popupLayout != null)
                popupLayout.IsOpen = false;

            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == id).FirstOrDefault();

            var popup = new PopupListaEvidenzePage(DomandaSelezionata);
            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Opens no page itself. It sends AggiungiAllegato with the row and leaves the attachment
        /// flow to that message's subscribers.
        /// </summary>
        async Task ExecuteAggiungiAllegatoCommand(Guid id)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAggiungiAllegatoCommand), Log: id.ToString());

            if (popupLayout != null)
                popupLayout.IsOpen = false;

            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == id).FirstOrDefault();

            MessagingCenter.Send<QuestionarioViewModel, ViewAuditDomandeRisposte>(this, QuestionMessages.AggiungiAllegato.ToString(), DomandaSelezionata);
        }

        /// <summary>
        /// Deletion is soft. The answer is marked inactive, given a deletion time and flagged as
        /// unsynchronised so the next sync sends it. The list is then reloaded without it.
        /// </summary>
        async Task ExecuteCancellaDomandaCommand(Guid id)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteCancellaDomandaCommand), Log: id.ToString());

            if (popupLayout != null)
                popupLayout.IsOpen = false;

            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == id).FirstOrDefault();

            var conferma = await App.ShowConfirmAlert(ConfermaCancellazione);
            if (conferma)
            {
                // Besides the flags described above, DaFirmare is cleared on the deleted row.
                DomandaSelezionata.Attivo = false;
                DomandaSelezionata.DataCancellazione = DateTime.Now;
                DomandaSelezionata.Sincronizzato = false;
                DomandaSelezionata.DataSincronizzato = null;
                DomandaSelezionata.DaFirmare = false;

                await App.Database.UpdateAuditDomandeRisposteAsync(DomandaSelezionata, false);
                await FunctionsHelper.UpdateStatoAudit(Audit);
                await App.Database.UpdateSignaturesAsync(DomandaSelezionata.IdRispostaGuid);

                DuplicazioneHelper.CercaRisposteDaDuplicare(Audit.IdAudit, DomandaSelezionata.IdDomanda.GetValueOrDefault(), "");

                // Both lists are rebuilt in the usual order: the full list first, then the
                // filtered view.
                GetDomande();
                FiltraDomande();
            }
        }

        /// <summary>
        /// Opens the help popup. Its parameter is built like the NC one, but with no process.
        /// </summary>
        async Task ExecuteHelpCommand(Guid id)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteHelpCommand), Log: id.ToString());

            if (popupLayout != null)
                popupLayout.IsOpen = false;

            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == id).FirstOrDefault();

            NavigationParameterModel parametro = GeneraParametro();
            parametro.DoRollback = DoRollback;
            parametro.OldValue = OldValue;
            parametro.Processo = null;

            var popup = new PopupHelpPage(parametro);
            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Goes to the process page for the row. IdProcesso must have a value because .Value is
        /// read directly, and the loaded process travels in the parameter.
        /// </summary>
        async Task ExecuteGoToProcessoCommand(Guid id)
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteGoToProcessoCommand), Log: id.ToString());

            if (popupLayout != null)
                popupLayout.IsOpen = false;

            DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == id).FirstOrDefault();

            var processo = App.Database.GetProcesso(DomandaSelezionata.IdProcesso.Value);

            NavigationParameterModel parametro = GeneraParametro();
            parametro.DoRollback = DoRollback;
            parametro.OldValue = OldValue;
            parametro.TargetType = typeof(AddRollPitchPage);
            parametro.Processo = processo;

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AggiungiProcesso.ToString(), parametro);
        }

        /// <summary>
        /// Opens the note popup for the row named by obj; a null obj does nothing.
        /// </summary>
        async Task ExecuteOpenNoteCommand(RispostaParametro obj)
        {
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteOpenNoteCommand));
            if (obj != null)
            {
                DomandaSelezionata = ListaDomande.Where(w => w.IdRispostaGuid == obj.IdRispostaGuid).FirstOrDefault();
                var popup = new PopupNotePage(DomandaSelezionata);
                await PopupNavigation.Instance.PushAsync(popup);
            }
        }

        /// <summary>
        /// Saves files picked from the file system as attachments of the selected row. Audit state
        /// and signatures are refreshed only when at least one file was saved.
        /// </summary>
        async Task ExecuteAddAttachFsCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachFsCommand));

            // Records the row's position the same way GeneraParametro does, because this path
            // builds no parameter.
            App.IndexDomanda = DomandaSelezionata != null ? ListaDomande.IndexOf(DomandaSelezionata) : 0;
            var saved = await AttachHelper.SaveFileFromFilesystem(Audit.IdAudit, DomandaSelezionata.IdRispostaGuid);
            if (saved > 0)
            {
                await FunctionsHelper.UpdateStatoAudit(Audit);
                await App.Database.UpdateSignaturesAsync(DomandaSelezionata.IdRispostaGuid);
            }
            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());

            // On UWP, RefreshListMessage is also sent after the save.
            if (Device.RuntimePlatform == "UWP")
                MessagingCenter.Send(this, Models.Messages.RefreshListMessage.ToString());
        }

        async Task ExecuteAddAttachBarcodeCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachBarcodeCommand));

            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// The map, evidence, audio and video commands follow one pattern: GeneraParametro for the
        /// selected row, a target page, then a navigation message.
        /// </summary>
        async Task ExecuteAddAttachMappaCommand() 
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachMappaCommand));

            var parametro = GeneraParametro();
            parametro.TargetType = typeof(AddMappaturaPage);

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AttachMappa.ToString(), parametro);
        }

        async Task ExecuteAddAttachDocumentiCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachDocumentiCommand));

            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        async Task ExecuteAddAttachTabellaCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachTabellaCommand));

            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
        }

        async Task ExecuteAddAttachEvidenzaCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachEvidenzaCommand));

            var parametro = GeneraParametro();
            parametro.TargetType = typeof(AddEvidenzaPage);

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AttachEvidenza.ToString(), parametro);
        }

        async Task ExecuteAddAttachAudioCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachAudioCommand));

            var parametro = GeneraParametro();
            parametro.TargetType = typeof(AddAudioPage);

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AttachAudio.ToString(), parametro);
        }

        async Task ExecuteAddAttachVideoCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachVideoCommand));

            var parametro = GeneraParametro();
            parametro.TargetType = typeof(AddVideoPage);

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AttachVideo.ToString(), parametro);
        }

        /// <summary>
        /// Drawing, camera, camera without editing and gallery all use AddPhotoPage and the
        /// AttachPhoto message. Only the flags on the parameter tell them apart: Drawing, Photo,
        /// Photo with HideEdit, or Gallery.
        /// </summary>
        async Task ExecuteAddAttachDrawingCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachDrawingCommand));

            var parametro = GeneraParametro();
            parametro.TargetType = typeof(AddPhotoPage);
            parametro.Drawing = true;

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AttachPhoto.ToString(), parametro);
        }

        async Task ExecuteAddAttachPhotoCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachPhotoCommand));

            var parametro = GeneraParametro();
            parametro.TargetType = typeof(AddPhotoPage);
            parametro.Photo = true;

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AttachPhoto.ToString(), parametro);
        }

        async Task ExecuteAddAttachPhotoNoEditCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddAttachPhotoCommand));

            var parametro = GeneraParametro();
            parametro.TargetType = typeof(AddPhotoPage);
            parametro.Photo = true;
            parametro.HideEdit = true;

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AttachPhoto.ToString(), parametro);
        }

        async Task ExecuteAddGalleryCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(NomeMetodo: nameof(ExecuteAddGalleryCommand));

            var parametro = GeneraParametro();
            parametro.TargetType = typeof(AddPhotoPage);
            parametro.Gallery = true;

            MessagingCenter.Send<object, NavigationParameterModel>(this, Models.NavigationMessage.AttachPhoto.ToString(), parametro);
        }

        #endregion

        #endregion
    }
}
