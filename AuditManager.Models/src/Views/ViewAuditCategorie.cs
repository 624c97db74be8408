/*
 * Maps rows of the ViewAuditCategorie view for SQLite by extending AuditCategorie with checklist
 * fields, the category's Ordine and per-outcome answer counts. Its properties simply hold what the
 * view returns; nothing here computes or checks them.
 */
using System;
using AuditManager.Models.Tables;

namespace AuditManager.Models.Views
{
    /// <summary>
    /// Modello che aggiunge alla relativa TABLE solo i campi VIEW cui si riferisce
    /// </summary>
    [Serializable()]
    [SQLite.Table("ViewAuditCategorie")]
    public class ViewAuditCategorie : AuditCategorie
    {
        public string CodCheckList
        {
            get;
            set;
        }

        public string DescChecklist
        {
            get;
            set;
        }

        public int IdCheckList
        {
            get;
            set;
        }

        public string ImmagineChecklist
        {
            get;
            set;
        }

        public bool ImmagineChecklistScaricata
        {
            get;
            set;
        }

        public int Ordine
        {
            get;
            set;
        }
        /// <summary>
        /// These counts are filled from the view's columns; this class does not require the OK, KO,
        /// NA, NT and DV counts to add up to RisposteTotali.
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
