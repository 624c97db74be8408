// Stand-in for the app's backend REST server, which can't be had here. It answers every call of
// NetworkService (login, logout, the sync chain, uploads) and FunctionsHelper (file downloads, the
// work-list notification) from its own state: a seed file (Data/seed.json) loaded at first start,
// then everything devices send and what it handed to which device, saved to state.json in the data
// folder after each change. Files live in <data>/files. Loopback only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AuditManager.Models.Sync;
using AuditManager.Models.Tables;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Helpers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace AuditManager.Server
{
    public class Account
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public int IdUtente { get; set; }
    }

    /// <summary>
    /// What one device of one user has: reference tables to resend, audits handed over (id to the
    /// revision it knows), attachments it sent.
    /// </summary>
    public class DeviceState
    {
        public bool TablesPending { get; set; }
        public Dictionary<int, int> Audits { get; set; } = new Dictionary<int, int>();
        public HashSet<Guid> Sent { get; set; } = new HashSet<Guid>();
    }

    public class State
    {
        public List<Account> Users { get; set; } = new List<Account>();
        public TabelleAccessorieJson Tables { get; set; } = new TabelleAccessorieJson();
        public TabellaJson Audits { get; set; } = new TabellaJson();
        public Dictionary<string, DeviceState> Devices { get; set; } = new Dictionary<string, DeviceState>();
        public Dictionary<int, int> Rev { get; set; } = new Dictionary<int, int>();
        // Row keys handed out count down, far above the device's own, so they never meet.
        public int NextPk { get; set; } = 2000000000;
        public int NextNc { get; set; } = 1;
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = Create(args);
            app.Start();
            Console.WriteLine("AuditManager backend stand-in on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        /// <summary>
        /// Starts the server in-process (url may use port 0; app.Urls then names the real one).
        /// Stop it with StopAsync/DisposeAsync.
        /// </summary>
        public static WebApplication Start(string url, string dataFolder)
        {
            var app = Create(new[] { "--urls", url, "--data", dataFolder });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static WebApplication Create(string[] args)
        {
            var b = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            b.Logging.SetMinimumLevel(LogLevel.Warning);
            if (string.IsNullOrEmpty(b.Configuration["urls"]))
            {
                b.WebHost.UseUrls("http://127.0.0.1:" + new Uri(Constants.RootUrl).Port);
            }
            var app = b.Build();
            new Backend(b.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "Data")).Map(app);
            return app;
        }
    }

    public class Backend
    {
        static readonly JsonSerializerSettings Js = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
        };
        readonly string dir, files, stateFile;
        readonly State s;
        TabellaJson A => s.Audits;

        public Backend(string dataFolder)
        {
            dir = Path.GetFullPath(dataFolder);
            files = Path.Combine(dir, "files");
            stateFile = Path.Combine(dir, "state.json");
            var seedDir = Path.Combine(AppContext.BaseDirectory, "Data");
            if (!Directory.Exists(files) && Directory.Exists(Path.Combine(seedDir, "files")))
            {
                foreach (var f in Directory.GetFiles(Path.Combine(seedDir, "files"), "*", SearchOption.AllDirectories))
                {
                    var t = Path.Combine(files, Path.GetRelativePath(Path.Combine(seedDir, "files"), f));
                    Directory.CreateDirectory(Path.GetDirectoryName(t));
                    File.Copy(f, t);
                }
            }
            Directory.CreateDirectory(files);
            if (File.Exists(stateFile))
            {
                s = JsonConvert.DeserializeObject<State>(File.ReadAllText(stateFile), Js);
                return;
            }
            var seed = Path.Combine(dir, "seed.json");
            s = JsonConvert.DeserializeObject<State>(File.ReadAllText(File.Exists(seed) ? seed : Path.Combine(seedDir, "seed.json")), Js);
            Expand();
            Save();
        }

        /// <summary>
        /// The seed names each audit's type, checklist, users and motive by id; the rows the app
        /// needs (copies of the reference rows, categories, one answer row per question) are built here.
        /// </summary>
        void Expand()
        {
            var t = s.Tables;
            A.AuditTipiAudit = A.AuditTipiAudit.Select(r => Copy<AuditTipiAudit>(t.TipiAudit.First(x => x.IdTipoAudit == r.IdTipoAudit), r.IdAudit)).ToList();
            A.AuditChecklist = A.AuditChecklist.Select(r => Copy<AuditChecklist>(t.Checklist.First(x => x.IdCheckList == r.IdCheckList), r.IdAudit)).ToList();
            A.AuditUtenti = A.AuditUtenti.Select(r => Copy<AuditUtenti>(t.Utenti.First(x => x.IdUtente == r.IdUtente), r.IdAudit)).ToList();
            A.AuditMotivi = A.AuditMotivi.Select(r => Copy<AuditMotivi>(t.Motivazioni.First(x => x.IdMotivazione == r.IdMotivazione), r.IdAudit)).ToList();
            foreach (var au in A.Audit)
            {
                A.AuditSoggetti.Add(Copy<AuditSoggetti>(t.Soggetti.First(x => x.IdSoggetto == au.IdSoggetto), au.IdAudit));
                foreach (var c in A.AuditChecklist.Where(x => x.IdAudit == au.IdAudit))
                {
                    foreach (var cc in t.CheckCategorie.Where(x => x.IdChecklist == c.IdCheckList))
                    {
                        A.AuditCheckCategorie.Add(Copy<AuditCheckCategorie>(cc, au.IdAudit));
                        A.AuditCategorie.Add(Copy<AuditCategorie>(t.Categorie.First(x => x.IdCategoria == cc.IdCategoria), au.IdAudit));
                        foreach (var q in t.Domande.Where(x => x.IdChecklist == c.IdCheckList && x.IdCategoria == cc.IdCategoria))
                        {
                            var r = Copy<AuditDomandeRisposte>(q, au.IdAudit);
                            r.IdRispostaGuid = Guid.NewGuid();
                            r.DataCreazione = r.DataRisposta = au.DataCreazione;
                            A.AuditDomandeRisposte.Add(r);
                        }
                    }
                }
            }
            foreach (var p in typeof(TabellaJson).GetProperties())
            {
                foreach (BaseTable r in (IList)p.GetValue(A))
                {
                    r.PKID = s.NextPk--;
                    Norm(r);
                }
            }
        }

        static T Copy<T>(object src, int idAudit)
        {
            var j = JObject.FromObject(src);
            j["IdAudit"] = idAudit;
            j["PKID"] = 0;
            return j.ToObject<T>();
        }

        static T Clone<T>(T x) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(x, Js), Js);

        /// <summary>
        /// Rows are kept as a device should receive them: synchronised, files not yet downloaded.
        /// </summary>
        static void Norm(object r)
        {
            foreach (var p in r.GetType().GetProperties().Where(p => p.PropertyType == typeof(bool) && p.CanWrite))
            {
                if (p.Name.StartsWith("Sincronizzato"))
                    p.SetValue(r, true);
                else if (p.Name.EndsWith("Scaricato") || p.Name.EndsWith("Scaricata"))
                    p.SetValue(r, false);
            }
        }

        static int IdOf(object r) => (int)r.GetType().GetProperty("IdAudit").GetValue(r);

        static string Last(string path) => path?.Split('/', '\\').Last();

        static string Safe(string name)
        {
            name = Path.GetFileName(name ?? "");
            return name.Length == 0 || name == ".." ? "Altro" : name;
        }

        void Save()
        {
            File.WriteAllText(stateFile + ".tmp", JsonConvert.SerializeObject(s, Formatting.Indented, Js));
            File.Move(stateFile + ".tmp", stateFile, true);
        }

        static IResult Env(object response, string status = "Succeeded", string message = "") =>
            Results.Text(JsonConvert.SerializeObject(new { response, status, errorMessage = message, isSuccess = status == "Succeeded" }, Js), "application/json");

        static T Body<T>(string body) => JsonConvert.DeserializeObject<T>(body, Js);

        /// <summary>
        /// Claims of the bearer token, if it is an HS256 JWT signed with the shared secret and not expired.
        /// </summary>
        static JObject Jwt(HttpContext c)
        {
            var h = c.Request.Headers.Authorization.ToString();
            var p = h.StartsWith("Bearer ") ? h.Substring(7).Split('.') : Array.Empty<string>();
            if (p.Length != 3)
                return null;
            try
            {
                using var mac = new HMACSHA256(Encoding.UTF8.GetBytes(Constants.Secret));
                var sig = System.Buffers.Text.Base64Url.DecodeFromChars(p[2]);
                var head = JObject.Parse(Encoding.UTF8.GetString(System.Buffers.Text.Base64Url.DecodeFromChars(p[0])));
                var claims = JObject.Parse(Encoding.UTF8.GetString(System.Buffers.Text.Base64Url.DecodeFromChars(p[1])));
                var ok = (string)head["alg"] == "HS256" && CryptographicOperations.FixedTimeEquals(sig, mac.ComputeHash(Encoding.ASCII.GetBytes(p[0] + "." + p[1])));
                return ok && ((long?)claims["exp"] ?? 0) > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? claims : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        (int Code, Account User, string Device) Who(HttpContext c)
        {
            var j = Jwt(c);
            if (j == null)
                return (401, null, null);
            var u = s.Users.FirstOrDefault(x => string.Equals(x.Login, ((string)j["user"])?.Trim(), StringComparison.OrdinalIgnoreCase));
            return u == null ? (403, null, null) : (0, u, (string)j["deviceId"] ?? "");
        }

        /// <summary>
        /// A call from a known user's device: the body is read, then the handler runs alone and a
        /// POST is saved.
        /// </summary>
        Func<HttpContext, Task<IResult>> Sec(Func<Account, DeviceState, string, IResult> h) => async c =>
        {
            var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
            var (code, u, device) = Who(c);
            if (code != 0)
                return Results.StatusCode(code);
            lock (s)
            {
                var key = u.IdUtente + "|" + device;
                if (!s.Devices.TryGetValue(key, out var d))
                    s.Devices[key] = d = new DeviceState();
                var r = h(u, d, body);
                if (HttpMethods.IsPost(c.Request.Method))
                    Save();
                return r;
            }
        };

        int Rev(int id) => s.Rev.TryGetValue(id, out var r) ? r : 0;

        bool Assigned(int id, Account u) => A.AuditUtenti.Any(x => x.IdAudit == id && x.IdUtente == u.IdUtente);

        Audit Find(int id) => A.Audit.FirstOrDefault(x => x.IdAudit == id);

        /// <summary>
        /// Every row of the given audits, for each list T has.
        /// </summary>
        T Slice<T>(ICollection<int> ids) where T : new()
        {
            var r = new T();
            foreach (var p in typeof(T).GetProperties())
            {
                var dst = (IList)p.GetValue(r);
                foreach (var row in (IList)typeof(TabellaJson).GetProperty(p.Name).GetValue(A))
                {
                    if (ids.Contains(IdOf(row)))
                        dst.Add(row);
                }
            }
            return r;
        }

        public void Map(WebApplication app)
        {
            string acc = "/" + Constants.AccountUrl + "/", sync = "/" + Constants.SyncUrl + "/";
            app.MapPost(acc + Constants.LoginMethod, (Func<HttpContext, Task<IResult>>)Login);
            app.MapGet(acc + Constants.LogoutMethod, Sec((u, d, b) => Env(true)));

            // Reference tables: a reset (no date) asks for everything again, an ack (with date) ends it.
            app.MapPost(sync + Constants.PostSyncTabelleAccessoorieMethod, Sec((u, d, b) =>
            {
                d.TablesPending = Body<Sync>(b).DataUltimoAggiornamento == null;
                if (d.TablesPending)
                    d.Audits.Clear();
                return Env(true);
            }));
            app.MapGet(sync + Constants.SyncTabelleAccessorieMethod, Sec((u, d, b) =>
            {
                var flags = new Sync();
                if (!d.TablesPending)
                    return Env(new TabelleAccessorieJson { Sync = flags });
                flags.UpdateSyncValues(true);
                flags.ValoriRisposta = flags.Etichette = true;
                s.Tables.Sync = flags;
                var r = Env(s.Tables);
                s.Tables.Sync = null;
                return r;
            }));

            // Audits assigned to the user that this device lacks, with all their rows.
            app.MapGet(sync + Constants.SyncCatenaAuditMethod, Sec((u, d, b) =>
                Env(Slice<TabellaJson>(A.Audit.Where(a => a.Attivo && Assigned(a.IdAudit, u) && !d.Audits.ContainsKey(a.IdAudit)).Select(a => a.IdAudit).ToList()))));
            app.MapPost(sync + Constants.PostSyncCatenaAuditMethod, Sec((u, d, b) =>
            {
                foreach (var a in Body<List<Audit>>(b))
                    d.Audits[a.IdAudit] = Rev(a.IdAudit);
                return Env(true);
            }));

            // Audits on the device that others changed since it last heard of them.
            app.MapGet(sync + Constants.SyncCatenaAuditProgressMethod, Sec((u, d, b) =>
                Env(Slice<TabellaAuditSyncJson>(d.Audits.Where(kv => Rev(kv.Key) > kv.Value && Find(kv.Key)?.Attivo == true && Assigned(kv.Key, u)).Select(kv => kv.Key).ToList()))));
            app.MapPost(sync + Constants.PostSyncCatenaAuditProgressMethod, Sec((u, d, b) =>
            {
                foreach (var a in Body<TabellaAuditSyncJson>(b).Audit.Where(a => d.Audits.ContainsKey(a.IdAudit)))
                    d.Audits[a.IdAudit] = Rev(a.IdAudit);
                return Env(true);
            }));

            // Audits on the device no longer assigned to the user, and cancelled ones; the ack forgets them.
            app.MapGet(sync + Constants.SyncAuditDisassociatiMethod, Sec((u, d, b) =>
                Env(new TabellaJson { Audit = d.Audits.Keys.Where(id => !Assigned(id, u)).Select(id => Find(id) ?? new Audit { IdAudit = id }).ToList() })));
            app.MapGet(sync + Constants.SyncAuditCancellatiMethod, Sec((u, d, b) =>
                Env(new TabellaJson { Audit = d.Audits.Keys.Where(id => Assigned(id, u) && Find(id)?.Attivo == false).Select(Find).ToList() })));
            Func<Account, DeviceState, string, IResult> forget = (u, d, b) =>
            {
                foreach (var a in Body<List<Audit>>(b))
                    d.Audits.Remove(a.IdAudit);
                return Env(true);
            };
            app.MapPost(sync + Constants.PostSyncAuditDisassociatiMethod, Sec(forget));
            app.MapPost(sync + Constants.PostSyncAuditCancellatiMethod, Sec(forget));

            // Attachments this device sent whose file never arrived.
            app.MapGet(sync + Constants.SyncAllegatiNoUploadMethod, Sec((u, d, b) =>
            {
                d.Sent.RemoveWhere(g => !A.AuditAllegatiRisposta.Any(x => x.IdAllegatoGuid == g));
                return Env(d.Sent.Where(g => !File.Exists(FilePath(A.AuditAllegatiRisposta.First(x => x.IdAllegatoGuid == g).PathAllegato))).ToList());
            }));

            app.MapPost(sync + Constants.PostSyncDatabaseMethod, Sec(PostDatabase));
            app.MapPost(sync + Constants.SendListaLavoriMethod, Sec((u, d, b) => SendLista(Body<SyncListaLavori>(b))));

            app.MapPost("/" + Constants.ApiUrl + "/" + Constants.UploadFilesMethod, async (HttpContext c) =>
            {
                var (code, u, device) = Who(c);
                if (code != 0)
                    return Results.StatusCode(code);
                var form = await c.Request.ReadFormAsync();
                var folder = Path.Combine(files, Safe(c.Request.Query["TipoAllegato"]));
                Directory.CreateDirectory(folder);
                foreach (var f in form.Files)
                {
                    using var o = File.Create(Path.Combine(folder, Safe(f.FileName)));
                    await f.CopyToAsync(o);
                }
                return form.Files.Count > 0 ? Env(true) : Env(false, "Failed", "No file");
            });

            // Files: by URL (GET, any path) or by the URL in a form field (POST).
            app.MapPost("/" + Constants.DownloadUrl + "/" + Constants.DownloadFilesMethod, async (HttpContext c) =>
            {
                var path = (await c.Request.ReadFormAsync())["filePath"].ToString();
                return Serve(Uri.TryCreate(path, UriKind.Absolute, out var uri) ? uri.AbsolutePath : path);
            });
            app.MapGet("/{**path}", (HttpContext c) => Serve(c.Request.Path));
        }

        string FilePath(string path)
        {
            var rel = Uri.UnescapeDataString(path ?? "").TrimStart('/');
            return Path.GetFullPath(Path.Combine(files, rel.StartsWith("Allegati/") ? rel.Substring(9) : rel));
        }

        IResult Serve(string path)
        {
            var full = FilePath(path);
            if (!full.StartsWith(files + Path.DirectorySeparatorChar) || !File.Exists(full))
                return Results.NotFound();
            if (!new FileExtensionContentTypeProvider().TryGetContentType(full, out var type))
                type = "application/octet-stream";
            return Results.File(File.ReadAllBytes(full), type);
        }

        async Task<IResult> Login(HttpContext c)
        {
            var body = JObject.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync());
            if (Jwt(c) == null)
                return Results.StatusCode(401);
            var u = s.Users.FirstOrDefault(x => string.Equals(x.Login, ((string)body["Email"])?.Trim(), StringComparison.OrdinalIgnoreCase));
            string password = null;
            try
            {
                password = Cipher.Decrypt((string)body["Password"], Constants.PasswordCipher).Trim();
            }
            catch (Exception)
            {
            }
            lock (s)
            {
                var row = u == null || password != u.Password ? null : s.Tables.Utenti.FirstOrDefault(x => x.IdUtente == u.IdUtente);
                if (row == null)
                    return Env(null, "Unauthorized", "Wrong user name or password");
                var au = Copy<AuditUtenti>(row, 0);
                au.Firma ??= "";
                au.Immagine ??= "";
                return Env(au);
            }
        }

        /// <summary>
        /// Stores what the device changed, keyed as the app keys it, and answers with the NC rows
        /// as sent (device PKID) plus the NC number.
        /// </summary>
        IResult PostDatabase(Account u, DeviceState d, string body)
        {
            var b = Body<TabellaJson>(body);
            Up(A.Audit, b.Audit, x => x.IdAudit, (n, o) =>
            {
                n.Immagine = o != null ? o.Immagine : n.Immagine;
                if (!string.IsNullOrEmpty(n.FirmaAudit) && !n.FirmaAudit.StartsWith("Allegati/"))
                    n.FirmaAudit = "Allegati/SignComplete/" + Safe(Last(n.FirmaAudit));
            });
            Up(A.AuditDomandeRisposte, b.AuditDomandeRisposte, x => (x.IdAudit, x.IdRispostaGuid), (n, o) => n.HelpAllegato = o != null ? o.HelpAllegato : n.HelpAllegato);
            Up(A.AuditRisposteDettaglio, b.AuditRisposteDettaglio, x => x.IdRispostaDettaglioGuid, (n, o) =>
            {
                if (n.IdRispostaDettaglio == 0)
                    n.IdRispostaDettaglio = o?.IdRispostaDettaglio ?? s.NextNc++;
                n.PKIDBackEnd ??= n.IdRispostaDettaglio;
            });
            Up(A.AuditAllegatiRisposta, b.AuditAllegatiRisposta, x => x.IdAllegatoGuid, (n, o) =>
            {
                n.PathAllegato = o?.PathAllegato ?? "Allegati/" + Safe(n.TipoAllegato) + "/" + Safe(n.NomeAllegato);
                d.Sent.Add(n.IdAllegatoGuid);
            });
            Up(A.AuditRisposteFirme, b.AuditRisposteFirme, x => x.IdRispostaFirma, (n, o) =>
            {
                var name = Last(n.PathFirma);
                n.PathFirma = o?.PathFirma ?? (string.IsNullOrEmpty(name) || name == Constants.PlaceholderFirmaVuota ? name : "Allegati/Sign/" + Safe(name));
            });
            Up(A.AuditEvidenze, b.AuditEvidenze, x => x.IdEvidenza);
            Up(A.AuditGrigliaAllegati, b.AuditGrigliaAllegati, x => x.IdTabella);
            Up(A.AuditDocumentiEsaminati, b.AuditDocumentiEsaminati, x => x.IdDocumentoEsaminato);
            Up(A.AuditDatiRollPitch, b.AuditDatiRollPitch, x => (x.IdAudit, x.IdRispostaGuid, x.IdRispostaDettaglioGuid, x.DataCreazione, x.Secondi));
            foreach (var n in b.AuditOreLavorate)
            {
                var o = A.AuditOreLavorate.FirstOrDefault(x => x.IdAudit == n.IdAudit && x.GiornoLavoro.Date == n.GiornoLavoro.Date);
                if (o != null)
                    o.SecondiLavoro += n.SecondiLavoro;
                else
                    Up(A.AuditOreLavorate, new List<AuditOreLavorate> { n }, x => x.PKID);
            }

            // Each audit touched moves on one revision; the sender already has it, others get it as progress.
            var touched = typeof(TabellaJson).GetProperties().SelectMany(p => ((IList)p.GetValue(b)).Cast<object>()).Select(IdOf).Distinct();
            foreach (var id in touched.ToList())
            {
                var old = Rev(id);
                s.Rev[id] = old + 1;
                if (d.Audits.TryGetValue(id, out var known) && known == old)
                    d.Audits[id] = old + 1;
            }
            return Env(new SyncAuditRisposteDettaglio { Result = true, ListaAuditRisposteDettaglio = b.AuditRisposteDettaglio });
        }

        void Up<T>(List<T> store, List<T> posted, Func<T, object> key, Action<T, T> fix = null) where T : BaseTable
        {
            foreach (var n in posted)
            {
                var i = store.FindIndex(o => key(o).Equals(key(n)));
                var old = i < 0 ? null : store[i];
                fix?.Invoke(n, old);
                var c = Clone(n);
                c.PKID = old?.PKID ?? s.NextPk--;
                Norm(c);
                if (i < 0)
                    store.Add(c);
                else
                    store[i] = c;
            }
        }

        /// <summary>
        /// Forwards the NC list of an audit (or one of its categories) to the audit's mail address,
        /// as a text file in <data>/outbox. Answers OK, KO (no NC) or MIT (no recipient).
        /// </summary>
        IResult SendLista(SyncListaLavori m)
        {
            var audit = Find(m.IdAudit);
            var answers = A.AuditDomandeRisposte.Where(x => x.IdAudit == m.IdAudit && (m.IdCategoria == null || x.IdCategoria == m.IdCategoria)).ToDictionary(x => x.IdRispostaGuid);
            var ncs = A.AuditRisposteDettaglio.Where(x => x.IdAudit == m.IdAudit && x.Attivo && answers.ContainsKey(x.IdRispostaGuid)).ToList();
            var result = audit == null || ncs.Count == 0 ? "KO" : string.IsNullOrEmpty(audit.MailAudit) ? "MIT" : "OK";
            if (result == "OK")
            {
                var text = new StringBuilder($"To: {audit.MailAudit}\nAudit {audit.CodAudit} - {audit.DescAudit}\n");
                foreach (var nc in ncs)
                    text.Append($"NC {nc.PKIDBackEnd}: {answers[nc.IdRispostaGuid].Testo} - {nc.Testo} (state {nc.IdStatoNC})\n");
                Directory.CreateDirectory(Path.Combine(dir, "outbox"));
                File.WriteAllText(Path.Combine(dir, "outbox", $"lista_{m.IdAudit}_{DateTime.Now:yyyyMMddHHmmssfff}.txt"), text.ToString());
            }
            return Env(result == "OK", "Succeeded", result);
        }
    }
}
