/*
 * Maps the replicated FunzioniApp table. The description is HTML-decoded on assignment, and
 * FlagTipoAudit is a plain boolean column stored next to the function id.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("FunzioniApp")]
    [TableReplication(Replicate = true)]
    public class FunzioniApp : BaseTable
    {
        private string _DescFunzione;

        [NotNull] public int IdFunzioneApp { get; set; }
        public string DescFunzione { get { return _DescFunzione; } set { _DescFunzione = WebUtility.HtmlDecode(value); } }
        public bool FlagTipoAudit { get; set; }
    }
}
