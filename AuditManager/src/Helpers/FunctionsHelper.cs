/*
 * Static helpers for a Xamarin.Forms audit app: colour and image-path lookup, JSON cloning,
 * runtime type checks, ordering by member name, session login and logout, local logging, audit
 * state changes and downloading server files into local folders. Downloads run from a public entry
 * point (DownloadImagesAudit, DownloadImagesUtenti, DownloadFile, DownloadHelpFile) through
 * GetFileDownloadUrl, which builds the server URL, to the private Download, which writes the file
 * under a folder and returns a DownloadMessage. The caller then stores the local path and sets the
 * row's downloaded flag through App.Database. Most entry points first try an attachment-style URL
 * and, if that fails, retry with a plain root URL. State is shared through Settings, the static
 * lists on App and App.Database, and most failures are written to the local Log table through Log
 * instead of being thrown.
 */
using AuditManager.Extensions;
using AuditManager.Interfaces;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using AuditManager.Resx;
using AuditManager.Services;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using AuditManager.Shared.Types;
using AuditManager.Views;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Settings;
using Syncfusion.SfPicker.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Formatting = Newtonsoft.Json.Formatting;
using Settings = AuditManager.Settings;

namespace AuditManager.Helpers
{
    /// <summary>
    /// Every member shown is static, so the empty public constructor only allows an instance to
    /// exist and gives it no state.
    /// </summary>
    public class FunctionsHelper
    {
        public FunctionsHelper()
        {
            
        }

