/*
 * Drives the page where one non-conformity detail of an audit answer is created or edited through
 * coded attribute pickers. The constructor reads the navigation parameter and tells edit mode (a
 * non-empty Dettaglio) from insert mode. Once it has run, InitCombobox, InitRisoluzione,
 * GetAllegati, SetVisibilities and GeneraBottoniAllegati fill the combos, the due date and the
 * attachment area from the local database. Saving goes through InsertAction or UpdateAction, which
 * validate with CheckFormInsert or CheckFormUpdate, build each record with CompletaDettaglio,
 * write it, reconcile the parent answer in UpdateDomanda and signal the view through
 * MessagingCenter. Most attachment commands save first with the "F" flag and continue only on
 * success, handing the saved records on through DettagliInseriti.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using AuditManager.Models;
using AuditManager.Resx;
using AuditManager.Models.Tables;
using ZXing.Net.Mobile.Forms;
using ZXing;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using AuditManager.Shared.Extensions;
using static AuditManager.Helpers.FunctionsHelper;
using static AuditManager.Helpers.DuplicazioneHelper;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Views;
using AuditManager.Enums;
using AuditManager.Interfaces;
using AuditManager.Services;
using System.Net.Http;
using AuditManager.Controls;
using Xamarin.Forms.Internals;
using AuditManager.Views.Questionario.Popup;
using Rg.Plugins.Popup.Services;

namespace AuditManager.ViewModels
{
    /// <summary>
    /// Classe relativa al viewmodel del dettaglio della checklist
    /// </summary>
    public class DettaglioCodificatoViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Audit the detail belongs to. Its IdAudit keys every database lookup here, and its
        /// IdStato decides in SetVisibilities whether the form is editable.
        /// </summary>
        Audit audit = null;
        public Audit Audit
        {
            get => audit;
            set
            {
                audit = value;
                OnPropertyChanged(nameof(Audit));
            }
        }

        AuditChecklist checklist = null;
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
        /// Category of the question. Its DescCategoria starts the page title, and its Readonly flag
        /// disables editing in SetVisibilities.
        /// </summary>
        AuditCategorie categoria = null;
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
        /// Answered question the detail hangs off. Its IdRispostaGuid links details, attachments
        /// and signatures. Its default attribute ids preselect the combos for a new detail, and
        /// UpdateDomanda may rewrite its Risposta after a save.
        /// </summary>
        AuditDomandeRisposte domanda = null;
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
        /// Details received through navigation. A non-null, non-empty array means edit mode, and
        /// the save, attach, reset and attachment-list paths all test this before choosing update
        /// or insert.
        /// </summary>
        AuditRisposteDettaglio[] dettaglio = null;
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
        /// The record the form edits. In edit mode it is the first element of Dettaglio, so
        /// UpdateAction changes that element in place; otherwise it is a blank record that
        /// InitCombobox fills with macro-attribute ids.
        /// </summary>
        AuditRisposteDettaglio dettaglioAperto = null;
        public AuditRisposteDettaglio DettaglioAperto
        {
            get => dettaglioAperto;
            set
            {
                dettaglioAperto = value;
                OnPropertyChanged(nameof(DettaglioAperto));
            }
        }

        /// <summary>
        /// Set in the constructor from CloneJson of the opened detail, only in edit mode.
        /// </summary>
        AuditRisposteDettaglio oldDettaglioAperto = null;
        public AuditRisposteDettaglio OldDettaglioAperto
        {
            get => oldDettaglioAperto;
            set
            {
                oldDettaglioAperto = value;
                OnPropertyChanged(nameof(OldDettaglioAperto));
            }
        }

        /// <summary>
        /// Set once in the constructor as category description, " - ", question text.
        /// </summary>
        string pageTitle = string.Empty;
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
        /// Configuration of the audit type: how many attribute combos exist (NrAttributiNC), how
        /// many are mandatory (NrAttributiObb), how many NC text fields are used, and whether
        /// attribute 4 follows the audit subject.
        /// </summary>
        protected AuditTipiAudit TipoAudit { get; set; }

        /// <summary>
        /// Shared alert for failed form checks. Title and button are fixed in the constructor; each
        /// check rewrites only Description.
        /// </summary>
        protected AlertModel AlertModel { get; set; }

        /// <summary>
        /// Records written by the last save: one for an update, one per selected coded attribute
        /// for an insert. GeneraParametro passes them to the next page and the file-system
        /// attachment path stores files against them.
        /// </summary>
        AuditRisposteDettaglio[] dettagliInseriti = null;
        public AuditRisposteDettaglio[] DettagliInseriti
        {
            get => dettagliInseriti;
            set
            {
                dettagliInseriti = value;
                OnPropertyChanged(nameof(DettagliInseriti));
            }
        }

        string messaggioInserimentoOk = string.Empty;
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
        /// Attachment rows of the open detail, rebuilt by GetAllegati. A row with PKID -1 stands
        /// for the detail's map, not for a file.
        /// </summary>
        ObservableCollection<AuditManager.Models.Tables.AuditAllegatiRisposta> listaAllegati;
        public ObservableCollection<AuditManager.Models.Tables.AuditAllegatiRisposta> ListaAllegati
        {
            get => listaAllegati;
            set
            {
                listaAllegati = value;
                OnPropertyChanged(nameof(ListaAllegati));
            }
        }

        /// <summary>
        /// False for a new detail until a date pick finds the form valid with at least one
        /// attachment button available; set true in the constructor in edit mode.
        /// </summary>
        bool listaAllegatiVisibile = false;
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
        /// Buttons offered for adding attachments, rebuilt by GeneraBottoniAllegati from the
        /// permission flags.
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
        /// The setter marks the form dirty only when the text actually changes; UpdateDomanda
        /// clears the flag after each successful save.
        /// </summary>
        string testoNc = string.Empty;
        public string TestoNc
        {
            get => testoNc;
            set
            {
                if (testoNc != value)
                {
                    IsDirty = true;
                }

                testoNc = value;
                OnPropertyChanged(nameof(TestoNc));
            }
        }

        /// <summary>
        /// Loaded from the open detail by InitRisoluzione and written back to the record by both
        /// save paths; a real change marks the form dirty like TestoNc.
        /// </summary>
        string nota = string.Empty;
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

        /// <summary>
        /// Copied from the opened detail in the constructor in edit mode; stays null for a new
        /// detail, as does PKIDOrigine.
        /// </summary>
        int? pkidBackEnd = null;
        public int? PKIDBackEnd
        {
            get => pkidBackEnd;
            set
            {
                pkidBackEnd = value;
                OnPropertyChanged(nameof(PKIDBackEnd));
            }
        }

        int? pkidOrigine = null;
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
        /// Combos 2 to 5 are visible when the audit type defines at least that many attributes and
        /// the base AttributiVisibile flag is on; InitCombobox sets all four.
        /// </summary>
        bool isVisibleAttributo2 = false;
        public bool IsVisibleAttributo2
        {
            get => isVisibleAttributo2;
            set
            {
                isVisibleAttributo2 = value;
                OnPropertyChanged(nameof(IsVisibleAttributo2));
            }
        }

        bool isVisibleAttributo3 = false;
        public bool IsVisibleAttributo3
        {
            get => isVisibleAttributo3;
            set
            {
                isVisibleAttributo3 = value;
                OnPropertyChanged(nameof(IsVisibleAttributo3));
            }
        }

        bool isVisibleAttributo4 = false;
        public bool IsVisibleAttributo4
        {
            get => isVisibleAttributo4;
            set
            {
                isVisibleAttributo4 = value;
                OnPropertyChanged(nameof(IsVisibleAttributo4));
            }
        }

        bool isAttributo4Multiplo = false;
        public bool IsAttributo4Multiplo
        {
            get => isAttributo4Multiplo;
            set
            {
                isAttributo4Multiplo = value;
                OnPropertyChanged(nameof(IsAttributo4Multiplo));
            }
        }

        bool isVisibleAttributo5 = false;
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
        /// Placeholders for combos 2 to 5 come from the macro-attribute descriptions; InitCombobox
        /// appends " *" to the mandatory ones.
        /// </summary>
        string placeholderAttributo2 = string.Empty;
        public string PlaceholderAttributo2
        {
            get => placeholderAttributo2;
            set
            {
                placeholderAttributo2 = value;
                OnPropertyChanged(nameof(PlaceholderAttributo2));
            }
        }

        string placeholderAttributo3 = string.Empty;
        public string PlaceholderAttributo3
        {
            get => placeholderAttributo3;
            set
            {
                placeholderAttributo3 = value;
                OnPropertyChanged(nameof(PlaceholderAttributo3));
            }
        }

        string placeholderAttributo4 = string.Empty;
        public string PlaceholderAttributo4
        {
            get => placeholderAttributo4;
            set
            {
                placeholderAttributo4 = value;
                OnPropertyChanged(nameof(PlaceholderAttributo4));
            }
        }

        string placeholderAttributo5 = string.Empty;
        public string PlaceholderAttributo5
        {
            get => placeholderAttributo5;
            set
            {
                placeholderAttributo5 = value;
                OnPropertyChanged(nameof(PlaceholderAttributo5));
            }
        }

        /// <summary>
        /// Choice lists for attributes 2 to 5. InitCombobox first resets their backing fields to
        /// empty lists, so the FirstOrDefault lookups on them work even when the audit type defines
        /// fewer attributes.
        /// </summary>
        List<RisposteDettaglioAttributo> risposteDettaglioAttributoList2 = null;
        public List<RisposteDettaglioAttributo> RisposteDettaglioAttributoList2
        {
            get => risposteDettaglioAttributoList2;
            set
            {
                risposteDettaglioAttributoList2 = value;
                OnPropertyChanged(nameof(RisposteDettaglioAttributoList2));
            }
        }

        List<RisposteDettaglioAttributo> risposteDettaglioAttributoList3 = null;
        public List<RisposteDettaglioAttributo> RisposteDettaglioAttributoList3
        {
            get => risposteDettaglioAttributoList3;
            set
            {
                risposteDettaglioAttributoList3 = value;
                OnPropertyChanged(nameof(RisposteDettaglioAttributoList3));
            }
        }

        List<RisposteDettaglioAttributo> risposteDettaglioAttributoList4 = null;
        public List<RisposteDettaglioAttributo> RisposteDettaglioAttributoList4
        {
            get => risposteDettaglioAttributoList4;
            set
            {
                risposteDettaglioAttributoList4 = value;
                OnPropertyChanged(nameof(RisposteDettaglioAttributoList4));
            }
        }

        List<RisposteDettaglioAttributo> risposteDettaglioAttributoList5 = null;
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
        /// Assigning a different item marks the form dirty, reassigning the same one does not;
        /// attributes 3 to 5 follow the same rule.
        /// </summary>
        RisposteDettaglioAttributo selectedAttributo2 = null;
        public RisposteDettaglioAttributo SelectedAttributo2
        {
            get
            {
                return selectedAttributo2;
            }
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

        RisposteDettaglioAttributo selectedAttributo3 = null;
        public RisposteDettaglioAttributo SelectedAttributo3
        {
            get
            {
                return selectedAttributo3;
            }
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

        RisposteDettaglioAttributo selectedAttributo4 = null;
        public RisposteDettaglioAttributo SelectedAttributo4
        {
            get
            {
                return selectedAttributo4;
            }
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

        RisposteDettaglioAttributo selectedAttributo5 = null;
        public RisposteDettaglioAttributo SelectedAttributo5
        {
            get
            {
                return selectedAttributo5;
            }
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
        /// Candidates for coded attribute 1, the multi-select one. On a phone or with coded entry
        /// only entries flagged Codificato are kept.
        /// </summary>
        List<RisposteDettaglioAttributoCodificatoXF> risposteDettaglioAttributoList = null;
        public List<RisposteDettaglioAttributoCodificatoXF> RisposteDettaglioAttributoList
        {
            get => risposteDettaglioAttributoList;
            set
            {
                risposteDettaglioAttributoList = value;
                OnPropertyChanged(nameof(RisposteDettaglioAttributoList));
            }
        }

        /// <summary>
        /// Label of the attribute 1 picker, taken from macro attribute 1. It gets no " *" marker
        /// here; both form checks require at least one coded attribute anyway.
        /// </summary>
        string placeholderAttributo = string.Empty;
        public string PlaceholderAttributo
        {
            get => placeholderAttributo;
            set
            {
                placeholderAttributo = value;
                OnPropertyChanged(nameof(PlaceholderAttributo));
            }
        }

        /// <summary>
        /// Coded attributes chosen for attribute 1. An insert writes one record per entry, an
        /// update applies only the first. Only replacing the whole collection marks the form dirty;
        /// adding to it does not go through the setter.
        /// </summary>
        ObservableCollection<RisposteDettaglioAttributoCodificatoXF> selectedAttributi = null;
        public ObservableCollection<RisposteDettaglioAttributoCodificatoXF> SelectedAttributi
        {
            get
            {
                return selectedAttributi;
            }
            set
            {
                if (selectedAttributi != value)
                {
                    IsDirty = true;
                }

                selectedAttributi = value;
                OnPropertyChanged(nameof(SelectedAttributi));
            }
        }

        /// <summary>
        /// Set true only in the constructor in edit mode, and read again as the edit-mode flag by
        /// SvuotaForm and SetVisibilities.
        /// </summary>
        bool isVisibleStato = false;
        public bool IsVisibleStato
        {
            get => isVisibleStato;
            set
            {
                isVisibleStato = value;
                OnPropertyChanged(nameof(IsVisibleStato));
            }
        }

        /// <summary>
        /// The setter recolours ColoreStato only when the new state is non-null and has a colour;
        /// otherwise the previous colour stays.
        /// </summary>
        ComboboxItem stato = null;
        public ComboboxItem Stato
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

                if (Stato != null && !string.IsNullOrEmpty(Stato.Colore))
                {
                    ColoreStato = FunctionsHelper.GetColorFromHexString(Stato.Colore);
                }
            }
        }

        Color coloreStato;
        public Color ColoreStato
        {
            get => coloreStato;
            set
            {
                coloreStato = value;
                OnPropertyChanged(nameof(ColoreStato));
            }
        }

        /// <summary>
        /// States offered for an existing detail, filtered by the attribute 4 value and the current
        /// state. For a new detail it stays empty and Stato defaults to Verde.
        /// </summary>
        List<ComboboxItem> listaStati = null;
        public List<ComboboxItem> ListaStati
        {
            get => listaStati;
            set
            {
                listaStati = value;
                OnPropertyChanged(nameof(ListaStati));
            }
        }

        /// <summary>
        /// Display text of the due date. An empty string means no due date is set, and
        /// CompletaDettaglio then computes one from the attributes' resolution days.
        /// </summary>
        string dataPrevistaRisoluzioneAsString = string.Empty;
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
        /// Due date as the picker's three parts: two-digit day, month key, year.
        /// CustomDatePicker.ToDate turns them back into a DateTime in that order.
        /// </summary>
        ObservableCollection<object> dataPrevistaRisoluzioneAsDate = null;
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

        /// <summary>
        /// Scratch three-part date rebuilt by InitRisoluzione for today and by
        /// UpdateDataRisoluzione for today plus a number of days; both may hand it to
        /// DataPrevistaRisoluzioneAsDate.
        /// </summary>
        protected ObservableCollection<object> Oggi = null;

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per salvare un nuovo dettaglio
        /// </summary>
        public Command<string> SaveDetailCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per aggiornare un dettaglio esistente
        /// </summary>
        public Command<string> UpdateDetailCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per cancellare un dettaglio esistente
        /// </summary>
        public Command CancellaDettaglioCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per resettare il form
        /// </summary>
        public Command ResetDetailCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per aprire il picker
        /// </summary>
        public Command OpenPickerCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per aggiornare le data nel picker
        /// </summary>
        public Command<ObservableCollection<object>> DataPrevistaRisoluzioneCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare un file da filesystem
        /// </summary>
        public Command AddAttachFsCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare una foto
        /// </summary>
        public Command AddAttachPhotoCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare una foto senza pasare per l'editor
        /// </summary>
        public Command AddAttachPhotoNoEditCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare una immagine dall'archivio del telefono
        /// </summary>
        public Command AddGalleryCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare un disegno
        /// </summary>
        public Command AddAttachDrawingCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare un video
        /// </summary>
        public Command AddAttachVideoCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare un audio
        /// </summary>
        public Command AddAttachAudioCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare una evidenza
        /// </summary>
        public Command AddAttachEvidenzaCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare una tabella
        /// </summary>
        public Command AddAttachTabellaCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare un documento
        /// </summary>
        public Command AddAttachDocumentiCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare una mappa
        /// </summary>
        public Command AddAttachMappaCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per allegare un codice a barre
        /// </summary>
        public Command AddAttachBarcodeCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per aprire un allegato
        /// </summary>
        public Command<Guid> OpenAttachCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per aggiungere un allegato
        /// </summary>
        public Command AttachCommand { get; set; }

        /// <summary>
        /// Command che contiene il riferimento del metodo da eseguire per cancellare un allegato
        /// </summary>
        public Command<Guid> DeleteAttachCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Costruttore con parametri
        /// </summary>
        /// <param name="parametro">Parametro di navigazione</param>
        public DettaglioCodificatoViewModel(NavigationParameterModel parametro)
        {
            IsVisible = true;
            // IsOnline takes the app setting at the moment the page is built.
            IsOnline = Settings.IsAppOnline;

            Audit = parametro.Audit;
            Checklist = parametro.Checklist;
            Categoria = parametro.Categoria;
            Domanda = parametro.Domanda;
            Dettaglio = parametro.Dettaglio;
            // Categoria and Domanda must be present in the parameter, since the title dereferences
            // both.
            PageTitle = Categoria.DescCategoria + " - " + Domanda.Testo;

            // A non-empty Dettaglio opens the first stored detail for editing.
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                DettaglioAperto = Dettaglio?.FirstOrDefault();
                OldDettaglioAperto = DettaglioAperto.CloneJson();
                PKIDBackEnd = DettaglioAperto.PKIDBackEnd;
                PKIDOrigine = DettaglioAperto.PKIDOrigine;
                // Only edit mode shows the state picker and starts with the attachment list
                // visible.
                IsVisibleStato = true;
                ListaAllegatiVisibile = true;
                TestoNc = DettaglioAperto.Testo;
            }
            else
            {
                // A blank record gives InitCombobox somewhere to write the macro-attribute ids and
                // InitRisoluzione an empty due date to read.
                DettaglioAperto = new AuditRisposteDettaglio();
                ListaAllegatiVisibile = false;
            }

            // Only the first audit type row is kept. InitCombobox, the form checks and
            // GeneraTestoCompleto dereference TipoAudit, so a matching row must exist.
            TipoAudit = App.Database.GetAuditTipiAudit(Audit.IdAudit).FirstOrDefault();

            AlertModel = new AlertModel
            {
                Title = AppResources.StringMissingFieldsFormTitle,
                OkButton = AppResources.LabelOK,
            };

            // Both collections start empty so bindings have an instance before GetAllegati and
            // GeneraBottoniAllegati replace them.
            ListaAllegati = new ObservableCollection<AuditAllegatiRisposta>();
            AllegatiDisponibili = new ObservableCollection<BottoneDomanda>();

            // Save and update take a string flag from the view: "S" ends with a navigation
            // message, while "F", used internally by the attachment paths, only saves. Commands
            // with a Guid receive an attachment id.
            SaveDetailCommand = new Command<string>(async (s) => await ExecuteSaveDetailCommand(s));
            UpdateDetailCommand = new Command<string>(async (s) => await ExecuteUpdateDetailCommand(s));
            CancellaDettaglioCommand = new Command(async () => await ExecuteCancellaDettaglioCommand());
            ResetDetailCommand = new Command(() => ExecuteResetDetailCommand());
            OpenPickerCommand = new Command(() => ExecuteOpenPickerCommand());
            DataPrevistaRisoluzioneCommand = new Command<ObservableCollection<object>>((obj) => ExecuteDataPrevistaRisoluzioneCommand(obj));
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
            SyncCommand = new Command(async () => await ExecuteSyncCommand());
            OpenAttachCommand = new Command<Guid>(async (id) => await ExecuteOpenAttachCommand(id));
            AttachCommand = new Command(async () => await ExecuteAttachCommand());
            DeleteAttachCommand = new Command<Guid>(async (id) => await ExecuteDeleteAttachCommand(id));
            StampaQRCodeCommand = new Command(async () => await ExecuteStampaQRCodeCommand());

            // SoggettoAudit is loaded last but must be set before InitCombobox, which matches
            // attribute 4 by its description when the audit type assigns details to the audit
            // subject.
            SoggettoAudit = App.Database.GetAuditSoggettiByAudit(Audit.IdAudit);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds every attribute picker and the state picker for DettaglioAperto. Attribute 1 is
        /// always loaded; attributes 2 to 5 load in a nested chain, each only when NrAttributiNC
        /// exceeds the previous index. Selections then come from the stored detail in edit mode or
        /// from the question defaults for a new one. It writes the macro-attribute ids into
        /// DettaglioAperto, so DettaglioAperto must be set first.
        /// </summary>
        public void InitCombobox()
        {
            RisposteDettaglioMacroAttributo risposteDettaglioMacroAttributo1 = null;

            RisposteDettaglioMacroAttributo risposteDettaglioMacroAttributo2 = null;
            risposteDettaglioAttributoList2 = new List<RisposteDettaglioAttributo>();

            RisposteDettaglioMacroAttributo risposteDettaglioMacroAttributo3 = null;
            risposteDettaglioAttributoList3 = new List<RisposteDettaglioAttributo>();

            RisposteDettaglioMacroAttributo risposteDettaglioMacroAttributo4 = null;
            risposteDettaglioAttributoList4 = new List<RisposteDettaglioAttributo>();

            RisposteDettaglioMacroAttributo risposteDettaglioMacroAttributo5 = null;
            risposteDettaglioAttributoList5 = new List<RisposteDettaglioAttributo>();

            // Example: NrAttributiNC = 3 with AttributiVisibile on shows combos 2 and 3 and hides
            // 4 and 5.
            IsVisibleAttributo2 = TipoAudit.NrAttributiNC > 1 && AttributiVisibile;
            IsVisibleAttributo3 = TipoAudit.NrAttributiNC > 2 && AttributiVisibile;
            IsVisibleAttributo4 = TipoAudit.NrAttributiNC > 3 && AttributiVisibile;
            IsVisibleAttributo5 = TipoAudit.NrAttributiNC > 4 && AttributiVisibile;

            // The attribute 1 list is reset through its field; the assignment through the property
            // a few steps on raises the notification.
            risposteDettaglioAttributoList = new List<RisposteDettaglioAttributoCodificatoXF>();

            // "this." is needed because the edit branch declares a local listaStati; the states
            // loaded there are added into this field's list through ListaStati.
            this.listaStati = new List<ComboboxItem>();

            // A new collection through the setter, so each rebuild marks the form dirty; the
            // preselection below adds into it.
            SelectedAttributi = new ObservableCollection<RisposteDettaglioAttributoCodificatoXF>();

            // Macro attribute 1 of the audit type must exist: its id is read with .Value in the
            // query below, which throws when it is null.
            risposteDettaglioMacroAttributo1 = App.Database.GetRisposteDettaglioMacroAttributo(1, TipoAudit.IdTipoAudit)?.FirstOrDefault();
            PlaceholderAttributo = risposteDettaglioMacroAttributo1?.DescRisposteDettaglioMacroAttributo;
            DettaglioAperto.IdRisposteDettaglioMacroAttributo1 = risposteDettaglioMacroAttributo1?.IdRisposteDettaglioMacroAttributo;
            RisposteDettaglioAttributoList = App.Database.GetRisposteDettaglioAttributoCodificato(DettaglioAperto.IdRisposteDettaglioMacroAttributo1.Value, Audit.IdAudit, Domanda.IdDomanda.Value, DettaglioAperto.IdRisposteDettaglioAttributo1, DettaglioAperto?.NcMultipla);

            // On a phone, or when the audit type uses coded entry, only entries flagged Codificato
            // stay in the list; otherwise uncoded entries are offered as well.
            if (Device.Idiom == TargetIdiom.Phone || TipoAudit.TipoInserimentoNC == (int)TipoDettaglioNC.Codificato)
                RisposteDettaglioAttributoList = RisposteDettaglioAttributoList.Where(w => w.Codificato == true).ToList();

            // Each deeper level is read only inside the previous one, so with NrAttributiNC = 2
            // only attribute 2 is loaded and lists 3 to 5 stay empty.
            if (TipoAudit.NrAttributiNC > 1)
            {
                risposteDettaglioMacroAttributo2 = App.Database.GetRisposteDettaglioMacroAttributo(2, TipoAudit.IdTipoAudit)?.FirstOrDefault();
                PlaceholderAttributo2 = risposteDettaglioMacroAttributo2?.DescRisposteDettaglioMacroAttributo;
                DettaglioAperto.IdRisposteDettaglioMacroAttributo2 = risposteDettaglioMacroAttributo2?.IdRisposteDettaglioMacroAttributo;
                RisposteDettaglioAttributoList2 = App.Database.GetRisposteDettaglioAttributo(DettaglioAperto.IdRisposteDettaglioMacroAttributo2.Value, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo2);

                if (TipoAudit.NrAttributiNC > 2)
                {
                    risposteDettaglioMacroAttributo3 = App.Database.GetRisposteDettaglioMacroAttributo(3, TipoAudit.IdTipoAudit)?.FirstOrDefault();
                    PlaceholderAttributo3 = risposteDettaglioMacroAttributo3?.DescRisposteDettaglioMacroAttributo;
                    DettaglioAperto.IdRisposteDettaglioMacroAttributo3 = risposteDettaglioMacroAttributo3?.IdRisposteDettaglioMacroAttributo;
                    RisposteDettaglioAttributoList3 = App.Database.GetRisposteDettaglioAttributo(DettaglioAperto.IdRisposteDettaglioMacroAttributo3.Value, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo3);

                    if (TipoAudit.NrAttributiNC > 3)
                    {
                        risposteDettaglioMacroAttributo4 = App.Database.GetRisposteDettaglioMacroAttributo(4, TipoAudit.IdTipoAudit)?.FirstOrDefault();
                        PlaceholderAttributo4 = risposteDettaglioMacroAttributo4?.DescRisposteDettaglioMacroAttributo;
                        DettaglioAperto.IdRisposteDettaglioMacroAttributo4 = risposteDettaglioMacroAttributo4?.IdRisposteDettaglioMacroAttributo;
                        // Attribute 4 is the only query that also receives FlagInCaricoASoggetto
                        // and the audit subject's description.
                        RisposteDettaglioAttributoList4 = App.Database.GetRisposteDettaglioAttributo(DettaglioAperto.IdRisposteDettaglioMacroAttributo4.Value, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo4, null, TipoAudit.FlagInCaricoASoggetto, SoggettoAudit?.DescSoggetto);

                        if (TipoAudit.NrAttributiNC > 4)
                        {
                            risposteDettaglioMacroAttributo5 = App.Database.GetRisposteDettaglioMacroAttributo(5, TipoAudit.IdTipoAudit)?.FirstOrDefault();
                            PlaceholderAttributo5 = risposteDettaglioMacroAttributo5?.DescRisposteDettaglioMacroAttributo;
                            DettaglioAperto.IdRisposteDettaglioMacroAttributo5 = risposteDettaglioMacroAttributo5?.IdRisposteDettaglioMacroAttributo;
                            RisposteDettaglioAttributoList5 = App.Database.GetRisposteDettaglioAttributo(DettaglioAperto.IdRisposteDettaglioMacroAttributo5.Value, Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo5);
                        }
                    }
                }
            }

            // Mandatory markers are independent of the nested loading: NrAttributiObb = 3 appends
            // " *" to placeholders 2 and 3, while 4 and 5 stay plain.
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

            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                // On an existing detail, the saved attribute 1 is preselected when it is still in
                // the filtered list. If it is not, dat is null and nothing is preselected.
                var dat = RisposteDettaglioAttributoList.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo1);
                if (dat != null)
                {
                    dat.IsSelected = true;
                    SelectedAttributi.Add(dat);
                }
                // Attributes 2 to 5 are matched by their stored ids; a stored id that matches
                // nothing leaves that combo at null.
                SelectedAttributo2 = RisposteDettaglioAttributoList2.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo2);
                SelectedAttributo3 = RisposteDettaglioAttributoList3.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo3);
                SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo4);
                SelectedAttributo5 = RisposteDettaglioAttributoList5.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo5);

                // States are filtered by the stored attribute 4 and the current state. The display
                // name is the Italian description when the UI language is Italian, otherwise the
                // English one.
                var listaStati = App.Database.GetStatiNCFilteredByInCarico(Audit.IdAudit, DettaglioAperto?.IdRisposteDettaglioAttributo4, DettaglioAperto.IdStatoNC);

                foreach (var item in listaStati)
                {
                    ListaStati.Add(new ComboboxItem() { ID = item.IdStatoNC, Name = App.CultureInfo.TwoLetterISOLanguageName == "it" ? item.DescStatoNC : item.DescStatoEng, Colore = item.ColoreStatoNC });
                }

                // Stato goes through its setter, which also recolours ColoreStato; a stored state
                // missing from the filtered list leaves Stato null and the colour unchanged.
                Stato = ListaStati.Where(w => w.ID == DettaglioAperto.IdStatoNC).FirstOrDefault();
            }
            else
            {
                // For a new detail the question's default attribute 1 is preselected only if it is
                // a coded entry.
                var datAttributo = RisposteDettaglioAttributoList.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo1 && w.Codificato == true);
                if (datAttributo != null)
                {
                    datAttributo.IsSelected = true;
                    SelectedAttributi.Add(datAttributo);
                }

                SelectedAttributo2 = RisposteDettaglioAttributoList2.FirstOrDefault(f => f.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo2);
                SelectedAttributo3 = RisposteDettaglioAttributoList3.FirstOrDefault(f => f.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo3);

                // When the audit type assigns details to the audit subject, attribute 4 is matched
                // by description against SoggettoAudit, which must then be non-null; otherwise the
                // question's default id is used.
                if (TipoAudit.FlagInCaricoASoggetto == true)
                {
                    SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(f => f.DescRisposteDettaglioAttributo == SoggettoAudit.DescSoggetto);
                }
                else
                {
                    SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(f => f.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo4);
                }

                SelectedAttributo5 = RisposteDettaglioAttributoList5.FirstOrDefault(f => f.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo5);

                // Only when no state exists yet: a new detail gets the Verde state and a black
                // colour, so a rebuild after sync keeps the current one. UpdateDomanda tests this
                // state to decide whether the answer changes.
                if (Stato == null)
                {
                    Stato = new ComboboxItem()
                    {
                        ID = (int)StatoCriticita.Verde,
                        Colore = "#000000"
                    };
                }
            }
        }

        /// <summary>
        /// Prepares the due-date picker. Oggi always gets today's date as three strings.
        /// DataPrevistaRisoluzioneAsDate gets the stored due date when the open detail has one,
        /// otherwise Oggi, and the display string is filled only in the first case. It also reloads
        /// Nota from the open detail, replacing any unsaved note text.
        /// </summary>
        public void InitRisoluzione()
        {
            Oggi = new ObservableCollection<object>();
            // The field is replaced directly, so this reset neither raises a notification nor
            // marks the form dirty; the Add calls below use only the getter.
            dataPrevistaRisoluzioneAsDate = new ObservableCollection<object>();

            // Days below 10 are zero-padded, e.g. day 7 becomes "07", so every day part has two
            // digits.
            if (DateTime.Now.Date.Day < 10)
            {
                Oggi.Add("0" + DateTime.Now.Date.Day.ToString());
            }
            else
            {
                Oggi.Add(DateTime.Now.Date.Day.ToString());
            }

            // The month key is the date picker's (at most three letters of the month name in the
            // current culture); CustomDatePicker.ToDate reads it back.
            Oggi.Add(Controls.CustomDatePicker.MonthKey(DateTime.Now.Date.Month));
            Oggi.Add(DateTime.Now.Date.Year.ToString());

            if (DettaglioAperto != null &&
                DettaglioAperto?.DataPrevistaRisoluzione != null)
            {
                DateTime dataPrevistaRisoluzione = DettaglioAperto.DataPrevistaRisoluzione.Value;

                if (dataPrevistaRisoluzione.Day < 10)
                {
                    DataPrevistaRisoluzioneAsDate.Add("0" + dataPrevistaRisoluzione.Day.ToString());
                }
                else
                {
                    DataPrevistaRisoluzioneAsDate.Add(dataPrevistaRisoluzione.Day.ToString());
                }

                DataPrevistaRisoluzioneAsDate.Add(Controls.CustomDatePicker.MonthKey(dataPrevistaRisoluzione.Month));
                DataPrevistaRisoluzioneAsDate.Add(dataPrevistaRisoluzione.Year.ToString());
                // The display text is StringEntroData with its Constants.DateTimeFormat token
                // replaced by the date, formatted after a round trip through
                // CustomDatePicker.ToDate from the three parts.
                DataPrevistaRisoluzioneAsString = AppResources.StringEntroData.Replace(Constants.DateTimeFormat, Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]).ToString(Constants.DateTimeFormat));
            }
            else
            {
                // With no stored date the picker shows today. It is assigned through the setter,
                // which marks the form dirty since Oggi is a different collection. The empty
                // string records that no due date was chosen.
                DataPrevistaRisoluzioneAsDate = Oggi;
                DataPrevistaRisoluzioneAsString = String.Empty;
            }

            // Goes through the setter, so a note that differs from the current text marks the form
            // dirty.
            Nota = DettaglioAperto.Nota;
        }

        /// <summary>
        /// Sets the due date to now plus giorni days and displays it. Example: if the shifted date
        /// falls on day 4, the parts are "04", that month's key and the year, and the display
        /// string becomes non-empty, which CompletaDettaglio then treats as a chosen date.
        /// </summary>
        public void UpdateDataRisoluzione(int giorni)
        {
            Oggi = new ObservableCollection<object>();

            // AddDays keeps the time of day; only the date parts are used below.
            var risoluzione = DateTime.Now.AddDays(giorni);
            if (risoluzione.Date.Day < 10)
            {
                Oggi.Add("0" + risoluzione.Date.Day.ToString());
            }
            else
            {
                Oggi.Add(risoluzione.Date.Day.ToString());
            }

            Oggi.Add(Controls.CustomDatePicker.MonthKey(risoluzione.Date.Month));
            Oggi.Add(risoluzione.Date.Year.ToString());

            DataPrevistaRisoluzioneAsDate = Oggi;
            DataPrevistaRisoluzioneAsString = AppResources.StringEntroData.Replace(Constants.DateTimeFormat, Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]).ToString(Constants.DateTimeFormat));
        }

        /// <summary>
        /// Metodo utilizzato per generare un nuovo dettaglio nc
        /// </summary>
        /// <param name="dettaglio">Oggetto che rappresenta il nuovo dettaglio</param>
        private AuditRisposteDettaglio CompletaDettaglio(AuditRisposteDettaglio dettaglio, RisposteDettaglioAttributoCodificatoXF attributo)
        {
            // Fills a record from the form: attribute 1 from the given coded entry, attributes 2
            // to 5 from the current single selections (null where nothing is chosen), then the
            // text and the due date. It changes and returns the same object it receives.
            dettaglio.IdRisposteDettaglioMacroAttributo1 = attributo.IdRisposteDettaglioMacroAttributo;
            dettaglio.IdRisposteDettaglioMacroAttributo2 = SelectedAttributo2?.IdRisposteDettaglioMacroAttributo;
            dettaglio.IdRisposteDettaglioMacroAttributo3 = SelectedAttributo3?.IdRisposteDettaglioMacroAttributo;
            dettaglio.IdRisposteDettaglioMacroAttributo4 = SelectedAttributo4?.IdRisposteDettaglioMacroAttributo;
            dettaglio.IdRisposteDettaglioMacroAttributo5 = SelectedAttributo5?.IdRisposteDettaglioMacroAttributo;
            dettaglio.IdRisposteDettaglioAttributo1 = attributo.IdRisposteDettaglioAttributo;
            dettaglio.IdRisposteDettaglioAttributo2 = SelectedAttributo2?.IdRisposteDettaglioAttributo;
            dettaglio.IdRisposteDettaglioAttributo3 = SelectedAttributo3?.IdRisposteDettaglioAttributo;
            dettaglio.IdRisposteDettaglioAttributo4 = SelectedAttributo4?.IdRisposteDettaglioAttributo;
            dettaglio.IdRisposteDettaglioAttributo5 = SelectedAttributo5?.IdRisposteDettaglioAttributo;

            // A coded description may hold a short and a long part separated by "|||". Example:
            // "A|||B" gives the text "B", and a plain "A" gives StringDifetto + ": A". Empty
            // pieces are dropped first, so "|||B" counts as a single part and becomes
            // StringDifetto + ": B".
            var arrayTestoFinoAlPrimoAccapo = attributo.DescRisposteDettaglioAttributo.Split(new[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);

            if (arrayTestoFinoAlPrimoAccapo.Length > 1)
            {
                dettaglio.Testo = arrayTestoFinoAlPrimoAccapo[1] ?? "";
            }
            else
            {
                dettaglio.Testo = AppResources.StringDifetto + ": " + arrayTestoFinoAlPrimoAccapo[0];
            }

            // A non-empty display string means a due date is set (stored, picked or computed), and
            // the picker parts are saved.
            if (!String.IsNullOrEmpty(DataPrevistaRisoluzioneAsString))
            {
                dettaglio.DataPrevistaRisoluzione = Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]);
            }
            else
            {
                // Otherwise the first resolution-days value found, in the order attribute 1 to 5,
                // sets the date. Example: attribute 1 without days and attribute 2 with 15 gives
                // now plus 15 days. UpdateDataRisoluzione also fills the display string, so within
                // one InsertAction loop every later record takes this same date. With no value
                // anywhere the record's date is left as it was.
                var giorni = new int?[] { attributo?.GGRisoluzione, SelectedAttributo2?.GGRisoluzione, SelectedAttributo3?.GGRisoluzione, SelectedAttributo4?.GGRisoluzione, SelectedAttributo5?.GGRisoluzione }.FirstOrDefault(f => f.HasValue);
                if (giorni.HasValue)
                {
                    UpdateDataRisoluzione(giorni.Value);
                    dettaglio.DataPrevistaRisoluzione = Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]);
                }
            }

            return dettaglio;
        }

        /// <summary>
        /// Metodo utilizzato per aggiornare un dettaglio nc
        /// </summary>
        public async Task<bool> UpdateAction(string s)
        {
            // Saves edits to the open detail and returns true when the database reports at least
            // one updated row. IsEnabled is lowered for the whole operation and restored on every
            // exit path.
            IsEnabled = false;
            int insertRows = 0;

            if (!CheckFormUpdate())
            {
                // A failed check shows the alert prepared by CheckFormUpdate; insertRows stays 0,
                // so the failure branch below runs as well.
                MessagingCenter.Send(this, Models.Messages.DisplayAlertMessage.ToString(), AlertModel);
                IsEnabled = true;
            }
            else
            {
                // The open detail is edited in place, so the changes are visible on Dettaglio's
                // first element from here on.
                var dettaglioModificato = DettaglioAperto;
                // Stato must be set at this point; its ID is read without a null check.
                dettaglioModificato.IdStatoNC = Stato.ID;
                dettaglioModificato.IdUtenteModifica = Settings.UserId;
                dettaglioModificato.Nota = Nota;

                // An update keeps a single record: only the first selected coded attribute is
                // applied and further selections are ignored.
                var dat = SelectedAttributi.FirstOrDefault();
                dettaglioModificato = CompletaDettaglio(dettaglioModificato, dat);

                insertRows = App.Database.UpdateAuditRispostaDettaglio(dettaglioModificato);
                // The change is passed to CercaDettagliDaDuplicare with the "MOD_DETT" action
                // code.
                await CercaDettagliDaDuplicare(dettaglioModificato.IdAudit, dettaglioModificato.IdRispostaDettaglioGuid, dettaglioModificato.IdRispostaGuid, "MOD_DETT");
                // DettagliInseriti holds the saved record for GeneraParametro and the attachment
                // paths.
                DettagliInseriti = new AuditRisposteDettaglio[] { dettaglioModificato };
            }

            if (insertRows > 0)
            {
                // UpdateDomanda may rewrite the parent answer and clears IsDirty.
                await UpdateDomanda();
                if (s.Equals("S"))
                {
                    // On a "S" save with no Dettaglio the view gets a yes/no confirmation about
                    // adding a new NC; otherwise it is told to go back.
                    if (Dettaglio == null)
                    {
                        ConfirmModel m = new ConfirmModel
                        {
                            Title = AppResources.StringNuovoDettaglioOK,
                            Description = AppResources.StringNuovaNC,
                            OkButton = AppResources.LabelSi,
                            KoButton = AppResources.LabelNO
                        };
                        MessagingCenter.Send(this, Models.Messages.DisplayAlertMessage.ToString(), m);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Models.Messages.GoBack.ToString(), true);
                    }
                }

                IsEnabled = true;
            }
            else
            {
                // A failed save or a refused validation closes the busy indicator and restores
                // IsEnabled.
                IsEnabled = true;
                MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString(), true);
            }

            return insertRows > 0;
        }

        /// <summary>
        /// Metodo utilizzato per inserire un dettaglio nc
        /// </summary>
        public async Task<bool> InsertAction(string s)
        {
            // Creates one detail per selected coded attribute and returns true when the summed
            // insert count is above zero. All records come from one template and share a new
            // NcMultipla Guid, which ties the records of one save together. The "S"/"F" flag works
            // as in UpdateAction.
            IsEnabled = false;
            int insertRows = 0;
            int i = 0;

            if (!CheckFormInsert())
            {
                MessagingCenter.Send(this, Models.Messages.DisplayAlertMessage.ToString(), AlertModel);
                IsEnabled = true;
            }
            else
            {
                // IdAllegatoPerAzione and IdAllegatoCommento start null; Stato must be set, since
                // its ID is read directly.
                var nuovoDettaglio = new AuditRisposteDettaglio
                {
                    IdAudit = Audit.IdAudit,
                    IdRispostaGuid = Domanda.IdRispostaGuid,
                    IdStatoNC = Stato.ID,
                    IdUtenteModifica = Settings.UserId,
                    Nota = Nota,
                    NcMultipla = Guid.NewGuid(),
                    IdAllegatoPerAzione = null,
                    IdAllegatoCommento = null,
                };

                // One slot per selected attribute; slot i receives the i-th record once the
                // running total of inserted rows is above zero.
                DettagliInseriti = new AuditRisposteDettaglio[SelectedAttributi.Count];

                foreach (RisposteDettaglioAttributoCodificatoXF item in SelectedAttributi)
                {
                    // Each record starts from the template through the copying constructor, then
                    // CompletaDettaglio adds this attribute's ids, text and date.
                    var dettToInsert = new AuditRisposteDettaglio(nuovoDettaglio);
                    dettToInsert = CompletaDettaglio(dettToInsert, item);

                    insertRows += await App.Database.InsertAuditRispostaDettaglio(dettToInsert);
                    // Each insert is passed to CercaDettagliDaDuplicare with the "INS_DETT" action
                    // code before the next one is written.
                    await CercaDettagliDaDuplicare(dettToInsert.IdAudit, dettToInsert.IdRispostaDettaglioGuid, dettToInsert.IdRispostaGuid, "INS_DETT");

                    if (insertRows > 0)
                    {
                        DettagliInseriti[i] = dettToInsert;
                    }

                    i++;
                }
            }

            if (insertRows > 0)
            {
                await UpdateDomanda();

                if (s.Equals("S"))
                {
                    if (Dettaglio == null)
                    {
                        ConfirmModel m = new ConfirmModel
                        {
                            Title = AppResources.StringNuovoDettaglioOK,
                            Description = AppResources.StringNuovaNC,
                            OkButton = AppResources.LabelSi,
                            KoButton = AppResources.LabelNO
                        };
                        MessagingCenter.Send(this, Models.Messages.DisplayAlertMessage.ToString(), m);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Models.Messages.GoBack.ToString(), true);
                    }
                }
                else
                {
                    // On an "F" save the page switches to the records it just inserted: Dettaglio
                    // and DettaglioAperto now point at them, so a later attachment action calls
                    // UpdateAction instead of inserting again.
                    Dettaglio = DettagliInseriti;
                    DettaglioAperto = Dettaglio.FirstOrDefault();
                }

                IsEnabled = true;
            }
            else
            {
                IsEnabled = true;
                MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString(), true);
            }

            return insertRows > 0;
        }

        /// <summary>
        /// GoToPage
        /// </summary>
        /// <param name="pagina">Tipo di pagina di destinazione</param>
        /// <param name="parametroAzione">Parametro da inviare per l'apertura della pagina</param>
        public async Task GoToPage(Type pagina, string parametroAzione, bool disegno = false, bool photo = false, bool gallery = false, bool hideEdit = false, AuditEvidenze evidenza = null)
        {
            // Saves the form, then asks the view to open an attachment page. Existing details go
            // through UpdateAction and new ones through InsertAction, both with "F", so the save
            // sends no navigation message of its own. Navigation happens only when the save
            // reports rows.
            bool finish = false;

            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                finish = await UpdateAction("F");
            }
            else
            {
                finish = await InsertAction("F");
            }

            if (finish)
            {
                // The parameter carries DettagliInseriti, the records just saved, and the page
                // title from GeneraTestoCompleto.
                var parametro = GeneraParametro();
                parametro.TargetType = pagina;
                parametro.Titolo = GeneraTestoCompleto();
                // The drawing, photo, gallery and hide-edit switches are set only for
                // AddPhotoPage.
                if (pagina == typeof(AddPhotoPage))
                {
                    parametro.Drawing = disegno;
                }

                if (pagina == typeof(AddPhotoPage))
                {
                    parametro.Photo = photo;
                }

                if (pagina == typeof(AddPhotoPage))
                {
                    parametro.Gallery = gallery;
                }

                if (pagina == typeof(AddPhotoPage))
                {
                    parametro.HideEdit = hideEdit;
                }

                // An evidence is attached only when one is passed in, as when an existing evidence
                // is opened.
                if (evidenza != null)
                {
                    parametro.Evidenza = evidenza;
                }

                // The message name is the caller's NavigationMessage and the sender is typed as
                // object, so subscribers must listen with object as the sender type, not with this
                // view model type.
                MessagingCenter.Send(this as object, parametroAzione, parametro);
            }
            else
            {
                MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString(), true);
            }
        }

        /// <summary>
        /// Rebuilds the attachment list for the open detail. A new detail has no stored
        /// attachments, so its list holds at most the map entry. Stored files come first, then
        /// evidences wrapped as AuditAllegatiRisposta rows.
        /// </summary>
        public void GetAllegati()
        {
            var auditList = new List<AuditAllegatiRisposta>();

            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                auditList = App.Database.GetListAllegatiRisposta(Audit.IdAudit, Domanda.IdRispostaGuid, DettaglioAperto.IdRispostaDettaglioGuid);

                foreach (var item in auditList)
                {
                    GetImmagineAllegato(item);
                };

                // Evidences are appended after the file loop and do not go through
                // GetImmagineAllegato.
                var evidenze = App.Database.GetListAuditEvidenze(Audit.IdAudit, Domanda.IdRispostaGuid, DettaglioAperto.IdRispostaDettaglioGuid);
                foreach (var item in evidenze)
                {
                    auditList.Add(new AuditAllegatiRisposta(item));
                };
            }

            // A mapped detail gets a row with PKID -1 at the top; ExecuteOpenAttachCommand and
            // ExecuteDeleteAttachCommand treat PKID -1 as the map itself (reopen or unmap) rather
            // than as a file.
            if (DettaglioAperto.IsMappata == true)
                auditList.Insert(0, new AuditAllegatiRisposta() { PKID = -1, NomeAllegato = AppResources.StringEditMappatura, TipoAllegato = "Mappa", Immagine = FunctionsHelper.SetImageString("icon_azioni_mappatura_dark.png") });

            // A new collection is assigned so the setter notifies the bound list.
            ListaAllegati = new ObservableCollection<AuditAllegatiRisposta>(auditList);
        }

        /// <summary>
        /// Computes edit rights and toolbar visibility for this page. The form is editable only
        /// while the audit state is below Completato and the category is not read-only.
        /// </summary>
        public void SetVisibilities()
        {
            IsEnabled = Audit.IdStato < (int)StatoAudit.Completato && !Categoria.Readonly;

            // The base per-audit flags are applied first and the lines below override some of
            // them, so the order matters.
            SetVisibilities(Audit.IdAudit);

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
            // Deleting the NC needs the base permission, edit mode (IsVisibleStato) and an
            // editable form.
            CancellazioneNCVisibile = CancellazioneNCVisibile && IsVisibleStato && IsEnabled;
            // The add-map button is hidden once the detail is mapped; the map is then reached
            // through its row in the attachment list.
            AggiungiAllegatoMappaVisible = AggiungiAllegatoMappaVisible && DettaglioAperto.IsMappata != true;
        }

        /// <summary>
        /// Builds the attachment buttons from the base permission flags. File-type buttons need the
        /// NC attachment flag plus their own flag; the map button depends only on
        /// AggiungiAllegatoMappaVisible. Each button copies IsEnabled when built, so this must run
        /// after SetVisibilities and again if IsEnabled changes.
        /// </summary>
        public void GeneraBottoniAllegati()
        {
            var lista = new List<BottoneDomanda>();

            if (AggiungiAllegatoNCVisible)
            {
                if (AggiungiAllegatoFSNCVisible)
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachFsCommand, TestoBottone = AppResources.StringAddFileSystem, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_caricaAllegato_dark.png") });

                if (AggiungiAllegatoBarcodeNCVisible)
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachBarcodeCommand, TestoBottone = AppResources.StringAddBarcode, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_caricaAllegato_dark.png") });

                // The photo permission yields three buttons: photo without editor, photo with
                // editor, and gallery.
                if (AggiungiAllegatoFotoNCVisible)
                {
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachPhotoNoEditCommand, TestoBottone = "Foto", ButtonImage = FunctionsHelper.SetImageString("icon_azioni_fotoEdit_dark.png") });
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachPhotoCommand, TestoBottone = AppResources.StringAddPhoto, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_fotoEdit_dark.png") });
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddGalleryCommand, TestoBottone = AppResources.StringAddGallery, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_gallery_dark.png") });
                }

                if (AggiungiAllegatoDisegnoNCVisible)
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachDrawingCommand, TestoBottone = AppResources.StringAddDrawing, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_disegno_dark.png") });

                if (AggiungiAllegatoVideoNCVisible)
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachVideoCommand, TestoBottone = AppResources.StringAddVideo, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_video_dark.png") });

                if (AggiungiAllegatoAudioNCVisible)
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachAudioCommand, TestoBottone = AppResources.StringAddAudio, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_audio_dark.png") });

                if (AggiungiAllegatoEvidenzaNCVisible)
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachEvidenzaCommand, TestoBottone = AppResources.StringAddEvidenza, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_evidenze_dark.png") });

                if (AggiungiAllegatoTabellaNCVisible)
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachTabellaCommand, TestoBottone = AppResources.StringAddTable, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_tabelle_dark.png") });

                if (AggiungiAllegatoDocumentiNCVisible)
                    lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachDocumentiCommand, TestoBottone = AppResources.StringAddDocs, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_documenti_dark.png") });
            }

            if (AggiungiAllegatoMappaVisible)
            {
                lista.Add(new BottoneDomanda() { IsButtonEnabled = IsEnabled, ButtonCommand = AddAttachMappaCommand, TestoBottone = AppResources.StringAddMaps, ButtonImage = FunctionsHelper.SetImageString("icon_azioni_mappatura_dark.png") });
            }

            AllegatiDisponibili = new ObservableCollection<BottoneDomanda>(lista);
        }

        /// <summary>
        /// Subject of the audit, loaded in the constructor; its description selects attribute 4
        /// when the audit type assigns details to the subject.
        /// </summary>
        AuditSoggetti SoggettoAudit { get; set; }

        /// <summary>
        /// Reloads the state choices for a given attribute 4 value and reselects the open detail's
        /// stored state; Stato becomes null if that state is not in the new list.
        /// </summary>
        public void GestStati(int? attributo4)
        {
            var listaStati = App.Database.GetStatiNCFilteredByInCarico(Audit.IdAudit, attributo4, DettaglioAperto.IdStatoNC);

            ListaStati = new List<ComboboxItem>();
            foreach (var item in listaStati)
            {
                ListaStati.Add(new ComboboxItem() { ID = item.IdStatoNC, Name = App.CultureInfo.TwoLetterISOLanguageName == "it" ? item.DescStatoNC : item.DescStatoEng, Colore = item.ColoreStatoNC });
            }

            Stato = ListaStati.Where(w => w.ID == DettaglioAperto.IdStatoNC).FirstOrDefault();
        }

        /// <summary>
        /// Validates a new detail and prepares AlertModel.Description for a possible failure. At
        /// least one coded attribute is required; then NrAttributiObb = n also requires attributes
        /// 2 to n, each non-null with a non-zero id. Example: NrAttributiObb = 3 fails when
        /// attribute 3 is empty even if attribute 2 is set. Values outside 0 to 5 leave the result
        /// true.
        /// </summary>
        public bool CheckFormInsert()
        {
            var nrMinCampi = TipoAudit.NrAttributiObb;
            bool result = true;

            if (SelectedAttributi.Count == 0)
                result = false;

            // An empty selection gets its own message, and the switch below is skipped.
            if (!result)
                AlertModel.Description = AppResources.StringMissingFieldsFormAttributoCodificato;
            else
            {
                switch (nrMinCampi)
                {
                    case 0:
                        result = true;
                        break;

                    case 1:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0);
                        break;

                    case 2:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0 && SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0);
                        break;

                    case 3:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0 && SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0 && SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0);
                        break;

                    case 4:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0 && SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0 && SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0 && SelectedAttributo4 != null && SelectedAttributo4.IdRisposteDettaglioAttributo != 0);
                        break;

                    case 5:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0 && SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0 && SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0 && SelectedAttributo4 != null && SelectedAttributo4.IdRisposteDettaglioAttributo != 0 && SelectedAttributo5 != null && SelectedAttributo5.IdRisposteDettaglioAttributo != 0);
                        break;
                }

                // The description is set whether or not the check passed and is only shown on
                // failure; "NNN" in the resource is replaced by the count, e.g. 3.
                if (nrMinCampi > 0)
                {
                    AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionAttributiN.Replace("NNN", nrMinCampi.ToString());
                }
                else
                {
                    AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionAttributi;
                }
            }

            return result;
        }

        /// <summary>
        /// Same rules and messages as CheckFormInsert, applied before an update.
        /// ExecuteDataPrevistaRisoluzioneCommand also calls both checks to decide whether the
        /// attachment list may be shown.
        /// </summary>
        public bool CheckFormUpdate()
        {
            var nrMinCampi = TipoAudit.NrAttributiObb;
            bool result = true;

            if (SelectedAttributi.Count == 0)
                result = false;

            if (!result)
                AlertModel.Description = AppResources.StringMissingFieldsFormAttributoCodificato;
            else
            {
                switch (nrMinCampi)
                {
                    case 0:
                        result = true;
                        break;

                    case 1:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0);
                        break;

                    case 2:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0 && SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0);
                        break;

                    case 3:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0 && SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0 && SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0);
                        break;

                    case 4:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0 && SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0 && SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0 && SelectedAttributo4 != null && SelectedAttributo4.IdRisposteDettaglioAttributo != 0);
                        break;

                    case 5:
                        result = (SelectedAttributi != null && SelectedAttributi.Count > 0 && SelectedAttributo2 != null && SelectedAttributo2.IdRisposteDettaglioAttributo != 0 && SelectedAttributo3 != null && SelectedAttributo3.IdRisposteDettaglioAttributo != 0 && SelectedAttributo4 != null && SelectedAttributo4.IdRisposteDettaglioAttributo != 0 && SelectedAttributo5 != null && SelectedAttributo5.IdRisposteDettaglioAttributo != 0);
                        break;
                }

                if (nrMinCampi > 0)
                {
                    AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionAttributiN.Replace("NNN", nrMinCampi.ToString());
                }
                else
                {
                    AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionAttributi;
                }
            }

            return result;
        }

        /// <summary>
        /// Metodo che fa l'update della domanda
        /// </summary>
        protected async Task UpdateDomanda()
        {
            // Reconciles the parent answer with the saved detail. The audit is first moved to
            // Lavorazione. Nothing is written unless a rule below sets aggiornaDomanda, and
            // IsDirty is cleared in every case.
            await UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
            var dom = Domanda;
            bool aggiornaDomanda = false;

            if (Dettaglio == null)
            {
                // With no Dettaglio and the Verde state, the answer becomes "0" when RisposteNcDft
                // lists it as "-<answer>|". Example: answer "2" with RisposteNcDft "-1|-2|" gives
                // "0", while answer "3" stays "3". Either way the answer date is refreshed and the
                // answer is marked unsynchronised.
                if (Stato.ID == (int)StatoCriticita.Verde)
                {
                    dom.Risposta = dom.RisposteNcDft != null && dom.RisposteNcDft.Contains(String.Format("-{0}|", dom.Risposta)) ? "0" : dom.Risposta;
                    dom.DataRisposta = DateTime.Now;
                    dom.Sincronizzato = false;
                    aggiornaDomanda = true;
                }
            }
            else
            {
                // For an existing detail in Rossa or Gialla, the answer changes only for question
                // types 1, 2, 9, 10 and 11 and only when ContaNcAsync returns 0 for those two
                // states: Rossa gives "1", Gialla gives "0".
                if (Stato.ID == (int)StatoCriticita.Rossa || Stato.ID == (int)StatoCriticita.Gialla)
                {
                    if (await App.Database.ContaNcAsync(Audit.IdAudit, Domanda.IdRispostaGuid, (int)StatoCriticita.Rossa, (int)StatoCriticita.Gialla) == 0 && new int[] { 1, 2, 9, 10, 11 }.Contains(dom.IdTipoDomanda))
                    {
                        if (Stato.ID == (int)StatoCriticita.Rossa)
                        {
                            dom.Risposta = "1";
                        }

                        if (Stato.ID == (int)StatoCriticita.Gialla)
                        {
                            dom.Risposta = "0";
                        }

                        aggiornaDomanda = true;
                    }
                }

                // The critical states follow the same rule with their own count, and both give
                // "1".
                if (Stato.ID == (int)StatoCriticita.RossaCrit || Stato.ID == (int)StatoCriticita.GialloCrit)
                {
                    if (await App.Database.ContaNcAsync(Audit.IdAudit, Domanda.IdRispostaGuid, (int)StatoCriticita.RossaCrit, (int)StatoCriticita.GialloCrit) == 0 && new int[] { 1, 2, 9, 10, 11 }.Contains(dom.IdTipoDomanda))
                    {
                        dom.Risposta = "1";
                        aggiornaDomanda = true;
                    }
                }
            }

            if (aggiornaDomanda)
            {
                // A changed answer is stored, the response's signatures are reset through
                // UpdateSignaturesAsync with false, and CercaRisposteDaDuplicare is called for the
                // question.
                await App.Database.UpdateAuditDomandeRisposteAsync(dom);
                await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);
                CercaRisposteDaDuplicare(Audit.IdAudit, Domanda.IdDomanda.GetValueOrDefault());
            }

            IsDirty = false;
        }

        /// <summary>
        /// Metodo utilizzato per resettare il form
        /// </summary>
        public void SvuotaForm()
        {
            // Discards form input and rebuilds it from the data held on the detail: edit mode
            // reopens the first stored detail, insert mode starts from a blank record. The view
            // receives Reset last, after every property is rebuilt.
            MessaggioInserimentoOk = string.Empty;
            DettagliInseriti = null;
            if (IsVisibleStato)
            {
                // The combos and note are rebuilt from the values on this object, dropping any
                // selection not yet written to it.
                DettaglioAperto = Dettaglio?.FirstOrDefault();
            }
            else
            {
                DettaglioAperto = new AuditRisposteDettaglio();
            }
            IsEnabled = true;
            InitCombobox();
            InitRisoluzione();

            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                TestoNc = DettaglioAperto.Testo;
            }
            else
            {
                TestoNc = string.Empty;
            }

            MessagingCenter.Send<DettaglioCodificatoViewModel>(this, Models.Messages.Reset.ToString());
        }

        /// <summary>
        /// Metodo utilizzato per generare un parametro di navigazione
        /// </summary>
        /// <returns>Oggetto della classe NavigationParameterModel</returns>
        public NavigationParameterModel GeneraParametro()
        {
            // The next page receives DettagliInseriti, not Dettaglio, so it works on the records
            // of the last save; before any save this is null.
            NavigationParameterModel parametroNavigazione = new NavigationParameterModel
            {
                Audit = Audit,
                Checklist = Checklist,
                Categoria = Categoria,
                Domanda = Domanda,
                Dettaglio = DettagliInseriti,
                NavigationFrom = NavigationFrom.Dettaglio
            };

            return parametroNavigazione;
        }

        /// <summary>
        /// Metodo utilizzato per riportare il testo completo di una nc multipla
        /// </summary>
        public string GeneraTestoCompleto()
        {
            string testoCompleto;
            // With more than one NC text field, the text is cut at the first "|", empty pieces
            // skipped. Example: "Crack|left side" and "|Crack" both give "Crack". With one field
            // the whole text is used.
            if (TipoAudit.NrCampiTestoNc > 1)
                testoCompleto = DettaglioAperto.Testo.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)[0];
            else
                testoCompleto = DettaglioAperto.Testo;

            return testoCompleto;
        }

        /// <summary>
        /// Realigns combos 2 to 5 after the attribute 1 selection changes. With nothing selected
        /// they return to the stored detail's or the question's values, as in InitCombobox.
        /// Otherwise the configuration of the first selected entry decides: each attribute with a
        /// configured id is selected from its list, and one without a configured id keeps its
        /// current selection.
        /// </summary>
        public void UpdateTendine()
        {
            if (SelectedAttributi.Count == 0)
            {
                if (Dettaglio != null && Dettaglio.Count() > 0)
                {
                    SelectedAttributo2 = RisposteDettaglioAttributoList2.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo2);
                    SelectedAttributo3 = RisposteDettaglioAttributoList3.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo3);
                    SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo4);
                    SelectedAttributo5 = RisposteDettaglioAttributoList5.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == DettaglioAperto.IdRisposteDettaglioAttributo5);
                }
                else
                {
                    SelectedAttributo2 = RisposteDettaglioAttributoList2.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo2);
                    SelectedAttributo3 = RisposteDettaglioAttributoList3.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo3);

                    if (TipoAudit.FlagInCaricoASoggetto == true)
                    {
                        SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(f => f.DescRisposteDettaglioAttributo == SoggettoAudit.DescSoggetto);
                    }
                    else
                    {
                        SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(f => f.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo4);
                    }

                    SelectedAttributo5 = RisposteDettaglioAttributoList5.FirstOrDefault(f => f.IdRisposteDettaglioAttributo == Domanda.IdRisposteDettaglioAttributo5);
                }
            }
            else
            {
                var dat = SelectedAttributi.FirstOrDefault();

                // Returns one configuration row for the question and the first selected entry;
                // null leaves every combo as it is.
                var config = App.Database.GetRisposteDettaglioAttributoCodificato(Domanda.IdDomanda.Value, dat.IdRisposteDettaglioMacroAttributo, dat.IdRisposteDettaglioAttributo);

                if (config != null)
                {
                    if (config.IdRisposteDettaglioAttributo2.HasValue)
                    {
                        SelectedAttributo2 = RisposteDettaglioAttributoList2.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == config.IdRisposteDettaglioAttributo2);
                    }

                    if (config.IdRisposteDettaglioAttributo3.HasValue)
                    {
                        SelectedAttributo3 = RisposteDettaglioAttributoList3.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == config.IdRisposteDettaglioAttributo3);
                    }

                    if (config.IdRisposteDettaglioAttributo4.HasValue)
                    {
                        // With the subject flag, a configured attribute 4 is replaced by the entry
                        // matching the audit subject's description.
                        if (TipoAudit.FlagInCaricoASoggetto == true)
                        {
                            SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(f => f.DescRisposteDettaglioAttributo == SoggettoAudit.DescSoggetto);
                        }
                        else
                        {
                            SelectedAttributo4 = RisposteDettaglioAttributoList4.FirstOrDefault(f => f.IdRisposteDettaglioAttributo == config.IdRisposteDettaglioAttributo4);
                        }
                    }

                    if (config.IdRisposteDettaglioAttributo5.HasValue)
                    {
                        SelectedAttributo5 = RisposteDettaglioAttributoList5.FirstOrDefault(w => w.IdRisposteDettaglioAttributo == config.IdRisposteDettaglioAttributo5);
                    }
                }
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// User save of a new detail. The view's busy indicator is opened here, and InsertAction
        /// closes it on failure.
        /// </summary>
        private async Task ExecuteSaveDetailCommand(string s)
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteSaveDetailCommand), s);

            await InsertAction(s);
        }

        /// <summary>
        /// User save of an existing detail, with the same busy-indicator handling through
        /// UpdateAction.
        /// </summary>
        private async Task ExecuteUpdateDetailCommand(string s)
        {

            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteUpdateDetailCommand), s);

            await UpdateAction(s);
        }

        /// <summary>
        /// Deletes the open detail after confirmation. The record is not removed: it is marked
        /// inactive with a deletion date and the user, stored, and passed to
        /// CercaDettagliDaDuplicare with "DEL_DETT".
        /// </summary>
        private async Task ExecuteCancellaDettaglioCommand()
        {
            await Log(nameof(ExecuteCancellaDettaglioCommand), string.Empty);

            if (await App.ShowConfirmAlert(ConfermaCancellazione))
            {
                DettaglioAperto.Attivo = false;
                DettaglioAperto.DataCancellazione = DateTime.Now;
                DettaglioAperto.IdUtenteModifica = Settings.UserId;

                App.Database.UpdateAuditRispostaDettaglio(DettaglioAperto);
                await CercaDettagliDaDuplicare(DettaglioAperto.IdAudit, DettaglioAperto.IdRispostaDettaglioGuid, DettaglioAperto.IdRispostaGuid, "DEL_DETT");
                // Domanda is normally set; the lookup by response Guid covers a null one.
                var domandaParametro = Domanda ?? App.Database.GetAuditDomandaByIdRisposta(Audit.IdAudit, DettaglioAperto.IdRispostaGuid);
                // When no NC is left on the response, the question type is 1, 2, 9, 10 or 11 and
                // the answer is "0", the answer goes back to "1", signatures are reset and
                // CercaRisposteDaDuplicare is called; any other answer is left as it is.
                if (await App.Database.ContaNcAsync(Audit.IdAudit, domandaParametro.IdRispostaGuid) == 0 && new int[] { 1, 2, 9, 10, 11 }.Contains(domandaParametro.IdTipoDomanda) &&
                    !string.IsNullOrEmpty(domandaParametro.Risposta) && domandaParametro.Risposta.Equals("0"))
                {
                    domandaParametro.Risposta = "1";
                    await App.Database.UpdateAuditDomandeRisposteAsync(domandaParametro);
                    await App.Database.UpdateSignaturesAsync(domandaParametro.IdRispostaGuid, false);
                    CercaRisposteDaDuplicare(domandaParametro.IdAudit, domandaParametro.IdDomanda.GetValueOrDefault());
                }

                // DettaglioAperto is cleared and the page is left right away, since other members
                // read it without null checks.
                DettaglioAperto = null;

                MessagingCenter.Send(this, Models.Messages.GoBack.ToString(), true);
            }
        }

        private void ExecuteResetDetailCommand()
        {
            SvuotaForm();
        }

        private void ExecuteOpenPickerCommand()
        {
            MessagingCenter.Send<DettaglioCodificatoViewModel>(this, Models.Messages.OpenPicker.ToString());
        }

        /// <summary>
        /// obj holds the three picker parts (day, month key, year) and is passed to
        /// CustomDatePicker.ToDate in that order.
        /// </summary>
        private void ExecuteDataPrevistaRisoluzioneCommand(ObservableCollection<object> obj)
        {
            // The picked date is the one saved.
            DataPrevistaRisoluzioneAsDate = obj;
            DataPrevistaRisoluzioneAsString = AppResources.StringEntroData.Replace(Constants.DateTimeFormat, Controls.CustomDatePicker.ToDate(obj[0], obj[1], obj[2]).ToString(Constants.DateTimeFormat));

            // A date pick also re-runs the form check: the attachment list shows only when the
            // form is valid and at least one attachment button exists. As a side effect
            // AlertModel.Description is rewritten.
            if (Dettaglio != null && Dettaglio.Count() > 0)
                ListaAllegatiVisibile = CheckFormUpdate() && AllegatiDisponibili.Count() > 0;
            else
                ListaAllegatiVisibile = CheckFormInsert() && AllegatiDisponibili.Count() > 0;
        }

        /// <summary>
        /// Runs a database sync through ToggleSync, then rebuilds the pickers and the due date,
        /// since the local lookup data may have changed.
        /// </summary>
        private async Task ExecuteSyncCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteSyncCommand), string.Empty);

            await ToggleSync(() => SyncDB(false));
            InitCombobox();
            InitRisoluzione();
            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString(), true);
        }

        /// <summary>
        /// Opens the printer selection popup with the first stored detail's Guid as text, so
        /// Dettaglio must be non-empty.
        /// </summary>
        private async Task ExecuteStampaQRCodeCommand()
        {
            PopupSelectPrinterPage selprinter = new PopupSelectPrinterPage(Dettaglio.FirstOrDefault().IdRispostaDettaglioGuid.ToString());
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(selprinter);
        }

        /// <summary>
        /// Saves first with "F", then lets AttachHelper store a file picked from the file system
        /// for DettagliInseriti. When rows were added the audit goes to Lavorazione and the
        /// response's signatures are reset. OperationFinished and GoBack both carry the success
        /// flag; on a failed save the save path has already closed the busy indicator.
        /// </summary>
        private async Task ExecuteAddAttachFsCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachFsCommand), string.Empty);

            bool finish = false;

            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                finish = await UpdateAction("F");
            }
            else
            {
                finish = await InsertAction("F");
            }

            if (finish)
            {
                var insertedRows = await AttachHelper.SaveFileFromFilesystem(Audit.IdAudit, Domanda.IdRispostaGuid, DettagliInseriti);
                if (insertedRows > 0)
                {
                    await UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                    await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);
                }

                MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString(), insertedRows > 0);
                MessagingCenter.Send(this, Models.Messages.GoBack.ToString(), insertedRows > 0);
            }
        }

        private async Task ExecuteAddAttachBarcodeCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachBarcodeCommand), string.Empty);

            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString(), true);
        }

        /// <summary>
        /// Map attachment: GoToPage saves, then opens AddMappaturaPage.
        /// </summary>
        private async Task ExecuteAddAttachMappaCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachMappaCommand), string.Empty);

            await GoToPage(typeof(AddMappaturaPage), NavigationMessage.AttachMappa.ToString());
        }

        private async Task ExecuteAddAttachDocumentiCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachDocumentiCommand), string.Empty);

            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString(), true);
        }

        private async Task ExecuteAddAttachTabellaCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachTabellaCommand), string.Empty);

            MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString(), true);
        }

        /// <summary>
        /// Evidence attachment through AddEvidenzaPage, after the save in GoToPage.
        /// </summary>
        private async Task ExecuteAddAttachEvidenzaCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachEvidenzaCommand), string.Empty);

            await GoToPage(typeof(AddEvidenzaPage), NavigationMessage.AttachEvidenza.ToString());
        }

        /// <summary>
        /// Audio attachment through AddAudioPage, after the save in GoToPage.
        /// </summary>
        private async Task ExecuteAddAttachAudioCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachAudioCommand), string.Empty);

            await GoToPage(typeof(AddAudioPage), NavigationMessage.AttachAudio.ToString());
        }

        /// <summary>
        /// Video attachment through AddVideoPage, after the save in GoToPage.
        /// </summary>
        private async Task ExecuteAddAttachVideoCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachVideoCommand), string.Empty);

            await GoToPage(typeof(AddVideoPage), NavigationMessage.AttachVideo.ToString());
        }

        /// <summary>
        /// Drawing uses AddPhotoPage with disegno set to true.
        /// </summary>
        private async Task ExecuteAddAttachDrawingCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachDrawingCommand), string.Empty);

            await GoToPage(typeof(AddPhotoPage), NavigationMessage.AttachPhoto.ToString(), true);
        }

        /// <summary>
        /// Camera photo with the editor: photo set to true.
        /// </summary>
        private async Task ExecuteAddAttachPhotoCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachPhotoCommand), string.Empty);

            await GoToPage(typeof(AddPhotoPage), NavigationMessage.AttachPhoto.ToString(), false, true);
        }

        /// <summary>
        /// Camera photo without the editor: photo and hideEdit set to true, with the same
        /// AttachPhoto message.
        /// </summary>
        private async Task ExecuteAddAttachPhotoNoEditCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddAttachPhotoCommand), string.Empty);

            await GoToPage(typeof(AddPhotoPage), NavigationMessage.AttachPhoto.ToString(), false, true, false, true);
        }

        /// <summary>
        /// Gallery pick: gallery set to true, photo left false.
        /// </summary>
        private async Task ExecuteAddGalleryCommand()
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            await Log(nameof(ExecuteAddGalleryCommand), string.Empty);

            await GoToPage(typeof(AddPhotoPage), NavigationMessage.AttachPhoto.ToString(), false, false, true);
        }

        /// <summary>
        /// Metodo utilizzato quando si apre un allegato
        /// </summary>
        /// <param name="id">Guid dell'allegato</param>
        /// <returns>Task</returns>
        private async Task ExecuteOpenAttachCommand(Guid id)
        {
            // Opens the tapped attachment found by Guid; an unknown id does nothing.
            await Log(nameof(ExecuteOpenAttachCommand), id.ToString());

            var allegato = ListaAllegati.Where(w => w.IdAllegatoGuid == id).FirstOrDefault();

            if (allegato != null)
            {
                // For a row with PKID 0 on an editable form, the open detail is put in
                // DettagliInseriti and the view is asked to add an attachment.
                if (allegato.PKID == 0)
                {
                    if (IsEnabled)
                    {
                        DettagliInseriti = new AuditRisposteDettaglio[] { DettaglioAperto };
                        MessagingCenter.Send(this, QuestionMessages.AggiungiAllegato.ToString());
                    }
                }
                else if (allegato.PKID == -1)
                {
                    // The PKID -1 map row reopens the map page through AddAttachMappaCommand,
                    // which saves the detail first.
                    if (IsEnabled)
                    {
                        DettagliInseriti = new AuditRisposteDettaglio[] { DettaglioAperto };

                        AddAttachMappaCommand.Execute(null);
                    }
                }
                else if (allegato.TipoAllegato == "Evidenza")
                {
                    // Evidences open in AddEvidenzaPage with the evidence passed in, again after
                    // the save in GoToPage.
                    var evidenza = App.Database.GetAuditEvidenzeFromIdEvidenza(allegato.IdAudit, allegato.IdAllegatoGuid);
                    if (evidenza != null)
                    {
                        await GoToPage(typeof(AddEvidenzaPage), NavigationMessage.AttachEvidenza.ToString(), false, false, false, false, evidenza);
                    }
                }
                else if (!String.IsNullOrEmpty(allegato.PathAllegato))
                {
                    // A file not yet downloaded is skipped while the device is offline.
                    if (!allegato.Scaricato && !Settings.IsDeviceConnected)
                        return;

                    if (!allegato.Scaricato)
                    {
                        // An undownloaded file is downloaded and its image refreshed; this tap
                        // does not open it.
                        allegato.PathAllegato = await FunctionsHelper.DownloadFile(allegato);
                        GetImmagineAllegato(allegato);
                    }
                    else
                    {
                        // Downloaded files open in the platform document viewer resolved through
                        // IDocumentViewer.
                        DependencyService.Get<IDocumentViewer>().ShowDocumentFile(allegato.PathAllegato);
                    }
                }
            }
        }

        /// <summary>
        /// Metodo utilizzato quando si aggiunge un nuovo allegato
        /// </summary>
        /// <returns>Task</returns>
        private async Task ExecuteAttachCommand()
        {
            // Only an editable form asks the view to add an attachment, with the open detail
            // placed in DettagliInseriti as the target.
            await Log(nameof(ExecuteAttachCommand), string.Empty);

            if (IsEnabled)
            {
                DettagliInseriti = new AuditRisposteDettaglio[] { DettaglioAperto };
                MessagingCenter.Send(this, QuestionMessages.AggiungiAllegato.ToString());
            }
        }

        /// <summary>
        /// Metodo utilizzato quando si vuole eliminare un allegato
        /// </summary>
        /// <param name="id">Guid dell'allegato</param>
        private async Task ExecuteDeleteAttachCommand(Guid id)
        {
            // Deletes an attachment by Guid after confirmation; an unknown id does nothing.
            await Log(nameof(ExecuteDeleteAttachCommand), id.ToString());

            AuditAllegatiRisposta auditAllegatiRisposta = ListaAllegati.Where(w => w.IdAllegatoGuid == id).FirstOrDefault();

            if (auditAllegatiRisposta != null)
            {
                if (auditAllegatiRisposta.PKID == -1)
                {
                    // The map row is removed by clearing the mapping on the detail itself: the
                    // flag, map name and both coordinates. The detail is then stored and passed on
                    // with "MOD_DETT".
                    if (DettaglioAperto != null)
                    {
                        if (await App.ShowConfirmAlert(ConfermaCancellazione))
                        {
                            DettaglioAperto.IsMappata = false;
                            DettaglioAperto.NomeMappa = string.Empty;
                            DettaglioAperto.CoordinataX = null;
                            DettaglioAperto.CoordinataY = null;

                            App.Database.UpdateAuditRispostaDettaglio(DettaglioAperto);
                            await CercaDettagliDaDuplicare(DettaglioAperto.IdAudit, DettaglioAperto.IdRispostaDettaglioGuid, DettaglioAperto.IdRispostaGuid, "MOD_DETT");

                            // Then the audit goes to Lavorazione, the detail's response signatures
                            // are reset and GetAllegati rebuilds the list without the map row.
                            await UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                            await App.Database.UpdateSignaturesAsync(DettaglioAperto.IdRispostaGuid, false);

                            GetAllegati();
                        }
                    }
                }
                else
                {
                    if (await App.ShowConfirmAlert(ConfermaCancellazione))
                    {
                        // Evidences are deleted from the database, while other attachments are
                        // only marked inactive with a deletion date. Each is passed to its
                        // duplication helper with its own action code, "DEL" or "CANC_ALL".
                        if (auditAllegatiRisposta.TipoAllegato == "Evidenza")
                        {
                            var evidenza = App.Database.GetAuditEvidenzeFromIdEvidenza(auditAllegatiRisposta.IdAudit, auditAllegatiRisposta.IdAllegatoGuid);
                            App.Database.DeleteAuditEvidenza(evidenza);
                            await CercaEvidenzeDaDuplicare(evidenza.IdAudit, evidenza.IdEvidenza, evidenza.IdRispostaGuid, "DEL");
                        }
                        else
                        {
                            auditAllegatiRisposta.Attivo = false;
                            auditAllegatiRisposta.DataCancellazione = DateTime.Now;
                            App.Database.UpdateAuditAllegatoRisposta(auditAllegatiRisposta);
                            await CercaAllegatiDaDuplicare(auditAllegatiRisposta.IdAudit, auditAllegatiRisposta.IdAllegatoGuid, auditAllegatiRisposta.IdRispostaGuid, "CANC_ALL");
                        }

                        // As for the map, the audit goes to Lavorazione, the question's response
                        // signatures are reset and the list is rebuilt.
                        await UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                        await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);

                        GetAllegati();
                    }
                }
            }
        }
        #endregion
    }
}
