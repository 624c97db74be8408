/*
 * Extends Utenti with a required IdAudit in the replicated AuditUtenti table; every new instance
 * starts with Firma set to the shared PlaceholderFirmaVuota constant.
 */
using AuditManager.Models.Sync;
using AuditManager.Shared.Attributes;
using AuditManager.Shared.Constants;
using Newtonsoft.Json;
using SQLite;

using static AuditManager.Shared.Constants.Constants;

namespace AuditManager.Models.Tables
{
    [Table("AuditUtenti")]
    [TableReplication(Replicate = true)]
    public class AuditUtenti : Utenti
    {
        [NotNull]
        public int IdAudit { get; set; }
        public AuditUtenti()
        {
            Firma = PlaceholderFirmaVuota;
        }
    }
}
