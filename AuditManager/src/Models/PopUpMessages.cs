/*
 * Names the ten popups the app can show, from PopUpOffline to PopUpAllegatoPrincipale.
 */
namespace AuditManager.Models
{
    public enum PopUpMessages
    {
        PopUpOffline,
        PopUpSync,
        PopUpCompleta,
        PopUpListaLavori,
        PopUpConvalida,
        PopUpStampa,
        PopUpNotificaLista,
        PopUpDettaglio,
        PopUpRispostaMultipla,
        PopUpAllegatoPrincipale
    }
}
