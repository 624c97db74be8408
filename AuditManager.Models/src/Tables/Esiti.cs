/*
 * Maps the replicated Esiti table. Both the code and the description are required columns and are
 * HTML-decoded on assignment, so they arrive already decoded for display, for example "A &amp; B"
 * becomes "A & B".
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Esiti")]
    [TableReplication(Replicate = true)]
    public class Esiti : BaseTable
    {
        private string _CodEsito;
        private string _DesEsito;

        [NotNull] public int IdEsito { get; set; }
        [NotNull] public string CodEsito { get { return _CodEsito; } set { _CodEsito = WebUtility.HtmlDecode(value); } }
        [NotNull] public string DesEsito { get { return _DesEsito; } set { _DesEsito = WebUtility.HtmlDecode(value); } }
        public int IdTipoAudit { get; set; }
    }
}
