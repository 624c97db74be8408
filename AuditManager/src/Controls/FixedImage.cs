/*
 * FFImageLoading CachedImage subclass that adds no behaviour, only a separate type for use in
 * views.
 */
using FFImageLoading.Forms;

namespace AuditManager.Controls
{
    /// <summary>
    /// Classe espansione del controllo Immagine
    /// </summary>
    public class FixedImage : CachedImage
    {
        #region --- Costruttore ---
        public FixedImage()
        {
        }
        #endregion
    }

}
