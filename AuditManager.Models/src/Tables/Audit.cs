/*
 * Maps one audit record to the SQLite table "Audit" on top of the shared columns of
 * AuditBaseTable, and flags the table for replication through TableReplication. Most free-text
 * properties pass each assigned value through SharedUtils.DecodeText and keep only the result. The
 * typed members (ValEtichetta15 to 17, the dates, the double? fields, the MacroNote/AttributoNote
 * pairs) are stored exactly as given. Members marked both Ignore and JsonIgnore live only in
 * memory, with no column and no JSON field. The default constructor seeds the app-side fields, and
 * the second constructor copies every public property of another instance by reflection.
 */
using AuditManager.Shared.Attributes;
using AuditManager.Shared.Helpers;
using Newtonsoft.Json;
using SQLite;
using System;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Serializable opts the type into runtime serialization. Table fixes the SQLite table name
    /// independently of the class name. TableReplication sets the project's Replicate flag for this
    /// table.
    /// </summary>
    [Serializable]
    [Table("Audit")]
    [TableReplication(Replicate = true)]
    public class Audit: AuditBaseTable
    {
        public string CodAudit { get; set; }

        /// <summary>
        /// The backing field holds text that is already decoded, and the getter returns it
        /// untouched, so DecodeText runs once per assignment and never on read. Assigning a value
        /// read from another Audit sends it through DecodeText a second time.
        /// </summary>
        private string _DescAudit;
        public string DescAudit
        {
            get => _DescAudit;
            set => _DescAudit = SharedUtils.DecodeText(value);
        }

        private string _DescAudit2;
        public string DescAudit2
        {
            get => _DescAudit2;
            set => _DescAudit2 = SharedUtils.DecodeText(value);
        }

        public string ColoreTipoAudit { get; set; }
        public DateTime DataInizioAudit { get; set; }
        public DateTime DataFineAudit { get; set; }
        public string OraInizio { get; set; }
        public string OraFine { get; set; }
        public int IdStato { get; set; }
        public int IdSoggetto { get; set; }

        private string _DesSoggetto;
        public string DesSoggetto
        {
            get => _DesSoggetto;
            set => _DesSoggetto = SharedUtils.DecodeText(value);
        }

        public string Immagine { get; set; }

        /// <summary>
        /// Etichetta1 to Etichetta17 and ValEtichetta1 to ValEtichetta14 all follow the same
        /// decode-on-set pattern and are named in pairs by number.
        /// </summary>
        private string _Etichetta1;
        public string Etichetta1
        {
            get => _Etichetta1;
            set => _Etichetta1 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta1;
        public string ValEtichetta1
        {
            get => _ValEtichetta1;
            set => _ValEtichetta1 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta2;
        public string Etichetta2
        {
            get => _Etichetta2;
            set => _Etichetta2 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta2;
        public string ValEtichetta2
        {
            get => _ValEtichetta2;
            set => _ValEtichetta2 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta3;
        public string Etichetta3
        {
            get => _Etichetta3;
            set => _Etichetta3 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta3;
        public string ValEtichetta3
        {
            get => _ValEtichetta3;
            set => _ValEtichetta3 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta4;
        public string Etichetta4
        {
            get => _Etichetta4;
            set => _Etichetta4 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta4;
        public string ValEtichetta4
        {
            get => _ValEtichetta4;
            set => _ValEtichetta4 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta5;
        public string Etichetta5
        {
            get => _Etichetta5;
            set => _Etichetta5 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta5;
        public string ValEtichetta5
        {
            get => _ValEtichetta5;
            set => _ValEtichetta5 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta6;
        public string Etichetta6
        {
            get => _Etichetta6;
            set => _Etichetta6 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta6;
        public string ValEtichetta6
        {
            get => _ValEtichetta6;
            set => _ValEtichetta6 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta7;
        public string Etichetta7
        {
            get => _Etichetta7;
            set => _Etichetta7 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta7;
        public string ValEtichetta7
        {
            get => _ValEtichetta7;
            set => _ValEtichetta7 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta8;
        public string Etichetta8
        {
            get => _Etichetta8;
            set => _Etichetta8 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta8;
        public string ValEtichetta8
        {
            get => _ValEtichetta8;
            set => _ValEtichetta8 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta9;
        public string Etichetta9
        {
            get => _Etichetta9;
            set => _Etichetta9 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta9;
        public string ValEtichetta9
        {
            get => _ValEtichetta9;
            set => _ValEtichetta9 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta10;
        public string Etichetta10
        {
            get => _Etichetta10;
            set => _Etichetta10 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta10;
        public string ValEtichetta10
        {
            get => _ValEtichetta10;
            set => _ValEtichetta10 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta11;
        public string Etichetta11
        {
            get => _Etichetta11;
            set => _Etichetta11 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta11;
        public string ValEtichetta11
        {
            get => _ValEtichetta11;
            set => _ValEtichetta11 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta12;
        public string Etichetta12
        {
            get => _Etichetta12;
            set => _Etichetta12 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta12;
        public string ValEtichetta12
        {
            get => _ValEtichetta12;
            set => _ValEtichetta12 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta13;
        public string Etichetta13
        {
            get => _Etichetta13;
            set => _Etichetta13 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta13;
        public string ValEtichetta13
        {
            get => _ValEtichetta13;
            set => _ValEtichetta13 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta14;
        public string Etichetta14
        {
            get => _Etichetta14;
            set => _Etichetta14 = SharedUtils.DecodeText(value);
        }

        private string _ValEtichetta14;
        public string ValEtichetta14
        {
            get => _ValEtichetta14;
            set => _ValEtichetta14 = SharedUtils.DecodeText(value);
        }

        private string _Etichetta15;
        public string Etichetta15
        {
            get => _Etichetta15;
            set => _Etichetta15 = SharedUtils.DecodeText(value);
        }

        /// <summary>
        /// From 15 on, the value members are typed (int?, bool?, DateTime?) plain auto-properties,
        /// so nothing is decoded and null is a storable state distinct from 0, false or a default
        /// date. Their Etichetta counterparts are still decoded.
        /// </summary>
        public int? ValEtichetta15 { get; set; }

        private string _Etichetta16;
        public string Etichetta16
        {
            get => _Etichetta16;
            set => _Etichetta16 = SharedUtils.DecodeText(value);
        }

        public bool? ValEtichetta16 { get; set; }

        private string _Etichetta17;
        public string Etichetta17
        {
            get => _Etichetta17;
            set => _Etichetta17 = SharedUtils.DecodeText(value);
        }

        public DateTime? ValEtichetta17 { get; set; }
        public string MailAudit { get; set; }
        public DateTime? DataProgress { get; set; }
        /// <summary>
        /// Nullable doubles stored as given; a null column reads back as null, not 0.
        /// </summary>
        public double? SogliaSx { get; set; }
        public double? SogliaDx { get; set; }
        public double? SogliaPrua { get; set; }
        public double? SogliaPoppa { get; set; }
        /// <summary>
        /// Twelve numbered MacroNote/AttributoNote pairs, plain auto-properties with no decoding,
        /// unlike the Etichetta series.
        /// </summary>
        public string MacroNote1 { get; set; }
        public string AttributoNote1 { get; set; }
        public string MacroNote2 { get; set; }
        public string AttributoNote2 { get; set; }
        public string MacroNote3 { get; set; }
        public string AttributoNote3 { get; set; }
        public string MacroNote4 { get; set; }
        public string AttributoNote4 { get; set; }
        public string MacroNote5 { get; set; }
        public string AttributoNote5 { get; set; }
        public string MacroNote6 { get; set; }
        public string AttributoNote6 { get; set; }
        public string MacroNote7 { get; set; }
        public string AttributoNote7 { get; set; }
        public string MacroNote8 { get; set; }
        public string AttributoNote8 { get; set; }
        public string MacroNote9 { get; set; }
        public string AttributoNote9 { get; set; }
        public string MacroNote10 { get; set; }
        public string AttributoNote10 { get; set; }
        public string MacroNote11 { get; set; }
        public string AttributoNote11 { get; set; }
        public string MacroNote12 { get; set; }
        public string AttributoNote12 { get; set; }
        /// <summary>
        /// The default constructor sets this to false; for rows read from the table, the stored
        /// column value replaces it afterwards.
        /// </summary>
        public bool CreatoInApp { get; set; }
        public DateTime? DataCreatoInApp { get; set; }

        /// <summary>
        /// Filled once from IdAudit in the default constructor and not kept in sync: later changes
        /// to IdAudit leave it as it was, and a loaded row overwrites it with its own stored
        /// column.
        /// </summary>
        public string IdAuditApp { get; set; }

        public int NrFirme { get; set; }

        public string PlaceholderFirme { get; set; }

        public string FirmaAudit { get; set; }

        /// <summary>
        /// The backing fields are named _Blocco1 to _Blocco3 but the properties BloccoApp1 to
        /// BloccoApp3. sqlite-net and Json.NET map public property names, so columns and JSON keys
        /// follow BloccoAppN.
        /// </summary>
        private string _Blocco1;
        public string BloccoApp1
        {
            get => _Blocco1;
            set => _Blocco1 = SharedUtils.DecodeText(value);
        }

        private string _Blocco2;
        public string BloccoApp2
        {
            get => _Blocco2;
            set => _Blocco2 = SharedUtils.DecodeText(value);
        }

        private string _Blocco3;
        public string BloccoApp3
        {
            get => _Blocco3;
            set => _Blocco3 = SharedUtils.DecodeText(value);
        }

        public int? IdEsito { get; set; }

        public bool? InviaMail { get; set; }

        public bool? NuovoAudit { get; set; }

        public bool? DuplicaRisposte { get; set; }

        public bool? DuplicaAllegati { get; set; }
        public int? IdNuovoMotivo { get; set; }
        public string NuovaDescrizione { get; set; }
        public DateTime? DataCompletamento { get; set; }
        public DateTime? DataNuovoAudit { get; set; }

        public bool? RimuoviDaApp { get; set; }
        public DateTime? DataRimuoviDaApp { get; set; }
        public bool? FileCancellati { get; set; }


        /// <summary>
        /// Persisted and serialized like the other columns, but the setter also raises
        /// OnPropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        private bool immagineScaricata;
        public bool ImmagineScaricata { get => immagineScaricata; set { immagineScaricata = value; OnPropertyChanged(nameof(ImmagineScaricata)); } }

        /// <summary>
        /// Unlike BloccoApp1 to 3, this one has no column, no JSON field and no decoding, so it
        /// holds only what code sets in memory.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string BloccoApp4 { get; set; }

        /// <summary>
        /// Decoded on set and persisted, like the Etichetta members.
        /// </summary>
        private string _FiltroSoggetto;
        public string FiltroSoggetto
        {
            get => _FiltroSoggetto;
            set => _FiltroSoggetto = SharedUtils.DecodeText(value);
        }

        public string IconaTipoAudit { get; set; }

        /// <summary>
        /// Motivazione, Checklist and DataInizioAuditString are memory-only. DataInizioAuditString
        /// is a separate string, not computed here from DataInizioAudit.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string Motivazione { get; set; }

        [Ignore]
        [JsonIgnore]
        public string Checklist { get; set; }

        [Ignore]
        [JsonIgnore]
        public string DataInizioAuditString { get; set; }

        /// <summary>
        /// sqlite-net needs a parameterless constructor to build rows; it runs before any column
        /// value is assigned.
        /// </summary>
        public Audit()
        {
            CreatoInApp = false;
            // Converts whatever value IdAudit holds once base construction has finished.
            IdAuditApp = IdAudit.ToString();
        }

        /// <summary>
        /// Shallow copy by reflection. GetType() returns the runtime type, and GetProperties()
        /// lists its public instance properties including inherited ones. Each value is read from
        /// audit and written back through the setter, so decoded strings go through DecodeText
        /// again and notifying setters fire. Ignore/JsonIgnore members are copied too, since
        /// reflection disregards attributes. audit must be non-null and of the runtime type, and
        /// every public property needs a setter for SetValue to succeed. This constructor does not
        /// run Audit(), only the implicit base constructor.
        /// </summary>
        public Audit(Audit audit)
        {
            var item = GetType();
            foreach (System.Reflection.PropertyInfo pi in item.GetProperties())
            {
                var value = pi.GetValue(audit, null);
                pi.SetValue(this, value);
            }
        }
    }
}
