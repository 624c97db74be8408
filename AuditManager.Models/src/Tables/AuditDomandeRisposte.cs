using Newtonsoft.Json;
using SQLite;
using System;
using System.Net;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta le risposte presenti in un controllo.
    /// </summary>
    [Table("AuditDomandeRisposte")]
    [Shared.Attributes.TableReplicationAttribute(Replicate = true)]
    public class AuditDomandeRisposte: Domande
    {
        #region Variabili

        /// <summary>
        /// IsDomandaVisibile is nullable, so bindings must handle null as well as true and false.
        /// The constructor sets it to true.
        /// </summary>
        private bool? isDomandaVisibile = false;
        private string _Risposta;
        private string _Note;
        private bool _ListaAllegatiVisible = false;
        private bool _AggiungiNCVisible = false;
        private bool _ListaNCVisible = false;
        private bool _AzzeraRispostaVisible = false;
        private bool _HelpVisible = false;
        private bool _ProcessoVisible = false;
        private double heightPopUpDomanda;
        private bool _HelpScaricato = false;
        private bool _CancellaDomandaVisible = false;
        private string _ColoreRisposta;
        private string _ImmagineCheckOK;
        private string _ImmagineCheckKO;
        private string _ImmagineCheckNA;
        private string _ImmagineCheckNT;
        private bool? allegatoObbligatorio = false;
        private bool? allegatoCaricato = false;

        #endregion

        #region Proprietà

        /// <summary>
        /// Identificativo univoco del Controllo.
        /// </summary>
        [NotNull]
        public int IdAudit { get; set; }

        /// <summary>
        /// Indica se la domanda è stata sincronizzata.
        /// </summary>
        [NotNull]
        public bool Sincronizzato { get; set; }

        /// <summary>
        /// Indica la data di sincronizzazione della domanda.
        /// </summary>
        public DateTime? DataSincronizzato { get; set; }

        /// <summary>
        /// Indica la data di creazione della domanda.
        /// </summary>
        [NotNull]
        public DateTime DataCreazione { get; set; }

        /// <summary>
        /// Indica se la domanda è istanza di un questionario.
        /// </summary>
        [NotNull]
        public bool Attivo { get; set; }

        /// <summary>
        /// Indica la data di cancellazione della domanda.
        /// </summary>
        public DateTime? DataCancellazione { get; set; }

        /// <summary>
        /// Identificativo univoco della Risposta.
        /// </summary>
        [NotNull]
        public Guid IdRispostaGuid { get; set; }

        /// <summary>
        /// Identificativo univoco della tabella ModelliDomande (IdDomanda).
        /// </summary>
        public int? IdDomanda { get; set; }

        /// <summary>
        /// Risposta.
        /// </summary>
        public string Risposta
        {
            get { return _Risposta; }
            set
            {
                // Answer and note text is HTML-decoded on every set, including when loaded from
                // the database, before change notification is raised.
                _Risposta = WebUtility.HtmlDecode(value);
                OnPropertyChanged("Risposta");
            }
        }

        /// <summary>
        /// Note.
        /// </summary>
        public string Note
        {
            get { return _Note; }
            set
            {
                _Note = WebUtility.HtmlDecode(value);
                OnPropertyChanged("Note");
            }
        }

        /// <summary>
        /// Data inserimento della risposta.
        /// </summary>
        public DateTime DataRisposta { get; set; }

        /// <summary>
        /// Indica se una domanda è stata salvata come domanda custom.
        /// </summary>
        public bool DomandaCustom { get; set; }

        /// <summary>
        /// Indica se una domanda custom inserita dall'utente è stata sincronizzata.
        /// </summary>
        public bool SincronizzatoCustom { get; set; }

        /// <summary>
        /// Indica la data di sincronizzazione della domanda.
        /// </summary>
        public DateTime? DataSincronizzatoCustom { get; set; }




        /// <summary>
        /// Lunghezza HELP
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public int? LengthHelp { get; set; }

        /// <summary>
        /// Domanda 1
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda1Visibile { get; set; }

        /// <summary>
        /// Domanda 2
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda2Visibile { get; set; }

        /// <summary>
        /// Domanda 3
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda3Visibile { get; set; }

        /// <summary>
        /// Domanda 4
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda4Visibile { get; set; }

        /// <summary>
        /// Domanda 5
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda5Visibile { get; set; }

        /// <summary>
        /// Domanda 6
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda6Visibile { get; set; }

        /// <summary>
        /// Domanda 7
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda7Visibile { get; set; }

        /// <summary>
        /// Domanda 8
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda8Visibile { get; set; }

        /// <summary>
        /// Domanda 9
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda9Visibile { get; set; }

        /// <summary>
        /// Domanda 10
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda10Visibile { get; set; }

        /// <summary>
        /// Domanda 11
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Domanda11Visibile { get; set; }

        /// <summary>
        /// Indica se la domanda va visualizzata.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool? IsDomandaVisibile
        {
            get { return isDomandaVisibile; }
            set
            {
                isDomandaVisibile = value;
                OnPropertyChanged("IsDomandaVisibile");
            }
        }

        /// <summary>
        /// Indica se le azioni della domanda vanno visualizzate
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool AzioniDomandaVisibile { get; set; }

        /// <summary>
        /// Indica se la lista degli allegati va visualizzata
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool ListaAllegatiVisible
        {
            get { return _ListaAllegatiVisible; }
            set
            {
                _ListaAllegatiVisible = value;
                OnPropertyChanged("ListaAllegatiVisible");
            }
        }

        /// <summary>
        /// Indica se il pulsante per aggiungere non conformita va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool AggiungiNCVisible
        {
            get { return _AggiungiNCVisible; }
            set
            {
                _AggiungiNCVisible = value;
                OnPropertyChanged("AggiungiNCVisible");
            }
        }

        /// <summary>
        /// Indica se le non conformità vanno visualizzate
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool ListaNCVisible
        {
            get { return _ListaNCVisible; }
            set
            {
                _ListaNCVisible = value;
                OnPropertyChanged("ListaNCVisible");
            }
        }

        /// <summary>
        /// Indica se il pulsante per azzerare la riposta va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool AzzeraRispostaVisible
        {
            get { return _AzzeraRispostaVisible; }
            set
            {
                _AzzeraRispostaVisible = value;
                OnPropertyChanged("AzzeraRispostaVisible");
            }
        }

        /// <summary>
        /// Indica se la domanda ha l'help
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool HelpVisible
        {
            get { return _HelpVisible; }
            set
            {
                _HelpVisible = value;
                OnPropertyChanged("HelpVisible");
            }
        }

        /// <summary>
        /// Indica se lla domanda prevede processo
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool ProcessoVisible
        {
            get { return _ProcessoVisible; }
            set
            {
                _ProcessoVisible = value;
                OnPropertyChanged("ProcessoVisible");
            }
        }

        /// <summary>
        /// Indica se l'help della domanda è stato scaricato
        /// </summary>
        [JsonIgnore]
        public bool HelpScaricato
        {
            get { return _HelpScaricato; }
            set
            {
                _HelpScaricato = value;
                OnPropertyChanged("HelpScaricato");
            }
        }

        /// <summary>
        /// Indica se la domanda va visualizzata come "Attiva"
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool CancellaDomandaVisible
        {
            get { return _CancellaDomandaVisible; }
            set
            {
                _CancellaDomandaVisible = value;
                OnPropertyChanged("CancellaDomandaVisible");
            }
        }

        /// <summary>
        /// Indica l'altezza del popup per la domanda
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public double HeightPopUpDomanda
        {
            get { return heightPopUpDomanda; }
            set
            {
                heightPopUpDomanda = value;
                OnPropertyChanged("HeightPopUpDomanda");
            }
        }

        /// <summary>
        /// Indica il colore della risposta
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string ColoreRisposta
        {
            get { return _ColoreRisposta; }
            set
            {
                _ColoreRisposta = value;
                OnPropertyChanged("ColoreRisposta");
            }
        }

        /// <summary>
        /// Indica l'immagine della spunta OK
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string ImmagineCheckOK
        {
            get { return _ImmagineCheckOK; }
            set
            {
                _ImmagineCheckOK = value;
                OnPropertyChanged("ImmagineCheckOK");
            }
        }

        /// <summary>
        /// Indica l'immagine della spunta KO
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string ImmagineCheckKO
        {
            get { return _ImmagineCheckKO; }
            set
            {
                _ImmagineCheckKO = value;
                OnPropertyChanged("ImmagineCheckKO");
            }
        }

        /// <summary>
        /// Indica l'immagine della spunta NA
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string ImmagineCheckNA
        {
            get { return _ImmagineCheckNA; }
            set
            {
                _ImmagineCheckNA = value;
                OnPropertyChanged("ImmagineCheckNA");
            }
        }

        /// <summary>
        /// Indica l'immagine della spunta NT
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string ImmagineCheckNT
        {
            get { return _ImmagineCheckNT; }
            set
            {
                _ImmagineCheckNT = value;
                OnPropertyChanged("ImmagineCheckNT");
            }
        }

        /// <summary>
        /// Indica se il documento è da firmare
        /// </summary>
        [JsonIgnore]
        public bool? DaFirmare { get; set; }


        /// <summary>
        /// Indica se l'allegato è obbligatorio
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool? AllegatoObbligatorio
        {
            get { return allegatoObbligatorio; }
            set
            {
                allegatoObbligatorio = value;
                OnPropertyChanged("AllegatoObbligatorio");
            }
        }

        /// <summary>
        /// Indica se l'allegato è stato caricato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool? AllegatoCaricato
        {
            get { return allegatoCaricato; }
            set
            {
                allegatoCaricato = value;
                OnPropertyChanged("AllegatoCaricato");
            }
        }

        #endregion

        /// <summary>
        ///     Costruttore
        /// </summary>
        public AuditDomandeRisposte()
        {
            // Valori iniziali
            Sincronizzato = false;
            // New answers start active, unsynchronized and non-custom. DataCreazione and
            // DataRisposta use local time (DateTime.Now), not UTC.
            Attivo = true;
            // Instances materialized from SQLite or JSON run this constructor too; their dates are
            // then replaced by the stored values through the setters.
            DataCreazione = DateTime.Now;
            DataRisposta = DateTime.Now;
            DomandaCustom = false;
            SincronizzatoCustom = false;
            IsDomandaVisibile = true;
            // The next lines read Help, HelpAllegato and PrevedeProcesso as set by the base class
            // constructor. They are evaluated once, so assigning those properties later does not
            // update HelpVisible, LengthHelp or ProcessoVisible.
            AzioniDomandaVisibile = false;
            
            // Se sia HELP che HELP ALLEGATO sono vuoti la domanda non prevede help
            HelpVisible = !String.IsNullOrEmpty(Help) || !String.IsNullOrEmpty(HelpAllegato);
            // LengthHelp is null when Help is null and 0 when Help is empty. For example, an
            // eight-character help text gives 8.
            LengthHelp = Help?.Length;

            if (PrevedeProcesso)
            {
                ProcessoVisible = true;
            }
            else
            {
                ProcessoVisible = false;
            }

            Domanda1Visibile = false;
            Domanda2Visibile = false;
            Domanda3Visibile = false;
            Domanda4Visibile = false;
            Domanda5Visibile = false;
            Domanda6Visibile = false;
            Domanda7Visibile = false;
            Domanda8Visibile = false;
            Domanda9Visibile = false;
            Domanda10Visibile = false;
            Domanda11Visibile = false;

            // All four indicators start with the same neutral image. The selected state is applied
            // later by replacing the individual file names.
            ImmagineCheckOK = "indicatore_white_small.png";
            ImmagineCheckKO = "indicatore_white_small.png";
            ImmagineCheckNA = "indicatore_white_small.png";
            ImmagineCheckNT = "indicatore_white_small.png";
        }
    }
}
