/*
 * Row linking a question to up to five attribute and macro-attribute id pairs. No field carries
 * Unique or NotNull, so sqlite-net enforces neither uniqueness nor presence.
 */
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("RisposteDettaglioAttributoCodificato")]
	[TableReplication(Replicate = true)]
	public class RisposteDettaglioAttributoCodificato : BaseTable
	{		
		public int IdDomanda { get; set; }
		/// <summary>
		/// Slots are numbered pairs, attribute N beside macro-attribute N, and any slot may be null
		/// independently.
		/// </summary>
		public int? IdRisposteDettaglioAttributo1 { get; set; }
		public int? IdRisposteDettaglioMacroAttributo1 { get; set; }
		public int? IdRisposteDettaglioAttributo2 { get; set; }
		public int? IdRisposteDettaglioMacroAttributo2 { get; set; }
		public int? IdRisposteDettaglioAttributo3 { get; set; }
		public int? IdRisposteDettaglioMacroAttributo3 { get; set; }
		public int? IdRisposteDettaglioAttributo4 { get; set; }
		public int? IdRisposteDettaglioMacroAttributo4 { get; set; }
		public int? IdRisposteDettaglioAttributo5 { get; set; }
		public int? IdRisposteDettaglioMacroAttributo5 { get; set; }

	}
}
