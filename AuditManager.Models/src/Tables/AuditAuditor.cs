/*
 * Replicated table "AuditAuditor": the Auditor columns plus a required IdAudit linking each row to
 * an audit.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("AuditAuditor")]
    [TableReplication(Replicate = true)]
    public class AuditAuditor: Auditor
    {
        [NotNull]
        public int IdAudit { get; set; }

        public AuditAuditor()
        { }
    }
}
