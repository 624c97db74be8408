/*
 * These end-to-end UI tests drive the app on a headless platform, acting through the same pages
 * and buttons a user would. Each test starts the app, records a non-conformity through the
 * question pages, returns to the categories page, and then exercises the work list, the map tab or
 * the notify action. Current waits with AppHarness.RunUntil until the platform's current page has
 * the wanted type and, optionally, a ready state, so every step acts on a loaded page. Dialog
 * checks first count HeadlessPlatform.Dialogs and then inspect only the alerts added after that,
 * so an older alert cannot satisfy a wait.
 */
using System;
using System.IO;
using System.Linq;
using AuditManager.Data;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.ViewModels;
using AuditManager.Views;
using AuditManager.Helpers;
using AuditManager.Models;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static AuditManager.Tests.AuditBrowseTests;

namespace AuditManager.Tests
{
    /// <summary>The work list of an audit's NCs, sending it, and the NCs on a map.</summary>
    public class WorkListTests
    {
        /// <summary>
        /// Sends the hardware back press to the main page inside AppHarness.Ui, the wrapper the
        /// tests use for direct UI actions.
        /// </summary>
        static void Back() => AppHarness.Ui(() => AppHarness.MainPage.SendBackButtonPressed());

        /// <summary>
        /// The optional ready predicate lets callers wait for content that loads after navigation,
        /// such as the KO button or a toolbar item, and not only for the page type.
        /// </summary>
        static T Current<T>(Func<T, bool> ready = null) where T : Page
        {
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is T page && (ready == null || ready(page)));
            return (T)HeadlessPlatform.CurrentPage;
        }

