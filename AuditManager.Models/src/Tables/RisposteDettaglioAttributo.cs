/*
 * Row for a detail attribute of an answer, which belongs to a macro-attribute through
 * IdRisposteDettaglioMacroAttributo. Code and description are HTML-decoded on set. Ordine and
 * IsPlaceholder live only in memory.
 */
using System.Net;
using SQLite;
using Newtonsoft.Json;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("RisposteDettaglioAttributo")]
	[TableReplication(Replicate = true)]
	public class RisposteDettaglioAttributo : BaseTable
	{
		[Unique]
		[NotNull]
		public int IdRisposteDettaglioAttributo { get; set; }

		string _CodRisposteDettaglioAttributo;
		[NotNull]
		public string CodRisposteDettaglioAttributo
		{
			get { return _CodRisposteDettaglioAttributo; }
			set { _CodRisposteDettaglioAttributo = WebUtility.HtmlDecode(value); }
		}

		string _DescRisposteDettaglioAttributo;
		[NotNull]
		public string DescRisposteDettaglioAttributo
		{
			get { return _DescRisposteDettaglioAttributo; }
			set { _DescRisposteDettaglioAttributo = WebUtility.HtmlDecode(value); }
		}

		[NotNull]
		public int IdRisposteDettaglioMacroAttributo { get; set; }
		public decimal? PesoAttributoDomande { get; set; }
		public string MotiviDisponibili { get; set; }
		public bool Attivo { get; set; }

		/// <summary>
		/// [Ignore] keeps this out of the table and [JsonIgnore] keeps it out of JSON, so a loaded
		/// or deserialized row always gets the constructor value 1.
		/// </summary>
		[Ignore]
		[JsonIgnore]
		public int Ordine { get; set; }

		[Ignore]
		[JsonIgnore]
		public bool IsPlaceholder { get; set; }

		public int? GGRisoluzione { get; set; }

		/// <summary>
		/// Attivo has no NotNull, so the default true only applies to objects built in code before
		/// they are saved.
		/// </summary>
		public RisposteDettaglioAttributo()
		{
			Attivo = true;
			//default ordinamento attributi
			Ordine = 1;
			IsPlaceholder = false;
		}
	}
}
