/*
 * Maps the replicated Custom1 table as a plain row with no decoding or notification; unlike
 * Custom2 to Custom4, it also carries IdSoggetto and IdDomandeAttributo columns.
 */
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Custom1")]
    [TableReplication(Replicate = true)]
    public class Custom1 : BaseTable
    {
        [NotNull] public int IdCustom1 { get; set; }
        public string CodCustom1 { get; set; }
        public string DesCustom1 { get; set; }
        public int IdTipoAudit { get; set; }
        public int IdSoggetto { get; set; }
        public int IdDomandeAttributo { get; set; }
    }
}
