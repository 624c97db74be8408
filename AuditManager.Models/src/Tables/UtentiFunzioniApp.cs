/*
 * Row granting a user an app function, optionally limited to one audit type when IdTipoAudit is
 * not null.
 */
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("UtentiFunzioniApp")]
	[TableReplication(Replicate = true)]
	public class UtentiFunzioniApp : BaseTable
	{
        [NotNull]
        public int IdUtente { get; set; }

        [NotNull]
        public int IdFunzioneApp { get; set; }
        public int? IdTipoAudit { get; set; }
    }
}
