/*
 * Reads audit data from the local SQLite store through sqlite-net. Most methods are one-line LINQ
 * filters on tables and views keyed by audit id, usually in a synchronous form on database and an
 * asynchronous form on databaseAsync. The counting methods are the involved part. They match
 * answers against a given value and fall back to a question's default answer when none was given,
 * and for the unanswered case they add attachments found with a raw SQL join. Top-level questions
 * have no IdDomandaParent, and most filters keep only rows with Attivo set.
 */
using AuditManager.Models.Views;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

using AuditManager.Models.Tables;
using AuditManager.Services;
using AuditManager.ViewModels;

namespace AuditManager.Data
{
    //HELP WITH QUERIES: https://www.sqlite.org/lang_corefunc.html
    public partial class SQLiteDatabase
    {
        #region GetTables
        #region VIEWS

        #region [Categorie]
        /// <summary>
        /// Categories of the audit sorted by Ordine, with the description breaking ties, so
        /// categories with equal Ordine still show in a stable order.
        /// </summary>
        public List<ViewAuditCategorie> GetAuditCategorie(int idAudit)
        {
            return database.Table<ViewAuditCategorie>().Where(w => w.IdAudit == idAudit).OrderBy(o => o.Ordine).ThenBy(t => t.DescCategoria).ToList();
        }

        /// <summary>
        /// Same ordering as GetAuditCategorie, narrowed to one checklist as well.
        /// </summary>
        public Task<List<ViewAuditCategorie>> GetAuditCategorieAsync(int idAudit, int idChecklist)
        {
            return databaseAsync.Table<ViewAuditCategorie>().Where(w => w.IdAudit == idAudit && w.IdCheckList == idChecklist).OrderBy(o => o.Ordine).ThenBy(t => t.DescCategoria).ToListAsync();
        }
        #endregion

        #region [Checklist]
        /// <summary>
        /// Looks up by primary key; sqlite-net's FindAsync gives null when no row has that key.
        /// </summary>
        public async Task<AuditChecklist> GetAuditChecklist(int pkid)
        {
            return await databaseAsync.FindAsync<AuditChecklist>(pkid);
        }
        public async Task<List<AuditChecklist>> GetAuditChecklistByAuditAsync(int idAudit)
        {
            return await databaseAsync.Table<AuditChecklist>().Where(w => w.IdAudit == idAudit).ToListAsync();
        }
        public List<AuditChecklist> GetAuditChecklistByAudit(int idAudit)
        {
            return database.Table<AuditChecklist>().Where(w => w.IdAudit == idAudit).ToList();
        }
        /// <summary>
        /// Matches on the audit and checklist pair rather than the key; null when nothing matches,
        /// and only the first row if several do.
        /// </summary>
        public async Task<AuditChecklist> GetAuditChecklistAsync(int idAudit, int idCheckList)
        {
            return await databaseAsync.Table<AuditChecklist>().Where(w => w.IdAudit == idAudit && w.IdCheckList == idCheckList).FirstOrDefaultAsync();
        }
        public AuditChecklist GetAuditChecklist(int idAudit, int idCheckList)
        {
            return database.Table<AuditChecklist>().Where(w => w.IdAudit == idAudit && w.IdCheckList == idCheckList).FirstOrDefault();
        }
        #endregion

        public async Task<List<ViewAuditChecklist>> GetViewAuditChecklistAsync(int idAudit)
        {
            return await databaseAsync.Table<ViewAuditChecklist>().Where(w => w.IdAudit == idAudit).ToListAsync();
        }
        public List<ViewAuditChecklist> GetViewAuditChecklist(int idAudit)
        {
            return database.Table<ViewAuditChecklist>().Where(w => w.IdAudit == idAudit).ToList();
        }

