/*
 * Maps one row of the replicated Auditor table for SQLite and JSON. The name, surname and
 * type-description setters pass each value through WebUtility.HtmlDecode, so "A &amp; B" is stored
 * and read back as "A & B". The other strings are kept exactly as given. Ordine and IsPlaceholder
 * are ignored by both the table mapping and JSON, so they exist only in memory and start at 1 and
 * false on every new instance.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using Newtonsoft.Json;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Auditor")]
    [TableReplication(Replicate = true)]
    public class Auditor : BaseTable
    {
        private string _NomeAuditor;
        private string _CognomeAuditor;
        private string _DescTipoAuditor;

        [NotNull] public int IdAuditor { get; set; }
        [NotNull] public string NomeAuditor { get { return _NomeAuditor; } set { _NomeAuditor = WebUtility.HtmlDecode(value); } }
        [NotNull] public string CognomeAuditor { get { return _CognomeAuditor; } set { _CognomeAuditor = WebUtility.HtmlDecode(value); } }
        public string EmailAuditor { get; set; }
        public string CellulareAuditor { get; set; }
        public string TelefonoAuditor { get; set; }
        public string DescTipoAuditor { get { return _DescTipoAuditor; } set { _DescTipoAuditor = WebUtility.HtmlDecode(value); } }
        public int IdTipoAudit { get; set; }
        public int IdSoggetto { get; set; }

        //(Solo per DomandeDettaglio)
        [Ignore]
        [JsonIgnore]
        public int Ordine { get; set; } = 1;
        //(Solo per UI)
        [Ignore]
        [JsonIgnore]
        public bool IsPlaceholder { get; set; } = false;
    }
}
