/*
 * Part of the SQLiteDatabase partial class, working on audit answers, their nonconformity details,
 * attachments and evidence through a synchronous connection (database) and an asynchronous one
 * (databaseAsync). The UpdateFields helpers copy incoming values onto a stored row and usually
 * clear its sync flags, so the row is returned again by the matching *Post getter. After an
 * upload, the *AfterPost methods set Sincronizzato back to true. The reset methods deactivate
 * related rows through shared update methods and add up the row counts those methods return. The
 * Verifica methods return true when their query finds no offending rows.
 */
#region Using Directives

using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Shared;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

#endregion

namespace AuditManager.Data
{
	public partial class SQLiteDatabase
	{
		/// <summary>
		/// Builds one row per index for an audit's chart. Each detail is joined to Indici through
		/// IdRisposteDettaglioAttributo2 and to its weight through IdRisposteDettaglioAttributo3.
		/// Inactive details and details with IdStatoNC 3 are left out. For example, two qualifying
		/// details on the same index with weights 2 and 3 give Valore 5 and Conteggio 2.
		/// </summary>
		public async Task<List<DatiIndice>> GetChartData(int idAudit)
		{
			// idAudit is an int, so putting it straight into the SQL text can only insert digits.
			var queryFrom = $"FROM AuditRisposteDettaglio a, Indici b, RisposteDettaglioAttributo c " +
				$"WHERE a.IdRisposteDettaglioAttributo2 = b.IdRisposteDettaglioAttributo AND " +
				$"a.IdRisposteDettaglioAttributo3 = c.IdRisposteDettaglioAttributo " +
				$"AND a.{nameof(AuditRisposteDettaglio.IdAudit)} = {idAudit} " +
				$"AND a.{nameof(AuditRisposteDettaglio.Attivo)} = 1 AND a.{nameof(AuditRisposteDettaglio.IdStatoNC)} <> 3";

			// COALESCE makes Valore 0 rather than NULL when every weight in a group is NULL.
			// Grouping by all four index columns gives one row per index, and the rows are ordered
			// by code.
			string Strsql = $@"SELECT COALESCE(SUM(c.{nameof(RisposteDettaglioAttributo.PesoAttributoDomande)}), 0) AS Valore, 
								b.{nameof(Indici.CodIndice)} AS Codice, b.{nameof(Indici.DescIndice)} AS Descrizione, 
							    b.{nameof(Indici.ColoreIndice)} AS Colore, b.{nameof(Indici.IsNoIQ)} AS IsNoIQ, COUNT(*) AS Conteggio
							   {queryFrom} GROUP BY b.{nameof(Indici.CodIndice)}, b.{nameof(Indici.DescIndice)}, 
							    b.{nameof(Indici.ColoreIndice)}, b.{nameof(Indici.IsNoIQ)} ORDER BY b.{nameof(Indici.CodIndice)}";

			return await databaseAsync.QueryAsync<DatiIndice>(Strsql);
		}

		#region ValoriRisposta

		/// <summary>
		/// Synchronous twin of GetValoriRisposteAsync, with the same ordering by CodValoreRisposta.
		/// </summary>
		public List<ValoriRisposta> GetValoriRisposte() => database.Table<ValoriRisposta>().OrderBy(o => o.CodValoreRisposta).ToList();

		public async Task<List<ValoriRisposta>> GetValoriRisposteAsync() => await databaseAsync.Table<ValoriRisposta>().OrderBy(o => o.CodValoreRisposta).ToListAsync();

		#endregion

