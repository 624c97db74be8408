/*
 * Groups 22 per-audit tables of the Sync model into one container, with one public list per row
 * type from AuditManager.Models.Tables, so that a whole set of audit data can be built, passed or
 * serialized as a single object. The constructor gives each list an empty instance, so a new
 * object can be filled with Add calls straight away. Nothing here links the lists to one another,
 * and any matching between rows of different lists is left to the code that fills or reads them.
 */
using System.Collections.Generic;
using AuditManager.Models.Tables;

#pragma warning disable 1591

namespace AuditManager.Models.Sync
{
    public class TabellaJson
    {
        /// <summary>
        /// Each property has a public setter, so a caller may replace a list after construction,
        /// including with null. The non-null state set by the constructor holds only until that
        /// happens.
        /// </summary>
        public List<Audit> Audit { get; set; }
        public List<AuditTipiAudit> AuditTipiAudit { get; set; }
        public List<AuditUtenti> AuditUtenti { get; set; }
        public List<AuditMotivi> AuditMotivi { get; set; }
        public List<AuditChecklist> AuditChecklist { get; set; }
        public List<AuditCategorie> AuditCategorie { get; set; }
        public List<AuditCheckCategorie> AuditCheckCategorie { get; set; }
        public List<AuditAllegati> AuditAllegati { get; set; }
        public List<AuditPersone> AuditPersone { get; set; }
        public List<AuditServizi> AuditServizi { get; set; }
        public List<AuditSoggetti> AuditSoggetti { get; set; }
        public List<AuditDomandeRisposte> AuditDomandeRisposte { get; set; }
        public List<AuditRisposteDettaglio> AuditRisposteDettaglio { get; set; }
        public List<AuditAllegatiRisposta> AuditAllegatiRisposta { get; set; }
        public List<AuditAuditor> AuditAuditor { get; set; }
        public List<AuditDomandeRelated> AuditDomandeRelated { get; set; }
        public List<AuditEvidenze> AuditEvidenze { get; set; }
        public List<AuditGrigliaAllegati> AuditGrigliaAllegati { get; set; }
        public List<AuditRisposteFirme> AuditRisposteFirme { get; set; }
        public List<AuditDocumentiEsaminati> AuditDocumentiEsaminati { get; set; }
        public List<AuditDatiRollPitch> AuditDatiRollPitch { get; set; }
        public List<AuditOreLavorate> AuditOreLavorate { get; set; }


        /// <summary>
        /// Starts every list empty rather than null, so code that loops over or counts a table it
        /// did not fill sees zero rows instead of throwing a NullReferenceException. A new property
        /// needs its own line here too, or it stays null.
        /// </summary>
        public TabellaJson()
        {
            Audit = new List<Audit>();
            AuditTipiAudit = new List<AuditTipiAudit>();
            AuditUtenti = new List<AuditUtenti>();
            AuditMotivi = new List<AuditMotivi>();
            AuditChecklist = new List<AuditChecklist>();
            AuditCategorie = new List<AuditCategorie>();
            AuditCheckCategorie = new List<AuditCheckCategorie>();
            AuditAllegati = new List<AuditAllegati>();
            AuditPersone = new List<AuditPersone>();
            AuditServizi = new List<AuditServizi>();
            AuditSoggetti = new List<AuditSoggetti>();
            AuditDomandeRisposte = new List<AuditDomandeRisposte>();
            AuditRisposteDettaglio = new List<AuditRisposteDettaglio>();
            AuditAllegatiRisposta = new List<AuditAllegatiRisposta>();
            AuditAuditor = new List<AuditAuditor>();
            AuditDomandeRelated = new List<AuditDomandeRelated>();
            AuditEvidenze = new List<AuditEvidenze>();
            AuditGrigliaAllegati = new List<AuditGrigliaAllegati>();
            AuditRisposteFirme = new List<AuditRisposteFirme>();
            AuditDocumentiEsaminati = new List<AuditDocumentiEsaminati>();
            AuditDatiRollPitch = new List<AuditDatiRollPitch>();
            AuditOreLavorate = new List<AuditOreLavorate>();
        }
    }

}
