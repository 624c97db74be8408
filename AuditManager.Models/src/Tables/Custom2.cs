/*
 * Maps the replicated Custom2 table as a plain row of id, code, description and IdTipoAudit, with
 * strings stored exactly as received and not HTML-decoded.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Custom2")]
    [TableReplication(Replicate = true)]
    public class Custom2 : BaseTable
    {
        [NotNull] public int IdCustom2 { get; set; }
        public string CodCustom2 { get; set; }
        public string DesCustom2 { get; set; }
        public int IdTipoAudit { get; set; }
    }
}
