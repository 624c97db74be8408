using Newtonsoft.Json;
using SQLite;
using System;
using System.Net;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta i documenti esaminati presenti durante il controllo.
    /// </summary>
    [Table("AuditDocumentiEsaminati")]
    [Shared.Attributes.TableReplicationAttribute(Replicate = true)]
    public class AuditDocumentiEsaminati : AuditBaseTable
    {
        #region Variabili

        /// <summary>
        /// Only the string columns are HTML-decoded. Colonna2 is a DateTime? and is stored as is.
        /// </summary>
        private string _Colonna1;
        private string _Colonna3;
        private string _Colonna4;

        #endregion

        #region Proprietà

        /// <summary>
        /// Identificativo univoco del Documento.
        /// </summary>
        [NotNull]
        public Guid IdDocumentoEsaminato { get; set; }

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
        /// Documento.
        /// </summary>
        public string Colonna1
        {
            get { return _Colonna1; }
            // Every assignment is decoded, including values loaded back from SQLite. Text that
            // already contains an entity such as "&amp;amp;" loses one level on each round trip
            // ("&amp;amp;" becomes "&amp;"). A null value stays null.
            set { _Colonna1 = WebUtility.HtmlDecode(value); }
        }

        /// <summary>
        /// Data telerilevamento.
        /// </summary>
        public DateTime? Colonna2 { get; set; }

        /// <summary>
        /// Data controllo.
        /// </summary>
        public string Colonna3
        {
            get { return _Colonna3; }
            set { _Colonna3 = WebUtility.HtmlDecode(value); }
        }

        /// <summary>
        /// Descrizione controllo.
        /// </summary>
        public string Colonna4
        {
            get { return _Colonna4; }
            set { _Colonna4 = WebUtility.HtmlDecode(value); }
        }

        /// <summary>
        /// Stato NC per la creazione della Non Conformità.
        /// </summary>
        [NotNull]
        public int IdStatoNcCreazione { get; set; }

        /// <summary>
        /// Indicatore di selezione del Documento.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool Selezionato { get; set; }

        #endregion

        public AuditDocumentiEsaminati()
        {
            // Each new instance gets a fresh Guid. When a row is loaded or deserialized, the
            // stored id then overwrites this one through the setter.
            IdDocumentoEsaminato = Guid.NewGuid();
        }
    }
}
