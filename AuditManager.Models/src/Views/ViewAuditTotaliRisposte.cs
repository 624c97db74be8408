/*
 * Carries answer totals for one IdAudit, grouping a label, a color and a count for each of OK, KO,
 * NA and NT, while RisposteDV has only a count. It has no SQLite table attribute and no change
 * notification; it is a plain result holder.
 */
using System;
using AuditManager.Models.Tables;

namespace AuditManager.Models.Views
{
    /// <summary>
    /// Modello che aggiunge alla relativa TABLE solo i campi VIEW cui si riferisce
    /// </summary>
    [Serializable()]
    public class ViewAuditTotaliRisposte
    {
        public int IdAudit { get; set; }

        public string LabelOK { get; set; }
        public string ColoreOK { get; set; }
        public int RisposteOK { get; set; }

        public string LabelKO { get; set; }
        public string ColoreKO { get; set; }
        public int RisposteKO { get; set; }

        public string LabelNA { get; set; }
        public string ColoreNA { get; set; }
        public int RisposteNA { get; set; }

        public string LabelNT { get; set; }
        public string ColoreNT { get; set; }
        public int RisposteNT { get; set; }

        public int RisposteDV { get; set; }
    }
}
