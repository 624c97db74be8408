/*
 * Talks to the audit backend over HTTP for login, logout, list notifications and a multi-step
 * two-way database sync, signing each request with a freshly built one-hour JWT. Every public call
 * first checks Settings.IsDeviceConnected, then builds its own HttpClient through
 * CreateHttpClient, which replaces the shared client and CancellationTokenSource fields each time.
 * SyncDatabaseService drives the sync: it reuses one operation Guid as the opCode claim for every
 * step and runs each step only while the previous one returned Response true. Most steps GET a
 * server payload, apply it through App.Database, and post back to the server only when the local
 * database reports changes. Failures are tracked with Crashes.TrackError and come back as
 * ApiResponse values rather than exceptions.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Linq;
using JWT.Algorithms;
using JWT.Builder;
using System.Net.Http;
using JWT.Exceptions;
using AuditManager.Models;
using System.Threading;
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models.Sync;
using System.Threading.Tasks;
using AuditManager.Shared.Types;
using AuditManager.Models.Tables;
using AuditManager.Exceptions;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http.Headers;
using AuditManager.Shared.Helpers;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using AuditManager.Shared.Constants;

namespace AuditManager.Services
{
	public class NetworkService : INetworkService
	{
        #region [-----ATTRIBUTI E METODI DI INIZIALIZZAZIONE-----]

        /// <summary>
        /// Overwritten by every CreateHttpClient call, so it only ever holds the client of the most
        /// recent request.
        /// </summary>
        HttpClient client;
		readonly JsonSerializerSettings _serializerSettings;
		/// <summary>
		/// Replaced by each CreateHttpClient call; cancelling it through the public property
		/// affects only requests that were passed the token of the latest source.
		/// </summary>
		CancellationTokenSource cancellationTokenSource;
		TimeSpan Timeout;

		/// <summary>
		/// Callers that want to abort a running request must read this after the request has
		/// created its client, because each new client brings a new source.
		/// </summary>
		public CancellationTokenSource CancellationTokenSource
		{
			get { return cancellationTokenSource; }
			set { cancellationTokenSource = value; }
		}

		/// <summary>
		/// These settings shape only the responses that are deserialized with them; request bodies
		/// in this class are serialized with Json.NET defaults.
		/// </summary>
		public NetworkService ()
		{
			_serializerSettings = new JsonSerializerSettings {
				ContractResolver = new CamelCasePropertyNamesContractResolver (),
				DateTimeZoneHandling = DateTimeZoneHandling.Utc,
				NullValueHandling = NullValueHandling.Ignore
			};
			// Enums are read and written as their names rather than as integers.
			_serializerSettings.Converters.Add (new StringEnumConverter ());
		}

		/// <summary>
		/// Builds a new client per request with JSON as the only Accept type; the Bearer header is
		/// added only for a non-empty token, so a null or empty token sends no Authorization
		/// header.
		/// </summary>
		HttpClient CreateHttpClient (string token)
		{
			// An infinite timeout means a request ends only when the server answers, the
			// connection fails or the token from CancellationTokenSource is cancelled.
			Timeout = System.Threading.Timeout.InfiniteTimeSpan;
			client = new HttpClient ();
			client.Timeout = Timeout;
			// The new source replaces the previous one, so tokens handed out earlier are no longer
			// reachable through the property.
			CancellationTokenSource = new CancellationTokenSource ();
			client.DefaultRequestHeaders.Accept.Clear ();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue ("application/json"));
			if (!String.IsNullOrEmpty (token)) {
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue ("Bearer", token);
			}
			return client;
		}

		/// <summary>
		/// Firma del token per autenticazione JWT
		/// </summary>
		/// <param name="user"></param>
		/// <param name="deviceId"></param>
		/// <param name="opCode"></param>
		/// <returns></returns>
		string GetUserTokenAsync (string user, string deviceId, string opCode)
		{
			// Null values become empty strings so that every claim in the token is always present
			// as a string.
			if (String.IsNullOrEmpty (user))
				user = String.Empty;
			if (String.IsNullOrEmpty (deviceId))
				deviceId = String.Empty;
			if (String.IsNullOrEmpty (opCode))
				opCode = String.Empty;
			// Signs an HMAC-SHA256 JWT whose exp claim is the current Unix time plus 3600 seconds,
			// so a token built now expires one hour later; each request gets a fresh token.
			return new JwtBuilder ()
				.WithAlgorithm (new HMACSHA256Algorithm ())
				.WithSecret (Constants.Secret)
				.AddClaim ("exp", DateTimeOffset.UtcNow.AddHours (1).ToUnixTimeSeconds ())
				.AddClaim ("user", user)
				.AddClaim ("deviceId", deviceId)
				.AddClaim ("opCode", opCode)
				.Encode ();
		}

		/// <summary>
		/// Gestione della risposta http
		/// </summary>
		/// <returns>The response.</returns>
		/// <param name="response">Response.</param>
		async Task<string> HandleResponse (HttpResponseMessage response)
		{
			// The body is read before the status check so the server's text can travel inside the
			// thrown exception.
			string content = await response.Content.ReadAsStringAsync ();

			if (!response.IsSuccessStatusCode) {
				// 401 and 403 are set apart as ServiceAuthenticationException so callers can tell
				// rejected credentials from other HTTP errors.
				if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized) {
					throw new ServiceAuthenticationException (content);
				}
				// Any other non-success status, for example 500, becomes HttpRequestExceptionEx
				// carrying the status code and the body.
				throw new HttpRequestExceptionEx (response.StatusCode, content);
			}
			return content;
		}

		/// <summary>
		/// Esito negativo nella response needed
		/// </summary>
		/// <returns>The failed response.</returns>
		/// <param name="message">Message.</param>
		/// <param name="status">Status.</param>
		ApiResponse<T> ToFailedResponse<T> (string message, ApiStatus status)
		{
			// Response is left at default(T), so for bool it is false and callers checking
			// Response see a failure.
			return new ApiResponse<T> {
				ErrorMessage = message,
				Status = status
			};
		}

		/// <summary>
		/// Sincronizzazione files.
		/// </summary>
		/// <returns>The files.</returns>
		/// <param name="listaAllegati">Lista allegati.</param>
		/// <param name="listaRisposteFirme">Lista firme risposta.</param>
		/// <param name="listaAuditFirmati">Lista audit firmati.</param>
		async Task<(ApiResponse<bool> ResultUploadAllegati, ApiResponse<bool> ResultUploadRisposteFirme, ApiResponse<bool> ResultUploadAuditFirmati)> UploadFiles (
			List<AuditAllegatiRisposta> listaAllegati, List<AuditRisposteFirme> listaRisposteFirme, List<Audit> listaAuditFirmati = null)
		{
			// Each of the three results starts as a success, so an empty list, or one whose items
			// are all skipped, reports Succeeded with Response true.
			Exception ex = null;
			var retValueAllegati = new ApiResponse<bool> {
				ErrorMessage = String.Empty,
				Response = true,
				Status = ApiStatus.Succeeded
			};

			var retValueRisposteFirme = new ApiResponse<bool> {
				ErrorMessage = String.Empty,
				Response = true,
				Status = ApiStatus.Succeeded
			};

			var retValueAuditFirmati = new ApiResponse<bool> {
				ErrorMessage = String.Empty,
				Response = true,
				Status = ApiStatus.Succeeded
			};

			// Inviamo tutti gli allegati
			foreach (var item in listaAllegati) {
				// Se l'allegato è stato scaricato
				if (item.Scaricato) {
					// Only attachments flagged as downloaded are sent; a path that does not exist
					// on disk is skipped without changing the result.
					try {
						// Reperiamo lo stream del file
						if (File.Exists (item.PathAllegato)) {
							// The stream is closed by the using block once UploadFileAsync has
							// returned, before the next file is opened.
							using (var stream = File.OpenRead (item.PathAllegato)) {
								// Inviamo il file
								retValueAllegati = await UploadFileAsync (stream, item.NomeAllegato, item.TipoAllegato);
							}
							// A failed server answer stops the loop and leaves that failed
							// response as the attachment result.
							if (!retValueAllegati.IsSuccess)
								break;
						}
					} catch (Exception e) {
						ex = e;
					}
					// An exception such as an unreadable file is logged and turns the current
					// result into a Failed one carrying the exception message, then stops this
					// list.
					if (ex != null) {
						Crashes.TrackError (ex);
						await FunctionsHelper.Log ("UploadFiles", item.PathAllegato + " - " + ex.Message, true);
						retValueAllegati.ErrorMessage = ex.Message;
						retValueAllegati.Response = false;
						retValueAllegati.Status = ApiStatus.Failed;
						break;
					}
					ex = null;
				}
			}
			// Inviamo tutte le firme risposta
			foreach (var item in listaRisposteFirme) {
				string nomeFirma = item.NomeFirma;
				// Signatures named with the empty-signature placeholder or not yet downloaded are
				// not uploaded; here File.OpenRead is not preceded by an existence check, so a
				// missing file ends up in the catch.
				if (!nomeFirma.Equals (Constants.PlaceholderFirmaVuota) && item.FirmaScaricata) {
					// Reperiamo lo stream del file
					try {
						using (var stream = File.OpenRead (item.PathFirma)) {
							// Inviamo il file
							retValueRisposteFirme = await UploadFileAsync (stream, nomeFirma, "Sign");
						}
						if (!retValueRisposteFirme.IsSuccess)
							break;
					} catch (Exception e) {
						ex = e;
					}
					if (ex != null) {
						Crashes.TrackError (ex);
						await FunctionsHelper.Log ("UploadFiles", item.PathFirma + " - " + ex.Message, true);
						retValueRisposteFirme.ErrorMessage = ex.Message;
						retValueRisposteFirme.Response = false;
						retValueRisposteFirme.Status = ApiStatus.Failed;
						break;
					}
					ex = null;
				}
			}
			// Inviamo tutte le firme audit
			foreach (var item in listaAuditFirmati) {
				if (!String.IsNullOrEmpty (item.FirmaAudit)) {
					// The upload name is the last segment after '/', so a path like a/b/sign.png
					// is sent as sign.png.
					string nomeFirma = item.FirmaAudit.Split ('/').LastOrDefault ();
					try {
						using (var stream = File.OpenRead (item.FirmaAudit)) {
							// Inviamo il file
							retValueAuditFirmati = await UploadFileAsync (stream, nomeFirma, "SignComplete");
						}
						if (!retValueAuditFirmati.IsSuccess)
							break;
					} catch (Exception e) {
						ex = e;
					}
					if (ex != null) {
						Crashes.TrackError (ex);
						await FunctionsHelper.Log ("UploadFiles", item.FirmaAudit + " - " + ex.Message, true);
						retValueAuditFirmati.ErrorMessage = ex.Message;
						retValueAuditFirmati.Response = false;
						retValueAuditFirmati.Status = ApiStatus.Failed;
						break;
					}
					ex = null;
				}
			}
			// PostDatabase uses each of the three results to decide which local tables it may mark
			// as posted.
			return (retValueAllegati, retValueRisposteFirme, retValueAuditFirmati);
		}

		#endregion

		/// <summary>
		/// Autenticazione
		/// </summary>
		/// <returns>The service.</returns>
		/// <param name="lm">The loging model.</param>
		public async Task<ApiResponse<AuditUtenti>> LoginService (LoginModel lm)
		{
			// When offline the call returns NotAvailable without touching the password or the
			// network.
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<AuditUtenti> (String.Empty, ApiStatus.NotAvailable);
			}
			// Encrypt password
			lm.Password = Cipher.Encrypt (lm.Password, Constants.PasswordCipher);
			// Utenze
			var content = JsonConvert.SerializeObject (lm);

			// Creiamo un token senza utente e opcode
			string token = GetUserTokenAsync (String.Empty, Settings.DeviceId, String.Empty);
			// The serialized body was captured while the password was encrypted, so the request
			// carries the encrypted value.
			var url = String.Format (Constants.BaseUrl, Constants.AccountUrl, Constants.LoginMethod);
			// Decrypting straight after serializing gives the caller's LoginModel back its plain
			// password, whatever happens with the request.
			lm.Password = Cipher.Decrypt (lm.Password, Constants.PasswordCipher);
			try {
				// The token carries only the device id, because no user is known before the login
				// succeeds.
				var httpClient = CreateHttpClient (token);
				var httpContent = new StringContent (content, Encoding.UTF8, "application/json");
				var response = await httpClient.PostAsync (url, httpContent, CancellationTokenSource.Token);
				// The trimmed body is parsed with Json.NET default settings, not with
				// _serializerSettings.
				return JsonConvert.DeserializeObject<ApiResponse<AuditUtenti>> ((await HandleResponse (response)).Trim ());
			} catch (OperationCanceledException e) when (!CancellationTokenSource.IsCancellationRequested) {
				Crashes.TrackError (e);
				return ToFailedResponse<AuditUtenti> (e.Message, ApiStatus.Failed);
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<AuditUtenti> (ex.Message, ApiStatus.Failed);
			}
		}
		//---------------------------
		//LOGOUT
		//--------------------------

		public async Task<ApiResponse<bool>> LogoutService ()
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			// The logout token names the current user and the device but has no operation code.
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, String.Empty);
			var url = string.Format (Constants.BaseUrl, Constants.AccountUrl, Constants.LogoutMethod);
			var httpClient = CreateHttpClient (token);
			try {
				var response = await httpClient.GetAsync (url, CancellationTokenSource.Token);
				// Called for its status check and exceptions only; the body is read again below,
				// which works because HttpClient buffers response content by default.
				await HandleResponse (response);
				return JsonConvert.DeserializeObject<ApiResponse<bool>> (await response.Content.ReadAsStringAsync (),
					_serializerSettings);
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		} //fine logout

		//---------------------------
		//SINCRONIZZAZIONE
		//--------------------------

		public async Task<ApiResponse<bool>> SyncDatabaseService (bool isLogin = true)
		{
			// Genero il response predefinito come true
			// In caso di errore o di null response lo setto a false
			ApiResponse<bool> retValue = new ApiResponse<bool> ();
			// Response starts true so the first step can run; Status keeps its default value until
			// a step or branch sets it.
			retValue.Response = true;
			// Generiamo l'id di sincronizzazione
			Guid codiceOperazione = Guid.NewGuid ();

			// A login run forces the app online, so the online check below passes for it.
			if (isLogin) Settings.IsAppOnline = true;

			// A second call during a running sync returns AlreadyRunning at once with Response
			// still true.
			if (Settings.IsSyncing) {
				retValue.Status = ApiStatus.AlreadyRunning;
			} else if (!Settings.IsDeviceConnected || !Settings.IsAppOnline) {
				retValue.Status = ApiStatus.NotAvailable;
			} else if (Settings.IsDeviceConnected && Settings.IsAppOnline && !Settings.IsSyncing) {
				try {
					// Set before any await so a concurrent call hits the AlreadyRunning branch.
					Settings.IsSyncing = true;
					// Se siamo in fase di login
					if (isLogin) {
						// Inizializziamo le variabili sync
						var sync = new Sync ();
						// A full Sync record is posted on login or when no audit types exist
						// locally; otherwise retValue stays at its initial true and the chain
						// continues.
						sync.UpdateSyncValues (true);
						// Inviamo i dati di sincronizzazione
						retValue = await PostSyncAsync (codiceOperazione, sync);
						// Se non ci sono ancora tipi audit in locale
					} else if (await App.Database.ContaTipiAudit () == 0) {
						// Inizializziamo le variabili sync
						var sync = new Sync ();
						sync.UpdateSyncValues (true);
						// Inviamo i dati di sincronizzazione
						retValue = await PostSyncAsync (codiceOperazione, sync);
					}
					// Controlliamo se non ci sono problemi col server di sincronizzazione
					if (retValue.Response) {
						// Steps run in a fixed order and each runs only if every earlier one
						// returned Response true; the first false stops the rest and becomes the
						// method's result.
						retValue = await GetAllegatiNoUploadAsync (codiceOperazione, isLogin);
					}
					// Upload DataBase
					if (retValue.Response)
						retValue = await PostDatabase (codiceOperazione);
					// Catena Tabelle Accessorie
					if (retValue.Response)
						retValue = await GetCatenaTabelleAccessorieAsync (codiceOperazione);
					// Catena Disassociati
					if (retValue.Response)
						retValue = await GetAuditDisassociatiAsync (codiceOperazione, isLogin);
					// Catena Progress
					if (retValue.Response)
						retValue = await GetCatenaAuditProgressAsync (codiceOperazione, isLogin);
					// Catena Audit
					if (retValue.Response)
						retValue = await GetCatenaAuditAsync (codiceOperazione, isLogin);
					// Catena Cancellati
					if (retValue.Response)
						retValue = await GetAuditCancellatiAsync (codiceOperazione, isLogin);
					// Se tutto è andato bene 
					if (retValue.Response) {
						// Aggiorno la data dell'ultima sincronizzazione
						await App.Database.UpdateParametroAsync<DateTime> (999, Constants.ConstDtUltimoAggiornamento, DateTime.Now);
					}
				} catch (Exception ex) {
					// Only exceptions raised here and not handled by a step arrive in this catch;
					// retValue keeps whatever the last finished step returned.
					Crashes.TrackError (ex);
					await FunctionsHelper.Log ("SyncDatabaseService", ex.Message, true);
				}
				// Reached after both the try and the catch, so the syncing flag is cleared whether
				// or not a step threw.
				Settings.IsSyncing = false;
			}
			return retValue;
		} //fine syncDatabase

		//---------------------------
		//SINCRONIZZAZIONE TABELLE ACCESSORIE
		//--------------------------
		public async Task<ApiResponse<bool>> GetCatenaTabelleAccessorieAsync (Guid codiceOperazione)
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			// The operation Guid goes into the token as opCode, as for every sync step.
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, codiceOperazione.ToString ());
			var url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.SyncTabelleAccessorieMethod);
			var httpClient = CreateHttpClient (token);
			var response = new HttpResponseMessage ();
			var uri = new Uri (url);
			var retValue = new ApiResponse<bool> ();
			try {
				response = await httpClient.GetAsync (uri);
				await HandleResponse (response);

				var serialized = await response.Content.ReadAsStringAsync ();
				// Parsing runs on a thread-pool thread, so a large payload does not block the
				// caller's thread while it is deserialized.
				var taj = await Task.Run (() =>
					JsonConvert.DeserializeObject<ApiResponse<TabelleAccessorieJson>> (serialized));

				int result = await App.Database.InsertTabelleAccessorie (taj.Response);
				// InsertTabelleAccessorie reports -1 for failure and 0 for nothing to apply; any
				// other value means rows were written and the server must be told.
				if (result == -1) {
					retValue.Response = false;
					retValue.Status = ApiStatus.Failed;
				} else if (result == 0) {
					retValue.Response = true;
					retValue.Status = ApiStatus.Succeeded;
				} else {
					// Modifichiamo i valori di sincronizzazione
					taj.Response.Sync.UpdateSyncValues (newValue: false);
					// Post syncSync 
					var syncResult = await PostSyncAsync (codiceOperazione, taj.Response.Sync);
					// The result mirrors the acknowledgement post: if that post fails, the whole
					// step fails even though the rows were already written locally.
					retValue.Response = syncResult.IsSuccess;
					retValue.Status = syncResult.IsSuccess ? ApiStatus.Succeeded : ApiStatus.Failed;
					retValue.ErrorMessage = syncResult.ErrorMessage;
				}
				return retValue; //ok
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		}

		/// <summary>
		/// Invio dei valori di sincronizzazione.
		/// </summary>
		/// <returns>The force post.</returns>
		public async Task<ApiResponse<bool>> PostSyncAsync (Guid codiceOperazione, Sync sync)
		{
			// Sends a Sync object to the sync-values endpoint; the connectivity check and token
			// come from PostAsync.
			string url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.PostSyncTabelleAccessoorieMethod);
			return await this.PostAsync (url, sync, codiceOperazione: codiceOperazione.ToString ());
		}

		//---------------------------
		//SINCRONIZZAZIONE CATENA AUDIT
		//--------------------------
		public async Task<ApiResponse<bool>> GetCatenaAuditAsync (Guid codiceOperazione, bool isLogin = false)
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, codiceOperazione.ToString ());
			var url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.SyncCatenaAuditMethod);
			var httpClient = CreateHttpClient (token);
			var response = new HttpResponseMessage ();
			var uri = new Uri (url);
			var retValue = new ApiResponse<bool> ();
			try {
				response = await httpClient.GetAsync (uri);
				await HandleResponse (response);

				var serialized = await response.Content.ReadAsStringAsync ();
				var taj = await Task.Run (() => JsonConvert.DeserializeObject<ApiResponse<TabellaJson>> (serialized));

				// An empty audit list ends the step with success and skips the image and
				// attachment handling below.
				if (taj.Response.Audit.Count > 0) {
					int result = await App.Database.InsertCatenaAudit (taj.Response, isLogin);
					if (result == -1) {
						retValue.Response = false;
						retValue.Status = ApiStatus.Failed;
					} else if (result == 0) {
						retValue.Response = true;
						retValue.Status = ApiStatus.Succeeded;
					} else {
						// Passaggio dati verso il DataCenter
						url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.PostSyncCatenaAuditMethod);
						// Only the Audit list is posted back, not the whole payload.
						var resultRemoteCatenaAudit = await PostAsync (url, taj.Response.Audit, codiceOperazione: codiceOperazione.ToString ());
						retValue.Response = resultRemoteCatenaAudit.IsSuccess;
						retValue.Status = resultRemoteCatenaAudit.IsSuccess ? ApiStatus.Succeeded : ApiStatus.Failed;
						retValue.ErrorMessage = resultRemoteCatenaAudit.ErrorMessage;
					}
					
					if (!isLogin) { //le immagini audit le riscarico tutte in caso di new install xchè non so quali sono state cancellate da utenti nel frattempo
						foreach (Audit audit in taj.Response.Audit) {
							await FunctionsHelper.DownloadImagesAudit (audit.IdAudit);
						}
					} else { //in fase di login riprendo le immagini utenze e ripasso l'immagine per immagini audit nel metodo seguente
						// On login the user images are fetched in list order and the loop stops at
						// the current user, whose image is also stored in Settings.UserImage;
						// users after that entry are not fetched here.
						foreach (var au in taj.Response.AuditUtenti) {
							// Reperimento immagini utente
							await FunctionsHelper.DownloadImagesUtenti (au);
							if (au.IdUtente == Settings.UserId) {
								Settings.UserImage = au.Immagine;
								break;
							}
						}
					}
					// Reperimento immagini allegati per valutare se sono già presenti nel local storage per non fare il download
					foreach (var allegato in taj.Response.AuditAllegatiRisposta) {
						// Each attachment in the payload is passed to
						// CheckAttachmentsAlreadyPresent; this runs for every insert outcome,
						// including -1.
						FunctionsHelper.CheckAttachmentsAlreadyPresent (allegato);
					}
				} else {
					retValue.Response = true;
					retValue.Status = ApiStatus.Succeeded;
				}
				return retValue;
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		}

		/// <summary>
		/// Sincronizzazione Catena Audit Progress
		/// </summary>
		/// <returns>The catena audit progress async.</returns>
		/// <param name="codiceOperazione">Codice operazione.</param>
		public async Task<ApiResponse<bool>> GetCatenaAuditProgressAsync (Guid codiceOperazione, bool isLogin = false)
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			var token = GetUserTokenAsync (Settings.User, Settings.DeviceId, codiceOperazione.ToString ());
			var url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.SyncCatenaAuditProgressMethod);
			var httpClient = CreateHttpClient (token);
			var response = new HttpResponseMessage ();
			var uri = new Uri (url);
			var retValue = new ApiResponse<bool> ();
			try {
				response = await httpClient.GetAsync (uri);
				await HandleResponse (response);

				var serialized = await response.Content.ReadAsStringAsync ();
				var taj = await Task.Run (() => JsonConvert.DeserializeObject<ApiResponse<TabellaAuditSyncJson>> (serialized));

				// Same pattern as the audit chain: empty list means success, -1 failure, 0 no
				// change, anything else posts back.
				if (taj.Response.Audit.Count > 0) {
					int result = await App.Database.InsertCatenaAuditProgress (taj.Response, isLogin);
					if (result == -1) {
						retValue.Response = false;
						retValue.Status = ApiStatus.Failed;
					} else if (result == 0) {
						retValue.Response = true;
						retValue.Status = ApiStatus.Succeeded;
					} else {
						// Passaggio dati verso il DataCenter
						url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.PostSyncCatenaAuditProgressMethod);
						// Unlike the audit chain, the whole progress payload is posted back, not
						// just its Audit list.
						var resultRemoteCatenaProgress = await PostAsync (url, taj.Response, codiceOperazione: codiceOperazione.ToString ());
						retValue.Response = resultRemoteCatenaProgress.IsSuccess;
						retValue.Status = resultRemoteCatenaProgress.IsSuccess ? ApiStatus.Succeeded : ApiStatus.Failed;
						retValue.ErrorMessage = resultRemoteCatenaProgress.ErrorMessage;
					}
				} else {
					retValue.Response = true;
					retValue.Status = ApiStatus.Succeeded;
				}
				return retValue;
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		}

		/// <summary>
		/// Sincronizzazione Catena Audit Disassociati
		/// </summary>
		/// <returns>The catena audit progress async.</returns>
		/// <param name="codiceOperazione">Codice operazione.</param>
		public async Task<ApiResponse<bool>> GetAuditDisassociatiAsync (Guid codiceOperazione, bool isLogin = false)
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, codiceOperazione.ToString ());
			var url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.SyncAuditDisassociatiMethod);
			var httpClient = CreateHttpClient (token);
			var response = new HttpResponseMessage ();
			var uri = new Uri (url);
			var retValue = new ApiResponse<bool> ();
			try {
				response = await httpClient.GetAsync (uri);
				await HandleResponse (response);

				var serialized = await response.Content.ReadAsStringAsync ();
				var taj = await Task.Run (() => JsonConvert.DeserializeObject<ApiResponse<TabellaJson>> (serialized));

				// Result holds the value from the last audit processed; with an empty list it
				// stays 0 and the step succeeds without posting.
				var result = 0;
				foreach (Audit audit in taj.Response.Audit) {
					result = await App.Database.DisassociaAudit (audit.IdAudit);
					if (result < 0)
						break;
				}
				// Only -1 counts as failure; for example, results 1, 1, 0 leave result at 0 and
				// nothing is posted, while 1, 1, 1 leave 1 and the list is posted.
				if (result == -1) {
					retValue.Response = false;
					retValue.Status = ApiStatus.Failed;
				} else if (result == 0) {
					retValue.Response = true;
					retValue.Status = ApiStatus.Succeeded;
				} else {
					// Passaggio dati verso il DataCenter
					url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.PostSyncAuditDisassociatiMethod);
					// The whole disassociated list is posted back, including audits whose local
					// call returned 0.
					var resultRemoteProgress = await PostAsync (url, taj.Response.Audit, codiceOperazione: codiceOperazione.ToString ());
					retValue.Response = resultRemoteProgress.IsSuccess;
					retValue.Status = resultRemoteProgress.IsSuccess ? ApiStatus.Succeeded : ApiStatus.Failed;
					retValue.ErrorMessage = resultRemoteProgress.ErrorMessage;
				}
				return retValue;
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		}

		/// <summary>
		/// Sincronizzzione Catena Audit Cancellati
		/// </summary>
		/// <returns>The auditCancellati async.</returns>
		/// <param name="codiceOperazione">Codice operazione.</param>
		/// <param name="isLogin">If set to <c>true</c> is login.</param>
		public async Task<ApiResponse<bool>> GetAuditCancellatiAsync (Guid codiceOperazione, bool isLogin = false)
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, codiceOperazione.ToString ());
			var url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.SyncAuditCancellatiMethod);
			var httpClient = CreateHttpClient (token);
			var response = new HttpResponseMessage ();
			var uri = new Uri (url);
			var retValue = new ApiResponse<bool> ();
			try {
				response = await httpClient.GetAsync (uri);
				await HandleResponse (response);

				var serialized = await response.Content.ReadAsStringAsync ();
				var taj = await Task.Run (() => JsonConvert.DeserializeObject<ApiResponse<TabellaJson>> (serialized));

				// This uses the same DisassociaAudit call as the disassociated step; only the
				// condition for posting back differs.
				var result = 0;
				foreach (Audit audit in taj.Response.Audit) {
					result = await App.Database.DisassociaAudit (audit.IdAudit);
					if (result < 0)
						break;
				}
				// Any result other than -1 continues, and the list is posted back whenever it is
				// not empty, even if the last local call returned 0.
				if (result == -1) {
					retValue.Response = false;
					retValue.Status = ApiStatus.Failed;
				} else {
					url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.PostSyncAuditCancellatiMethod);
					if (taj.Response.Audit.Count > 0) {
						var resultRemote = await PostAsync (url, taj.Response.Audit, codiceOperazione: codiceOperazione.ToString ());
						retValue.Response = resultRemote.IsSuccess;
						retValue.Status = resultRemote.IsSuccess ? ApiStatus.Succeeded : ApiStatus.Failed;
						retValue.ErrorMessage = resultRemote.ErrorMessage;
					} else {
						retValue.Response = true;
						retValue.Status = ApiStatus.Succeeded;
					}
				}
				return retValue;
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		}

		/// <summary>
		/// Allegati Senza Upload
		/// </summary>
		/// <returns>The catena audit progress async.</returns>
		/// <param name="codiceOperazione">Codice operazione.</param>
		public async Task<ApiResponse<bool>> GetAllegatiNoUploadAsync (Guid codiceOperazione, bool isLogin = false)
		{
			var retValue = new ApiResponse<bool> ();
			// During login the step does nothing and reports success.
			if (!isLogin) {
				if (!Settings.IsDeviceConnected) {
					return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
				}
				string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, codiceOperazione.ToString ());
				var url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.SyncAllegatiNoUploadMethod);
				var httpClient = CreateHttpClient (token);
				var response = new HttpResponseMessage ();
				var uri = new Uri (url);
				try {
					response = await httpClient.GetAsync (uri);
					await HandleResponse (response);

					var serialized = await response.Content.ReadAsStringAsync ();
					var list = await Task.Run (() => JsonConvert.DeserializeObject<ApiResponse<List<Guid>>> (serialized));

					int result = 0;
					// Each Guid identifies an attachment; ids with no local record are skipped and
					// leave result at its previous value.
					foreach (Guid guid in list.Response) {
						var aar = App.Database.GetAuditAllegatiRispostaFromIdAllegato (guid);
						if (aar != null) {
							// These database calls are synchronous, so the loop runs without
							// yielding.
							result = App.Database.UpdateAuditAllegatoRisposta (aar, false);
						}
						// A negative result stops the loop, but only -1 is treated as failure
						// below.
						if (result < 0)
							break;
					}
					if (result == -1) {
						retValue.Response = false;
						retValue.Status = ApiStatus.Failed;
					} else {
						retValue.Response = true;
						retValue.Status = ApiStatus.Succeeded;
					}
					return retValue;
				} catch (Exception ex) {
					Crashes.TrackError (ex);
					return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
				}
			} else {
				retValue.Response = true;
				retValue.Status = ApiStatus.Succeeded;
				return retValue;
			}
		}

		/// <summary>
		/// Post sull'url scelto.
		/// </summary>
		/// <returns>The async.</returns>
		/// <param name="url">URL</param>
		/// <param name="data">Data</param>
		/// <param name="header">Nonce</param>
		/// <param name="codiceOperazione">Codice operazione</param>
		public async Task<ApiResponse<bool>> PostAsync<T> (string url, T data, string header = "", string codiceOperazione = "")
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			// The operation code goes into the token as given; the empty default yields an empty
			// opCode claim.
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, codiceOperazione);
			var httpClient = CreateHttpClient (token);
			var uri = new Uri (url);

			try {
				// The data is serialized with Json.NET default settings, while the response is
				// read with _serializerSettings.
				var content = new StringContent (JsonConvert.SerializeObject (data));
				content.Headers.ContentType = new MediaTypeHeaderValue ("application/json");
				var response = await httpClient.PostAsync (uri, content, CancellationTokenSource.Token);
				await HandleResponse (response);
				// The server's ApiResponse is returned as it is, so its Status and ErrorMessage
				// reach the caller unchanged.
				return JsonConvert.DeserializeObject<ApiResponse<bool>> (await response.Content.ReadAsStringAsync (), _serializerSettings);
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		}

		/// <summary>
		/// Upload DataBase
		/// </summary>
		/// <returns>The database.</returns>
		public async Task<ApiResponse<bool>> PostDatabase (Guid codiceOperazione)
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, codiceOperazione.ToString ());
			var url = string.Format (Constants.BaseUrl, Constants.SyncUrl, Constants.PostSyncDatabaseMethod);
			var httpClient = CreateHttpClient (token);
			var uri = new Uri (url);

			try {
				// Reperiamo le tabelle
				var listaAudit = await App.Database.GetAuditsPost ();
				var listaDomande = await App.Database.GetAuditDomandeRispostePost ();
				var listaDettagli = await App.Database.GetAuditRisposteDettaglioPost ();
				var listaAllegati = await App.Database.GetAuditAllegatiRispostaPost ();
				var listaEvidenze = await App.Database.GetAuditEvidenzePost ();
				var listaGriglia = await App.Database.GetAuditGrigliaAllegatiPost ();
				var listaRisposteFirme = await App.Database.GetAuditRisposteFirmePost ();
				var listaDocumentiEsaminati = await App.Database.GetAuditDocumentiEsaminatiPost ();
				var listaDatiRollPitch = await App.Database.GetAuditDatiRollPitchPost ();
				var listaOreLavorate = await App.Database.GetAuditOreLavoratePost ();
				// Creamo l'oggetto data da inviare
				var data = new TabellaJson {
					Audit = listaAudit,
					AuditDomandeRisposte = listaDomande,
					AuditRisposteDettaglio = listaDettagli,
					AuditAllegatiRisposta = listaAllegati,
					AuditEvidenze = listaEvidenze,
					AuditGrigliaAllegati = listaGriglia,
					AuditRisposteFirme = listaRisposteFirme,
					AuditDocumentiEsaminati = listaDocumentiEsaminati,
					AuditDatiRollPitch = listaDatiRollPitch,
					AuditOreLavorate = listaOreLavorate
				};
				// Dichiarazione variabili check esito upload files
				ApiResponse<bool> resultUploadAllegati = new ApiResponse<bool> {
					ErrorMessage = String.Empty,
					Response = true,
					Status = ApiStatus.Succeeded
				};
				ApiResponse<bool> resultUploadRisposteFirme = new ApiResponse<bool> {
					ErrorMessage = String.Empty,
					Response = true,
					Status = ApiStatus.Succeeded
				};
				ApiResponse<bool> resultUploadAuditFirmati = new ApiResponse<bool> {
					ErrorMessage = String.Empty,
					Response = true,
					Status = ApiStatus.Succeeded
				};

				// Se ci sono allegati o firme risposta da inviare 
				if (listaAllegati.Count > 0 || listaRisposteFirme.Count > 0 || listaAudit.Where (w => w.IdStato == (int)StatoAudit.Completato).Count () > 0) {
					// Files are uploaded before the JSON post, and only when there are
					// attachments, answer signatures or completed audits; for example two
					// attachments and no completed audits send the two attachments and an empty
					// audit list.
					var temp = await UploadFiles (listaAllegati, listaRisposteFirme, listaAudit.Where (w => w.IdStato == (int)StatoAudit.Completato).ToList ());
					resultUploadAllegati = temp.ResultUploadAllegati;
					resultUploadRisposteFirme = temp.ResultUploadRisposteFirme;
					resultUploadAuditFirmati = temp.ResultUploadAuditFirmati;
				}

				// The JSON post goes ahead whatever the file upload results; those results only
				// limit which tables are marked afterwards.
				var content = new StringContent (JsonConvert.SerializeObject (data));
				content.Headers.ContentType = new MediaTypeHeaderValue ("application/json");
				var response = await httpClient.PostAsync (uri, content, CancellationTokenSource.Token);
				await HandleResponse (response);
				var serialized = await response.Content.ReadAsStringAsync ();
				var result = JsonConvert.DeserializeObject<ApiResponse<SyncAuditRisposteDettaglio>> (serialized, _serializerSettings);
				// Tables are marked as posted only after the server reports success and only when
				// their list is not empty.
				if (result.IsSuccess) {
					// Audits, attachments and answer signatures are also gated on the matching
					// file upload, so rows whose files failed are not passed to their after-post
					// update.
					if (listaAudit.Count > 0 && resultUploadAuditFirmati.IsSuccess)
						await App.Database.UpdateAuditAfterPost (listaAudit);
					if (listaDomande.Count > 0)
						await App.Database.UpdateAuditDomandeRisposteAfterPost (listaDomande);
					// The details are updated from the list the server returned rather than from
					// the local list that was sent.
					if (listaDettagli.Count > 0)
						await App.Database.UpdateAuditRisposteDettaglioAfterPost (result.Response.ListaAuditRisposteDettaglio);
					if (listaAllegati.Count > 0 && resultUploadAllegati.IsSuccess)
						await App.Database.UpdateAuditAllegatiRispostaAfterPost (listaAllegati);
					if (listaEvidenze.Count > 0)
						await App.Database.UpdateAuditEvidenzeAfterPost (listaEvidenze);
					if (listaGriglia.Count > 0)
						await App.Database.UpdateAuditGrigliaAllegatiAfterPost (listaGriglia);
					if (listaRisposteFirme.Count > 0 && resultUploadRisposteFirme.IsSuccess)
						await App.Database.UpdateAuditRisposteFirmeAfterPost (listaRisposteFirme);
					if (listaDocumentiEsaminati.Count > 0)
						await App.Database.UpdateAuditDocumentiEsaminatiAfterPost (listaDocumentiEsaminati);
					if (listaDatiRollPitch.Count > 0)
						await App.Database.UpdateAuditDatiRollPitchAfterPost (listaDatiRollPitch);
					if (listaOreLavorate.Count > 0)
						await App.Database.UpdateAuditOreLavorateAfterPost (listaOreLavorate);
				}
				// Response comes from the Result field inside the server's payload, while Status
				// and ErrorMessage come from the outer response.
				return new ApiResponse<bool> {
					Response = result.Response.Result,
					ErrorMessage = result.ErrorMessage,
					Status = result.Status
				}; 
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		}

		/// <summary>
		/// Upload del singolo file allegato o firma.
		/// </summary>
		/// <returns>The file async.</returns>
		/// <param name="file">File da inviare.</param>
		/// <param name="fileName">Nome del file.</param>
		public async Task<ApiResponse<bool>> UploadFileAsync (Stream file, string fileName, string fileType)
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, string.Empty);
			// The file type goes into the query string, for example TipoAllegato=Sign for answer
			// signatures and SignComplete for completed audit signatures.
			var url = string.Format (Constants.BaseUrl, Constants.ApiUrl, Constants.UploadFilesMethod) +
					"?TipoAllegato=" + fileType;
			var httpClient = CreateHttpClient (token);
			var uri = new Uri (url);

			try {
				// The caller owns the stream and must keep it open until this call has returned.
				var content = new StreamContent (file);
				content.Headers.ContentDisposition = new ContentDispositionHeaderValue ("form-data") {
					Name = "file",
					FileName = fileName
				};
				content.Headers.ContentType = new MediaTypeHeaderValue ("application/x-www-form-urlencoded");
				// The file is sent as a single multipart part named file, with the given file name
				// in its Content-Disposition.
				using (var formData = new MultipartFormDataContent ()) {
					formData.Add (content);
					var response = await httpClient.PostAsync (uri, formData, CancellationTokenSource.Token);
					await HandleResponse (response);
					return JsonConvert.DeserializeObject<ApiResponse<bool>> (await response.Content.ReadAsStringAsync (), _serializerSettings);
				}
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		}

		/// <summary>
		/// Invio lista riassuntiva
		/// </summary>
		/// <returns>The service.</returns>
		public async Task<bool> NotificaListaOldAsync (int idAudit, int? idCategoria, string pageLink)
		{
			if (!Settings.IsDeviceConnected) {
				return false;
			}
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, string.Empty);

			// For example idAudit 12, idCategoria 3 and pageLink p give
			// {root}/include/p?id_audit=12&invia_lista=1&id_categoria=3; without a category the
			// parameter is sent empty.
			var url = string.Format ("{0}/include/{1}?id_audit={2}&invia_lista=1", Constants.ApacheRootUrl, pageLink, idAudit);
			if (idCategoria.HasValue) {
				url = string.Format ("{0}&id_categoria={1}", url, idCategoria);
			} else {
				url += "&id_categoria=";
			}
			var httpClient = CreateHttpClient (token);
			var response = new HttpResponseMessage ();
			var uri = new Uri (url);
			var retValue = true;
			try {
				response = await httpClient.GetAsync (uri);
				await HandleResponse (response);

				var result = await response.Content.ReadAsStringAsync ();
				AlertModel alertModel = new AlertModel {
					Title = Resx.AppResources.StringAlertGenericoTitle,
					OkButton = Resx.AppResources.StringButtonOK
				};
				// The checks run in order and the first match wins, so a body containing both True
				// and KO shows the success message.
				if (result.Trim ().IndexOf ("True") >= 0) {
					alertModel.Description = Resx.AppResources.StringMessageSendListaOK;
				} else if (result.Trim ().IndexOf ("KO") >= 0) {
					alertModel.Description = Resx.AppResources.StringMessageSendListaNull;
				} else if (result.Trim ().IndexOf ("MIT") >= 0) {
					alertModel.Description = Resx.AppResources.StringMessageSendListaMit;
				} else {
					alertModel.Description = Resx.AppResources.StringMessageSendListaKO;
				}
				await App.ShowAlert (alertModel);
				// Returns true after showing the alert whatever message was chosen; false comes
				// only when offline or when an exception is caught.
				return retValue;
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				await FunctionsHelper.Log ("NotificaListaOldAsync", ex.Message, false);
				return false;
			}
		}

		public async Task<ApiResponse<bool>> NotificaListaNewAsync (int idAudit, int? idCategoria, string pageLink)
		{
			if (!Settings.IsDeviceConnected) {
				return ToFailedResponse<bool> (String.Empty, ApiStatus.NotAvailable);
			}
			string token = GetUserTokenAsync (Settings.User, Settings.DeviceId, string.Empty);
			// The URL is joined from RootUrl with slashes instead of going through the BaseUrl
			// format used elsewhere.
			var url = Constants.RootUrl + "/" + Constants.SyncUrl + "/" + Constants.SendListaLavoriMethod;
			var httpClient = CreateHttpClient (token);
			var uri = new Uri (url);

			try {
				// The request always asks the server to send the list and names the current user
				// from Settings.
				SyncListaLavori model = new SyncListaLavori {
					IdAudit = idAudit,
					IdCategoria = idCategoria,
					InviaLista = true,
					IdUtente = Settings.UserId
				};

				var content = new StringContent (JsonConvert.SerializeObject (model));
				content.Headers.ContentType = new MediaTypeHeaderValue ("application/json");
				var response = await httpClient.PostAsync (uri, content, CancellationTokenSource.Token);
				await HandleResponse (response);
				return JsonConvert.DeserializeObject<ApiResponse<bool>> (await response.Content.ReadAsStringAsync (), _serializerSettings);
			} catch (Exception ex) {
				Crashes.TrackError (ex);
				return ToFailedResponse<bool> (ex.Message, ApiStatus.SyncError);
			}
		}
	}
}
