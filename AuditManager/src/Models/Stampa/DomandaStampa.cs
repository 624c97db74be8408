/*
 * A report row for one question. It holds the answer text, notes, colour and attachment flag,
 * keyed by audit, checklist, category and question ids and by IdRispostaGuid, with its detail rows
 * nested in Dettagli.
 */
using System;
using System.Collections.Generic;

namespace AuditManager.Models.Stampa
{
    public class DomandaStampa
    {
        public int Chiave { get; set; }
        public int IdAudit { get; set; }
        public Guid IdRispostaGuid { get; set; }
        public int IdChecklist { get; set; }
        public int IdCategoria { get; set; }
        public int IdDomanda { get; set; }
        public string Testo { get; set; }
        public string Risposta { get; set; }
        public string Note { get; set; }
        public string Colore { get; set; }
        public bool AllegatoPresente { get; set; }
        public List<DettagliStampa> Dettagli { get; set; }
    }
}
