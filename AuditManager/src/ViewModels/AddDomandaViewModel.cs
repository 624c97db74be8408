/*
 * Drives a form for adding a custom question to an audit's checklist category. The constructor
 * reads three global parameters: one decides whether notes can be inherited from an existing
 * question, one sets the default of the attribute switch, and one decides whether a process and
 * requirement can be chosen. It then fills the combo lists, each with a placeholder entry of ID 0
 * at index 0. SaveCommand validates through CheckForm, builds a new answer row from fixed defaults
 * plus the user's choices, inserts it and moves the audit to the in-progress state. ResetCommand
 * restores the same defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models.Tables;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class AddDomandaViewModel : BaseViewModel
    {
        /// <summary>
        /// Backs EreditarietaVisibile; set once in the constructor from a global parameter.
        /// </summary>
        private bool ereditarietaVisibile;
        /// <summary>
        /// Backs CustomPrevedeProcessoRequisitoVisibile; set once in the constructor from a global
        /// parameter.
        /// </summary>
        private bool customPrevedeProcessoRequisitoVisibile;
        #region "Properties"

        int idAudit { get;  set; }

        /// <summary>
        /// Id of audit
        /// <value>The int value which identified the Id of audit.</value>
        /// </summary>
        public int IdAudit
        {
            get => idAudit;

            set
            {
                idAudit = value;
                OnPropertyChanged("IdAudit");
            }
        }

        int idChecklist { get;  set; }

        /// <summary>
        /// Id of checklist
        /// <value>The int value which identified the Id of checklist.</value>
        /// </summary>
        public int IdChecklist
        {
            get => idChecklist;

            set
            {
                idChecklist = value;
                OnPropertyChanged("IdChecklist");
            }
        }

        int idCategoria { get;  set; }

        /// <summary>
        /// Id of category
        /// <value>The int value which identified the Id of category.</value>
        /// </summary>
        public int IdCategoria
        {
            get => idCategoria;

            set
            {
                idCategoria = value;
                OnPropertyChanged("IdCategoria");
            }
        }

        /// <summary>
        /// When true, the question list is loaded and save copies the note settings from a chosen
        /// existing question. When false, save takes the note count and placeholder from the form
        /// instead.
        /// </summary>
        public bool EreditarietaVisibile
        {
            get => ereditarietaVisibile;

            set
            {
                ereditarietaVisibile = value;
                OnPropertyChanged("EreditarietaVisibile");
            }
        }

        /// <summary>
        /// When true, the process list is loaded and save stores the chosen process and the
        /// Requisito text. When false, both stay null on the saved row.
        /// </summary>
        public bool CustomPrevedeProcessoRequisitoVisibile
        {
            get => customPrevedeProcessoRequisitoVisibile;

            set
            {
                customPrevedeProcessoRequisitoVisibile = value;
                OnPropertyChanged("CustomPrevedeProcessoRequisitoVisibile");
            }
        }

        string testo { get;  set; }

        /// <summary>
        /// Text of Domanda
        /// </summary>
        public string Testo
        {
            get => testo;

            set
            {
                testo = value;
                OnPropertyChanged("Testo");
            }
        }

        ObservableCollection<ComboboxItem> listaTipiDomande;

        /// <summary>
        /// List of Tipi Domande
        /// </summary>
        public ObservableCollection<ComboboxItem> ListaTipiDomande
        {
            get
            {
                return listaTipiDomande;
            }
            set
            {
                listaTipiDomande = value;
                OnPropertyChanged("ListaTipiDomande");
            }
        }

        ComboboxItem itemSelectedTipiDomande;
        /// <summary>
        /// ItemSelected of Tipi Domande
        /// </summary>
        public ComboboxItem ItemSelectedTipiDomande
        {
            get
            {
                return itemSelectedTipiDomande;
            }
            set
            {
                itemSelectedTipiDomande = value;
                OnPropertyChanged("ItemSelectedTipiDomande");
            }
        }

        /// <summary>
        /// Becomes the saved row's Valori. CheckForm requires it only when the question type ID is
        /// 6 or 7.
        /// </summary>
        string valori { get;  set; }

        /// <summary>
        /// Values of Domanda
        /// </summary>
        public string Valori
        {
            get => valori;

            set
            {
                valori = value;
                OnPropertyChanged("Valori");
            }
        }

        ObservableCollection<ComboboxItem> listaCriticita;

        /// <summary>
        /// List of Criticita
        /// </summary>
        public ObservableCollection<ComboboxItem> ListaCriticita
        {
            get
            {
                return listaCriticita;
            }
            set
            {
                listaCriticita = value;
                OnPropertyChanged("ListaCriticita");
            }
        }

        ComboboxItem itemSelectedCriticita;
        /// <summary>
        /// ItemSelected of Criticita
        /// </summary>
        public ComboboxItem ItemSelectedCriticita
        {
            get
            {
                return itemSelectedCriticita;
            }
            set
            {
                itemSelectedCriticita = value;
                OnPropertyChanged("ItemSelectedCriticita");
            }
        }

        /// <summary>
        /// Saved as Attributo, with true stored as 1 and false as 0. Its default comes from the
        /// custom NC global parameter, both at construction and on reset.
        /// </summary>
        bool isSelectedAttributo;
        /// <summary>
        /// The switch attributo checked
        /// </summary>
        public bool IsSelectedAttributo
        {
            get
            {
                return isSelectedAttributo;
            }
            set
            {
                isSelectedAttributo = value;
                OnPropertyChanged("IsSelectedAttributo");
            }
        }

        ObservableCollection<ComboboxItem> listaProcessi;

        /// <summary>
        /// List of Processi
        /// </summary>
        public ObservableCollection<ComboboxItem> ListaProcessi
        {
            get
            {
                return listaProcessi;
            }
            set
            {
                listaProcessi = value;
                OnPropertyChanged("ListaProcessi");
            }
        }

        ComboboxItem itemSelectedProcessi;
        /// <summary>
        /// ItemSelected of Processi
        /// </summary>
        public ComboboxItem ItemSelectedProcessi
        {
            get
            {
                return itemSelectedProcessi;
            }
            set
            {
                itemSelectedProcessi = value;
                OnPropertyChanged("ItemSelectedProcessi");
            }
        }

        string requisito { get;  set; }

        /// <summary>
        /// Requisito 
        /// </summary>
        public string Requisito
        {
            get => requisito;

            set
            {
                requisito = value;
                OnPropertyChanged("Requisito");
            }
        }

        ObservableCollection<ComboboxItem> listaDomande;

        /// <summary>
        /// List of Domande
        /// </summary>
        public ObservableCollection<ComboboxItem> ListaDomande
        {
            get
            {
                return listaDomande;
            }
            set
            {
                listaDomande = value;
                OnPropertyChanged("ListaDomande");
            }
        }

        ComboboxItem itemSelectedDomande;
        /// <summary>
        /// ItemSelected of Domande
        /// </summary>
        public ComboboxItem ItemSelectedDomande
        {
            get
            {
                return itemSelectedDomande;
            }
            set
            {
                itemSelectedDomande = value;
                OnPropertyChanged("ItemSelectedDomande");
            }
        }

        /// <summary>
        /// Holds the placeholder (ID 0) followed by items 1 to 6. The selected item's ID is used
        /// directly as the number of note fields.
        /// </summary>
        ObservableCollection<ComboboxItem> listaNumeroNote;

        /// <summary>
        /// List of NumeroNote
        /// </summary>
        public ObservableCollection<ComboboxItem> ListaNumeroNote
        {
            get
            {
                return listaNumeroNote;
            }
            set
            {
                listaNumeroNote = value;
                OnPropertyChanged("ListaNumeroNote");
            }
        }

        ComboboxItem itemSelectedNumeroNote;
        /// <summary>
        /// ItemSelected of NumeroNote
        /// </summary>
        public ComboboxItem ItemSelectedNumeroNote
        {
            get
            {
                return itemSelectedNumeroNote;
            }
            set
            {
                itemSelectedNumeroNote = value;
                OnPropertyChanged("ItemSelectedNumeroNote");
            }
        }

        /// <summary>
        /// Free text saved as the row's PlaceholderNote when notes are not inherited. If it is
        /// empty, save falls back to "Note...|".
        /// </summary>
        string placeholderNote { get;  set; }

        /// <summary>
        /// Placeholder della nota
        /// </summary>
        public string PlaceholderNote
        {
            get => placeholderNote;

            set
            {
                placeholderNote = value;
                OnPropertyChanged("PlaceholderNote");
            }
        }

        /// <summary>
        /// The save command.
        /// </summary>
        public Command SaveCommand { get; set; }

        /// <summary>
        /// The reset command.
        /// </summary>
        public Command ResetCommand { get; set; }


        /// <summary>
        /// Carries either the first validation error or the result of the insert, for the view to
        /// display.
        /// </summary>
        string outputMessage;

        /// <summary>
        /// Output Message
        /// </summary>
        public string OutputMessage
        {
            get
            {
                return outputMessage;
            }
            set
            {
                outputMessage = value;
                OnPropertyChanged("OutputMessage");
            }
        }

        /// <summary>
        /// Kept as a field because ExecuteResetCommand recomputes the IsSelectedAttributo default
        /// from it, not only the constructor.
        /// </summary>
        ParametriGlobali parametriGlobalCustomPrevedeNC { get;  set; }


        #endregion

        /// <summary>
        /// Leaves the lists and both commands null and loads nothing.
        /// </summary>
        public AddDomandaViewModel()
        {

        }

        /// <summary>
        /// The three ids are stored before any list is loaded, because GetListaProcessi and
        /// GetListaDomande query by IdAudit and the category. The empty collections assigned here
        /// are replaced by the Get methods below. Process and question lists that are skipped
        /// because their flag is off stay as these empty collections.
        /// </summary>
        public AddDomandaViewModel(int idAudit, int idChecklist, int idCategoria)
        {
            this.IdAudit = idAudit;
            this.IdChecklist = idChecklist;
            this.IdCategoria = idCategoria;
            this.IsEnabled = true;
            this.IsDirty = false;
            listaTipiDomande = new ObservableCollection<ComboboxItem>();
            listaCriticita = new ObservableCollection<ComboboxItem>();
            listaProcessi = new ObservableCollection<ComboboxItem>();
            listaDomande = new ObservableCollection<ComboboxItem>();
            listaNumeroNote = new ObservableCollection<ComboboxItem>();
            // Save is async and awaited inside the command lambda, so an exception thrown during
            // save surfaces from this handler rather than from Execute.
            this.SaveCommand = new Command(async () => { await this.ExecuteSaveCommand(); });
            this.ResetCommand = new Command(() => this.ExecuteResetCommand());
            // A missing parameter counts as false, so the inheritance part stays hidden when the
            // parameter row does not exist.
            ParametriGlobali paramEreditaNote = App.Database.GetParametroGlobale(Shared.Constants.Constants.ConstEreditaInfoNote);
            EreditarietaVisibile = paramEreditaNote != null && (paramEreditaNote?.ValoreParametroBool == true);
            this.parametriGlobalCustomPrevedeNC = App.Database.GetParametroGlobale(Shared.Constants.Constants.ConstCustomPrevedeNC);
            this.IsSelectedAttributo = (this.parametriGlobalCustomPrevedeNC != null && (this.parametriGlobalCustomPrevedeNC?.ValoreParametroBool == true));
            ParametriGlobali paramCustomProcessoProcesso = App.Database.GetParametroGlobale(Shared.Constants.Constants.ConstCustomPrevedeProcessoRequisito);
            CustomPrevedeProcessoRequisitoVisibile = paramCustomProcessoProcesso != null && (paramCustomProcessoProcesso?.ValoreParametroBool == true);
            // The flags must be set before these calls, because they decide which lists get loaded
            // at all.
            this.GetListaTipiDomande();
            this.GetListaCriticita();
            if(CustomPrevedeProcessoRequisitoVisibile)
            this.GetListaProcessi();
            if(EreditarietaVisibile)
            this.GetListaDomande();
            this.GetListaNumeroNote();
        }

        /// <summary>
        /// Restores the form without reloading any list. It also re-enables the form, which
        /// ExecuteSaveCommand disables.
        /// </summary>
        private void ExecuteResetCommand()
        {
            this.IsEnabled = true;
            this.Testo = string.Empty;
            // Index 0 of every list built here is the placeholder with ID 0, so reset selects the
            // placeholder rather than a real entry, except the note count, which returns to one note.
            this.ItemSelectedTipiDomande = this.ListaTipiDomande.FirstOrDefault();
            this.Valori = string.Empty;
            this.ItemSelectedCriticita = this.ListaCriticita.FirstOrDefault();
            // Uses the same rule as the constructor, so reset returns the switch to its configured
            // default rather than to false.
            this.IsSelectedAttributo = (this.parametriGlobalCustomPrevedeNC != null && (this.parametriGlobalCustomPrevedeNC?.ValoreParametroBool == true));
            if (CustomPrevedeProcessoRequisitoVisibile)
            {
                this.ItemSelectedProcessi = this.ListaProcessi.FirstOrDefault();
                this.Requisito = string.Empty;
            }
            if (EreditarietaVisibile)
            {
                this.ItemSelectedDomande = this.ListaDomande.FirstOrDefault();
            }
            else
            {
                // The note count and its placeholder are reset only when inheritance is off, since
                // only that branch of save reads them. This selects the "1" entry, not the ID 0
                // placeholder.
                this.ItemSelectedNumeroNote = this.ListaNumeroNote.Where(w => w.ID == 1).FirstOrDefault();
                this.PlaceholderNote = string.Empty;
            }

        }

        /// <summary>
        /// Logs, disables the form, validates, then inserts one new row. A new IdRispostaGuid is
        /// generated on each call, so saving twice inserts two separate rows.
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteSaveCommand()
        {
            await FunctionsHelper.Log("ExecuteSaveCommand", string.Empty);

            // Disabled before validation. CheckForm turns it back on when it rejects the input,
            // and ExecuteResetCommand turns it back on otherwise.
            this.IsEnabled = false;

            if (CheckForm())
            {
                // Loaded here for the state update after a successful insert.
                Audit audit = App.Database.GetAudit(this.IdAudit);
                // The row takes IdTipoAudit from the first audit-type link of this audit.
                AuditTipiAudit auditTipoAudit = (await App.Database.GetAuditTipiAuditAsync(this.IdAudit)).FirstOrDefault();
                // The row is built with custom-question defaults: one text note field ("T|") with
                // placeholder "Note...|". RisposteNcDft depends on the type ID: 1, 2 or 9 give
                // "-0|", 10 or 11 give "-0|-3|", and any other type gives an empty string. For
                // example, type 10 yields "-0|-3|" and type 6 yields "". The inheritance branch
                // below can overwrite the note fields and RisposteNcDft.
                AuditDomandeRisposte auditDomandeRisposte = new AuditDomandeRisposte()
                {
                    Valori = this.valori,
                    Testo = this.Testo,
                    DomandaCustom = true,
                    Attivo = true,
                    ColoreRisposta = null,
                    DesPuntoNorma = null,
                    DaFirmare = false,
                    DataCancellazione = null,
                    DataCreazione = DateTime.Now,
                    DataRisposta = DateTime.Now,
                    DataSincronizzato = null,
                    DataSincronizzatoCustom = null,
                    CodPuntoNorma = null,
                    DesTipoDomande = this.ItemSelectedTipiDomande.Name,
                    Help = null,
                    HelpAllegato = null,
                    HelpVisible = false,
                    IdAudit = this.IdAudit,
                    IdCategoria = this.IdCategoria,
                    IdChecklist = this.IdChecklist,
                    IdCriticita = null,
                    IdDomanda = null,
                    IdDomandaParent = null,
                    IdProcesso = null,
                    IdProcessoInterno = null,
                    IdRispostaGuid = Guid.NewGuid(),
                    IdRisposteDettaglioAttributo1 = null,
                    IdRisposteDettaglioAttributo2 = null,
                    IdRisposteDettaglioAttributo3 = null,
                    IdRisposteDettaglioAttributo4 = null,
                    IdRisposteDettaglioAttributo5 = null,
                    IdRisposteDettaglioMacroAttributo1 = null,
                    IdRisposteDettaglioMacroAttributo2 = null,
                    IdRisposteDettaglioMacroAttributo3 = null,
                    IdRisposteDettaglioMacroAttributo4 = null,
                    IdRisposteDettaglioMacroAttributo5 = null,
                    IdTipoAudit = auditTipoAudit.IdTipoAudit,
                    IdTipoDomanda = this.ItemSelectedTipiDomande.ID,
                    Note = null,
                    NrCampiNote = 1,
                    PlaceholderNote = "Note...|",
                    PrevedeProcesso = false,
                    Punteggio = null,
                    Risposta = null,
                    RisposteDft = null,
                    RisposteNcDft = new int[] { 1, 2, 9 }.Contains(this.ItemSelectedTipiDomande.ID) ? "-0|" :
                                    new int[] { 10, 11 }.Contains(this.ItemSelectedTipiDomande.ID) ? "-0|-3|" :
                                    "",
                    Sincronizzato = false,
                    SincronizzatoCustom = false,
                    TipoCampiNote = "T|",
                    ValoreDomandaParent = null,
                    Attributo = this.IsSelectedAttributo ? 1 : 0
                };
                if(this.ItemSelectedCriticita != null)
                {
                    // The placeholder criticality (ID 0) is saved as null. For example, choosing
                    // an item with ID 3 saves 3.
                    auditDomandeRisposte.IdCriticita = (this.ItemSelectedCriticita?.ID == 0) ? null : this.ItemSelectedCriticita?.ID;
                }
                if (CustomPrevedeProcessoRequisitoVisibile && this.ItemSelectedProcessi != null)
                {
                    // The process ID is saved as text, with the placeholder mapped to null. For
                    // example, ID 12 saves "12". The requirement text is stored as CodPuntoNorma.
                    auditDomandeRisposte.IdProcessoInterno = (this.ItemSelectedProcessi?.ID == 0) ? null : this.ItemSelectedProcessi?.ID.ToString();                
                    auditDomandeRisposte.CodPuntoNorma = this.Requisito;
                }

                if (EreditarietaVisibile)
                {
                    // With no real question chosen (null or the ID 0 placeholder), the defaults
                    // set above are kept.
                    if (this.ItemSelectedDomande != null  && this.ItemSelectedDomande.ID != 0)
                    {
                        // ItemSelectedDomande.ID holds the PKID of an existing question in this
                        // audit and category, so the full row can be looked up by it. Its note
                        // settings, RisposteNcDft and all ten attribute detail ids are copied.
                        // IdDomandaParent stays null.
                        AuditDomandeRisposte auditDomandeRisposteParent = App.Database.GetAuditDomanda(this.ItemSelectedDomande.ID);
                        auditDomandeRisposte.NrCampiNote = auditDomandeRisposteParent.NrCampiNote;
                        auditDomandeRisposte.PlaceholderNote = auditDomandeRisposteParent.PlaceholderNote;
                        auditDomandeRisposte.RisposteNcDft = auditDomandeRisposteParent.RisposteNcDft;
                        auditDomandeRisposte.IdRisposteDettaglioAttributo1 = auditDomandeRisposteParent.IdRisposteDettaglioAttributo1;
                        auditDomandeRisposte.IdRisposteDettaglioAttributo2 = auditDomandeRisposteParent.IdRisposteDettaglioAttributo2;
                        auditDomandeRisposte.IdRisposteDettaglioAttributo3 = auditDomandeRisposteParent.IdRisposteDettaglioAttributo3;
                        auditDomandeRisposte.IdRisposteDettaglioAttributo4 = auditDomandeRisposteParent.IdRisposteDettaglioAttributo4;
                        auditDomandeRisposte.IdRisposteDettaglioAttributo5 = auditDomandeRisposteParent.IdRisposteDettaglioAttributo5;
                        auditDomandeRisposte.IdRisposteDettaglioMacroAttributo1 = auditDomandeRisposteParent.IdRisposteDettaglioMacroAttributo1;
                        auditDomandeRisposte.IdRisposteDettaglioMacroAttributo2 = auditDomandeRisposteParent.IdRisposteDettaglioMacroAttributo2;
                        auditDomandeRisposte.IdRisposteDettaglioMacroAttributo3 = auditDomandeRisposteParent.IdRisposteDettaglioMacroAttributo3;
                        auditDomandeRisposte.IdRisposteDettaglioMacroAttributo4 = auditDomandeRisposteParent.IdRisposteDettaglioMacroAttributo4;
                        auditDomandeRisposte.IdRisposteDettaglioMacroAttributo5 = auditDomandeRisposteParent.IdRisposteDettaglioMacroAttributo5;
                    }
                } else
                {
                    if (this.ItemSelectedNumeroNote != null)
                    {
                        // The item's ID is the count itself. For example, choosing "4" saves
                        // NrCampiNote 4.
                        auditDomandeRisposte.NrCampiNote = this.ItemSelectedNumeroNote.ID;
                        auditDomandeRisposte.PlaceholderNote = string.IsNullOrEmpty(this.PlaceholderNote) ? "Note...|" : this.PlaceholderNote;
                    }
                }

                // A positive result counts as success. Any other value leaves the audit state
                // untouched and only shows the error message.
                int result = await App.Database.InsertAuditDomandeRisposte(auditDomandeRisposte);

                if (result > 0)
                {
                    // Moves the audit to the in-progress state after a question has been added.
                    await FunctionsHelper.UpdateStatoAudit(audit, (int)Models.StatoAudit.Lavorazione);

                    this.OutputMessage = AuditManager.Resx.AppResources.StringMessaggioNuovoQuesito + System.Environment.NewLine + AuditManager.Resx.AppResources.StringMessaggioChiusura;
                    // Marks that a question was added, so callers can tell the form changed data.
                    this.IsDirty = true;
                }
                else
                {
                    this.OutputMessage = AuditManager.Resx.AppResources.StringMessaggioErrore;
                }

                audit = null;
            }

        }

        /// <summary>
        /// Checks the input in a fixed order: question type, then values for types 6 and 7, then
        /// text. Only the first failure's message is shown. Every failure re-enables the form so
        /// the user can correct the input and save again.
        /// </summary>
        private bool CheckForm()
        {
            // Null means nothing is selected. The placeholder entry (ID 0) is treated the same
            // way.
            if (this.ItemSelectedTipiDomande == null || this.ItemSelectedTipiDomande.ID == 0)
            {
                this.OutputMessage = AuditManager.Resx.AppResources.StringMessaggioErroreTipologia;
                this.IsEnabled = true;
                return false;
            }
            // Question types 6 and 7 need a non-empty Valori. For all other types, Valori is
            // optional.
            if(this.ItemSelectedTipiDomande != null)
            {
                if (this.ItemSelectedTipiDomande?.ID == 6 || this.ItemSelectedTipiDomande?.ID == 7 )
                {
                    if (string.IsNullOrEmpty(this.Valori))
                    {
                        this.OutputMessage = AuditManager.Resx.AppResources.StringMessaggioErroreValori;
                        this.IsEnabled = true;
                        return false;
                    }
                }
            }

            // Text is required for every type. An empty string and null are both rejected.
            if (string.IsNullOrEmpty(this.Testo))
            {
                this.OutputMessage = AuditManager.Resx.AppResources.StringMessaggioErroreDomandaVuota;
                this.IsEnabled = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps each question type to a combo item (ID is the type id, Name is its description),
        /// then puts the placeholder first. DesTipoDomande is later saved from the selected Name.
        /// </summary>
        private void GetListaTipiDomande()
        {
            List<TipiDomande> lst = App.Database.GetTipiDomande();

            List<ComboboxItem> items = new List<ComboboxItem>();
            foreach (TipiDomande item in lst)
            {
                items.Add(new ComboboxItem() { ID = item.IdTipoDomanda, Name = item.DescTipoDomanda });
            }
            // The placeholder must be at index 0, because ExecuteResetCommand selects
            // FirstOrDefault and CheckForm rejects ID 0.
            items.Insert(0, new ComboboxItem() { ID = 0, Name = AuditManager.Resx.AppResources.StringTipoDomanda, IsPlaceholder = true });
            ListaTipiDomande = new ObservableCollection<ComboboxItem>(items);
        }

        /// <summary>
        /// Same pattern for criticality. On save, the placeholder's ID 0 is turned into a null
        /// IdCriticita.
        /// </summary>
        private void GetListaCriticita()
        {
            List<Criticita> lst = App.Database.GetCriticita();

            List<ComboboxItem> items = new List<ComboboxItem>();
            foreach (Criticita item in lst)
            {
                items.Add(new ComboboxItem() { ID = item.IdCriticita, Name = item.DesCriticita });
            }
            items.Insert(0, new ComboboxItem() { ID = 0, Name = AuditManager.Resx.AppResources.StringCriticita, IsPlaceholder = true });
            ListaCriticita = new ObservableCollection<ComboboxItem>(items);
        }

        /// <summary>
        /// Loaded only when the process/requirement parameter is on. The list is filtered by the
        /// audit id, so the constructor must set IdAudit first.
        /// </summary>
        private void GetListaProcessi()
        {
            List<Motivazioni> lst = App.Database.GetProcessi(this.IdAudit);

            List<ComboboxItem> items = new List<ComboboxItem>();
            foreach (Motivazioni item in lst)
            {
                items.Add(new ComboboxItem() { ID = item.IdMotivazione, Name = item.DescMotivazione });
            }
            items.Insert(0, new ComboboxItem() { ID = 0, Name = AuditManager.Resx.AppResources.StringProcesso, IsPlaceholder = true });
            ListaProcessi = new ObservableCollection<ComboboxItem>(items);
        }

        private void GetListaDomande()
        {
            List<ViewAuditDomandeRisposte> lst = App.Database.GetAuditDomande(this.IdAudit, this.idCategoria);

            List<ComboboxItem> items = new List<ComboboxItem>();
            foreach (ViewAuditDomandeRisposte item in lst)
            {
                // Uses the view row's PKID as the combo ID, so save can fetch the full row with
                // GetAuditDomanda.
                items.Add(new ComboboxItem() { ID = item.PKID, Name = item.Testo });
            }
            items.Insert(0, new ComboboxItem() { ID = 0, Name = AuditManager.Resx.AppResources.StringEreditaNoteDa, IsPlaceholder = true });
            ListaDomande = new ObservableCollection<ComboboxItem>(items);
        }

        /// <summary>
        /// Builds the note-count choices 1 to 6, with names such as "3 " plus the localized word,
        /// and a placeholder first. It then preselects the ID 1 entry so one note field is the
        /// default.
        /// </summary>
        private void GetListaNumeroNote()
        {
            List<ComboboxItem> items = new List<ComboboxItem>()
            {
                new ComboboxItem() { ID = 1, Name = "1 " +  AuditManager.Resx.AppResources.StringNotaCombobox },
                new ComboboxItem() { ID = 2, Name = "2 " +  AuditManager.Resx.AppResources.StringNotaCombobox },
                new ComboboxItem() { ID = 3, Name = "3 " +  AuditManager.Resx.AppResources.StringNotaCombobox },
                new ComboboxItem() { ID = 4, Name = "4 " +  AuditManager.Resx.AppResources.StringNotaCombobox },
                new ComboboxItem() { ID = 5, Name = "5 " +  AuditManager.Resx.AppResources.StringNotaCombobox },
                new ComboboxItem() { ID = 6, Name = "6 " +  AuditManager.Resx.AppResources.StringNotaCombobox }
            };
            // Inserted after the list is built, which shifts entries 1 to 6 to indexes 1 to 6. The
            // selection below looks up by ID rather than by index.
            items.Insert(0, new ComboboxItem() { ID = 0, Name = AuditManager.Resx.AppResources.StringNumeroNote, IsPlaceholder = true });
            ListaNumeroNote = new ObservableCollection<ComboboxItem>(items);
            this.ItemSelectedNumeroNote = this.ListaNumeroNote.Where(w => w.ID == 1).FirstOrDefault();
        }
    }
}
