/*
 * Row for an audit status in the Stati table, with an HTML-decoded description and display colours
 * and image. It also carries UI-only state: a collection of audits, a list height and a count.
 * These are neither stored nor serialized, and the two numbers raise change notifications when
 * set.
 */
using System.Collections.ObjectModel;
using System.Net;
using SQLite;
using Newtonsoft.Json;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("Stati")]
	[TableReplication(Replicate = true)]
	public class Stati : BaseTable
	{
		[NotNull]
		public int IdStato { get; set; }

		string descStato;
		[NotNull]
		public string DescStato 
		{ 
			get{ return descStato; }
			set { descStato = WebUtility.HtmlDecode(value); }
		}
		
		public string ColoreTitolo { get; set; }
		public string ColoreSottoTitolo { get; set; }
		public string Immagine { get; set; }

		/// <summary>
		/// The constructor always creates an empty collection, so after construction code can add
		/// to it without a null check.
		/// </summary>
		[JsonIgnore]
		[Ignore]
		public ObservableCollection<Audit> Audits { get; set; }

		double innerListHeight;
		[JsonIgnore]
		[Ignore]
		public double InnerListHeight
		{
			get { return innerListHeight; }
			set
			{
				innerListHeight = value;
				OnPropertyChanged("InnerListHeight");
			}
		}

		/// <summary>
		/// The count is a double and raises OnPropertyChanged on every assignment.
		/// </summary>
		double contaAudit;
		[JsonIgnore]
		[Ignore]
		public double ContaAudit
		{
			get { return contaAudit; }
			set
			{
				contaAudit = value;
				OnPropertyChanged("ContaAudit");
			}
		}

		public Stati()
		{
			Audits = new ObservableCollection<Audit>();
		}
	}
}
