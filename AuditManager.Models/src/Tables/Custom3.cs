/*
 * Maps the replicated Custom3 table; its description column is spelled DescCustom3, not DesCustom
 * like Custom1 and Custom2, so queries must use that name.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Custom3")]
    [TableReplication(Replicate = true)]
    public class Custom3 : BaseTable
    {
        [NotNull] public int IdCustom3 { get; set; }
        public string CodCustom3 { get; set; }
        public string DescCustom3 { get; set; }
        public int IdTipoAudit { get; set; }
    }
}
