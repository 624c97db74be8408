/*
 * Extends an audit question-and-answer row from the ViewAuditDomandeRisposte table with the state
 * a question screen binds to: answer-button colors, a date answer split into parts, combo and
 * multi-select entries, up to seven note fields, and command slots. The constructor creates empty
 * collections. The Init methods and GeneraNote then derive that state from inherited fields such
 * as Risposta, Valori and Note, and GeneraNote also reads App.Database. Run InitRispostaAsDate
 * before InitRispostaParametri, because the parameter keeps the RispostaAsDate collection it finds
 * at that moment and InitRispostaAsDate may replace that collection. Set the counts and IsEnabled
 * before VerificaAzioni reads them.
 */
using AuditManager.Helpers;
using AuditManager.Models.Tables;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using Xamarin.Forms;

namespace AuditManager.Data
{
    [SQLite.Table("ViewAuditDomandeRisposte")]
    public class ViewAuditDomandeRisposte : AuditDomandeRisposte
    {


        #region["Generale"]

        private int contaAllegati;
        /// <summary>
        /// Number of attachments for this answer. VerificaAzioni shows the attachment list and
        /// drops the mandatory-attachment flag only when this is above zero.
        /// </summary>
        public int ContaAllegati
        {
            get => contaAllegati;
            set { contaAllegati = value; OnPropertyChanged(nameof(ContaAllegati)); }
        }

        private int contaDettagli;
        /// <summary>
        /// VerificaAzioni sets ListaNCVisible only when this count is above zero.
        /// </summary>
        public int ContaDettagli { get => contaDettagli; set { contaDettagli = value; OnPropertyChanged(nameof(ContaDettagli)); } }
        private int contaAllegatiDettagli;
        public int ContaAllegatiDettagli { get => contaAllegatiDettagli; set { contaAllegatiDettagli = value; OnPropertyChanged(nameof(ContaAllegatiDettagli)); } }

        private int statoDomanda;
        public int StatoDomanda { get => statoDomanda; set { statoDomanda = value; OnPropertyChanged(nameof(StatoDomanda)); } }

        private string concatStatiNC;

        public string ConcatStatiNC
        {
            get => concatStatiNC;
            set { concatStatiNC = value; OnPropertyChanged(nameof(ConcatStatiNC)); }
        }

        #region [UI]

        private bool _IsEnabled = false;

