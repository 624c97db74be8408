/*
 * Plain class with no table, replication or SQLite attributes, holding a set of nullable int flags
 * with nine custom flag, label and help slots. None of its setters decode HTML, so text is kept
 * exactly as assigned, and every member defaults to null.
 */
namespace AuditManager.Models.Tables
{
	public class TipiAuditFlagCustom
	{
		/// <summary>
		/// Flags are nullable ints rather than bools, so a caller must handle null as well as any
		/// numeric value.
		/// </summary>
		public int? ChecklistMultipla { get; set; }
		public int? MotivazioneMultipla { get; set; }
		public int? FlagFirma { get; set; }
		public int? FlagCopiaNC { get; set; }
		public int? FlagCustom1 { get; set; }
		public int? FlagCustom2 { get; set; }
		public int? FlagCustom3 { get; set; }
		public int? FlagCustom4 { get; set; }
		public int? FlagCustom5 { get; set; }
		public int? FlagCustom6 { get; set; }
		public int? FlagCustom7 { get; set; }
		public int? FlagCustom8 { get; set; }
		public int? FlagCustom9 { get; set; }

		/// <summary>
		/// IdTipoCopiaNC is a string, while the other two members here are nullable ints.
		/// </summary>
		public string IdTipoCopiaNC { get; set; }
		public int? FlagSede { get; set; }
		public int? FlagDocumentazione { get; set; }

		public string LabelCustom1 { get; set; }
		public string LabelCustom2 { get; set; }
		public string LabelCustom3 { get; set; }
		public string LabelCustom4 { get; set; }
		public string LabelCustom5 { get; set; }
		public string LabelCustom6 { get; set; }
		public string LabelCustom7 { get; set; }
		public string LabelCustom8 { get; set; }
		public string LabelCustom9 { get; set; }

		/// <summary>
		/// Help texts use the same numbering, one to nine, as the labels and flags above.
		/// </summary>
		public string HelpCustom1 { get; set; }
		public string HelpCustom2 { get; set; }
		public string HelpCustom3 { get; set; }
		public string HelpCustom4 { get; set; }
		public string HelpCustom5 { get; set; }
		public string HelpCustom6 { get; set; }
		public string HelpCustom7 { get; set; }
		public string HelpCustom8 { get; set; }
		public string HelpCustom9 { get; set; }
	}
}
