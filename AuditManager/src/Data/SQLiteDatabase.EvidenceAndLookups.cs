/*
 * Reads and writes the app's local SQLite store for audit evidence, roll/pitch readings, worked
 * hours, users and lookup tables, using a synchronous connection (database) and an asynchronous
 * one (databaseAsync) kept elsewhere in this partial class. Most members are one-call reads or
 * writes. Deleting evidence is a chain: it marks the evidence row, then its linked answer details,
 * then may reset the parent question's answer. The attribute option list is built in two passes: a
 * base list filtered by the audit's type, subject and motives, then a trim and a placeholder entry
 * that callers can show as the first choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;
using AuditManager.Models.Tables;
using AuditManager.Shared.Constants;

namespace AuditManager.Data
{
    public partial class SQLiteDatabase
    {
        /// <summary>
        /// Only rows with Memorizzato = 0 are removed, so stored readings survive. With no detail
        /// guid, every unstored reading of the answer goes, whatever detail it belongs to. With a
        /// detail guid, only that detail's readings go.
        /// </summary>
        public async Task DeleteAuditDatiRollPitch(int idAudit, Guid idRispostaGuid, Guid? idRispostaDettaglioGuid = null)
        {
            if (idRispostaDettaglioGuid == null)
            {
               await databaseAsync.ExecuteAsync("DELETE FROM AuditDatiRollPitch WHERE Memorizzato = 0 AND IdAudit = ? AND IdRispostaGuid = ? ", idAudit, idRispostaGuid);
            }
            else
            {
               await databaseAsync.ExecuteAsync("DELETE FROM AuditDatiRollPitch WHERE Memorizzato = 0 AND IdAudit = ? AND IdRispostaGuid = ? AND IdRispostaDettaglioGuid = ?", idAudit, idRispostaGuid, idRispostaDettaglioGuid);
            }
        }

        public async Task<int> InsertAuditDatiRollPitch(List<AuditDatiRollPitch> lista)
        {
            // The second argument runs the whole batch in one transaction. The result is the
            // number of rows inserted.
            return await databaseAsync.InsertAllAsync(lista, true);
        }

        public async Task<int> UpdateAuditDatiRollPitch(List<AuditDatiRollPitch> lista)
        {
            // Runs in one transaction like the insert. Rows are matched by primary key, so items
            // never inserted update nothing.
            return await databaseAsync.UpdateAllAsync(lista, true);
        }

        public async Task<int> InsertAuditEvidenze(AuditEvidenze auditEvidenze)
        {
            return await databaseAsync.InsertAsync(auditEvidenze);
        }

        public async Task<int> InsertAuditEvidenzeList(List<AuditEvidenze> auditEvidenze)
        {
            return await databaseAsync.InsertAllAsync(auditEvidenze, true);
        }

        public async Task<int> UpdateAuditEvidenzaAsync(AuditEvidenze evidenza)
        {
            return await databaseAsync.UpdateAsync(evidenza);
        }

        public int UpdateAuditEvidenza(AuditEvidenze evidenza)
        {
            return database.Update(evidenza);
        }
        
        /// <summary>
        /// Soft-deletes the evidence and returns a running total of rows touched: the evidence,
        /// each deactivated answer detail and the question row when its answer is reset. Example:
        /// evidence 1 plus two details 2 plus a reset question 1 gives 4.
        /// </summary>
        public int DeleteAuditEvidenza(AuditEvidenze evidenza)
        {
            evidenza.Attivo = false;
            evidenza.DataCancellazione = DateTime.Now;
            // Clearing the sync flag and its date marks the deleted evidence as not yet
            // synchronised.
            evidenza.Sincronizzato = false;
            evidenza.DataSincronizzato = null;

            int resultEvidenza = database.Update(evidenza);
            if (resultEvidenza >= 0)
            {
                // Answer details that point at this evidence through the attachment link are
                // deactivated as well, stamped with the current user and deletion time.
                List<AuditRisposteDettaglio> resultRisposteDettaglio = GetAuditRispostaDettaglioFromIdAllegatoPerAzione(evidenza.IdAudit, evidenza.IdEvidenza);
                if (resultRisposteDettaglio.Count() > 0)
                {
                    foreach(AuditRisposteDettaglio risposteDettaglio in resultRisposteDettaglio)
                    {
                        risposteDettaglio.Attivo = false;
                        risposteDettaglio.IdUtenteModifica = Settings.UserId;
                        risposteDettaglio.DataCancellazione = DateTime.Now;
                        resultEvidenza = resultEvidenza + UpdateAuditRispostaDettaglio(risposteDettaglio);
                    }
                }

                if (resultEvidenza >= 0)
                {
                    // The question owning the evidence is looked up by audit and answer guid.
                    // ContaNc is called with an empty id array, and a result of zero is the only
                    // case that allows a reset.
                    AuditDomandeRisposte domanda = GetAuditDomandaByIdRisposta(evidenza.IdAudit, evidenza.IdRispostaGuid);
                    if (ContaNc(domanda.IdAudit, domanda.IdRispostaGuid, new int[0]) == 0)
                    {
                        // Only the five listed question types qualify, and only when the stored
                        // answer is exactly "0". The answer is then emptied, and UpdateSignatures
                        // is called with false for that answer guid.
                        if (new List<int> { (int)Constants.TipoDomande.SÌ_NO_ON_NA_OFF, (int)Constants.TipoDomande.SÌ_NO_ON_NA, (int)Constants.TipoDomande.OFF_ON, (int)Constants.TipoDomande.NE_MI_OV, (int)Constants.TipoDomande.NE_MO_NA }.Contains(domanda.IdTipoDomanda) 
                            && !string.IsNullOrEmpty(domanda.Risposta) 
                            && domanda.Risposta.Equals("0"))
                        {
                            domanda.Risposta = "";
                            resultEvidenza = resultEvidenza + UpdateAuditDomandeRisposte(domanda, true);
                            UpdateSignatures(domanda.IdRispostaGuid, false);
                        }
                    }
                }
            }
            return resultEvidenza;
        }

        public AuditOreLavorate GetAuditOreLavorate(int pkid)
        {
            // Returns null when no row has this PKID.
            return database.Table<AuditOreLavorate>().FirstOrDefault(f => f.PKID == pkid);
        }

        public async Task<int> InsertAuditOreLavorate(AuditOreLavorate oreLavorate)
        {
            return await databaseAsync.InsertAsync(oreLavorate);
        }

        public async Task<List<Soggetti>> GetSoggetti()
        {
            return await databaseAsync.Table<Soggetti>().OrderBy(o => o.DescSoggetto).ToListAsync();
        }

        public async Task<List<AuditSoggetti>> GetSoggettiFilterAsync()
        {
            // One row per Filtro value, counting only subjects of active audits. GROUP_CONCAT
            // joins the matching subject ids with commas into the IdSoggetto column. Example:
            // filter A used by subjects 4 and 9 gives IdSoggetto "4,9" (order not fixed).
            return await databaseAsync.QueryAsync<AuditSoggetti>("SELECT a.Filtro, GROUP_CONCAT(a.IdSoggetto) AS IdSoggetto FROM AuditSoggetti a, Audit b WHERE a.IdSoggetto = b.IdSoggetto AND a.IdAudit = b.IdAudit AND b.Attivo = 1 GROUP BY a.Filtro ORDER BY a.Filtro");
        }

        public async Task<List<Categorie>> GetCategorie()
        {
            return await databaseAsync.Table<Categorie>().OrderBy(o => o.DescCategoria).ToListAsync();
        }

        public async Task<List<Stati>> GetStati()
        {
            return await databaseAsync.Table<Stati>().OrderBy(o => o.IdStato).ToListAsync();
        }


        public async Task<List<StatiDomandeRisposteDettaglio>> GetStatiNCAsync(int idAudit)
        {
            // queryStringStatiNC takes a single parameter, the audit id. The sync twin below runs
            // the same text.
            return await databaseAsync.QueryAsync<StatiDomandeRisposteDettaglio>(queryStringStatiNC + " " + queryStringStatiNCOrderBy, idAudit);
        }

        public List<StatiDomandeRisposteDettaglio> GetStatiNC(int idAudit)
        {
            return database.Query<StatiDomandeRisposteDettaglio>(queryStringStatiNC + " " + queryStringStatiNCOrderBy, idAudit);
        }

        public List<StatiDomandeRisposteDettaglio> GetStatiNCFilteredByInCarico(int idAudit, int? idRisposteDettaglioAttributo, int idStatoNC)
        {
            // The first branch lists states the current user may take charge of for this
            // attribute, limited to the audit's audit types. The UNION always adds the state
            // idStatoNC, so the current state stays in the list. UNION also drops rows found by
            // both branches. If the attribute id is null, "= ?" compares with NULL and matches
            // nothing, leaving only the current state.
            var queryWhere = "SELECT a.IdStatoNC, a.DescStatoNC, a.DescStatoEng, a.ColoreStatoNC FROM StatiDomandeRisposteDettaglio a, UtentiInCarico b WHERE a.IdStatoNC = b.IdStatoNC AND a.IdTipoAudit IN (SELECT IdTipoAudit FROM AuditTipiAudit WHERE IdAudit = ?) AND b.IdUtente = ? AND b.IdRisposteDettaglioAttributo = ? UNION SELECT DISTINCT IdStatoNC, DescStatoNC, DescStatoEng, ColoreStatoNC FROM StatiDomandeRisposteDettaglio WHERE IdStatoNC = ? ORDER BY a.IdStatoNC";
            // The arguments fill the placeholders in order: audit, user, attribute, current state.
            return database.Query<StatiDomandeRisposteDettaglio>(queryWhere, idAudit, Settings.UserId, idRisposteDettaglioAttributo, idStatoNC);
        }

        public StatiDomandeRisposteDettaglio GetStatoNc(int idStato)
        {
            // Returns null when the state is absent.
            var list = database.Table<StatiDomandeRisposteDettaglio>().Where(w => w.IdStatoNC == idStato).OrderBy(o => o.IdStatoNC).FirstOrDefault();
            return list;
        }
    

        public async Task<int> ContaTipiAudit()
        {
            return await databaseAsync.Table<TipiAudit>().CountAsync(); ;
        }

        public async Task<List<TipiAudit>> GetTipiAuditAsync()
        {
            // Lists only audit types linked to at least one active audit.
            var queryWhere = "SELECT IdTipoAudit, DesTipoAudit, CodTipoAudit, Colore, Icona FROM TipiAudit WHERE IdTipoAudit IN (SELECT IdTipoAudit FROM AuditTipiAudit a, Audit b WHERE a.IdAudit = b.IdAudit AND b.Attivo = 1) ORDER BY DesTipoAudit";
            return await databaseAsync.QueryAsync<TipiAudit>(queryWhere);
        }

        public async Task<List<Motivazioni>> GetMotivazioniAsync()
        {
            // Lists only motives recorded on at least one active audit.
            var queryWhere = "SELECT IdMotivazione, DescMotivazione, CodMotivazione FROM Motivazioni WHERE IdMotivazione IN (SELECT IdMotivazione FROM AuditMotivi a, Audit b WHERE a.IdAudit = b.IdAudit AND b.Attivo = 1) ORDER BY DescMotivazione";
            return await databaseAsync.QueryAsync<Motivazioni>(queryWhere);
        }

        public List<Motivazioni> GetMotivazioni()
        {
            return database.Table<Motivazioni>().OrderBy(o => o.DescMotivazione).ToList();
        }

        public List<Motivazioni> GetMotivazioni(int idAudit)
        {
            // Limited to motives of the audit's audit types. Only the id and description columns
            // are selected, so the other properties of the returned objects keep their defaults.
            var queryWhere = "SELECT DISTINCT IdMotivazione, DescMotivazione FROM Motivazioni WHERE IdTipoAudit IN (SELECT IdTipoAudit FROM AuditTipiAudit WHERE IdAudit = ?) ORDER BY DescMotivazione";
            return database.Query<Motivazioni>(queryWhere, idAudit).ToList();
        }


        public List<TipiDomande> GetTipiDomande()
        {
            return database.Table<TipiDomande>().OrderBy(o => o.IdTipoDomanda).ToList();
        }

        public async Task<List<TipiDomande>> GetTipiDomandeAsync()
        {
            return await databaseAsync.Table<TipiDomande>().OrderBy(o => o.IdTipoDomanda).ToListAsync();
        }

        public List<Criticita> GetCriticita()
        {
            return database.Table<Criticita>().OrderBy(o => o.DesCriticita).ToList();
        }

        public async Task<List<Criticita>> GetCriticitaAsync()
        {
            return await databaseAsync.Table<Criticita>().OrderBy(o => o.DesCriticita).ToListAsync();
        }


        public List<Motivazioni> GetProcessi(int idAudit)
        {
            // Same filter as GetMotivazioni(idAudit), but it selects code and description.
            // DISTINCT therefore merges motives sharing both values, and IdMotivazione is left
            // unset.
            var queryWhere = "SELECT DISTINCT CodMotivazione, DescMotivazione FROM Motivazioni WHERE IdTipoAudit IN (SELECT IdTipoAudit FROM AuditTipiAudit WHERE IdAudit = ?) ORDER BY DescMotivazione";
            return database.Query<Motivazioni>(queryWhere, idAudit);
        }

        public async Task<List<Motivazioni>> GetProcessiAsync(int idAudit)
        {
            var queryWhere = "SELECT DISTINCT CodMotivazione, DescMotivazione FROM Motivazioni WHERE IdTipoAudit IN (SELECT IdTipoAudit FROM AuditTipiAudit WHERE IdAudit = ?) ORDER BY DescMotivazione";
            return await databaseAsync.QueryAsync<Motivazioni>(queryWhere, idAudit);
        }

        public Processi GetProcesso(int idProcesso)
        {
            return database.Table<Processi>().Where(w => w.IdProcesso == idProcesso).FirstOrDefault();
        }

        public TareProcessi GetTaraProcesso(int idProcesso)
        {
            return database.Table<TareProcessi>().Where(w => w.IdProcesso == idProcesso).FirstOrDefault();
        }

        public int InsertTareProcessi(TareProcessi tareProcessi)
        {
            // InsertOrReplace overwrites any row with the same primary key, so this also serves as
            // an update.
            return database.InsertOrReplace(tareProcessi);
        }

        public async Task<AuditUtenti> GetUtente(int pkidUtente)
        {
            return await databaseAsync.FindAsync<AuditUtenti>(pkidUtente);
        }

        public async Task<AuditUtenti> GetUtenteByUserId(int idUtente)
        {
            return await databaseAsync.Table<AuditUtenti>().Where(w => w.IdUtente == idUtente).FirstOrDefaultAsync();
        }

        public async Task<int> UpdateUtente(AuditUtenti utente)
        {
            // The stored row is loaded by PKID and only the fields copied below are changed. Any
            // other column keeps its stored value rather than the caller's.
            var auditUtente = await GetUtente(utente.PKID);
            var result = 0;
            if (auditUtente != null)
            {
                auditUtente.Nome = utente.Nome;
                auditUtente.Cognome = utente.Cognome;
                auditUtente.Cellulare = utente.Cellulare;
                auditUtente.Email = utente.Email;
                auditUtente.EnumTema = utente.EnumTema;
                auditUtente.Firma = utente.Firma;
                auditUtente.FirmaScaricata = utente.FirmaScaricata;
                auditUtente.IdUtente = utente.IdUtente;
                auditUtente.Immagine = utente.Immagine;
                auditUtente.ImmagineScaricata = utente.ImmagineScaricata;
                auditUtente.Telefono = utente.Telefono;
                auditUtente.UserCode = utente.UserCode;
                result = await databaseAsync.UpdateAsync(auditUtente);
            }
            // 0 when no user has this PKID; otherwise the count returned by UpdateAsync.
            return result;
        }


        public List<NoteMacroAttributo> GetNoteMacroAttributo(int idNoteMacroAttributo, int idTipoAudit)
        {
            return database.Table<NoteMacroAttributo>().Where(w => w.IdNoteMacroAttributo == idNoteMacroAttributo && w.IdTipoAudit == idTipoAudit).ToList();
        }

        public List<NoteAttributo> GetNoteAttributo(int idNoteMacroAttributo) 
        {
            return database.Table<NoteAttributo>().Where(w => w.IdNoteMacroAttributo == idNoteMacroAttributo).OrderBy(o => o.DescNoteAttributo).ToList();
        }

        public NoteAttributo GetNoteAttributo(int idNoteMacroAttributo, int idNoteAttributo)
        {
            return database.Table<NoteAttributo>().Where(w => w.IdNoteMacroAttributo == idNoteMacroAttributo && w.IdNoteAttributo == idNoteAttributo).FirstOrDefault();
        }


        public List<RisposteDettaglioMacroAttributo> GetRisposteDettaglioMacroAttributo(int ordine, int idTipoAudit)
        {
            return database.Table<RisposteDettaglioMacroAttributo>().Where(w => w.Ordine == ordine && w.IdTipoAudit == idTipoAudit).ToList();
        }

        public RisposteDettaglioMacroAttributo GetRisposteDettaglioMacroAttributo(int id)
        {
            return database.Table<RisposteDettaglioMacroAttributo>().Where(w => w.IdRisposteDettaglioMacroAttributo == id).FirstOrDefault();
        }

        /// <summary>
        /// Builds the unsorted option list for one macro attribute. It uses the audit's first
        /// audit-type row and first subject row, and the macro attribute defined for that audit
        /// type.
        /// </summary>
        private List<RisposteDettaglioAttributo> GetBaseRisposteDettaglioAttributo(int idRisposteDettaglioMacroAttributo, int idAudit)
        {
            AuditTipiAudit tipiAudit = database.Table<AuditTipiAudit>().FirstOrDefault(f => f.IdAudit == idAudit);
            AuditSoggetti soggetto = database.Table<AuditSoggetti>().FirstOrDefault(f => f.IdAudit == idAudit);

            RisposteDettaglioMacroAttributo risposta = database.Table<RisposteDettaglioMacroAttributo>().FirstOrDefault(f => f.IdRisposteDettaglioMacroAttributo == idRisposteDettaglioMacroAttributo && f.IdTipoAudit == tipiAudit.IdTipoAudit);

            List<RisposteDettaglioAttributo> filtroDettaglio = new List<RisposteDettaglioAttributo>();
            if (!string.IsNullOrEmpty(risposta.FiltroQuery))
            {
                // The macro attribute may carry a SQL condition with placeholders. They are
                // replaced with the audit type, subject, product and current user ids. The
                // substitution changes only the in-memory object, which is not saved.
                risposta.FiltroQuery = risposta.FiltroQuery.Replace("@IdTipoAudit@", tipiAudit.IdTipoAudit.ToString()).Replace("@IdSoggetto@", soggetto.IdSoggetto.ToString()).Replace("@IdProdotto@", soggetto.IdProdotto.ToString()).Replace("@IdUtente@", Settings.UserId.ToString());
                // Rows chosen by the condition are narrowed again in memory to this macro
                // attribute and to active rows, then sorted by description.
                filtroDettaglio = database.Query<RisposteDettaglioAttributo>($"SELECT * FROM RisposteDettaglioAttributo WHERE {risposta.FiltroQuery}").Where(w => w.IdRisposteDettaglioMacroAttributo == idRisposteDettaglioMacroAttributo && w.Attivo).OrderBy(o => o.DescRisposteDettaglioAttributo).ToList();
            }
            else
            {
                filtroDettaglio = database.Table<RisposteDettaglioAttributo>().Where(w => w.IdRisposteDettaglioMacroAttributo == idRisposteDettaglioMacroAttributo && w.Attivo == true).OrderBy(o => o.DescRisposteDettaglioAttributo).ToList();
            }

            List<RisposteDettaglioAttributo> list = new List<RisposteDettaglioAttributo>();
            List<AuditMotivi> listMotivi = database.Table<AuditMotivi>().Where(w => w.IdAudit == idAudit).ToList();

            // Attributes with no MotiviDisponibili are always offered.
            list.AddRange(filtroDettaglio.Where(w => w.MotiviDisponibili == "" || w.MotiviDisponibili == null));
            foreach (AuditMotivi motivi in listMotivi)
            {
                // Other attributes are kept when their MotiviDisponibili contains "-id|" for a
                // motive on this audit. Example: "-3|-7|" with audit motive 7 finds "-7|". The
                // same attribute object is appended once per matching motive, so audit motives 3
                // and 7 add it twice.
                var searchValue = $"-{motivi.IdMotivazione}|";
                list.AddRange(filtroDettaglio.Where(w => w.MotiviDisponibili != null && w.MotiviDisponibili.IndexOf(searchValue) >= 0));
            }

            return list;
        }

        /// <summary>
        /// Returns the choices for one answer-detail attribute, sorted by Ordine and then
        /// description. The list includes a placeholder labelled with the macro attribute's
        /// description.
        /// </summary>
        public List<RisposteDettaglioAttributo> GetRisposteDettaglioAttributo(int idRisposteDettaglioMacroAttributo, int idAudit, int? idRisposteDettaglioAttributo, Guid? guidNcMultipla = null, bool? usaSoggetto = false, string descSoggetto = "")
        {
            RisposteDettaglioMacroAttributo risposteDettaglio = GetRisposteDettaglioMacroAttributo(idRisposteDettaglioMacroAttributo);

            List<RisposteDettaglioAttributo> listRisposteDettaglioMultipla = new List<RisposteDettaglioAttributo>();
            // In subject mode the list is only the attribute whose description is descSoggetto, or
            // empty when none exists. Otherwise the audit-filtered base list is used.
            if (usaSoggetto == true)
            {
                RisposteDettaglioAttributo soggetto = App.Database.GetRisposteDettaglioAttributoByDesc(descSoggetto);
                if (soggetto != null)
                {
                    listRisposteDettaglioMultipla.Add(soggetto);
                }
            }
            else
            {
                listRisposteDettaglioMultipla = GetBaseRisposteDettaglioAttributo(idRisposteDettaglioMacroAttributo, idAudit);
            }

            // For a multiple nonconformity, the attributes returned by the guid overload are taken
            // out of the choices. The entry whose IdRisposteDettaglioAttributo equals the current
            // selection is kept, so the current value stays selectable. Only the first match per
            // PKID is removed.
            if (guidNcMultipla != null && idRisposteDettaglioAttributo != null)
            {
                foreach (RisposteDettaglioAttributo item in GetRisposteDettaglioAttributo(idRisposteDettaglioMacroAttributo, (Guid)guidNcMultipla))
                {
                    RisposteDettaglioAttributo obj = listRisposteDettaglioMultipla.Where(w => w.PKID == item.PKID && w.IdRisposteDettaglioAttributo != idRisposteDettaglioAttributo).FirstOrDefault();
                    if (obj != null)
                    {
                        listRisposteDettaglioMultipla.Remove(obj);
                    }
                }
            }

            // The placeholder has PKID, id and Ordine 0, so it sorts ahead of every entry with a
            // positive Ordine. Its description is null when the macro attribute is missing.
            listRisposteDettaglioMultipla.Add(new RisposteDettaglioAttributo() { PKID = 0, IdRisposteDettaglioAttributo = 0, DescRisposteDettaglioAttributo = risposteDettaglio?.DescRisposteDettaglioMacroAttributo, Ordine = 0, IsPlaceholder = true });

            // Distinct drops repeats of the same entry, such as an attribute appended once for
            // each matching motive, before the final sort.
            var res = listRisposteDettaglioMultipla.Distinct().OrderBy(o => o.Ordine).ThenBy(t => t.DescRisposteDettaglioAttributo).ToList();
            return res;
        }
    }
}
