/*
 * Holds one chart data point as plain settable properties, with no logic and no change
 * notification.
 */
namespace AuditManager.Models
{
    public class ChartsModel
    {
        public string DesCategoria { get; set; }
        public string NomeSerie { get; set; }
        public double Valore { get; set; }
        public string Colore { get; set; }
        public string Label { get; set; }
    }
}
