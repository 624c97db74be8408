/*
 * Row for a non-conformity status within an audit type. It has required id, description and
 * colour, an optional English description, and two optional flags.
 */
using System.Net;
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("StatiDomandeRisposteDettaglio")]
	[TableReplication(Replicate = true)]
	public class StatiDomandeRisposteDettaglio : BaseTable
	{
		[NotNull]
		public int IdStatoNC { get; set; }

		string _DescStatoNC;

		[NotNull]
		public string DescStatoNC 
		{ 
			get{ return _DescStatoNC; }
			set { _DescStatoNC = WebUtility.HtmlDecode(value); }
		}

		string _DescStatoEng;
		public string DescStatoEng 
		{ 
			get{ return _DescStatoEng; }
			set { _DescStatoEng = WebUtility.HtmlDecode(value); }
		}

		/// <summary>
		/// The colour string is required but not HTML-decoded, unlike both descriptions.
		/// </summary>
		[NotNull]
		public string ColoreStatoNC { get; set; }

		[NotNull]
		public int IdTipoAudit { get; set; }

		/// <summary>
		/// Nullable bools allow three states, so null stays distinct from false.
		/// </summary>
		public bool? Pending { get; set; }
		public bool? NcQuery { get; set; }
	}
}
