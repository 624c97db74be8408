/*
 * Maps the replicated NoteAttributo table. IdNoteAttributo is unique, IdNoteMacroAttributo links
 * each row to a NoteMacroAttributo, and code and description are HTML-decoded on assignment.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("NoteAttributo")]
    [TableReplication(Replicate = true)]
    public class NoteAttributo : BaseTable
    {
        private string _CodNoteAttributo;
        private string _DescNoteAttributo;

        [Unique][NotNull] public int IdNoteAttributo { get; set; }
        public string CodNoteAttributo { get { return _CodNoteAttributo; } set { _CodNoteAttributo = WebUtility.HtmlDecode(value); } }
        public string DescNoteAttributo { get { return _DescNoteAttributo; } set { _DescNoteAttributo = WebUtility.HtmlDecode(value); } }
        /// <summary>
        /// It is not marked NotNull, but as an int it always holds a value, which is 0 when unset.
        /// </summary>
        public int IdNoteMacroAttributo { get; set; }
    }
}
