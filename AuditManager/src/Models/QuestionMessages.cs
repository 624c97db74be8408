/*
 * Names actions on a question, such as AggiungiNC, AzzeraRisposta, CancellaDomanda and
 * ReloadElenco.
 */
namespace AuditManager.Models
{
    public enum QuestionMessages
    {
        AggiungiNC,
        AggiungiAllegato,
        AzzeraRisposta,
        CancellaDomanda,
        ListaNC,
        ListaAllegati,
        Help,
        AggiornaDomanda,
        ReloadElenco
    }
}
