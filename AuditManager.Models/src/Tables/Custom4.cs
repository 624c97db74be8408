/*
 * Maps the replicated Custom4 table, shaped like Custom3 with a DescCustom4 column; text is kept
 * as received, without HTML decoding.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Custom4")]
    [TableReplication(Replicate = true)]
    public class Custom4 : BaseTable
    {
        [NotNull] public int IdCustom4 { get; set; }
        public string CodCustom4 { get; set; }
        public string DescCustom4 { get; set; }
        public int IdTipoAudit { get; set; }
    }
}
