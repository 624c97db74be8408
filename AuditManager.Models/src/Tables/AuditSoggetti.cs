/*
 * Extends Soggetti with a required IdAudit, storing its rows in the replicated AuditSoggetti
 * table.
 */
using AuditManager.Shared.Attributes;
using Newtonsoft.Json;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("AuditSoggetti")]
    [TableReplication(Replicate = true)]
    public class AuditSoggetti : Soggetti
    {
        [NotNull]
        public int IdAudit { get; set; }
    }
}