        /// <summary>
        /// Read by VerificaAzioni. When false, the delete action is hidden, and the reset action is
        /// hidden too unless PrevedeProcesso is set.
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; OnPropertyChanged(); }
        }

        private int? ordine;

        /// <summary>
        /// [Ignore] keeps this out of the SQLite mapping, so it is never read from or written to
        /// the table and lives only in memory.
        /// </summary>
        [Ignore]
        public int? Ordine
        {
            get { return ordine; }
            set { ordine = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// None of the commands is created in this class; each stays null until it is assigned from
        /// outside.
        /// </summary>
        public Command<RispostaParametro> RispostaBottoneCommand { get; set; }
        public Command<RispostaParametro> RispostaTestoCommand { get; set; }
        public Command<RispostaParametro> RispostaDataCommand { get; set; }

        public Command<RispostaParametro> OpenNoteCommand { get; set; }

        public Command<RispostaParametro> CalendarPopUpCommand { get; set; }

        public Command<object> ApriPopupCommand { get; set; }

        public Command<ValoriComboboxDomanda> CambioSelezioneCommand { get; set; }

        public Command<ValoriComboboxDomandaParametro> CambioSelezioneMultiplaCommand { get; set; }

        public Command<Guid> MostraAggiungiAllegatoCommand { get; set; }
        public Command<Guid> MostraListaAllegatiCommand { get; set; }

        public Command<Guid> ApriListaNCCommand { get; set; }

        public Command<Guid> GoToProcessoCommand { get; set; }

        /// <summary>
        /// Set by InitRispostaParametri. The OK, KO, NA, NT and Note variants are clones of it that
        /// differ only in Risposta.
        /// </summary>
        public RispostaParametro RispostaParametro { get; set; }
        public RispostaParametro RispostaParametroNote { get; set; }

        public RispostaParametro RispostaParametroOK { get; set; }
        public RispostaParametro RispostaParametroKO { get; set; }
        public RispostaParametro RispostaParametroNA { get; set; }
        public RispostaParametro RispostaParametroNT { get; set; }

        /// <summary>
        /// An empty string leaves the button without a background. InitColori fills only the
        /// background of the button that matches the current answer.
        /// </summary>
        private string _ColoreBackgroundBottoneOK = "";
        public string ColoreBackgroundBottoneOK
        {
            get { return _ColoreBackgroundBottoneOK; }
            set { _ColoreBackgroundBottoneOK = value; OnPropertyChanged(); }
        }

        private string _ColoreBackgroundBottoneKO = "";
        public string ColoreBackgroundBottoneKO
        {
            get { return _ColoreBackgroundBottoneKO; }
            set { _ColoreBackgroundBottoneKO = value; OnPropertyChanged(); }
        }

        private string _ColoreBackgroundBottoneNA = "";
        public string ColoreBackgroundBottoneNA
        {
            get { return _ColoreBackgroundBottoneNA; }
            set { _ColoreBackgroundBottoneNA = value; OnPropertyChanged(); }
        }


        private string _ColoreBackgroundBottoneNT = "";
        public string ColoreBackgroundBottoneNT
        {
            get { return _ColoreBackgroundBottoneNT; }
            set { _ColoreBackgroundBottoneNT = value; OnPropertyChanged(); }
        }

        private string _ColoreTestoBottoneOK = "";
        public string ColoreTestoBottoneOK
        {
            get { return _ColoreTestoBottoneOK; }
            set { _ColoreTestoBottoneOK = value; OnPropertyChanged(); }
        }

        private string _ColoreTestoBottoneKO = "";
        public string ColoreTestoBottoneKO
        {
            get { return _ColoreTestoBottoneKO; }
            set { _ColoreTestoBottoneKO = value; OnPropertyChanged(); }
        }

        private string _ColoreTestoBottoneNA = "";
        public string ColoreTestoBottoneNA
        {
            get { return _ColoreTestoBottoneNA; }
            set { _ColoreTestoBottoneNA = value; OnPropertyChanged(); }
        }
        private string _ColoreTestoBottoneNT = "";
        public string ColoreTestoBottoneNT
        {
            get { return _ColoreTestoBottoneNT; }
            set { _ColoreTestoBottoneNT = value; OnPropertyChanged(); }
        }


        #endregion


        #region[Quesiti di tipo 1 2 3 4]

        /// <summary>
        /// Created empty by the constructor; nothing in this class adds buttons to it.
        /// </summary>
        private ObservableCollection<BottoneDomanda> bottoniAzioni;


        public ObservableCollection<BottoneDomanda> BottoniAzioni
        {
            get => bottoniAzioni;
            set { bottoniAzioni = value; OnPropertyChanged(); }
        }




        #endregion

        #region[Domanda di tipo 4]


        /// <summary>
        /// Holds three entries once InitRispostaAsDate has run for a date question: the two-digit
        /// day, the month key and the year. It is empty for other question types.
        /// </summary>
        private ObservableCollection<object> rispostaAsDate;
        public ObservableCollection<object> RispostaAsDate
        {
            get => rispostaAsDate;
            set { rispostaAsDate = value; OnPropertyChanged(); }
        }


        #endregion

        #region[Domanda di tipo 6]

        /// <summary>
        /// Filled by InitValori for ComboBox questions, with one entry per value in Valori.
        /// ValoreSelezionato6 is the entry whose text equals Risposta, or null when none does.
        /// </summary>
        private ObservableCollection<ValoriComboboxDomanda> valoriDomanda6;
        public ObservableCollection<ValoriComboboxDomanda> ValoriDomanda6
        {
            get => valoriDomanda6;
            set { valoriDomanda6 = value; OnPropertyChanged(); }
        }

        private ValoriComboboxDomanda valoreSelezionato6;
        public ValoriComboboxDomanda ValoreSelezionato6
        {
            get => valoreSelezionato6;
            set { valoreSelezionato6 = value; OnPropertyChanged(); }
        }

        #endregion

        #region[Domanda di tipo 7]

        /// <summary>
        /// Filled by InitValori for MultiSelect questions, and SelectedListValore7 holds the
        /// entries named in Risposta. Both are typed as object collections, while InitValori stores
        /// ValoriComboboxDomanda items in them.
        /// </summary>
        private ObservableCollection<object> valoriDomanda7;
        public ObservableCollection<object> ValoriDomanda7
        {
            get => valoriDomanda7;
            set { valoriDomanda7 = value; OnPropertyChanged(); }
        }

        private ObservableCollection<object> selectedListValore7;
        public ObservableCollection<object> SelectedListValore7
        {
            get => selectedListValore7;
            set { selectedListValore7 = value; OnPropertyChanged(); }
        }

        #endregion

        #endregion

        #region[NOTE]

        #region[Classe]


        /// <summary>
        /// HTML summary of the note fields built by GeneraNote, such as
        /// "&lt;p&gt;&lt;strong&gt;label&lt;/strong&gt;: value&lt;/p&gt;". GeneraNote does not
        /// clear it before building, so it starts from whatever it already holds.
        /// </summary>
        private string noteToView;
        public string NoteToView
        {
            get => noteToView;
            set { noteToView = value; OnPropertyChanged(); }
        }


        /// <summary>
        /// False after construction. GeneraNote sets it to true once any note field has a non-empty
        /// value and never sets it back to false.
        /// </summary>
        private bool noteInserite;
        public bool NoteInserite
        {
            get => noteInserite;
            set { noteInserite = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Seven slots each, one per note field, indexed like the '|'-separated parts of
        /// TipoCampiNote. They stay null until GeneraNote replaces them.
        /// </summary>
        public bool[] NotaVisibile { get; set; }
        public bool[] NotaTextSplitVisible { get; set; }
        public bool[] NotaComboSplitVisible { get; set; }
        public string[] NoteSplit { get; set; }
        public string[] PlaceholderNoteSplit { get; set; }
        public ObservableCollection<NoteAttributo>[] ComboBoxAttributiNote { get; set; }
        public NoteAttributo[] ItemSelectedAttributiNote { get; set; }



        #endregion



        #endregion

        /// <summary>
        /// Creates every backing collection so the Init methods can add to them without null
        /// checks. Setting NoteInserite through its property also raises a change notification.
        /// </summary>
        public ViewAuditDomandeRisposte()
        {
            bottoniAzioni = new ObservableCollection<BottoneDomanda>();
            rispostaAsDate = new ObservableCollection<object>();
            valoriDomanda6 = new ObservableCollection<ValoriComboboxDomanda>();
            valoriDomanda7 = new ObservableCollection<object>();
            selectedListValore7 = new ObservableCollection<object>();
            NoteInserite = false;
        }




        /// <summary>
        /// Only date questions get parts. A stored answer is split into day, month key and year,
        /// and an empty answer gets today's date. Any other type gets an empty collection. With a
        /// stored answer the parts are added to the existing collection; in the other cases the
        /// collection is replaced.
        /// </summary>
        public void InitRispostaAsDate()
        {
            if (IdTipoDomanda == (int)QuesitiTipoDomanda.Date)
            {
                if (!string.IsNullOrEmpty(Risposta))
                {

                    // A stored date is written in Constants.DateTimeFormat, whatever the culture.
                    var date = DateTime.ParseExact(Risposta, Constants.DateTimeFormat, CultureInfo.CurrentCulture);
                    // Pads the day to two digits: day 7 gives "07" and day 15 gives "15".
                    if (date.Day < 10)
                        rispostaAsDate.Add("0" + date.Day.ToString());
                    else
                        rispostaAsDate.Add(date.Day.ToString());

                    // Keeps at most the first three letters of the month name in the current
                    // culture, e.g. "March" becomes "Mar", as the date picker's month column does.
                    rispostaAsDate.Add(Controls.CustomDatePicker.MonthKey(date.Month));
                    rispostaAsDate.Add(date.Year.ToString());

                }
                else
                {
                    // Builds a new collection and swaps it in, so a RispostaParametro created
                    // earlier still points at the old collection.
                    var rispostaInsAsDate = new ObservableCollection<object>();
                    var date = DateTime.Now.Date;

                    if (date.Day < 10)
                        rispostaInsAsDate.Add("0" + DateTime.Now.Date.Day.ToString());
                    else
                        rispostaInsAsDate.Add(DateTime.Now.Date.Day.ToString());

                    rispostaInsAsDate.Add(Controls.CustomDatePicker.MonthKey(DateTime.Now.Date.Month));
                    rispostaInsAsDate.Add(DateTime.Now.Date.Year.ToString());


                    rispostaAsDate = rispostaInsAsDate;
                }
            }
            else
                rispostaAsDate = new ObservableCollection<object>();

            // Needed because the backing field is assigned directly, which skips the setter's
            // notification.
            OnPropertyChanged(nameof(RispostaAsDate));
        }

        /// <summary>
        /// Builds the selectable entries for ComboBox and MultiSelect questions from the
        /// ';'-separated Valori; other types and an empty Valori add nothing. Entries are appended
        /// to the existing collections, which are not cleared first.
        /// </summary>
        public void InitValori()
        {
            if (IdTipoDomanda == (int)QuesitiTipoDomanda.ComboBox && !string.IsNullOrEmpty(Valori))
            {
                // RemoveEmptyEntries drops empty parts, and Id counts only the kept values:
                // "A;;B;" gives A with Id 0 and B with Id 1.
                var valoriDomanda = Valori.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                foreach (var val in valoriDomanda)
                {
                    var valoreDomandaCb = new ValoriComboboxDomanda
                    {
                        Id = i,
                        Testo = val,
                        IdTipoDomanda = IdTipoDomanda,
                        IdRispostaGuid = IdRispostaGuid,
                    };
                    valoriDomanda6.Add(valoreDomandaCb);
                    i++;
                    // Exact, case-sensitive match. If the same value appears twice, the later
                    // entry becomes the selection.
                    if (val.Equals(Risposta))
                        ValoreSelezionato6 = valoreDomandaCb;
                }

            }

            if (IdTipoDomanda == (int)QuesitiTipoDomanda.MultiSelect && !string.IsNullOrEmpty(Valori))
            {
                // Parsed the same way as the ComboBox branch, with the same Id numbering.
                var valoriDomanda = Valori.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                foreach (var val in valoriDomanda)
                {
                    var valoreDomandaCb = new ValoriComboboxDomanda
                    {
                        Id = i,
                        Testo = val,
                        IdTipoDomanda = IdTipoDomanda,
                        IdRispostaGuid = IdRispostaGuid,
                    };
                    valoriDomanda7.Add(valoreDomandaCb);
                    i++;
                    // A multi-select answer is a list of values each followed by ';', so "A;B;"
                    // selects A and B. The check compares whole entries, so a value "A" does
                    // not match inside "BA;".
                    if (!string.IsNullOrEmpty(Risposta) && Risposta.Split(';').Contains(val))
                        SelectedListValore7.Add(valoreDomandaCb);
                }
            }
        }

        /// <summary>
        /// Builds the RispostaParametro objects that the answer commands take. Each variant is a
        /// CloneJson copy of RispostaParametro with Risposta preset: "1" for OK, "0" for KO, "2"
        /// for NA, "3" for NT, and the current Note for the note variant. RispostaOld keeps the
        /// answer as it was when this ran.
        /// </summary>
        public void InitRispostaParametri()
        {
            RispostaParametro = new RispostaParametro
            {
                IdAudit = IdAudit,
                IdCategoria = IdCategoria,
                IdDomanda = IdDomanda,
                IdTipoDomanda = IdTipoDomanda,
                IdRispostaGuid = IdRispostaGuid,
                Attributo = Attributo,
                Risposta = Risposta,
                NrCampiNote = NrCampiNote,
                RispostaAsDate = RispostaAsDate,
                RispostaOld = Risposta
            };

            RispostaParametroKO = this.RispostaParametro.CloneJson();
            RispostaParametroKO.Risposta = "0";

            RispostaParametroOK = this.RispostaParametro.CloneJson();
            RispostaParametroOK.Risposta = "1";

            RispostaParametroNA = this.RispostaParametro.CloneJson();
            RispostaParametroNA.Risposta = "2";

            RispostaParametroNT = this.RispostaParametro.CloneJson();
            RispostaParametroNT.Risposta = "3";

            RispostaParametroNote = this.RispostaParametro.CloneJson();
            RispostaParametroNote.Risposta = Note;

        }

        /// <summary>
        /// Highlights the button that matches Risposta: it gets its answer color as background and
        /// white text, while every other button has no background and text in its own color. For
        /// Risposta "0", KO is filled and OK, NA and NT show only colored text. A null or unknown
        /// answer highlights none.
        /// </summary>
        public void InitColori()
        {
            ColoreRisposta = FunctionsHelper.GetColoreRisposta(Risposta, IdTipoDomanda);

            ColoreBackgroundBottoneOK = Risposta == "1" ? Constants.ColoreRispostaOK : "";
            ColoreTestoBottoneOK = Risposta == "1" ? Constants.ColoreBianco : Constants.ColoreRispostaOK;


            ColoreBackgroundBottoneKO = Risposta == "0" ? Constants.ColoreRispostaKO : "";
            ColoreTestoBottoneKO = Risposta == "0" ? Constants.ColoreBianco : Constants.ColoreRispostaKO;

            ColoreBackgroundBottoneNA = Risposta == "2" ? Constants.ColoreRispostaNA : "";
            ColoreTestoBottoneNA = Risposta == "2" ? Constants.ColoreBianco : Constants.ColoreRispostaNA;

            ColoreBackgroundBottoneNT = Risposta == "3" ? Constants.ColoreRispostaNT : "";
            ColoreTestoBottoneNT = Risposta == "3" ? Constants.ColoreBianco : Constants.ColoreRispostaNT;
        }

        /// <summary>
        /// Lays out the note fields. TipoCampiNote gives each field's type, PlaceholderNote gives
        /// its label or macro id, and Note gives its value, all '|'-separated and matched by
        /// position. Type "M" fields become combo boxes of note attributes read from App.Database;
        /// other types become text fields. The method also builds NoteToView and sets NoteInserite.
        /// </summary>
        public void GeneraNote()
        {
            // The arrays are fixed at seven slots, so TipoCampiNote may hold at most seven
            // non-empty types.
            NotaVisibile = new bool[7] { false, false, false, false, false, false, false };
            PlaceholderNoteSplit = new string[7] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            NotaTextSplitVisible = new bool[7] { false, false, false, false, false, false, false };
            NoteSplit = new string[7] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            NotaComboSplitVisible = new bool[7] { false, false, false, false, false, false, false };
            ComboBoxAttributiNote = new ObservableCollection<NoteAttributo>[7] { 
                        new ObservableCollection<NoteAttributo>(),
                        new ObservableCollection<NoteAttributo>(),
                        new ObservableCollection<NoteAttributo>(),
                        new ObservableCollection<NoteAttributo>(),
                        new ObservableCollection<NoteAttributo>(),
                        new ObservableCollection<NoteAttributo>(),
                        new ObservableCollection<NoteAttributo>()};
            ItemSelectedAttributiNote = new NoteAttributo[7];

            // Only used for "M" fields, to look up the macro attribute for this audit's type.
            var tipoAudit = App.Database.GetAuditTipiAudit(IdAudit).FirstOrDefault();

            // A trailing '|' is added when missing. Null strings stay null, and a null
            // TipoCampiNote skips the loop below.
            if (TipoCampiNote?.EndsWith("|") == false)
            {
                TipoCampiNote = TipoCampiNote + "|";
            }
            if (PlaceholderNote?.EndsWith("|") == false)
            {
                PlaceholderNote = PlaceholderNote + "|";
            }
            // RemoveEmptyEntries drops empty types while placeholders and values keep theirs. An
            // empty type therefore shifts later types onto earlier placeholder and value
            // positions: "T||M" yields T and M at indexes 0 and 1.
            var ListaTipiCampi = TipoCampiNote?.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var ListaPlaceholders = PlaceholderNote?.Split(new[] { '|' }, StringSplitOptions.None);
            string[] ValoriNote;
            if (!string.IsNullOrEmpty(Note))
            {

                // Note itself is changed here to end with '|'. Split without options keeps empty
                // parts, so "a||c" gives "a", "", "c", "". When Note is empty, seven empty strings
                // take its place.
                if (!Note.EndsWith("|"))
                {
                    Note += "|";
                }
                ValoriNote = Note.Split('|');
            }
            else
                ValoriNote = new[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

            // For a null ListaTipiCampi, c < null is false, so the loop does not run and
            // NoteToView is only wrapped below.
            for (var c = 0; c < ListaTipiCampi?.Length; c++)
            {
                var tcn = ListaTipiCampi[c];
                // Values and labels are HTML-decoded, so "&amp;" becomes "&". Both lists need a
                // part at every index c that the types reach.
                var val = WebUtility.HtmlDecode(ValoriNote[c]);
                var ph = WebUtility.HtmlDecode(ListaPlaceholders[c]);
                if (!string.IsNullOrEmpty(tcn))
                {
                    // For "M", the placeholder part is a macro-attribute id and the value part is
                    // an attribute id, both parsed with int.Parse. The label becomes the macro
                    // description and the value becomes the attribute description. With no stored
                    // value, the audit's default for that macro comes from GetNoteAttributoBy.
                    if (tcn.Equals("M"))
                    { //Note a più valori
                        var idMacro = int.Parse(ph);
                        var macroAttributo = App.Database.GetNoteMacroAttributo(idMacro, (tipoAudit as TipiAudit).IdTipoAudit).FirstOrDefault();
                            ph = macroAttributo?.DescNoteMacroAttributo;
                        NoteAttributo attributo;
                        if (!string.IsNullOrEmpty(val))
                            attributo = App.Database.GetNoteAttributo(idMacro, int.Parse(val));
                        else
                            attributo = GetNoteAttributoBy(idMacro);
                        val = attributo?.DescNoteAttributo;

                        // An "M" field shows a combo box and no text. The combo stays empty when
                        // the macro attribute is not found.
                        NotaTextSplitVisible[c] = false;
                        NoteSplit[c] = string.Empty;
                        NotaComboSplitVisible[c] = true;

                        if (macroAttributo != null)
                        {
                            var attributoResult = new ObservableCollection<NoteAttributo>(App.Database.GetNoteAttributo(macroAttributo.IdNoteMacroAttributo));
                            ComboBoxAttributiNote[c] = attributoResult;
                            // The selected item is taken from the combo list by PKID, so it is the
                            // same instance the list holds. It is null when no attribute matches.
                            ItemSelectedAttributiNote[c] = ComboBoxAttributiNote[c].Where(w => w.PKID == attributo?.PKID).FirstOrDefault();
                        }
                    }
                    else
                    {
                        // Any other type is a free-text field that shows the decoded value.
                        NotaTextSplitVisible[c] = true;
                        NoteSplit[c] = val;
                        NotaComboSplitVisible[c] = false;
                        ComboBoxAttributiNote[c] = null;
                        ItemSelectedAttributiNote[c] = null;
                    }


                    // With more than one field, each adds "<strong>label</strong>: value", joined
                    // by " - ". Labels Area and Zone with values North and empty give
                    // "<strong>Area</strong>: North - <strong>Zone</strong>: ". With a single
                    // field, NoteToView becomes the value if it was empty and the value is set;
                    // otherwise it becomes the label.
                    if (NrCampiNote > 1)
                        if (string.IsNullOrEmpty(NoteToView))
                            NoteToView = "<strong>" + ph + "</strong>" + (!string.IsNullOrEmpty(val) ? ": " + val : ": ");
                        else
                            NoteToView = NoteToView + " - <strong>" + ph + "</strong>" + (!string.IsNullOrEmpty(val) ? ": " + val : ": ");
                    else
                        if (string.IsNullOrEmpty(NoteToView) && !string.IsNullOrEmpty(val))
                        NoteToView = val;
                    else
                        NoteToView = ph;

                    if (!NoteInserite)
                        NoteInserite = !string.IsNullOrEmpty(val);

                }

                // Set for every index the loop reaches. Only the first NrCampiNote slots are
                // visible, so NrCampiNote 2 shows slots 0 and 1.
                PlaceholderNoteSplit[c] = ph;
                NotaVisibile[c] = NrCampiNote > c;
            }
            // Wraps the summary in one paragraph. This runs even when no field was processed,
            // giving "<p></p>" if NoteToView was empty.
            NoteToView = "<p>" + NoteToView + "</p>";
        }

        /// <summary>
        /// Sets the inherited visibility flags from the answer, the counts and IsEnabled.
        /// AggiungiAllegatoVisible comes from the caller and only feeds AzioniDomandaVisibile,
        /// which is true when any single action is visible.
        /// </summary>
        public void VerificaAzioni(bool AggiungiAllegatoVisible)
        {

            AggiungiNCVisible = Attributo == 1;
            // When the question has a process, the answer can be reset whenever one is set, even
            // if IsEnabled is false; otherwise both conditions are needed.
            if (PrevedeProcesso)
            {
                AzzeraRispostaVisible = !string.IsNullOrEmpty(Risposta);
            }
            else
            {
                AzzeraRispostaVisible = !string.IsNullOrEmpty(Risposta) && IsEnabled;
            }
            CancellaDomandaVisible = DomandaCustom && IsEnabled;
            ListaAllegatiVisible = ContaAllegati > 0;
            ListaNCVisible = ContaDettagli > 0;
            HelpVisible = !string.IsNullOrEmpty(Help) || !string.IsNullOrEmpty(HelpAllegato);
            // Attachments are flagged as required only when FlagMultimediale is true and none
            // exist yet. AllegatoCaricato mirrors ContaAllegati > 0.
            AllegatoObbligatorio = FlagMultimediale == true && !ListaAllegatiVisible;
            AllegatoCaricato = ListaAllegatiVisible;
            AzioniDomandaVisibile = AggiungiAllegatoVisible || AggiungiNCVisible || AzzeraRispostaVisible || CancellaDomandaVisible || ListaAllegatiVisible || ListaNCVisible || HelpVisible;
        }

        /// <summary>
        /// Finds the audit's default attribute for a macro by reading the properties MacroNote1 to
        /// MacroNote12 through reflection. The first one whose value equals macro picks the
        /// attribute id in the matching AttributoNote property. A missing property or null value
        /// counts as "0". For example, MacroNote3 = 5 and AttributoNote3 = 17 make macro 5 return
        /// GetNoteAttributo(5, 17); no match returns null.
        /// </summary>
        private NoteAttributo GetNoteAttributoBy(int macro)
        {
            var audit = App.Database.GetAudit(IdAudit);
            for (var i = 1; i < 13; i++)
            {
                var macroB = ReflectionHelper.GetProperty(audit.GetType(), string.Format("MacroNote{0}", i.ToString()))?.GetValue(audit)?.ToString() ?? "0";
                // int.Parse throws on a non-numeric value; an empty string is skipped.
                if (!string.IsNullOrEmpty(macroB))
                    if (int.Parse(macroB) == macro)
                    {
                        var attr = ReflectionHelper.GetProperty(audit.GetType(), string.Format("AttributoNote{0}", i.ToString()))?.GetValue(audit)?.ToString() ?? "0";
                        return App.Database.GetNoteAttributo(macro, int.Parse(attr));
                    }
            }
            return null;
        }

    }
}
