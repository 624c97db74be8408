/*
 * Maps the replicated link table that pairs an IdMotivazione with an IdChecklist; both columns are
 * required.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("MotivazioniChecklist")]
    [TableReplication(Replicate = true)]
    public class MotivazioniChecklist : BaseTable
    {
        [NotNull] public int IdMotivazione { get; set; }
        [NotNull] public int IdChecklist { get; set; }
    }
}
