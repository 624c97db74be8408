/*
 * Drives the app as a user would and checks what lands in its SQLite database, its files and the
 * backend's state file. Walk holds the shared steps: Home starts a fresh harness and logs in,
 * Audit, Category and Questions move from the audit list to a question list, and Attach, NewNc,
 * SavePhoto and Back act on the pages that follow. Most steps trigger a command directly and then
 * call AppHarness.RunUntil until the expected page or data appears, since the app finishes its
 * work later on the main loop. Each test in AttachmentsTests runs that path from login, so no
 * state passes between tests except static popups, which Home closes.
 */
using System;
using System.IO;
using System.Linq;
using AuditManager.Models.Tables;
using AuditManager.ViewModels;
using AuditManager.Views;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.XForms.RichTextEditor;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using R = AuditManager.Resx.AppResources;

namespace AuditManager.Tests
{
    // Steps through the app as a user does, shared by the tests of attachments, signatures,
    // completion, roll/pitch and QR codes.
    static class Walk
    {
        /// <summary>
        /// The home page's Detail is taken to be the NavigationPage; the cast throws if the app
        /// shows anything else there.
        /// </summary>
        public static NavigationPage Nav => (NavigationPage)((HomePage)AppHarness.MainPage).Detail;

        public static Page Current => HeadlessPlatform.CurrentPage;

        // The audits these tests sync are lbianchi's (104, 105): mrossi's stay as seeded for the others.
        public static AppHarness Home(string user = "mrossi", string password = "rossi2026")
        {
            // What the test does runs on the main thread, so the work it starts continues there.
            Android.OS.Looper.PrepareMainLooper();
            // Popups an earlier test left open are not on a freshly started app.
            PopupNavigation.Instance.PopAllAsync();
            // Each call makes a new harness, so every test starts from an empty data folder and a
            // fresh login.
            var app = new AppHarness();
            app.LogIn(user, password);
            AppHarness.RunUntil(() => Current is AuditListPage);
            // The audit images fetched once the list shows rewrite the audit rows.
            AppHarness.RunUntil(() => app.Db.Table<Audit>().ToList().All(a => a.ImmagineScaricata));
            return app;
        }

        /// <summary>
        /// Executes the list's selection command with the audit's database row, as a tap would,
        /// then waits for that audit's categories.
        /// </summary>
        public static CategorieViewModel Audit(AppHarness app, int idAudit)
        {
            ((AuditListViewModel)Current.BindingContext).SelectedItemCommand.Execute(app.Db.Table<Audit>().First(a => a.IdAudit == idAudit));
            return Categories();
        }

        public static CategorieViewModel Categories()
        {
            // Waiting on the page type alone could return a model whose list is not loaded yet;
            // "?.Count > 0" treats a null list as not ready.
            AppHarness.RunUntil(() => Current is CategoriePage && ((CategorieViewModel)Current.BindingContext).ListaCategorie?.Count > 0);
            return (CategorieViewModel)Current.BindingContext;
        }

        public static QuestionarioViewModel Questions(AppHarness app, int idAudit, int category)
        {
            Audit(app, idAudit);
            return Category(category);
        }

        // Taps a category of the categories page shown.
        public static QuestionarioViewModel Category(int index)
        {
            // Count > index makes sure the requested row exists before it is tapped; index 0 needs
            // at least one category.
            AppHarness.RunUntil(() => Current is CategoriePage && ((CategorieViewModel)Current.BindingContext).ListaCategorie?.Count > index);
            Find<Syncfusion.ListView.XForms.SfListView>(Current).Tap(((CategorieViewModel)Current.BindingContext).ListaCategorie[index]);
            // The question list has to be filled before callers read questions from it, for
            // example through Question.
            AppHarness.RunUntil(() => Current is QuestionarioPage && ((QuestionarioViewModel)Current.BindingContext).ListaDomande?.Count > 0);
            return (QuestionarioViewModel)Current.BindingContext;
        }

        // The list's sync, until the rows the test changed are marked as sent.
        public static void Sync<T>(AppHarness app) where T : AuditBaseTable, new()
        {
            ((AuditListViewModel)Current.BindingContext).SyncCommand.Execute(null);
            // Two checks: no row of T still unsent and the sync flag cleared, so the next step
            // never overlaps a sync that is still running.
            AppHarness.RunUntil(() => app.Db.Table<T>().Count(r => !r.Sincronizzato) == 0 && !AuditManager.Settings.IsSyncing);
        }

