/*
 * Reads and writes the audit tables of the local SQLite database, using a synchronous connection
 * (`database`) and an asynchronous one (`databaseAsync`). Most Update methods follow one pattern:
 * load the stored row by its key, copy the caller's values onto it, write it back, and return the
 * number of rows changed, or 0 when no stored row matches. Updates to answers and answer details
 * can also clear dependent items through ResetItemsDomanda or ResetItemsDettaglio, and that count
 * is added to the result. Signature rows are never deleted here; they are switched valid or
 * invalid and flagged for synchronisation again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Models.Tables;
using SQLite;

namespace AuditManager.Data
{
    public partial class SQLiteDatabase
    {
        /// <summary>
        /// Returns the grid attachment row for the given audit and table guid, or null when none
        /// matches; if several match, the first one found is returned.
        /// </summary>
        public AuditGrigliaAllegati GetAuditGrigliaAllegatiFromIdTabella(int idAudit, System.Guid idTabella)
        {
            return database.Table<AuditGrigliaAllegati>().Where(w => w.IdAudit == idAudit && w.IdTabella == idTabella).FirstOrDefault();
        }

        /// <summary>
        /// Looks up a signature by audit id plus signature guid rather than by PKID, so the same
        /// signature guid under another audit is not returned; returns null when absent.
        /// </summary>
        public AuditRisposteFirme GetAuditRisposteFirmeFromIdRispostaFirma(int idAudit, System.Guid idRispostaFirma)
        {
            return database.Table<AuditRisposteFirme>().Where(w => w.IdAudit == idAudit && w.IdRispostaFirma == idRispostaFirma).FirstOrDefault();
        }

        /// <summary>
        /// Returns the active evidence for one answer, limited to one answer detail when
        /// idRispostaDettaglioGuid is given, or to evidence tied to no detail when it is null, and
        /// sorted by attachment date.
        /// </summary>
        public List<AuditEvidenze> GetListAuditEvidenze(int idAudit, System.Guid idRispostaGuid, System.Guid? idRispostaDettaglioGuid = null)
        {
            // The query runs in the database and filters by audit, answer guid and active flag;
            // the detail filtering below runs in memory on this list.
            var list = database.Table<AuditEvidenze>().Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid && w.Attivo == true).ToList();
            // A null detail guid means "evidence on the answer itself", not "any detail", so the
            // two branches return disjoint sets for the same answer.
            if (idRispostaDettaglioGuid.HasValue)
            {
                list = list.Where(w => w.IdRispostaDettaglioGuid == idRispostaDettaglioGuid).ToList();
                //per ogni evidenza recupero il colore associato al proprio stato
                foreach (AuditEvidenze ev in list)
                {
                    if (ev.IdRispostaDettaglioGuid.HasValue)
                    {
                        // The status colour is not stored with the evidence; it is copied from the
                        // non-conformity status row on each read, and only in the detail branch,
                        // so answer-level evidence keeps whatever colour value was loaded with it.
                        ev.ColoreStatoNcCreazione = GetStatoNc(ev.IdStatoNcCreazione).ColoreStatoNC;
                    }
                }
            }
            else
            {
                // Keeps only evidence with no detail guid. For example, rows with details {null,
                // G1, null} give two rows here and one row when G1 is passed.
                list = list.Where(w => !w.IdRispostaDettaglioGuid.HasValue).ToList();
            }
            // Sorting by DataAllegato puts the oldest attachment first; the sort is done in memory
            // after filtering.
            return list.OrderBy(o => o.DataAllegato).ToList();
        }

        /// <summary>
        /// Copies every listed column from the passed audit onto the stored row found by IdAudit,
        /// and returns the row count from UpdateAsync, or 0 when the audit is not stored.
        /// </summary>
        public async Task<int> UpdateAudit(Audit audit)
        {
            // The stored row is loaded first, so a column not assigned below keeps its stored
            // value instead of being overwritten by the passed object's value.
            Audit a = await GetAuditAsync(audit.IdAudit);
            int result = 0;
            if (a != null)
            {
                // Every assignment copies values as given, including nulls and defaults, so a
                // caller that passes a partly filled Audit clears those columns.
                a.CodAudit = audit.CodAudit;
                a.DescAudit = audit.DescAudit;
                a.DescAudit2 = audit.DescAudit2;
                a.ColoreTipoAudit = audit.ColoreTipoAudit;
                a.DataInizioAudit = audit.DataInizioAudit;
                a.DataFineAudit = audit.DataFineAudit;
                a.OraInizio = audit.OraInizio;
                a.OraFine = audit.OraFine;
                a.IdStato = audit.IdStato;
                a.IdSoggetto = audit.IdSoggetto;
                a.DesSoggetto = audit.DesSoggetto;
                a.Immagine = audit.Immagine;
                a.ImmagineScaricata = audit.ImmagineScaricata;
                a.Etichetta1 = audit.Etichetta1;
                a.ValEtichetta1 = audit.ValEtichetta1;
                a.Etichetta2 = audit.Etichetta2;
                a.ValEtichetta2 = audit.ValEtichetta2;
                a.Etichetta3 = audit.Etichetta3;
                a.ValEtichetta3 = audit.ValEtichetta3;
                a.Etichetta4 = audit.Etichetta4;
                a.ValEtichetta4 = audit.ValEtichetta4;
                a.Etichetta5 = audit.Etichetta5;
                a.ValEtichetta5 = audit.ValEtichetta5;
                a.Etichetta6 = audit.Etichetta6;
                a.ValEtichetta6 = audit.ValEtichetta6;
                a.Etichetta7 = audit.Etichetta7;
                a.ValEtichetta7 = audit.ValEtichetta7;
                a.Etichetta8 = audit.Etichetta8;
                a.ValEtichetta8 = audit.ValEtichetta8;
                a.Etichetta9 = audit.Etichetta9;
                a.ValEtichetta9 = audit.ValEtichetta9;
                a.Etichetta10 = audit.Etichetta10;
                a.ValEtichetta10 = audit.ValEtichetta10;
                a.Etichetta11 = audit.Etichetta11;
                a.ValEtichetta11 = audit.ValEtichetta11;
                a.Etichetta12 = audit.Etichetta12;
                a.ValEtichetta12 = audit.ValEtichetta12;
                a.Etichetta13 = audit.Etichetta13;
                a.ValEtichetta13 = audit.ValEtichetta13;
                a.Etichetta14 = audit.Etichetta14;
                a.ValEtichetta14 = audit.ValEtichetta14;
                a.Etichetta15 = audit.Etichetta15;
                a.ValEtichetta15 = audit.ValEtichetta15;
                a.Etichetta16 = audit.Etichetta16;
                a.ValEtichetta16 = audit.ValEtichetta16;
                a.Etichetta17 = audit.Etichetta17;
                a.ValEtichetta17 = audit.ValEtichetta17;
                a.MailAudit = audit.MailAudit;
                a.DataProgress = audit.DataProgress;
                a.DataModifica = audit.DataModifica;
                a.SogliaSx = audit.SogliaSx;
                a.SogliaDx = audit.SogliaDx;
                a.SogliaPrua = audit.SogliaPrua;
                a.SogliaPoppa = audit.SogliaPoppa;
                a.MacroNote1 = audit.MacroNote1;
                a.AttributoNote1 = audit.AttributoNote1;
                a.MacroNote2 = audit.MacroNote2;
                a.AttributoNote2 = audit.AttributoNote2;
                a.MacroNote3 = audit.MacroNote3;
                a.AttributoNote3 = audit.AttributoNote3;
                a.MacroNote4 = audit.MacroNote4;
                a.AttributoNote4 = audit.AttributoNote4;
                a.MacroNote5 = audit.MacroNote5;
                a.AttributoNote5 = audit.AttributoNote5;
                a.MacroNote6 = audit.MacroNote6;
                a.AttributoNote6 = audit.AttributoNote6;
                a.MacroNote7 = audit.MacroNote7;
                a.AttributoNote7 = audit.AttributoNote7;
                a.MacroNote8 = audit.MacroNote8;
                a.AttributoNote8 = audit.AttributoNote8;
                a.MacroNote9 = audit.MacroNote9;
                a.AttributoNote9 = audit.AttributoNote9;
                a.MacroNote10 = audit.MacroNote10;
                a.AttributoNote10 = audit.AttributoNote10;
                a.MacroNote11 = audit.MacroNote11;
                a.AttributoNote11 = audit.AttributoNote11;
                a.MacroNote12 = audit.MacroNote12;
                a.AttributoNote12 = audit.AttributoNote12;
                // App-creation, duplication, removal and sync flags are copied like any other
                // field; this method does not set dates or flags itself.
                a.CreatoInApp = audit.CreatoInApp;
                a.DataCreatoInApp = audit.DataCreatoInApp;
                a.IdAuditApp = audit.IdAuditApp;
                a.NrFirme = audit.NrFirme;
                a.PlaceholderFirme = audit.PlaceholderFirme;
                a.BloccoApp1 = audit.BloccoApp1;
                a.BloccoApp2 = audit.BloccoApp2;
                a.BloccoApp3 = audit.BloccoApp3;
                a.FiltroSoggetto = audit.FiltroSoggetto;
                a.IconaTipoAudit = audit.IconaTipoAudit;
                a.FirmaAudit = audit.FirmaAudit;
                a.IdEsito = audit.IdEsito;
                a.InviaMail = audit.InviaMail;
                a.NuovoAudit = audit.NuovoAudit;
                a.DataNuovoAudit = audit.DataNuovoAudit;
                a.DuplicaRisposte = audit.DuplicaRisposte;
                a.DuplicaAllegati = audit.DuplicaAllegati;
                a.NuovaDescrizione = audit.NuovaDescrizione;
                a.IdNuovoMotivo = audit.IdNuovoMotivo;
                a.RimuoviDaApp = audit.RimuoviDaApp;
                a.DataRimuoviDaApp = audit.DataRimuoviDaApp;
                a.FileCancellati = audit.FileCancellati;
                a.DataCompletamento = audit.DataCompletamento;
                a.Sincronizzato = audit.Sincronizzato;
                a.DataSincronizzato = audit.DataSincronizzato;
                a.DataCancellazione = audit.DataCancellazione;
                a.Attivo = audit.Attivo;

                // IdAudit is not reassigned, so the update targets the same row that was loaded.
                result = await databaseAsync.UpdateAsync(a);
            }

            return result;
        }

        /// <summary>
        /// Soft-deletes an audit: the row stays in the table, marked inactive with a deletion time,
        /// and the result is 1 when updated or 0 when the audit is not found.
        /// </summary>
        public async Task<int> DisassociaAudit(int idAudit)
        {
            Audit a = await GetAuditAsync(idAudit);
            int result = 0;
            if (a != null)
            {
                a.Attivo = false;
                // DateTime.Now is the device's local time, not UTC.
                a.DataCancellazione = System.DateTime.Now;
                result = await databaseAsync.UpdateAsync(a);
            }

            return result;
        }

        /// <summary>
        /// Finds the stored subject by PKID and overwrites its columns, returning 0 when no row has
        /// that PKID.
        /// </summary>
        public async Task<int> UpdateAuditSoggetti(AuditSoggetti auditSoggetto)
        {
            AuditSoggetti a = await GetAuditSoggetti(auditSoggetto.PKID);
            int result = 0;
            if (a != null)
            {
                // IdAudit is copied too, so passing a different audit id moves this subject row to
                // that audit.
                a.IdAudit = auditSoggetto.IdAudit;
                a.IdSoggetto = auditSoggetto.IdSoggetto;
                a.DescSoggetto = auditSoggetto.DescSoggetto;
                a.IdTipoSoggetto = auditSoggetto.IdTipoSoggetto;
                a.Matricola = auditSoggetto.Matricola;
                a.Localita = auditSoggetto.Localita;
                a.Email = auditSoggetto.Email;
                a.Telefono = auditSoggetto.Telefono;
                a.Cellulare = auditSoggetto.Cellulare;
                a.Note = auditSoggetto.Note;
                a.Divisione = auditSoggetto.Divisione;
                a.AttributoSoggetto1 = auditSoggetto.AttributoSoggetto1;
                a.AttributoSoggetto2 = auditSoggetto.AttributoSoggetto2;
                a.AttributoSoggetto3 = auditSoggetto.AttributoSoggetto3;
                a.AttributoSoggetto4 = auditSoggetto.AttributoSoggetto4;
                a.Immagine = auditSoggetto.Immagine;
                a.ImmagineScaricata = auditSoggetto.ImmagineScaricata;
                a.IdProdotto = auditSoggetto.IdProdotto;
                a.CodProdotto = auditSoggetto.CodProdotto;
                a.Filtro = auditSoggetto.Filtro;

                result = await databaseAsync.UpdateAsync(a);
            }

            return result;
        }

        /// <summary>
        /// Same load-copy-update pattern keyed on PKID; IdAudit and IdTipoAudit are overwritten
        /// along with the descriptive columns.
        /// </summary>
        public async Task<int> UpdateAuditCategoria(AuditCategorie auditCategoria)
        {
            AuditCategorie a = await GetAuditCategoria(auditCategoria.PKID);
            int result = 0;
            if (a != null)
            {
                a.IdAudit = auditCategoria.IdAudit;
                a.IdCategoria = auditCategoria.IdCategoria;
                a.CodCategoria = auditCategoria.CodCategoria;
                a.DescCategoria = auditCategoria.DescCategoria;
                a.Immagine = auditCategoria.Immagine;
                a.ImmagineScaricata = auditCategoria.ImmagineScaricata;
                a.Readonly = auditCategoria.Readonly;
                a.IdTipoAudit = auditCategoria.IdTipoAudit;

                result = await databaseAsync.UpdateAsync(a);
            }

            return result;
        }

        /// <summary>
        /// Same load-copy-update pattern keyed on PKID; returns 0 when the checklist row is not
        /// stored.
        /// </summary>
        public async Task<int> UpdateAuditChecklist(AuditChecklist auditChecklist)
        {
            AuditChecklist a = await GetAuditChecklist(auditChecklist.PKID);
            int result = 0;
            if (a != null)
            {
                a.IdAudit = auditChecklist.IdAudit;
                a.IdCheckList = auditChecklist.IdCheckList;
                a.CodCheckList = auditChecklist.CodCheckList;
                a.DescChecklist = auditChecklist.DescChecklist;
                a.DescChecklist2 = auditChecklist.DescChecklist2;
                a.Immagine = auditChecklist.Immagine;
                a.ImmagineScaricata = auditChecklist.ImmagineScaricata;
                a.IdTipoAudit = auditChecklist.IdTipoAudit;

                result = await databaseAsync.UpdateAsync(a);
            }

            return result;
        }

        /// <summary>
        /// Same load-copy-update pattern keyed on PKID, including the user's signature and theme
        /// columns.
        /// </summary>
        public async Task<int> UpdateAuditUtenti(AuditUtenti auditUtenti)
        {
            AuditUtenti a = await GetAuditUtenti(auditUtenti.PKID);
            int result = 0;
            if (a != null)
            {
                a.IdAudit = auditUtenti.IdAudit;
                a.IdUtente = auditUtenti.IdUtente;
                a.Nome = auditUtenti.Nome;
                a.Cognome = auditUtenti.Cognome;
                a.UserCode = auditUtenti.UserCode;
                a.Email = auditUtenti.Email;
                a.Telefono = auditUtenti.Telefono;
                a.Cellulare = auditUtenti.Cellulare;
                a.Immagine = auditUtenti.Immagine;
                a.ImmagineScaricata = auditUtenti.ImmagineScaricata;
                a.Firma = auditUtenti.Firma;
                a.FirmaScaricata = auditUtenti.FirmaScaricata;
                a.EnumTema = auditUtenti.EnumTema;

                result = await databaseAsync.UpdateAsync(a);
            }

            return result;
        }

        /// <summary>
        /// Same load-copy-update pattern keyed on PKID; returns 0 when the person row is not
        /// stored.
        /// </summary>
        public async Task<int> UpdateAuditPersone(AuditPersone auditPersone)
        {
            AuditPersone a = await GetAuditPersona(auditPersone.PKID);
            int result = 0;
            if (a != null)
            {
                a.IdPersona = auditPersone.IdPersona;
                a.IdAudit = auditPersone.IdAudit;
                a.Nome = auditPersone.Nome;
                a.Cognome = auditPersone.Cognome;
                a.Telefono = auditPersone.Telefono;
                a.Mail = auditPersone.Mail;
                a.Immagine = auditPersone.Immagine;
                a.ImmagineScaricata = auditPersone.ImmagineScaricata;
                a.Firma = auditPersone.Firma;
                a.FirmaScaricata = auditPersone.FirmaScaricata;
                a.Messaggio = auditPersone.Messaggio;
                result = await databaseAsync.UpdateAsync(a);
            }

            return result;
        }

        /// <summary>
        /// Copies the attachment columns, including Attivo and DataCancellazione, onto the stored
        /// row; deactivating an attachment here does not touch other tables.
        /// </summary>
        public async Task<int> UpdateAuditAllegato(AuditAllegati auditAllegati)
        {
            // The lookup runs on the synchronous connection even though the write below is
            // asynchronous.
            AuditAllegati a = GetAuditAllegati(auditAllegati.PKID);
            int result = 0;
            if (a != null)
            {
                a.Attivo = auditAllegati.Attivo;
                a.DataCancellazione = auditAllegati.DataCancellazione;
                a.DataCreazione = auditAllegati.DataCreazione;
                a.DataSincronizzato = auditAllegati.DataSincronizzato;
                a.DisponibileOffline = auditAllegati.DisponibileOffline;
                a.Icona = auditAllegati.Icona;
                a.IconaVisibile = auditAllegati.IconaVisibile;
                a.IdAudit = auditAllegati.IdAudit;
                a.IdAuditAllegati = auditAllegati.IdAuditAllegati;
                a.NomeAllegato = auditAllegati.NomeAllegato;
                a.Ordine = auditAllegati.Ordine;
                a.PathAllegato = auditAllegati.PathAllegato;
                a.Scaricato = auditAllegati.Scaricato;
                a.Supporto = auditAllegati.Supporto;
                a.TipoDocumento = auditAllegati.TipoDocumento;

                result = await databaseAsync.UpdateAsync(a);
            }

            return result;
        }

        /// <summary>
        /// Updates an answer and, when the written row is inactive, clears the items that depend on
        /// it; updateSyncFields is passed to UpdateFieldsDomanda to decide whether sync columns are
        /// copied as well.
        /// </summary>
        public async Task<int> UpdateAuditDomandeRisposteAsync(AuditDomandeRisposte auditDomandeRisposte, bool updateSyncFields = true)
        {
            AuditDomandeRisposte adr = await GetAuditDomandaAsync(auditDomandeRisposte.PKID);
            int result = 0;
            if (adr != null)
            {
                // The stored row and the incoming values are merged by UpdateFieldsDomanda, so the
                // columns copied are the ones it chooses.
                adr = UpdateFieldsDomanda(adr, auditDomandeRisposte, updateSyncFields);
                result = await databaseAsync.UpdateAsync(adr);

                //se è stato cancellato devo cancellare a cascata anche i figli collegati ad esso!
                if (!adr.Attivo && result > 0)
                {
                    // The cascade runs only if the answer ended inactive and the update changed a
                    // row. For example, 1 updated answer plus 3 reset items returns 4.
                    // ResetItemsDomanda runs on the synchronous connection.
                    result += ResetItemsDomanda(adr.IdAudit, adr.IdRispostaGuid);
                }
            }
            return result;
        }

        /// <summary>
        /// Synchronous twin of UpdateAuditDomandeRisposteAsync with the same merge, cascade rule
        /// and summed count; both should be changed together.
        /// </summary>
        public int UpdateAuditDomandeRisposte(AuditDomandeRisposte auditDomandeRisposte, bool updateSyncFields = true)
        {
            AuditDomandeRisposte adr = GetAuditDomanda(auditDomandeRisposte.PKID);
            int result = 0;
            if (adr != null)
            {
                adr = UpdateFieldsDomanda(adr, auditDomandeRisposte, updateSyncFields);
                result = database.Update(adr);

                //se è stato cancellato devo cancellare a cascata anche i figli collegati ad esso!
                if (!adr.Attivo && result > 0)
                {
                    result += ResetItemsDomanda(adr.IdAudit, adr.IdRispostaGuid);
                }
            }
            return result;
        }

        /// <summary>
        /// Updates an answer and always clears its dependent items, whether or not it is active,
        /// and always copies the sync fields.
        /// </summary>
        public async Task<int> UpdateAuditDomandeRisposteResetAsync(AuditDomandeRisposte auditDomandeRisposte)
        {
            AuditDomandeRisposte adr = await GetAuditDomandaAsync(auditDomandeRisposte.PKID);
            int result = 0;
            if (adr != null)
            {
                adr = UpdateFieldsDomanda(adr, auditDomandeRisposte, true);
                result = await databaseAsync.UpdateAsync(adr);

                // Unlike the non-reset update, this runs even when the update changed no row, so
                // the result can count reset items alone.
                result += ResetItemsDomanda(adr.IdAudit, adr.IdRispostaGuid);
            }

            return result;
        }

        /// <summary>
        /// Synchronous twin of UpdateAuditDomandeRisposteResetAsync with the same unconditional
        /// reset.
        /// </summary>
        public int UpdateAuditDomandeRisposteReset(AuditDomandeRisposte auditDomandeRisposte)
        {
            AuditDomandeRisposte adr = GetAuditDomanda(auditDomandeRisposte.PKID);
            int result = 0;
            if (adr != null)
            {
                adr = UpdateFieldsDomanda(adr, auditDomandeRisposte, true);
                result = database.Update(adr);

                result += ResetItemsDomanda(adr.IdAudit, adr.IdRispostaGuid);
            }

            return result;
        }

        /// <summary>
        /// Inserts a new answer row with no existence check; the result is the inserted-row count
        /// from SQLite-net.
        /// </summary>
        public async Task<int> InsertAuditDomandeRisposte(AuditDomandeRisposte domanda)
        {
            return await databaseAsync.InsertAsync(domanda);
        }

        /// <summary>
        /// Inserts a new answer attachment row as given and returns the inserted-row count.
        /// </summary>
        public async Task<int> InsertAuditAllegatoRisposta(AuditAllegatiRisposta auditAllegatiRisposta)
        {
            return await databaseAsync.InsertAsync(auditAllegatiRisposta);
        }

        /// <summary>
        /// Updates an answer attachment found by audit id and attachment guid, not by PKID; the
        /// sincronizzato flag is passed to UpdateFieldsAllegatiRisposta for the merge.
        /// </summary>
        public int UpdateAuditAllegatoRisposta(AuditAllegatiRisposta auditAllegatiRisposta, bool sincronizzato = false)
        {
            // Keying on IdAudit plus IdAllegatoGuid means the caller's PKID is not used to find
            // the row.
            AuditAllegatiRisposta alr = GetAuditAllegatiRispostaFromIdAllegato(auditAllegatiRisposta.IdAudit, auditAllegatiRisposta.IdAllegatoGuid);
            int result = 0;
            if (alr != null)
            {
                // The merged row keeps the stored primary key, so database.Update writes over the
                // row that was found.
                alr = UpdateFieldsAllegatiRisposta(alr, auditAllegatiRisposta, sincronizzato);
                result = database.Update(alr);
            }

            return result;
        }

        /// <summary>
        /// Inserts a new answer detail row and returns the inserted-row count.
        /// </summary>
        public async Task<int> InsertAuditRispostaDettaglio(AuditRisposteDettaglio auditRisposteDettaglio)
        {
            return await databaseAsync.InsertAsync(auditRisposteDettaglio);
        }

        /// <summary>
        /// Updates an answer detail by PKID and, when it ends inactive and a row was changed,
        /// clears the items tied to that detail; the counts are summed.
        /// </summary>
        public int UpdateAuditRispostaDettaglio(AuditRisposteDettaglio auditRisposteDettaglio)
        {
            AuditRisposteDettaglio ard = GetAuditRispostaDettaglio(auditRisposteDettaglio.PKID);
            int result = 0;
            if (ard != null)
            {
                ard = UpdateFieldsRispostaDettaglio(ard, auditRisposteDettaglio);
                result = database.Update(ard);

                //se è stato cancellato devo cancellare a cascata anche i figli collegati ad esso!
                if (!ard.Attivo && result > 0)
                {
                    // The reset is scoped by audit, answer guid and detail guid, so items of other
                    // details under the same answer are left as they are.
                    result += ResetItemsDettaglio(ard.IdAudit, ard.IdRispostaGuid, ard.IdRispostaDettaglioGuid);
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts one signature row and returns the inserted-row count.
        /// </summary>
        public async Task<int> InsertAuditRisposteFirme(AuditRisposteFirme auditRisposteFirme)
        {
            return await databaseAsync.InsertAsync(auditRisposteFirme);
        }

        /// <summary>
        /// Inserts all signatures with SQLite-net's InsertAllAsync and returns the total rows
        /// added; an empty list adds nothing.
        /// </summary>
        public async Task<int> InsertAuditRisposteFirmeList(List<AuditRisposteFirme> auditRisposteFirme)
        {
            return await databaseAsync.InsertAllAsync(auditRisposteFirme);
        }

        /// <summary>
        /// Switches every signature of one answer to the requested validity; only signatures whose
        /// IsValid differs from isEnabled are loaded, so rows already in that state are not written
        /// or re-flagged. Called without isEnabled, after an edit, it invalidates them.
        /// </summary>
        public async Task UpdateSignaturesAsync(System.Guid idRispostaGuid, bool isEnabled = false)
        {
            // For example, with three signatures of which two are valid, calling with isEnabled
            // false loads and updates only those two.
            List<AuditRisposteFirme> listFirme = await databaseAsync.Table<AuditRisposteFirme>()
                .Where(w => w.IdRispostaGuid == idRispostaGuid && w.IsValid != isEnabled)?
                .OrderByDescending(o => o.DataCreazione)?
                .ToListAsync();

            foreach (var item in listFirme)
            {
                // Disabling stamps the deletion time and enabling clears it, so DataCancellazione
                // is set exactly when the signature is invalid.
                item.IsValid = isEnabled;
                if (!isEnabled)
                {
                    item.DataCancellazione = System.DateTime.Now;
                }
                else
                {
                    item.DataCancellazione = null;
                }
                // Each changed signature is marked unsynchronised with no sync date, so it is sent
                // again on the next synchronisation.
                item.Sincronizzato = false;
                item.DataSincronizzato = null;
            }

            // One UpdateAllAsync call writes the whole list; with no matching signatures the list
            // is empty and nothing changes.
            await databaseAsync.UpdateAllAsync(listFirme);
        }

        /// <summary>
        /// Synchronous twin of UpdateSignaturesAsync with the same selection and field changes;
        /// both should be changed together.
        /// </summary>
        public void UpdateSignatures(System.Guid idRispostaGuid, bool isEnabled = false)
        {
            List<AuditRisposteFirme> listFirme = database.Table<AuditRisposteFirme>()
                .Where(w => w.IdRispostaGuid == idRispostaGuid && w.IsValid != isEnabled)?
                .OrderByDescending(o => o.DataCreazione)?
                .ToList();

            foreach (var item in listFirme)
            {
                item.IsValid = isEnabled;
                if (!isEnabled)
                {
                    item.DataCancellazione = System.DateTime.Now;
                }
                else
                {
                    item.DataCancellazione = null;
                }
                item.Sincronizzato = false;
                item.DataSincronizzato = null;
            }

            // Writes all changed signatures on the synchronous connection in one UpdateAll call.
            database.UpdateAll(listFirme);
        }
    }
}
