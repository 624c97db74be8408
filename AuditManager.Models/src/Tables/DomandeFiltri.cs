/*
 * Maps the replicated DomandeFiltri table, a four-column link that ties an IdDomanda to a macro
 * attribute and attribute pair within an IdTipoAudit. Every column is required.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("DomandeFiltri")]
    [TableReplication(Replicate = true)]
    public class DomandeFiltri : BaseTable
    {

        [NotNull] public int IdDomanda { get; set; }
        [NotNull] public int IdTipoAudit { get; set; }
        [NotNull] public int IdDomandeMacroAttributo { get; set; }
        [NotNull] public int IdDomandeAttributo { get; set; }
    }
}