        #region [Conteggi]
        /// <summary>
        /// Counts active top-level questions of an audit by answer. A non-empty risposta counts
        /// questions whose answer equals it, or whose answer is blank and whose default answer
        /// equals it. A null or empty risposta counts unanswered questions plus the active
        /// attachments on unanswered questions, leaving out the question types in listaTipiDomanda.
        /// Any exception yields 0, which callers cannot tell apart from a real zero.
        /// </summary>
        public async Task<int> GetCountersAudit(int idAudit, string risposta)
        {
            int count = 0;
            string sql = string.Empty;
            string listaTipiDomanda = "('1', '2', '9', '10', '11')";
            try
            {
                if (!string.IsNullOrEmpty(risposta))
                {
                    // Example: with risposta "A", a row with Risposta "A" counts and a row with
                    // Risposta null and RisposteDft "A" counts. A row with Risposta "B" and
                    // RisposteDft "A" does not count, because a given answer overrides the
                    // default.
                    count = (await databaseAsync.Table<AuditDomandeRisposte>()
                                            .Where(w => w.IdAudit == idAudit && w.IdDomandaParent == null && w.Attivo == true
                                                        && (w.Risposta == risposta
                                                            || ((w.Risposta == string.Empty || w.Risposta == null) && w.RisposteDft == risposta)))
                                            .ToListAsync()).Count();
                }
                else
                {
                    var listaDomande = await databaseAsync.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.IdDomandaParent == null && w.Attivo == true).ToListAsync();
                    // Filtered in memory so that both null and the passed value are accepted for
                    // each column. With risposta null, only rows with both Risposta and
                    // RisposteDft null count; with risposta "", rows whose values are "" or null
                    // count.
                    var domandeNonRisposte = listaDomande.Where(w => (w.Risposta == risposta || w.Risposta == null) && (w.RisposteDft == risposta || w.RisposteDft == null)).Count();

                    // The answer is bound through the ? placeholder, while idAudit is an integer
                    // formatted into the text. The join pairs each attachment with its question
                    // through IdAudit and IdRispostaGuid, and both rows must be active.
                    sql = $@"SELECT COUNT(*) AS totaleAllegati FROM AuditAllegatiRisposta g, AuditDomandeRisposte h " +
                              $"WHERE g.IdAudit = h.IdAudit AND g.IdRispostaGuid = h.IdRispostaGuid AND (h.Risposta = ? OR h.Risposta IS NULL) " +
                              $"AND h.IdTipoDomanda NOT IN {listaTipiDomanda} " +                      //NON CONSIDERO TIPI DOMANDA IN QUESTA LISTA
                              $"AND h.IdDomandaParent IS NULL " +
                              $"AND h.{nameof(AuditDomandeRisposte.IdAudit)} = {idAudit} AND h.{nameof(AuditDomandeRisposte.Attivo)} = 1 AND g.{nameof(AuditAllegatiRisposta.Attivo)} = 1";
                    // The count is read as a scalar. risposta ?? string.Empty binds
                    // an empty string when risposta is null, so h.Risposta = ? then matches only
                    // empty text and IS NULL covers the null rows.
                    var totaleAllegati = await databaseAsync.ExecuteScalarAsync<int>(sql, risposta ?? string.Empty);
                    // Example: 3 unanswered questions and 2 attachments on unanswered questions
                    // give 5.
                    count = domandeNonRisposte + totaleAllegati;
                }
            }
            catch (Exception)
            {
                count = 0;
            }
            return count;
        }

