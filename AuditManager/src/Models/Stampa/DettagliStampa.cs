/*
 * A flat report row for one answer detail, tied to the audit by IdAudit and to an answer by
 * IdRispostaGuid. It carries five Macro and Valore pairs but only four DesValore fields.
 */
using System;

namespace AuditManager.Models.Stampa
{
    public class DettagliStampa
    {
        public Guid IdRispostaDettaglioGuid { get; set; }
        public int IdAudit { get; set; }
        public Guid IdRispostaGuid { get; set; }
        public string Testo { get; set; }
        public string Macro1 { get; set; }
        public string Valore1 { get; set; }
        public string Macro2 { get; set; }
        public string Valore2 { get; set; }
        public string Macro3 { get; set; }
        public string Valore3 { get; set; }
        public string Macro4 { get; set; }
        public string Valore4 { get; set; }
        public string Macro5 { get; set; }
        public string Valore5 { get; set; }
        /// <summary>
        /// This is an int rather than a bool, and nothing here limits its range.
        /// </summary>
        public int FlgRisolta { get; set; }
        public string Colore { get; set; }
        public string DesValore1 { get; set; }
        public string DesValore2 { get; set; }
        public string DesValore3 { get; set; }
        public string DesValore4 { get; set; }
        /// <summary>
        /// Marks whether the detail has an attachment.
        /// </summary>
        public bool AllegatoPresente { get; set; }
    }
}
