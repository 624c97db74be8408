/*
 * Row for a process in the Processi table, with a unique, required IdProcesso. Every text column
 * runs through WebUtility.HtmlDecode each time it is set, whether by the database layer, by JSON
 * or by code. So "A &amp; B" is stored in memory as "A & B".
 */
using System.Net;
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("Processi")]
	[TableReplication(Replicate = true)]
	public class Processi : BaseTable
	{
		[Unique]
		[NotNull]
		public int IdProcesso { get; set; }

		/// <summary>
		/// The backing field holds the already decoded text, and the getter returns it unchanged.
		/// Assigning null or "" keeps that value.
		/// </summary>
		string _DescProcesso;
		[NotNull]
		public string DescProcesso 
		{
			get { return _DescProcesso; }
			set { _DescProcesso = WebUtility.HtmlDecode(value); }
		}

		string _NomeProcesso;
		[NotNull]
		public string NomeProcesso 
		{
			get { return _NomeProcesso; }
			set { _NomeProcesso = WebUtility.HtmlDecode(value); } 
		}

		string _TestoNCPrimario;
		public string TestoNCPrimario 
		{
			get { return _TestoNCPrimario; }
			set { _TestoNCPrimario = WebUtility.HtmlDecode(value); }
		}

		string _TestoNCSecondario;
		public string TestoNCSecondario 
		{
			get { return _TestoNCSecondario; }
			set { _TestoNCSecondario = WebUtility.HtmlDecode(value); }
		}

		string _TestoNCPoppa;
		public string TestoNCPoppa 
		{
			get { return _TestoNCPoppa; }
			set { _TestoNCPoppa = WebUtility.HtmlDecode(value); }
		}

		string _TestoNCPrua;
		public string TestoNCPrua 
		{
			get { return _TestoNCPrua; }
			set { _TestoNCPrua = WebUtility.HtmlDecode(value); }
		}

		/// <summary>
		/// These five optional ints, and the two decimals below, are stored as given, with no
		/// decoding or range check.
		/// </summary>
		public int? Attributo1 { get; set; }
		public int? Attributo2 { get; set; }
		public int? Attributo3 { get; set; }
		public int? Attributo4 { get; set; }
		public int? Attributo5 { get; set; }

		[NotNull]
		public bool PrevedeNc { get; set; }
		[NotNull]
		public bool PrevedeTaratura { get; set; }

		public decimal? TempoRegistrazione { get; set; }
		public decimal? FrequenzaRegistrazione { get; set; }

		public string IdDomanda { get; set; }
	}
}
