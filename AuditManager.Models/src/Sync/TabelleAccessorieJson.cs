/*
 * Collects one Sync value and 38 lists of row types from AuditManager.Models.Tables into a single
 * object, so this second group of tables can be built, passed or serialized together, apart from
 * the per-audit rows held by TabellaJson. It follows the same pattern as that class, with a public
 * get and set on every member and a parameterless constructor that fills in empty lists. The two
 * containers share no state, and nothing here links rows of one list to rows of another; any such
 * matching is left to the code that fills or reads them.
 */
using AuditManager.Models.Tables;
using System.Collections.Generic;

namespace AuditManager.Models.Sync
{
    public class TabelleAccessorieJson
    {
        /// <summary>
        /// Sync is the only member that is not a list, and the constructor leaves it null. A new
        /// instance therefore has no Sync value until one is assigned, and readers need a null
        /// check before using it.
        /// </summary>
        public Sync Sync { get; set; }
        /// <summary>
        /// Every list has a public setter, so the empty lists created by the constructor stay in
        /// place only until a caller assigns a different list or null.
        /// </summary>
        public List<ParametriGlobali> ParametriGlobali { get; set; }
        public List<TipiDomande> TipiDomande { get; set; }
        public List<Stati> Stati { get; set; }
        public List<StatiDomandeRisposteDettaglio> StatiDomandeRisposteDettaglio { get; set; }
        public List<Criticita> Criticita { get; set; }
        public List<Esiti> Esiti { get; set; }
        public List<Motivazioni> Motivazioni { get; set; }
        public List<MotivazioniChecklist> MotivazioniChecklist { get; set; }
        public List<Indici> Indici { get; set; }
        public List<Auditor> Auditor { get; set; }
        public List<Processi> Processi { get; set; }
        public List<TipiAudit> TipiAudit { get; set; }
        public List<Checklist> Checklist { get; set; }
        public List<Categorie> Categorie { get; set; }
        public List<CheckCategorie> CheckCategorie { get; set; }
        public List<Domande> Domande { get; set; }
        public List<DomandeRelated> DomandeRelated { get; set; }
        public List<Soggetti> Soggetti { get; set; }
        public List<Servizi> Servizi { get; set; }
        /// <summary>
        /// Custom1 through Custom4 are four distinct row types, each with its own list, and the
        /// constructor initializes them like every other table.
        /// </summary>
        public List<Custom1> Custom1 { get; set; }
        public List<Custom2> Custom2 { get; set; }
        public List<Custom3> Custom3 { get; set; }
        public List<Custom4> Custom4 { get; set; }
        public List<Utenti> Utenti { get; set; }
        public List<UtentiInCarico> UtentiInCarico { get; set; }
        public List<UtentiFunzioniApp> UtentiFunzioniApp { get; set; }
        public List<FunzioniApp> FunzioniApp { get; set; }
        public List<DomandeFiltri> DomandeFiltri { get; set; }
        public List<DomandeMacroAttributo> DomandeMacroAttributo { get; set; }
        public List<DomandeAttributo> DomandeAttributo { get; set; }
        public List<RisposteDettaglioMacroAttributo> RisposteDettaglioMacroAttributo { get; set; }
        public List<RisposteDettaglioAttributo> RisposteDettaglioAttributo { get; set; }
        public List<NoteMacroAttributo> NoteMacroAttributo { get; set; }
        public List<NoteAttributo> NoteAttributo { get; set; }
        public List<ConfAuditApp> ConfAuditApp { get; set; }
        public List<ValoriRisposta> ValoriRisposta { get; set; }
        public List<Etichette> Etichette { get; set; }
        public List<RisposteDettaglioAttributoCodificato> RisposteDettaglioAttributoCodificato { get; set; }



        /// <summary>
        /// Creates all 38 lists empty, so reads and Add calls on any table work on a fresh instance
        /// without null checks. Sync is not set here. A list property added to the class without a
        /// matching line here stays null.
        /// </summary>
        public TabelleAccessorieJson()
        {
            ParametriGlobali = new List<ParametriGlobali>();
            TipiDomande = new List<TipiDomande>();
            Stati = new List<Stati>();
            StatiDomandeRisposteDettaglio = new List<StatiDomandeRisposteDettaglio>();
            Criticita = new List<Criticita>();
            Esiti = new List<Esiti>();
            Motivazioni = new List<Motivazioni>();
            MotivazioniChecklist = new List<MotivazioniChecklist>();
            Indici = new List<Indici>();
            Auditor = new List<Auditor>();
            Processi = new List<Processi>();
            TipiAudit = new List<TipiAudit>();
            Checklist = new List<Checklist>();
            Categorie = new List<Categorie>();
            CheckCategorie = new List<CheckCategorie>();
            Domande = new List<Domande>();
            DomandeRelated = new List<DomandeRelated>();
            Soggetti = new List<Soggetti>();
            Servizi = new List<Servizi>();
            Custom1 = new List<Custom1>();
            Custom2 = new List<Custom2>();
            Custom3 = new List<Custom3>();
            Custom4 = new List<Custom4>();
            Utenti = new List<Utenti>();
            UtentiInCarico = new List<UtentiInCarico>();
            UtentiFunzioniApp = new List<UtentiFunzioniApp>();
            FunzioniApp = new List<FunzioniApp>();
            DomandeFiltri = new List<DomandeFiltri>();
            DomandeMacroAttributo = new List<DomandeMacroAttributo>();
            DomandeAttributo = new List<DomandeAttributo>();
            RisposteDettaglioMacroAttributo = new List<RisposteDettaglioMacroAttributo>();
            RisposteDettaglioAttributo = new List<RisposteDettaglioAttributo>();
            NoteMacroAttributo = new List<NoteMacroAttributo>();
            NoteAttributo = new List<NoteAttributo>();
            ConfAuditApp = new List<ConfAuditApp>();
            ValoriRisposta = new List<ValoriRisposta>();
            Etichette = new List<Etichette>();
            RisposteDettaglioAttributoCodificato = new List<RisposteDettaglioAttributoCodificato>();
        }
    }
}
