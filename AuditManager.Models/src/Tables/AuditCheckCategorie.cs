/*
 * Replicated table "AuditCheckCategorie": the CheckCategorie columns plus a required IdAudit tying
 * each row to an audit.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("AuditCheckCategorie")]
    [TableReplication(Replicate = true)]
    public class AuditCheckCategorie: CheckCategorie
    {
        [NotNull]
        public int IdAudit { get; set; }

        public AuditCheckCategorie()
        {
        }
    }
}
