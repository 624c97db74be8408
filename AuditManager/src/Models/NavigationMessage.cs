/*
 * Names navigation requests, among them Categorie, Questionario, the Attach values for photo,
 * audio, video, map and evidence, AddNC and CompletaAudit.
 */
namespace AuditManager.Models
{
    public enum NavigationMessage
    {
        Categorie,
        Questionario,
        ListaLavori,
        AttachPhoto,
        AddNC,
        ConvalidaFirma,
        AuditDetail,
        AttachAudio,
        AttachVideo,
        AttachMappa,
        CompletaAudit,
        AggiungiProcesso,
        AttachEvidenza
    }
}
