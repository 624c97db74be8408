/*
 * Reads the local SQLite store through the synchronous `database` and asynchronous `databaseAsync`
 * connections, which both come from elsewhere in this partial class. Answer detail attributes are
 * filtered by the audit's reasons, by multiple-finding records read through
 * GetAuditRisposteDettaglioMultiple, or by coded question mappings. Alongside these are lookups
 * for auditors, attachments, services, people and outcomes. Unsynced rows for one audit are
 * counted across eight tables. One audit's rows, or every table's rows, can be wiped. App-function
 * rights are checked against Settings.UserId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using SQLite;

namespace AuditManager.Data
{
    public partial class SQLiteDatabase
    {
        /// <summary>
        /// Loads the attributes of one macro attribute from GetBaseRisposteDettaglioAttributo and
        /// wraps each one. Each attribute's Codificato flag is true when
        /// GetRisposteDettaglioAttributoCodificato finds a coded mapping for the question plus that
        /// attribute's macro-attribute and attribute ids. The result is sorted by description.
        /// </summary>
        public List<RisposteDettaglioAttributoCodificatoXF> GetRisposteDettaglioAttributoCodificato(int idRisposteDettaglioMacroAttributo, int idAudit,
                                                                                                     int idDomanda, Int32? idRisposteDettaglioAttributo, Guid? guidNcMultipla = null)
        {
            List<RisposteDettaglioAttributo> listaRisposteDettaglioAttributo = GetBaseRisposteDettaglioAttributo(idRisposteDettaglioMacroAttributo, idAudit);
            List<RisposteDettaglioAttributoCodificatoXF> listaRisposteDettaglioAttributoCodificato = new List<RisposteDettaglioAttributoCodificatoXF>();
            foreach (var risposteDettaglioAttributo in listaRisposteDettaglioAttributo)
            {
                RisposteDettaglioAttributoCodificato risposteDettaglioAttributoCodificato =
                    GetRisposteDettaglioAttributoCodificato(idDomanda, risposteDettaglioAttributo.IdRisposteDettaglioMacroAttributo,
                                                            risposteDettaglioAttributo.IdRisposteDettaglioAttributo);

                RisposteDettaglioAttributoCodificatoXF newValue = new RisposteDettaglioAttributoCodificatoXF(risposteDettaglioAttributo);
                // A single matching mapping row is enough; its content is not read, only its
                // existence.
                newValue.Codificato = risposteDettaglioAttributoCodificato != null;
                listaRisposteDettaglioAttributoCodificato.Add(newValue);
            }

            return listaRisposteDettaglioAttributoCodificato.OrderBy(o => o.DescRisposteDettaglioAttributo).ToList();
        }

        public List<RisposteDettaglioAttributoFiltro> GetRisposteDettaglioAttributo(int idRisposteDettaglioMacroAttributo, int idAudit, int idTipoAudit)
        {
            // The join keeps only active attributes whose macro attribute belongs to the given
            // audit type. It also adds the macro attribute's Ordine to each row.
            var LISTA = database.Query<RisposteDettaglioAttributoFiltro>(
                "SELECT a.*, b.Ordine FROM RisposteDettaglioAttributo a, RisposteDettaglioMacroAttributo b WHERE a.IdRisposteDettaglioMacroAttributo = b.IdRisposteDettaglioMacroAttributo AND b.IdTipoAudit = ? AND a.IdRisposteDettaglioMacroAttributo = ? AND a.Attivo = 1", idTipoAudit, idRisposteDettaglioMacroAttributo);

            List<RisposteDettaglioAttributoFiltro> ListaAttributi = new List<RisposteDettaglioAttributoFiltro>();

            //AGGIUNGO TUTTE LE RISPOSTE ASSOCIATE A ZERO MOTIVAZIONI
            ListaAttributi.AddRange(LISTA.Where(w => w.MotiviDisponibili == "" || w.MotiviDisponibili == null));

            // Attributes listing available reasons are kept only when one of those reasons is
            // among this audit's AuditMotivi rows; with no audit reasons, only the reason-free
            // attributes above remain.
            var AuditMotivaizoni = database.Table<AuditMotivi>().Where(w => w.IdAudit == idAudit).ToList();
            //AGGIUNGO TUTTE LE RISPOSTE ASSOCIATE ALLA MOTIVAZIONE DELL'AUDIT
            foreach (var motivazGenerale in AuditMotivaizoni)
            {
                // MotiviDisponibili is searched for the dash-prefixed, pipe-terminated id. For
                // IdMotivazione 7 the key is "-7|", which matches text containing "-7|" but not
                // "-17|", because the dash must come right before the 7.
                var searchValue = string.Format("-{0}|", motivazGenerale.IdMotivazione);
                ListaAttributi.AddRange(LISTA.Where(w => w.MotiviDisponibili != null && !(w.MotiviDisponibili.IndexOf(searchValue) < 0)));
            }

            // An attribute matching several audit reasons is added once per reason, as the same
            // instance from LISTA, so Distinct collapses those repeats before sorting by
            // description.
            return ListaAttributi.Distinct().OrderBy(o => o.DescRisposteDettaglioAttributo).ToList();
        }

        public RisposteDettaglioAttributo GetRisposteDettaglioAttributo(int idRisposteDettaglioAttributo)
        {
            // Returns null when no attribute has this id.
            return database.Table<RisposteDettaglioAttributo>().Where(w => w.IdRisposteDettaglioAttributo == idRisposteDettaglioAttributo).FirstOrDefault();
        }

        public RisposteDettaglioAttributo GetRisposteDettaglioAttributoByDesc(string descRisposteDettaglioAttributo)
        {
            // Exact match on the description; when several attributes share it, any one of them
            // may come back, and null comes back when none does.
            var risposteDettaglioAttributo = database.Table<RisposteDettaglioAttributo>().FirstOrDefault(f => f.DescRisposteDettaglioAttributo == descRisposteDettaglioAttributo);
            return risposteDettaglioAttributo;
        }

        public List<RisposteDettaglioAttributo> GetRisposteDettaglioAttributo(int idRisposteDettaglioMacroAttributo, Guid guid)
        {
            // Multiple-finding records for this group guid decide which attributes are offered;
            // this overload reads their IdRisposteDettaglioAttributo4 column.
            var LISTA_NC_MUL = GetAuditRisposteDettaglioMultiple(guid);

            if (LISTA_NC_MUL.Count > 0)
            {
                // Only active records with a non-null attribute id count. If records exist but
                // none qualifies, the list is empty and the query below returns nothing rather
                // than falling back to all attributes.
                var listaIdAttr = LISTA_NC_MUL.Where(w => w.IdRisposteDettaglioAttributo4 != null & w.Attivo == true).Select(s => s.IdRisposteDettaglioAttributo4).Distinct().ToList();
                return database.Table<RisposteDettaglioAttributo>().Where(w => w.IdRisposteDettaglioMacroAttributo == idRisposteDettaglioMacroAttributo && listaIdAttr.Contains(w.IdRisposteDettaglioAttributo)).ToList();
            }

            // With no multiple-finding records at all, every attribute of the macro attribute is
            // returned, active or not.
            return database.Table<RisposteDettaglioAttributo>().Where(w => w.IdRisposteDettaglioMacroAttributo == idRisposteDettaglioMacroAttributo).ToList();
        }

        /// <summary>
        /// Same flow as the guid overload of GetRisposteDettaglioAttributo, but the allowed ids
        /// come from IdRisposteDettaglioAttributo1 of the multiple-finding records.
        /// </summary>
        public List<RisposteDettaglioAttributo> GetRisposteDettaglioAttributoCollegato(int idRisposteDettaglioMacroAttributo, Guid guid)
        {
            var LISTA_NC_MUL = GetAuditRisposteDettaglioMultiple(guid);

            if (LISTA_NC_MUL.Count > 0)
            {
                var listaIdAttr = LISTA_NC_MUL.Where(w => w.IdRisposteDettaglioAttributo1 != null & w.Attivo == true).Select(s => s.IdRisposteDettaglioAttributo1).Distinct().ToList();
                return database.Table<RisposteDettaglioAttributo>().Where(w => w.IdRisposteDettaglioMacroAttributo == idRisposteDettaglioMacroAttributo && listaIdAttr.Contains(w.IdRisposteDettaglioAttributo)).ToList();
            }

            return database.Table<RisposteDettaglioAttributo>().Where(w => w.IdRisposteDettaglioMacroAttributo == idRisposteDettaglioMacroAttributo).ToList();
        }

        /// <summary>
        /// Looks up a coded mapping by question and by the mapping's "1" side, macro attribute plus
        /// attribute; returns null when there is none, which callers read as not coded.
        /// </summary>
        public RisposteDettaglioAttributoCodificato GetRisposteDettaglioAttributoCodificato(int idDomanda, int idRisposteDettaglioMacroAttributo, int idRisposteDettaglioAttributo)
        {
            return database.Table<RisposteDettaglioAttributoCodificato>().Where(w =>
                w.IdDomanda == idDomanda &&
                w.IdRisposteDettaglioMacroAttributo1 == idRisposteDettaglioMacroAttributo &&
                w.IdRisposteDettaglioAttributo1 == idRisposteDettaglioAttributo).FirstOrDefault();
        }

        /// <summary>
        /// Lists the subject's auditors and, for a multiple-finding group, drops those already used
        /// by it. A blank entry is always appended.
        /// </summary>
        public List<Auditor> GetAuditors(int idSoggetto, Guid? guidNcMultipla = null)
        {
            List<Auditor> LISTA = database.Table<Auditor>().Where(w => w.IdSoggetto == idSoggetto).ToList();
            List<Auditor> LISTA_SOGGETTI = new List<Auditor>();
            LISTA_SOGGETTI.AddRange(LISTA);
            if (guidNcMultipla != null)
            {
                var LISTA_NC_MUL = GetAuditRisposteDettaglioMultiple(guidNcMultipla.Value);
                foreach (var item in LISTA_NC_MUL)
                {
                    // Each multiple-finding record removes any auditor whose IdAuditor equals that
                    // record's IdRisposteDettaglioAttributo4; the filter runs once per record,
                    // whether the record is active or not.
                    LISTA_SOGGETTI = LISTA_SOGGETTI.Where(w => w.IdAuditor != item.IdRisposteDettaglioAttributo4).ToList();
                }
            }
            // The blank entry has Ordine 0 and empty names, so after sorting it comes before every
            // entry with a higher Ordine, or with the same Ordine and a non-empty name.
            LISTA_SOGGETTI.Add(new Auditor() { PKID = 0, IdAuditor = 0, NomeAuditor = string.Empty, CognomeAuditor = string.Empty, Ordine = 0 });
            return LISTA_SOGGETTI.OrderBy(o => o.Ordine).ThenBy(t => t.NomeAuditor).ThenBy(t => t.CognomeAuditor).ToList();
        }

        public List<AuditAllegati> GetListaAllegati(int idAudit)
        {
            // Attachments with Supporto false form the ordinary list, ordered by Ordine and then
            // by name.
            return database.Table<AuditAllegati>().Where(w => w.IdAudit == idAudit && w.Supporto == false).OrderBy(o => o.Ordine).ThenBy(t => t.NomeAllegato).ToList();
        }

        public AuditAllegati GetAllegatoPrincipale(int idAudit)
        {
            // The main attachment is a row with Supporto true; if several exist, only the first
            // returned is used, and null comes back when there is none.
            return database.Table<AuditAllegati>().Where(w => w.IdAudit == idAudit && w.Supporto == true).FirstOrDefault();
        }

        public AuditAllegati GetAuditAllegati(int pkid)
        {
            // Find looks up by primary key and returns null when no row has it.
            var record = database.Find<AuditAllegati>(pkid);
            return record;
        }

        public List<AuditServizi> GetListaServizi(int idAudit)
        {
            return database.Table<AuditServizi>().Where(w => w.IdAudit == idAudit).OrderBy(o => o.DesServizio).ToList();
        }

        /// <summary>
        /// Merges the audit's people and its auditors into one list of AuditorDetail, sorted by
        /// NomeCognome. A person who appears in both tables is listed twice.
        /// </summary>
        public List<AuditorDetail> GetListaPersone(int idAudit)
        {
            List<AuditorDetail> lista = new List<AuditorDetail>();

            var listaPersone = database.Table<AuditPersone>().Where(w => w.IdAudit == idAudit).ToList();
            foreach (var item in listaPersone)
            {
                lista.Add(new AuditorDetail(item));
            }
            var listaAuditors = database.Table<AuditAuditor>().Where(w => w.IdAudit == idAudit).ToList();
            foreach (var item in listaAuditors)
            {
                lista.Add(new AuditorDetail(item));
            }
            return lista.OrderBy(o => o.NomeCognome).ToList();
        }

        public List<AuditPersone> GetPersoneFromIdAudit(int idAudit)
        {
            return database.Table<AuditPersone>().Where(w => w.IdAudit == idAudit).ToList();
        }

        public AuditPersone GetPersonaFromId(int idAudit, int idPersona)
        {
            // Returns null when this person is not attached to this audit.
            return database.Table<AuditPersone>().Where(w => w.IdAudit == idAudit && w.IdPersona == idPersona).FirstOrDefault();
        }

        public List<Esiti> GetListaEsiti(int idAudit)
        {
            // Outcomes come from every audit type linked to the audit in AuditTipiAudit and are
            // grouped by description, so each text appears once. For example, two rows with the
            // same DesEsito and ids 3 and 8 become one row with IdEsito 3 and the smaller
            // IdTipoAudit.
            string sql = "SELECT MIN(IdEsito) AS IdEsito, DesEsito, MIN(IdTipoAudit) AS IdTipoAudit FROM Esiti WHERE IdTipoAudit IN (SELECT IdTipoAudit FROM AuditTipiAudit WHERE IdAudit = ?) GROUP BY DesEsito ORDER BY DesEsito";

            var result = database.Query<Esiti>(sql, idAudit);

            return result.ToList();
        }

        public bool VerificaPreLogoutAsync()
        {
            // True when the count from ContaElementiNonSincronizzati is above zero; the call and
            // the result are synchronous.
            return ContaElementiNonSincronizzati() > 0;
        }

        /// <summary>
        /// Adds up, for one audit, the unsynced rows in eight tables. Each query runs in turn on
        /// the async connection.
        /// </summary>
        public async Task<int> ContaElementiNonSincronizzatiAsync(int idAudit)
        {
            // A question row is counted once for a false SincronizzatoCustom and again for a false
            // Sincronizzato, so the total counts pending flags, not distinct records.
            int contaDomandeCustomNonSincronizzate = await databaseAsync.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.SincronizzatoCustom == false).CountAsync();
            int contaDomandeNonSincronizzate = await databaseAsync.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.Sincronizzato == false).CountAsync();
            int contaDettagliNonSincronizzati = await databaseAsync.Table<AuditRisposteDettaglio>().Where(w => w.IdAudit == idAudit && w.Sincronizzato == false).CountAsync();
            int contaAllegatiNonSincronizzati = await databaseAsync.Table<AuditAllegatiRisposta>().Where(w => w.IdAudit == idAudit && w.Sincronizzato == false).CountAsync();
            int contaRisposteFirmeNonSincronizzate = await databaseAsync.Table<AuditRisposteFirme>().Where(w => w.IdAudit == idAudit && w.Sincronizzato == false).CountAsync();
            int contaVersioniNonSincronizzate = await databaseAsync.Table<AuditDocumentiEsaminati>().Where(w => w.IdAudit == idAudit && w.Sincronizzato == false).CountAsync();
            int contaGriglieAllegatiNonSincronizzati = await databaseAsync.Table<AuditGrigliaAllegati>().Where(w => w.IdAudit == idAudit && w.Sincronizzato == false).CountAsync();
            int contaEvidenzeNonSincronizzate = await databaseAsync.Table<AuditEvidenze>().Where(w => w.IdAudit == idAudit && w.Sincronizzato == false).CountAsync();
            return contaDomandeCustomNonSincronizzate + contaDomandeNonSincronizzate + contaDettagliNonSincronizzati +
                   contaAllegatiNonSincronizzati + contaRisposteFirmeNonSincronizzate + contaVersioniNonSincronizzate + contaGriglieAllegatiNonSincronizzati + contaEvidenzeNonSincronizzate;
        }

        public async Task DeleteCascadeAsync(int idAudit)
        {
            // The template's placeholder words are replaced below with each table name and the
            // IdAudit column, and the integer id is formatted straight into the statement text.
            string queryDelete = "DELETE FROM Tabella WHERE Campo = " + idAudit;

            // QueryAsync runs the DELETE, and its empty result list is discarded; the deletes run
            // one after another, each awaited, with no transaction around them.
            await databaseAsync.QueryAsync<AuditTipiAudit>(queryDelete.Replace("Tabella", "AuditTipiAudit").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditUtenti>(queryDelete.Replace("Tabella", "AuditUtenti").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditMotivi>(queryDelete.Replace("Tabella", "AuditMotivi").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditChecklist>(queryDelete.Replace("Tabella", "AuditChecklist").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditCategorie>(queryDelete.Replace("Tabella", "AuditCategorie").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditCheckCategorie>(queryDelete.Replace("Tabella", "AuditCheckCategorie").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditAllegati>(queryDelete.Replace("Tabella", "AuditAllegati").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditPersone>(queryDelete.Replace("Tabella", "AuditPersone").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditServizi>(queryDelete.Replace("Tabella", "AuditServizi").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditSoggetti>(queryDelete.Replace("Tabella", "AuditSoggetti").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditDomandeRisposte>(queryDelete.Replace("Tabella", "AuditDomandeRisposte").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditRisposteDettaglio>(queryDelete.Replace("Tabella", "AuditRisposteDettaglio").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditAllegatiRisposta>(queryDelete.Replace("Tabella", "AuditAllegatiRisposta").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditAuditor>(queryDelete.Replace("Tabella", "AuditAuditor").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditDomandeRelated>(queryDelete.Replace("Tabella", "AuditDomandeRelated").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditOreLavorate>(queryDelete.Replace("Tabella", "AuditOreLavorate").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditRisposteFirme>(queryDelete.Replace("Tabella", "AuditRisposteFirme").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditDatiRollPitch>(queryDelete.Replace("Tabella", "AuditDatiRollPitch").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditGrigliaAllegati>(queryDelete.Replace("Tabella", "AuditGrigliaAllegati").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditDocumentiEsaminati>(queryDelete.Replace("Tabella", "AuditDocumentiEsaminati").Replace("Campo", "IdAudit"));
            await databaseAsync.QueryAsync<AuditEvidenze>(queryDelete.Replace("Tabella", "AuditEvidenze").Replace("Campo", "IdAudit"));
        }

        public async Task DeleteDatabaseAsync()
        {
            // Lists every table recorded in the schema except sqlite_sequence. The rows of
            // sqlite_sequence are kept, so AUTOINCREMENT keys go on from their previous highest
            // values.
            var tables = await databaseAsync.Table<SqliteMaster>().Where(w => w.type == "table" && w.tbl_name != "sqlite_sequence").ToListAsync();
            foreach (var item in tables)
            {
                // Only rows are deleted; the tables and their schema remain, so the store can be
                // filled again without being recreated.
                var queryDelete = "DELETE FROM " + item.name;
                await databaseAsync.ExecuteAsync(queryDelete);
            }
        }

        public bool GetFunzioniAppById(int idFunzioneApp, int? idTipoAudit = null)
        {
            // Rights always belong to the user in Settings.UserId at the time of the call.
            var idUtente = Settings.UserId;
            var value = database.Table<UtentiFunzioniApp>().Where(w => w.IdUtente == idUtente && w.IdFunzioneApp == idFunzioneApp).ToList();
            // A null audit type accepts a grant for any type; otherwise the grant must match that
            // exact IdTipoAudit. For example, function 5 granted only for type 2 gives true for
            // null or 2 and false for 3.
            if (idTipoAudit != null)
            {
                value = value.Where(w => w.IdTipoAudit == idTipoAudit).ToList();
            }
            return value != null && value.Count > 0;
        }

        /// <summary>
        /// Async twin of GetFunzioniAppById with the same rule; only the user-and-function query is
        /// awaited, and the type filter runs in memory.
        /// </summary>
        public async Task<bool> GetFunzioniAppByIdAsync(int idFunzioneApp, int? idTipoAudit)
        {
            var idUtente = Settings.UserId;
            var value = await databaseAsync.Table<UtentiFunzioniApp>().Where(w => w.IdUtente == idUtente && w.IdFunzioneApp == idFunzioneApp).ToListAsync();
            if (idTipoAudit != null)
            {
                value = value.Where(w => w.IdTipoAudit == idTipoAudit).ToList();
            }
            return value != null && value.Count > 0;
        }

        public ViewFunzioniApp GetFunzioniApp(int idAudit)
        {
            var idUtente = Settings.UserId;
            // Reads the current user's row for this audit from the ViewFunzioniApp view; null
            // means no row, which callers must handle.
            return database.Table<ViewFunzioniApp>().Where(w => w.IdUtente == idUtente && w.IdAudit == idAudit).FirstOrDefault();
        }

        public async Task<ViewFunzioniApp> GetFunzioniAppAsync(int idAudit)
        {
            var idUtente = Settings.UserId;
            // Async form of GetFunzioniApp with the same filter and the same null result when no
            // row exists.
            return await databaseAsync.Table<ViewFunzioniApp>().Where(w => w.IdUtente == idUtente && w.IdAudit == idAudit).FirstOrDefaultAsync();
        }

        public async Task<List<ValoriRisposta>> GetValoriRisposta()
        {
            // Returns every answer value with no filter or ordering.
            return await databaseAsync.Table<ValoriRisposta>().ToListAsync();
        }
    }
}
