/*
 * Checks the audit list and what opens from it against the seeded database and the backend's
 * files. Start launches a fresh harness, logs in and waits for the state tabs and the audit
 * images, so edits made afterwards are not overwritten by that download. The helpers read the UI
 * back as data: Card and Shown find audits in the tab lists, Texts and Badges turn rows into
 * strings, and Click, Tap and Toolbar post user actions through AppHarness.Ui. Tests then compare
 * those strings with counts taken from the database or with fixed expected values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using AuditManager.Resx;
using AuditManager.Views;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AuditManager.Tests
{
    /// <summary>The audit list, its filters, opening an audit, its checklists, categories, charts and detail.</summary>
    public class AuditBrowseTests
    {
        /// <summary>
        /// Like Walk.Home, but it also waits until the tab view has tabs.
        /// </summary>
        internal static AppHarness Start(string user = "mrossi", string password = "rossi2026")
        {
            // Popups are static: close any an earlier app left open.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            var app = new AppHarness();
            app.LogIn(user, password);
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is AuditListPage && Tabs().Items.Count > 0);
            // As a user would, wait for the audit images fetched after the list shows (that fetch
            // rewrites the audit rows, so a change made meanwhile could be lost).
            AppHarness.RunUntil(() => app.Db.Table<Audit>().ToList().All(a => a.ImmagineScaricata));
            return app;
        }

        /// <summary>
        /// Posts the click to the main loop and drains it, unlike Walk.Click, which sends it
        /// directly.
        /// </summary>
        internal static void Click(Element button) => AppHarness.Ui(() => ((IButtonController)button).SendClicked());

        internal static SfTabView Tabs() => AppHarness.Descendants(HeadlessPlatform.CurrentPage).OfType<SfTabView>().First();

        // The tab list holding the audit, and the audit as that list shows it.
        internal static (SfListView, Audit) Card(int idAudit)
        {
            // Searches each tab's list for the audit; First throws when no tab shows it.
            var list = Tabs().Items.Select(t => (SfListView)t.Content).First(l => l.DataSource.DisplayItems.OfType<Audit>().Any(a => a.IdAudit == idAudit));
            return (list, list.DataSource.DisplayItems.OfType<Audit>().First(a => a.IdAudit == idAudit));
        }

        /// <summary>
        /// Ids of every audit shown across all tabs, sorted, so comparisons do not depend on tab
        /// order.
        /// </summary>
        internal static int[] Shown() => Tabs().Items.SelectMany(t => ((SfListView)t.Content).DataSource.DisplayItems.OfType<Audit>()).Select(a => a.IdAudit).OrderBy(i => i).ToArray();

        /// <summary>
        /// A label with formatted text is read through that text, otherwise through its plain Text.
        /// </summary>
        internal static string[] Texts(Element view) => AppHarness.Descendants(view).OfType<Label>().Select(l => l.FormattedText?.ToString() ?? l.Text).ToArray();

        internal static void Toolbar(string text) => AppHarness.Ui(() => ((IMenuItemController)HeadlessPlatform.CurrentPage.ToolbarItems.First(t => t.Text == text)).Activate());

        /// <summary>
        /// Sends the first tap recognizer of the view, the way a user tap fires.
        /// </summary>
        internal static void Tap(View v) => AppHarness.Ui(() => v.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(v));

        internal static T Open<T>(int idAudit) where T : Page
        {
            var (list, audit) = Card(idAudit);
            AppHarness.Ui(() => list.Tap(audit));
            // Waits for page T with its first list filled, so the caller can read rows straight
            // away.
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is T page && AppHarness.Descendants(page).OfType<SfListView>().First().DataSource.DisplayItems.Count > 0);
            return (T)HeadlessPlatform.CurrentPage;
        }

        internal static SfListView List(Page page) => AppHarness.Descendants(page).OfType<SfListView>().First();

        // Ticks the named values in the filter panel's visible list, then taps its apply (F) or reset (R) action.
        internal static void Pick(Page page, string action, params string[] values)
        {
            // Only the visible list of the panel is used, as each filter shows its own list;
            // Single throws when none or several are visible.
            var panel = AppHarness.Descendants(page).OfType<FiltersListView>().First();
            var list = AppHarness.Descendants(panel).OfType<SfListView>().Single(l => l.IsVisible);
            foreach (var item in list.DataSource.DisplayItems)
            {
                // A row view is built for each item, and its first label is compared with the
                // wanted values.
                var row = list.CreateRowView(item);
                if (values.Contains(Texts(row).First()))
                    Click(AppHarness.Descendants(row).OfType<SfCheckBox>().First());
            }
            // The apply or reset action is the StackLayout whose tap parameter equals the action
            // code.
            Tap(AppHarness.Descendants(panel).OfType<StackLayout>().First(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => (string)g.CommandParameter == action)));
        }

        // A card's badges as shown, in order OK, KO, NA, NT, DV ("-" when hidden).
        internal static string Badges(View card) => string.Join(",", AppHarness.Descendants(card).OfType<Frame>().Select(f => f.IsVisible ? ((Label)f.Content).Text : "-"));

        /// <summary>
        /// Builds the row view of the first displayed item the predicate picks.
        /// </summary>
        internal static View Row(SfListView list, Func<object, bool> which) => list.CreateRowView(list.DataSource.DisplayItems.First(which));

        // Audit 101 gets answers KO, NA and a text (OK) in its first category, whose fourth question stays to assess.
        static void Answer(SQLite.SQLiteConnection db)
        {
            // Pairs of question id and answer: "0" for KO, "2" for NA and "P-1" for a text that
            // counts as OK.
            foreach (var (q, r) in new[] { (1, "0"), (2, "2"), (3, "P-1") })
                db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", r, 101, q);
        }

        /// <summary>
        /// Tab titles, shown audits, a card's texts and image, and the later image download.
        /// </summary>
        [Fact]
        public void HomeListsTheUsersAuditsByStateWithCountsAndImages()
        {
            var app = Start();
            var db = app.Db;
            var audits = db.Table<Audit>().Where(a => a.Attivo).ToList();
            // Each title is the state description in upper case plus its count of active audits; a
            // state "x" with two audits reads "X (2)".
            Assert.Equal(db.Table<Stati>().OrderBy(s => s.IdStato).ToList().Select(s => $"{s.DescStato.ToUpper()} ({audits.Count(a => a.IdStato == s.IdStato)})"), Tabs().Items.Select(t => t.Title));
            Assert.Equal(audits.Select(a => a.IdAudit).OrderBy(i => i), Shown());
            var (list, audit) = Card(101);
            var row = list.CreateRowView(audit);
            Assert.Subset(new HashSet<string>(Texts(row)), new HashSet<string> { "SIC-2026-101", "Audit periodico", "Sicurezza in cantiere" });
            // Before the download, the card's image points at the backend's path for the audit
            // picture.
            Assert.EndsWith("/Allegati/Audit/audit.png", ((UriImageSource)AppHarness.Descendants(row).OfType<FFImageLoading.Forms.CachedImage>().First().Source).Uri.AbsolutePath);

            // The images are fetched after the list shows; the audit then points at its local copy.
            AppHarness.RunUntil(() => db.Table<Audit>().First(a => a.IdAudit == 101).ImmagineScaricata);
            // After the download the row's Immagine is a local file that exists.
            Assert.True(File.Exists(db.Table<Audit>().First(a => a.IdAudit == 101).Immagine));
        }

        /// <summary>
        /// Filters by subject, reason and type in turn, then resets one filter and then all.
        /// </summary>
        [Fact]
        public void FilterPanelNarrowsTheListAndResetsOneOrAllFilters()
        {
            Start();
            var page = HeadlessPlatform.CurrentPage;
            // The first three SfButtons with a command are used in order: subject (Bergamo),
            // reason (Audit periodico), type (Ispezione qualità).
            var buttons = AppHarness.Descendants(page).OfType<SfButton>().Where(b => b.Command != null).ToList();
            Toolbar(AppResources.StringFiltro);
            Click(buttons[0]);
            Pick(page, "F", "Bergamo");
            // Subject Bergamo leaves audits 102 and 103.
            AppHarness.RunUntil(() => Shown().SequenceEqual(new[] { 102, 103 }));
            Assert.False(AppHarness.Descendants(page).OfType<AbsoluteLayout>().First(a => a.Children.OfType<BoxView>().Any()).IsVisible);

            Toolbar(AppResources.StringFiltro);
            Click(buttons[1]);
            Pick(page, "F", "Audit periodico");
            // Adding reason Audit periodico leaves only 102.
            AppHarness.RunUntil(() => Shown().SequenceEqual(new[] { 102 }));

            // Resetting the subjects keeps the reason; a type that no periodic audit has shows
            // none; resetting all shows every audit again.
            var resetSubjects = AppHarness.Descendants(page).OfType<FFImageLoading.Forms.CachedImage>().First(i => i.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => (string)g.CommandParameter == "RS"));
            Assert.True(resetSubjects.IsVisible);
            Tap(resetSubjects);
            // Dropping the subject while keeping the reason brings back 101 and 102.
            AppHarness.RunUntil(() => Shown().SequenceEqual(new[] { 101, 102 }));
            Assert.False(resetSubjects.IsVisible);
            Toolbar(AppResources.StringFiltro);
            Click(buttons[2]);
            Pick(page, "F", "Ispezione qualità");
            AppHarness.RunUntil(() => Shown().Length == 0);
            // The "ALL" action clears every filter, and all three audits show again.
            Tap(AppHarness.Descendants(page).OfType<StackLayout>().First(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => (string)g.CommandParameter == "ALL")));
            AppHarness.RunUntil(() => Shown().SequenceEqual(new[] { 101, 102, 103 }));
        }

        /// <summary>
        /// Holding a card and tapping delete hides the audit once confirmed, and marks the row
        /// deleted and not yet sent.
        /// </summary>
        [Fact]
        public void HeldAuditsAreHiddenAfterConfirmAndMarkedForUpload()
        {
            var app = Start();
            var (list, audit) = Card(102);
            AppHarness.Ui(() => list.Hold(audit));
            // The hold keeps the list page; it only selects the card.
            Assert.IsType<AuditListPage>(HeadlessPlatform.CurrentPage);
            var dialogs = HeadlessPlatform.Dialogs.Count;
            Toolbar(AppResources.StringCancellaAudit);
            AppHarness.RunUntil(() => !Shown().Contains(102));
            // The first dialog shown after the tap is the delete confirmation.
            Assert.Contains(AppResources.StringConfirmDeleteAuditDescription, HeadlessPlatform.Dialogs[dialogs]);
            var row = app.Db.Table<Audit>().First(a => a.IdAudit == 102);
            // Both flags must be false: the row is inactive and waits to be sent.
            Assert.False(row.Attivo || row.Sincronizzato);
            Assert.NotNull(row.DataCancellazione);
            // After the delete the toolbar no longer offers deletion.
            Assert.DoesNotContain(HeadlessPlatform.CurrentPage.ToolbarItems, t => t.Text == AppResources.StringCancellaAudit);
        }

        /// <summary>
        /// Opening audit 101 shows as many categories as it has rows; an audit in state 1 moves to
        /// 2 and is marked unsent.
        /// </summary>
        [Fact]
        public void TappingANewAuditOpensItsOnlyChecklistsCategoriesAndStartsIt()
        {
            var app = Start();
            var before = app.Db.Table<Audit>().First(a => a.IdAudit == 101).IdStato;
            var page = Open<CategoriePage>(101);
            Assert.Equal(app.Db.Table<AuditCheckCategorie>().Count(c => c.IdAudit == 101), List(page).DataSource.DisplayItems.OfType<ViewAuditCategorie>().Count());
            var row = app.Db.Table<Audit>().First(a => a.IdAudit == 101);
            // Worked case: state 1 becomes 2, any other state stays as it was.
            Assert.Equal(before == 1 ? 2 : before, row.IdStato);
            Assert.True(before != 1 || !row.Sincronizzato);
        }

        /// <summary>
        /// With a second checklist holding every category but 1, the checklist page shows badges
        /// per checklist and filters by KO.
        /// </summary>
        [Fact]
        public void ChecklistPageCountsAnswersFiltersByValueAndOpensACategoryList()
        {
            var app = Start();
            var db = app.Db;
            db.Insert(new AuditChecklist { IdAudit = 101, IdCheckList = 3, CodCheckList = "CK-B", DescChecklist = "Seconda" });
            // Every category of audit 101 except category 1 moves to checklist 3, so checklist 1
            // keeps only the answered category.
            db.Execute("UPDATE AuditCheckCategorie SET IdChecklist = ? WHERE IdAudit = ? AND IdCategoria <> ?", 3, 101, 1);
            Answer(db);
            var page = Open<ChecklistPage>(101);
            var list = List(page);
            // Checklist 1: OK 1, KO 1, NA 1, NT hidden, DV 1, from the answers set by Answer.
            Assert.Equal("1,1,1,-,1", Badges(Row(list, c => ((ViewAuditChecklist)c).IdCheckList == 1)));
            // Checklist 3 has no answers, so OK, KO and NA are hidden.
            Assert.StartsWith("-,-,-,-,", Badges(Row(list, c => ((ViewAuditChecklist)c).IdCheckList == 3)));

            Toolbar(AppResources.StringFiltro);
            Pick(page, "F", "KO");
            // Only checklist 1 has a KO, so one row is left.
            AppHarness.RunUntil(() => list.DataSource.DisplayItems.Count == 1);
            Assert.Contains("CK-SIC - Sicurezza in cantiere", Texts(Row(list, c => true)));
            AppHarness.Ui(() => list.Tap(list.DataSource.DisplayItems[0]));
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is CategoriePage p && List(p).DataSource.DisplayItems.Count > 0);
            // Tapping that checklist lists only its category 1.
            Assert.Equal(new[] { 1 }, List(HeadlessPlatform.CurrentPage).DataSource.DisplayItems.OfType<ViewAuditCategorie>().Select(c => c.IdCategoria));
        }

        /// <summary>
        /// Counters on a category row, then the charts built from answers and NC indices.
        /// </summary>
        [Fact]
        public void CategoriesShowCountersAndTheSwitchShowsTheFourChartsWithIndexSums()
        {
            var app = Start();
            var db = app.Db;
            Answer(db);
            var q1 = db.Table<AuditDomandeRisposte>().First(r => r.IdAudit == 101 && r.IdDomanda == 1).IdRispostaGuid;
            // Index IQ1 is attribute 21 (weight 1), IQ3 attribute 22 (weight 3); closed (3) and inactive NCs do not count.
            foreach (var (index, weight, state, active) in new[] { (21, 22, 1, true), (21, 22, 2, true), (22, 21, 1, true), (22, 22, 3, true), (21, 22, 1, false) })
                db.Insert(new AuditRisposteDettaglio { IdAudit = 101, IdRispostaGuid = q1, IdRispostaDettaglioGuid = Guid.NewGuid(), Testo = "nc", IdStatoNC = state, Attivo = active, IdRisposteDettaglioAttributo2 = index, IdRisposteDettaglioAttributo3 = weight });
            var page = Open<CategoriePage>(101);
            // Same answers as on the checklist page: OK, KO, NA 1 each, NT hidden, DV 1.
            Assert.Equal("1,1,1,-,1", Badges(Row(List(page), c => ((ViewAuditCategorie)c).IdCategoria == 1)));

            Toolbar(AppResources.StringLabelGrafici);
            var charts = AppHarness.Descendants(page).OfType<Syncfusion.SfChart.XForms.SfChart>().ToList();
            // Waits until every chart has a first series whose data is not empty.
            AppHarness.RunUntil(() => charts.All(c => c.Series.Count > 0 && ((System.Collections.IEnumerable)c.Series[0].ItemsSource)?.Cast<object>().Any() == true));
            string Data(int i) => string.Join(" ", ((System.Collections.IEnumerable)charts[i].Series[0].ItemsSource).Cast<ChartDataModel>().Select(d => d.XValue + "=" + d.YValue));
            // With the charts shown, the category list is hidden.
            Assert.False(List(page).IsVisible);
            Assert.StartsWith("KO (1)=1 OK (1)=1 NA (1)=1 NT (0)=0", Data(0));
            Assert.Equal(new double[] { 2, 1, 1 }, ((System.Collections.IEnumerable)charts[1].Series[0].ItemsSource).Cast<ChartDataModel>().Select(d => d.YValue));
            // Count of open active NCs per index: two IQ1, one IQ3.
            Assert.Equal("IQ1=2 IQ3=1", Data(2));
            // Weighted sum: IQ1 is 2 × 3 = 6 and IQ3 is 1 × 1 = 1.
            Assert.Equal("IQ1=6 IQ3=1", Data(3));
        }

        // The file the document viewer was last asked to open.
        internal static string Viewed() => ((Android.Content.Intent)Android.Content.Intent.Started.Last().Extras[Android.Content.Intent.ExtraIntent]).Data.ToString();

        /// <summary>
        /// The main attachment is downloaded on first use and then opened again from the local
        /// copy.
        /// </summary>
        [Fact]
        public void MainAttachmentIsDownloadedWhenMissingThenHandedToTheViewer()
        {
            var app = Start();
            Open<CategoriePage>(101);
            // Started intents are counted, so each open is detected as one more intent.
            var started = Android.Content.Intent.Started.Count;
            Toolbar(AppResources.StringAllegatoPrincipale);
            AppHarness.RunUntil(() => Android.Content.Intent.Started.Count == started + 1);
            var row = app.Db.Table<AuditAllegati>().First(a => a.IdAudit == 101 && a.Supporto);
            Assert.True(row.Scaricato);
            // The local copy equals the seeded file in the test's Data/files/Documenti folder.
            Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "files", "Documenti", "istruzioni.txt")), File.ReadAllText(row.PathAllegato));
            Assert.EndsWith("/Attach/istruzioni.txt", Viewed());
            Toolbar(AppResources.StringAllegatoPrincipale);
            // The second request opens the same file again.
            AppHarness.RunUntil(() => Android.Content.Intent.Started.Count == started + 2);
            Assert.EndsWith("/Attach/istruzioni.txt", Viewed());
        }

        /// <summary>
        /// The audit detail page: its tabs, labels, maps, people, an attachment download and the
        /// indicator chart.
        /// </summary>
        [Fact]
        public void AuditDetailShowsLabelsAttachmentsMapsPeopleAndCharts()
        {
            var app = Start();
            // Stored under a name other than the file's, so the viewer is shown to use
            // NomeAllegato: verbale.txt.
            app.Db.Insert(new AuditAllegati { IdAudit = 101, IdAuditAllegati = 3, PathAllegato = "Allegati/Documenti/istruzioni.txt", NomeAllegato = "verbale.txt", TipoDocumento = "Documento", Attivo = true });
            // A map whose name has no extension is listed under its whole name.
            app.Db.Insert(new AuditAllegati { IdAudit = 101, IdAuditAllegati = 4, PathAllegato = "Allegati/Mappe/pianta.png", NomeAllegato = "planimetria", TipoDocumento = "Mappa", Ordine = 3, Attivo = true });
            Open<CategoriePage>(101);
            Toolbar(AppResources.StringDettaglioAudit);
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is AuditDetailPage);
            var page = HeadlessPlatform.CurrentPage;
            var tabs = AppHarness.Descendants(page).OfType<SfTabView>().First();
            Assert.Equal(new[] { AppResources.StringDetailAuditDetails, AppResources.StringDetailAuditsAllegati, AppResources.StringDetailAuditsDisegni, AppResources.StringDetailAuditsPersone, AppResources.StringDetailAuditsServizi, AppResources.StringDetailAuditsIndicatori }, tabs.Items.Select(t => t.Title));
            Assert.Subset(new HashSet<string>(Texts(tabs.Items[0].Content)), new HashSet<string> { "Audit sicurezza trimestrale", "SIC-2026-101", "Commessa", "C-SIC-2026-101" });
            var people = (SfListView)tabs.Items[3].Content;
            Assert.Contains("Giulia Verdi", Texts(people.CreateRowView(people.DataSource.DisplayItems.Single())));
            var maps = (SfListView)tabs.Items[2].Content;
            // Map names lose their extension ("pianta.png" becomes "pianta"), while "planimetria"
            // keeps its whole name.
            Assert.Equal(new[] { "pianta ( 0 )", "planimetria ( 0 )" }, maps.DataSource.DisplayItems.Cast<object>().Select(m => Texts(maps.CreateRowView(m)).Single()));

            // An attachment is downloaded on its first tap and handed to the viewer.
            var files = (SfListView)tabs.Items[1].Content;
            var started = Android.Content.Intent.Started.Count;
            AppHarness.Ui(() => files.Tap(files.DataSource.DisplayItems.Single()));
            AppHarness.RunUntil(() => Android.Content.Intent.Started.Count == started + 1);
            Assert.EndsWith("/Attach/verbale.txt", Viewed());

            // The indicator tab is selected before its chart is read.
            AppHarness.Ui(() => tabs.SelectedIndex = 5);
            var charts = AppHarness.Descendants(tabs.Items[5].Content).OfType<Syncfusion.SfChart.XForms.SfChart>().First();
            AppHarness.RunUntil(() => charts.Series.Count > 0);
            // The chart's values add up to the count of active top-level questions of audit 101.
            Assert.Equal(app.Db.Table<AuditDomandeRisposte>().Count(r => r.IdAudit == 101 && r.IdDomandaParent == null && r.Attivo), ((System.Collections.IEnumerable)charts.Series[0].ItemsSource).Cast<ChartDataModel>().Sum(d => d.YValue));
        }
    }
}
