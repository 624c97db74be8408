using Newtonsoft.Json;
using SQLite;
using System;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta le evidenze presenti durante il controllo.
    /// </summary>
    [Table("AuditEvidenze")]
    [Shared.Attributes.TableReplicationAttribute(Replicate = true)]
    public class AuditEvidenze : AuditBaseTable
    {
        #region Proprietà

        /// <summary>
        /// Identificativo univoco dell'Evidenza.
        /// </summary>
        [NotNull]
        public Guid IdEvidenza { get; set; }

        /// <summary>
        /// Identificativo univoco della Risposta.
        /// </summary>
        [NotNull]
        public Guid IdRispostaGuid { get; set; }

        /// <summary>
        /// Identificativo univoco della Risposta nella risposta dettagliata. E' un int che viene incrementato per ogni controllo. E' nullable perchè inizialmente non viene salvato e viene modificato dopo la sincronizzazione. Viene utilizzato per i controlli.
        /// </summary>
        public int? IdRispostaDettaglio { get; set; }

        /// <summary>
        /// Identificativo univoco della Risposta nella risposta dettagliata. E' un Guid che NON viene incrementato per ogni controllo. E' nullable perchè non tutte le risposte usano Guid come Id. Viene utilizzato per i controlli.
        /// </summary>
        public Guid? IdRispostaDettaglioGuid { get; set; }

        /// <summary>
        /// Nome dell'allegato.
        /// </summary>
        public string Allegato { get; set; }

        /// <summary>
        /// Indica la data di aggiunta dell'allegato.
        /// </summary>
        public DateTime DataAllegato { get; set; }

        /// <summary>
        /// Stato NC per la creazione della Non Conformità.
        /// </summary>
        [NotNull]
        public int IdStatoNcCreazione { get; set; }

        /// <summary>
        /// Noem dell'immagine relativa all'allegato.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string Immagine { get; set; }

        /// <summary>
        /// Indica se il documento è stato scaricato dal server.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Scaricato { get; set; }

        /// <summary>
        /// Indica il colore dello Stato NC nelle Evidenze.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string ColoreStatoNcCreazione { get; set; }

        /// <summary>
        /// Testo dell'allegato.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public string TestoAllegato { get; set; }

        #endregion

        /// <summary>
        /// A new evidence gets its own Guid and a local-time DataAllegato. Loaded rows overwrite
        /// both with stored values.
        /// </summary>
        public AuditEvidenze()
        {
            IdEvidenza = Guid.NewGuid();
            DataAllegato = DateTime.Now;
            // Scaricato starts true and is never persisted, so any row read back from the database
            // reports itself as downloaded unless the loading code sets it to false.
            Scaricato = true;
            // Immagine is a display-only default icon name, not the attachment file; the file name
            // is in Allegato.
            Immagine = "icon_azioni_evidenze_dark.png";
        }
    }
}
