/*
 * Extends RisposteDettaglioAttributo and hides its Ordine with a new int property, so code typed
 * as this class reads a separate value.
 */
using AuditManager.Models.Tables;

namespace AuditManager.Data
{
    public class RisposteDettaglioAttributoFiltro : RisposteDettaglioAttributo
    {
        #region Public Constructors

        public RisposteDettaglioAttributoFiltro()
        {
        }

        #endregion Public Constructors

        #region Public Properties

        public new int Ordine { get; set; }

        #endregion Public Properties
    }
}
