/*
 * Maps the replicated Indici table. Each row is tied to an IdRisposteDettaglioAttributo, has a
 * required code and description that are HTML-decoded when set, and has an optional color string.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Indici")]
    [TableReplication(Replicate = true)]
    public class Indici : BaseTable
    {
        private string _CodIndice;
        private string _DescIndice;

        [NotNull]
        public int IdIndice { get; set; }

        [NotNull]
        public int IdRisposteDettaglioAttributo { get; set; }

        [NotNull]
        public string CodIndice { get { return _CodIndice; } set { _CodIndice = WebUtility.HtmlDecode(value); } }

        [NotNull]
        public string DescIndice { get { return _DescIndice; } set { _DescIndice = WebUtility.HtmlDecode(value); } }

        public string ColoreIndice { get; set; }

        public bool? IsNoIQ { get; set; }

        public Indici()
        {
            // Starting IsNoIQ at false means a newly created row holds false rather than null
            // unless something assigns it later.
            IsNoIQ = false;
        }
    }
}
