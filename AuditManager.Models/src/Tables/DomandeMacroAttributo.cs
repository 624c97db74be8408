/*
 * Maps the replicated DomandeMacroAttributo table, the parent rows that DomandeAttributo and
 * DomandeFiltri point to through their IdDomandeMacroAttributo columns. Each row is scoped to an
 * IdTipoAudit.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("DomandeMacroAttributo")]
    [TableReplication(Replicate = true)]
    public class DomandeMacroAttributo : BaseTable
    {
        private string _CodDomandeMacroAttributo;
        private string _DescDomandeMacroAttributo;

        [NotNull] public int IdDomandeMacroAttributo { get; set; }
        [NotNull] public int IdTipoAudit { get; set; }
        /// <summary>
        /// The code is required and HTML-decoded, while the description may be null.
        /// </summary>
        [NotNull] public string CodDomandeMacroAttributo { get { return _CodDomandeMacroAttributo; } set { _CodDomandeMacroAttributo = WebUtility.HtmlDecode(value); } }
        public string DescDomandeMacroAttributo { get { return _DescDomandeMacroAttributo; } set { _DescDomandeMacroAttributo = WebUtility.HtmlDecode(value); } }
        /// <summary>
        /// Nullable, so a row can have no position; code that sorts by it must decide where null
        /// entries go.
        /// </summary>
        public int? Ordine { get; set; }
    }
}
