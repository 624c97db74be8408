/*
 * Row for a question type, with a unique required id and an optional description that is
 * HTML-decoded whenever it is set.
 */
using System.Net;
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("TipiDomande")]
	[TableReplication(Replicate = true)]
	public class TipiDomande : BaseTable
	{
		[Unique]
		[NotNull]
		public int IdTipoDomanda { get; set; }

		string _DescTipoDomanda;
		public string DescTipoDomanda
		{
			get { return _DescTipoDomanda; }
			set { _DescTipoDomanda = WebUtility.HtmlDecode(value); }
		}
	}
}