        /// <summary>
        /// Looks the key up in Application.Current.Resources and casts the entry to Color, so a key
        /// that names a resource of another type fails at the cast. A null or empty name gives
        /// Transparent without touching the resources.
        /// </summary>
        public static Color GetColorFromResource(string resourceName)
        {
            if (!string.IsNullOrEmpty(resourceName))
            {
                return (Color)Application.Current.Resources[resourceName];
            }
            else
            {
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Expects "#AARRGGBB" when rgba is true, with alpha first, or "#RRGGBB" when it is false,
        /// the form the NC state colours come in. Shorter strings throw.
        /// </summary>
        public static Color GetColorFromHexString(string hexValue, bool rgba = false)
        {
            // Replace strips every '#' in the string, not only a leading one, and the digit pairs
            // are then read from the start of what remains.
            hexValue = hexValue.Replace("#", "");

            if (rgba)
            {
                // Example with alpha first: "#80FF0000" gives a = 0x80 = 128, r = 255, g = 0 and b
                // = 0, a half-transparent red.
                byte a = System.Convert.ToByte(hexValue.Substring(0, 2), 16);
                byte r = System.Convert.ToByte(hexValue.Substring(2, 2), 16);
                byte g = System.Convert.ToByte(hexValue.Substring(4, 2), 16);
                byte b = System.Convert.ToByte(hexValue.Substring(6, 2), 16);
                return Color.FromRgba(r, g, b, a);
            }
            else
            {
                // Example: "#00FF00" gives r = 0, g = 255 and b = 0. Any characters after the
                // sixth digit are ignored, so an eight-digit value read without rgba takes its
                // alpha pair as red.
                byte r = System.Convert.ToByte(hexValue.Substring(0, 2), 16);
                byte g = System.Convert.ToByte(hexValue.Substring(2, 2), 16);
                byte b = System.Convert.ToByte(hexValue.Substring(4, 2), 16);
                return Color.FromRgb(r, g, b);
            }
        }

        /// <summary>
        /// Returns a colour identifier for an answer. An empty answer gets "SecondMainColor" for
        /// any question type, the choice-type questions get a constant picked by the answer code,
        /// the free-form types get ColoreRispostaOK, and every other case gets an empty string.
        /// </summary>
        public static string GetColoreRisposta(string risposta, int idTipoDomanda)
        {
            var retValue = string.Empty;

            // This check runs before the question type is looked at, so an unanswered question of
            // any type gets the same colour.
            if (string.IsNullOrEmpty(risposta))
            {
                retValue = "SecondMainColor";
                return retValue;
            }

            switch (idTipoDomanda)
            {
                case (int)AuditManager.Shared.Types.QuestionTypes.SceltaMultipla:
                case (int)AuditManager.Shared.Types.QuestionTypes.SceltaSingola:
                case (int)AuditManager.Shared.Types.QuestionTypes.SceltaMultiplaEmoticons:
                case (int)AuditManager.Shared.Types.QuestionTypes.SceltaSingolaEmoticons:
                case (int)AuditManager.Shared.Types.QuestionTypes.SceltaDatoDescrittivo:
                    // The answer is compared as an exact string against "1", "2", "3" and "0". Any
                    // other value, such as "4" or " 1", matches no case and leaves the empty
                    // string.
                    switch (risposta)
                    {
                        case "1":
                            retValue = AuditManager.Shared.Constants.Constants.ColoreRispostaOK;
                            break;
                        case "2":
                            retValue = AuditManager.Shared.Constants.Constants.ColoreRispostaNA;
                            break;
                        case "3":
                            retValue = AuditManager.Shared.Constants.Constants.ColoreRispostaNT;
                            break;
                        case "0":
                            retValue = AuditManager.Shared.Constants.Constants.ColoreRispostaKO;
                            break;
                    }
                    break;

                // For these types any non-empty answer counts as OK, and its content is never
                // inspected.
                case (int)AuditManager.Shared.Types.QuestionTypes.CampoModificabile:
                case (int)AuditManager.Shared.Types.QuestionTypes.DatoDescrittivo:
                case (int)AuditManager.Shared.Types.QuestionTypes.Geo:
                case (int)AuditManager.Shared.Types.QuestionTypes.Galleria:
                case (int)AuditManager.Shared.Types.QuestionTypes.Destinazioni:
                case (int)AuditManager.Shared.Types.QuestionTypes.Consegne:
                    retValue = AuditManager.Shared.Constants.Constants.ColoreRispostaOK;
                    break;
            }

            // Question types listed in neither group also reach this line with retValue still
            // empty.
            return retValue;
        }

        /// <summary>
        /// On UWP images are resolved from the Images subfolder, so "logo.png" becomes
        /// "Images\\logo.png". On other platforms the name is passed through unchanged.
        /// </summary>
        public static ImageSource SetImageSource(string pathImage)
        {
            ImageSource retValue = null;

            if (Device.RuntimePlatform == Device.UWP)
            {
                retValue = ImageSource.FromFile("Images\\" + pathImage);
            }
            else
            {
                retValue = ImageSource.FromFile(pathImage);
            }

            return retValue;
        }

        /// <summary>
        /// Applies the same UWP prefix rule as SetImageSource but returns the path as a string for
        /// code that takes a file name instead of an ImageSource.
        /// </summary>
        public static string SetImageString(string pathImage)
        {
            var retValue = pathImage;

            if (Device.RuntimePlatform == Device.UWP)
            {
                retValue = "Images\\" + pathImage;
            }

            return retValue;
        }

        /// <summary>
        /// Makes a deep copy through a Json.NET round trip, so only the members Json.NET serialises
        /// survive in the copy. ObjectCreationHandling.Replace makes deserialisation build new
        /// collections instead of adding into ones a constructor already fills, so such items are
        /// not duplicated.
        /// </summary>
        public static T Clone<T>(T source)
        {
            // The type check runs before the null check, so a null source of a type not marked
            // serializable still throws ArgumentException.
            if (!typeof(T).GetTypeInfo().IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            if (ReferenceEquals(source, null))
            {
                // A null source gives default(T) without any serialisation.
                return default;
            }

            var deserializationSettings = new JsonSerializerSettings
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            return JsonConvert.DeserializeObject<T>(
                JsonConvert.SerializeObject(source), deserializationSettings);
        }

        /// <summary>
        /// True only when the runtime type is a constructed ObservableCollection&lt;T&gt; itself. A
        /// class derived from it fails, because GetType returns the derived type, which is either
        /// not generic or has another generic definition.
        /// </summary>
        public static bool IsObservableCollection(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            Type type = obj.GetType();
            return obj is System.Collections.IList &&
                   type.IsGenericType &&
                   type.GetGenericTypeDefinition() == typeof(ObservableCollection<>);
        }

        /// <summary>
        /// Same test for List&lt;T&gt;. For example, an ObservableCollection&lt;int&gt; or an int[]
        /// both give false here, although both are IList.
        /// </summary>
        public static bool IsList(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            Type type = obj.GetType();
            return obj is System.Collections.IList &&
                   type.IsGenericType &&
                   type.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>
        /// Checks the runtime type's interfaces for any constructed IEnumerable&lt;T&gt;, so
        /// arrays, lists, dictionaries and string (IEnumerable&lt;char&gt;) all return true.
        /// </summary>
        public static bool IsIEnumerable(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            return obj.GetType().GetInterfaces().Any(i => i.IsGenericType &&
                                                          i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
        }

        /// <summary>
        /// Adds up X and Y of the view and of each ancestor, up to and including the element whose
        /// Parent is App. Example: a button at (10, 20) inside a layout at (0, 100) on a page at
        /// (0, 0) gives (10, 120). The view must be attached to a tree that reaches App, and every
        /// ancestor is cast to VisualElement, so a parent of another type throws
        /// InvalidCastException.
        /// </summary>
        public static (double x, double y) GetScreenCoordinates(VisualElement view)
        {
            double posX = view.X;
            double posY = view.Y;

            // When the view's own parent is App, the loop is skipped and the view's X and Y are
            // returned as they are.
            if (view.Parent.GetType() != typeof(App))
            {
                VisualElement parent = (VisualElement) view.Parent;

                while (!ReferenceEquals(parent, null))
                {
                    posX += parent.X;
                    posY += parent.Y;

                    // The element whose Parent is App has already been added above, and setting
                    // parent to null ends the loop there.
                    if (parent.Parent.GetType() == typeof(App))
                    {
                        parent = null;
                    }
                    else
                    {
                        parent = (VisualElement) parent.Parent;
                    }
                }
            }

            return (posX, posY);
        }

        /// <summary>
        /// The returned time is the start mark to pass back later to DispatcherTimerEnd together
        /// with the audit id and page name.
        /// </summary>
        public static DateTimeOffset DispatcherTimerSetup()
        {
            return DateTimeOffset.Now;
        }

        /// <summary>
        /// Being async void, this returns to its caller at the first await, and the caller can
        /// neither await it nor observe its exceptions.
        /// </summary>
        public static async void DispatcherTimerEnd(DateTimeOffset startTime, int idAudit, string pagina)
        {
            var timeSpan = DateTimeOffset.Now - startTime;
            // The cast truncates the elapsed time to whole seconds, so 90.8 seconds is stored as
            // 90.
            var secondsSpan = (int)timeSpan.TotalSeconds;
            // A row is written only when at least one of the audit's types has FlagConteggioOre
            // set.
            var tipoAudit = App.Database.GetAuditTipiAudit(idAudit).Any(a => a.FlagConteggioOre == true);

            if (tipoAudit)
            {
                // GiornoLavoro is the day at the moment of saving, so a span that crosses midnight
                // is recorded under the later day.
                var oreLavoro = new AuditOreLavorate
                {
                    IdAudit = idAudit,
                    Pagina = pagina,
                    GiornoLavoro = DateTime.Today,
                    SecondiLavoro = secondsSpan
                };

                await App.Database.InsertAuditOreLavorate(oreLavoro);
            }
        }

        /// <summary>
        /// parametro lists clauses separated by "|||", each a member name optionally followed by a
        /// space and a direction. For example, "Nome ASC|||Data DESC" orders by Nome ascending and
        /// then by Data descending.
        /// </summary>
        public static IQueryable<T> CustomOrderBy<T>(string parametro, IQueryable<T> list)
        {
            // count tells the first clause, which starts the ordering on list, from later ones,
            // which add ThenBy to the ordering built so far.
            int count = 0;
            // Starting from an empty queryable means that a null or empty parametro returns no
            // rows instead of the unordered list.
            IQueryable<T> retValue = Enumerable.Empty<T>().AsQueryable();

            if (!string.IsNullOrEmpty(parametro))
            {
                foreach (string orderByParam in parametro.SplitString("|||"))
                {
                    var arrOrderByParam = orderByParam.SplitString(" ");

                    var orderBy = arrOrderByParam[0];
                    
                    // With no second piece the direction defaults to ASC, and any piece after the
                    // second is ignored.
                    var orderByType = arrOrderByParam.Length > 1 ? arrOrderByParam[1] : "ASC";

                    if (count == 0)
                    {
                        // The comparison with "DESC" is case-sensitive, so "desc" or "Desc" sorts
                        // ascending.
                        retValue = list.OrderByOrderedQueryable(orderBy, orderByType.Equals("DESC"));
                    }
                    else
                    {
                        retValue = retValue.ThenByQueryable(orderBy, orderByType.Equals("DESC"));
                    }

                    count++;
                }
            }

            return retValue;
        }

        public static async Task Login(string email, string password, AuditUtenti response)
        {
            //Valorizzazione variabili locali
            Settings.User = email;
            // Credentials and identity go into Settings before any await, so they are set even if
            // the image download that follows fails.
            Settings.Password = password;
            Settings.UserId = response.IdUtente;
            // The display name is Nome and Cognome joined with one space, and a null part becomes
            // an empty string in the concatenation.
            Settings.UserName = response.Nome + " " + response.Cognome;
            
            //Setting del tema e impostazione del riferimento diretto al tema
            Settings.SetTheme(response.EnumTema);
            // SetTheme applies the theme, while Theme keeps its integer value for later reads.
            Settings.Theme = (int)response.EnumTema;

            //Download delle immagini
            await DownloadImagesUtenti(response);
            Settings.UserImage = response.Immagine;
        }

        /// <summary>
        /// Local data is cleared only when the server logout succeeds. On failure nothing local
        /// changes and the current page stays.
        /// </summary>
        public static async Task Logout()
        {
            NetworkService network = new NetworkService();

            var apiResponse = await network.LogoutService();
            if (apiResponse.IsSuccess)
            {
                // The database is deleted before the files, and DeleteFiles skips the database
                // folder, so the two steps do not overlap.
                await App.Database.DeleteDatabaseAsync();

                Settings.UserName = string.Empty;
                Settings.Password = string.Empty;
                Settings.User = string.Empty;
                Settings.IsAppOnline = true;
                Settings.UserImage = string.Empty;

                // These static selections on App are replaced with new empty lists so that the
                // next session starts without the previous user's choices.
                App.TipiAuditSelezionati = new List<TipiAudit>();
                App.SoggettiSelezionati = new List<AuditSoggetti>();
                App.MotivazioniSelezionate = new List<Motivazioni>();
                App.ListaValoriRisposteSelezionati = new List<ValoriRisposta>();
                App.IndexDettaglio = 0;
                App.IndexDomanda = 0;

                // Removes the downloaded files in the working subfolders under the root path; see
                // DeleteFiles for which files are kept.
                DeleteFiles();

                // Replacing MainPage drops the whole navigation stack, so the user cannot go back
                // to the pages of the closed session.
                Application.Current.MainPage = new LoginPage();
            }
        }

        /// <summary>
        /// Log under the parameter names some view models use; the message may be left out.
        /// </summary>
        public static Task Log(string NomeMetodo, string Log = null)
        {
            // Forwards to the three-argument overload with insertDb set to true, so a message left
            // out is stored as a null ExceptionMessage.
            return FunctionsHelper.Log(NomeMetodo, Log, true);
        }

        /// <summary>
        /// With insertDb false nothing is written. Otherwise one row is added, stamped with the
        /// current time, device and user, and every row written here has EsitoOperazione set to
        /// false.
        /// </summary>
        public static async Task Log(string operazione, string messaggio, bool insertDb = true)
        {
            if (insertDb)
            {
                var log = new Log
                {
                    DataOperazione = DateTime.Now,
                    DeviceOperazione = Settings.DeviceId,
                    EsitoOperazione = false,
                    ExceptionMessage = messaggio,
                    Operazione = operazione,
                    UtenteOperazione = Settings.User
                };

                await App.Database.InsertLogAsync(log);
            }
        }

        /// <summary>
        /// Does nothing if the state is unchanged. Any real change marks the audit as
        /// unsynchronised. State 3 (in progress, the default) also stamps DataProgress.
        /// </summary>
        public static async Task UpdateStatoAudit(Audit audit, int nuovoStato = 3) {

            // Only IdStato is compared, so calling twice with the same state writes to the
            // database once.
            if (audit.IdStato != nuovoStato)
            {
                audit.IdStato = nuovoStato;
                audit.DataModifica = DateTime.Now;
                audit.Sincronizzato = false;
                // DataSincronizzato is cleared together with Sincronizzato, so the audit no longer
                // carries the time of its last sync.
                audit.DataSincronizzato = null;

                if (nuovoStato == 3)
                {
                    audit.DataProgress = DateTime.Now;
                }

                await App.Database.UpdateAudit(audit);
            }

        }

        /// <summary>
        /// Returns DoUpdate true when the file already exists or was fetched with status 200, and
        /// FilePath is the combined path even when the download failed. A file that already exists
        /// under that name is reused without contacting the server.
        /// </summary>
        private static async Task<DownloadMessage> Download(string url, string folderPath, string fileName,
            int? idAudit, bool needsAuthentication = false)
        {
            var okUpdate = false;

            // CreateDirectory also creates any missing parent folders of folderPath.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            var filePath = Path.Combine(folderPath, fileName);

            // A file name that resolves outside folderPath, such as one containing "..", is logged
            // with the URL and rejected with DoUpdate false, and nothing is written.
            if (!IsPathInsideFolder(folderPath, filePath))
            {
                await Log("Download", url + " - " + fileName, true);
                return new DownloadMessage { DoUpdate = false, FilePath = filePath };
            }

            if (!File.Exists(filePath))
            {
                try
                {
                    var network = new HttpClient();

                    HttpResponseMessage response;

                    //Se il file in oggetto richiede l'autenticazione per il download
                    if (needsAuthentication)
                    {
                        // With authentication the server path is not fetched directly: it is
                        // posted as the form field filePath, with the audit id, to the fixed
                        // download endpoint under RootUrl. idAudit must have a value on this
                        // branch.
                        var urlDownload = AuditManager.Shared.Constants.Constants.RootUrl
                                          + "/" + Constants.DownloadUrl
                                          + "/" + Constants.DownloadFilesMethod;

                        var values = new Dictionary<string, string>
                        {
                            { "filePath", url },
                            { "idAudit", idAudit.Value.ToString() }
                        };

                        var content = new FormUrlEncodedContent(values);

                        response = await network.PostAsync(urlDownload, content);
                    }
                    else
                    {
                        response = await network.GetAsync(url);
                    }

                    // Only status 200 counts as success. Any other code, such as 204 or 404, is
                    // logged together with the URL and the download fails.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        byte[] data = await response.Content.ReadAsByteArrayAsync();
                        // The whole response body is read into memory and then written in one
                        // call. The file did not exist before, so nothing on disk is overwritten.
                        File.WriteAllBytes(filePath, data);

                        okUpdate = true;
                    }
                    else
                    {
                        await Log("Download", url + " - " + response.StatusCode, true);
                        okUpdate = false;
                    }
                }
                catch (Exception ex)
                {
                    // Network and file errors are logged and reported as DoUpdate false, not
                    // thrown to the caller.
                    await Log("Download", ex.Message, true);
                    okUpdate = false;
                }
            }
            else
            {
                // An existing file counts as a successful download, with no check that it matches
                // the server copy.
                okUpdate = true;
            }

            return new DownloadMessage { DoUpdate = okUpdate, FilePath = filePath };
        }

        /// <summary>
        /// Compares the full paths with an ordinal prefix test. The trailing separator added below
        /// keeps "/root/Img" from matching "/root/Img2/a.png". An empty folderPath stands for the
        /// current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string folderPath, string filePath)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }

            var fileFull = Path.GetFullPath(filePath);
            return fileFull.StartsWith(baseFull, StringComparison.Ordinal);
        }

        /// <summary>
        /// Downloads the audit's own image first. The categories, users, checklist items and maps
        /// follow only if that image was already downloaded or its download succeeded.
        /// </summary>
        public static async Task DownloadImagesAudit(int idAudit)
        {
            //Download delle immagini per la visualizzazione dati offline
            var retValue = true;

            //Download immagine audit
            var audit = await App.Database.GetAuditAsync(idAudit);
            if (!audit.ImmagineScaricata)
            {
                retValue = await DownloadImagesAudit(idAudit, 0, audit.Immagine, Images.Audit);
            }

            // If the audit image download fails, none of the later images for this audit are
            // fetched on this call.
            if (retValue) {

                //Download immagini categoria
                retValue = await DownloadImagesCategorieAudit(idAudit);

                //Download immagini utenti
                retValue = await DownloadImagesUtentiAudit(idAudit);

                //Download immagini checklist
                var checklist = await App.Database.GetAuditChecklistByAuditAsync(idAudit);
                // Only checklist rows not yet marked as downloaded are fetched, so a repeated call
                // skips rows already done.
                foreach (var item in checklist.Where(w => !w.ImmagineScaricata))
                {
                    retValue = await DownloadImagesAudit(idAudit, item.IdCheckList, item.Immagine, Images.Checklist);
                }

                //Download immagini mappe
                var listaAllegati = App.Database.GetListaAllegati(idAudit);
                foreach (var item in listaAllegati.Where(w => !w.Scaricato))
                {
                    // Only attachments available offline whose TipoDocumento is exactly "Mappa"
                    // are fetched here, and they are stored as the Mappe kind.
                    if (item.DisponibileOffline && item.TipoDocumento.Equals("Mappa"))
                    {
                        retValue = await DownloadImagesAudit(idAudit, item.PKID, item.PathAllegato, Images.Mappe);
                    }
                }

            }

        }

        /// <summary>
        /// Downloads every category image not yet marked as downloaded. The result reflects only
        /// the last attempt in the loop, and it is true when nothing was pending.
        /// </summary>
        public static async Task<bool> DownloadImagesCategorieAudit(int idAudit)
        {
            var retValue = true;
            var categorie = App.Database.GetAuditCategorie(idAudit);
            foreach (var item in categorie.Where(w => !w.ImmagineScaricata))
            {
                retValue = await DownloadImagesAudit(idAudit, item.PKID, item.Immagine, Images.Categoria);
            }

            return retValue;
        }

        /// <summary>
        /// Fetches the audit user's image and signature, skipped when no user row exists, and then
        /// the image and signature of each person on the audit. The result reflects only the last
        /// attempt.
        /// </summary>
        public static async Task<bool> DownloadImagesUtentiAudit(int idAudit)
        {
            var retValue = true;

            var utente = await App.Database.GetAuditUtentiByAudit(idAudit);
            if (utente != null && !utente.ImmagineScaricata)
            {
                retValue = await DownloadImagesAudit(idAudit, utente.IdUtente, utente.Immagine, Images.UtenteApp);
            }

            if (utente != null && !utente.FirmaScaricata)
            {
                retValue = await DownloadImagesAudit(idAudit, utente.IdUtente, utente.Firma, Images.FirmaAppUtente);
            }

            var persone = await App.Database.GetAuditPersone(idAudit);
            foreach (var item in persone.Where(w => !w.ImmagineScaricata))
            {
                retValue = await DownloadImagesAudit(idAudit, item.IdPersona, item.Immagine, Images.UtenteClient);
            }

            // Signatures are fetched in a second pass over the same persone list, after all of the
            // images.
            foreach (var item in persone.Where(w => !w.FirmaScaricata))
            {
                retValue = await DownloadImagesAudit(idAudit, item.IdPersona, item.Firma, Images.FirmaClientePersona);
            }

            return retValue;
        }

        /// <summary>
        /// Builds the URL from the stored path, saves the file in a folder named after the URL's
        /// second-to-last segment, and then records the local path on the matching row. Example:
        /// "/Allegati/Categorie/cat1.png" becomes RootUrl + "/Allegati/Categorie/cat1.png", which
        /// is saved as "cat1.png" in the folder "CATEGORIE".
        /// </summary>
        public static async Task<bool> DownloadImagesAudit(int idAudit, int chiaveTabella, string image,
            Images tipoImmagine)
        {
            var message = new DownloadMessage();

            //Verifica se il valore della variabile image -> file che dovranno essere scaricati è vuoto
            //Se e' vuoto non scarico nulla

            if (!string.IsNullOrEmpty(image))
            {

                //Preparazione della string dell'url per il download dell'immagine dal server
                var url = GetFileDownloadUrl(image);

                //Suddivido gli url in stringhe per rimuovere dal percorso prima dell'ultima /
                //quindi nelle sezioni di codice successive eliminarlo
                var splitUrl = url.Split(
                    new string[] {"/"}, StringSplitOptions.RemoveEmptyEntries);

                // The folder is the second-to-last non-empty segment of the URL, upper-cased. The
                // file name on the next line is the last segment.
                var categoryFolder = splitUrl.Reverse().Skip(1).Take(1).DefaultIfEmpty().FirstOrDefault()
                    .ToUpper();
                var fileName = url.Split(
                    new string[] {"/"}, StringSplitOptions.RemoveEmptyEntries).Last();

                // Attachments get their own folder for each audit, such as "ALLEGATI_12" for audit
                // 12, so files from different audits do not share a folder.
                if (tipoImmagine == Images.Allegati)
                {
                    categoryFolder = $"{categoryFolder}_{idAudit}";
                }

                //Determino la path in locale per salvare il file
                var folderPath = Path.Combine(AttachHelper.GetRootPath(), categoryFolder);

                //Richiamo il metodo di download dal server
                message = await Download(url, folderPath, fileName, idAudit);

                //Se non riesce il download con il path dell'allegato view nel caso
                //l'utente loggato non ha l'autorizzazione riprovo
                if (!message.DoUpdate)
                {
                    // The retry drops the "/Allegati" prefix, giving RootUrl plus the plain path,
                    // but keeps the same folder and file name, so a success lands in the same
                    // place. Download treats an existing file as a success, so the retry only
                    // happens when the file was absent and the first fetch failed.
                    url = GetFileDownloadUrl(image, false);

                    message = await Download(url, folderPath, fileName, idAudit);
                }
            }

            //Il metodo Download eseguirà la procedura di aggiornamento immagine
            //Se è stato ottenuto il file
            if (message.DoUpdate)
            {

                try
                {
                    //Scelta del metodo di update delle immagini locale a seconda del tipo
                    //di immagine che viene passata al metodo
                    switch (tipoImmagine)
                    {
                        // For an audit image both the audit and its soggetto row receive the same
                        // local path, each only if it was not already marked as downloaded.
                        case Images.Audit:
                        {
                            var itemLocal = await App.Database.GetAuditAsync(idAudit);
                            if (!itemLocal.ImmagineScaricata)
                            {
                                itemLocal.Immagine = message.FilePath;
                                itemLocal.ImmagineScaricata = message.DoUpdate;
                                await App.Database.UpdateAudit(itemLocal);
                            }

                            var itemSoggettoAudit = await App.Database.GetAuditSoggettiByAuditAsync(idAudit);
                            // This break leaves the switch, so an already-downloaded soggetto is
                            // left untouched.
                            if (itemSoggettoAudit.ImmagineScaricata) break;
                            itemSoggettoAudit.Immagine = message.FilePath;
                            itemSoggettoAudit.ImmagineScaricata = message.DoUpdate;
                            await App.Database.UpdateAuditSoggetti(itemSoggettoAudit);
                            break;
                        }
                        case Images.Categoria:
                        {
                            var item = await App.Database.GetAuditCategoria(chiaveTabella);
                            if (item.ImmagineScaricata) break;
                            item.Immagine = message.FilePath;
                            item.ImmagineScaricata = message.DoUpdate;
                            await App.Database.UpdateAuditCategoria(item);
                            break;
                        }
                        case Images.FirmaAppUtente:
                        {
                            var item = await App.Database.GetAuditUtentiByAudit(idAudit);
                            if (item.FirmaScaricata) break;
                            item.Firma = message.FilePath;
                            item.FirmaScaricata = message.DoUpdate;
                            await App.Database.UpdateAuditUtenti(item);
                            break;
                        }
                        case Images.Checklist:
                        {
                            var item = await App.Database.GetAuditChecklistAsync(idAudit, chiaveTabella);
                            if (item.ImmagineScaricata) break;
                            item.Immagine = message.FilePath;
                            item.ImmagineScaricata = message.DoUpdate;
                            await App.Database.UpdateAuditChecklist(item);
                            break;
                        }
                        case Images.UtenteApp:
                        {
                            var item = await App.Database.GetAuditUtentiByAudit(idAudit);
                            if (item.ImmagineScaricata) break;
                            item.Immagine = message.FilePath;
                            item.ImmagineScaricata = message.DoUpdate;
                            await App.Database.UpdateAuditUtenti(item);
                            break;
                        }
                        case Images.UtenteClient:
                        {
                            var item = await App.Database.GetAuditPersone(idAudit, chiaveTabella);
                            if (item.ImmagineScaricata) break;
                            item.Immagine = message.FilePath;
                            item.ImmagineScaricata = message.DoUpdate;
                            await App.Database.UpdateAuditPersone(item);
                            break;
                        }
                        case Images.FirmaClientePersona:
                        {
                            var item = await App.Database.GetAuditPersone(idAudit, chiaveTabella);
                            if (item.FirmaScaricata) break;
                            item.Firma = message.FilePath;
                            item.FirmaScaricata = message.DoUpdate;
                            await App.Database.UpdateAuditPersone(item);
                            break;
                        }
                        case Images.Mappe:
                        {
                            // The attachment row is looked up by its PKID through a synchronous
                            // call, unlike the other cases.
                            var item = App.Database.GetAuditAllegati(chiaveTabella);
                            if (item.Scaricato) break;
                            item.PathAllegato = message.FilePath;
                            item.Scaricato = message.DoUpdate;
                            await App.Database.UpdateAuditAllegato(item);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A database error here returns false although the file stays on disk. A later
                    // call then finds the file, treats it as downloaded without fetching it again,
                    // and retries the update.
                    await Log("DownloadImagesAudit", ex.Message, true);
                    message.DoUpdate = false;
                }
            }

            return message.DoUpdate;
        }

        /// <summary>
        /// Fetches the user's image and signature from RootUrl plus the stored path, without the
        /// Allegati rewrite or a retry. Both files go into the UtentiApp folder under the last
        /// segment of their paths.
        /// </summary>
        public static async Task DownloadImagesUtenti(AuditUtenti item)
        {
            var categoryFolder = "UtentiApp";
            var messageImmagine = new DownloadMessage();
            var messageFirma = new DownloadMessage();

            //Determino la path in locale per salvare il file
            var folderPath = Path.Combine(AttachHelper.GetRootPath(), categoryFolder);

            //Se il campo Immagine non e'vuoto e l'immagine non e'stata precedentemente scaricata
            if (!string.IsNullOrEmpty(item.Immagine) && item.ImmagineScaricata == false)
            {
                //Segnaposto che permettera' di capire se l'immagine puo essere scaricata
                var fileName = item.Immagine;

                //Splitto in parole la stringhe prendendo come divisore /
                //Il risultato viene inserito in un array 
                fileName = fileName.Split(
                    new string[] {"/"}, StringSplitOptions.RemoveEmptyEntries).Last();

                //Richiamo il metodo di Download fornendo in input i dati necessari per lo scaricamento
                //dell'immagine e la variabile di conferma, se il download è andato a buon fine la
                //variabile di conferma restituirà un true
                messageImmagine = await Download(AuditManager.Shared.Constants.Constants.RootUrl + item.Immagine,
                    folderPath, fileName, null);
            }

            //Se il campo Immagine non e'vuoto e l'immagine non e'stata precedentemente scaricata
            if (!string.IsNullOrEmpty(item.Firma) && item.FirmaScaricata == false)
            {
                //Segnaposto che permettera' di capire se l'immagine puo essere scaricata
                var fileName = item.Firma;

                //Splitto in parole la stringhe prendendo come divisore /
                //Il risultato viene inserito in un array 
                fileName = fileName.Split(
                    new string[] {"/"}, StringSplitOptions.RemoveEmptyEntries).Last();

                //Richiamo il metodo di Download fornendo in input i dati necessari per lo scaricamento
                //dell'immagine e la variabile di conferma, se il download è andato a buon fine la
                //variabile di conferma restituirà un true
                messageFirma = await Download(AuditManager.Shared.Constants.Constants.RootUrl + item.Firma,
                    folderPath, fileName, null);
            }

            // Only a field whose download succeeded takes the local path and its flag, both on the
            // local row and on item; the other keeps what it held.
            if (messageImmagine.DoUpdate || messageFirma.DoUpdate)
            {
                try
                {
                    //Verifico l'esistenza del prodotto
                    var itemLocal = await App.Database.GetUtenteByUserId(item.IdUtente);

                    // With no local user row for IdUtente, neither the local row nor item is
                    // updated, although the files have already been saved.
                    if (itemLocal != null)
                    {
                        //Update del campo immagine in locale con il path di dove l'immagine
                        //è stata memorizzata
                        if (messageFirma.DoUpdate)
                        {
                            itemLocal.Firma = messageFirma.FilePath;
                            itemLocal.FirmaScaricata = messageFirma.DoUpdate;
                        }
                        if (messageImmagine.DoUpdate)
                        {
                            itemLocal.Immagine = messageImmagine.FilePath;
                            itemLocal.ImmagineScaricata = messageImmagine.DoUpdate;
                        }

                        // One UpdateUtente call writes both fields, so the image and the signature
                        // are saved together.
                        await App.Database.UpdateUtente(itemLocal);

                        if (messageImmagine.DoUpdate)
                        {
                            item.Immagine = messageImmagine.FilePath;
                            item.ImmagineScaricata = messageImmagine.DoUpdate;
                        }
                        if (messageFirma.DoUpdate)
                        {
                            item.Firma = messageFirma.FilePath;
                            item.FirmaScaricata = messageFirma.DoUpdate;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If the lookup or the update throws, item keeps its server paths and the
                    // error is only logged.
                    await Log("DownloadImagesUtenti", ex.Message, true);
                }
            }
        }

        /// <summary>
        /// Returns the item's PathAllegato: the local file path after a successful download, and
        /// otherwise the stored path unchanged. An item already marked as downloaded makes no
        /// network call.
        /// </summary>
        public static async Task<string> DownloadFile(AuditAllegatiRisposta item)
        {
            var message = new DownloadMessage();

            if (!item.Scaricato)
            {
                try
                {
                    var url = GetFileDownloadUrl(item.PathAllegato);
                    // The file is saved under NomeAllegato in the attachments folder, not under
                    // the URL's last segment. Two attachments with the same name therefore share
                    // one file, and the second one reuses the existing file without downloading.
                    message = await Download(url, AttachHelper.SetAttachFolder(), item.NomeAllegato, item.IdAudit);

                    if (!message.DoUpdate)
                    {
                        url = GetFileDownloadUrl(item.PathAllegato, false);
                        message = await Download(url, AttachHelper.SetAttachFolder(), item.NomeAllegato,
                            item.IdAudit);
                    }
                }
                catch (Exception ex)
                {
                    await Log("DownloadFile", ex.Message, true);
                }
            }

            if (message.DoUpdate)
            {
                try
                {
                    item.PathAllegato = message.FilePath;
                    item.Scaricato = message.DoUpdate;

                    // The return value of UpdateAuditAllegatoRisposta is not checked, so the
                    // document opens even if no row was updated.
                    App.Database.UpdateAuditAllegatoRisposta(item, true);
                    // DependencyService resolves the platform's IDocumentViewer implementation,
                    // which opens the saved file.
                    DependencyService.Get<IDocumentViewer>().ShowDocumentFile(item.PathAllegato);
                }
                catch (Exception ex)
                {
                    await Log("DownloadFile", ex.Message, true);
                }
            }

            return item.PathAllegato;
        }

        /// <summary>
        /// Shows a toast before downloading and uses the authenticated POST for both attempts.
        /// Returns true only when UpdateAuditAllegato reports at least one updated row.
        /// </summary>
        public static async Task<bool> DownloadFile(AuditAllegati item)
        {
            var retValue = 0;
            var message = new DownloadMessage();
            var dialogs = UserDialogs.Instance;
            // Both toasts stay for two seconds at the bottom, with colours read from the theme
            // resources "FirstMainColor" and "WhiteColor".
            var toastConfig = new ToastConfig(AppResources.StringDownloadingFile)
                .SetDuration(TimeSpan.FromSeconds(2))
                .SetPosition(ToastPosition.Bottom)
                .SetBackgroundColor(FunctionsHelper.GetColorFromResource("FirstMainColor"))
                .SetMessageTextColor(FunctionsHelper.GetColorFromResource("WhiteColor"));
            var toastConfigError = new ToastConfig(AppResources.StringErrorDownloadingFile)
                .SetDuration(TimeSpan.FromSeconds(2))
                .SetPosition(ToastPosition.Bottom)
                .SetBackgroundColor(FunctionsHelper.GetColorFromResource("FirstMainColor"))
                .SetMessageTextColor(FunctionsHelper.GetColorFromResource("WhiteColor"));
            
            if (!item.Scaricato)
            {
                try
                {
                    dialogs.Toast(toastConfig);

                    var url = GetFileDownloadUrl(item.PathAllegato);
                    // needsAuthentication is true, so the built URL is posted as the filePath
                    // field to the fixed download endpoint together with the item's audit id.
                    message = await Download(url, AttachHelper.SetAttachFolder(), item.NomeAllegato, item.IdAudit,
                        true);

                    if (!message.DoUpdate)
                    {
                        url = GetFileDownloadUrl(item.PathAllegato, false);
                        message = await Download(url, AttachHelper.SetAttachFolder(), item.NomeAllegato,
                            item.IdAudit, true);
                    }
                }
                catch (Exception ex)
                {
                    await Log("DownloadFile", ex.Message, true);
                }
            }

            if (message.DoUpdate)
            {
                try
                {
                    item.PathAllegato = message.FilePath;
                    item.Scaricato = message.DoUpdate;

                    retValue = await App.Database.UpdateAuditAllegato(item);

                    DependencyService.Get<IDocumentViewer>().ShowDocumentFile(item.PathAllegato);
                }
                catch (Exception ex)
                {
                    // The error toast is also shown when the database update or the document
                    // viewer throws after a successful download.
                    dialogs.Toast(toastConfigError);
                    await Log("DownloadFile", ex.Message, true);
                }
            }
            else
            {
                // The error toast is shown whenever neither attempt gave DoUpdate true.
                dialogs.Toast(toastConfigError);
            }

            // Example: one updated row gives true, while zero rows give false even though the file
            // was saved and opened.
            return retValue > 0;
        }

        /// <summary>
        /// The help file is saved in the help folder under the last segment of HelpAllegato.
        /// Returns true only when the synchronous UpdateAuditDomandeRisposte reports a positive
        /// count.
        /// </summary>
        public static async Task<bool> DownloadHelpFile(AuditDomandeRisposte item)
        {
            var retValue = 0;
            var message = new DownloadMessage();

            if (!item.HelpScaricato)
            {
                try
                {
                    var url = GetFileDownloadUrl(item.HelpAllegato);
                    message = await Download(url, AttachHelper.SetHelpFolder(),
                        item.HelpAllegato.Split(
                                new string[] {"/"}, StringSplitOptions.RemoveEmptyEntries)
                            .Last(), item.IdAudit);

                    if (!message.DoUpdate)
                    {
                        url = GetFileDownloadUrl(item.HelpAllegato, false);
                        message = await Download(url, AttachHelper.SetHelpFolder(),
                            item.HelpAllegato.Split(
                                    new string[] {"/"}, StringSplitOptions.RemoveEmptyEntries)
                                .Last(), item.IdAudit);
                    }
                }
                catch (Exception ex)
                {
                    await Log("DownloadHelpFile", ex.Message, true);
                }
            }

            if (message.DoUpdate)
            {
                try
                {
                    // HelpAllegato is overwritten with the local path before the update, so on
                    // return the item points to the file on disk.
                    item.HelpAllegato = message.FilePath;
                    item.HelpScaricato = message.DoUpdate;

                    retValue = App.Database.UpdateAuditDomandeRisposte(item, false);

                    DependencyService.Get<IDocumentViewer>().ShowDocumentFile(item.HelpAllegato);
                }
                catch (Exception ex)
                {
                    await Log("DownloadHelpFile", ex.Message, true);
                }
            }

            return retValue > 0;
        }

        /// <summary>
        /// Delegates the whole sync to NetworkService.SyncDatabaseService and returns its response
        /// unchanged.
        /// </summary>
        public static async Task<AuditManager.Shared.Types.ApiResponse<bool>> SyncDatabase(bool isLogin)
        {
            var network = new NetworkService();

            //Sincronizzo tutti i dati
            return await network.SyncDatabaseService(isLogin);
        }

        /// <summary>
        /// Paths starting with "http" (which includes "https") are returned as they are. Otherwise
        /// every "Allegati/" is removed and RootUrl is prefixed. Example: "Allegati/doc/a.pdf"
        /// gives RootUrl + "/Allegati/doc/a.pdf" with isAllegato true, and RootUrl + "/doc/a.pdf"
        /// with false.
        /// </summary>
        public static string GetFileDownloadUrl(string pathAllegato, bool isAllegato = true)
        {
            var fileUrl = string.Empty;

            if (pathAllegato.StartsWith("http"))
            {
                fileUrl = pathAllegato;
            }
            else
            {
                // Replace is case-sensitive and removes every occurrence, so "x/Allegati/y"
                // becomes "x/y", while "allegati/" is kept.
                fileUrl = pathAllegato.Replace("Allegati/", "");

                if (isAllegato)
                {
                    // The leading slash decides whether a separator is inserted, so the result
                    // never has a doubled slash at the join.
                    if (fileUrl.StartsWith("/"))
                    {
                        fileUrl = AuditManager.Shared.Constants.Constants.RootUrl
                                  + "/Allegati"
                                  + fileUrl;
                    }
                    else
                    {
                        fileUrl = AuditManager.Shared.Constants.Constants.RootUrl
                                  + "/Allegati/"
                                  + fileUrl;
                    }

                }
                else
                {
                    if (fileUrl.StartsWith("/"))
                    {
                        fileUrl = AuditManager.Shared.Constants.Constants.RootUrl
                                  + fileUrl;
                    }
                    else
                    {
                        fileUrl = AuditManager.Shared.Constants.Constants.RootUrl
                                  + "/"
                                  + fileUrl;
                    }
                }
            }

            return fileUrl;
        }

        /// <summary>
        /// Uses only the first type of the audit. When that type has a LinkListaSend, a waiting
        /// alert is shown, the list is sent through NotificaListaNewAsync, and a second alert
        /// reports the outcome. With no link, only an alert is shown and no network call is made.
        /// Returns the response's IsSuccess.
        /// </summary>
        public static async Task<bool> NotificaListaLavori(int idAudit, int? idCategoria)
        {
            var retValue = new ApiResponse<bool>();

            var listaTipiAudit = await App.Database.GetAuditTipiAuditAsync(idAudit);

            var tipoAudit = listaTipiAudit.FirstOrDefault();

            var modelAlert = new AlertModel
            {
                Title = AppResources.StringAlertGenericoTitle,
                OkButton = AppResources.StringButtonOK
            };

            if (tipoAudit != null && !string.IsNullOrEmpty(tipoAudit.LinkListaSend))
            {
                modelAlert.Description = AppResources.StringMessageSendListaAttesa;
                await App.ShowAlert(modelAlert);

                var network = new NetworkService();
                retValue = await network.NotificaListaNewAsync(idAudit, idCategoria, tipoAudit.LinkListaSend);

                // The markers are tested in a fixed order: "OK", then "KO", then "MIT", each as a
                // case-sensitive substring. A message containing both "OK" and "KO" is therefore
                // reported as OK, and one containing none of them gets the failure text.
                if (retValue.ErrorMessage.Trim().IndexOf("OK") >= 0)
                {
                    modelAlert.Description = AppResources.StringMessageSendListaOK;
                }
                else if (retValue.ErrorMessage.Trim().IndexOf("KO") >= 0)
                {
                    modelAlert.Description = AppResources.StringMessageSendListaNull;
                }
                else if (retValue.ErrorMessage.Trim().IndexOf("MIT") >= 0)
                {
                    modelAlert.Description = AppResources.StringMessageSendListaMit;
                }
                else
                {
                    modelAlert.Description = AppResources.StringMessageSendListaKO;
                }

                await App.ShowAlert(modelAlert);
            }
            else
            {
                modelAlert.Description = AppResources.StringMessageSendListaNonPresente;
                await App.ShowAlert(modelAlert);
            }

            return retValue.IsSuccess;
        }

        /// <summary>
        /// Finds another attachment row with the same NomeAllegato and a different guid that is
        /// already downloaded, and copies its local path and flag so the existing file is reused.
        /// </summary>
        public static bool CheckAttachmentsAlreadyPresent(AuditAllegatiRisposta allegato)
        {
            var retValue = 0;
            var datiOld = App.Database.GetAuditAllegatiRispostaFromName(allegato.NomeAllegato)
                .Where(w => w.IdAllegatoGuid != allegato.IdAllegatoGuid && w.Scaricato).FirstOrDefault();

            if (datiOld != null)
            {
                allegato.PathAllegato = datiOld.PathAllegato;
                allegato.Scaricato = datiOld.Scaricato;

                retValue = App.Database.UpdateAuditAllegatoRisposta(allegato, false);
            }

            // Returns true when no match was found (retValue stays 0) or when the update returns a
            // non-negative value, and false only for a negative result.
            return retValue >= 0;
        }

        /// <summary>
        /// Deletes the files directly inside each subfolder of the root path, skipping any
        /// subfolder whose full path contains DatabaseFolder as a substring. Files in the root
        /// itself, files in deeper subfolders and the folders themselves are kept.
        /// </summary>
        public static void DeleteFiles()
        {
            //lista delle subfolder strutturate sotto la root principale dell'applicazione
            foreach (var subFolder in Directory.GetDirectories(AttachHelper.GetRootPath())
                .Where(w => !w.Contains(Constants.DatabaseFolder)).ToArray())
            {
                //Lista dei file memorizzati nelle subfolder di lavoro di Sync
                foreach (var pathFile in Directory.GetFiles(subFolder))
                {
                    // Each delete has its own try, so a file that cannot be deleted is skipped
                    // silently and the loop goes on with the rest.
                    try
                    {
                        File.Delete(pathFile);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
