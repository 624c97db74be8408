/*
 * Merges a server sync payload into the local SQLite tables and supports the settings and
 * audit-list screens. InsertCatenaAuditProgress runs eight stages in a fixed order: audits,
 * answers, answer details, attachments, examined documents, evidence, grids and signatures. Each
 * stage counts the rows it writes and compares that count with the rows it handled, and a later
 * stage runs only if every earlier one matched. The parameter helpers read, insert or update
 * ParametriGlobali rows keyed by DescParametro. The audit queries return active audits, which
 * GetAuditFilteredAsync then narrows in memory using the type, subject and reason link tables.
 */
using AuditManager.Helpers;
using AuditManager.Models.Tables;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Models.Sync;

namespace AuditManager.Data
{
    public partial class SQLiteDatabase
    {
        #region InsertSync

        /// <summary>
        /// Returns 0 when no row was handled, 1 when every stage wrote as many rows as it handled,
        /// and -1 otherwise. When isLogin is false, CheckUnsynchronizedItems must return true
        /// first, or nothing is written and the result is 0. The other collections are read only
        /// when djl.Audit has at least one entry. Incoming objects may be changed: some get the
        /// PKID of the stored row they match.
        /// </summary>
        public async Task<int> InsertCatenaAuditProgress(TabellaAuditSyncJson djl, bool isLogin = false)
        {
            // Sum of the row counts returned by the writes in the current stage. It is reset to 0
            // before each stage.
            int retValue = 0;
            // Rows handled in the current stage. It is reset with retValue, so the two are
            // compared stage by stage.
            int contaRigheDaAggiornare = 0;
            // Rows handled across all stages. It is never reset, and it alone decides whether the
            // result is 0.
            int contaRigheTotaliDaAggiornare = 0;
            // Stays true only while each finished stage matched its count. The return value uses
            // it as the success flag.
            bool continua = true;
            // With no audits in the payload, none of the other collections are processed and the
            // method returns 0.
            if (djl.Audit.Count > 0)
            {

                try
                {
                    bool r = true;
                    if (!isLogin)
                    {
                        // During login this check is skipped and the payload is merged without it.
                        r = await CheckUnsynchronizedItems(djl.Audit);
                    }
                    if (r)
                    {
                        // Only audits already stored on the device are updated. An audit the
                        // device doesn't have is not inserted and is not counted.
                        foreach (var audit in djl.Audit)
                        {
                            // The lookup goes through App.Database, not this instance. The
                            // synchronous GetAudit reads the same table.
                            var a = App.Database.GetAudit(audit.IdAudit);

                            if (a != null)
                            {
                                // Only the state, outcome, signature, duplication, removal and
                                // completion fields come from the server. Every other column of
                                // the local audit keeps its value.
                                a.IdStato = audit.IdStato;
                                a.Sincronizzato = true;
                                a.DataSincronizzato = DateTime.Now;
                                a.FirmaAudit = audit.FirmaAudit;
                                a.IdEsito = audit.IdEsito;
                                a.InviaMail = audit.InviaMail;
                                a.NuovoAudit = audit.NuovoAudit;
                                a.DuplicaRisposte = audit.DuplicaRisposte;
                                a.DuplicaAllegati = audit.DuplicaAllegati;
                                a.IdNuovoMotivo = audit.IdNuovoMotivo;
                                a.RimuoviDaApp = audit.RimuoviDaApp;
                                a.DataRimuoviDaApp = audit.DataRimuoviDaApp;
                                a.FileCancellati = audit.FileCancellati;
                                a.DataCompletamento = audit.DataCompletamento;
                                // The counters go up before the write, so a write that returns 0
                                // creates a gap between the count and the result.
                                contaRigheDaAggiornare++;
                                contaRigheTotaliDaAggiornare++;
                                // Adds whatever UpdateAudit returns. The stage matches only if
                                // each call returns 1: for example, three audits whose updates
                                // return 1, 1 and 0 give 2 against 3, and the chain stops.
                                retValue += await App.Database.UpdateAudit(a);
                            }
                        }

                        // A stage with no rows gives 0 == 0 and counts as matched, so an empty
                        // collection never stops the chain.
                        if (retValue == contaRigheDaAggiornare)
                        {
                            continua = true;
                        }
                        else
                        {
                            continua = false;
                        }

                        if (continua)
                        {
                            // Answers stage. Answers are matched by audit id plus answer Guid.
                            retValue = 0;
                            contaRigheDaAggiornare = 0;
                            foreach (AuditDomandeRisposte risposta in djl.AuditDomandeRisposte)
                            {
                                AuditDomandeRisposte adr = App.Database.GetAuditDomandaByIdRisposta(risposta.IdAudit, risposta.IdRispostaGuid);
                                // A stored answer keeps its other columns and gets the server's
                                // text, dates, note and active flag. It is marked synchronized
                                // with the current time.
                                if (adr != null)
                                {
                                    adr.Risposta = risposta.Risposta;
                                    adr.DataRisposta = risposta.DataRisposta;
                                    adr.Note = risposta.Note;
                                    adr.Sincronizzato = true;
                                    adr.Attivo = risposta.Attivo;
                                    // Every answer that already exists locally loses its to-sign
                                    // flag when it is merged from the server.
                                    adr.DaFirmare = false;
                                    adr.DataCancellazione = risposta.DataCancellazione;
                                    adr.DataSincronizzato = DateTime.Now;
                                }
                                else
                                {
                                    // An answer the device doesn't have is written exactly as
                                    // received. Sincronizzato and DataSincronizzato are not set on
                                    // it here.
                                    adr = risposta;
                                }
                                contaRigheDaAggiornare++;
                                contaRigheTotaliDaAggiornare++;
                                // InsertOrReplaceAsync updates the existing row or inserts a new
                                // one, so the count matches whenever each call returns 1.
                                retValue += await databaseAsync.InsertOrReplaceAsync(adr);
                            }

                            if (retValue == contaRigheDaAggiornare)
                            {
                                continua = true;
                            }
                            else
                            {
                                continua = false;
                            }

                            if (continua)
                            {
                                // Answer details stage. Details are matched by audit id and detail
                                // Guid. An existing detail is updated in place and a missing one
                                // is built as a new row.
                                retValue = 0;
                                contaRigheDaAggiornare = 0;
                                foreach (AuditRisposteDettaglio riposteDettaglioSt in djl.AuditRisposteDettaglio)
                                {
                                    AuditRisposteDettaglio ard = App.Database.GetAuditRispostaDettaglioFromIdDettaglio(riposteDettaglioSt.IdAudit, riposteDettaglioSt.IdRispostaDettaglioGuid);

                                    // Here the counters go up before the branch, and both branches
                                    // must return 1 for the stage to match.
                                    contaRigheDaAggiornare++;
                                    contaRigheTotaliDaAggiornare++;
                                    if (ard != null)
                                    {
                                        // The update branch does not copy DataCreazione, the ids
                                        // or the five macro-attribute fields, so a stored detail
                                        // keeps its own values for those.
                                        ard.Attivo = riposteDettaglioSt.Attivo;
                                        ard.CoordinataX = riposteDettaglioSt.CoordinataX;
                                        ard.CoordinataY = riposteDettaglioSt.CoordinataY;
                                        ard.DataCancellazione = riposteDettaglioSt.DataCancellazione;
                                        ard.DataModifica = riposteDettaglioSt.DataModifica;
                                        ard.DataPrevistaRisoluzione = riposteDettaglioSt.DataPrevistaRisoluzione;
                                        ard.DataRisposta = riposteDettaglioSt.DataRisposta;
                                        ard.DataSincronizzato = DateTime.Now;
                                        ard.IdAllegatoCommento = riposteDettaglioSt.IdAllegatoCommento;
                                        ard.IdAllegatoPerAzione = riposteDettaglioSt.IdAllegatoPerAzione;
                                        ard.IdRisposteDettaglioAttributo1 = riposteDettaglioSt.IdRisposteDettaglioAttributo1;
                                        ard.IdRisposteDettaglioAttributo2 = riposteDettaglioSt.IdRisposteDettaglioAttributo2;
                                        ard.IdRisposteDettaglioAttributo3 = riposteDettaglioSt.IdRisposteDettaglioAttributo3;
                                        ard.IdRisposteDettaglioAttributo4 = riposteDettaglioSt.IdRisposteDettaglioAttributo4;
                                        ard.IdRisposteDettaglioAttributo5 = riposteDettaglioSt.IdRisposteDettaglioAttributo5;
                                        ard.IdStatoNC = riposteDettaglioSt.IdStatoNC;
                                        ard.IdUtenteModifica = riposteDettaglioSt.IdUtenteModifica;
                                        ard.IsMappata = riposteDettaglioSt.IsMappata;
                                        ard.NcMultipla = riposteDettaglioSt.NcMultipla;
                                        ard.NomeMappa = riposteDettaglioSt.NomeMappa;
                                        ard.Nota = riposteDettaglioSt.Nota;
                                        ard.Sincronizzato = true;
                                        ard.Testo = riposteDettaglioSt.Testo;
                                        ard.TypeRP = riposteDettaglioSt.TypeRP;
                                        ard.PKIDBackEnd = riposteDettaglioSt.PKIDBackEnd;
                                        ard.PKIDOrigine = riposteDettaglioSt.PKIDOrigine;

                                        // UpdateAsync returns the number of rows it changed. A
                                        // detail whose row no longer exists makes the stage fail.
                                        retValue += await databaseAsync.UpdateAsync(ard);
                                    }
                                    else
                                    {
                                        // A new detail gets every field from the server, including
                                        // its Guids, creation date and macro attributes. It is
                                        // marked synchronized with the current time.
                                        ard = new AuditRisposteDettaglio
                                        {
                                            Attivo = riposteDettaglioSt.Attivo,
                                            CoordinataX = riposteDettaglioSt.CoordinataX,
                                            CoordinataY = riposteDettaglioSt.CoordinataY,
                                            DataCancellazione = riposteDettaglioSt.DataCancellazione,
                                            DataCreazione = riposteDettaglioSt.DataCreazione,
                                            DataModifica = riposteDettaglioSt.DataModifica,
                                            DataPrevistaRisoluzione = riposteDettaglioSt.DataPrevistaRisoluzione,
                                            DataRisposta = riposteDettaglioSt.DataRisposta,
                                            DataSincronizzato = DateTime.Now,
                                            IdAllegatoCommento = riposteDettaglioSt.IdAllegatoCommento,
                                            IdAllegatoPerAzione = riposteDettaglioSt.IdAllegatoPerAzione,
                                            IdAudit = riposteDettaglioSt.IdAudit,
                                            IdRispostaDettaglio = riposteDettaglioSt.IdRispostaDettaglio,
                                            IdRispostaDettaglioGuid = riposteDettaglioSt.IdRispostaDettaglioGuid,
                                            IdRispostaGuid = riposteDettaglioSt.IdRispostaGuid,
                                            IdRisposteDettaglioAttributo1 = riposteDettaglioSt.IdRisposteDettaglioAttributo1,
                                            IdRisposteDettaglioAttributo2 = riposteDettaglioSt.IdRisposteDettaglioAttributo2,
                                            IdRisposteDettaglioAttributo3 = riposteDettaglioSt.IdRisposteDettaglioAttributo3,
                                            IdRisposteDettaglioAttributo4 = riposteDettaglioSt.IdRisposteDettaglioAttributo4,
                                            IdRisposteDettaglioAttributo5 = riposteDettaglioSt.IdRisposteDettaglioAttributo5,
                                            IdRisposteDettaglioMacroAttributo1 = riposteDettaglioSt.IdRisposteDettaglioMacroAttributo1,
                                            IdRisposteDettaglioMacroAttributo2 = riposteDettaglioSt.IdRisposteDettaglioMacroAttributo2,
                                            IdRisposteDettaglioMacroAttributo3 = riposteDettaglioSt.IdRisposteDettaglioMacroAttributo3,
                                            IdRisposteDettaglioMacroAttributo4 = riposteDettaglioSt.IdRisposteDettaglioMacroAttributo4,
                                            IdRisposteDettaglioMacroAttributo5 = riposteDettaglioSt.IdRisposteDettaglioMacroAttributo5,
                                            IdStatoNC = riposteDettaglioSt.IdStatoNC,
                                            IdUtenteModifica = riposteDettaglioSt.IdUtenteModifica,
                                            IsMappata = riposteDettaglioSt.IsMappata,
                                            NcMultipla = riposteDettaglioSt.NcMultipla,
                                            NomeMappa = riposteDettaglioSt.NomeMappa,
                                            Nota = riposteDettaglioSt.Nota,
                                            Sincronizzato = true,
                                            Testo = riposteDettaglioSt.Testo,
                                            TypeRP = riposteDettaglioSt.TypeRP,
                                            PKIDBackEnd = riposteDettaglioSt.PKIDBackEnd,
                                            PKIDOrigine = riposteDettaglioSt.PKIDOrigine
                                        };

                                        // InsertAsync returns 1 per row inserted. If the insert
                                        // throws, for example on a unique-key clash, control goes
                                        // to the catch below.
                                        retValue += await databaseAsync.InsertAsync(ard);
                                    }


                                }

                                if (retValue == contaRigheDaAggiornare)
                                {
                                    continua = true;
                                }
                                else
                                {
                                    continua = false;
                                }

                                if (continua)
                                {
                                    // Attachments stage. Attachments are matched by audit id and
                                    // attachment Guid.
                                    retValue = 0;
                                    contaRigheDaAggiornare = 0;
                                    foreach (AuditAllegatiRisposta a in djl.AuditAllegatiRisposta)
                                    {
                                        AuditAllegatiRisposta aar = App.Database.GetAuditAllegatiRispostaFromIdAllegato(a.IdAudit, a.IdAllegatoGuid);
                                        contaRigheDaAggiornare++;
                                        contaRigheTotaliDaAggiornare++;
                                        if (aar != null)
                                        {
                                            // An existing attachment gets only its active flag,
                                            // its dates and the sync flags. Its name, path, type
                                            // and links to answers stay as stored.
                                            aar.Attivo = a.Attivo;
                                            aar.DataAllegato = a.DataAllegato;
                                            aar.DataCancellazione = a.DataCancellazione;
                                            aar.DataModifica = a.DataModifica;
                                            aar.DataSincronizzato = DateTime.Now;
                                            aar.Sincronizzato = true;

                                            retValue += await databaseAsync.UpdateAsync(aar);
                                        }
                                        else
                                        {
                                            // A new attachment copies every identifying field from
                                            // the server and starts with Scaricato set to false.
                                            aar = new AuditAllegatiRisposta
                                            {
                                                Attivo = a.Attivo,
                                                DataAllegato = a.DataAllegato,
                                                DataCancellazione = a.DataCancellazione,
                                                DataCreazione = a.DataCreazione,
                                                DataModifica = a.DataModifica,
                                                DataSincronizzato = DateTime.Now,
                                                IdAllegato = a.IdAllegato,
                                                IdAllegatoBackend = a.IdAllegatoBackend,
                                                IdAllegatoDupl = a.IdAllegatoDupl,
                                                IdAllegatoGuid = a.IdAllegatoGuid,
                                                IdAudit = a.IdAudit,
                                                IdRispostaDettaglio = a.IdRispostaDettaglio,
                                                IdRispostaDettaglioGuid = a.IdRispostaDettaglioGuid,
                                                IdRispostaGuid = a.IdRispostaGuid,
                                                IdStatoNcCreazione = a.IdStatoNcCreazione,
                                                NomeAllegato = a.NomeAllegato,
                                                PathAllegato = a.PathAllegato,
                                                Sincronizzato = true,
                                                TipoAllegato = a.TipoAllegato,
                                                Scaricato = false
                                            };

                                            retValue += await databaseAsync.InsertAsync(aar);
                                        }
                                    }

                                    if (retValue == contaRigheDaAggiornare)
                                    {
                                        continua = true;
                                    }
                                    else
                                    {
                                        continua = false;
                                    }

                                    if (continua)
                                    {
                                        // Examined documents stage. Documents are matched by audit
                                        // id and IdDocumentoEsaminato rather than by Guid.
                                        retValue = 0;
                                        contaRigheDaAggiornare = 0;
                                        foreach (AuditDocumentiEsaminati d in djl.AuditDocumentiEsaminati)
                                        {
                                            AuditDocumentiEsaminati ade = App.Database.GetAuditDocumentiEsaminatiFromIdDocumentoEsaminato(d.IdAudit, d.IdDocumentoEsaminato);
                                            if (ade != null)
                                            {
                                                // Gives the incoming object the stored row's PKID.
                                                // InsertOrReplaceAsync matches on the table's
                                                // primary key, so if PKID is that key, the stored
                                                // row is replaced instead of a second one being
                                                // added.
                                                d.PKID = ade.PKID;
                                            }

                                            contaRigheDaAggiornare++;
                                            contaRigheTotaliDaAggiornare++;
                                            // The server object is written whole, so every column
                                            // of a matched document is overwritten with the
                                            // incoming values.
                                            retValue += await databaseAsync.InsertOrReplaceAsync(d);
                                        }

                                        if (retValue == contaRigheDaAggiornare)
                                        {
                                            continua = true;
                                        }
                                        else
                                        {
                                            continua = false;
                                        }

                                        if (continua)
                                        {
                                            // Evidence stage. It uses the same PKID-copy and
                                            // InsertOrReplace pattern as documents, matched by
                                            // audit id and IdEvidenza.
                                            retValue = 0;
                                            contaRigheDaAggiornare = 0;

                                            foreach (AuditEvidenze e in djl.AuditEvidenze)
                                            {
                                                AuditEvidenze ae = App.Database.GetAuditEvidenzeFromIdEvidenza(e.IdAudit, e.IdEvidenza);
                                                if (ae != null)
                                                {
                                                    e.PKID = ae.PKID;
                                                }

                                                contaRigheDaAggiornare++;
                                                contaRigheTotaliDaAggiornare++;
                                                retValue += await databaseAsync.InsertOrReplaceAsync(e);
                                            }

                                            if (retValue == contaRigheDaAggiornare)
                                            {
                                                continua = true;
                                            }
                                            else
                                            {
                                                continua = false;
                                            }

                                            if (continua)
                                            {
                                                // Grid attachments stage. Rows are matched by audit
                                                // id and IdTabella and written whole with
                                                // InsertOrReplaceAsync.
                                                retValue = 0;
                                                contaRigheDaAggiornare = 0;
                                                foreach (AuditGrigliaAllegati g in djl.AuditGrigliaAllegati)
                                                {
                                                    AuditGrigliaAllegati aga = App.Database.GetAuditGrigliaAllegatiFromIdTabella(g.IdAudit, g.IdTabella);
                                                    if (aga != null)
                                                    {
                                                        g.PKID = aga.PKID;
                                                    }

                                                    contaRigheDaAggiornare++;
                                                    contaRigheTotaliDaAggiornare++;
                                                    retValue += await databaseAsync.InsertOrReplaceAsync(g);
                                                }

                                                if (retValue == contaRigheDaAggiornare)
                                                {
                                                    continua = true;
                                                }
                                                else
                                                {
                                                    continua = false;
                                                }



                                                if (continua)
                                                {
                                                    // Signatures stage, the last in the chain. Rows are
                                                    // matched by audit id and IdRispostaFirma.
                                                    retValue = 0;
                                                    contaRigheDaAggiornare = 0;
                                                    foreach (AuditRisposteFirme f in djl.AuditRisposteFirme)
                                                    {
                                                        // The brace block below only groups statements.
                                                        // Every signature is counted and written whether or
                                                        // not a stored row was found.
                                                        AuditRisposteFirme arf = App.Database.GetAuditRisposteFirmeFromIdRispostaFirma(f.IdAudit, f.IdRispostaFirma);
                                                        {
                                                            if (arf != null)
                                                            {
                                                                f.PKID = arf.PKID;
                                                            }

                                                            contaRigheDaAggiornare++;
                                                            contaRigheTotaliDaAggiornare++;
                                                            retValue += await databaseAsync.InsertOrReplaceAsync(f);
                                                        }
                                                    }

                                                    // Only this final comparison decides success when
                                                    // every earlier stage matched. No counter is reset
                                                    // afterwards because nothing follows.
                                                    if (retValue == contaRigheDaAggiornare)
                                                    {
                                                        continua = true;
                                                    }
                                                    else
                                                    {
                                                        continua = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception in any stage or lookup ends the chain. Writes already done are
                    // not undone, because no transaction wraps them.
                    retValue = -1;
                    continua = false;
                    // The error is logged with true as the third argument, like
                    // InsertParametroAsync and unlike InsertLogAsync.
                    await FunctionsHelper.Log("InsertCatenaAuditProgress", ex.Message, true);
                }
            }

            // For example, 2 audits updated and then an exception in the answers stage give a
            // total of 2 with continua false, so the result is -1. An exception before anything is
            // counted still gives 0.
            return contaRigheTotaliDaAggiornare == 0 ? 0 : continua == true ? 1 : -1;
        }

        #endregion

        #region Log

        /// <summary>
        /// Metodo per inserimento log
        /// </summary>
        public async Task<bool> InsertLogAsync(Log log)
        {
            // Returns false instead of throwing when the insert fails. The failure is passed to
            // FunctionsHelper.Log with false as the third argument.
            try
            {
                await databaseAsync.InsertAsync(log);
                return true;
            }
            catch (Exception ex)
            {
                await FunctionsHelper.Log(nameof(InsertLogAsync), ex.Message, false);
            }

            return false;
        }
        #endregion

        #region ParametriGlobali
        /// <summary>
        /// Metodo per inserimento parametro
        /// </summary>
        public async Task<bool> InsertParametroAsync(ParametriGlobali parametro)
        {
            try
            {
                // A plain insert, so the caller must ensure no row with the same key already
                // exists. UpdateParametroAsync calls this only when no row matches the
                // description.
                await databaseAsync.InsertAsync(parametro);
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false. UpdateParametroAsync ignores that
                // result.
                await FunctionsHelper.Log(nameof(InsertParametroAsync), ex.Message, true);
            }

            return false;
        }

        /// <summary>
        /// Metodo per restituire valore del parametro
        /// </summary>
        public async Task<ParametriGlobali> GetParametroGlobaleAsync(string parametro)
        {
            // A null name returns null without querying. If several rows share a description, the
            // first one the query returns is used.
            return parametro == null ? null : await databaseAsync.Table<ParametriGlobali>().Where(w => w.DescParametro == parametro).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Metodo per restituire valore del parametro
        /// </summary>
        public ParametriGlobali GetParametroGlobale(string parametro)
        {
            // Synchronous twin of GetParametroGlobaleAsync with the same null and first-match
            // rules.
            return parametro == null ? null : database.Table<ParametriGlobali>().Where(w => w.DescParametro == parametro).FirstOrDefault();
        }

        /// <summary>
        /// Metodo per aggiornamento parametro
        /// </summary>
        public async Task UpdateParametroAsync<T>(int idParametro, string descParametro, object value)
        {
            // Finds the row by description only. idParametro is used only when a new row has to be
            // created.
            var lastValueAudit = await databaseAsync.Table<ParametriGlobali>().Where(x => x.DescParametro.Equals(descParametro)).FirstOrDefaultAsync();

            // A null value leaves the table untouched, even when no row exists yet.
            if (value != null)
            {
                /*
                * Se trovo il parametro aggiorno altrimenti inserisco nuovo
                */
                if (lastValueAudit != null)
                {
                    // T picks which value column is written. With any type other than int,
                    // decimal, string or DateTime, no value column changes, but the row is still
                    // updated or inserted.
                    if (typeof(T) == typeof(int))
                    {
                        // Unboxing needs value to be a boxed int. For example, a boxed long throws
                        // InvalidCastException, and this method does not catch it.
                        lastValueAudit.ValoreParametroInt = (int)value;
                    }

                    if (typeof(T) == typeof(decimal))
                    {
                        lastValueAudit.ValoreParametroFloat = Convert.ToDouble(value);
                    }

                    if (typeof(T) == typeof(string))
                    {
                        lastValueAudit.ValoreParametroString = value.ToString();
                    }

                    if (typeof(T) == typeof(DateTime))
                    {
                        // Like the int case, this cast needs value to be a boxed DateTime.
                        lastValueAudit.ValoreParametroDate = (DateTime)value;
                    }

                    // Updates the existing row. The other value columns keep whatever they held
                    // before.
                    await databaseAsync.UpdateAsync(lastValueAudit);
                }
                else
                {
                    // A new parameter row gets the given id and description, and then only the
                    // column chosen by T.
                    lastValueAudit = new ParametriGlobali
                    {
                        DescParametro = descParametro,
                        IdParametro = idParametro
                    };

                    if (typeof(T) == typeof(int))
                    {
                        lastValueAudit.ValoreParametroInt = (int)value;
                    }

                    if (typeof(T) == typeof(decimal))
                    {
                        lastValueAudit.ValoreParametroFloat = Convert.ToDouble(value);
                    }

                    if (typeof(T) == typeof(string))
                    {
                        lastValueAudit.ValoreParametroString = value.ToString();
                    }

                    if (typeof(T) == typeof(DateTime))
                    {
                        lastValueAudit.ValoreParametroDate = (DateTime)value;
                    }

                    // Insert failures are logged inside InsertParametroAsync and are not reported
                    // to the caller.
                    await InsertParametroAsync(lastValueAudit);
                }
            }
        }
        #endregion

        #region TabellaMaster

        /// <summary>
        /// Returns the first audit with the given id, or null when the device doesn't have it.
        /// </summary>
        public async Task<Models.Tables.Audit> GetAuditAsync(int idAudit)
        {
            return await databaseAsync.Table<Models.Tables.Audit>().Where(w => w.IdAudit == idAudit).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Synchronous lookup used by InsertCatenaAuditProgress to decide whether to update an
        /// audit.
        /// </summary>
        public Models.Tables.Audit GetAudit(int idAudit)
        {
            return database.Table<Models.Tables.Audit>().Where(w => w.IdAudit == idAudit).FirstOrDefault();
        }
        #endregion

        #region Controllo

        #region AuditMaster
        /// <summary>
        /// Returns only active audits, sorted by start date and then by description, which is the
        /// order GetAuditFilteredAsync keeps.
        /// </summary>
        public async Task<List<Models.Tables.Audit>> GetAudits()
        {
            return await databaseAsync.Table<Models.Tables.Audit>().Where(w => w.Attivo == true).OrderBy(o => o.DataInizioAudit).ThenBy(t => t.DescAudit).ToListAsync();
        }

        /// <summary>
        /// Each non-empty list narrows the result further, so the filters combine with AND, and an
        /// empty list skips that filter. Passing a null list throws at its Count check.
        /// </summary>
        public async Task<List<Models.Tables.Audit>> GetAuditFilteredAsync(List<TipiAudit> listaTipiAuditIn, List<AuditSoggetti> listaSoggetti, List<Motivazioni> listaMotivazioniIn)
        {
            // All active audits are loaded first, and every filter then runs in memory on that
            // list.
            var listaAudit = await GetAudits();

            if (listaTipiAuditIn.Count > 0)
            {
                // An audit is kept if any of its type links matches one of the chosen types. For
                // example, choosing types 1 and 2 keeps an audit linked only to type 2.
                var per = listaTipiAuditIn.Select(s => s.IdTipoAudit).ToArray();
                List<AuditTipiAudit> listaTipiAudit = await GetAuditTipiAudit(per);
                // Audits with no row in AuditTipiAudit are dropped whenever a type filter is set.
                listaAudit = listaAudit.Where(w => listaTipiAudit.Select(s => s.IdAudit).Contains(w.IdAudit)).ToList();
            }

            if (listaSoggetti.Count > 0)
            {
                // Subjects are compared through their Filtro value against the audit's own
                // FiltroSoggetto column, with no link table.
                var a = listaSoggetti.Select(s => s.Filtro).ToArray();
                listaAudit = listaAudit.Where(w => a.Contains(w.FiltroSoggetto)).ToList();
            }

            if (listaMotivazioniIn.Count > 0)
            {
                // Reasons work like types: the audit needs at least one AuditMotivi row with a
                // chosen IdMotivazione.
                var per = listaMotivazioniIn.Select(s => s.IdMotivazione).ToArray();
                List<AuditMotivi> listaMotivazioni = await GetAuditMotivi(per);
                listaAudit = listaAudit.Where(w => listaMotivazioni.Select(s => s.IdAudit).Contains(w.IdAudit)).ToList();
            }

            return listaAudit;
        }

        public async Task<List<AuditTipiAudit>> GetAuditTipiAudit(int[] idTipoAuditArr)
        {
            // Returns the link rows whose type is in the array, which may include several rows per
            // audit.
            return await databaseAsync.Table<AuditTipiAudit>().Where(w => idTipoAuditArr.Contains(w.IdTipoAudit)).ToListAsync();
        }

        /// <summary>
        /// Synchronous overload that takes one audit id and returns all the type links of that
        /// audit.
        /// </summary>
        public List<AuditTipiAudit> GetAuditTipiAudit(int idAudit)
        {
            return database.Table<AuditTipiAudit>().Where(w => w.IdAudit == idAudit).ToList();
        }

        /// <summary>
        /// Async version of the per-audit type lookup, with the same filter.
        /// </summary>
        public async Task<List<AuditTipiAudit>> GetAuditTipiAuditAsync(int idAudit)
        {
            return await databaseAsync.Table<AuditTipiAudit>().Where(w => w.IdAudit == idAudit).ToListAsync();
        }

        #endregion

        #region AuditMotivi
        public async Task<List<AuditMotivi>> GetAuditMotivi(int[] idMotivazioneArr)
        {
            // Returns the reason links whose IdMotivazione is in the array. GetAuditFilteredAsync
            // uses this to collect the matching audit ids.
            return await databaseAsync.Table<AuditMotivi>().Where(w => idMotivazioneArr.Contains(w.IdMotivazione)).ToListAsync();
        }

        /// <summary>
        /// Synchronous overload returning every reason link of one audit.
        /// </summary>
        public List<AuditMotivi> GetAuditMotivi(int idAudit)
        {
            return database.Table<AuditMotivi>().Where(w => w.IdAudit == idAudit).ToList();
        }

        #endregion

        #region AuditCategorie
        public async Task<AuditCategorie> GetAuditCategoria(int pkid)
        {
            // Looks up by primary key and returns null when no row has that key.
            return await databaseAsync.FindAsync<AuditCategorie>(pkid);
        }
        /// <summary>
        /// Metodo per richiamare la categoria per un dato Audit e una checklist
        /// </summary>
        /// <param name="idAudit">Id dell'audit</param>
        /// <param name="idChecklist">Id della checklist</param>
        /// <param name="id">Id della categoria </param>
        /// <returns>AuditCategoria</returns>
        public AuditCategorie GetAuditCategoriaById(int idAudit, int idChecklist, int id)
        {
            // The query matches only the audit id and the category id, and idChecklist does not
            // take part in it. If several checklists share a category id, the first row returned
            // wins.
            return database.Table<AuditCategorie>().Where(w => w.IdAudit == idAudit && w.IdCategoria == id).FirstOrDefault();
        }

        public AuditCategorie GetAuditCategoriaByRispostaGuid(int idAudit, Guid idRisposta)
        {
            // Expects the answer to exist locally, because its IdCategoria is read when the query
            // runs.
            AuditDomandeRisposte auditDomandeRisposte = GetAuditDomandaByIdRisposta(idAudit, idRisposta);
            // Returns the audit's category that holds the answer, or null when the audit has no
            // row for that category.
            return database.Table<AuditCategorie>().Where(w => w.IdAudit == idAudit && w.IdCategoria == auditDomandeRisposte.IdCategoria).FirstOrDefault();
        }
        #endregion
        #endregion
    }
}
