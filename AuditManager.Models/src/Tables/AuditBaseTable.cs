/*
 * Base row for data tied to an audit, holding the audit id, a sync flag with its time, an active
 * flag, and creation, change and deletion times. A new instance starts unsynced, active and
 * stamped with the local current time.
 */
using System;
using SQLite;

namespace AuditManager.Models.Tables
{
	[Serializable]
	public class AuditBaseTable : BaseTable
	{
		[NotNull]
		public int IdAudit { get; set; }

		[NotNull]
		public bool Sincronizzato { get; set; }
		public DateTime? DataSincronizzato { get; set; }
		
		[NotNull]
		public DateTime DataCreazione { get; set; }

		[NotNull]
		public bool Attivo { get; set; }
		public DateTime? DataModifica { get; set; }
		public DateTime? DataCancellazione { get; set; }

		public AuditBaseTable()
		{
			Sincronizzato = false;
			Attivo = true;
			DataCreazione = DateTime.Now;
		}
	}
}
