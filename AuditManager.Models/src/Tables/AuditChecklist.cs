using Newtonsoft.Json;
using SQLite;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta le risposte di checklist presenti durante il controllo.
    /// </summary>
    [Table("AuditChecklist")]
    [Shared.Attributes.TableReplication(Replicate = true)]
    public class AuditChecklist : Checklist
    {
        #region Variabili

        /// <summary>
        /// Checklist colour starts as an empty string rather than null, so a binding reading it
        /// before any assignment gets a non-null value.
        /// </summary>
        private string _ColoreChecklist = string.Empty;
        /// <summary>
        /// The counters and badge flags are display-only state. [Ignore] keeps them out of the
        /// SQLite table and [JsonIgnore] keeps them out of sync payloads, so they must be
        /// recomputed after every load.
        /// </summary>
        private int _NumeroOK;
        private bool _BadgeOKVisibile;
        private int _NumeroKO;
        private bool _BadgeKOVisibile;
        private int _NumeroNA;
        private bool _BadgeNAVisibile;
        private int _NumeroNT;
        private bool _BadgeNTVisibile;
        private int _NumeroDV;
        private bool _BadgeDVVisibile;

        #endregion

        #region Proprietà

        /// <summary>
        /// Identificativo univoco del Controllo.
        /// </summary>
        [NotNull]
        public int IdAudit { get; set; }

        /// <summary>
        /// Indica il colore per la checklist.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string ColoreChecklist
        {
            get { return _ColoreChecklist; }
            set
            {
                // Every setter raises PropertyChanged with the literal property name. Renaming a
                // property without updating this string silently breaks its UI binding.
                _ColoreChecklist = value;
                OnPropertyChanged("ColoreChecklist");
            }
        }

        /// <summary>
        /// Numero delle risposte OK.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public int NumeroOK
        {
            get { return _NumeroOK; }
            set
            {
                // Nothing here ties the counter to its badge. Setting NumeroOK to a positive value
                // does not make BadgeOKVisibile true, so callers must set both.
                _NumeroOK = value;
                OnPropertyChanged("NumeroOK");
            }
        }

        /// <summary>
        /// Indica se il badge va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool BadgeOKVisibile
        {
            get { return _BadgeOKVisibile; }
            set
            {
                _BadgeOKVisibile = value;
                OnPropertyChanged("BadgeOKVisibile");
            }
        }

        /// <summary>
        /// Numero delle risposte KO.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public int NumeroKO
        {
            get { return _NumeroKO; }
            set
            {
                _NumeroKO = value;
                OnPropertyChanged("NumeroKO");
            }
        }

        /// <summary>
        /// Indica se il badge va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool BadgeKOVisibile
        {
            get { return _BadgeKOVisibile; }
            set
            {
                _BadgeKOVisibile = value;
                OnPropertyChanged("BadgeKOVisibile");
            }
        }

        /// <summary>
        /// Numero delle risposte NA.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public int NumeroNA
        {
            get { return _NumeroNA; }
            set
            {
                _NumeroNA = value;
                OnPropertyChanged("NumeroNA");
            }
        }

        /// <summary>
        /// Indica se il badge va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool BadgeNAVisibile
        {
            get { return _BadgeNAVisibile; }
            set
            {
                _BadgeNAVisibile = value;
                OnPropertyChanged("BadgeNAVisibile");
            }
        }

        /// <summary>
        /// Numero delle risposte NT.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public int NumeroNT
        {
            get { return _NumeroNT; }
            set
            {
                _NumeroNT = value;
                OnPropertyChanged("NumeroNT");
            }
        }

        /// <summary>
        /// Indica se il badge va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool BadgeNTVisibile
        {
            get { return _BadgeNTVisibile; }
            set
            {
                _BadgeNTVisibile = value;
                OnPropertyChanged("BadgeNTVisibile");
            }
        }

        /// <summary>
        /// Numero delle risposte DV.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public int NumeroDV
        {
            get { return _NumeroDV; }
            set
            {
                _NumeroDV = value;
                OnPropertyChanged("NumeroDV");
            }
        }

        /// <summary>
        /// Indica se il badge va visualizzato
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool BadgeDVVisibile
        {
            get { return _BadgeDVVisibile; }
            set
            {
                _BadgeDVVisibile = value;
                OnPropertyChanged("BadgeDVVisibile");
            }
        }

        #endregion

        /// <summary>
        ///     Costruttore
        /// </summary>
        public AuditChecklist()
        {
            // The fields already default to 0 and false. Going through the setters also fires
            // PropertyChanged for each of them during construction.
            NumeroOK = 0;
            NumeroKO = 0;
            NumeroNA = 0;
            NumeroNT = 0;
            NumeroDV = 0;
            BadgeOKVisibile = false;
            BadgeKOVisibile = false;
            BadgeNAVisibile = false;
            BadgeNTVisibile = false;
            BadgeDVVisibile = false;
        }
    }
}
