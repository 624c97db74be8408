using SQLite;
using System;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta le relazioni tra due domande di un controllo.
    /// </summary>
    [Table("AuditDomandeRelated")]
    [Shared.Attributes.TableReplicationAttribute(Replicate = true)]
    public class AuditDomandeRelated : BaseTable
    {
        #region Proprietà

        /// <summary>
        /// Identificativo univoco dello IdDomandaRelated.
        /// </summary>
        [NotNull]
        public int IdDomandaRelated { get; set; }

        /// <summary>
        /// Identificativo univoco del Controllo.
        /// </summary>
        [NotNull]
        public int IdAudit { get; set; }

        /// <summary>
        /// IdRispostaGuid collegato alla domanda prima.
        /// </summary>
        [NotNull]
        public Guid IdRispostaGuidFirst { get; set; }

        /// <summary>
        /// IdRispostaGuid collegato alla domanda seconda.
        /// </summary>
        [NotNull]
        public Guid IdRispostaGuidSecond { get; set; }

        /// <summary>
        /// Indica se i dati della risposta della domanda first condizioneranno i dati della risposta della domanda second.
        /// </summary>
        [NotNull]
        public bool Risposte { get; set; }

        /// <summary>
        /// Indica se gli allegati della risposta della domanda first condizioneranno gli allegati della risposta della domanda second.
        /// </summary>
        [NotNull]
        public bool Allegati { get; set; }

        /// <summary>
        /// Indica se i dati della NC della risposta della domanda first condizioneranno la quantità di NC della risposta della domanda second.
        /// </summary>
        [NotNull]
        public bool NC { get; set; }

        /// <summary>
        /// Indica se le note della risposta della domanda first condizioneranno le note della risposta della domanda second.
        /// </summary>
        [NotNull]
        public bool Note { get; set; }

        /// <summary>
        /// Indica se gli allegati della NC della risposta della domanda first condizioneranno gli allegati della risposta della domanda second.
        /// </summary>
        [NotNull]
        public bool AllegatiNC { get; set; }

        /// <summary>
        /// Indica se le non conformità della risposta della domanda first condizioneranno le non conformità della risposta della domanda second.
        /// </summary>
        [NotNull]
        public bool GestioneNC { get; set; }

        #endregion

        /// <summary>
        /// All flags default to false, so a new relation propagates nothing until individual flags
        /// are set.
        /// </summary>
        public AuditDomandeRelated()
        {

        }
    }
}