        /// <summary>
        /// Same counting as the two-argument overload, with every query also restricted to one
        /// category, including the attachment join through h.IdCategoria.
        /// </summary>
        public async Task<int> GetCountersAudit(int idAudit, int idCategoria, string risposta)
        {
            int count = 0;
            string sql = string.Empty;
            string listaTipiDomanda = "('1', '2', '9', '10', '11')";
            try
            {
                if (!string.IsNullOrEmpty(risposta))
                {
                    count = (await databaseAsync.Table<AuditDomandeRisposte>()
                                            .Where(w => w.IdAudit == idAudit && w.IdDomandaParent == null
                                                        && w.Attivo == true && w.IdCategoria == idCategoria
                                                        && (w.Risposta == risposta
                                                            || ((w.Risposta == string.Empty || w.Risposta == null) && w.RisposteDft == risposta)))
                                            .ToListAsync()).Count();
                }
                else
                {
                    var listaDomande = await databaseAsync.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.IdDomandaParent == null && w.Attivo == true && w.IdCategoria == idCategoria).ToListAsync();
                    var domandeNonRisposte = listaDomande.Where(w => (w.Risposta == risposta || w.Risposta == null) && (w.RisposteDft == risposta || w.RisposteDft == null)).Count();

                    sql = $@"SELECT COUNT(*) AS totaleAllegati FROM AuditAllegatiRisposta g, AuditDomandeRisposte h " +
                              $"WHERE g.IdAudit = h.IdAudit AND g.IdRispostaGuid = h.IdRispostaGuid AND (h.Risposta = ? OR h.Risposta IS NULL) " +
                              $"AND h.IdTipoDomanda NOT IN {listaTipiDomanda} " +                      //NON CONSIDERO TIPI DOMANDA IN QUESTA LISTA
                              $"AND h.IdDomandaParent IS NULL " +
                              $"AND h.{nameof(AuditDomandeRisposte.IdAudit)} = {idAudit} AND h.{nameof(AuditDomandeRisposte.Attivo)} = 1 AND g.{nameof(AuditAllegatiRisposta.Attivo)} = 1" +
                              $" AND h.{nameof(AuditDomandeRisposte.IdCategoria)} = {idCategoria}";
                    var totaleAllegati = await databaseAsync.ExecuteScalarAsync<int>(sql, risposta ?? string.Empty);
                    count = domandeNonRisposte + totaleAllegati;
                }
            }
            catch (Exception)
            {
                count = 0;
            }
            return count;
        }
        /// <summary>
        /// Counts active details of an audit in a given non-conformity state. With idCategoria null
        /// the count covers the whole audit; otherwise a detail is kept only when its
        /// IdRispostaGuid belongs to an active question of that category. Any exception yields 0.
        /// </summary>
        public async Task<int> GetCountersAuditNc(int idAudit, int? idCategoria, int idStatoNc)
        {
            int count = 0;

            try
            {
                var listaRisposteDettaglio = await databaseAsync.Table<AuditRisposteDettaglio>().Where(w => w.IdAudit == idAudit && w.IdStatoNC == idStatoNc && w.Attivo == true).ToListAsync();
                if (idCategoria != null)
                {
                    // No IdDomandaParent filter is applied here, so details on child questions
                    // also count toward their category.
                    var listaDomande = await databaseAsync.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.Attivo == true && w.IdCategoria == idCategoria).ToListAsync();
                    var listaIdRisposta = listaDomande.Select(s => s.IdRispostaGuid).Distinct().ToList();

                    // Example: 4 details in state 2, of which 3 point at answers to category 7's
                    // questions, give 3 for idCategoria 7 and 4 for null.
                    listaRisposteDettaglio = listaRisposteDettaglio.Where(w => listaIdRisposta.Contains(w.IdRispostaGuid)).ToList();
                }
                count = listaRisposteDettaglio.Count();
            }
            catch (Exception)
            {
                count = 0;
            }
            return count;
        }

        /// <summary>
        /// Reads the precomputed totals row of the view for the audit; null when the view has no
        /// row for it.
        /// </summary>
        public ViewAuditTotaliRisposte GetAuditTotaliRisposte(int idAudit)
        {
            return database.Table<ViewAuditTotaliRisposte>().Where(w => w.IdAudit == idAudit).FirstOrDefault();
        }
        public async Task<ViewAuditTotaliRisposte> GetAuditTotaliRisposteAsync(int idAudit)
        {
            return await databaseAsync.Table<ViewAuditTotaliRisposte>().Where(w => w.IdAudit == idAudit).FirstOrDefaultAsync();
        }
        #endregion
        #endregion

        #region TABLES

        #region [Audit Soggetti]
        public async Task<AuditSoggetti> GetAuditSoggetti(int idSoggetto)
        {
            return await databaseAsync.FindAsync<AuditSoggetti>(idSoggetto);
        }
        /// <summary>
        /// Returns one subject for the audit, the first match, or null.
        /// </summary>
        public async Task<AuditSoggetti> GetAuditSoggettiByAuditAsync(int idAudit)
        {
            return await databaseAsync.Table<AuditSoggetti>().Where(w => w.IdAudit == idAudit).FirstOrDefaultAsync();
        }
        public AuditSoggetti GetAuditSoggettiByAudit(int idAudit)
        {
            return database.Table<AuditSoggetti>().FirstOrDefault(f => f.IdAudit == idAudit);
        }
        #endregion

        #region [Audit Utenti Assegnate]
        public async Task<AuditUtenti> GetAuditUtenti(int idUtente)
        {
            return await databaseAsync.FindAsync<AuditUtenti>(idUtente);
        }
        /// <summary>
        /// Filters on the user id held in Settings, so it finds only the current user's assignment
        /// and returns null when that user is not assigned to the audit.
        /// </summary>
        public async Task<AuditUtenti> GetAuditUtentiByAudit(int idAudit)
        {
            return await databaseAsync.Table<AuditUtenti>().Where(w => w.IdAudit == idAudit && w.IdUtente == Settings.UserId).FirstOrDefaultAsync();
        }
        #endregion

        #region [Audit Persone]
        public async Task<AuditPersone> GetAuditPersona(int idPersona)
        {
            return await databaseAsync.FindAsync<AuditPersone>(idPersona);
        }
        public async Task<List<AuditPersone>> GetAuditPersone(int idAudit)
        {
            return await databaseAsync.Table<AuditPersone>().Where(w => w.IdAudit == idAudit).ToListAsync();
        }
        public async Task<AuditPersone> GetAuditPersone(int idAudit, int idPersona)
        {
            return await databaseAsync.Table<AuditPersone>().Where(w => w.IdAudit == idAudit && w.IdPersona == idPersona).FirstOrDefaultAsync();
        }
        #endregion

        #region [Domande Audit]
        /// <summary>
        /// Active questions of one category from the view, sorted by text, then answer id, then
        /// parent id. The async method below reads the table and sorts by answer id first, so the
        /// two orders differ.
        /// </summary>
        public List<ViewAuditDomandeRisposte> GetAuditDomande(int idAudit, int idCategoria)
        {
            return database.Table<ViewAuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.IdCategoria == idCategoria
                                                                            && w.Attivo == true)
                                                    .OrderBy(o => o.Testo).ThenBy(t => t.IdRispostaGuid).ThenBy(t => t.IdDomandaParent).ToList();
        }
        public async Task<List<AuditDomandeRisposte>> GetAuditDomandeAsync(int idAudit, int idCategoria)
        {
            return await databaseAsync.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.IdCategoria == idCategoria
                                                                                && w.Attivo == true)
                                                    .OrderBy(o => o.IdRispostaGuid).ThenBy(t => t.Testo).ThenBy(t => t.IdDomandaParent).ToListAsync();
        }
        /// <summary>
        /// Matches on PKID with FirstOrDefault, so a missing key gives null.
        /// </summary>
        public async Task<AuditDomandeRisposte> GetAuditDomandaAsync(int pkid)
        {
            return await databaseAsync.Table<AuditDomandeRisposte>().Where(w => w.PKID == pkid).FirstOrDefaultAsync();
        }
        public AuditDomandeRisposte GetAuditDomanda(int pkid)
        {
            return database.Table<AuditDomandeRisposte>().Where(w => w.PKID == pkid).FirstOrDefault();
        }
        /// <summary>
        /// Finds the parent of a question. The argument is a child's IdDomandaParent and is
        /// compared with IdDomanda, so the row returned is the question that the child points at.
        /// </summary>
        public AuditDomandeRisposte GetAuditDomandaFromParent(int idAudit, int? idDomandaParent)
        {
            return database.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.IdDomanda == idDomandaParent).FirstOrDefault();
        }
        public async Task<AuditDomandeRisposte> GetAuditDomandaFromParentAsync(int idAudit, int? idDomandaParent)
        {
            return await databaseAsync.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.IdDomanda == idDomandaParent).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Children of a question are the rows whose IdDomandaParent holds its IdDomanda; inactive
        /// children are included because Attivo is not checked.
        /// </summary>
        public List<AuditDomandeRisposte> GetAuditDomandeFiglie(int idAudit, int idDomanda)
        {
            return database.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.IdDomandaParent == idDomanda).ToList();
        }
        /// <summary>
        /// An answer id points at one question row of the audit; the first match is returned, or
        /// null.
        /// </summary>
        public AuditDomandeRisposte GetAuditDomandaByIdRisposta(int idAudit, Guid idRispostaGuid)
        {
            return database.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid).FirstOrDefault();
        }
        public AuditDomandeRisposte GetAuditDomandaByIdDomanda(int idAudit, int idDomanda)
        {
            return database.Table<AuditDomandeRisposte>().Where(w => w.IdAudit == idAudit && w.IdDomanda == idDomanda).FirstOrDefault();
        }
        #endregion

        #region [Dettagli]
        /// <summary>
        /// Counts the active details of the whole audit as a SQL count, without loading the rows.
        /// </summary>
        public int ContaDettagliAudit(int idAudit)
        {
            return database.Table<AuditRisposteDettaglio>().Where(w => w.IdAudit == idAudit && w.Attivo == true).Count();
        }

        /// <summary>
        /// Counts the entries that GetListRisposteDettaglio returns for the audit, checklist and
        /// category.
        /// </summary>
        public int ContaDettagliAuditCategoria(int idAudit, int idChecklist, int idCategoria)
        {
            return GetListRisposteDettaglio(idAudit, idChecklist, idCategoria).Count();
        }

        /// <summary>
        /// Total attachments of the audit across three tables: answer attachments, grid attachments
        /// and examined documents, each counting only active rows. Example: 2, 1 and 4 active rows
        /// give 7.
        /// </summary>
        public int ContaAllegatiAudit(int idAudit)
        {
            var totAllegatiRisposta = database.Table<AuditAllegatiRisposta>().Where(w => w.IdAudit == idAudit && w.Attivo == true).Count();
            var totAllegatiGriglia = database.Table<AuditGrigliaAllegati>().Where(w => w.IdAudit == idAudit && w.Attivo == true).Count();
            var totAllegatiDocumentiEsaminati = database.Table<AuditDocumentiEsaminati>().Where(w => w.IdAudit == idAudit && w.Attivo == true).Count();
            return totAllegatiRisposta + totAllegatiGriglia + totAllegatiDocumentiEsaminati;
        }
        /// <summary>
        /// Active details of one answer, matched by audit and answer id.
        /// </summary>
        public int ContaDettagliDomanda(int idAudit, Guid idRispostaGuid)
        {
            return database.Table<AuditRisposteDettaglio>().Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid && w.Attivo == true).Count();
        }

        #endregion
        #endregion
        #endregion
    }
}
