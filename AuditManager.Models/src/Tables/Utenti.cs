/*
 * Row for a user in the Utenti table. First and last name are HTML-decoded on set. Image and
 * signature strings instead raise change notifications, as do the two downloaded flags. The theme
 * is kept as a Themes value.
 */
using System.Net;
using SQLite;
using AuditManager.Shared.Attributes;
using AuditManager.Shared.Types;

namespace AuditManager.Models.Tables
{
	[Table("Utenti")]
	[TableReplication(Replicate = true)]
	public class Utenti : BaseTable
	{
		[NotNull]
        public int IdUtente { get; set; }

		string _Nome;
        public string Nome  
		{
			get { return _Nome; }
			set { _Nome = WebUtility.HtmlDecode(value); }
		}

		string _Cognome;
        public string Cognome 
		{
			get { return _Cognome; }
			set { _Cognome = WebUtility.HtmlDecode(value); }
		}

        /// <summary>
        /// UserCode and the contact fields below are stored as given, and only Email is required.
        /// </summary>
        public string UserCode { get; set; }

		[NotNull]
        public string Email { get; set; }
        public string Telefono { get; set; }
        public string Cellulare { get; set; }

		/// <summary>
		/// The image is not decoded. Each set raises OnPropertyChanged, so a bound view picks up a
		/// new value, and the signature below works the same way.
		/// </summary>
		string _Immagine;
		public string Immagine 
		{
			get { return _Immagine; }
			set
			{
				_Immagine = value;
				OnPropertyChanged("Immagine");
			}
		}

		string _Firma;
		public string Firma
		{
			get { return _Firma; }
			set
			{
				_Firma = value;
				OnPropertyChanged("Firma");
			}
		}

		public Themes EnumTema { get; set; }
		
		/// <summary>
		/// Both downloaded flags are persisted columns that start false and notify on every set.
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

		bool firmaScaricata = false;
		public bool FirmaScaricata
		{
			get { return firmaScaricata; }
			set
			{
				firmaScaricata = value;
				OnPropertyChanged("FirmaScaricata");
			}
		}
    }
}
