/*
 * Copies changes made to one audit answer onto the answers of related questions in the same audit.
 * Each Cerca* entry point reads the relation rows in both directions: as the first side it pairs
 * with IdDomandaSecond, and as the second side with IdDomandaFirst. It checks that relation's
 * flags (Risposte, Note, NC, GestioneNC, Allegati, AllegatiNC) and hands the work to a Duplica*
 * method chosen by an action code. Those methods copy or soft-delete answer text, notes, detail
 * rows, attachments and evidence through App.Database. Most of them reset Sincronizzato and
 * DataSincronizzato so the change goes out on the next sync. For the detail, evidence and
 * attachment paths, custom questions are skipped.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Models.Tables;
using AuditManager.Shared.Types;
using Xamarin.Forms;

namespace AuditManager.Helpers
{
    public class DuplicazioneHelper
    {
        public DuplicazioneHelper()
        {

        }

        /// <summary>
        /// Copies the source question's answer, and its note, to every related question whose
        /// relation allows it. azione "R" stops notes from being copied. The default "" copies
        /// both. azione must not be null, because Equals is called on it.
        /// </summary>
        public static void CercaRisposteDaDuplicare(int idAudit, int idDomandaFrom, string azione = "")
        {
            // Relations where idDomandaFrom is the first side; the question to update is
            // IdDomandaSecond.
            var listCheck = App.Database.GetDomandeRelatedFirst(idDomandaFrom);
            foreach (var domanda in listCheck)
            {
                if (domanda.Risposte)
                    DuplicaRisposta(idAudit, idDomandaFrom, domanda.IdDomandaSecond);
                if (domanda.Note && !azione.Equals("R"))
                    DuplicaNoteRisposta(idAudit, idDomandaFrom, domanda.IdDomandaSecond);
            }
            // The reverse direction, so a relation reached from either side still leads to the
            // other question.
            var listCheckSecond = App.Database.GetDomandeRelatedSecond(idDomandaFrom);
            foreach (var domanda in listCheckSecond)
            {
                if (domanda.Risposte)
                    DuplicaRisposta(idAudit, idDomandaFrom, domanda.IdDomandaFirst);
                if (domanda.Note && !azione.Equals("R"))
                    DuplicaNoteRisposta(idAudit, idDomandaFrom, domanda.IdDomandaFirst);
            }
        }

        /// <summary>
        /// Action codes: INS_DETT inserts a copy of the detail when the relation has NC. MOD_DETT
        /// replaces it and DEL_DETT soft-deletes copies, both only when the relation has
        /// GestioneNC. Any other code does nothing.
        /// </summary>
        public static async Task CercaDettagliDaDuplicare(int idAudit, Guid idRispostaDettaglio, Guid idRispostaDomanda, string azione)
        {
            // The answer row is found by its answer guid. For a non-custom question IdDomanda must
            // have a value, since .Value throws otherwise.
            var auditDomanda = App.Database.GetAuditDomandaByIdRisposta(idAudit, idRispostaDomanda);
            if (!auditDomanda.DomandaCustom)
            {
                var listCheck = App.Database.GetDomandeRelatedFirst(auditDomanda.IdDomanda.Value);
                foreach (var domanda in listCheck)
                {
                    // The related question is expected to have an answer row in this audit; its
                    // IdRispostaGuid is read without a check.
                    var domandaRelated = App.Database.GetAuditDomandaByIdDomanda(idAudit, domanda.IdDomandaSecond);
                    switch (azione)
                    {
                        case "INS_DETT":
                            if (domanda.NC)
                                await DuplicaDettaglioRisposta(idRispostaDettaglio, domandaRelated.IdRispostaGuid);
                            break;
                        case "MOD_DETT":
                            if (domanda.GestioneNC)
                                await DuplicaModificaDettaglioRisposta(idRispostaDettaglio, domandaRelated.IdRispostaGuid);
                            break;
                        case "DEL_DETT":
                            if (domanda.GestioneNC)
                                DuplicaCancellazioneDettaglioRisposta(idRispostaDettaglio, domandaRelated.IdRispostaGuid);
                            break;
                    }
                }
                var listCheckSecond = App.Database.GetDomandeRelatedSecond(auditDomanda.IdDomanda.Value);
                foreach (var domanda in listCheckSecond)
                {
                    var domandaRelated = App.Database.GetAuditDomandaByIdDomanda(idAudit, domanda.IdDomandaFirst);
                    switch (azione)
                    {
                        case "INS_DETT":
                            if (domanda.NC)
                                await DuplicaDettaglioRisposta(idRispostaDettaglio, domandaRelated.IdRispostaGuid);
                            break;
                        case "MOD_DETT":
                            if (domanda.GestioneNC)
                                await DuplicaModificaDettaglioRisposta(idRispostaDettaglio, domandaRelated.IdRispostaGuid);
                            break;
                        case "DEL_DETT":
                            if (domanda.GestioneNC)
                                DuplicaCancellazioneDettaglioRisposta(idRispostaDettaglio, domandaRelated.IdRispostaGuid);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Action codes INS, MOD and DEL all depend on the relation's Allegati flag. They pass the
        /// related question's answer guid to the matching evidence method; other codes do nothing.
        /// </summary>
        public static async Task CercaEvidenzeDaDuplicare(int idAudit, Guid idEvidenza, Guid idRispostaDomanda, string azione)
        {
            var auditDomanda = App.Database.GetAuditDomandaByIdRisposta(idAudit, idRispostaDomanda);
            if (!auditDomanda.DomandaCustom)
            {
                var listCheck = App.Database.GetDomandeRelatedFirst(auditDomanda.IdDomanda.Value);
                foreach (var domanda in listCheck)
                {
                    var domandaRelated = App.Database.GetAuditDomandaByIdDomanda(idAudit, domanda.IdDomandaSecond);
                    switch (azione)
                    {
                        case "INS":
                            if (domanda.Allegati)
                                await DuplicaEvidenza(idAudit, idEvidenza, domandaRelated.IdRispostaGuid);
                            break;
                        case "MOD":
                            if (domanda.Allegati)
                                await DuplicaModificaEvidenza(idAudit, idEvidenza, domandaRelated.IdRispostaGuid);
                            break;
                        case "DEL":
                            if (domanda.Allegati)
                                DuplicaCancellazioneEvidenza(idAudit, idEvidenza, domandaRelated.IdRispostaGuid);
                            break;
                    }
                }
                var listCheckSecond = App.Database.GetDomandeRelatedSecond(auditDomanda.IdDomanda.Value);
                foreach (var domanda in listCheckSecond)
                {
                    var domandaRelated = App.Database.GetAuditDomandaByIdDomanda(idAudit, domanda.IdDomandaFirst);
                    switch (azione)
                    {
                        case "INS":
                            if (domanda.Allegati)
                                await DuplicaEvidenza(idAudit, idEvidenza, domandaRelated.IdRispostaGuid);
                            break;
                        case "MOD":
                            if (domanda.Allegati)
                                await DuplicaModificaEvidenza(idAudit, idEvidenza, domandaRelated.IdRispostaGuid);
                            break;
                        case "DEL":
                            if (domanda.Allegati)
                                DuplicaCancellazioneEvidenza(idAudit, idEvidenza, domandaRelated.IdRispostaGuid);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// INS_ALL passes the related question id rather than its answer guid, because
        /// DuplicaAllegatoRisposta looks up that question's answer row itself. CANC_ALL ignores the
        /// related question and finds the copy through its IdAllegatoDupl link. It runs with the
        /// same arguments for each flagged relation.
        /// </summary>
        public static async Task CercaAllegatiDaDuplicare(int idAudit, Guid idAuditAllegato, Guid idRispostaDomanda, string azione)
        {
            var auditDomanda = App.Database.GetAuditDomandaByIdRisposta(idAudit, idRispostaDomanda);
            if (!auditDomanda.DomandaCustom)
            {
                var listCheck = App.Database.GetDomandeRelatedFirst(auditDomanda.IdDomanda.Value);
                foreach (var domanda in listCheck)
                {
                    if (domanda.Allegati)
                    {
                        switch (azione)
                        {
                            case "INS_ALL":
                                // Each flagged relation gets its own copy of the file and its own
                                // attachment row.
                                await DuplicaAllegatoRisposta(idAudit, idAuditAllegato, domanda.IdDomandaSecond);
                                break;
                            case "CANC_ALL":
                                DuplicaCancAllegatoRisposta(idAudit, idAuditAllegato);
                                break;
                        }
                    }
                }
                var listCheckSecond = App.Database.GetDomandeRelatedSecond(auditDomanda.IdDomanda.Value);
                foreach (var domanda in listCheckSecond)
                {
                    if (domanda.Allegati)
                    {
                        switch (azione)
                        {
                            case "INS_ALL":
                                await DuplicaAllegatoRisposta(idAudit, idAuditAllegato, domanda.IdDomandaFirst);
                                break;
                            case "CANC_ALL":
                                DuplicaCancAllegatoRisposta(idAudit, idAuditAllegato);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same dispatch as CercaAllegatiDaDuplicare, but gated by AllegatiNC and driven by the
        /// detail codes INS_DETT and DEL_DETT.
        /// </summary>
        public static async Task CercaAllegatiDettagliDaDuplicare(int idAudit, Guid idRispostaDettaglio, Guid idAuditAllegato, Guid idRispostaDomanda, string azione)
        {
            var auditDomanda = App.Database.GetAuditDomandaByIdRisposta(idAudit, idRispostaDomanda);
            if (!auditDomanda.DomandaCustom)
            {
             var listCheck = App.Database.GetDomandeRelatedFirst(auditDomanda.IdDomanda.Value);
             foreach (var domanda in listCheck)
             {
                 if (domanda.AllegatiNC)
                 {
                     switch (azione)
                     {
                         case "INS_DETT":
                             await DuplicaAllegatoRisposta(idAudit, idAuditAllegato, domanda.IdDomandaSecond);
                             break;
                         case "DEL_DETT":
                             DuplicaCancAllegatoRisposta(idAudit, idAuditAllegato);
                             break;
                     }
                 }
             }
             var listCheckSecond = App.Database.GetDomandeRelatedSecond(auditDomanda.IdDomanda.Value);
             foreach (var domanda in listCheckSecond)
             {
                 if (domanda.AllegatiNC)
                 {
                     switch (azione)
                     {
                         case "INS_DETT":
                             await DuplicaAllegatoRisposta(idAudit, idAuditAllegato, domanda.IdDomandaFirst);
                             break;
                         case "DEL_DETT":
                             DuplicaCancAllegatoRisposta(idAudit, idAuditAllegato);
                             break;
                     }
                 }
             }
            }
        }

        #region RISPOSTE

        /// <summary>
        /// Copies only Risposta and stamps DataRisposta with the current time. If the target
        /// question has no answer row in this audit, nothing is written. The source row must exist,
        /// since its Risposta is read without a check.
        /// </summary>
        public static void DuplicaRisposta(int idAudit, int idDomandaFrom, int idDomandaTo)
        {
            var auditDomandaRispostaDaCopiare = App.Database.GetAuditDomandaByIdDomanda(idAudit, idDomandaFrom);
            var auditDomandaRispostaDaAggiornare =
                App.Database.GetAuditDomandaByIdDomanda(idAudit, idDomandaTo);
            if (auditDomandaRispostaDaAggiornare != null)
            {
                // Example: a source answer of "SI" overwrites whatever the target held, even if
                // the target already had an answer.
                auditDomandaRispostaDaAggiornare.Risposta = auditDomandaRispostaDaCopiare.Risposta;
                auditDomandaRispostaDaAggiornare.DataRisposta = DateTime.Now;
                App.Database.UpdateAuditDomandeRisposte(auditDomandaRispostaDaAggiornare, true);
            }
        }

        /// <summary>
        /// Copies only Note. DataRisposta on the target is left unchanged, unlike in
        /// DuplicaRisposta.
        /// </summary>
        public static void DuplicaNoteRisposta(int idAudit, int idDomandaFrom, int idDomandaTo)
        {
            var auditDomandaRispostaDaCopiare = App.Database.GetAuditDomandaByIdDomanda(idAudit, idDomandaFrom);
            var auditDomandaRispostaDaAggiornare = App.Database.GetAuditDomandaByIdDomanda(idAudit, idDomandaTo);
            if (auditDomandaRispostaDaAggiornare != null)
            {
                auditDomandaRispostaDaAggiornare.Note = auditDomandaRispostaDaCopiare.Note;
                App.Database.UpdateAuditDomandeRisposte(auditDomandaRispostaDaAggiornare, true);
            }
        }

        #endregion

        #region DETTAGLIO RISPOSTE

        /// <summary>
        /// Builds a new detail under the target answer. It gets a fresh IdRispostaDettaglioGuid and
        /// the source's content: text, the five macro/attribute pairs, NC state, map coordinates
        /// and translations. Sync state is reset, DataCreazione is set to now, and PKIDBackEnd and
        /// PKIDOrigine are left null instead of copied. The source's DataRisposta is kept.
        /// </summary>
        public static async Task DuplicaDettaglioRisposta(Guid idRispostaDettaglio, Guid idRispostaTo)
        {
            var dettaglioRispostaDaCopiare = App.Database.GetAuditRispostaDettaglioFromIdRispostaDettaglioGuid(idRispostaDettaglio);
            var dettaglioRispostaDaDuplicare = new AuditRisposteDettaglio
            {
                IdAudit = dettaglioRispostaDaCopiare.IdAudit,
                IdRispostaGuid = idRispostaTo,
                IdRispostaDettaglioGuid = Guid.NewGuid(),
                Testo = dettaglioRispostaDaCopiare.Testo,
                IdRisposteDettaglioMacroAttributo1 = dettaglioRispostaDaCopiare.IdRisposteDettaglioMacroAttributo1,
                IdRisposteDettaglioAttributo1 = dettaglioRispostaDaCopiare.IdRisposteDettaglioAttributo1,
                IdRisposteDettaglioMacroAttributo2 = dettaglioRispostaDaCopiare.IdRisposteDettaglioMacroAttributo2,
                IdRisposteDettaglioAttributo2 = dettaglioRispostaDaCopiare.IdRisposteDettaglioAttributo2,
                IdRisposteDettaglioMacroAttributo3 = dettaglioRispostaDaCopiare.IdRisposteDettaglioMacroAttributo3,
                IdRisposteDettaglioAttributo3 = dettaglioRispostaDaCopiare.IdRisposteDettaglioAttributo3,
                IdRisposteDettaglioMacroAttributo4 = dettaglioRispostaDaCopiare.IdRisposteDettaglioMacroAttributo4,
                IdRisposteDettaglioAttributo4 = dettaglioRispostaDaCopiare.IdRisposteDettaglioAttributo4,
                IdRisposteDettaglioMacroAttributo5 = dettaglioRispostaDaCopiare.IdRisposteDettaglioMacroAttributo5,
                IdRisposteDettaglioAttributo5 = dettaglioRispostaDaCopiare.IdRisposteDettaglioAttributo5,
                DataRisposta = dettaglioRispostaDaCopiare.DataRisposta,
                IdStatoNC = dettaglioRispostaDaCopiare.IdStatoNC,
                Nota = dettaglioRispostaDaCopiare.Nota,
                DataPrevistaRisoluzione = dettaglioRispostaDaCopiare.DataPrevistaRisoluzione,
                IdUtenteModifica = dettaglioRispostaDaCopiare.IdUtenteModifica,
                DataModifica = null,
                Sincronizzato = false,
                DataSincronizzato = null,
                DataCreazione = DateTime.Now,
                Attivo = true,
                DataCancellazione = null,
                IdAllegatoCommento = dettaglioRispostaDaCopiare.IdAllegatoCommento,
                IdAllegatoPerAzione = dettaglioRispostaDaCopiare.IdAllegatoPerAzione,
                CoordinataX = dettaglioRispostaDaCopiare.CoordinataX,
                CoordinataY = dettaglioRispostaDaCopiare.CoordinataY,
                NomeMappa = dettaglioRispostaDaCopiare.NomeMappa,
                IsMappata = dettaglioRispostaDaCopiare.IsMappata,
                NcMultipla = dettaglioRispostaDaCopiare.NcMultipla,
                TypeRP = dettaglioRispostaDaCopiare.TypeRP,
                PKIDBackEnd = null,
                PKIDOrigine = null,
                TestoTradotto = dettaglioRispostaDaCopiare.TestoTradotto,
                NoteTradotte = dettaglioRispostaDaCopiare.NoteTradotte,
            };
            // The copy is only written here, after every field is set; the source row is not
            // modified.
            await App.Database.InsertAuditRispostaDettaglio(dettaglioRispostaDaDuplicare);
        }

        /// <summary>
        /// Soft-deletes the detail passed in, then inserts a fresh copy of it under the target
        /// answer. The update runs before the copy is built, and the copy reads fields from the
        /// same object. With several flagged relations, each call reloads and deactivates the same
        /// source row again before adding its own copy.
        /// </summary>
        public static async Task DuplicaModificaDettaglioRisposta(Guid idRispostaDettaglio, Guid idRispostaTo)
        {
            var dettaglioRispostaDaDuplicareModifica = App.Database.GetAuditRispostaDettaglioFromIdRispostaDettaglioGuid(idRispostaDettaglio);

            //Cancella dettaglio preso in considerazione
            dettaglioRispostaDaDuplicareModifica.Attivo = false;
            dettaglioRispostaDaDuplicareModifica.DataCancellazione = DateTime.Now;
            // Because this is set before the copy is built, the new detail's IdUtenteModifica is
            // also Settings.UserId, not the value the source had before.
            dettaglioRispostaDaDuplicareModifica.IdUtenteModifica = Settings.UserId;
            dettaglioRispostaDaDuplicareModifica.Sincronizzato = false;
            dettaglioRispostaDaDuplicareModifica.DataSincronizzato = null;
            // The row is saved as inactive before the replacement is inserted, so a failure in the
            // insert leaves it deactivated with no new copy.
            App.Database.UpdateAuditRispostaDettaglio(dettaglioRispostaDaDuplicareModifica);

            //Inserisci nuovo dettaglio da Pulsante GestioneNC
            AuditRisposteDettaglio dettaglioRispostaDaDuplicare = new AuditRisposteDettaglio
            {
                IdAudit = dettaglioRispostaDaDuplicareModifica.IdAudit,
                IdRispostaGuid = idRispostaTo,
                IdRispostaDettaglioGuid = Guid.NewGuid(),
                Testo = dettaglioRispostaDaDuplicareModifica.Testo,
                IdRisposteDettaglioMacroAttributo1 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioMacroAttributo1,
                IdRisposteDettaglioAttributo1 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioAttributo1,
                IdRisposteDettaglioMacroAttributo2 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioMacroAttributo2,
                IdRisposteDettaglioAttributo2 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioAttributo2,
                IdRisposteDettaglioMacroAttributo3 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioMacroAttributo3,
                IdRisposteDettaglioAttributo3 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioAttributo3,
                IdRisposteDettaglioMacroAttributo4 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioMacroAttributo4,
                IdRisposteDettaglioAttributo4 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioAttributo4,
                IdRisposteDettaglioMacroAttributo5 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioMacroAttributo5,
                IdRisposteDettaglioAttributo5 = dettaglioRispostaDaDuplicareModifica.IdRisposteDettaglioAttributo5,
                DataRisposta = dettaglioRispostaDaDuplicareModifica.DataRisposta,
                IdStatoNC = dettaglioRispostaDaDuplicareModifica.IdStatoNC,
                Nota = dettaglioRispostaDaDuplicareModifica.Nota,
                DataPrevistaRisoluzione = dettaglioRispostaDaDuplicareModifica.DataPrevistaRisoluzione,
                IdUtenteModifica = dettaglioRispostaDaDuplicareModifica.IdUtenteModifica,
                DataModifica = null,
                Sincronizzato = false,
                DataSincronizzato = null,
                DataCreazione = DateTime.Now,
                Attivo = true,
                DataCancellazione = null,
                IdAllegatoCommento = dettaglioRispostaDaDuplicareModifica.IdAllegatoCommento,
                IdAllegatoPerAzione = dettaglioRispostaDaDuplicareModifica.IdAllegatoPerAzione,
                CoordinataX = dettaglioRispostaDaDuplicareModifica.CoordinataX,
                CoordinataY = dettaglioRispostaDaDuplicareModifica.CoordinataY,
                NomeMappa = dettaglioRispostaDaDuplicareModifica.NomeMappa,
                IsMappata = dettaglioRispostaDaDuplicareModifica.IsMappata,
                NcMultipla = dettaglioRispostaDaDuplicareModifica.NcMultipla,
                TypeRP = dettaglioRispostaDaDuplicareModifica.TypeRP,
                PKIDBackEnd = null,
                PKIDOrigine = null,
                TestoTradotto = dettaglioRispostaDaDuplicareModifica.TestoTradotto,
                NoteTradotte = dettaglioRispostaDaDuplicareModifica.NoteTradotte,
            };
            await App.Database.InsertAuditRispostaDettaglio(dettaglioRispostaDaDuplicare);
        }

        /// <summary>
        /// Deletion is soft. The copies under the target answer, its active details with the
        /// source's text, get Attivo false and are marked unsynced so the deletion is sent on the
        /// next sync.
        /// </summary>
        public static void DuplicaCancellazioneDettaglioRisposta(Guid idRispostaDettaglio, Guid idRispostaTo)
        {
            // The source detail is read only for its IdAudit and Testo. Its own row is not changed
            // here.
            var dettaglioRispostaDaCopiare = App.Database.GetAuditRispostaDettaglioFromIdRispostaDettaglioGuid(idRispostaDettaglio);
            // Copies are matched by equal Testo, not by a link id. Example: if the target answer
            // holds two details with text "Porta rotta", both are deactivated, whichever of them
            // came from duplication.
            foreach (var dettaglioRispostaDaDuplicareModifica in App.Database.GetAuditRisposteDettaglioFromIdRisposta(dettaglioRispostaDaCopiare.IdAudit, idRispostaTo).Where(w => w.Testo == dettaglioRispostaDaCopiare.Testo))
            {
                //Cancella dettaglio preso in considerazione
                dettaglioRispostaDaDuplicareModifica.Attivo = false;
                dettaglioRispostaDaDuplicareModifica.DataCancellazione = DateTime.Now;
                dettaglioRispostaDaDuplicareModifica.IdUtenteModifica = Settings.UserId;
                dettaglioRispostaDaDuplicareModifica.Sincronizzato = false;
                dettaglioRispostaDaDuplicareModifica.DataSincronizzato = null;
                App.Database.UpdateAuditRispostaDettaglio(dettaglioRispostaDaDuplicareModifica);
            }
        }

        #endregion

        #region ALLEGATI

        /// <summary>
        /// Copies an attachment file and its row to the answer of question idDomandaTo. The new
        /// file path comes from AttachHelper for the same audit and attachment type. Its last path
        /// segment becomes NomeAllegato, and IdAllegatoDupl records the source attachment guid so
        /// DuplicaCancAllegatoRisposta can find the copy later.
        /// </summary>
        public static async Task DuplicaAllegatoRisposta(int idAudit, Guid idAuditAllegatoFrom, int idDomandaTo)
        {
            // The empty array is replaced in both branches; only the chosen separator is used.
            string[] splitCharDev = new string[] { };
            // UWP paths are split on a backslash, other platforms on a forward slash. Example:
            // ".../Audit/12/foto.jpg" on Android gives NomeAllegato "foto.jpg".
            if (Device.RuntimePlatform == "UWP")
            {
                splitCharDev = new string[] { "\\" };
            }
            else
            {
                splitCharDev = new string[] { "/" };
            }
            var allegatoDaCopiare = App.Database.GetAuditAllegatiRispostaFromIdAllegato(idAudit, idAuditAllegatoFrom);
            var auditDomandaRispostaDaAggiornare =
                App.Database.GetAuditDomandaByIdDomanda(idAudit, idDomandaTo);
           
            // TipoAllegato is stored as text and parsed by member name; Enum.Parse throws
            // ArgumentException if it is not a name in EnumTipoAllegato.
            var pathString = AttachHelper.SetAttachFullPath(idAudit, (EnumTipoAllegato)Enum.Parse(typeof(EnumTipoAllegato), allegatoDaCopiare.TipoAllegato), "");
            var pathVector = pathString.Split(splitCharDev, StringSplitOptions.RemoveEmptyEntries);
            var allegatoDaDuplicare = new AuditAllegatiRisposta
            {
                IdAllegatoGuid = Guid.NewGuid(),
                Attivo = true,
                IdAudit = idAudit,
                IdRispostaGuid = auditDomandaRispostaDaAggiornare.IdRispostaGuid,
                NomeAllegato = pathVector.Last(),
                PathAllegato = pathString,
                Sincronizzato = false,
                Scaricato = true,
                IdRispostaDettaglio = allegatoDaCopiare.IdRispostaDettaglio,
                IdRispostaDettaglioGuid = allegatoDaCopiare.IdRispostaDettaglioGuid,
                IdStatoNcCreazione = allegatoDaCopiare.IdStatoNcCreazione,
                TipoAllegato = allegatoDaCopiare.TipoAllegato,
                DataAllegato = DateTime.Now,
                IdAllegatoDupl = allegatoDaCopiare.IdAllegatoGuid,
                DataSincronizzato = null,
                DataCreazione = DateTime.Now,
            };
            // File.Copy without overwrite throws IOException if the destination already exists.
            // Because the copy comes before the insert, a failed copy leaves no new row.
            File.Copy(allegatoDaCopiare.PathAllegato, allegatoDaDuplicare.PathAllegato);
            await App.Database.InsertAuditAllegatoRisposta(allegatoDaDuplicare);
        }

        /// <summary>
        /// Finds the copy through its IdAllegatoDupl link to the source attachment and soft-deletes
        /// it. Only Attivo and DataCancellazione change, and the copied file stays on disk. Both
        /// lookups must return a row, since their results are used without checks.
        /// </summary>
        public static void DuplicaCancAllegatoRisposta(int idAudit, Guid idAuditAllegatoFrom)
        {
            var allegatoFrom = App.Database.GetAuditAllegatiRispostaFromIdAllegato(idAudit, idAuditAllegatoFrom);
            var allegatoDaCancellare = App.Database.GetAuditAllegatiRispostaFromIdAllegatoDupl(allegatoFrom.IdAllegatoGuid);
            allegatoDaCancellare.Attivo = false;
            allegatoDaCancellare.DataCancellazione = DateTime.Now;
            App.Database.UpdateAuditAllegatoRisposta(allegatoDaCancellare, false);
        }

        #endregion

        #region EVIDENZE

        /// <summary>
        /// Reuses the fetched source object as the new row. It gets a new IdEvidenza and the target
        /// answer guid, and the sync fields are cleared. Every other field, such as Allegato and
        /// IdRispostaDettaglioGuid, carries over unchanged.
        /// </summary>
        public static async Task DuplicaEvidenza(int idAudit, Guid idEvidenza, Guid idRispostaTo)
        {
           var evidenzaFrom = App.Database.GetAuditEvidenzeFromIdEvidenza(idAudit, idEvidenza);
            evidenzaFrom.IdEvidenza = Guid.NewGuid();
            evidenzaFrom.IdRispostaGuid = idRispostaTo;
            evidenzaFrom.Sincronizzato = false;
            evidenzaFrom.DataSincronizzato = null;
            // Inserted as a new record under its fresh IdEvidenza; the source row is not updated
            // here.
            await App.Database.InsertAuditEvidenze(evidenzaFrom);
        }

        /// <summary>
        /// Copies the edited source evidence's text (Allegato) to every evidence row of the target
        /// answer and marks each one unsynced.
        /// </summary>
        public static async Task DuplicaModificaEvidenza(int idAudit, Guid idEvidenza, Guid idRispostaTo)
        {
            var evidenzaFrom = App.Database.GetAuditEvidenzeFromIdEvidenza(idAudit, idEvidenza);
            var evidenzeListToChange = App.Database.GetListAuditEvidenze(idAudit, idRispostaTo);
            foreach (var evidenza in evidenzeListToChange)
            {
                // Each listed row is reloaded by its IdEvidenza, and that reloaded object is
                // changed and saved.
                var evidenzaToChange = App.Database.GetAuditEvidenzeFromIdEvidenza(idAudit, evidenza.IdEvidenza);
                evidenzaToChange.Allegato = evidenzaFrom.Allegato;
                evidenzaToChange.Sincronizzato = false;
                evidenzaToChange.DataSincronizzato = null;
                await App.Database.UpdateAuditEvidenzaAsync(evidenzaToChange);
            }
        }

        /// <summary>
        /// Soft delete of the copies under the target answer, its active evidence rows with the
        /// source's detail and text: each stays in the table with Attivo false and
        /// DataCancellazione set, and is flagged for the next sync.
        /// </summary>
        public static void DuplicaCancellazioneEvidenza(int idAudit, Guid idEvidenza, Guid idRispostaTo)
        {
            var evidenzaFrom = App.Database.GetAuditEvidenzeFromIdEvidenza(idAudit, idEvidenza);
            // The target rows are narrowed by the source's IdRispostaDettaglioGuid, then by equal
            // Allegato text. Evidence under another detail of the target answer is left alone even
            // when its text matches.
            foreach (var evidenza in App.Database.GetListAuditEvidenze(idAudit, idRispostaTo, evidenzaFrom.IdRispostaDettaglioGuid).Where(w => w.Allegato == evidenzaFrom.Allegato))
            {
                evidenza.Attivo = false;
                evidenza.DataCancellazione = DateTime.Now;
                evidenza.Sincronizzato = false;
                evidenza.DataSincronizzato = null;
                App.Database.UpdateAuditEvidenza(evidenza);
            }
        }

        #endregion

    }
}
