/*
 * Holds a flat set of named settings with no behavior; every value except NrAttributi is a string,
 * so callers must parse any flag or number kept in them.
 */
namespace AuditManager.Models.Sync
{
    public class Parametri
    {
        public string StampaQR { get; set; }
        public string QRquestion { get; set; }
        public string QRnc { get; set; }

        /// <summary>
        /// The only numeric setting, defaulting to 0 when nothing assigns it.
        /// </summary>
        public int NrAttributi { get; set; }
        public string NotificaLista { get; set; }
        public string FirmaAudit { get; set; }
        public string IndicatoriApp { get; set; }
        public string ChkChiusuraAudit { get; set; }
        public string UsaAttributo3 { get; set; }
        public string UsaAttributo4 { get; set; }
        public string VaColonna1 { get; set; }
        public string VaColonna2 { get; set; }
        public string VaColonna3 { get; set; }
        public string VaColonna4 { get; set; }
    }
}
