/*
 * Maps the replicated NoteMacroAttributo table, the parent rows that NoteAttributo points to
 * through IdNoteMacroAttributo, scoped by IdTipoAudit. Code and description are required and
 * HTML-decoded.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("NoteMacroAttributo")]
    [TableReplication(Replicate = true)]
    public class NoteMacroAttributo : BaseTable
    {
        private string _CodNoteMacroAttributo;
        private string _DescNoteMacroAttributo;

        [NotNull] public int IdNoteMacroAttributo { get; set; }
        [NotNull] public int IdTipoAudit { get; set; }
        [NotNull] public string CodNoteMacroAttributo { get { return _CodNoteMacroAttributo; } set { _CodNoteMacroAttributo = WebUtility.HtmlDecode(value); } }
        [NotNull] public string DescNoteMacroAttributo { get { return _DescNoteMacroAttributo; } set { _DescNoteMacroAttributo = WebUtility.HtmlDecode(value); } }
        /// <summary>
        /// Nullable order with no default, unlike Auditor.Ordine, so an unset value stays null and
        /// sorting code must place nulls itself.
        /// </summary>
        public int? Ordine { get; set; }
    }
}
