/*
 * Maps the replicated DomandeAttributo table, where each row belongs to a macro attribute through
 * IdDomandeMacroAttributo. IdDomandeAttributo has a unique constraint, so SQLite rejects a second
 * row with the same id instead of storing a duplicate. Code and description are HTML-decoded on
 * assignment.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("DomandeAttributo")]
    [TableReplication(Replicate = true)]
    public class DomandeAttributo : BaseTable
    {
        private string _CodDomandeAttributo;
        private string _DescDomandeAttributo;

        [Unique][NotNull] public int IdDomandeAttributo { get; set; }
        [NotNull] public int IdDomandeMacroAttributo { get; set; }
        public string CodDomandeAttributo { get { return _CodDomandeAttributo; } set { _CodDomandeAttributo = WebUtility.HtmlDecode(value); } }
        public string DescDomandeAttributo { get { return _DescDomandeAttributo; } set { _DescDomandeAttributo = WebUtility.HtmlDecode(value); } }

    }
}
