/*
 * Row for an answer value, keyed by id with a numeric code, description, colour, active flag and
 * client id. Every column is required.
 */
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("ValoriRisposta")]
	[TableReplication(Replicate = true)]
	public class ValoriRisposta : BaseTable
	{
		[NotNull]
		public int IdValoreRisposta { get; set; }
		
		[NotNull]
		public int CodValoreRisposta { get; set; }

		[NotNull]
		public string DescValoreRisposta { get; set; }

		[NotNull]
		public string ColoreValoreRisposta { get; set; }

		[NotNull]
		public bool Attivo { get; set; }

		[NotNull]
		public int IdCliente { get; set; }
	}
}
