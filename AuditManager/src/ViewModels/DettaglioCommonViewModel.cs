/*
 * Drives the form for a single answer detail under an audit question. It splits stored text into
 * fields, loads up to five attribute pickers and a state list from App.Database, prepares a
 * planned resolution date and builds the attachment list and attachment buttons for the detail
 * held in DettaglioAperto. Callers assign the context (Audit, TipoAudit, Domanda, Dettaglio,
 * DettaglioAperto, AlertModel) and then run SvuotaForm, which calls InitText, InitCombobox and
 * InitRisoluzione in that order. SetVisibilities, GeneraBottoniAllegati and GetAllegati prepare
 * the toolbar and attachments. CheckFormInsert and CheckFormUpdate validate against the counts in
 * TipoAudit and fill AlertModel.Description, while UpdateDomanda sets the audit to
 * StatoAudit.Lavorazione and may rewrite the question's answer from the detail's state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    /// <summary>
    /// Editable properties all follow one pattern: compare, raise IsDirty when the value differs,
    /// store, then raise OnPropertyChanged. Display-only flags such as visibility, placeholders and
    /// filter switches store and notify without touching IsDirty.
    /// </summary>
    public class DettaglioCommonViewModel : BaseViewModel
    {
        #region Campi

        private Audit audit;
        private AuditChecklist checklist;
        private AuditCategorie categoria;
        private AuditDomandeRisposte domanda;
        private AuditRisposteDettaglio[] dettaglio;
        /// <summary>
        /// The detail being edited. InitText, InitCombobox, InitRisoluzione, GetAllegati and
        /// SetVisibilities all dereference it, so it must be assigned before any of them runs;
        /// InitCombobox also writes macro attribute ids back into it.
        /// </summary>
        private AuditRisposteDettaglio dettaglioAperto;
        private AuditRisposteDettaglio oldDettaglioAperto;
        /// <summary>
        /// Passed on as the navigation Dettaglio by GeneraParametro; SvuotaForm resets it to null.
        /// </summary>
        private AuditRisposteDettaglio[] dettagliInseriti;
        private string pageTitle = string.Empty;
        private string messaggioInserimentoOk = string.Empty;
        private ObservableCollection<AuditAllegatiRisposta> listaAllegati;
        private bool listaAllegatiVisibile;
        private ObservableCollection<BottoneDomanda> allegatiDisponibili;
        private int? pkidBackEnd;
        private int? pkidOrigine;
        private bool isCancellazioneEnabled;
        private bool isTextEnabled;

        /// <summary>
        /// The four text fields come from splitting DettaglioAperto.Testo on "|" in InitText;
        /// GeneraTestoCompleto reads that stored string again instead of these fields.
        /// </summary>
        private string testoNc1 = string.Empty;
        private string testoNc2 = string.Empty;
        private string testoNc3 = string.Empty;
        private string testoNc4 = string.Empty;
        private string placeholderTestoNc1 = string.Empty;
        private string placeholderTestoNc2 = string.Empty;
        private string placeholderTestoNc3 = string.Empty;
        private string placeholderTestoNc4 = string.Empty;
        private bool isVisibleTestoNc1;
        private bool isVisibleTestoTradotto;
        private bool isVisibleTestoNc2;
        private bool isVisibleTestoNc3;
        private bool isVisibleTestoNc4;
        private string testoTradotto = string.Empty;
        private string nota = string.Empty;

        private bool isVisibleAttributo1;
        private bool isVisibleAttributo2;
        private bool isVisibleAttributo3;
        private bool isVisibleAttributo4;
        private bool isAttributo4Multiplo;
        private bool isVisibleAttributo5;
        private bool isVisibleStato;
        /// <summary>
        /// Option lists for the five attribute pickers, one per macro attribute level, filled by
        /// InitCombobox.
        /// </summary>
        private List<RisposteDettaglioAttributo> risposteDettaglioAttributoList1;
        private List<RisposteDettaglioAttributo> risposteDettaglioAttributoList2;
        private List<RisposteDettaglioAttributo> risposteDettaglioAttributoList3;
        private List<RisposteDettaglioAttributo> risposteDettaglioAttributoList4;
        private List<RisposteDettaglioAttributo> risposteDettaglioAttributoList5;
        private RisposteDettaglioAttributo selectedAttributo1;
        private RisposteDettaglioAttributo selectedAttributo2;
        private RisposteDettaglioAttributo selectedAttributo3;
        /// <summary>
        /// Multiple selection for attribute 4, used when IsAttributo4Multiplo is true. It must stay
        /// non-null, because its setter and CheckFormInsert enumerate it or read its Count.
        /// </summary>
        private List<RisposteDettaglioAttributo> selectedListAttributo4;
        private RisposteDettaglioAttributo selectedAttributo4;
        private RisposteDettaglioAttributo selectedAttributo5;

        private string placeholderAttributo1 = string.Empty;
        private string placeholderAttributo2 = string.Empty;
        private string placeholderAttributo3 = string.Empty;
        private string placeholderAttributo4 = string.Empty;
        private string placeholderAttributo5 = string.Empty;

        private StatiDomandeRisposteDettaglio stato;
        private List<StatiDomandeRisposteDettaglio> listaStati;
        private bool isFiltrabileAttributo1;
        private bool isFiltrabileAttributo2;
        private bool isFiltrabileAttributo3;
        private bool isFiltrabileAttributo4;
        private bool isFiltrabileAttributo5;
        /// <summary>
        /// The planned resolution date is kept twice: as the picker's three parts (two-digit day,
        /// month key, four-digit year) and as the label text built from those parts.
        /// </summary>
        private string dataPrevistaRisoluzioneAsString;
        private ObservableCollection<object> dataPrevistaRisoluzioneAsDate;
        /// <summary>
        /// Picker parts for a default date. InitRisoluzione fills it with today and
        /// UpdateDataRisoluzione replaces it with an offset date; both may assign it to
        /// DataPrevistaRisoluzioneAsDate, after which the two names refer to one collection.
        /// </summary>
        protected ObservableCollection<object> Oggi;

        #endregion

        #region Properties

        public Audit Audit
        {
            get => audit;
            set
            {
                audit = value;
                OnPropertyChanged(nameof(Audit));
            }
        }

        public AuditChecklist Checklist
        {
            get => checklist;
            set
            {
                checklist = value;
                OnPropertyChanged(nameof(Checklist));
            }
        }

        public AuditCategorie Categoria
        {
            get => categoria;
            set
            {
                categoria = value;
                OnPropertyChanged(nameof(Categoria));
            }
        }

        public AuditDomandeRisposte Domanda
        {
            get => domanda;
            set
            {
                domanda = value;
                OnPropertyChanged(nameof(Domanda));
            }
        }

        /// <summary>
        /// Most methods treat null or an empty array as a new detail and anything else as an
        /// existing one. UpdateDomanda tests only for null, so an empty array takes its
        /// existing-detail branch.
        /// </summary>
        public AuditRisposteDettaglio[] Dettaglio
        {
            get => dettaglio;
            set
            {
                dettaglio = value;
                OnPropertyChanged(nameof(Dettaglio));
            }
        }

        /// <summary>
        /// Assigning a new detail does not reload the form by itself; SvuotaForm follows its
        /// assignment with the three Init calls.
        /// </summary>
        public AuditRisposteDettaglio DettaglioAperto
        {
            get => dettaglioAperto;
            set
            {
                dettaglioAperto = value;
                OnPropertyChanged(nameof(DettaglioAperto));
            }
        }

        public AuditRisposteDettaglio OldDettaglioAperto
        {
            get => oldDettaglioAperto;
            set
            {
                oldDettaglioAperto = value;
                OnPropertyChanged(nameof(OldDettaglioAperto));
            }
        }

        public string PageTitle
        {
            get => pageTitle;
            set
            {
                pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        /// <summary>
        /// Audit type settings read by nearly every method: text field count and placeholders,
        /// attribute counts, required counts, TipoInCaricoA and FlagInCaricoASoggetto. It is read
        /// without null checks, so it must be set before any Init or Check method.
        /// </summary>
        protected AuditTipiAudit TipoAudit { get; set; }

        /// <summary>
        /// Receives the message text from CheckFormInsert and CheckFormUpdate, so it must be
        /// assigned before either is called.
        /// </summary>
        protected AlertModel AlertModel { get; set; }

        public AuditRisposteDettaglio[] DettagliInseriti
        {
            get => dettagliInseriti;
            set
            {
                dettagliInseriti = value;
                OnPropertyChanged(nameof(DettagliInseriti));
            }
        }

        public string MessaggioInserimentoOk
        {
            get => messaggioInserimentoOk;
            set
            {
                messaggioInserimentoOk = value;
                OnPropertyChanged(nameof(MessaggioInserimentoOk));
            }
        }

        /// <summary>
        /// Replaced as a whole by GetAllegati each time it runs.
        /// </summary>
        public ObservableCollection<AuditAllegatiRisposta> ListaAllegati
        {
            get => listaAllegati;
            set
            {
                listaAllegati = value;
                OnPropertyChanged(nameof(ListaAllegati));
            }
        }

        public bool ListaAllegatiVisibile
        {
            get => listaAllegatiVisibile;
            set
            {
                listaAllegatiVisibile = value;
                OnPropertyChanged(nameof(ListaAllegatiVisibile));
            }
        }

        /// <summary>
        /// Replaced as a whole by GeneraBottoniAllegati each time it runs.
        /// </summary>
        public ObservableCollection<BottoneDomanda> AllegatiDisponibili
        {
            get => allegatiDisponibili;
            set
            {
                allegatiDisponibili = value;
                OnPropertyChanged(nameof(AllegatiDisponibili));
            }
        }

        public int? PKIDBackEnd
        {
            get => pkidBackEnd;
            set
            {
                pkidBackEnd = value;
                OnPropertyChanged(nameof(PKIDBackEnd));
            }
        }

        public int? PKIDOrigine
        {
            get => pkidOrigine;
            set
            {
                pkidOrigine = value;
                OnPropertyChanged(nameof(PKIDOrigine));
            }
        }

        /// <summary>
        /// Used for attribute 4 when FlagInCaricoASoggetto is true. The new-detail branch of
        /// InitCombobox reads DescSoggetto without a null check, so it must be set in that case.
        /// </summary>
        protected AuditSoggetti SoggettoAudit { get; set; }

        public bool IsCancellazioneEnabled
        {
            get => isCancellazioneEnabled;
            set
            {
                isCancellazioneEnabled = value;
                OnPropertyChanged(nameof(IsCancellazioneEnabled));
            }
        }

        /// <summary>
        /// Set by SetVisibilities; for an existing detail it can be false even while IsEnabled is
        /// true.
        /// </summary>
        public bool IsTextEnabled
        {
            get => isTextEnabled;
            set
            {
                isTextEnabled = value;
                OnPropertyChanged(nameof(IsTextEnabled));
            }
        }

        /// <summary>
        /// IsDirty is raised only when the string value differs, but OnPropertyChanged fires on
        /// every assignment, including an equal one. The other text, note and single-selection
        /// setters behave the same way.
        /// </summary>
        public string TestoNc1
        {
            get => testoNc1;
            set
            {
                if (testoNc1 != value)
                {
                    IsDirty = true;
                }

                testoNc1 = value;
                OnPropertyChanged(nameof(TestoNc1));
            }
        }

        public string TestoNc2
        {
            get => testoNc2;
            set
            {
                if (testoNc2 != value)
                {
                    IsDirty = true;
                }

                testoNc2 = value;
                OnPropertyChanged(nameof(TestoNc2));
            }
        }

        public string TestoNc3
        {
            get => testoNc3;
            set
            {
                if (testoNc3 != value)
                {
                    IsDirty = true;
                }

                testoNc3 = value;
                OnPropertyChanged(nameof(TestoNc3));
            }
        }

        public string TestoNc4
        {
            get => testoNc4;
            set
            {
                if (testoNc4 != value)
                {
                    IsDirty = true;
                }

                testoNc4 = value;
                OnPropertyChanged(nameof(TestoNc4));
            }
        }

        public string PlaceholderTestoNc1
        {
            get => placeholderTestoNc1;
            set
            {
                placeholderTestoNc1 = value;
                OnPropertyChanged(nameof(PlaceholderTestoNc1));
            }
        }

        public string PlaceholderTestoNc2
        {
            get => placeholderTestoNc2;
            set
            {
                placeholderTestoNc2 = value;
                OnPropertyChanged(nameof(PlaceholderTestoNc2));
            }
        }

        public string PlaceholderTestoNc3
        {
            get => placeholderTestoNc3;
            set
            {
                placeholderTestoNc3 = value;
                OnPropertyChanged(nameof(PlaceholderTestoNc3));
            }
        }

        public string PlaceholderTestoNc4
        {
            get => placeholderTestoNc4;
            set
            {
                placeholderTestoNc4 = value;
                OnPropertyChanged(nameof(PlaceholderTestoNc4));
            }
        }

        public bool IsVisibleTestoNc1
        {
            get => isVisibleTestoNc1;
            set
            {
                isVisibleTestoNc1 = value;
                OnPropertyChanged(nameof(IsVisibleTestoNc1));
            }
        }

        public bool IsVisibleTestoTradotto
        {
            get => isVisibleTestoTradotto;
            set
            {
                isVisibleTestoTradotto = value;
                OnPropertyChanged(nameof(IsVisibleTestoTradotto));
            }
        }

        public bool IsVisibleTestoNc2
        {
            get => isVisibleTestoNc2;
            set
            {
                isVisibleTestoNc2 = value;
                OnPropertyChanged(nameof(IsVisibleTestoNc2));
            }
        }

        public bool IsVisibleTestoNc3
        {
            get => isVisibleTestoNc3;
            set
            {
                isVisibleTestoNc3 = value;
                OnPropertyChanged(nameof(IsVisibleTestoNc3));
            }
        }

        public bool IsVisibleTestoNc4
        {
            get => isVisibleTestoNc4;
            set
            {
                isVisibleTestoNc4 = value;
                OnPropertyChanged(nameof(IsVisibleTestoNc4));
            }
        }

        /// <summary>
        /// For an existing detail, InitText uses whether this is empty to decide between showing
        /// text field 1 and showing the translation.
        /// </summary>
        public string TestoTradotto
        {
            get => testoTradotto;
            set
            {
                if (testoTradotto != value)
                {
                    IsDirty = true;
                }

                testoTradotto = value;
                OnPropertyChanged(nameof(TestoTradotto));
            }
        }

        public string Nota
        {
            get => nota;
            set
            {
                if (nota != value)
                {
                    IsDirty = true;
                }

                nota = value;
                OnPropertyChanged(nameof(Nota));
            }
        }

        public bool IsVisibleAttributo1
        {
            get => isVisibleAttributo1;
            set
            {
                isVisibleAttributo1 = value;
                OnPropertyChanged(nameof(IsVisibleAttributo1));
            }
        }

        public bool IsVisibleAttributo2
        {
            get => isVisibleAttributo2;
            set
            {
                isVisibleAttributo2 = value;
                OnPropertyChanged(nameof(IsVisibleAttributo2));
            }
        }

        public bool IsVisibleAttributo3
        {
            get => isVisibleAttributo3;
            set
            {
                isVisibleAttributo3 = value;
                OnPropertyChanged(nameof(IsVisibleAttributo3));
            }
        }

        public bool IsVisibleAttributo4
        {
            get => isVisibleAttributo4;
            set
            {
                isVisibleAttributo4 = value;
                OnPropertyChanged(nameof(IsVisibleAttributo4));
            }
        }

        /// <summary>
        /// Decides whether attribute 4 is bound to SelectedAttributo4 or to SelectedListAttributo4.
        /// CheckFormInsert accepts either one, while CheckFormUpdate checks only the single
        /// selection.
        /// </summary>
        public bool IsAttributo4Multiplo
        {
            get => isAttributo4Multiplo;
            set
            {
                isAttributo4Multiplo = value;
                OnPropertyChanged(nameof(IsAttributo4Multiplo));
            }
        }

        public bool IsVisibleAttributo5
        {
            get => isVisibleAttributo5;
            set
            {
                isVisibleAttributo5 = value;
                OnPropertyChanged(nameof(IsVisibleAttributo5));
            }
        }

        /// <summary>
        /// Not assigned in this class, yet InitCombobox, CheckFormUpdate, SetVisibilities and
        /// SvuotaForm all branch on it, so it must be set before they run.
        /// </summary>
        public bool IsVisibleStato
        {
            get => isVisibleStato;
            set
            {
                isVisibleStato = value;
                OnPropertyChanged(nameof(IsVisibleStato));
            }
        }

        public string PlaceholderAttributo1
        {
            get => placeholderAttributo1;
            set
            {
                placeholderAttributo1 = value;
                OnPropertyChanged(nameof(PlaceholderAttributo1));
            }
        }

        public string PlaceholderAttributo2
        {
            get => placeholderAttributo2;
            set
            {
                placeholderAttributo2 = value;
                OnPropertyChanged(nameof(PlaceholderAttributo2));
            }
        }

        public string PlaceholderAttributo3
        {
            get => placeholderAttributo3;
            set
            {
                placeholderAttributo3 = value;
                OnPropertyChanged(nameof(PlaceholderAttributo3));
            }
        }

        public string PlaceholderAttributo4
        {
            get => placeholderAttributo4;
            set
            {
                placeholderAttributo4 = value;
                OnPropertyChanged(nameof(PlaceholderAttributo4));
            }
        }

        public string PlaceholderAttributo5
        {
            get => placeholderAttributo5;
            set
            {
                placeholderAttributo5 = value;
                OnPropertyChanged(nameof(PlaceholderAttributo5));
            }
        }

        public List<RisposteDettaglioAttributo> RisposteDettaglioAttributoList1
        {
            get => risposteDettaglioAttributoList1;
            set
            {
                risposteDettaglioAttributoList1 = value;
                OnPropertyChanged(nameof(RisposteDettaglioAttributoList1));
            }
        }

        public List<RisposteDettaglioAttributo> RisposteDettaglioAttributoList2
        {
            get => risposteDettaglioAttributoList2;
            set
            {
                risposteDettaglioAttributoList2 = value;
                OnPropertyChanged(nameof(RisposteDettaglioAttributoList2));
            }
        }

        public List<RisposteDettaglioAttributo> RisposteDettaglioAttributoList3
        {
            get => risposteDettaglioAttributoList3;
            set
            {
                risposteDettaglioAttributoList3 = value;
                OnPropertyChanged(nameof(RisposteDettaglioAttributoList3));
            }
        }

        public List<RisposteDettaglioAttributo> RisposteDettaglioAttributoList4
        {
            get => risposteDettaglioAttributoList4;
            set
            {
                risposteDettaglioAttributoList4 = value;
                OnPropertyChanged(nameof(RisposteDettaglioAttributoList4));
            }
        }

        public List<RisposteDettaglioAttributo> RisposteDettaglioAttributoList5
        {
            get => risposteDettaglioAttributoList5;
            set
            {
                risposteDettaglioAttributoList5 = value;
                OnPropertyChanged(nameof(RisposteDettaglioAttributoList5));
            }
        }

        /// <summary>
        /// InitCombobox also assigns through here, so loading a detail whose selection differs from
        /// the one held before marks the form dirty.
        /// </summary>
        public RisposteDettaglioAttributo SelectedAttributo1
        {
            get => selectedAttributo1;
            set
            {
                if (selectedAttributo1 != value)
                {
                    IsDirty = true;
                }

                selectedAttributo1 = value;
                OnPropertyChanged(nameof(SelectedAttributo1));
            }
        }

        public RisposteDettaglioAttributo SelectedAttributo2
        {
            get => selectedAttributo2;
            set
            {
                if (selectedAttributo2 != value)
                {
                    IsDirty = true;
                }

                selectedAttributo2 = value;
                OnPropertyChanged(nameof(SelectedAttributo2));
            }
        }

        public RisposteDettaglioAttributo SelectedAttributo3
        {
            get => selectedAttributo3;
            set
            {
                if (selectedAttributo3 != value)
                {
                    IsDirty = true;
                }

                selectedAttributo3 = value;
                OnPropertyChanged(nameof(SelectedAttributo3));
            }
        }

        /// <summary>
        /// Unlike the single-value setters, nothing is raised when the sets match. Both the
        /// incoming value and the current list are enumerated, so neither may be null.
        /// </summary>
        public List<RisposteDettaglioAttributo> SelectedListAttributo4
        {
            get => selectedListAttributo4;
            set
            {
                // The list is replaced, and marked dirty, only when the two lists differ as sets
                // by reference. Reordering, or passing an equal list, keeps the old one.
                if (value.Where(w => selectedListAttributo4.Any(a => a == w) == false).Count() > 0 ||
                        selectedListAttributo4.Where(w => value.Any(a => a == w) == false).Count() > 0
                   )
                {
                    IsDirty = true;
                    selectedListAttributo4 = value;
                    OnPropertyChanged(nameof(SelectedListAttributo4));
                }
            }
        }

        public RisposteDettaglioAttributo SelectedAttributo4
        {
            get => selectedAttributo4;
            set
            {
                if (selectedAttributo4 != value)
                {
                    IsDirty = true;
                }

                selectedAttributo4 = value;
                OnPropertyChanged(nameof(SelectedAttributo4));
            }
        }

        public RisposteDettaglioAttributo SelectedAttributo5
        {
            get => selectedAttributo5;
            set
            {
                if (selectedAttributo5 != value)
                {
                    IsDirty = true;
                }

                selectedAttributo5 = value;
                OnPropertyChanged(nameof(SelectedAttributo5));
            }
        }

        /// <summary>
        /// Null may be assigned: IsDirty can still rise, and the colour block below is skipped.
        /// </summary>
        public StatiDomandeRisposteDettaglio Stato
        {
            get => stato;
            set
            {
                if (stato != value)
                {
                    IsDirty = true;
                }

                stato = value;
                OnPropertyChanged(nameof(Stato));

                // The colour updates only when the state has a colour code, so a state without one
                // keeps the previous colour.
                if (Stato != null && !string.IsNullOrEmpty(Stato.ColoreStatoNC))
                {
                    ColoreStato = FunctionsHelper.GetColorFromHexString(Stato.ColoreStatoNC);
                }
            }
        }

        /// <summary>
        /// Written only from the Stato setter in this class.
        /// </summary>
        private Color coloreStato;
        public Color ColoreStato
        {
            get => coloreStato;
            set
            {
                coloreStato = value;
                OnPropertyChanged(nameof(ColoreStato));
            }
        }

        public List<StatiDomandeRisposteDettaglio> ListaStati
        {
            get => listaStati;
            set
            {
                listaStati = value;
                OnPropertyChanged(nameof(ListaStati));
            }
        }

        /// <summary>
        /// Each filter flag is copied from the macro attribute's FiltrabileApp and falls back to
        /// false when no macro attribute is found.
        /// </summary>
        public bool IsFiltrabileAttributo1
        {
            get => isFiltrabileAttributo1;
            set
            {
                isFiltrabileAttributo1 = value;
                OnPropertyChanged(nameof(IsFiltrabileAttributo1));
            }
        }

        public bool IsFiltrabileAttributo2
        {
            get => isFiltrabileAttributo2;
            set
            {
                isFiltrabileAttributo2 = value;
                OnPropertyChanged(nameof(IsFiltrabileAttributo2));
            }
        }

        public bool IsFiltrabileAttributo3
        {
            get => isFiltrabileAttributo3;
            set
            {
                isFiltrabileAttributo3 = value;
                OnPropertyChanged(nameof(IsFiltrabileAttributo3));
            }
        }

        public bool IsFiltrabileAttributo4
        {
            get => isFiltrabileAttributo4;
            set
            {
                isFiltrabileAttributo4 = value;
                OnPropertyChanged(nameof(IsFiltrabileAttributo4));
            }
        }

        public bool IsFiltrabileAttributo5
        {
            get => isFiltrabileAttributo5;
            set
            {
                isFiltrabileAttributo5 = value;
                OnPropertyChanged(nameof(IsFiltrabileAttributo5));
            }
        }

        /// <summary>
        /// Built from AppResources.StringEntroData with the date inserted, or left empty when no
        /// date applies. Setting it never marks the form dirty.
        /// </summary>
        public string DataPrevistaRisoluzioneAsString
        {
            get => dataPrevistaRisoluzioneAsString;
            set
            {
                dataPrevistaRisoluzioneAsString = value;
                OnPropertyChanged(nameof(DataPrevistaRisoluzioneAsString));
            }
        }

        /// <summary>
        /// IsDirty rises only when a different collection instance is assigned. Adding items to the
        /// current collection bypasses this setter and leaves IsDirty unchanged.
        /// </summary>
        public ObservableCollection<object> DataPrevistaRisoluzioneAsDate
        {
            get => dataPrevistaRisoluzioneAsDate;
            set
            {
                if (dataPrevistaRisoluzioneAsDate != value)
                {
                    IsDirty = true;
                }

                dataPrevistaRisoluzioneAsDate = value;
                OnPropertyChanged(nameof(DataPrevistaRisoluzioneAsDate));
            }
        }

        #endregion

        #region Comandi

        /// <summary>
        /// None of the commands are created in this class. GeneraBottoniAllegati copies the current
        /// command references into its buttons, so a command assigned after that call does not
        /// reach buttons that already exist.
        /// </summary>
        public Command<string> SaveDetailCommand { get; set; }

        public Command<string> UpdateDetailCommand { get; set; }

        public Command CancellaDettaglioCommand { get; set; }

        public Command ResetDetailCommand { get; set; }

        public Command OpenPickerCommand { get; set; }

        public Command<ObservableCollection<object>> DataPrevistaRisoluzioneCommand { get; set; }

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

        public Command AttachCommand { get; set; }

        public Command<Guid> DeleteAttachCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves all context unset. Callers must assign Audit, TipoAudit, Domanda, Dettaglio,
        /// DettaglioAperto, AlertModel and, where needed, SoggettoAudit before using the methods
        /// below.
        /// </summary>
        public DettaglioCommonViewModel()
        {
        }

        #endregion

        #region Metodi

        /// <summary>
        /// Fills the text inputs from DettaglioAperto.Testo and shows as many of them as
        /// TipoAudit.NrCampiTestoNc. Example: Testo "a||c" with three fields gives TestoNc1 "a",
        /// TestoNc2 "" and TestoNc3 "c".
        /// </summary>
        public void InitText()
        {
            // Fields 2 to 4 are hidden first, so only the case chosen below shows them again.
            // Field 1's visibility is changed only for an existing detail.
            IsVisibleTestoNc2 = false;
            IsVisibleTestoNc3 = false;
            IsVisibleTestoNc4 = false;

            // The placeholder text and the stored Testo both use "|" as a separator. Empty
            // segments of Testo are kept, so an empty middle field keeps its slot.
            var testoPlaceholder = TipoAudit.PlaceholderTestoNc?.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            // A fixed four slots match the largest NrCampiTestoNc handled below; slots with no
            // text stay null.
            var testoEsistente = new string[4];

            // A null or empty Testo leaves all four slots null, so the text properties are set to
            // null and IsDirty rises if they held text.
            if (!string.IsNullOrEmpty(DettaglioAperto.Testo))
            {
                // Placeholders drop empty segments, unlike Testo. A placeholder string "A||C"
                // yields only A and C, so a blank placeholder shifts the later ones up a slot.
                var testi = DettaglioAperto.Testo.Split(new string[] { "|" }, StringSplitOptions.None);
                // Segments beyond the four slots are ignored.
                for (int i = 0; i < Math.Min(testi.Length, testoEsistente.Length); i++)
                {
                    testoEsistente[i] = testi[i];
                }
            }

            // The switch reads as many placeholder segments as NrCampiTestoNc. The
            // PlaceholderTestoNc string must hold at least that many non-empty segments, otherwise
            // indexing fails.
            switch (TipoAudit.NrCampiTestoNc)
            {
                // Each case assigns placeholder 1 before the required marker is appended at the
                // end, so repeated calls from SvuotaForm do not stack markers. A count outside 1
                // to 4 matches no case and leaves every field as it was.
                case 1:
                    PlaceholderTestoNc1 = testoPlaceholder[0];
                    TestoNc1 = testoEsistente[0];
                    break;
                case 2:
                    IsVisibleTestoNc2 = true;
                    PlaceholderTestoNc1 = testoPlaceholder[0];
                    PlaceholderTestoNc2 = testoPlaceholder[1];
                    TestoNc1 = testoEsistente[0];
                    TestoNc2 = testoEsistente[1];
                    break;
                case 3:
                    IsVisibleTestoNc2 = true;
                    IsVisibleTestoNc3 = true;
                    PlaceholderTestoNc1 = testoPlaceholder[0];
                    PlaceholderTestoNc2 = testoPlaceholder[1];
                    PlaceholderTestoNc3 = testoPlaceholder[2];
                    TestoNc1 = testoEsistente[0];
                    TestoNc2 = testoEsistente[1];
                    TestoNc3 = testoEsistente[2];
                    break;
                case 4:
                    IsVisibleTestoNc2 = true;
                    IsVisibleTestoNc3 = true;
                    IsVisibleTestoNc4 = true;
                    PlaceholderTestoNc1 = testoPlaceholder[0];
                    PlaceholderTestoNc2 = testoPlaceholder[1];
                    PlaceholderTestoNc3 = testoPlaceholder[2];
                    PlaceholderTestoNc4 = testoPlaceholder[3];
                    TestoNc1 = testoEsistente[0];
                    TestoNc2 = testoEsistente[1];
                    TestoNc3 = testoEsistente[2];
                    TestoNc4 = testoEsistente[3];
                    break;
            }

            // The translation is copied for every detail, but its visibility is decided only for
            // an existing one.
            TestoTradotto = DettaglioAperto.TestoTradotto;

            // For an existing detail, field 1 and the translated field are shown alternatively:
            // the translation, if present, replaces the original text field.
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                IsVisibleTestoTradotto = !string.IsNullOrEmpty(TestoTradotto);
                IsVisibleTestoNc1 = !IsVisibleTestoTradotto;
            }

            // The asterisk marks text field 1 as required, matching the TestoNc1 check in
            // CheckFormInsert and CheckFormUpdate.
            PlaceholderTestoNc1 += " *";
        }

        /// <summary>
        /// Loads the macro attribute and option list for each configured attribute slot, marks the
        /// required ones, and preselects values from the open detail or, for a new one, from the
        /// question.
        /// </summary>
        public void InitCombobox()
        {
            // These locals hold one macro attribute per level; only their description, filter flag
            // and id are carried forward.
            RisposteDettaglioMacroAttributo macroAttributo1 = null;
            RisposteDettaglioMacroAttributo macroAttributo2 = null;
            RisposteDettaglioMacroAttributo macroAttributo3 = null;
            RisposteDettaglioMacroAttributo macroAttributo4 = null;
            RisposteDettaglioMacroAttributo macroAttributo5 = null;

            //inizializzo liste
            risposteDettaglioAttributoList1 = new List<RisposteDettaglioAttributo>();
            // These backing fields are reset without notification. Configured slots are then
            // reassigned through their properties, which do notify. Slots beyond NrAttributiNC
            // keep an empty list, so their selection below always ends up null.
            risposteDettaglioAttributoList2 = new List<RisposteDettaglioAttributo>();
            risposteDettaglioAttributoList3 = new List<RisposteDettaglioAttributo>();
            risposteDettaglioAttributoList4 = new List<RisposteDettaglioAttributo>();
            risposteDettaglioAttributoList5 = new List<RisposteDettaglioAttributo>();

            // The backing field is set directly because the SelectedListAttributo4 setter compares
            // against the previous list, and that comparison needs a non-null list.
            selectedListAttributo4 = new List<RisposteDettaglioAttributo>();

            // Only the existing-detail branch reloads the state list, so for a new detail it stays
            // empty after this call.
            listaStati = new List<StatiDomandeRisposteDettaglio>();

            //imposto visibilità dei combobox
            IsVisibleAttributo1 = TipoAudit.NrAttributiNC > 0 && AttributiVisibile;
            // Visibility needs both the count and the inherited AttributiVisibile flag. Options
            // are still loaded below when AttributiVisibile is false, because loading depends only
            // on NrAttributiNC.
            IsVisibleAttributo2 = TipoAudit.NrAttributiNC > 1 && AttributiVisibile;
            IsVisibleAttributo3 = TipoAudit.NrAttributiNC > 2 && AttributiVisibile;
            IsVisibleAttributo4 = TipoAudit.NrAttributiNC > 3 && AttributiVisibile;
            IsVisibleAttributo5 = TipoAudit.NrAttributiNC > 4 && AttributiVisibile;
            // Multiple selection for attribute 4 applies only when TipoInCaricoA is "M" and the
            // state selector is hidden. IsVisibleStato must therefore be set before this call.
            IsAttributo4Multiplo = (TipoAudit.TipoInCaricoA?.Equals("M") ?? false) && !IsVisibleStato;

            // The levels are nested: each attribute is loaded only when every lower-numbered
            // attribute is configured, which follows from NrAttributiNC being a count.
            if (TipoAudit.NrAttributiNC > 0)
            {
                // Only the first macro attribute returned for this level and audit type is used.
                // The detail's stored attribute id is also passed to the option query.
                macroAttributo1 = App.Database.GetRisposteDettaglioMacroAttributo(1, TipoAudit.IdTipoAudit)?.FirstOrDefault();
                PlaceholderAttributo1 = macroAttributo1?.DescRisposteDettaglioMacroAttributo;
                IsFiltrabileAttributo1 = macroAttributo1?.FiltrabileApp ?? false;
                // For each configured slot the open detail's macro attribute id is overwritten
                // with the one just loaded, and it becomes null when none was found.
                DettaglioAperto.IdRisposteDettaglioMacroAttributo1 = macroAttributo1?.IdRisposteDettaglioMacroAttributo;
                // The cast to int requires the macro attribute to exist. A missing macro attribute
                // for a configured slot leaves the id null and the cast throws.
                RisposteDettaglioAttributoList1 = App.Database.GetRisposteDettaglioAttributo((int)DettaglioAperto.IdRisposteDettaglioMacroAttributo1, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo1);

                if (TipoAudit.NrAttributiNC > 1)
                {
                    macroAttributo2 = App.Database.GetRisposteDettaglioMacroAttributo(2, TipoAudit.IdTipoAudit)?.FirstOrDefault();
                    PlaceholderAttributo2 = macroAttributo2?.DescRisposteDettaglioMacroAttributo;
                    IsFiltrabileAttributo2 = macroAttributo2?.FiltrabileApp ?? false;
                    DettaglioAperto.IdRisposteDettaglioMacroAttributo2 = macroAttributo2?.IdRisposteDettaglioMacroAttributo;
                    RisposteDettaglioAttributoList2 = App.Database.GetRisposteDettaglioAttributo((int)DettaglioAperto.IdRisposteDettaglioMacroAttributo2, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo2);

                    if (TipoAudit.NrAttributiNC > 2)
                    {
                        macroAttributo3 = App.Database.GetRisposteDettaglioMacroAttributo(3, TipoAudit.IdTipoAudit)?.FirstOrDefault();
                        PlaceholderAttributo3 = macroAttributo3?.DescRisposteDettaglioMacroAttributo;
                        IsFiltrabileAttributo3 = macroAttributo3?.FiltrabileApp ?? false;
                        DettaglioAperto.IdRisposteDettaglioMacroAttributo3 = macroAttributo3?.IdRisposteDettaglioMacroAttributo;
                        RisposteDettaglioAttributoList3 = App.Database.GetRisposteDettaglioAttributo((int)DettaglioAperto.IdRisposteDettaglioMacroAttributo3, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo3);

                        if (TipoAudit.NrAttributiNC > 3)
                        {
                            macroAttributo4 = App.Database.GetRisposteDettaglioMacroAttributo(4, TipoAudit.IdTipoAudit)?.FirstOrDefault();
                            PlaceholderAttributo4 = macroAttributo4?.DescRisposteDettaglioMacroAttributo;
                            IsFiltrabileAttributo4 = macroAttributo4?.FiltrabileApp ?? false;
                            DettaglioAperto.IdRisposteDettaglioMacroAttributo4 = macroAttributo4?.IdRisposteDettaglioMacroAttributo;

                            // When FlagInCaricoASoggetto is true, the attribute 4 options are
                            // filtered using the audit subject's description.
                            if (TipoAudit.FlagInCaricoASoggetto == true)
                            {
                                // Both branches pass NcMultipla and the subject description; they
                                // differ only in the boolean argument.
                                RisposteDettaglioAttributoList4 = App.Database.GetRisposteDettaglioAttributo((int)DettaglioAperto.IdRisposteDettaglioMacroAttributo4, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo4, DettaglioAperto?.NcMultipla, true, SoggettoAudit?.DescSoggetto);
                            }
                            else
                            {
                                RisposteDettaglioAttributoList4 = App.Database.GetRisposteDettaglioAttributo((int)DettaglioAperto.IdRisposteDettaglioMacroAttributo4, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo4, DettaglioAperto?.NcMultipla, false, SoggettoAudit?.DescSoggetto);
                            }

                            if (TipoAudit.NrAttributiNC > 4)
                            {
                                macroAttributo5 = App.Database.GetRisposteDettaglioMacroAttributo(5, TipoAudit.IdTipoAudit)?.FirstOrDefault();
                                PlaceholderAttributo5 = macroAttributo5?.DescRisposteDettaglioMacroAttributo;
                                IsFiltrabileAttributo5 = macroAttributo5?.FiltrabileApp ?? false;
                                DettaglioAperto.IdRisposteDettaglioMacroAttributo5 = macroAttributo5?.IdRisposteDettaglioMacroAttributo;
                                RisposteDettaglioAttributoList5 = App.Database.GetRisposteDettaglioAttributo((int)DettaglioAperto.IdRisposteDettaglioMacroAttributo5, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo5);
                            }
                        }
                    }
                }
            }

            // NrAttributiObb counts the required attributes starting from attribute 1, so every
            // slot up to that number gets the required marker.
            if (TipoAudit.NrAttributiObb >= 1)
            {
                // When its slot is configured, each placeholder was reassigned from the macro
                // attribute earlier in this method, so the marker is added once per call.
                PlaceholderAttributo1 += " *";
            }

            if (TipoAudit.NrAttributiObb >= 2)
            {
                PlaceholderAttributo2 += " *";
            }

            if (TipoAudit.NrAttributiObb >= 3)
            {
                PlaceholderAttributo3 += " *";
            }

            if (TipoAudit.NrAttributiObb >= 4)
            {
                PlaceholderAttributo4 += " *";
            }

            if (TipoAudit.NrAttributiObb >= 5)
            {
                PlaceholderAttributo5 += " *";
            }

            // An existing detail restores its own saved selections and state. A new one takes its
            // defaults from the question instead.
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                // These assignments go through the setters, so any selection different from the
                // one held before marks the form dirty. An id with no match in the list yields
                // null.
                SelectedAttributo1 = RisposteDettaglioAttributoList1.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo1);
                SelectedAttributo2 = RisposteDettaglioAttributoList2.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo2);
                SelectedAttributo3 = RisposteDettaglioAttributoList3.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo3);
                SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo4);
                SelectedAttributo5 = RisposteDettaglioAttributoList5.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo5);

                // The states are filtered by the detail's stored attribute 4 and its current
                // state, the same query that GestStati runs.
                ListaStati = App.Database.GetStatiNCFilteredByInCarico(Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo4, DettaglioAperto.IdStatoNC);

                // Stato becomes null when the stored state is not in the filtered list, and the
                // colour then keeps its previous value.
                Stato = ListaStati.FirstOrDefault(w => w.IdStatoNC == dettaglioAperto.IdStatoNC);
            }
            else
            {
                SelectedAttributo1 = RisposteDettaglioAttributoList1.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo1);
                // Because of GetValueOrDefault, a question with no attribute 2 is matched against
                // id 0, so an option with id 0 would be selected.
                SelectedAttributo2 = RisposteDettaglioAttributoList2.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo2.GetValueOrDefault());
                SelectedAttributo3 = RisposteDettaglioAttributoList3.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo3);

                if (TipoAudit.FlagInCaricoASoggetto == true)
                {
                    // For a new detail handled by subject, attribute 4 is matched to the audit
                    // subject by description rather than by id.
                    SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(f => f.DescRisposteDettaglioAttributo == SoggettoAudit.DescSoggetto);
                }
                else
                {
                    SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo4);
                }

                SelectedAttributo5 = RisposteDettaglioAttributoList5.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo5);

                // When no state is selected, a placeholder state with id 1 is used so that later
                // checks on Stato.IdStatoNC do not hit a null.
                if (Stato == null)
                {
                    // Stato is not cleared earlier in this method, so a state set before the call
                    // survives. UpdateDomanda reads this default as state 1 and takes its insert
                    // branch for it.
                    Stato = new StatiDomandeRisposteDettaglio() { IdStatoNC = 1, DescStatoNC = string.Empty, ColoreStatoNC = "#000000", IdTipoAudit = 1 };
                }
            }
        }

        /// <summary>
        /// Prepares the planned resolution date picker as day, three-letter month name and year,
        /// plus the note.
        /// </summary>
        public void InitRisoluzione()
        {
            // Both collections are rebuilt on each call. The date collection is replaced through
            // its field, so this reset alone neither raises IsDirty nor notifies the picker.
            Oggi = new ObservableCollection<object>();
            dataPrevistaRisoluzioneAsDate = new ObservableCollection<object>();
            // The day is padded to two digits so the picker value has the same format as the items
            // it selects.
            Oggi.Add(DateTime.Now.Date.Day < 10 ? "0" + DateTime.Now.Date.Day.ToString() : DateTime.Now.Date.Day.ToString());
            // The month key comes from the current culture; CustomDatePicker.ToDate reads it back
            // under that same culture.
            Oggi.Add(Controls.CustomDatePicker.MonthKey(DateTime.Now.Date.Month));
            Oggi.Add(DateTime.Now.Date.Year.ToString());

            // The stored date's parts are added to the fresh collection in place. Adding items
            // bypasses the setter, so this path leaves IsDirty unchanged.
            if (DettaglioAperto != null && DettaglioAperto?.DataPrevistaRisoluzione != null)
            {
                DateTime data = (DateTime)DettaglioAperto.DataPrevistaRisoluzione;
                DataPrevistaRisoluzioneAsDate.Add(data.Day < 10 ? "0" + data.Day.ToString() : data.Day.ToString());
                DataPrevistaRisoluzioneAsDate.Add(Controls.CustomDatePicker.MonthKey(data.Month));
                DataPrevistaRisoluzioneAsDate.Add(data.Year.ToString());
                // The picker's parts ("dd", month key, "yyyy") are read back and formatted with
                // Constants.DateTimeFormat in place of that token in StringEntroData.
                DataPrevistaRisoluzioneAsString = AppResources.StringEntroData.Replace(Constants.DateTimeFormat, Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]).ToString(Constants.DateTimeFormat));
            }
            else
            {
                // When no planned date is stored, the first attribute in order 1 to 5 whose
                // selected value has GGRisoluzione set decides the offset in days. For example, if
                // attribute 1 has none and attribute 2 has 15, the date becomes today plus 15, and
                // later attributes are ignored.
                int? gg = new int?[] { SelectedAttributo1?.GGRisoluzione,
                    SelectedAttributo2?.GGRisoluzione,
                    SelectedAttributo3?.GGRisoluzione,
                    SelectedAttributo4?.GGRisoluzione,
                    SelectedAttributo5?.GGRisoluzione }.FirstOrDefault(f => f.HasValue);

                // The int? array is scanned in attribute order, so FirstOrDefault returns the
                // first entry with a value. When no entry has one, the result is null, not 0.
                if (gg != null)
                {
                    UpdateDataRisoluzione((int)gg);
                }
                else
                {
                    // With no stored date and no offset, today is shown in the picker but the
                    // label is left empty.
                    DataPrevistaRisoluzioneAsDate = Oggi;
                    // The picker now shares the Oggi collection, and the setter marks the form
                    // dirty because the instance differs from the one created above.
                    DataPrevistaRisoluzioneAsString = string.Empty;
                }
            }

            // DettaglioAperto is read here without a null check, so the method needs it set. A
            // note that differs from the current one marks the form dirty.
            Nota = DettaglioAperto.Nota;
        }

        /// <summary>
        /// Sets the planned date to now plus the given number of days. For example, giorni 30
        /// starting from 15 Jan gives 14 Feb. Oggi is replaced with this date, so it no longer
        /// holds today.
        /// </summary>
        public void UpdateDataRisoluzione(int giorni)
        {
            // AddDays works on the current date and time and only the date parts are kept; a
            // negative count moves the date back.
            Oggi = new ObservableCollection<object>();
            DateTime data = DateTime.Now.AddDays(giorni);
            Oggi.Add(data.Date.Day < 10 ? "0" + data.Date.Day.ToString() : data.Date.Day.ToString());
            Oggi.Add(Controls.CustomDatePicker.MonthKey(data.Date.Month));
            Oggi.Add(data.Date.Year.ToString());
            // Assigning through the setter marks the form dirty and makes Oggi and the picker
            // refer to the same collection.
            DataPrevistaRisoluzioneAsDate = Oggi;
            // The label is built by converting the parts back with CustomDatePicker.ToDate, so it
            // shows the same day the picker holds.
            DataPrevistaRisoluzioneAsString = AppResources.StringEntroData.Replace(Constants.DateTimeFormat, Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]).ToString(Constants.DateTimeFormat));
        }

        /// <summary>
        /// Builds the attachment list for the open detail: stored attachments first, then evidence
        /// entries, with a map entry placed at the front when the detail is mapped.
        /// </summary>
        public void GetAllegati()
        {
            var allegati = new List<AuditAllegatiRisposta>();
            // Stored attachments and evidence exist only for an already saved detail. A new one
            // starts with an empty list.
            if (this.Dettaglio != null && this.Dettaglio.Count() > 0)
            {
                allegati = App.Database.GetListAllegatiRisposta(this.Audit.IdAudit, this.Domanda.IdRispostaGuid, this.DettaglioAperto.IdRispostaDettaglioGuid);
                foreach (AuditAllegatiRisposta allegato in allegati)
                {
                    // Only stored attachments go through GetImmagineAllegato. Evidence entries are
                    // added afterwards through the AuditAllegatiRisposta constructor instead.
                    GetImmagineAllegato(allegato);
                }

                //aggiungo le evidenze
                var evidenze = App.Database.GetListAuditEvidenze(this.Audit.IdAudit, this.Domanda.IdRispostaGuid, this.DettaglioAperto.IdRispostaDettaglioGuid);
                foreach (var item in evidenze)
                {
                    allegati.Add(new AuditAllegatiRisposta(item));
                }
            }

            //aggiungo la mappa
            if (DettaglioAperto.IsMappata == true)
            {
                // The map entry is built here rather than read from the database. It carries PKID
                // -1 and is added for a new detail too whenever IsMappata is true.
                allegati.Insert(0, new AuditAllegatiRisposta()
                {
                    PKID = -1,
                    NomeAllegato = AppResources.StringEditMappatura,
                    TipoAllegato = "Mappa",
                    Immagine = FunctionsHelper.SetImageString("icon_azioni_mappatura_dark.png")
                });
            }

            // The whole collection is replaced, so bindings see one property change rather than
            // item-level changes.
            ListaAllegati = new ObservableCollection<AuditAllegatiRisposta>(allegati);
        }


        /// <summary>
        /// Derives editability and toolbar visibility for the detail page from the audit, the
        /// category and the open detail.
        /// </summary>
        public void SetVisibilities()
        {
            // Editing is allowed only while the audit state is below 4 and the category is not
            // read-only.
            IsEnabled = Audit.IdStato < (int)StatoAudit.Completato && !Categoria.Readonly;
            // The inherited overload runs first. Any flag it sets that is also assigned below is
            // overwritten by those later lines, while CancellazioneNCVisibile and
            // AggiungiAllegatoMappaVisible are combined with its result instead.
            SetVisibilities(Audit.IdAudit);

            // In the branch below, && binds tighter than ?:, so the condition is IsEnabled and
            // state 1 together. A null open detail compares unequal to 1 and gives false.
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                // An existing detail's text can be edited only when it is in state 1 and answering
                // is allowed.
                IsTextEnabled = (IsEnabled && DettaglioAperto?.IdStatoNC == 1 ? RispondereQuestionarioEnabled : false);
            }
            else
            {
                // A new detail follows IsEnabled alone.
                IsTextEnabled = IsEnabled;
            }

            // Controls that belong to list, search, filter and completion views are switched off
            // on this page.
            AllegatoPrincipaleVisible = false;
            AddAuditVisible = false;
            SearchVisible = false;
            FilterVisible = false;
            FilterHomeVisible = false;
            ListaLavoriVisible = false;
            ListaLavoriCompletaVisible = false;
            DettaglioAuditVisible = false;
            NotificaListaLavoriVisible = false;
            CompletaVisible = false;
            // Deleting a finding is offered only in state mode and only when editing is allowed.
            CancellazioneNCVisibile = CancellazioneNCVisibile && IsVisibleStato && IsEnabled;
            // The add-map button is hidden once the detail is already mapped, since the map then
            // appears in the attachment list.
            AggiungiAllegatoMappaVisible = AggiungiAllegatoMappaVisible && DettaglioAperto.IsMappata != true;
        }


        //genero i bottoni degli allegati
        public void GeneraBottoniAllegati()
        {
            // Buttons are appended in a fixed order, and each one takes IsEnabled as it stands at
            // this call.
            var listaBottoni = new List<BottoneDomanda>();

            //inizializzo e carico la lista degli allegati disponibili
            if (AggiungiAllegatoNCVisible)
            {
                // Every attachment type in this block needs AggiungiAllegatoNCVisible as well as
                // its own flag.
                if (AggiungiAllegatoFSNCVisible)
                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachFsCommand,
                        TestoBottone = AppResources.StringAddFileSystem,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_caricaAllegato_dark.png")
                    });

                if (AggiungiAllegatoBarcodeNCVisible)
                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachBarcodeCommand,
                        TestoBottone = AppResources.StringAddBarcode,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_caricaAllegato_dark.png")
                    });

                // The photo flag adds three buttons sharing that one flag: photo without editing,
                // photo with editing, and gallery.
                if (AggiungiAllegatoFotoNCVisible)
                {
                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachPhotoNoEditCommand,
                        TestoBottone = "Foto",
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_fotoEdit_dark.png")
                    });

                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachPhotoCommand,
                        TestoBottone = AppResources.StringAddPhoto,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_fotoEdit_dark.png")
                    });

                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddGalleryCommand,
                        TestoBottone = AppResources.StringAddGallery,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_gallery_dark.png")
                    });
                }

                if (AggiungiAllegatoDisegnoNCVisible)
                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachDrawingCommand,
                        TestoBottone = AppResources.StringAddDrawing,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_disegno_dark.png")
                    });

                if (AggiungiAllegatoVideoNCVisible)
                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachVideoCommand,
                        TestoBottone = AppResources.StringAddVideo,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_video_dark.png")
                    });

                if (AggiungiAllegatoAudioNCVisible)
                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachAudioCommand,
                        TestoBottone = AppResources.StringAddAudio,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_audio_dark.png")
                    });

                if (AggiungiAllegatoEvidenzaNCVisible)
                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachEvidenzaCommand,
                        TestoBottone = AppResources.StringAddEvidenza,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_evidenze_dark.png")
                    });

                if (AggiungiAllegatoTabellaNCVisible)
                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachTabellaCommand,
                        TestoBottone = AppResources.StringAddTable,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_tabelle_dark.png")
                    });

                if (AggiungiAllegatoDocumentiNCVisible)
                    listaBottoni.Add(new BottoneDomanda()
                    {
                        IsButtonEnabled = IsEnabled,
                        ButtonCommand = AddAttachDocumentiCommand,
                        TestoBottone = AppResources.StringAddDocs,
                        ButtonImage = FunctionsHelper.SetImageString("icon_azioni_documenti_dark.png")
                    });
            }

            // The map button is outside the NC block, so it depends only on
            // AggiungiAllegatoMappaVisible, which SetVisibilities clears for a mapped detail.
            if (AggiungiAllegatoMappaVisible)
                listaBottoni.Add(new BottoneDomanda()
                {
                    IsButtonEnabled = IsEnabled,
                    ButtonCommand = AddAttachMappaCommand,
                    TestoBottone = AppResources.StringAddMaps,
                    ButtonImage = FunctionsHelper.SetImageString("icon_azioni_mappatura_dark.png")
                });

            // Replacing the collection raises a single property change for the button list.
            AllegatiDisponibili = new ObservableCollection<BottoneDomanda>(listaBottoni);
        }

        /// <summary>
        /// The attributo4 parameter is not used; the states are filtered by the attribute 4 value
        /// stored on the open detail.
        /// </summary>
        public void GestStati(int? attributo4)
        {
            // Assigning Stato may mark the form dirty and update the colour, and it becomes null
            // when the stored state is missing from the list.
            ListaStati = App.Database.GetStatiNCFilteredByInCarico(Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo4, DettaglioAperto.IdStatoNC);
            Stato = ListaStati.FirstOrDefault(w => w.IdStatoNC == dettaglioAperto.IdStatoNC);
        }

        /// <summary>
        /// Validates a new detail: text 1 is required, then the first NrAttributiObb attributes.
        /// Attribute 4 is also satisfied by a non-empty multiple selection.
        /// </summary>
        public bool CheckFormInsert()
        {
            // NrAttributiObb picks the case. A value outside 0 to 5 matches no case, so the result
            // stays true.
            var attribObb = TipoAudit.NrAttributiObb;
            var result = true;

            // The text check comes first: when it fails, the attributes are not examined and the
            // alert text refers to the text.
            if (string.IsNullOrEmpty(this.TestoNc1))
            {
                result = false;
                AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionTesto;
            }
            else
            {
                // An option with id 0 counts as not selected.
                switch (attribObb)
                {
                    case 0:
                        result = true;
                        break;
                    case 1:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0;
                        break;
                    case 2:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0;
                        break;
                    case 3:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0;
                        break;
                    // Example: with NrAttributiObb 4, attributes 1 to 3 selected, no single
                    // attribute 4 and two items in SelectedListAttributo4, the result is true.
                    case 4:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0
                            && ((this.SelectedAttributo4 != null && SelectedAttributo4.IdRisposteDettaglioAttributo != 0) || this.SelectedListAttributo4.Count > 0);
                        break;
                    case 5:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0
                            && ((this.SelectedAttributo4 != null && SelectedAttributo4.IdRisposteDettaglioAttributo != 0) || this.SelectedListAttributo4.Count > 0)
                            && this.SelectedAttributo5 != null && SelectedAttributo5.IdRisposteDettaglioAttributo != 0;
                        break;
                }

                // The alert text is set even when validation passes; callers read it only when the
                // result is false.
                if (attribObb > 0)
                {
                    // "NNN" in the resource text is replaced by the number of required attributes.
                    AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionAttributiN.Replace("NNN", attribObb.ToString());
                }
                else
                {
                    AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionAttributi;
                }
            }

            return result;
        }

        /// <summary>
        /// Validation on update: unlike insert, attribute 4 must be a single selection.
        /// </summary>
        public bool CheckFormUpdate()
        {
            // Applies the same text and count rules as CheckFormInsert; only the attribute 4
            // handling and the state check at the end differ.
            var attribObb = TipoAudit.NrAttributiObb;
            var result = true;

            if (string.IsNullOrEmpty(this.TestoNc1))
            {
                result = false;
                AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionTesto;
            }
            else
            {
                switch (attribObb)
                {
                    case 0:
                        result = true;
                        break;
                    case 1:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0;
                        break;
                    case 2:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0;
                        break;
                    case 3:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0;
                        break;
                    case 4:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo4 != null && SelectedAttributo4.IdRisposteDettaglioAttributo != 0;
                        break;
                    case 5:
                        result = this.SelectedAttributo1 != null && SelectedAttributo1.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo4 != null && SelectedAttributo4.IdRisposteDettaglioAttributo != 0
                            && this.SelectedAttributo5 != null && SelectedAttributo5.IdRisposteDettaglioAttributo != 0;
                        break;
                }

                if (attribObb > 0)
                {
                    AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionAttributiN.Replace("NNN", attribObb.ToString());
                }
                else
                {
                    AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionAttributi;
                }

                // When the state is shown, its check replaces the result of the attribute checks
                // and the alert text.
                if (IsVisibleStato)
                {
                    // Example: NrAttributiObb 2 with attribute 2 missing, but the state shown and
                    // set to a non-zero id, returns true with the state message in the alert.
                    result = this.Stato != null && this.Stato.IdStatoNC != 0;
                    AlertModel.Description = AppResources.StringMissingFieldsFormStato;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the audit state, then decides from the detail's state whether the question row must
        /// be rewritten. Stato must be non-null, because its id is read in each branch.
        /// </summary>
        protected async Task UpdateDomanda()
        {
            // The audit state is set to 3 before any question logic runs, so it changes even when
            // the question itself is left untouched.
            await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
            var dom = this.Domanda;
            var aggiornaDomanda = false;

            // A null Dettaglio means this is a new insert. Here only state 1 changes the
            // question's answer.
            if (this.Dettaglio == null)
            {
                // A new detail left with the default state from InitCombobox has id 1, so this
                // branch runs for it.
                if (this.Stato.IdStatoNC == 1)
                {
                    // RisposteNcDft is searched for the pattern "-" + answer + "|". For example,
                    // with answer "2" and RisposteNcDft "-2|-3|", the answer is reset to "0";
                    // otherwise the current answer is kept.
                    dom.Risposta = dom.RisposteNcDft != null && dom.RisposteNcDft.Contains($"-{dom.Risposta}|") ? "0" : dom.Risposta;
                    dom.DataRisposta = DateTime.Now;
                    dom.Sincronizzato = false;
                    aggiornaDomanda = true;
                }
            }
            else
            {
                // The blocks for states 3 and 4 and for states 5 and 6 are disjoint, so at most
                // one runs. Unlike the insert branch, DataRisposta and Sincronizzato are left
                // untouched here.
                if (this.Stato.IdStatoNC == 3 || this.Stato.IdStatoNC == 4)
                {
                    // The answer is only rewritten once no other detail of this question is still
                    // counted by ContaNcAsync with states 3 and 4. As long as the count is above
                    // zero, the question keeps its current answer.
                    var ncAperte = await App.Database.ContaNcAsync(Audit.IdAudit, Domanda.IdRispostaGuid, 3, 4);

                    // Only question types 1, 2, 9, 10 and 11 get their answer rewritten here; any
                    // other type is left unchanged even when the count is zero.
                    if (ncAperte == 0 && new int[] { 1, 2, 9, 10, 11 }.Contains(dom.IdTipoDomanda))
                    {
                        // Example: with the count at zero, state 3 sets the answer to "1" and
                        // state 4 sets it to "0".
                        if (this.Stato.IdStatoNC == 3)
                        {
                            dom.Risposta = "1";
                        }

                        if (this.Stato.IdStatoNC == 4)
                        {
                            dom.Risposta = "0";
                        }

                        aggiornaDomanda = true;
                    }
                }

                if (this.Stato.IdStatoNC == 5 || this.Stato.IdStatoNC == 6)
                {
                    // The same rule applies to states 5 and 6, but both of them set the answer to
                    // "1".
                    var ncAperte = await App.Database.ContaNcAsync(Audit.IdAudit, Domanda.IdRispostaGuid, 5, 6);

                    if (ncAperte == 0 && new int[] { 1, 2, 9, 10, 11 }.Contains(dom.IdTipoDomanda))
                    {
                        dom.Risposta = "1";
                        aggiornaDomanda = true;
                    }
                }
            }

            // The signatures update and the search for answers to duplicate run only when the
            // question row was actually written, so that they work on the saved answer.
            if (aggiornaDomanda)
            {
                await App.Database.UpdateAuditDomandeRisposteAsync(dom);
                await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);
                // A null question id is passed as 0.
                DuplicazioneHelper.CercaRisposteDaDuplicare(Domanda.IdAudit, Domanda.IdDomanda.GetValueOrDefault());
            }

            // IsDirty is cleared at the end even when the question was not updated, so it is
            // cleared regardless of whether anything was saved.
            IsDirty = false;
        }
        #endregion

        #region Utility
        /// <summary>
        /// Resets the form for a new entry. In state mode the first stored detail is reopened
        /// instead of a blank one. The init calls must run in this order, because the combobox
        /// setup relies on the open detail and the date logic relies on the selected attributes.
        /// </summary>
        public void SvuotaForm()
        {
            // The confirmation message and the details inserted by the previous entry are cleared
            // first.
            MessaggioInserimentoOk = string.Empty;
            DettagliInseriti = null;
            if (IsVisibleStato)
            {
                // In this mode Dettaglio must hold at least one item, because InitText reads
                // DettaglioAperto.Testo straight away.
                DettaglioAperto = Dettaglio?.FirstOrDefault();
            }
            else
            {
                DettaglioAperto = new AuditRisposteDettaglio();
            }
            // IsEnabled is forced to true here, without the audit state and read-only checks in
            // SetVisibilities.
            IsEnabled = true;

            // Assigning through the setter requires the current list to be non-null, because the
            // setter compares the old and new lists.
            SelectedListAttributo4 = new List<RisposteDettaglioAttributo>();

            InitText();
            InitCombobox();
            InitRisoluzione();
        }

        /// <summary>
        /// Packs the current context for navigation, passing DettagliInseriti as the detail list
        /// and marking the detail page as the origin. After SvuotaForm that list is null.
        /// </summary>
        public NavigationParameterModel GeneraParametro()
        {
            var navigationparameter = new NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = Checklist,
                Categoria = Categoria,
                Domanda = Domanda,
                Dettaglio = DettagliInseriti,
                NavigationFrom = NavigationFrom.Dettaglio
            };

            return navigationparameter;
        }

        /// <summary>
        /// Reads DettaglioAperto.Testo directly, not the TestoNc fields, so edits not yet saved to
        /// the detail are not included.
        /// </summary>
        public string GeneraTestoCompleto()
        {
            string risultato;
            // With several text fields, only the first "|" segment is returned.
            if (TipoAudit.NrCampiTestoNc > 1)
            {
                // Empty segments are dropped here, unlike in InitText. Testo "|b|c" returns "b"
                // here, while InitText puts "" in field 1. Testo must be non-null and hold at
                // least one non-empty segment for the split and index to succeed.
                risultato = DettaglioAperto.Testo.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)[0];
            }
            else
            {
                risultato = DettaglioAperto.Testo;
            }

            return risultato;
        }
        #endregion
    }
}
