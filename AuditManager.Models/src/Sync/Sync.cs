/*
 * Tracks one boolean flag per data area plus a timestamp, and defines the containers exchanged
 * around audit answers. Sync's flags are driven together through UpdateSyncValues, which writes
 * the same value to all of them except ValoriRisposta and Etichette. It also keeps
 * DataUltimoAggiornamento in step: null while the flags are true, the current local time once they
 * are cleared. SyncAuditRisposteDettaglio pairs a result flag with detail rows, SyncListaLavori
 * carries identifiers for a single request, and TabellaAuditSyncJson groups lists of audit rows.
 * The classes with constructors start with empty lists and false results rather than nulls.
 */
using AuditManager.Models.Tables;
using AuditManager.Shared.Attributes;
using AuditManager.Shared.Constants;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AuditManager.Models.Sync
{
    public class Sync
    {
        [Exclude(Exclude = false)]
        public bool ParametriGlobali { get; set; }

        [Exclude(Exclude = false)]
        public bool TipiDomande { get; set; }

        [Exclude(Exclude = false)]
        public bool Stati { get; set; }

        [Exclude(Exclude = false)]
        public bool StatiDomandeRisposteDettaglio { get; set; }

        [Exclude(Exclude = false)]
        public bool Criticita { get; set; }

        [Exclude(Exclude = false)]
        public bool Esiti { get; set; }

        [Exclude(Exclude = false)]
        public bool Motivazioni { get; set; }

        [Exclude(Exclude = false)]
        public bool MotivazioniChecklist { get; set; }

        [Exclude(Exclude = false)]
        public bool Indici { get; set; }

        [Exclude(Exclude = false)]
        public bool Auditor { get; set; }

        [Exclude(Exclude = false)]
        public bool Processi { get; set; }

        [Exclude(Exclude = false)]
        public bool TipiAudit { get; set; }

        [Exclude(Exclude = false)]
        public bool Checklist { get; set; }

        [Exclude(Exclude = false)]
        public bool Categorie { get; set; }

        [Exclude(Exclude = false)]
        public bool CheckCategorie { get; set; }

        [Exclude(Exclude = false)]
        public bool Domande { get; set; }

        [Exclude(Exclude = false)]
        public bool Soggetti { get; set; }

        [Exclude(Exclude = false)]
        public bool Servizi { get; set; }

        [Exclude(Exclude = false)]
        public bool Custom1 { get; set; }

        [Exclude(Exclude = false)]
        public bool Custom2 { get; set; }

        [Exclude(Exclude = false)]
        public bool Custom3 { get; set; }

        [Exclude(Exclude = false)]
        public bool Custom4 { get; set; }

        [Exclude(Exclude = false)]
        public bool Utenti { get; set; }

        [Exclude(Exclude = false)]
        public bool UtentiInCarico { get; set; }

        [Exclude(Exclude = false)]
        public bool UtentiFunzioniApp { get; set; }

        [Exclude(Exclude = false)]
        public bool FunzioniApp { get; set; }

        [Exclude(Exclude = false)]
        public bool DomandeFiltri { get; set; }

        [Exclude(Exclude = false)]
        public bool DomandeMacroAttributo { get; set; }

        [Exclude(Exclude = false)]
        public bool DomandeAttributo { get; set; }

        [Exclude(Exclude = false)]
        public bool RisposteDettaglioMacroAttributo { get; set; }

        [Exclude(Exclude = false)]
        public bool RisposteDettaglioAttributo { get; set; }

        [Exclude(Exclude = false)]
        public bool NoteMacroAttributo { get; set; }

        [Exclude(Exclude = false)]
        public bool NoteAttributo { get; set; }

        [Exclude(Exclude = false)]
        public bool ConfAuditApp { get; set; }

        [Exclude(Exclude = false)]
        public bool ValoriRisposta { get; set; }

        [Exclude(Exclude = false)]
        public bool Etichette { get; set; }

        /// <summary>
        /// The only member marked Exclude = true, setting it apart from the flags for whatever
        /// reads that attribute; it starts null.
        /// </summary>
        [Exclude(Exclude = true)]
        public System.DateTime? DataUltimoAggiornamento { get; set; }

        [Exclude(Exclude = false)]
        public bool RisposteDettaglioAttributoCodificato { get; set; }

        [Exclude(Exclude = false)]
        public bool DomandeRelated { get; set; }

        /// <summary>
        /// All flags would already be false as bool defaults, yet only ValoriRisposta and Etichette
        /// are assigned here. They are also the two flags UpdateSyncValues never touches, so after
        /// construction they change only through direct assignment.
        /// </summary>
        public Sync()
        {
            ValoriRisposta = false;
            Etichette = false;
        }

        /// <summary>
        /// Example: UpdateSyncValues(false) sets every listed flag to false and stamps
        /// DataUltimoAggiornamento with DateTime.Now; a later UpdateSyncValues(true) sets them all
        /// to true and clears the date. A new flag property must be added here too, or it will not
        /// follow these bulk changes.
        /// </summary>
        public void UpdateSyncValues(bool newValue)
        {
            ParametriGlobali = newValue;
            TipiDomande = newValue;
            Stati = newValue;
            StatiDomandeRisposteDettaglio = newValue;
            Criticita = newValue;
            Esiti = newValue;
            Motivazioni = newValue;
            MotivazioniChecklist = newValue;
            Indici = newValue;
            Auditor = newValue;
            Processi = newValue;
            TipiAudit = newValue;
            Checklist = newValue;
            Categorie = newValue;
            CheckCategorie = newValue;
            Domande = newValue;
            Soggetti = newValue;
            Servizi = newValue;
            Custom1 = newValue;
            Custom2 = newValue;
            Custom3 = newValue;
            Custom4 = newValue;
            Utenti = newValue;
            UtentiInCarico = newValue;
            UtentiFunzioniApp = newValue;
            FunzioniApp = newValue;
            DomandeFiltri = newValue;
            DomandeMacroAttributo = newValue;
            DomandeAttributo = newValue;
            RisposteDettaglioMacroAttributo = newValue;
            RisposteDettaglioAttributo = newValue;
            NoteMacroAttributo = newValue;
            NoteAttributo = newValue;
            ConfAuditApp = newValue;
            RisposteDettaglioAttributoCodificato = newValue;
            DomandeRelated = newValue;

            // The date is the inverse of newValue and uses local time, not UTC, so comparisons
            // against it must use local times as well.
            if (newValue)
                DataUltimoAggiornamento = null;
            else
                DataUltimoAggiornamento = System.DateTime.Now;
        }
    }

    /// <summary>
    /// Starts as failed with an empty list, so Result stays false unless a caller sets it, and the
    /// list is not null after construction.
    /// </summary>
    public class SyncAuditRisposteDettaglio
    {
        public bool Result { get; set; }
        public List<AuditRisposteDettaglio> ListaAuditRisposteDettaglio { get; set; }

        public SyncAuditRisposteDettaglio()
        {
            ListaAuditRisposteDettaglio = new List<AuditRisposteDettaglio>();
            Result = false;
        }
    }

    /// <summary>
    /// IdCategoria is nullable so a request can leave the category unset; IdAudit and IdUtente fall
    /// back to 0 when not assigned.
    /// </summary>
    public class SyncListaLavori
    {
        public int IdAudit { get; set; }
        public int? IdCategoria { get; set; }
        public bool InviaLista { get; set; }
        public int IdUtente { get; set; }
    }

    /// <summary>
    /// Groups eight lists of audit rows for one transfer. The constructor creates every list empty,
    /// so consumers can iterate without null checks, and a deserializer that runs this constructor
    /// leaves a list empty when its key is missing.
    /// </summary>
    public class TabellaAuditSyncJson
    {
        public List<Audit> Audit { get; set; }
        public List<AuditDomandeRisposte> AuditDomandeRisposte { get; set; }
        public List<AuditRisposteDettaglio> AuditRisposteDettaglio { get; set; }
        public List<AuditAllegatiRisposta> AuditAllegatiRisposta { get; set; }
        public List<AuditEvidenze> AuditEvidenze { get; set; }
        public List<AuditGrigliaAllegati> AuditGrigliaAllegati { get; set; }
        public List<AuditRisposteFirme> AuditRisposteFirme { get; set; }
        public List<AuditDocumentiEsaminati> AuditDocumentiEsaminati { get; set; }

        public TabellaAuditSyncJson()
        {
            Audit = new List<Audit>();
            AuditDomandeRisposte = new List<AuditDomandeRisposte>();
            AuditRisposteDettaglio = new List<AuditRisposteDettaglio>();
            AuditAllegatiRisposta = new List<AuditAllegatiRisposta>();
            AuditEvidenze = new List<AuditEvidenze>();
            AuditGrigliaAllegati = new List<AuditGrigliaAllegati>();
            AuditRisposteFirme = new List<AuditRisposteFirme>();
            AuditDocumentiEsaminati = new List<AuditDocumentiEsaminati>();
        }

    }
}