		/// <summary>
		/// Counts the active details of one answer. A non-empty idStatoNC excludes details whose
		/// state is in the array. For example, with { 3 }, states 1, 2 and 4 are counted. An empty
		/// or null array counts every active detail.
		/// </summary>
		public async Task<int> ContaNcAsync(int idAudit, Guid idRispostaGuid, params int[] idStatoNC)
		{
			if (idStatoNC != null && idStatoNC.Count() > 0)
				return await databaseAsync.Table<AuditRisposteDettaglio>()
				.Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid &&
				!idStatoNC.Contains(w.IdStatoNC) && w.Attivo == true).CountAsync();
			else
				return await databaseAsync.Table<AuditRisposteDettaglio>()
				.Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid && w.Attivo == true).CountAsync();
		}

		/// <summary>
		/// Synchronous version of ContaNcAsync, with the same filter rules.
		/// </summary>
		public int ContaNc(int idAudit, Guid idRispostaGuid, int[] idStatoNC)
		{
			if (idStatoNC != null && idStatoNC.Count() > 0)
				return database.Table<AuditRisposteDettaglio>()
						.Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid &&
						!idStatoNC.Contains(w.IdStatoNC) && w.Attivo == true).Count();
			else
				return database.Table<AuditRisposteDettaglio>()
						.Where(w => w.IdAudit == idAudit && w.IdRispostaGuid == idRispostaGuid && w.Attivo == true).Count();
		}

		#region UpdateFields

		/// <summary>
		/// Copies the question and answer fields from newADR onto the stored row and returns that
		/// same instance. Sincronizzato, DataSincronizzato and DataRisposta are not copied. When
		/// updateSyncFields is false they keep their stored values.
		/// </summary>
		private AuditDomandeRisposte UpdateFieldsDomanda(AuditDomandeRisposte oldADR, AuditDomandeRisposte newADR, bool updateSyncFields = true)
		{
			oldADR.IdDomanda = newADR.IdDomanda;
			oldADR.IdTipoDomanda = newADR.IdTipoDomanda;
			oldADR.IdCategoria = newADR.IdCategoria;
			oldADR.Testo = newADR.Testo;
			oldADR.Valori = newADR.Valori;
			oldADR.Help = newADR.Help;
			oldADR.HelpAllegato = newADR.HelpAllegato;
			oldADR.HelpScaricato = newADR.HelpScaricato;
			oldADR.ValoreDomandaParent = newADR.ValoreDomandaParent;
			oldADR.IdCriticita = newADR.IdCriticita;
			oldADR.Attributo = newADR.Attributo;
			oldADR.Punteggio = newADR.Punteggio;
			oldADR.CodPuntoNorma = newADR.CodPuntoNorma;
			oldADR.DesPuntoNorma = newADR.DesPuntoNorma;
			oldADR.IdProcessoInterno = newADR.IdProcessoInterno;
			oldADR.RisposteNcDft = newADR.RisposteNcDft;
			oldADR.NrCampiNote = newADR.NrCampiNote;
			oldADR.PlaceholderNote = newADR.PlaceholderNote;
			oldADR.TipoCampiNote = newADR.TipoCampiNote;
			oldADR.RisposteDft = newADR.RisposteDft;
			oldADR.IdRisposteDettaglioMacroAttributo1 = newADR.IdRisposteDettaglioMacroAttributo1;
			oldADR.IdRisposteDettaglioAttributo1 = newADR.IdRisposteDettaglioAttributo1;
			oldADR.IdRisposteDettaglioMacroAttributo2 = newADR.IdRisposteDettaglioMacroAttributo2;
			oldADR.IdRisposteDettaglioAttributo2 = newADR.IdRisposteDettaglioAttributo2;
			oldADR.IdRisposteDettaglioMacroAttributo3 = newADR.IdRisposteDettaglioMacroAttributo3;
			oldADR.IdRisposteDettaglioAttributo3 = newADR.IdRisposteDettaglioAttributo3;
			oldADR.IdRisposteDettaglioMacroAttributo4 = newADR.IdRisposteDettaglioMacroAttributo4;
			oldADR.IdRisposteDettaglioAttributo4 = newADR.IdRisposteDettaglioAttributo4;
			oldADR.IdRisposteDettaglioMacroAttributo5 = newADR.IdRisposteDettaglioMacroAttributo5;
			oldADR.IdRisposteDettaglioAttributo5 = newADR.IdRisposteDettaglioAttributo5;
			oldADR.IdTipoAudit = newADR.IdTipoAudit;
			oldADR.IdChecklist = newADR.IdChecklist;
			oldADR.DesTipoDomande = newADR.DesTipoDomande;
			oldADR.PrevedeProcesso = newADR.PrevedeProcesso;
			oldADR.IdProcesso = newADR.IdProcesso;
			oldADR.IdAudit = newADR.IdAudit;
			oldADR.DataCreazione = newADR.DataCreazione;
			oldADR.Attivo = newADR.Attivo;
			oldADR.DataCancellazione = newADR.DataCancellazione;
			oldADR.IdRispostaGuid = newADR.IdRispostaGuid;
			oldADR.DomandaCustom = newADR.DomandaCustom;
			oldADR.SincronizzatoCustom = newADR.SincronizzatoCustom;
			oldADR.DataSincronizzatoCustom = newADR.DataSincronizzatoCustom;
			oldADR.Risposta = newADR.Risposta;
			oldADR.Note = newADR.Note;
			oldADR.DaFirmare = newADR.DaFirmare;

			// Marking a change as unsynced makes GetAuditDomandeRispostePost pick the row up
			// again. The earlier DaFirmare copy is overwritten with true here, so a changed answer
			// has to be signed again.
			if (updateSyncFields)
			{
				oldADR.Sincronizzato = false;
				oldADR.DataSincronizzato = null;
				oldADR.DaFirmare = true;
				oldADR.DataRisposta = DateTime.Now;
			}

			return oldADR;
		}

		/// <summary>
		/// Copies the editable detail fields and then, unconditionally, marks the row unsynced and
		/// stamps DataModifica. Every detail change therefore queues it for the next upload.
		/// </summary>
		private AuditRisposteDettaglio UpdateFieldsRispostaDettaglio(AuditRisposteDettaglio oldADR, AuditRisposteDettaglio newADR)
		{
			oldADR.Testo = newADR.Testo;
			oldADR.Nota = newADR.Nota;
			oldADR.DataPrevistaRisoluzione = newADR.DataPrevistaRisoluzione;
			oldADR.IdStatoNC = newADR.IdStatoNC;
			oldADR.IdRisposteDettaglioAttributo1 = newADR.IdRisposteDettaglioAttributo1;
			oldADR.IdRisposteDettaglioAttributo2 = newADR.IdRisposteDettaglioAttributo2;
			oldADR.IdRisposteDettaglioAttributo3 = newADR.IdRisposteDettaglioAttributo3;
			oldADR.IdRisposteDettaglioAttributo4 = newADR.IdRisposteDettaglioAttributo4;
			oldADR.IdRisposteDettaglioAttributo5 = newADR.IdRisposteDettaglioAttributo5;
			oldADR.Attivo = newADR.Attivo;
			oldADR.DataCancellazione = newADR.DataCancellazione;
			oldADR.CoordinataX = newADR.CoordinataX;
			oldADR.CoordinataY = newADR.CoordinataY;
			oldADR.IdUtenteModifica = newADR.IdUtenteModifica;
			oldADR.IsMappata = newADR.IsMappata;
			oldADR.NomeMappa = newADR.NomeMappa;
			oldADR.TypeRP = newADR.TypeRP;
			oldADR.Sincronizzato = false;
			oldADR.DataSincronizzato = null;
			oldADR.DataModifica = DateTime.Now;
			return oldADR;
		}

		/// <summary>
		/// The caller chooses the sync state. DataSincronizzato is cleared only when the row
		/// becomes unsynced, so a row kept as synced keeps its last sync time.
		/// </summary>
		private AuditAllegatiRisposta UpdateFieldsAllegatiRisposta(AuditAllegatiRisposta oldAAR, AuditAllegatiRisposta newAAR, bool sincronizzato)
		{
			oldAAR.PathAllegato = newAAR.PathAllegato;
			oldAAR.Scaricato = newAAR.Scaricato;
			oldAAR.Attivo = newAAR.Attivo;
			oldAAR.Sincronizzato = sincronizzato;
			if (!sincronizzato)
				oldAAR.DataSincronizzato = null;
			oldAAR.DataCancellazione = newAAR.DataCancellazione;
			return oldAAR;
		}

		#endregion

		#region ResetDomande

		/// <summary>
		/// Clears an answer and everything hanging off it. Child questions lose their answer and
		/// notes. The answer's attachments, details and evidence are deactivated. The return value
		/// is the sum of the counts from every update call.
		/// </summary>
		private int ResetItemsDomanda(int idAudit, Guid idRispostaGuid)
		{
			int ex = 0;
			AuditDomandeRisposte d = GetAuditDomandaByIdRisposta(idAudit, idRispostaGuid);
			// A custom question has no IdDomanda, and so no child questions.
			foreach (var dFiglia in GetAuditDomandeFiglie(idAudit, d.IdDomanda.GetValueOrDefault()))
			{
				dFiglia.Risposta = null;
				dFiglia.Note = null;
				// The colour is recomputed for an empty answer, so it matches the cleared
				// Risposta.
				dFiglia.ColoreRisposta = FunctionsHelper.GetColoreRisposta(string.Empty, dFiglia.IdTipoDomanda);
				ex += UpdateAuditDomandeRisposte(dFiglia, true);
			}

			//disattiva allegati
			foreach (var aar in GetListAllegatiRisposta(idAudit, idRispostaGuid, null))
			{
				aar.Attivo = false;
				// Passing false marks each attachment unsynced, so the deactivation is uploaded.
				ex += UpdateAuditAllegatoRisposta(aar, false);
			}

			//disattiva dettagli
			foreach (var aar in GetAuditRisposteDettaglioFromIdRisposta(idAudit, idRispostaGuid))
			{
				aar.Attivo = false;
				aar.IdUtenteModifica = Settings.UserId;
				aar.DataCancellazione = DateTime.Now;
				ex += UpdateAuditRispostaDettaglio(aar);
			}

			// Evidence is reset inline instead of through a field-copy helper, so the sync flags
			// are cleared here directly.
			foreach (var ev in GetListAuditEvidenze(idAudit, idRispostaGuid, null))
			{
				ev.Attivo = false;
				ev.DataCancellazione = DateTime.Now;
				ev.Sincronizzato = false;
				ev.DataSincronizzato = null;
				ex += UpdateAuditEvidenza(ev);
			}

			return ex;
		}

		/// <summary>
		/// Narrower than ResetItemsDomanda. Passing the detail guid limits the change to
		/// attachments and evidence of that one detail. The detail row itself and the child
		/// questions are left unchanged.
		/// </summary>
		private int ResetItemsDettaglio(int idAudit, Guid idRispostaGuid, Guid idRispostaDettaglioGuid)
		{
			int ex = 0;

			//disattiva allegati
			foreach (var aar in GetListAllegatiRisposta(idAudit, idRispostaGuid, idRispostaDettaglioGuid))
			{
				aar.Attivo = false;
				ex += UpdateAuditAllegatoRisposta(aar, false);
			}

			foreach (var ev in GetListAuditEvidenze(idAudit, idRispostaGuid, idRispostaDettaglioGuid))
			{
				ev.Attivo = false;
				ev.DataCancellazione = DateTime.Now;
				ev.Sincronizzato = false;
				ev.DataSincronizzato = null;
				ex += UpdateAuditEvidenza(ev);
			}

			return ex;
		}
		#endregion

		/// <summary>
		/// Returns false as soon as any audit in the list has unsynced items, and stops checking
		/// the rest. An empty list returns true.
		/// </summary>
		private async Task<bool> CheckUnsynchronizedItems(List<Audit> listaAudit)
		{
			bool doDownload = true;
			foreach (var a in listaAudit)
			{
				int nonSincronizzati = await ContaElementiNonSincronizzatiAsync(a.IdAudit);
				if (nonSincronizzati > 0)
				{
					doDownload = false;
					break;
				}
			}
			return doDownload;
		}

		/// <summary>
		/// Checks that answered questions flagged FlagMultimediale in one category have the
		/// required media. An audit with IdStato 4 skips the check and passes. The result is true
		/// when the query returns no rows.
		/// </summary>
		public bool VerificaFlagMultimediale(int idAudit, int idCategoria)
		{
			if (GetAudit(idAudit).IdStato == (int)StatoAudit.Completato)
				return true;

			var valoriRispostaMultimedia = GetParametroGlobale(Constants.ConstRisposteAttachReq);
			string Strsql = "SELECT a.* FROM AuditDomandeRisposte a WHERE IdAudit = ? AND IdCategoria = ? AND a.Attivo = 1 " +
							"AND a.FlagMultimediale = 1 AND ((a.Risposta IS NOT NULL AND a.Risposta != '') " +
							"OR (a.Note IS NOT NULL AND a.Note != ''))";
			// When the global parameter exists, its string value is put into the IN list as
			// written. Only answers with those values then need media.
			if (valoriRispostaMultimedia != null)
				Strsql = Strsql + " AND " + nameof(AuditDomandeRisposte.Risposta) + $" IN ({valoriRispostaMultimedia.ValoreParametroString})";

			// The subquery looks for active audio or photo attachments, and for documents whose
			// path ends in a listed image extension.
			Strsql = Strsql + " AND NOT EXISTS (SELECT 1 FROM AuditAllegatiRisposta b WHERE b.Attivo = 1 AND a.IdRispostaGuid = b.IdRispostaGuid" +
					$" AND (TipoAllegato IN ('{EnumTipoAllegato.Audio.ToString()}', '{EnumTipoAllegato.Photo.ToString()}')" +
					$" OR (TipoAllegato = '{EnumTipoAllegato.FileSystem.ToString()}' AND (PathAllegato LIKE '%.jpg' OR PathAllegato LIKE '%.jpeg' OR PathAllegato LIKE '%.bmp' OR PathAllegato LIKE '%.gif' OR PathAllegato LIKE '%.png'))))";
			int cnt = database.Query<AuditDomandeRisposte>(Strsql, idAudit, idCategoria).Count;
			return cnt == 0;
		}

		/// <summary>
		/// Fails when an answer of '0' on a question with Attributo 1 and a type in
		/// ListaTipoDomanda has no active detail. The same IdStato 4 shortcut applies.
		/// </summary>
		public bool VerificaRisposteNC(int idAudit, int idCategoria)
		{
			if (GetAudit(idAudit).IdStato == (int)StatoAudit.Completato)
				return true;

			string Strsql = "SELECT a.* FROM AuditDomandeRisposte a WHERE IdAudit = ? AND IdCategoria = ? " +
							"AND Risposta = '0' AND Attributo = 1 AND IdTipoDomanda IN " + ListaTipoDomanda + " AND a.Attivo = 1 " +
							"AND NOT EXISTS (SELECT 1 FROM AuditRisposteDettaglio b WHERE b.Attivo = 1 AND a.IdRispostaGuid = b.IdRispostaGuid)";
			int cnt = database.Query<AuditDomandeRisposte>(Strsql, idAudit, idCategoria).Count;
			return cnt == 0;
		}

		/// <summary>
		/// Counts unanswered questions in two groups. The first is top-level questions. The second
		/// is child questions whose parent's answer equals ValoreDomandaParent, so the child is
		/// shown. For example, a parent answered "1" and a child with trigger "1" and Risposta ''
		/// counts once. Rows with a NULL Risposta do not match = ''. No Attivo filter is applied.
		/// </summary>
		public bool VerificaRisposteAudit(int idAudit)
		{
			string Strsql1 = "SELECT COUNT(*) FROM AuditDomandeRisposte WHERE IdAudit = ? AND IdDomandaParent IS NULL AND Risposta = ''";
			string strsql2 = "SELECT COUNT(*) FROM AuditDomandeRisposte a, AuditDomandeRisposte b " +
							"WHERE a.IdAudit = ? AND a.IdDomandaParent = b.IdDomanda AND a.IdAudit = b.IdAudit AND a.ValoreDomandaParent = b.Risposta AND a.Risposta = ''";
			int cnt1 = database.ExecuteScalar<int>(Strsql1, idAudit);
			int cnt2 = database.ExecuteScalar<int>(strsql2, idAudit);
			return cnt1 + cnt2 == 0;
		}

		/// <summary>
		/// Adds the unsynced counts of every synced table across all audits in one scalar query.
		/// AuditDomandeRisposte is counted twice, once per flag, so a row with both flags at 0 adds
		/// 2.
		/// </summary>
		public int ContaElementiNonSincronizzati()
		{
			string strsql = $"SELECT (SELECT COUNT(*) FROM {nameof(AuditAllegatiRisposta)} WHERE {nameof(AuditBaseTable.Sincronizzato)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(AuditDatiRollPitch)} WHERE {nameof(AuditDatiRollPitch.Sincronizzato)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(AuditDocumentiEsaminati)} WHERE {nameof(AuditDocumentiEsaminati.Sincronizzato)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(AuditDomandeRisposte)} WHERE {nameof(AuditDomandeRisposte.Sincronizzato)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(AuditDomandeRisposte)} WHERE {nameof(AuditDomandeRisposte.SincronizzatoCustom)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(AuditEvidenze)} WHERE {nameof(AuditEvidenze.Sincronizzato)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(AuditGrigliaAllegati)} WHERE {nameof(AuditGrigliaAllegati.Sincronizzato)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(AuditRisposteDettaglio)} WHERE {nameof(AuditRisposteDettaglio.Sincronizzato)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(AuditRisposteFirme)} WHERE {nameof(AuditRisposteFirme.Sincronizzato)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(AuditOreLavorate)} WHERE {nameof(AuditOreLavorate.Sincronizzato)} = 0) + " +
							$"(SELECT COUNT(*) FROM {nameof(Audit)} WHERE {nameof(Audit.Sincronizzato)} = 0)";
			return database.ExecuteScalar<int>(strsql);
		}

		/// <summary>
		/// Counts details of the answer with IdStatoNC 1, 2 or 4, whatever their Attivo value. It
		/// loads the matching rows and counts them in memory.
		/// </summary>
		public int CheckNcPresenti(int idAudit, Guid idRisposta)
		{
			string Strsql = "SELECT * FROM AuditRisposteDettaglio WHERE IdAudit = ? AND IdRispostaGuid = ? " +
							" AND IdStatoNC IN (1, 2, 4)";
			return database.Query<AuditRisposteDettaglio>(Strsql, idAudit, idRisposta).Count();
		}

		/// <summary>
		/// Deactivates only the answer's details, with the same stamping as ResetItemsDomanda.
		/// Attachments, evidence and child questions are left unchanged. Returns the total count
		/// from UpdateAuditRispostaDettaglio.
		/// </summary>
		public int AzzeraNcDomanda(int idAudit, Guid idRispostaGuid)
		{
			int ex = 0;
			//disattiva dettagli
			foreach (var aar in GetAuditRisposteDettaglioFromIdRisposta(idAudit, idRispostaGuid))
			{
				aar.Attivo = false;
				aar.IdUtenteModifica = Settings.UserId;
				aar.DataCancellazione = DateTime.Now;
				ex += UpdateAuditRispostaDettaglio(aar);
			}

			return ex;
		}

		/// <summary>
		/// Looks up relations where the question is on the first side. GetDomandeRelatedSecond
		/// covers the other side, so both are needed to find every link.
		/// </summary>
		public List<DomandeRelated> GetDomandeRelatedFirst(int idDomandaFrom)
		{
			return database.Table<DomandeRelated>().Where(w => w.IdDomandaFirst == idDomandaFrom).ToList();
		}

		public List<DomandeRelated> GetDomandeRelatedSecond(int idDomandaFrom)
		{
			return database.Table<DomandeRelated>().Where(w => w.IdDomandaSecond == idDomandaFrom).ToList();
		}

		/// <summary>
		/// Collects the audits still waiting to be uploaded. UpdateAuditAfterPost marks them as
		/// sent afterwards.
		/// </summary>
		public async Task<List<Audit>> GetAuditsPost()
		{
			return await databaseAsync.Table<Audit>().Where(w => w.Sincronizzato == false).ToListAsync();
		}

		public async Task UpdateAuditAfterPost(List<Audit> listaAudit)
		{
			// Select is used only for its side effect. ToList forces it to run, and without ToList
			// no item would be changed before UpdateAllAsync.
			listaAudit.Select(s => { s.Sincronizzato = true; s.DataSincronizzato = DateTime.Now; return s; }).ToList();
			await databaseAsync.UpdateAllAsync(listaAudit);
		}

		public async Task<List<AuditDomandeRisposte>> GetAuditDomandeRispostePost()
		{
			// A row qualifies if either flag is false, so custom-question changes are uploaded
			// even when the answer itself is synced.
			return await databaseAsync.Table<AuditDomandeRisposte>().Where(w => w.Sincronizzato == false || w.SincronizzatoCustom == false).ToListAsync();
		}

		public async Task UpdateAuditDomandeRisposteAfterPost(List<AuditDomandeRisposte> listaDomande)
		{
			// Both flags are set, matching the two conditions GetAuditDomandeRispostePost filters
			// on. Otherwise a row would be uploaded again.
			listaDomande.Select(s => { s.Sincronizzato = true; s.DataSincronizzato = DateTime.Now; s.SincronizzatoCustom = true; return s; }).ToList();
			await databaseAsync.UpdateAllAsync(listaDomande);
		}

		public async Task<List<AuditRisposteDettaglio>> GetAuditRisposteDettaglioPost()
		{
			// Returns every unsynced detail, inactive ones included, so deactivations made by the
			// reset methods reach the upload.
			return await databaseAsync.Table<AuditRisposteDettaglio>().Where(w => w.Sincronizzato == false).ToListAsync();
		}

		public async Task UpdateAuditRisposteDettaglioAfterPost(List<AuditRisposteDettaglio> listaDettagli)
		{
			// As with audits, ToList makes the flag changes happen before the batch update.
			listaDettagli.Select(s => { s.Sincronizzato = true; s.DataSincronizzato = DateTime.Now; return s; }).ToList();
			await databaseAsync.UpdateAllAsync(listaDettagli);
		}

		public async Task<List<AuditAllegatiRisposta>> GetAuditAllegatiRispostaPost()
		{
			// Deactivated attachments qualify as well, because UpdateFieldsAllegatiRisposta marks
			// them unsynced.
			return await databaseAsync.Table<AuditAllegatiRisposta>().Where(w => w.Sincronizzato == false).ToListAsync();
		}

		public async Task UpdateAuditAllegatiRispostaAfterPost(List<AuditAllegatiRisposta> listaAllegati)
		{
			// Each row gets its own DateTime.Now, read when the Select runs over it.
			listaAllegati.Select(s => { s.Sincronizzato = true; s.DataSincronizzato = DateTime.Now; return s; }).ToList();
			await databaseAsync.UpdateAllAsync(listaAllegati);
		}

		/// <summary>
		/// Evidence reset by the reset methods has Sincronizzato false, so it is returned here.
		/// </summary>
		public async Task<List<AuditEvidenze>> GetAuditEvidenzePost()
		{
			return await databaseAsync.Table<AuditEvidenze>().Where(w => w.Sincronizzato == false).ToListAsync();
		}
	}
}
