/*
 * Maps a category linked to an audit to the replicated table "AuditCategorie", adding a required,
 * indexed IdAudit to the Categorie columns. Everything else is in-memory state: a color and five
 * counter/flag pairs (OK, KO, NA, NT, DV). These raise OnPropertyChanged on every set and are
 * excluded from both the table and JSON.
 */
using AuditManager.Shared.Attributes;
using Newtonsoft.Json;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("AuditCategorie")]
    [TableReplication(Replicate = true)]
    public class AuditCategorie: Categorie
    {

        /// <summary>
        /// Indexed makes sqlite-net create an index on IdAudit when the table is created, which
        /// serves lookups by audit.
        /// </summary>
        [NotNull]
        [Indexed]
        public int IdAudit { get; set; }

        /// <summary>
        /// Starts as string.Empty rather than null.
        /// </summary>
        private string _ColoreCategoria = string.Empty;
        [Ignore]
        [JsonIgnore]
        public string ColoreCategoria
        {
            get => _ColoreCategoria;
            set { _ColoreCategoria = value; OnPropertyChanged(nameof(ColoreCategoria)); }
        }
        /// <summary>
        /// Each counter and its Badge flag are independent: nothing here derives a flag from its
        /// count, so code that changes a count must set the matching flag itself.
        /// </summary>
        private int _NumeroOK;
        [Ignore]
        [JsonIgnore]
        public int NumeroOK
        {
            get => _NumeroOK;
            set { _NumeroOK = value; OnPropertyChanged(nameof(NumeroOK)); }
        }
        private bool _BadgeOKVisibile;
        [Ignore]
        [JsonIgnore]
        public bool BadgeOKVisibile
        {
            get => _BadgeOKVisibile;
            set { _BadgeOKVisibile = value; OnPropertyChanged(nameof(BadgeOKVisibile)); }
        }
        private int _NumeroKO;
        [Ignore]
        [JsonIgnore]
        public int NumeroKO
        {
            get => _NumeroKO;
            set { _NumeroKO = value; OnPropertyChanged(nameof(NumeroKO)); }
        }
        private bool _BadgeKOVisibile;
        [Ignore]
        [JsonIgnore]
        public bool BadgeKOVisibile
        {
            get => _BadgeKOVisibile;
            set { _BadgeKOVisibile = value; OnPropertyChanged(nameof(BadgeKOVisibile)); }
        }
        private int _NumeroNA;
        [Ignore]
        [JsonIgnore]
        public int NumeroNA
        {
            get => _NumeroNA;
            set { _NumeroNA = value; OnPropertyChanged(nameof(NumeroNA)); }
        }
        private bool _BadgeNAVisibile;
        [Ignore]
        [JsonIgnore]
        public bool BadgeNAVisibile
        {
            get => _BadgeNAVisibile;
            set { _BadgeNAVisibile = value; OnPropertyChanged(nameof(BadgeNAVisibile)); }
        }
        private int _NumeroNT;
        [Ignore]
        [JsonIgnore]
        public int NumeroNT
        {
            get => _NumeroNT;
            set { _NumeroNT = value; OnPropertyChanged(nameof(NumeroNT)); }
        }
        private bool _BadgeNTVisibile;
        [Ignore]
        [JsonIgnore]
        public bool BadgeNTVisibile
        {
            get => _BadgeNTVisibile;
            set { _BadgeNTVisibile = value; OnPropertyChanged(nameof(BadgeNTVisibile)); }
        }
        private int _NumeroDV;
        [Ignore]
        [JsonIgnore]
        public int NumeroDV
        {
            get => _NumeroDV;
            set { _NumeroDV = value; OnPropertyChanged(nameof(NumeroDV)); }
        }
        private bool _BadgeDVVisibile;
        [Ignore]
        [JsonIgnore]
        public bool BadgeDVVisibile
        {
            get => _BadgeDVVisibile;
            set { _BadgeDVVisibile = value; OnPropertyChanged(nameof(BadgeDVVisibile)); }
        }

        /// <summary>
        /// These values equal the int and bool defaults, so the resulting state matches a bare
        /// object; the only effect is the ten notifications raised on the way.
        /// </summary>
        public AuditCategorie()
        {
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
