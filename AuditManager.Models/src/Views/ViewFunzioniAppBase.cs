using System;
using AuditManager.Models.Tables;

namespace AuditManager.Models.Views
{
    /// <summary>
    /// Modello che aggiunge alla relativa TABLE solo i campi VIEW cui si riferisce
    /// </summary>
    [Serializable()]
    public class ViewFunzioniAppBase
    {
        /// <summary>
        /// One row tying an app function to a user and an audit type; FlagTipoAudit is an int here
        /// although FunzioniApp stores a bool.
        /// </summary>
        public int IdFunzioneApp  { get; set; }
        public int IdUtente  { get; set; }
        public int IdTipoAudit  { get; set; }
        public int FlagTipoAudit  { get; set; }
    }
}
