/*
 * Maps the replicated link table that pairs an IdChecklist with an IdCategoria, with Ordine giving
 * the category's position within that checklist.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("CheckCategorie")]
    [TableReplication(Replicate = true)]
    public class CheckCategorie : BaseTable
    {
        [NotNull] public int IdChecklist { get; set; }
        [NotNull] public int IdCategoria { get; set; }

        [NotNull] public int Ordine { get; set; }
    }
}
