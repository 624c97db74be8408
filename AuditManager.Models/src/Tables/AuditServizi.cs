/*
 * Extends Servizi with a required IdAudit, storing its rows in the replicated AuditServizi table.
 */
using AuditManager.Shared.Attributes;
using Newtonsoft.Json;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("AuditServizi")]
    [TableReplication(Replicate = true)]
    public class AuditServizi : Servizi
    {
        [NotNull]
        public int IdAudit { get; set; }
    }
}