        // What the backend holds: its state file and its files folder.
        public static Newtonsoft.Json.Linq.JObject Server => Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(AppHarness.ServerData, "state.json")));

        /// <summary>
        /// Maps a path relative to the backend's files folder to its place under ServerData.
        /// </summary>
        public static string ServerFile(string path) => Path.Combine(AppHarness.ServerData, "files", path);

        /// <summary>
        /// Looks up a question of the shown list by IdDomanda and returns its answer GUID; First
        /// throws when the question is not listed.
        /// </summary>
        public static Guid Question(int idDomanda) => ((QuestionarioViewModel)Current.BindingContext).ListaDomande.First(d => d.IdDomanda == idDomanda).IdRispostaGuid;

        // The question's "add attachment" action, then the menu's button with that text.
        public static T Attach<T>(int idDomanda, string button) where T : Page
        {
            var q = (QuestionarioViewModel)Current.BindingContext;
            // The command takes the question's answer GUID and opens the attachment menu, which
            // the next line waits to see.
            q.AggiungiAllegatoCommand.Execute(Question(idDomanda));
            AppHarness.RunUntil(() => Current.FindByName<View>("attachmentMenu").IsVisible);
            // The menu entry is chosen by its button text, so callers pass localized resource
            // strings or literal labels such as "Foto".
            q.AllegatiDisponibili.First(b => b.TestoBottone == button).ButtonCommand.Execute(null);
            // The page that follows is T; Attach<QuestionarioPage> is used when the action stays
            // on the question list.
            AppHarness.RunUntil(() => Current is T);
            return (T)Current;
        }

        // The question's "add NC", with its text and first two attributes filled in (not saved).
        public static DettaglioPage NewNc(int idDomanda, string text)
        {
            ((QuestionarioViewModel)Current.BindingContext).AggiungiNCCommand.Execute(Question(idDomanda));
            // The page may be current before its model is bound; both are needed before its fields
            // are filled.
            AppHarness.RunUntil(() => Current is DettaglioPage page && page.BindingContext != null);
            var nc = (DettaglioPage)Current;
            nc.FindByName<Editor>("entry1").Text = text;
            // Only the first two combo boxes get a value; index 1 of each data source is the first
            // real choice after the placeholder.
            foreach (var combo in AppHarness.Descendants(nc).OfType<Syncfusion.XForms.ComboBox.SfComboBox>().Take(2))
            {
                // The first entry is the list's placeholder.
                combo.SelectedItem = ((System.Collections.IList)combo.DataSource)[1];
            }
            return nc;
        }

        // Takes the photo shown in the editor of AddPhotoPage.
        public static void SavePhoto(Page page)
        {
            var editor = Find<SfImageEditor>(page);
            // Save is selected only once the editor shows it as visible, so the tap is not issued
            // before the editor offers it.
            AppHarness.RunUntil(() => editor.ToolbarSettings.ToolbarItems.First(i => i.Name == "Save").IsVisible);
            editor.SelectToolbarItem("Save");
        }

        public static void Back<T>() where T : Page
        {
            // PopAsync is not awaited; RunUntil pumps the main loop until the page beneath, of
            // type T, is current.
            Nav.PopAsync();
            AppHarness.RunUntil(() => Current is T);
        }

        /// <summary>
        /// First in pre-order, so the match nearest the root wins; throws when there is none.
        /// </summary>
        public static T Find<T>(Element root) => AppHarness.Descendants(root).OfType<T>().First();

        public static T Popup<T>() where T : Page
        {
            // Waits until the top of the popup stack is a T, then returns that top entry.
            AppHarness.RunUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is T);
            return (T)(Page)PopupNavigation.Instance.PopupStack.Last();
        }

        /// <summary>
        /// Unlike BrowseTests.Click, this sends the click directly rather than posting it, and does
        /// not drain the loop.
        /// </summary>
        public static void Click(Element button) => ((IButtonController)button).SendClicked();

        /// <summary>
        /// Activates the first page toolbar item the predicate picks, which is how tests tap an
        /// icon that has no text.
        /// </summary>
        public static void Tool(Page page, Func<Xamarin.Forms.ToolbarItem, bool> which) => ((IMenuItemController)page.ToolbarItems.First(which)).Activate();

        public static T Wait<T>(System.Threading.Tasks.Task<T> task)
        {
            // Result is read only after the task completed, so it never blocks the main loop the
            // task may still need.
            AppHarness.RunUntil(() => task.IsCompleted);
            return task.Result;
        }

        public static void Wait(double seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // Unlike Thread.Sleep, this keeps pumping the main loop, so queued work goes on
            // running while the time passes.
            AppHarness.RunUntil(() => DateTime.UtcNow > end);
        }
    }

    public class AttachmentsTests
    {
        /// <summary>
        /// Adds one attachment of each kind to question 1 of audit 101 and checks rows, files,
        /// evidence HTML and the audit's state.
        /// </summary>
        [Fact]
        public void EachKindOfAttachmentIsStoredAsItsRowAndFile()
        {
            var app = Walk.Home();
            // Audit 101, first category; question 1 is the one that receives every attachment
            // below.
            Walk.Questions(app, 101, 0);
            // Rows another device synced come with the audit, already synchronised.
            var rows = app.Db.Table<AuditAllegatiRisposta>().Where(r => !r.Sincronizzato);
            // Four ways to add a picture; the expected types at the end show that the first three
            // store "Photo" and the drawing "Drawing".
            foreach (var button in new[] { R.StringAddPhoto, "Foto", R.StringAddGallery, R.StringAddDrawing })
            {
                // The gallery hands back the first photo taken.
                Environment.SetEnvironmentVariable("AUDITMANAGER_PICK_FILE", rows.FirstOrDefault()?.PathAllegato);
                // Counts taken before the step let the wait below detect exactly one new row and
                // one new dialog; in the first round no unsent row exists yet, so
                // AUDITMANAGER_PICK_FILE is set to null.
                var n = rows.Count();
                var dialogs = HeadlessPlatform.Dialogs.Count;
                Walk.SavePhoto(Walk.Attach<AddPhotoPage>(1, button));
                // The save ends by asking whether to add another.
                AppHarness.RunUntil(() => rows.Count() > n && HeadlessPlatform.Dialogs.Count > dialogs);
                Walk.Back<QuestionarioPage>();
            }
            var video = (AddVideoViewModel)Walk.Attach<AddVideoPage>(1, R.StringAddVideo).BindingContext;
            // Saving is waited for until the video model enables it.
            AppHarness.RunUntil(() => video.IsEnabled);
            video.SaveAttachCommand.Execute(null);
            AppHarness.RunUntil(() => Walk.Current is QuestionarioPage);
            var audio = (AddAudioViewModel)Walk.Attach<AddAudioPage>(1, R.StringAddAudio).BindingContext;
            // The same command starts and stops recording; half a second of main-loop time passes
            // in between.
            audio.RecordCommand.Execute(null);
            Walk.Wait(0.5);
            audio.RecordCommand.Execute(null);
            AppHarness.RunUntil(() => audio.IsEnabled);
            audio.SaveAttachCommand.Execute(null);
            AppHarness.RunUntil(() => Walk.Current is QuestionarioPage);
            // The last row is the audio just recorded; the file-system attachment then copies it,
            // which is checked byte for byte at the end.
            var picked = rows.ToList().Last().PathAllegato;
            Environment.SetEnvironmentVariable("AUDITMANAGER_PICK_FILE", picked);
            Walk.Attach<QuestionarioPage>(1, R.StringAddFileSystem);
            // Seven rows: three photos, one drawing, the video, the audio and the file; the busy
            // indicator going off marks the copy as finished.
            AppHarness.RunUntil(() => rows.Count() == 7 && !Walk.Current.FindByName<Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator>("busyindicator").IsBusy);
            // Evidence is stored in AuditEvidenze, not among the attachment rows, so the count of
            // seven stays unchanged.
            var evidence = Walk.Attach<AddEvidenzaPage>(1, R.StringAddEvidenza);
            var editor = Walk.Find<SfRichTextEditor>(evidence);
            editor.Text = "Riga uno\nRiga due";
            AppHarness.RunUntil(() => editor.GetHtmlString() != null);
            // The save toolbar item is identified by its icon file name.
            Walk.Tool(evidence, t => (t.IconImageSource as FileImageSource)?.File == "icon_save_big_light.png");
            AppHarness.RunUntil(() => Walk.Current is QuestionarioPage);

            var stored = rows.ToList();
            // Expected types in the order the test added them.
            Assert.Equal(new[] { "Photo", "Photo", "Photo", "Drawing", "Video", "Audio", "FileSystem" }, stored.Select(r => r.TipoAllegato));
            Assert.All(stored, r => Assert.True(File.Exists(r.PathAllegato) && r.IdRispostaGuid == Walk.Question(1) && !r.Sincronizzato));
            Assert.Equal(File.ReadAllBytes(picked), File.ReadAllBytes(stored.Last().PathAllegato));
            // Index 5 is the audio row; "RIFF" is the signature that opens a WAV file.
            Assert.StartsWith("RIFF", File.ReadAllText(stored[5].PathAllegato));
            // The two lines typed earlier become one paragraph with a <br> between them.
            Assert.Equal("<p>Riga uno<br>Riga due</p>", app.Db.Table<AuditEvidenze>().Single(e => !e.Sincronizzato).Allegato);
            // Adding attachments leaves audit 101 with IdStato 3.
            Assert.Equal(3, app.Db.Table<Audit>().First(a => a.IdAudit == 101).IdStato);
            // Cleared so the next test's gallery is not handed this file.
            Environment.SetEnvironmentVariable("AUDITMANAGER_PICK_FILE", null);
        }

        /// <summary>
        /// A new NC gets a map point: saves without a map or with a touch at (1, 1) store nothing;
        /// a touch at the canvas centre saves the NC with its map and coordinates.
        /// </summary>
        [Fact]
        public void MapPointOfANewNcSavesTheNcWithItsPlace()
        {
            var app = Walk.Home();
            Walk.Questions(app, 101, 0);
            var nc = (DettaglioViewModel)Walk.NewNc(1, "Uscita di emergenza ostruita").BindingContext;
            nc.AllegatiDisponibili.First(b => b.TestoBottone == R.StringAddMaps).ButtonCommand.Execute(null);
            AppHarness.RunUntil(() => Walk.Current is AddMappaturaPage);
            var page = Walk.Current;
            var maps = (AddMappaturaViewModel)page.BindingContext;
            var save = AppHarness.Descendants(page).OfType<Button>().First(b => b.Text == R.StringSave);
            // Saving before a map is chosen, or after a touch on the canvas beside the picture, saves nothing.
            Walk.Click(save);
            // The audit has a single map, which is tapped to select it.
            Walk.Find<Syncfusion.ListView.XForms.SfListView>(page).Tap(maps.ListaMappe.Single());
            var canvas = Walk.Find<SkiaSharp.Views.Forms.SKCanvasView>(page);
            canvas.SendTouch(SkiaSharp.Views.Forms.SKTouchAction.Released, new SkiaSharp.SKPoint(1, 1));
            Walk.Click(save);
            // One second of main-loop time gives any save the chance to happen before checking
            // that none did.
            Walk.Wait(1);
            Assert.DoesNotContain(app.Db.Table<AuditRisposteDettaglio>().ToList(), n => n.IsMappata == true);
            Assert.Same(page, Walk.Current);
            // The canvas centre is taken to fall on the picture, unlike the corner touch above.
            canvas.SendTouch(SkiaSharp.Views.Forms.SKTouchAction.Released, new SkiaSharp.SKPoint(canvas.CanvasSize.Width / 2, canvas.CanvasSize.Height / 2));
            Walk.Click(save);
            // Back past the NC page, to the questions.
            AppHarness.RunUntil(() => Walk.Current is QuestionarioPage);

            var row = app.Db.Table<AuditRisposteDettaglio>().Single(n => n.Testo == "Uscita di emergenza ostruita");
            // Compares text, mapped flag, map name and whether attribute 1 got an id (1 when
            // positive), as one tuple.
            Assert.Equal(("Uscita di emergenza ostruita", true, "pianta.png", 1), (row.Testo, row.IsMappata, row.NomeMappa, row.IdRisposteDettaglioAttributo1 > 0 ? 1 : 0));
            // Both coordinates must lie between 0.01 and 1000, so a zero coordinate from an unset
            // point fails.
            Assert.InRange(row.CoordinataX.Value, 0.01m, 1000m);
            Assert.InRange(row.CoordinataY.Value, 0.01m, 1000m);

            // Once no map bears the name saved on the NC, its map page opens with no picture.
            app.Db.Execute("UPDATE AuditRisposteDettaglio SET NomeMappa = ? WHERE PKID = ?", "vecchia.png", row.PKID);
            ((QuestionarioViewModel)Walk.Current.BindingContext).ListaNCCommand.Execute(Walk.Question(1));
            // Waits for the NC list showing exactly the one NC of question 1.
            AppHarness.RunUntil(() => Walk.Current is ListaLavoriPage p && ((ListaLavoriViewModel)p.BindingContext).ListaDettagli.Count == 1);
            ((ListaLavoriViewModel)Walk.Current.BindingContext).NavigateCommand.Execute(row.IdRispostaDettaglioGuid);
            // The NC's attachments list its map first.
            AppHarness.RunUntil(() => Walk.Current is DettaglioPage p && (p.BindingContext as DettaglioViewModel)?.ListaAllegati.Count > 0);
            var edit = (DettaglioViewModel)Walk.Current.BindingContext;
            // In the NC's attachment list the map entry is the one with PKID -1.
            edit.OpenAttachCommand.Execute(edit.ListaAllegati.Single(a => a.PKID == -1).IdAllegatoGuid);
            AppHarness.RunUntil(() => Walk.Current is AddMappaturaPage p && p.BindingContext != null);
            var reopened = (AddMappaturaViewModel)Walk.Current.BindingContext;
            // With the saved name "vecchia.png" matching no map, no map is selected and the
            // picture is empty.
            Assert.Null(reopened.MappaSelezionata);
            Assert.Empty(reopened.ImmagineSelezionata);
        }

        /// <summary>
        /// Each text typed is checked against the HTML the editor returns, then saving empty
        /// evidence must be refused.
        /// </summary>
        [Fact]
        public void EvidenceEditorTurnsLineBreaksIntoHtmlAndEmptyTextIsRefused()
        {
            var app = Walk.Home();
            Walk.Questions(app, 101, 0);
            var page = Walk.Attach<AddEvidenzaPage>(1, R.StringAddEvidenza);
            var editor = Walk.Find<SfRichTextEditor>(page);
            // Cases: "\r\n" is one break, "\n\r" two, a literal backslash-n also a break; text
            // with no break stays unwrapped; the apostrophe is kept; empty stays empty.
            foreach (var (text, html) in new[] { ("a\r\nb", "<p>a<br>b</p>"), ("a\n\rb", "<p>a<br><br>b</p>"), ("a\\nb", "<p>a<br>b</p>"), ("ab", "ab"), ("dell'estintore", "dell'estintore"), ("", "") })
            {
                editor.Text = text;
                AppHarness.RunUntil(() => editor.GetHtmlString() == html);
            }
            Walk.Tool(page, t => (t.IconImageSource as FileImageSource)?.File == "icon_save_big_light.png");
            // The refusal shows as a dialog containing the missing-fields message.
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.LastOrDefault()?.Contains(R.StringMissingFieldsFormEvidenza) == true);
            // No unsent evidence row was written, and the page stays open on the next line.
            Assert.Empty(app.Db.Table<AuditEvidenze>().Where(e => !e.Sincronizzato));
            Assert.Same(page, Walk.Current);
        }

        /// <summary>
        /// Question 1 is linked to question 2 with attachments shared; editing question 1's
        /// evidence must rewrite question 2's as well.
        /// </summary>
        [Fact]
        public void EditedEvidenceIsCopiedToTheLinkedQuestion()
        {
            var app = Walk.Home();
            // The link row is inserted before the questions are opened.
            app.Db.Insert(new DomandeRelated { IdDomandaRelated = 1, IdDomandaFirst = 1, IdDomandaSecond = 2, Allegati = true });
            var questions = Walk.Questions(app, 101, 0);
            // Both questions get evidence with the same text, marked as already downloaded.
            foreach (var q in new[] { 1, 2 })
                app.Db.Insert(new AuditEvidenze { IdAudit = 101, IdEvidenza = Guid.NewGuid(), IdRispostaGuid = Walk.Question(q), Allegato = "Estintore scarico", Attivo = true, Scaricato = true });
            questions.ListaAllegatiCommand.Execute(Walk.Question(1));
            var list = (ListaAllegatiViewModel)Walk.Popup<PopupListaAllegatiPage>().BindingContext;
            // Single: question 1's list holds only its own evidence, not question 2's.
            list.OpenAttachCommand.Execute(list.ListaAllegati.Single().IdAllegatoGuid);
            AppHarness.RunUntil(() => Walk.Current is AddEvidenzaPage);
            var page = Walk.Current;
            var editor = Walk.Find<SfRichTextEditor>(page);
            editor.Text = "Estintore ricaricato";
            AppHarness.RunUntil(() => editor.GetHtmlString() == "Estintore ricaricato");
            Walk.Tool(page, t => (t.IconImageSource as FileImageSource)?.File == "icon_save_big_light.png");
            AppHarness.RunUntil(() => Walk.Current is QuestionarioPage);

            // Both evidence rows now carry the new text.
            Assert.Equal(new[] { "Estintore ricaricato", "Estintore ricaricato" }, app.Db.Table<AuditEvidenze>().ToList().Select(e => e.Allegato));
        }

        /// <summary>
        /// The model is given only the NC's PKID, and must find the attachment through that NC.
        /// </summary>
        [Fact]
        public void AnNcsAttachmentsLoadFromItsIdAlone()
        {
            var app = Walk.Home();
            var question = app.Db.Table<AuditDomandeRisposte>().First(d => d.IdAudit == 101);
            var nc = new AuditRisposteDettaglio { IdAudit = 101, IdRispostaGuid = question.IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), Testo = "Estintore assente", IdStatoNC = 1, Attivo = true };
            // After this insert, nc.PKID holds the key read on the next lines.
            app.Db.Insert(nc);
            app.Db.Insert(new AuditAllegatiRisposta { IdAudit = 101, IdAllegatoGuid = Guid.NewGuid(), IdRispostaGuid = question.IdRispostaGuid, IdRispostaDettaglioGuid = nc.IdRispostaDettaglioGuid, TipoAllegato = "Audio", NomeAllegato = "nota.m4a", IdStatoNcCreazione = 1, Attivo = true });
            var list = new ListaAllegatiViewModel { PkidRispostaDettaglio = nc.PKID };
            list.GetAllegatiDettaglio();
            Assert.Equal("nota.m4a", list.ListaAllegati.Single().NomeAllegato);
        }

        /// <summary>
        /// For an audit type allowing several assignees, picking one person in the multi-select
        /// combo saves that person as attribute 4.
        /// </summary>
        [Fact]
        public void NcForOneOfSeveralAssigneesIsSaved()
        {
            var app = Walk.Home();
            // Audit 103's type lets an NC be assigned to several people (attribute 4), on the plain NC page.
            app.Db.Execute("UPDATE AuditTipiAudit SET TipoInCaricoA = ?, TipoInserimentoNC = ? WHERE IdAudit = ?", "M", 1, 103);
            // Audit 103, first category; question 13 receives the NC.
            Walk.Questions(app, 103, 0);
            var nc = Walk.NewNc(13, "Etichetta illeggibile");
            var multi = nc.FindByName<Syncfusion.XForms.ComboBox.SfComboBox>("comboAttributi4Multi");
            var chosen = ((System.Collections.IEnumerable)multi.DataSource).Cast<RisposteDettaglioAttributo>().First(a => a.DescRisposteDettaglioAttributo == "Controllo qualità");
            multi.SelectedItem = chosen;
            Walk.Click(AppHarness.Descendants(nc).OfType<Button>().First(b => b.Text == R.StringSave));
            // Ten seconds instead of the default sixty: the save is expected quickly.
            AppHarness.RunUntil(() => app.Db.Table<AuditRisposteDettaglio>().Count() == 1, 10);
            Assert.Equal(chosen.IdRisposteDettaglioAttributo, app.Db.Table<AuditRisposteDettaglio>().Single().IdRisposteDettaglioAttributo4);
        }

        /// <summary>
        /// After an NC with evidence is saved and another NC is asked for, the shared evidence can
        /// no longer be edited.
        /// </summary>
        [Fact]
        public void AfterAnNcWithEvidenceTheNextNcCannotEditThatEvidence()
        {
            var app = Walk.Home();
            Walk.Questions(app, 103, 0);
            ((QuestionarioViewModel)Walk.Current.BindingContext).AggiungiNCCommand.Execute(Walk.Question(13));
            // For question 13 of audit 103, with its type unchanged, the NC page with evidence
            // opens.
            AppHarness.RunUntil(() => Walk.Current is DettaglioConEvidenzaPage p && p.BindingContext != null);
            var nc = Walk.Current;
            var model = (DettaglioConEvidenzaViewModel)nc.BindingContext;
            Walk.Find<SfRichTextEditor>(nc).Text = "Etichette sbiadite";
            nc.FindByName<Editor>("entry1").Text = "Etichetta illeggibile";
            // Saved, then "another NC?" answered yes: the next NC shares the saved evidence, whose text stays read-only.
            model.SaveDetailCommand.Execute("S");
            // The save ends with the dialog offering a new NC.
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.LastOrDefault()?.Contains(R.StringNuovoDettaglioOK) == true);
            // Exactly one evidence row, with the text typed in the rich editor.
            Assert.Equal("Etichette sbiadite", app.Db.Table<AuditEvidenze>().Single().Allegato);
            // The same model now has the evidence field disabled.
            Assert.False(model.IsEnabledEvidenza);
        }
    }
}
