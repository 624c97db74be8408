/*
 * Maps the replicated AuditRisposteFirme SQLite table, where IdRispostaGuid and IdRispostaFirma
 * are required Guids, and NomeFirma, marked Ignore and JsonIgnore, is neither stored nor
 * serialized.
 */
using AuditManager.Shared.Attributes;
using Newtonsoft.Json;
using SQLite;
using System;

namespace AuditManager.Models.Tables
{
    [Table("AuditRisposteFirme")]
    [TableReplication(Replicate = true)]
    public class AuditRisposteFirme : AuditBaseTable
    {
        [NotNull]
        public Guid IdRispostaGuid { get; set; }

        [NotNull]
        public Guid IdRispostaFirma { get; set; }
        public string PathFirma { get; set; }
        public string PlaceholderFirma { get; set; }
        public int IdUtenteFirma { get; set; }
        public bool IsValid { get; set; }
        
        [JsonIgnore]
        [Ignore]
        public string NomeFirma { get; set; }
        public bool FirmaScaricata { get; set; }
    }
}
