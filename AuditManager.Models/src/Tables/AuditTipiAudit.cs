/*
 * Extends TipiAudit with a required IdAudit, storing its rows in the replicated AuditTipiAudit
 * table.
 */
using AuditManager.Shared.Attributes;
using Newtonsoft.Json;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("AuditTipiAudit")]
    [TableReplication(Replicate = true)]
    public class AuditTipiAudit : TipiAudit
    {
        [NotNull]
        public int IdAudit { get; set; }
    }
}
