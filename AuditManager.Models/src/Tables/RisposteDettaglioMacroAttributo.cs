/*
 * Row for a group of detail attributes, scoped to an audit type by IdTipoAudit. The code is
 * required and HTML-decoded on set, while the description is decoded but may be null.
 */
using System.Net;
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("RisposteDettaglioMacroAttributo")]
	[TableReplication(Replicate = true)]
	public class RisposteDettaglioMacroAttributo : BaseTable
	{
		/// <summary>
		/// Unlike the attribute id in the detail table, this id has no Unique attribute here.
		/// </summary>
		[NotNull]
		public int IdRisposteDettaglioMacroAttributo { get; set; }

		[NotNull]
		public int IdTipoAudit { get; set; }

		string _CodRisposteDettaglioMacroAttributo;
		[NotNull]
		public string CodRisposteDettaglioMacroAttributo
		{
			get { return _CodRisposteDettaglioMacroAttributo; }
			set { _CodRisposteDettaglioMacroAttributo = WebUtility.HtmlDecode(value); }
		}

		string _DescRisposteDettaglioMacroAttributo;
		public string DescRisposteDettaglioMacroAttributo
		{
			get { return _DescRisposteDettaglioMacroAttributo; }
			set { _DescRisposteDettaglioMacroAttributo = WebUtility.HtmlDecode(value); }
		}

		/// <summary>
		/// Ordine is nullable, so a row may carry no position at all.
		/// </summary>
		public int? Ordine { get; set; }

		public bool AttributoFiltro { get; set; }
		public bool CondizioneFiltro { get; set; }

		public bool ShowPending { get; set; }

		/// <summary>
		/// Filter text is stored raw, without the HTML decoding applied to the code and
		/// description.
		/// </summary>
		public string FiltroQuery { get; set; }
		public bool FiltrabileApp { get; set; }
	}
}
