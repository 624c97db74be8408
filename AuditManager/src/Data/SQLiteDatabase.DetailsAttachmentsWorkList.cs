/*
 * Reads and counts audit records through two connections held by the class: `database` for
 * synchronous calls and `databaseAsync` for awaited calls. The counting methods each run one or
 * more COUNT queries scoped to a single audit and add up the results. The lookup methods return
 * the first matching row, or null when nothing matches. The work-list methods load every row of a
 * view for the audit with a parameterised SQL query, then pass the rows to FiltraLista, which
 * narrows them in memory by category and answer and applies a fixed sort order. No method depends
 * on another having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using SQLite;

namespace AuditManager.Data
{
    public partial class SQLiteDatabase
    {
        #region [ AuditAllegatiRisposta ]

        /// <summary>
        /// Counts the active attachments attached directly to a question's answer rather than to
        /// one of its detail rows, which is what the IdRispostaDettaglioGuid == null test selects.
        /// For example, 2 attachments, 1 grid attachment and 0 examined documents give 3.
        /// </summary>
        public int ContaAllegatiDomanda(int idAudit, Guid idRispostaGuid)
        {
            var nrAllegatiAttivi = 0;

            // Each Where clause is translated to SQL by SQLite-net, so Count runs in the database
            // and no rows are loaded into memory.
            nrAllegatiAttivi += database.Table<AuditAllegatiRisposta>().Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid && w.IdRispostaDettaglioGuid == null && w.Attivo == true).Count();
            nrAllegatiAttivi += database.Table<AuditGrigliaAllegati>().Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid && w.IdRispostaDettaglioGuid == null && w.Attivo == true).Count();
            nrAllegatiAttivi += database.Table<AuditDocumentiEsaminati>().Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid && w.IdRispostaDettaglioGuid == null && w.Attivo == true).Count();

            return nrAllegatiAttivi;
        }

        #endregion

        #region [ Audit ]

        public int ContaFirmeConvalidaAudit(int idAudit)
        {
            // NrFirme on the active audit row decides whether the signature view is queried at
            // all.
            var auditDetail = database.Table<Audit>().Where(w => w.IdAudit == idAudit && w.Attivo == true).FirstOrDefault().NrFirme;

            // When signatures are expected, the result is the number of rows in the view, not
            // NrFirme. For example, NrFirme 3 with 2 view rows returns 2.
            if (auditDetail > 0)
            {
                return database.Table<ViewAuditConvalidaFirme>().Where(w => w.IdAudit == idAudit).Count();
            }

            // Reached only when NrFirme is zero or less, so that value is returned unchanged.
            return auditDetail;
        }

        #endregion

        #region [ AuditAllegati ]

        public int ContaListaAllegatiMappe(int idAudit)
        {
            var nrMappe = 0;

            // Only attachments with Supporto false and TipoDocumento exactly "Mappa" are counted.
            // The string comparison runs in SQL, so whether it is case sensitive depends on
            // SQLite's rules.
            nrMappe += database.Table<AuditAllegati>().Where(w => w.IdAudit == idAudit && w.Supporto == false && w.TipoDocumento == "Mappa").Count();

            return nrMappe;
        }

        #endregion

        #region [ AuditDomandeRisposte ]

        public int ContaMultimediaMancanti(int idAudit)
        {
            var nrAllegatiMancati = 0;

            // A question counts as missing media when it is flagged multimedia and the view
            // reports zero attachments for it. Attachment totals come from the view's own
            // ContaAllegati column, not from ContaAllegatiDomanda.
            nrAllegatiMancati += database.Table<ViewAuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.FlagMultimediale == true && w.ContaAllegati == 0).Count();

            return nrAllegatiMancati;
        }

        #endregion

        #region [ AuditRisposteDettaglio ]

        public List<AuditRisposteDettaglio> GetAuditRisposteDettaglioMultiple(Guid guid)
        {
            // Returns every active detail row sharing the NcMultipla value, and an empty list when
            // none share it.
            return
                database.Table<AuditRisposteDettaglio>()
                    .Where(w => w.NcMultipla == guid && w.Attivo == true)
                    .ToList();
        }

        public List<AuditRisposteDettaglio> GetAuditRisposteDettaglioFromIdRisposta(int idAudit, Guid guid)
        {
            return
                database.Table<AuditRisposteDettaglio>()
                    .Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == guid && w.Attivo == true)
                    .ToList();
        }

        public AuditRisposteDettaglio GetAuditRispostaDettaglio(int pkid)
        {
            // Find looks the row up by primary key, whether or not it is active, and returns null
            // when no row has that key.
            return database.Find<AuditRisposteDettaglio>(pkid);
        }

        public AuditRisposteDettaglio GetAuditRispostaDettaglioFromIdRispostaDettaglioGuid(Guid idRispostaDettaglioGuid)
        {
            return
                database.Table<AuditRisposteDettaglio>()
                    .Where(w => w.IdRispostaDettaglioGuid == idRispostaDettaglioGuid && w.Attivo == true)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Metodo per prelevare la risposta dettaglio (AuditRisposteDettaglio) dato l'id del dettaglio e l'id dell'audit
        /// </summary>
        /// <param name="idAudit">Id dell'audit corrente</param>
        /// <param name="idRispostaDettaglioGuid">Id del dettaglio</param>
        /// <returns>Restituisce il dettaglio (oggetto AuditRisposteDettaglio)</returns>
        public AuditRisposteDettaglio GetAuditRispostaDettaglioFromIdDettaglio(int idAudit, Guid idRispostaDettaglioGuid)
        {
            return database.Table<AuditRisposteDettaglio>().Where(w => w.IdAudit == idAudit && w.IdRispostaDettaglioGuid == idRispostaDettaglioGuid && w.Attivo == true).FirstOrDefault();
        }

        #endregion

        #region [ AuditRisposteDettaglioQuestionari ]

        public List<AuditRisposteDettaglio> GetAuditRispostaDettaglioFromIdAllegatoPerAzione(int idAudit, Guid idAllegatoGuid)
        {
            // Returns the active detail rows linked to one attachment through IdAllegatoPerAzione,
            // and an empty list when none are linked.
            return database.Table<AuditRisposteDettaglio>().Where(w => w.IdAudit == idAudit && w.IdAllegatoPerAzione == idAllegatoGuid && w.Attivo == true).ToList();
        }

        #endregion

        #region [ AuditAllegatiRisposta ]

        public AuditAllegatiRisposta GetAuditAllegatiRisposta(int pkid)
        {
            // Looks the row up by primary key with no Attivo filter, so inactive attachments are
            // returned too.
            return database.Find<AuditAllegatiRisposta>(pkid);
        }

        public List<AuditAllegatiRisposta> GetAuditAllegatiRispostaFromName(string nomeAllegato)
        {
            // Matches the file name exactly across all audits. More than one row can share a name,
            // hence the list.
            return
                database.Table<AuditAllegatiRisposta>()
                    .Where(w => w.NomeAllegato == nomeAllegato && w.Attivo == true)
                    .ToList();
        }

        public AuditAllegatiRisposta GetAuditAllegatiRispostaFromIdAllegato(int idAudit, Guid idAllegatoGuid)
        {
            // Has no Attivo filter, so an inactive attachment with this GUID can be returned.
            return
                database.Table<AuditAllegatiRisposta>()
                    .Where(w => w.IdAudit == idAudit && w.IdAllegatoGuid == idAllegatoGuid)
                    .FirstOrDefault();
        }

        public AuditAllegatiRisposta GetAuditAllegatiRispostaFromIdAllegato(Guid idAllegatoGuid)
        {
            // Searches every audit, so it returns the first row found with this GUID regardless of
            // which audit it belongs to.
            return
                database.Table<AuditAllegatiRisposta>()
                    .Where(w => w.IdAllegatoGuid == idAllegatoGuid)
                    .FirstOrDefault();
        }

        public AuditAllegatiRisposta GetAuditAllegatiRispostaFromIdAllegatoDupl(Guid? idAllegatoGuid)
        {
            return
                database.Table<AuditAllegatiRisposta>()
                    .Where(w => w.IdAllegatoDupl == idAllegatoGuid)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Unlike the synchronous version, passing null for idRispostaDettaglioGuid keeps every
        /// active attachment of the answer, including those linked to detail rows, and no NC colour
        /// is filled in.
        /// </summary>
        public async Task<List<AuditAllegatiRisposta>> GetListAllegatiRispostaAsync(int idAudit, Guid idRispostaGuid, Guid? idRispostaDettaglioGuid)
        {
            // Only the audit, answer and Attivo filters run in SQL. The detail filter below runs
            // in memory on the loaded list.
            List<AuditAllegatiRisposta> listAllegatiRisposta = await databaseAsync.Table<AuditAllegatiRisposta>().Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid && w.Attivo == true).ToListAsync();

            if (idRispostaDettaglioGuid != null)
            {
                listAllegatiRisposta = listAllegatiRisposta.Where(w => w.IdRispostaDettaglioGuid == idRispostaDettaglioGuid).ToList();
            }

            // The rows are sorted by DataAllegato, oldest first.
            return listAllegatiRisposta.OrderBy(o => o.DataAllegato).ToList();
        }

        public List<AuditAllegatiRisposta> GetListAllegatiRisposta(int idAudit, Guid idRispostaGuid, Guid? idRispostaDettaglioGuid = null)
        {
            List<AuditAllegatiRisposta> listAllegatiRisposta = database.Table<AuditAllegatiRisposta>().Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid && w.Attivo == true).ToList();

            if (idRispostaDettaglioGuid != null)
            {
                // When a detail is given, only that detail's attachments are kept.
                listAllegatiRisposta = listAllegatiRisposta.Where(w => w.IdRispostaDettaglioGuid == idRispostaDettaglioGuid).ToList();

                foreach (var allegato in listAllegatiRisposta)
                {
                    // This test always passes here, because the filter above kept only rows whose
                    // IdRispostaDettaglioGuid equals a non-null value.
                    if (allegato.IdRispostaDettaglioGuid != null)
                    {
                        // ColoreStatoNcCreazione is filled in for display from the status returned
                        // by GetStatoNc, using the row's IdStatoNcCreazione.
                        allegato.ColoreStatoNcCreazione = GetStatoNc((int)allegato.IdStatoNcCreazione).ColoreStatoNC;
                    }
                }
            }
            else
            {
                // When no detail is given, only attachments tied to the answer itself are kept.
                // This matches the rows counted by ContaAllegatiDomanda.
                listAllegatiRisposta = listAllegatiRisposta.Where(w => w.IdRispostaDettaglioGuid == null).ToList();
            }

            return listAllegatiRisposta.OrderBy(o => o.DataAllegato).ToList();
        }

        #endregion

        #region [ ViewListaLavori ] //Compatibilita vecchio Room

        /// <summary>
        /// Metodo per prelevare la risposta dettaglio (ViewListaLavori)
        /// </summary>
        /// <param name="idAudit">Id dell'audit corrente</param>
        /// <param name="idCategoria">Id della categoria da filtrare</param>
        /// <param name="idRispostaGuid">Id della risposta da filtrare</param>
        /// <returns>Restituisce il dettaglio</returns>
        public async Task<List<ViewListaLavori>> GetListRisposteDettaglioAsync(int idAudit, int? idCategoria, Guid? idRispostaGuid)
        {
            // Loads the whole view for the audit across all checklists. Category and answer
            // narrowing happen afterwards in FiltraLista.
            var listReturn = await databaseAsync.QueryAsync<ViewListaLavori>(@"SELECT * FROM ViewListaLavori WHERE IdAudit = ?", idAudit);

            return FiltraLista(listReturn, idCategoria, idRispostaGuid);
        }

        public async Task<List<ViewListaLavori>> GetListRisposteDettaglioAuditorAsync(int idAudit, int? idCategoria, Guid? idRispostaGuid)
        {
            List<ViewListaLavoriAuditor> listaLavori = await databaseAsync.QueryAsync<ViewListaLavoriAuditor>(@"SELECT * FROM ViewListaLavoriAuditor WHERE IdAudit = ?", idAudit);
            // Cast succeeds only if every ViewListaLavoriAuditor object is also a ViewListaLavori.
            // If any is not, it throws InvalidCastException when ToList enumerates the list.
            var listReturn = listaLavori.Cast<ViewListaLavori>().ToList();

            return FiltraLista(listReturn, idCategoria, idRispostaGuid);
        }

        public List<ViewListaLavori> GetListRisposteDettaglio(int idAudit, int idChecklist, int? idCategoria, Guid? idRispostaGuid = null)
        {
            // Unlike the async version, this query is also limited to one checklist.
            var listReturn = database.Query<ViewListaLavori>(@"SELECT * FROM ViewListaLavori WHERE IdAudit = ? AND IdChecklist = ?", idAudit, idChecklist);

            return FiltraLista(listReturn, idCategoria, idRispostaGuid);
        }

        /// <summary>
        /// Metodo per prelevare la risposta dettaglio (AuditDomandeRisposte)
        /// </summary>
        /// <param name="idRisposteGuid">Id della risposta</param>
        /// <returns>Restituisce il dettaglio</returns>
        public AuditDomandeRisposte GetAuditDomandeRisposteByGuid(Guid idRisposteGuid)
        {
            // Returns the first active answer with the GUID, or null when there is none.
            return database.Table<AuditDomandeRisposte>().Where(u => u.IdRispostaGuid == idRisposteGuid && u.Attivo == true).FirstOrDefault();
        }

        public List<ViewListaLavori> GetListRisposteDettaglioAuditor(int idAudit, int idChecklist, int? idCategoria, Guid? idRispostaGuid)
        {
            List<ViewListaLavoriAuditor> listaLavori = database.Query<ViewListaLavoriAuditor>(@"SELECT * FROM ViewListaLavoriAuditor WHERE IdAudit = ? AND IdChecklist = ?", idAudit, idChecklist);
            var listReturn = listaLavori.Cast<ViewListaLavori>().ToList();

            return FiltraLista(listReturn, idCategoria, idRispostaGuid);
        }

        /// <summary>
        /// Narrows and sorts the rows in memory. A null argument skips its filter, so passing both
        /// as null only sorts the list.
        /// </summary>
        private List<ViewListaLavori> FiltraLista(List<ViewListaLavori> listaReturn, int? idCategoria, Guid? idRispostaGuid)
        {
            if (idCategoria != null)
            {
                listaReturn = listaReturn.Where(w => w.IdCategoria == idCategoria).ToList();
            }

            if (idRispostaGuid != null)
            {
                listaReturn = listaReturn.Where(w => w.IdRispostaGuid == idRispostaGuid).ToList();
            }

            // The sort runs by category description, then question text, then creation date, then
            // Testo. For example, two rows in category "A" under the same question are ordered
            // oldest first, and rows with the same date fall back to Testo.
            return
                listaReturn
                    .OrderBy(o => o.DescCategoria)
                    .ThenBy(t => t.TestoDomanda)
                    .ThenBy(t => t.DataCreazione)
                    .ThenBy(t => t.Testo)
                    .ToList();
        }

        /// <summary>
        /// Metodo per prelevare la risposta dettaglio (ViewListaLavori) da mappa
        /// </summary>
        /// <param name="idAudit">Id dell'audit corrente</param>
        /// <param name="mappa">Nome della mappa</param>
        /// <returns>Restituisce il dettaglio</returns>
        public List<ViewListaLavori> GetListRisposteDettaglioFromMappatura(int idAudit, string mappa)
        {
            // NomeMappa must match the given map name exactly. No category or answer filter is
            // applied.
            var listReturn = database.Query<ViewListaLavori>(@"SELECT * FROM ViewListaLavori WHERE IdAudit = ? AND NomeMappa = ?", idAudit, mappa);
            
            // This sort has no DataCreazione step, so rows under the same question are ordered by
            // Testo alone.
            return listReturn
                .OrderBy(o => o.DescCategoria)
                .ThenBy(t => t.TestoDomanda)
                .ThenBy(t => t.Testo)
                .ToList();
        }

        #endregion

        #region [ ViewAuditConvalidaFirme ]

        public List<ViewAuditConvalidaFirme> GetDomandeConvalida(int idAudit)
        {
            // Returns one row per view entry for the audit. ContaFirmeConvalidaAudit counts this
            // same set when signatures are expected.
            return database.Query<ViewAuditConvalidaFirme>(@"SELECT * FROM ViewAuditConvalidaFirme WHERE IdAudit = ?", idAudit);
        }

        #endregion

        #region [ AuditDocumentiEsaminati ] >>> COMPATIBILITA'

        public AuditDocumentiEsaminati GetAuditDocumentiEsaminatiFromIdDocumentoEsaminato(int idAudit, Guid idDocumentoEsaminato)
        {
            // Has no Attivo filter, so inactive examined documents can be returned.
            return
                database.Table<AuditDocumentiEsaminati>()
                    .Where(w => w.IdAudit == idAudit && w.IdDocumentoEsaminato == idDocumentoEsaminato)
                    .FirstOrDefault();
        }

        #endregion

        #region [ AuditEvidenze ] >>> COMPATIBILITA'

        public AuditEvidenze GetAuditEvidenzeFromIdEvidenza(int idAudit, Guid idEvidenza)
        {
            // Has no Attivo filter either. Returns null when no evidence in the audit has this
            // GUID.
            return
                database.Table<AuditEvidenze>()
                    .Where(w => w.IdAudit == idAudit && w.IdEvidenza == idEvidenza)
                    .FirstOrDefault();
        }

        #endregion
    }
}
