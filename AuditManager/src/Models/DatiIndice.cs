/*
 * A plain property bag with a code, a description, a value, a colour, a count and the IsNoIQ flag,
 * and no behaviour.
 */
namespace AuditManager.Models
{
    public class DatiIndice
    {
        public string Codice { get; set; }
        public string Descrizione { get; set; }
        public double Valore { get; set; }
        public string Colore { get; set; }
        public int Conteggio { get; set; }
        public bool IsNoIQ { get; set; }
    }
}
