/*
 * Report header values, all held as strings, ids and the audit date included, so any formatting
 * must happen before they are assigned.
 */
namespace AuditManager.Models.Stampa
{
    public class TestataStampa
    {
        public string IdAudit { get; set; }
        public string CodAudit { get; set; }
        public string DesSoggetto { get; set; }
        public string Immagine { get; set; }
        public string IdTipoAudit { get; set; }
        public string DataAudit { get; set; }
        public string DesChecklist { get; set; }
        public string DesTipo { get; set; }
        public string DesMotivo { get; set; }
        public string DesEsito { get; set; }
        public string Utente { get; set; }
        public string Firma { get; set; }
    }
}
