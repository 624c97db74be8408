using System;
using AuditManager.Models.Tables;

namespace AuditManager.Models.Views
{
    /// <summary>
    /// Modello che aggiunge alla relativa TABLE solo i campi VIEW cui si riferisce
    /// </summary>
    [Serializable()]
    [SQLite.Table("ViewAuditChecklist")]
    public class ViewAuditChecklist : AuditChecklist
    {
        /// <summary>
        /// Extends AuditChecklist with the checklist image and per-kind answer counts read from a
        /// view.
        /// </summary>
        public string ImmagineChecklist { get; set; }
        public bool ImmagineChecklistScaricata { get; set; }
        /// <summary>
        /// Each count is a plain int filled by the query, so an empty checklist gives zero, not
        /// null.
        /// </summary>
        public int RisposteOK { get; set; }
        public int RisposteKO { get; set; }
        public int RisposteNA { get; set; }
        public int RisposteNT { get; set; }
        public int RisposteDV { get; set; }
        public int RisposteAllegati { get; set; }
        public int RisposteTotali { get; set; }
    }
}
