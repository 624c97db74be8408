/*
 * UI tests that drive the running app through the Walk and AppHarness helpers. Each test starts
 * from Walk.Home, moves to an audit's pages, and acts on controls or view-model commands. It then
 * pumps the main-thread loop with AppHarness.RunUntil until the expected page, popup, row, file or
 * dialog shows up. Results are checked in the app's SQLite tables through app.Db, on disk, and,
 * after Walk.Sync, in what Walk.Server holds. Sign is shared by the validation and completion
 * tests to fill any signature popup, and Complete presses the completion toolbar item of the
 * categories page on screen.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AuditManager.Models.Tables;
using AuditManager.ViewModels;
using AuditManager.Views;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Intent = Android.Content.Intent;
using R = AuditManager.Resx.AppResources;

namespace AuditManager.Tests
{
    /// <summary>Help, validation and completion signatures, completing an audit, working time.</summary>
    public class AuditClosingTests
    {
        // Draws a stroke on the signature pad of the popup and saves it.
        static void Sign(Page popup)
        {
            // The editor is put in free-path mode and given a three-point stroke, so a saved
            // signature is never empty.
            var pad = Walk.Find<SfImageEditor>(popup);
            pad.SelectToolbarItem("CustomPath");
            pad.AddShape(ShapeType.Path, new PenSettings());
            pad.DrawPath(new Point(10, 10), new Point(60, 40), new Point(90, 15));
            pad.SelectToolbarItem("Save");
            // Saving closes the popup, so this waits until no popup is left and callers can go on
            // with the page underneath.
            AppHarness.RunUntil(() => PopupNavigation.Instance.PopupStack.Count == 0);
        }

        // The toolbar's "Completa" of the categories page shown.
        static void Complete() => Walk.Tool(Walk.Current, t => t.Command == Walk.Categories().CompletaCommand);

        /// <summary>
        /// Question 2 of audit 101 has a help attachment: the popup names it, and its button must
        /// both store the file in the answer row and start an intent that opens it.
        /// </summary>
        [Fact]
        public void HelpDownloadsTheQuestionsAttachmentAndOpensIt()
        {
            var app = Walk.Home();
            var q = Walk.Questions(app, 101, 0);
            q.HelpCommand.Execute(Walk.Question(2));
            var help = Walk.Popup<PopupHelpPage>();
            Assert.Equal("istruzioni.txt", ((HelpViewModel)help.BindingContext).Descrizione);
            var open = Walk.Find<Button>(help);
            Assert.True(open.IsVisible);
            Walk.Click(open);
            var row = app.Db.Table<AuditDomandeRisposte>().Where(r => r.IdAudit == 101 && r.IdDomanda == 2);
            // row is a query, so each First() reads the table again; the wait ends when the
            // download has flagged the row.
            AppHarness.RunUntil(() => row.First().HelpScaricato);
            // The local copy must be byte for byte the server's file under Documenti.
            Assert.Equal(File.ReadAllBytes(Walk.ServerFile("Documenti/istruzioni.txt")), File.ReadAllBytes(row.First().HelpAllegato));
            // The last intent started carries the file intent in its ExtraIntent extra, and that
            // intent's data must point into the Help folder.
            Assert.EndsWith("/Help/istruzioni.txt", ((Intent)Intent.Started.Last().Extras[Intent.ExtraIntent]).Data.ToString());
        }

        [Fact]
        public void ValidationStoresASignaturePerQuestionAndSlot()
        {
            var app = Walk.Home();
            var q = Walk.Questions(app, 101, 0);
            var answer = q.ListaDomande.First(d => d.IdDomanda == 1);
            // Answering question 1 with its OK value makes its row wait for signatures
            // (DaFirmare).
            answer.RispostaBottoneCommand.Execute(answer.RispostaParametroOK);
            var row = app.Db.Table<AuditDomandeRisposte>().Where(r => r.IdRispostaGuid == answer.IdRispostaGuid);
            AppHarness.RunUntil(() => row.First().DaFirmare == true);
            Walk.Back<CategoriePage>();
            // An NC text with more parts than the four fields shown, and a blank middle one.
            app.Db.Execute("UPDATE AuditTipiAudit SET NrCampiTestoNc = ?, PlaceholderTestoNc = ? WHERE IdAudit = ?", 3, "Difetto|Azione|Nota|", 101);
            app.Db.Insert(new AuditRisposteDettaglio { IdAudit = 101, IdRispostaGuid = answer.IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), IdStatoNC = 1, Testo = "a||c|d|e|f", Attivo = true });
            Walk.Tool(Walk.Current, t => t.Text == R.StringConvalida);
            AppHarness.RunUntil(() => Walk.Current is ConvalidaPage);
            var page = (ConvalidaViewModel)Walk.Current.BindingContext;
            // The stored text "a||c|d|e|f" split on '|' pairs only its first three parts with the
            // placeholders, since NrCampiTestoNc is 3: 'a' to Difetto, the empty part to Azione,
            // 'c' to Nota; 'd', 'e' and 'f' are not shown.
            Assert.Equal("<b>Difetto</b>: a - <b>Azione</b>:  - <b>Nota</b>: c", page.ListaDomande.Single(d => d.IdRispostaGuid == answer.IdRispostaGuid).TestoCompleto);
            // Each available slot gets its own signature, and Sign waits for each popup to close
            // before the next one opens.
            foreach (var slot in page.ListaFirmeDisponibili)
            {
                slot.OpenSignCommand.Execute(slot.Posizione);
                Sign(Walk.Popup<PopupFirmePage>());
            }
            Walk.Tool(Walk.Current, t => t.Text == R.StringSalvaConvalida);
            AppHarness.RunUntil(() => Walk.Current is CategoriePage);

            // The two slots gave two rows with their own files, still unsent, and the answer no
            // longer waits for signing.
            var signs = app.Db.Table<AuditRisposteFirme>().Where(s => s.IdRispostaGuid == answer.IdRispostaGuid).ToList();
            Assert.Equal(new[] { "Responsabile di cantiere", "Preposto" }, signs.Select(s => s.PlaceholderFirma));
            Assert.All(signs, s => Assert.True(s.IsValid && File.Exists(s.PathFirma) && !s.Sincronizzato));
            Assert.NotEqual(signs[0].PathFirma, signs[1].PathFirma);
            Assert.False(row.First().DaFirmare);
        }

        /// <summary>
        /// A second user completes audit 104 with outcome 5, mail sending, a new audit and a
        /// completion signature, then syncs.
        /// </summary>
        [Fact]
        public void CompletedAuditIsReadOnlyAndItsSignatureIsUploadedAtTheNextSync()
        {
            var app = Walk.Home("lbianchi", "bianchi2026");
            Walk.Audit(app, 104);
            Complete();
            AppHarness.RunUntil(() => Walk.Current is CompletaAuditPage);
            var page = Walk.Current;
            var form = (CompletaAuditViewModel)page.BindingContext;
            page.FindByName<SfComboBox>("listaEsitiCombobox").SelectedItem = form.ListaEsiti.First(e => e.ID == 5);
            var boxes = AppHarness.Descendants(page).OfType<SfCheckBox>().ToList();
            // The first check box and the new-audit one end up as InviaMail and NuovoAudit, both
            // checked below.
            Walk.Click(boxes[0]);
            Walk.Click(page.FindByName<SfCheckBox>("checkBoxNuovoAudit"));
            // Ticking the new-audit box shows the panel with the description and the reason.
            Assert.True(page.FindByName<View>("panelNuovoAudit").IsVisible);
            Walk.Find<Editor>(page).Text = "Ricontrollo lotto";
            page.FindByName<SfComboBox>("listaNuoveMotivazioniCombobox").SelectedItem = form.ListaNuoveMotivazioni.Single();
            Walk.Click(AppHarness.Descendants(page).OfType<Button>().First(b => b.Command == form.OpenSignCommand));
            Sign(Walk.Popup<PopupFirmaCompletamentoPage>());
            // The last button on the page saves the completion.
            Walk.Click(AppHarness.Descendants(page).OfType<Button>().Last());
            AppHarness.RunUntil(() => Walk.Current is AuditListPage);
            Assert.Contains(R.StringCompletamentoOk, HeadlessPlatform.Dialogs.Last());

            var audit = app.Db.Table<Audit>().First(a => a.IdAudit == 104);
            // State 4 follows completion; reason 2 is the only entry in the reasons list selected
            // above.
            Assert.Equal((4, 5, true, true, "Ricontrollo lotto", 2), (audit.IdStato, audit.IdEsito, audit.InviaMail, audit.NuovoAudit, audit.NuovaDescrizione, audit.IdNuovoMotivo));
            Assert.Equal(DateTime.Today.AddDays(7), audit.DataNuovoAudit);
            Assert.True(File.Exists(audit.FirmaAudit));
            // Once completed, the audit's entry in the list is disabled.
            Assert.False(Walk.Audit(app, 104).IsEnabled);
            Walk.Back<AuditListPage>();

            // The sync uploads the signature file to SignComplete and sends the audit with state 4
            // and the file's path relative to Allegati.
            Walk.Sync<Audit>(app);
            var name = Path.GetFileName(audit.FirmaAudit);
            Assert.Equal(File.ReadAllBytes(audit.FirmaAudit), File.ReadAllBytes(Walk.ServerFile("SignComplete/" + name)));
            var sent = Walk.Server["audits"]["audit"].First(a => (int)a["idAudit"] == 104);
            Assert.Equal((4, "Allegati/SignComplete/" + name), ((int)sent["idStato"], (string)sent["firmaAudit"]));
        }

        /// <summary>
        /// Saving is refused, and audit 101 stays in state 3, first for a missing required photo
        /// and then for the text checks; with ChkChiusuraAudit on, the page is not reached at all.
        /// </summary>
        [Fact]
        public void CompletionNeedsTheRequiredMediaAnOutcomeAndWhenAskedEveryAnswer()
        {
            var app = Walk.Home();
            Walk.Audit(app, 101);
            // Where month names are shorter than three letters ("3月"), the page still opens with
            // the proposed date: the audit's start plus its reason's 90 days.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Only the opening of the page runs under ja-JP; the finally block puts the
                // culture back even if the wait throws.
                CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
                Complete();
                AppHarness.RunUntil(() => Walk.Current is CompletaAuditPage);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            var page = Walk.Current;
            var form = (CompletaAuditViewModel)page.BindingContext;
            // The proposed date appears in this form whatever culture was active when the page
            // opened.
            Assert.Contains("14/03/2027", AuditBrowseTests.Texts(page));
            var save = AppHarness.Descendants(page).OfType<Button>().Last();
            Walk.Click(save);
            AppHarness.RunUntil(() => form.OutputMessage == R.StringMessaggioAllegatiObbligatori);
            // Question 9 asks for a photo.
            Walk.Back<CategoriePage>();
            Walk.Category(2);
            Walk.SavePhoto(Walk.Attach<AddPhotoPage>(9, "Foto"));
            // The photo is stored as one unsent attachment row.
            AppHarness.RunUntil(() => app.Db.Table<AuditAllegatiRisposta>().Count(r => !r.Sincronizzato) == 1);
            Walk.Back<QuestionarioPage>();
            Walk.Back<CategoriePage>();
            Complete();
            // Complete builds a new page, so the wait skips the old instance.
            AppHarness.RunUntil(() => Walk.Current is CompletaAuditPage && Walk.Current != page);
            form = (CompletaAuditViewModel)Walk.Current.BindingContext;
            // An empty text gives one error message, and a non-empty one the other, so each branch
            // of the check is reached in turn.
            form.Testo = "";
            Walk.Click(AppHarness.Descendants(Walk.Current).OfType<Button>().Last());
            AppHarness.RunUntil(() => form.OutputMessage == R.StringMessaggioErroreCompletamento2);
            form.Testo = "Nuovo audit";
            Walk.Click(AppHarness.Descendants(Walk.Current).OfType<Button>().Last());
            AppHarness.RunUntil(() => form.OutputMessage == R.StringMessaggioErroreCompletamento1);
            Assert.Equal(3, app.Db.Table<Audit>().First(a => a.IdAudit == 101).IdStato);

            // With ChkChiusuraAudit on, an audit with an emptied answer cannot reach the page
            // (the check counts answers equal to '', not NULL ones).
            Walk.Back<CategoriePage>();
            app.Db.Execute("UPDATE ParametriGlobali SET ValoreParametroBool = ? WHERE DescParametro = ?", true, "ChkChiusuraAudit");
            app.Db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", "", 101, 3);
            Complete();
            // Only the first line of the resource text is matched against the dialog shown.
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.Last().Contains(R.StringMessaggioAuditDaCompletare.Split('\n')[0]));
            Assert.IsType<CategoriePage>(Walk.Current);
        }

        /// <summary>
        /// Every visit to an audit's pages of at least a second leaves a time row; the upload
        /// merges a day's rows for an audit into one.
        /// </summary>
        [Fact]
        public void TimeOnAnAuditsPagesIsStoredAndUploadedSummedPerDay()
        {
            var app = Walk.Home("lbianchi", "bianchi2026");
            // The server may already hold hours for audit 105, so the final total is checked
            // against this starting sum.
            var before = Walk.Server["audits"]["auditOreLavorate"].Where(o => (int)o["idAudit"] == 105).Sum(o => (int)o["secondiLavoro"]);
            foreach (var audit in new[] { 105, 105, 104 })
            {
                Walk.Audit(app, audit);
                // Waiting over a second makes each visit record at least one second.
                Walk.Wait(1.1);
                Walk.Back<AuditListPage>();
            }
            // Rows the server handed over are already synchronised.
            var rows = app.Db.Table<AuditOreLavorate>().Where(r => !r.Sincronizzato).ToList();
            // Only the two visits to 105 leave unsent rows, both recorded for CategoriePage.
            Assert.Equal(new[] { "CategoriePage", "CategoriePage" }, rows.Select(r => r.Pagina));
            Assert.All(rows, r => Assert.True(r.IdAudit == 105 && r.SecondiLavoro >= 1 && r.GiornoLavoro == DateTime.Today));
            var upload = Walk.Wait(App.Database.GetAuditOreLavoratePost());
            // The two rows of the same day are summed into a single upload row.
            Assert.Equal(rows.Sum(r => r.SecondiLavoro), upload.Single().SecondiLavoro);

            Walk.Sync<AuditOreLavorate>(app);
            var sent = Walk.Server["audits"]["auditOreLavorate"].Where(o => (int)o["idAudit"] == 105).ToList();
            // The server ends with one row for today and a total that grew by exactly the uploaded
            // seconds.
            Assert.Single(sent, o => ((DateTime)o["giornoLavoro"]).Date == DateTime.Today);
            Assert.Equal(before + upload.Single().SecondiLavoro, sent.Sum(o => (int)o["secondiLavoro"]));
        }
    }
}
