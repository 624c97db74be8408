/*
 * Provides the common base for the table classes: an auto-increment PKID, a PropertyChanged event
 * that setters raise through OnPropertyChanged, and an IsSelected flag kept only in memory.
 * Alongside it sit a mapping of SQLite's own schema catalog, the ConfAuditApp and STG_Audit
 * tables, and plain report containers. The report types nest as ReportModel holding series of
 * ReportDetailsModel, each holding ReportValueModel points. The query models are flat row shapes
 * with Conteggio counts and decimal values.
 */
using System.ComponentModel;
using AuditManager.Shared.Attributes;
using Newtonsoft.Json;
using SQLite;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Maps SQLite's built-in catalog table, one row per table, index, view or trigger, with sql
    /// holding the statement that created it; the lowercase property names match the catalog's
    /// columns.
    /// </summary>
    [Table("sqlite_master")]
    [TableReplication(Replicate = true)]
    public class SqliteMaster
    {
        public string type { get; set; }
        public string name { get; set; }
        public string tbl_name { get; set; }
        public int rootpage { get; set; }
        public string sql { get; set; }
    }

    [System.Serializable]
    public class BaseTable : INotifyPropertyChanged
    {
        /// <summary>
        /// sqlite-net assigns PKID on insert, so an instance that has never been inserted holds 0.
        /// </summary>
        [PrimaryKey, Unique, NotNull, AutoIncrement]
        public int PKID { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nullable and set to false by the constructor; Ignore and JsonIgnore keep it out of
        /// SQLite and JSON, so it does not survive a save or a JSON round trip.
        /// </summary>
        private bool? _IsSelected;
        [JsonIgnore, Ignore]
        public bool? IsSelected {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public BaseTable()
        {
            this.IsSelected = false;
        }

        /// <summary>
        /// When the caller omits name, CallerMemberName fills in the calling property's name; the
        /// null-conditional call skips raising when there are no subscribers.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }


    public class DashboardTable : BaseTable
    {
    }

    /// <summary>
    /// Every filter is nullable, so an unset value can be told apart from 0.
    /// </summary>
    public class ReportFilters
    {
        public int? idTipoAudit { get; set; }
        public int? idMotivazione { get; set; }
        public int? idModello { get; set; }
        public int? idSoggetto { get; set; }
        public int? idEsercizio { get; set; }
    }

    public class ReportModel
    {
        public string Title { get; set; }
        public string Type { get; set; }
        public System.Collections.Generic.List<string> Categories { get; set; }
        public System.Collections.Generic.List<ReportDetailsModel> Values { get; set; }

        public ReportModel()
        {
            Categories = new System.Collections.Generic.List<string>();
            Values = new System.Collections.Generic.List<ReportDetailsModel>();
        }
    }

    /// <summary>
    /// All three constructors create data, the two-argument one by chaining to the one-argument
    /// one, so data is not null after construction, while stack and color stay null unless set.
    /// </summary>
    public class ReportDetailsModel
    {
        public string name { get; set; }
        public System.Collections.Generic.List<ReportValueModel> data { get; set; }
        public string stack { get; set; }
        public string color { get; set; }

        public ReportDetailsModel()
        {
            this.data = new System.Collections.Generic.List<ReportValueModel>();
        }

        public ReportDetailsModel(string name)
        {
            this.data = new System.Collections.Generic.List<ReportValueModel>();
            this.name = name;
        }

        public ReportDetailsModel(string name, string stack) : this(name)
        {
            this.stack = stack;
        }
    }

    /// <summary>
    /// Like ReportModel but with a caller-chosen element type; the class constraint limits T to
    /// reference types.
    /// </summary>
    public class ReportBaseModel<T> where T : class
    {
        public string title { get; set; }
        public string type { get; set; }
        public System.Collections.Generic.List<T> values { get; set; }

        public ReportBaseModel()
        {
            this.values = new System.Collections.Generic.List<T>();
        }
    }

    /// <summary>
    /// One point pairing a label with a decimal value.
    /// </summary>
    public class ReportValueModel
    {
        public string name { get; set; }
        public decimal y { get; set; }
    }


    public class FirstReportBaseQueryModel
    {
        public string Codice { get; set; }
        public string Descrizione { get; set; }
        public int Conteggio { get; set; }
        public decimal Gravita { get; set; }
    }

    public class SecondReportBaseQueryModel
    {
        public string Codice { get; set; }
        public string Descrizione { get; set; }
        public int Conteggio { get; set; }
        public decimal Gravita { get; set; }
    }

    /// <summary>
    /// Holds every column of both ThirdReportMatricoleModel and ThirdReportIndiciModel, plus
    /// ConteggioNC.
    /// </summary>
    public class ThirdReportBaseQueryModel
    {
        public int Conteggio { get; set; }
        public decimal IndiceGravita { get; set; }
        public string CodIndice { get; set; }
        public string DescIndice { get; set; }
        public string ColoreIndice { get; set; }
        public int IdProdotto { get; set; }
        public string Matricola { get; set; }
        public string Soggetto { get; set; }
        public int ConteggioNC { get; set; }
    }

    public class ThirdReportMatricoleModel
    {
        public int IdProdotto { get; set; }
        public string Soggetto { get; set; }
        public string Matricola { get; set; }
        public int Conteggio { get; set; }
    }

    public class ThirdReportIndiciModel
    {
        public int Conteggio { get; set; }
        public decimal IndiceGravita { get; set; }
        public string CodIndice { get; set; }
        public string DescIndice { get; set; }
        public string ColoreIndice { get; set; }
        public int IdProdotto { get; set; }
        public string Matricola { get; set; }
    }

    public class ThirdReportModel
    {
        public System.Collections.Generic.List<ThirdReportMatricoleModel> Matricole { get; set; }
        public System.Collections.Generic.List<ThirdReportIndiciModel> IndiciGravita { get; set; }

        public ThirdReportModel()
        {
            this.Matricole = new System.Collections.Generic.List<ThirdReportMatricoleModel>();
            this.IndiciGravita = new System.Collections.Generic.List<ThirdReportIndiciModel>();
        }
    }

    /// <summary>
    /// Ordine is an int here, so ordering by it is numeric, unlike the string Ordine of STG_Audit.
    /// </summary>
    [Table("ConfAuditApp")]
    [TableReplication(Replicate = true)]
    public class ConfAuditApp : BaseTable
    {
        public string TabellaOrigine { get; set; }
        public string CampoOrigine { get; set; }
        public string CampoWhere { get; set; }
        public string TipoCampo { get; set; }
        public int Ordine { get; set; }
        public string Etichetta { get; set; }
        public bool Gerarchia { get; set; }
        public bool Multipla { get; set; }
        public string TabellaDestinazione { get; set; }
        public string CampoDestinazione { get; set; }
        public bool Obbligatorio { get; set; }
        public string ValoreColonna { get; set; }
        public string IdColonna { get; set; }
    }


    /// <summary>
    /// Every column is a string, including Ordine, so sorting by it is textual: "10" sorts before
    /// "9".
    /// </summary>
    [Table("STG_Audit")]
    [TableReplication(Replicate = true)]
    public class STG_Audit : BaseTable
    {
        public string TabellaDest { get; set; }
        public string CampoDest { get; set; }
        public string Valore { get; set; }
        public string Etichetta { get; set; }
        public string Ordine { get; set; }
    }
}
