/*
 * Row for an audit type in the TipiAudit table. It holds the type's code, description, colour and
 * icon, seven custom labels and seven custom flags, and counts for required attributes and
 * non-conformity text fields. It also holds signature, connection, link and assignment settings.
 * The code, description, labels and placeholder text pass through HtmlDecode on every set, while
 * the colour, icon, credentials and links are stored raw.
 */
using System.Net;
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("TipiAudit")]
	[TableReplication(Replicate = true)]
	public class TipiAudit : BaseTable
	{
		[NotNull]
		public int IdTipoAudit { get; set; }
		
		string _CodTipoAudit;
		[NotNull]
		public string CodTipoAudit 
		{ 
			get { return _CodTipoAudit; }
			set { _CodTipoAudit = WebUtility.HtmlDecode(value); }
		}
		
		string _DesTipoAudit;
		[NotNull]
		public string DesTipoAudit
		{
			get { return _DesTipoAudit; }
			set { _DesTipoAudit = WebUtility.HtmlDecode(value); }
		}

		public string Colore { get; set; }
		public string Icona { get; set; }
		public int? IdTipoSoggetto { get; set; }

		/// <summary>
		/// The seven label setters all decode entities, so "Note &amp;amp; Foto" is held as "Note
		/// &amp; Foto".
		/// </summary>
		string _LabelCustom1;
		public string LabelCustom1
		{
			get { return _LabelCustom1; }
			set { _LabelCustom1 = WebUtility.HtmlDecode(value); }
		}

		string _LabelCustom2;
		public string LabelCustom2
		{
			get { return _LabelCustom2; }
			set { _LabelCustom2 = WebUtility.HtmlDecode(value); }
		}

		string _LabelCustom3;
		public string LabelCustom3
		{
			get { return _LabelCustom3; }
			set { _LabelCustom3 = WebUtility.HtmlDecode(value); }
		}

		string _LabelCustom4;
		public string LabelCustom4
		{
			get { return _LabelCustom4; }
			set { _LabelCustom4 = WebUtility.HtmlDecode(value); }
		}

		string _LabelCustom5;
		public string LabelCustom5
		{
			get { return _LabelCustom5; }
			set { _LabelCustom5 = WebUtility.HtmlDecode(value); }
		}

		string _LabelCustom6;
		public string LabelCustom6
		{
			get { return _LabelCustom6; }
			set { _LabelCustom6 = WebUtility.HtmlDecode(value); }
		}

		string _LabelCustom7;
		public string LabelCustom7
		{
			get { return _LabelCustom7; }
			set { _LabelCustom7 = WebUtility.HtmlDecode(value); }
		}

		/// <summary>
		/// The flags are numbered one to seven like the labels above. As NotNull bools, an unset
		/// flag is stored as false.
		/// </summary>
		[NotNull]
		public bool FlagCustom1 { get; set; }

		[NotNull]
		public bool FlagCustom2 { get; set; }

		[NotNull]
		public bool FlagCustom3 { get; set; }

		[NotNull]
		public bool FlagCustom4 { get; set; }

		[NotNull]
		public bool FlagCustom5 { get; set; }

		[NotNull]
		public bool FlagCustom6 { get; set; }

		[NotNull]
		public bool FlagCustom7 { get; set; }

		/// <summary>
		/// These counts are required non-nullable ints, so an unset value is 0.
		/// </summary>
		[NotNull]
		public int NrAttributiObb { get; set; }

		[NotNull]
		public int NrCampiTestoNc { get; set; }

		string _PlaceholderTestoNc;
		[NotNull]
		public string PlaceholderTestoNc 
		{ 
			get { return _PlaceholderTestoNc; }
			set { _PlaceholderTestoNc = WebUtility.HtmlDecode(value); }
		}

		[NotNull]
		public int NrAttributiNC { get; set; }

		[NotNull]
		public bool FlagFirma { get; set; }

		/// <summary>
		/// These strings have no decoding setter and are stored exactly as assigned.
		/// </summary>
		public string SpUsername { get; set; }
		public string SpPassword { get; set; }
		public string LinkListaSend { get; set; }
		public string LinkPDF { get; set; }

		public string TipoInCaricoA { get; set; }
		/// <summary>
		/// Nullable, so null is kept apart from false. The two flags at the end behave the same
		/// way.
		/// </summary>
		public bool? DoppiaLingua { get; set; }
		public int TipoInserimentoNC { get; set; }

		public bool? FlagInCaricoASoggetto { get; set; }
		public bool? FlagConteggioOre { get; set; }
	}
}
