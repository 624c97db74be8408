/*
 * A detail model that can be built as a copy of an existing AuditRisposteDettaglio; when the
 * source is null, every property keeps its default.
 */
using AuditManager.Models.Tables;

namespace AuditManager.Models.Dettaglio
{
    public class DettaglioModel: AuditRisposteDettaglio
    {
        public DettaglioModel()
        {
        }

        public DettaglioModel(AuditRisposteDettaglio dettaglioAperto, AuditTipiAudit tipoAudit)
        {
            if (dettaglioAperto != null)
            {
                // Reflects over the source's runtime type and copies each public property value in
                // turn; reference values are shared, not cloned.
                foreach (var item in dettaglioAperto.GetType().GetProperties())
                {
                    var valore = item.GetValue(dettaglioAperto, null);
                    item.SetValue(this, valore);
                }
            }
        }
    }
}