        // Records an NC on the audit's first question as a user does (answer KO, describe it,
        // pick its attributes, save); the NC page stays open.
        static DettaglioPage RecordNc(int idAudit, string text)
        {
            // Opens the audit's categories and taps the first displayed category, which leads to
            // its question page.
            var categories = List(Open<CategoriePage>(idAudit));
            AppHarness.Ui(() => categories.Tap(categories.DataSource.DisplayItems[0]));
            // The wait ends only once a KO button exists, because First would throw if the
            // question page were still empty.
            Click(AppHarness.Descendants(Current<QuestionarioPage>(q => AppHarness.Descendants(q).OfType<Button>().Any(b => b.Text == "KO"))).OfType<Button>().First(b => b.Text == "KO"));
            var nc = Current<DettaglioPage>();
            AppHarness.Descendants(nc).OfType<Editor>().First().Text = text;
            // Sets the first two combo boxes to the item at index 1 of their data source, which
            // needs at least two items in each source.
            foreach (var combo in AppHarness.Descendants(nc).OfType<SfComboBox>().Take(2))
                combo.SelectedItem = ((System.Collections.IList)combo.DataSource)[1];
            // The count is taken before saving so the wait below matches only the confirmation
            // raised by this save.
            var dialogs = HeadlessPlatform.Dialogs.Count;
            // The last visible button on the NC page is the one clicked to save.
            Click(AppHarness.Descendants(nc).OfType<Button>().Last(b => b.IsVisible));
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.Skip(dialogs).Any(d => d.Contains(AppResources.StringNuovoDettaglioOK)));
            return nc;
        }

        // Back from the NC page to the audit's categories, which now offer the work list.
        static CategoriePage BackToCategories()
        {
            Back();
            Current<QuestionarioPage>();
            Back();
            // The first back press leads to the question page and the second to the categories;
            // the wait ends only when the work-list toolbar item is present.
            return Current<CategoriePage>(c => c.ToolbarItems.Any(t => t.Text == AppResources.StringListaLavori));
        }

        static ListaLavoriPage WorkList()
        {
            Toolbar(AppResources.StringListaLavori);
            // Waits until the list shows at least one item, so callers can read groups and rows
            // right away.
            return Current<ListaLavoriPage>(p => List(p).DataSource.DisplayItems.Count > 0);
        }

        /// <summary>
        /// Keeps only NC rows among the displayed items, skipping group headers.
        /// </summary>
        static ViewListaLavori[] Ncs(Page page) => List(page).DataSource.DisplayItems.OfType<ViewListaLavori>().ToArray();

        [Fact]
        public void WorkListGroupsNcsSearchesFiltersWithChipsAndOpensAnNc()
        {
            Start();
            RecordNc(101, "Scala non protetta");
            BackToCategories();
            var page = WorkList();
            var list = List(page);
            // The displayed items mix group headers and NC rows; the assertions expect the first
            // header to carry the category name and the second the NC's question.
            var groups = list.DataSource.DisplayItems.OfType<Syncfusion.DataSource.Extensions.GroupResult>().ToList();
            Assert.Contains("Documentazione", Texts(list.CreateRowView(groups[0])));
            Assert.Contains(Ncs(page).Single().TestoDomanda, Texts(list.CreateRowView(groups[1])));
            // The typed plain text is expected in the row wrapped in a paragraph tag.
            Assert.Contains("<p>Scala non protetta</p>", Texts(list.CreateRowView(Ncs(page).Single())));

            Toolbar(AppResources.StringCerca);
            var search = AppHarness.Descendants(page).OfType<Entry>().First();
            // A term that matches nothing empties the list; the next search, in upper case, still
            // finds "Scala non protetta", so matching ignores case.
            search.Text = "ponteggio";
            Click(AppHarness.Descendants(page).OfType<Button>().First(b => b.Text == AppResources.StringCerca));
            AppHarness.RunUntil(() => Ncs(page).Length == 0);
            search.Text = "SCALA";
            Click(AppHarness.Descendants(page).OfType<Button>().First(b => b.Text == AppResources.StringCerca));
            AppHarness.RunUntil(() => Ncs(page).Length == 1);

            // Filters of different groups all apply (an OK answer and an open NC: none); each
            // shows as a chip, and tapping a chip removes its filter.
            Toolbar(AppResources.StringFiltro);
            Click(AppHarness.Descendants(page).OfType<Button>().First(b => b.Text == AppResources.LabelFilterStato));
            // A state filter of OK leaves no NC, because the recorded answer was KO.
            Pick(page, "F", "OK");
            AppHarness.RunUntil(() => Ncs(page).Length == 0);
            Toolbar(AppResources.StringFiltro);
            Click(AppHarness.Descendants(page).OfType<Button>().First(b => b.Text == AppResources.LabelFilterStatoNC));
            Pick(page, "F", "Aperta");
            ListaLavoriFiltroChipView[] Chips() => AppHarness.Descendants(page).OfType<ListaLavoriFiltroChipView>().ToArray();
            // One chip appears for each of the two filter groups.
            AppHarness.RunUntil(() => Chips().Length == 2);
            Assert.Empty(Ncs(page));
            Assert.Contains(AppResources.LabelFilterStato + ": OK", Texts(Chips()[0]));
            // The first chip is the state filter; removing it leaves only the open-NC filter,
            // which the new NC matches, so one row returns.
            Tap(AppHarness.Descendants(Chips()[0]).OfType<View>().First(v => v.GestureRecognizers.Count > 0));
            AppHarness.RunUntil(() => Ncs(page).Length == 1 && Chips().Length == 1);
            Tap(AppHarness.Descendants(Chips()[0]).OfType<View>().First(v => v.GestureRecognizers.Count > 0));
            AppHarness.RunUntil(() => Chips().Length == 0);
            Assert.Single(Ncs(page));

            // The NC's attachment list opens as a popup; tapping the NC opens it.
            var row = list.CreateRowView(Ncs(page).Single());
            // The attachment button is found by its bound command from the page's view model, not
            // by its text.
            Click(AppHarness.Descendants(row).OfType<Button>().First(b => b.Command == ((ListaLavoriViewModel)page.BindingContext).ListaAllegatiCommand));
            AppHarness.RunUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is PopupListaAllegatiPage);
            // Closing the popup first leaves the work list page in front for the row tap.
            AppHarness.Ui(() => PopupNavigation.Instance.PopAsync());
            Tap(row);
            Assert.Equal("Scala non protetta", AppHarness.Descendants(Current<DettaglioPage>()).OfType<Editor>().First().Text);
        }

        [Fact]
        public void MapTabDrawsTheMappedNcsAndShowsTheTappedOne()
        {
            // The harness is kept so the test can read the database directly.
            var app = Start();
            RecordNc(101, "Estintore assente");
            BackToCategories();
            // The NC, opened from the work list, is placed on the audit's map.
            var list = List(WorkList());
            Tap(list.CreateRowView(list.DataSource.DisplayItems.OfType<ViewListaLavori>().Single()));
            var nc = Current<DettaglioPage>();
            Click(AppHarness.Descendants(nc).OfType<Button>().First(b => b.Text == AppResources.StringAggiungiAllegato));
            var menu = AppHarness.Descendants(nc).OfType<SfListView>().First(l => l.ItemsSource is System.Collections.Generic.IEnumerable<BottoneDomanda>);
            // Adding a map is one entry of the attachment menu; its image button is clicked.
            Click(AppHarness.Descendants(Row(menu, b => ((BottoneDomanda)b).TestoBottone == AppResources.StringAddMaps)).OfType<ImageButton>().First());
            var add = Current<AddMappaturaPage>();
            var maps = List(add);
            // The audit has a single map, which is selected.
            AppHarness.Ui(() => maps.Tap(maps.DataSource.DisplayItems.Single()));
            var canvas = AppHarness.Descendants(add).OfType<SKCanvasView>().First();
            // The touch is placed at half the width and a quarter of the height: on a 400×800
            // canvas it lands at (200, 200).
            AppHarness.Ui(() => canvas.SendTouch(SKTouchAction.Released, new SKPoint(canvas.CanvasSize.Width / 2, canvas.CanvasSize.Height / 4)));
            Click(AppHarness.Descendants(add).OfType<Button>().First(b => b.Text == AppResources.StringSave));
            // Saving is asynchronous, so the test waits for the detail row to be flagged as mapped
            // before reading its stored coordinates.
            AppHarness.RunUntil(() => app.Db.Table<AuditRisposteDettaglio>().Single().IsMappata == true);
            var point = app.Db.Table<AuditRisposteDettaglio>().Single();
            // Saving returns to the work list.
            Current<ListaLavoriPage>();
            Back();
            Current<CategoriePage>();
            Toolbar(AppResources.StringDettaglioAudit);
            var tabs = AppHarness.Descendants(Current<AuditDetailPage>()).OfType<Syncfusion.XForms.TabView.SfTabView>().First();
            var mapList = (SfListView)tabs.Items.First(t => t.Title == AppResources.StringDetailAuditsDisegni).Content;
            // The map entry's text carries its name and the number of points in parentheses.
            Assert.Equal("pianta ( 1 )", Texts(mapList.CreateRowView(mapList.DataSource.DisplayItems.Single())).Single());
            AppHarness.Ui(() => mapList.Tap(mapList.DataSource.DisplayItems.Single()));
            AppHarness.RunUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is PopupDetailMappaturaPage);
            var popup = PopupNavigation.Instance.PopupStack.Last();
            var view = AppHarness.Descendants(popup).OfType<SKCanvasView>().First();
            // A touch before the popup has placed the map (it waits 500 ms) is ignored.
            view.SendTouch(SKTouchAction.Released, new SKPoint(1, 1));
            // IsPointClicked stays false after the early touch.
            Assert.False(((AuditAllegati)popup.BindingContext).IsPointClicked);

            // The point is drawn in the NC's state colour where the map puts it on this canvas.
            var bitmap = SKBitmap.Decode(((AuditAllegati)popup.BindingContext).PathAllegato);
            // GetConversionInfo gives the scale and offset that fit the bitmap on this canvas.
            var (scale, x, y) = AttachHelper.GetConversionInfo(bitmap, view);
            // A stored coordinate maps to offset plus scale times coordinate: with scale 0.5, x 20
            // and CoordinataX 300, the point is at 170.
            var at = new SKPoint(x + scale * (float)point.CoordinataX, y + scale * (float)point.CoordinataY);
            // Waits for a rendered frame whose pixel at that spot has the red expected for this
            // NC's state.
            AppHarness.RunUntil(() => view.LastFrame != null && Pixel(view.LastFrame, at) == SKColor.Parse("#C62828"));
            AppHarness.Ui(() => view.SendTouch(SKTouchAction.Released, at));
            Assert.Contains("Estintore assente", Texts(popup));
            // The details scroll view becomes visible once a point is hit.
            Assert.True(AppHarness.Descendants(popup).OfType<ScrollView>().Single().IsVisible);
            AppHarness.Ui(() => PopupNavigation.Instance.PopAsync());

            // Deleting the NC's map entry in the work list clears its place and withdraws the signatures of its answer.
            app.Db.Insert(new AuditRisposteFirme { IdAudit = 101, IdRispostaGuid = point.IdRispostaGuid, IdRispostaFirma = Guid.NewGuid(), IsValid = true });
            Back();
            var work = (ListaLavoriViewModel)WorkList().BindingContext;
            // The map entry is the attachment whose PKID is -1 in the NC's list, and its GUID is
            // passed to the delete command.
            work.DeleteAttachCommand.Execute(work.ListaDettagli.Single().ListaAllegati.Single(a => a.PKID == -1).IdAllegatoGuid);
            // The signature turning invalid shows the delete has run, and the mapped flag is
            // checked only after that.
            AppHarness.RunUntil(() => !app.Db.Table<AuditRisposteFirme>().Single().IsValid, 10);
            Assert.False(app.Db.Table<AuditRisposteDettaglio>().Single().IsMappata);
        }

        /// <summary>
        /// Copies the frame into a bitmap to read one pixel, truncating the coordinates to int; the
        /// bitmap is disposed after the read.
        /// </summary>
        static SKColor Pixel(SKImage image, SKPoint at)
        {
            using (var bitmap = SKBitmap.FromImage(image))
                return bitmap.GetPixel((int)at.X, (int)at.Y);
        }

        // Taps the notify item (or, with no item, sends what it sends) and waits for the alert with the given text.
        static void Notify(int idAudit, string answer, bool item = true)
        {
            // Only alerts added after this count are searched.
            var dialogs = HeadlessPlatform.Dialogs.Count;
            if (item)
                Toolbar(AppResources.StringNotificaListaLavori);
            else
                AppHarness.Ui(() => MessagingCenter.Send<object, (int, int?)>(new object(), Messages.NotificaListaLavori.ToString(), (idAudit, null)));
            // The answer must appear framed by "| " and " |" inside an alert.
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.Skip(dialogs).Any(d => d.Contains("| " + answer + " |")));
        }

        static void Sync(AppHarness app)
        {
            Toolbar(AppResources.StringSyncDB);
            // The wait ends when every detail row is flagged as synced and the current page offers
            // the notify item.
            AppHarness.RunUntil(() => app.Db.Table<AuditRisposteDettaglio>().ToList().All(r => r.Sincronizzato) && HeadlessPlatform.CurrentPage.ToolbarItems.Any(t => t.Text == AppResources.StringNotificaListaLavori));
        }

        // The notify tests sync NCs to the backend, so they use gverdi's audits 106 and 107, which no other test reads.
        [Fact]
        public void NotifyItemSendsTheSyncedWorkListToTheAuditsRecipient()
        {
            // Logs in as a second user, whose audits are used by the notify tests.
            var app = Start("gverdi", "verdi2026");
            // The side menu's My Audits rebuilds the home page; the page it replaces stops answering.
            var home = (HomePage)AppHarness.MainPage;
            var menu = AppHarness.Descendants(home.Master).OfType<ListView>().First();
            AppHarness.Ui(() => home.IsPresented = true);
            // Taps the first entry of the side menu.
            Tap(((ViewCell)menu.TemplatedItems[0]).View);
            // The wait needs a MainPage object different from the old home page, with its tabs
            // loaded.
            Current<AuditListPage>(p => AppHarness.MainPage != home && Tabs().Items.Count > 0);
            RecordNc(106, "Parapetto mancante");
            BackToCategories();
            Sync(app);
            var dialogs = HeadlessPlatform.Dialogs.Count;
            Notify(106, AppResources.StringMessageSendListaOK);
            // Besides the success alert, exactly one new alert carries the waiting message.
            Assert.Single(HeadlessPlatform.Dialogs.Skip(dialogs), d => d.Contains(AppResources.StringMessageSendListaAttesa));
            // The server writes the sent message to an outbox file named after the audit id, and
            // exactly one such file must exist.
            var sent = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(AppHarness.ServerData, "outbox"), "lista_106_*")));
            Assert.Contains("To: sicurezza@example.com", sent);
            Assert.Contains("Parapetto mancante", sent);
        }

        [Fact]
        public void NotifyAlertsEmptyNoRecipientNoSendLinkAndError()
        {
            var app = Start("gverdi", "verdi2026");
            RecordNc(107, "Bancale instabile");
            BackToCategories();
            // The NC is not on the server yet: the user is warned, and the server finds the list empty.
            var dialogs = HeadlessPlatform.Dialogs.Count;
            // Before syncing, notify ends with the empty-list answer plus a warning about unsynced
            // items.
            Notify(107, AppResources.StringMessageSendListaNull);
            Assert.Contains(HeadlessPlatform.Dialogs.Skip(dialogs), d => d.Contains(AppResources.NotificaListaElementiNonSincronizzati));
            Sync(app);
            // After the sync the list is no longer empty, and the expected answer becomes
            // StringMessageSendListaMit.
            Notify(107, AppResources.StringMessageSendListaMit);
            // An audit with no type that has a send link (103 is not even on this device), and no connection.
            Notify(103, AppResources.StringMessageSendListaNonPresente, false);
            // With the connection off, notify for audit 107 ends with the KO answer; the
            // connection is then switched back on.
            Plugin.Connectivity.CrossConnectivity.SetConnected(false);
            Notify(107, AppResources.StringMessageSendListaKO, false);
            Plugin.Connectivity.CrossConnectivity.SetConnected(true);
        }
    }
}
