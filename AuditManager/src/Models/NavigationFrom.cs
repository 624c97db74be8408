/*
 * Identifies where a navigation starts, one of six values from Audit to ListaLavori.
 */
namespace AuditManager.Models
{
    public enum NavigationFrom
    {
        Audit,
        Checklist,
        Categoria,
        Domanda,
        Dettaglio,
        ListaLavori
    }
}
