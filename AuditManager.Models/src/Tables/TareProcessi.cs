/*
 * Per-process row holding two optional tare values, keyed by a unique IdProcesso.
 */
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("TareProcessi")]
	[TableReplication(Replicate = true)]
	public class TareProcessi : BaseTable
	{
		[Unique]
		[NotNull]
		public int IdProcesso { get; set; }
		public decimal? Tara1 { get; set; }
		public decimal? Tara2 { get; set; }
	}
}
