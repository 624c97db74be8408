/*
 * Enumerates attachment kinds, each backed by an integer value.
 */
namespace AuditManager.Shared.Types
{
    public enum EnumTipoAllegato
    {
        Audio = 0,
        Video = 1,
        Photo = 2,
        Drawing = 3,
        /// <summary>
        /// Unassigned members continue from Drawing, so FileSystem is 4 and Evidenza is 9.
        /// </summary>
        FileSystem,
        Rollpitch,
        Mappa,
        ConvalidaFirma,
        FirmaCompletamento,
        Evidenza
    }
}
