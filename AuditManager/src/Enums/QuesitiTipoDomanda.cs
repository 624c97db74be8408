/*
 * Question types (TipiDomande.IdTipoDomanda) whose answer the row prepares for its cell: the date
 * picker (4), the combo box (6) and the multiple selection (7).
 */
namespace AuditManager.Data
{
    public enum QuesitiTipoDomanda
    {
        Date = 4,
        ComboBox = 6,
        MultiSelect = 7
    }
}
