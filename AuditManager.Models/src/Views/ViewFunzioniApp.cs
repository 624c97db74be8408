/*
 * Flattens app-function values for one IdAudit and IdUtente into a single row with forty-five
 * integer slots, Funzione1 through Funzione45, instead of one row per function. Each slot is a
 * plain int, so any slot that is never assigned stays 0. The type has no SQLite table attribute or
 * change notification and only carries values.
 */
using System;
using AuditManager.Models.Tables;

namespace AuditManager.Models.Views
{
    /// <summary>
    /// Modello che aggiunge alla relativa TABLE solo i campi VIEW cui si riferisce
    /// </summary>
    [Serializable()]
    public class ViewFunzioniApp
    {
        public int IdAudit { get; set; }
        public int IdUtente { get; set; }
        /// <summary>
        /// The slots are positional, and callers choose a function by property name, so adding
        /// another function means adding another FunzioneN property. Values are ints, not booleans,
        /// and this class puts no range on them; what each number means comes from whatever fills
        /// the row.
        /// </summary>
        public int Funzione1 { get; set; }
        public int Funzione2 { get; set; }
        public int Funzione3 { get; set; }
        public int Funzione4 { get; set; }
        public int Funzione5 { get; set; }
        public int Funzione6 { get; set; }
        public int Funzione7 { get; set; }
        public int Funzione8 { get; set; }
        public int Funzione9 { get; set; }
        public int Funzione10 { get; set; }
        public int Funzione11 { get; set; }
        public int Funzione12 { get; set; }
        public int Funzione13 { get; set; }
        public int Funzione14 { get; set; }
        public int Funzione15 { get; set; }
        public int Funzione16 { get; set; }
        public int Funzione17 { get; set; }
        public int Funzione18 { get; set; }
        public int Funzione19 { get; set; }
        public int Funzione20 { get; set; }
        public int Funzione21 { get; set; }
        public int Funzione22 { get; set; }
        public int Funzione23 { get; set; }
        public int Funzione24 { get; set; }
        public int Funzione25 { get; set; }
        public int Funzione26 { get; set; }
        public int Funzione27 { get; set; }
        public int Funzione28 { get; set; }
        public int Funzione29 { get; set; }
        public int Funzione30 { get; set; }
        public int Funzione31 { get; set; }
        public int Funzione32 { get; set; }
        public int Funzione33 { get; set; }
        public int Funzione34 { get; set; }
        public int Funzione35 { get; set; }
        public int Funzione36 { get; set; }
        public int Funzione37 { get; set; }
        public int Funzione38 { get; set; }
        public int Funzione39 { get; set; }
        public int Funzione40 { get; set; }
        public int Funzione41 { get; set; }
        public int Funzione42 { get; set; }
        public int Funzione43 { get; set; }
        public int Funzione44 { get; set; }
        public int Funzione45 { get; set; }
    }
}
