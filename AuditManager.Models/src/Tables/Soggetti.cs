/*
 * Row for a subject in the Soggetti table, typed by IdTipoSoggetto. Description, registration
 * number, location, notes and division are HTML-decoded on every set. Contact fields, the four
 * attribute strings, the image and the product fields are stored as given.
 */
using System.Net;
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("Soggetti")]
	[TableReplication(Replicate = true)]
	public class Soggetti : BaseTable
	{
		[NotNull]
		public int IdSoggetto { get; set; }

		string _DescSoggetto;
		[NotNull]
		public string DescSoggetto
		{
			get { return _DescSoggetto; }
			set { _DescSoggetto = WebUtility.HtmlDecode(value); }
		}

		[NotNull]
		public int IdTipoSoggetto { get; set; }

		string _Matricola;
		public string Matricola
		{
			get { return _Matricola; }
			set { _Matricola = WebUtility.HtmlDecode(value); }
		}

		string _Localita;
		public string Localita
		{
			get { return _Localita; }
			set { _Localita = WebUtility.HtmlDecode(value); }
		}

		/// <summary>
		/// These contact fields have no decoding setter, so any entities in them stay encoded.
		/// </summary>
		public string Email { get; set; }
		public string Telefono { get; set; }
		public string Cellulare { get; set; }

		string _Note;
		public string Note
		{
			get { return _Note; }
			set { _Note = WebUtility.HtmlDecode(value); }
		}

		string _Divisione;
		public string Divisione
		{
			get { return _Divisione; }
			set { _Divisione = WebUtility.HtmlDecode(value); }
		}

		public string AttributoSoggetto1 { get; set; }
		public string AttributoSoggetto2 { get; set; }
		public string AttributoSoggetto3 { get; set; }
		public string AttributoSoggetto4 { get; set; }

		public string Immagine { get; set; }
		public int? IdProdotto { get; set; }
		public string CodProdotto { get; set; }
		public string Filtro { get; set; }

		/// <summary>
		/// This flag is a persisted column, since it has no Ignore attribute, and it defaults to
		/// false. Each set raises OnPropertyChanged, so bound views refresh even when the value
		/// does not change.
		/// </summary>
		bool immagineScaricata = false;
		public bool ImmagineScaricata
		{
			get { return immagineScaricata; }
			set
			{
				immagineScaricata = value;
				OnPropertyChanged("ImmagineScaricata");
			}
		}
	}
}
