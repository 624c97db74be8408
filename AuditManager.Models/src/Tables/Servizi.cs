/*
 * Row for a service in the Servizi table, tied to an audit type. Its code, description and two
 * free text fields are HTML-decoded whenever they are set.
 */
using System.Net;
using SQLite;
using AuditManager.Shared.Attributes;

namespace AuditManager.Models.Tables
{
	[Table("Servizi")]
	[TableReplication(Replicate = true)]
	public class Servizi : BaseTable
	{
		[NotNull]
		public int IdServizio { get; set; }

		/// <summary>
		/// Unlike DesServizio, the code has no NotNull, so it may be absent.
		/// </summary>
		string _CodServizio;
		public string CodServizio
		{
			get { return _CodServizio; }
			set { _CodServizio = WebUtility.HtmlDecode(value); }
		}

		string _DesServizio;
		[NotNull]
		public string DesServizio
		{
			get { return _DesServizio; }
			set { _DesServizio = WebUtility.HtmlDecode(value); }
		}

		string _FreeServizio1;
		public string FreeServizio1
		{
			get { return _FreeServizio1; }
			set { _FreeServizio1 = WebUtility.HtmlDecode(value); }
		}

		string _FreeServizio2;
		public string FreeServizio2
		{
			get { return _FreeServizio2; }
			set { _FreeServizio2 = WebUtility.HtmlDecode(value); }
		}

		/// <summary>
		/// IdTipoAudit is a non-nullable int, so a row without an assigned value holds 0.
		/// </summary>
		public int IdTipoAudit { get; set; }
	}
}
