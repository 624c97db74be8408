/*
 * Maps an audit attachment to the replicated SQLite table "AuditAllegati": a few persisted
 * columns, mostly NotNull, plus many Ignore/JsonIgnore members that exist only in memory and raise
 * OnPropertyChanged when set. The file name is HTML-decoded on every assignment. Visibility, icon
 * and image are derived from Scaricato and PathAllegato, the latter two through SharedUtils.
 */
using AuditManager.Shared.Attributes;
using AuditManager.Shared.Helpers;
using Newtonsoft.Json;
using SQLite;
using System.Net;

namespace AuditManager.Models.Tables
{
    [Table("AuditAllegati")]
    [TableReplication(Replicate = true)]
    public class AuditAllegati : AuditBaseTable
    {
        /// <summary>
        /// NotNull makes sqlite-net create the column as NOT NULL. For int and bool this changes
        /// nothing in practice. For PathAllegato, NomeAllegato and TipoDocumento, a null value is
        /// rejected by the database on insert.
        /// </summary>
        [NotNull]
        public int IdAuditAllegati { get; set; }

        [NotNull]
        public string PathAllegato { get; set; }

        private string _NomeAllegato;
        [NotNull]
        public string NomeAllegato
        {
            get => _NomeAllegato;
            // WebUtility.HtmlDecode turns entities into characters, so "a&amp;b.pdf" is stored as
            // "a&b.pdf"; null stays null.
            set => _NomeAllegato = WebUtility.HtmlDecode(value);
        }

        [NotNull]
        public bool Supporto { get; set; }

        /// <summary>
        /// Plain setter with no notification; IconaVisibile is not recomputed when this changes.
        /// </summary>
        public bool Scaricato { get; set; }

        [NotNull]
        public bool DisponibileOffline { get; set; }

        [NotNull]
        public string TipoDocumento { get; set; }

        public int? Ordine { get; set; }
        /// <summary>
        /// Persisted and serialized (no Ignore) and notifies on set. Its backing field icona is
        /// declared further down, which C# allows.
        /// </summary>
        public string Icona { get => icona; set { icona = value; OnPropertyChanged(nameof(Icona)); } }

        /// <summary>
        /// ContaDettagli, IconaVisibile, DataCreazioneString and NomeAllegatoSemplice are
        /// memory-only and do not notify, so changes after binding go unannounced.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public int ContaDettagli { get; set; }

        [Ignore]
        [JsonIgnore]
        public bool IconaVisibile { get; set; }

        [Ignore]
        [JsonIgnore]
        public string DataCreazioneString { get; set; }

        [Ignore]
        [JsonIgnore]
        public string NomeAllegatoSemplice { get; set; }

        /// <summary>
        /// Each backing field is followed by the next property's attributes: the Ignore and
        /// JsonIgnore below belong to IsPointClicked, not to icona. Private fields are not mapped
        /// either way.
        /// </summary>
        private string icona;
        [Ignore]
        [JsonIgnore]
        public bool IsPointClicked { get => isPointClicked; set { isPointClicked = value; OnPropertyChanged(nameof(IsPointClicked)); } }

        private bool isPointClicked;
        [Ignore]
        [JsonIgnore]
        public string TestoDettaglio { get => testoDettaglio; set { testoDettaglio = value; OnPropertyChanged(nameof(TestoDettaglio)); } }

        private string testoDettaglio;
        [Ignore]
        [JsonIgnore]
        public string TestoDomanda { get => testoDomanda; set { testoDomanda = value; OnPropertyChanged(nameof(TestoDomanda)); } }

        private string testoDomanda;

        [Ignore]
        [JsonIgnore]
        public string DescMacro1 { get => descMacro1; set { descMacro1 = value; OnPropertyChanged(nameof(DescMacro1)); } }

        private string descMacro1;
        [Ignore]
        [JsonIgnore]
        public string DescAttr1 { get => descAttr1; set { descAttr1 = value; OnPropertyChanged(nameof(DescAttr1)); } }

        private string descAttr1;
        [Ignore]
        [JsonIgnore]
        public string DescMacro2 { get => descMacro2; set { descMacro2 = value; OnPropertyChanged(nameof(DescMacro2)); } }

        private string descMacro2;
        [Ignore]
        [JsonIgnore]
        public string DescAttr2 { get => descAttr2; set { descAttr2 = value; OnPropertyChanged(nameof(DescAttr2)); } }

        private string descAttr2;
        [Ignore]
        [JsonIgnore]
        public string DescMacro3 { get => descMacro3; set { descMacro3 = value; OnPropertyChanged(nameof(DescMacro3)); } }

        private string descMacro3;
        [Ignore]
        [JsonIgnore]
        public string DescAttr3 { get => descAttr3; set { descAttr3 = value; OnPropertyChanged(nameof(DescAttr3)); } }

        private string descAttr3;
        [Ignore]
        [JsonIgnore]
        public string DescMacro4 { get => descMacro4; set { descMacro4 = value; OnPropertyChanged(nameof(DescMacro4)); } }

        private string descMacro4;
        [Ignore]
        [JsonIgnore]
        public string DescAttr4 { get => descAttr4; set { descAttr4 = value; OnPropertyChanged(nameof(DescAttr4)); } }

        private string descAttr4;
        [Ignore]
        [JsonIgnore]
        public string DescMacro5 { get => descMacro5; set { descMacro5 = value; OnPropertyChanged(nameof(DescMacro5)); } }

        private string descMacro5;
        [Ignore]
        [JsonIgnore]
        public string DescAttr5 { get => descAttr5; set { descAttr5 = value; OnPropertyChanged(nameof(DescAttr5)); } }

        private string descAttr5;
        [Ignore]
        [JsonIgnore]
        public string DescStatoNc { get => descStatoNc; set { descStatoNc = value; OnPropertyChanged(nameof(DescStatoNc)); } }

        private string descStatoNc;
        [Ignore]
        [JsonIgnore]
        public string DataPrevistaRisoluzioneString { get => dataPrevistaRisoluzioneString; set { dataPrevistaRisoluzioneString = value; OnPropertyChanged(nameof(DataPrevistaRisoluzioneString)); } }

        private string dataPrevistaRisoluzioneString;
        [Ignore]
        [JsonIgnore]
        public string Nota { get => nota; set { nota = value; OnPropertyChanged(nameof(Nota)); } }

        private string nota;

        /// <summary>
        /// Property values from a row or JSON can only be assigned after this runs, so IsVisible
        /// always sees Scaricato false here. IconaVisibile therefore starts false and is not
        /// updated when Scaricato is later set to true.
        /// </summary>
        public AuditAllegati()
        {
            Scaricato = false;
            IconaVisibile = IsVisible(this);
        }

        /// <summary>
        /// Reads only the argument, not this: the result equals allegato.Scaricato.
        /// </summary>
        public bool IsVisible(AuditAllegati allegato)
        {
            var visibile = true;

            if (!allegato.Scaricato)
                visibile = false;

            return visibile;
        }

        /// <summary>
        /// Computed on each call from the current PathAllegato. GetImmagine also passes Scaricato,
        /// so its result can change once Scaricato changes.
        /// </summary>
        public string GetIcona()
        {
            return SharedUtils.GetFileIcon(PathAllegato);
        }

        public string GetImmagine()
        {
            return SharedUtils.GetFileImage(PathAllegato, Scaricato);
        }
    }
}
