/*
 * Row linking a user to a detail attribute and a non-conformity status, all three ids required.
 */
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("UtentiInCarico")]
	[TableReplication(Replicate = true)]
	public class UtentiInCarico : BaseTable
	{
        [NotNull]
        public int IdUtente { get; set; }

        [NotNull]
        public int IdRisposteDettaglioAttributo { get; set; }

        [NotNull]
        public int IdStatoNC { get; set; }
    }
}
