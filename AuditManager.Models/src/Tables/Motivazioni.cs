/*
 * Maps the replicated Motivazioni table. It has a required, HTML-decoded code and description plus
 * several nullable flags and counts, where null stays distinct from false or 0. The computed
 * MotivoCompleto joins code and description for display and is excluded from the table.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Motivazioni")]
    [TableReplication(Replicate = true)]
    public class Motivazioni : BaseTable
    {
        private string _CodMotivazione;
        private string _DescMotivazione;

        [NotNull] public int IdMotivazione { get; set; }
        [NotNull] public string CodMotivazione { get { return _CodMotivazione; } set { _CodMotivazione = WebUtility.HtmlDecode(value); } }
        [NotNull] public string DescMotivazione { get { return _DescMotivazione; } set { _DescMotivazione = WebUtility.HtmlDecode(value); } }

        public bool? AuditNuovo { get; set; }

        public bool? RisposteNuovo { get; set; }

        public bool? AllegatiNuovo { get; set; }

        public int? GgNuovo { get; set; }

        public int? IdMotivazioneAuditNuovo { get; set; }

        public bool? InvioComunicazione { get; set; }

        public int IdTipoAudit { get; set; }

        /// <summary>
        /// [Ignore] stops SQLite from creating a column for this read-only value. For example, code
        /// "M1" and description "X" give "M1 - X", and a null part is concatenated as empty, giving
        /// "M1 - ".
        /// </summary>
        [Ignore]
        public string MotivoCompleto
        {
            get
            {
                return CodMotivazione + " - " + DescMotivazione;
            }
        }
    }
}
