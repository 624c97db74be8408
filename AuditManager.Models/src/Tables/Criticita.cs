/*
 * Maps the replicated Criticita table: an id plus a description whose setter HTML-decodes incoming
 * text before storing it.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Criticita")]
    [TableReplication(Replicate = true)]
    public class Criticita : BaseTable
    {
        private string _DesCriticita;

        [NotNull] public int IdCriticita { get; set; }
        public string DesCriticita { get { return _DesCriticita; } set { _DesCriticita = WebUtility.HtmlDecode(value); } }
    }
}
