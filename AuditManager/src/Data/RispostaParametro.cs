/*
 * Carries one answer within an audit and category: the ids, a Guid for the answer, an optional
 * attribute, the new and previous answer text, a note-field count and date selections held as
 * objects.
 */
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.ObjectModel;

namespace AuditManager.Data
{
    public class RispostaParametro
    {
        public int IdAudit { get; set; }

        public int IdCategoria { get; set; }

        public int? IdDomanda { get; set; }

        public int IdTipoDomanda { get; set; }

        public Guid IdRispostaGuid { get; set; }

        public int? Attributo { get; set; }

        public string Risposta { get; set; }

        public string RispostaOld { get; set; }

        public int NrCampiNote { get; set; }

        public ObservableCollection<object> RispostaAsDate { get; set; }
    }
}
