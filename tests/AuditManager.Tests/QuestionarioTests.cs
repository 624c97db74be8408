/*
 * Drives the questionnaire screens through AppHarness. Each test logs in with Home, edits rows
 * directly through app.Db, and opens a category with Open. It then acts on elements found in the
 * visual tree by the ViewAuditDomandeRisposte they are bound to. After each action it waits with
 * AppHarness.RunUntil until a stored row, a dialog, a popup or the current page changes. Buttons,
 * taps, toolbar items and focus changes are raised directly on the controls. The tests rely on
 * audits 101 to 103 and their questions existing after login.
 */
using System;
using System.Linq;
using System.Reflection;
using AuditManager.Data;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.ViewModels;
using AuditManager.Views;
using LabelHtml.Forms.Plugin.Abstractions;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AuditManager.Tests
{
    /// <summary>Questionnaire jobs: answering, per-question operations, custom questions, search and filters, NCs.</summary>
    public class QuestionarioTests
    {
        /// <summary>
        /// Returns only once the home page is current and every audit row has its image downloaded,
        /// so each test starts after those row rewrites are done.
        /// </summary>
        static AppHarness Home()
        {
            // What the test does runs on the main thread, so the work it starts continues there.
            Android.OS.Looper.PrepareMainLooper();
            var app = new AppHarness();
            app.LogIn();
            AppHarness.RunUntil(() => AppHarness.MainPage is HomePage);
            // The audit list then downloads each audit's image and rewrites the audit row.
            AppHarness.RunUntil(() => app.Db.Table<AuditManager.Models.Tables.Audit>().ToList().All(a => a.ImmagineScaricata));
            return app;
        }

        // Opens a category's questionnaire with the message CategoriePage's tap sends.
        static QuestionarioPage Open(int idAudit, int idCategoria)
        {
            // The page is remembered so the wait can tell a newly pushed questionnaire from one
            // already shown, which matters when Open is called from a QuestionarioPage.
            var before = HeadlessPlatform.CurrentPage;
            // This uses the audit's first checklist, and the category must belong to it or First
            // throws. The async category query is blocked on with Result.
            var checklist = App.Database.GetAuditChecklistByAudit(idAudit).First();
            var p = new NavigationParameterModel
            {
                Audit = App.Database.GetAudit(idAudit),
                Checklist = checklist,
                Categoria = App.Database.GetAuditCategorieAsync(idAudit, checklist.IdCheckList).Result.First(c => c.IdCategoria == idCategoria),
                TargetType = typeof(QuestionarioPage)
            };
            // The message name is the string of NavigationMessage.Questionario, the name the
            // category tap sends.
            MessagingCenter.Send<object, NavigationParameterModel>(new object(), NavigationMessage.Questionario.ToString(), p);
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is QuestionarioPage && HeadlessPlatform.CurrentPage != before);
            var page = (QuestionarioPage)HeadlessPlatform.CurrentPage;
            // Each question shows in the cell DomandeTemplateSelector picks for its type.
            var cells = AppHarness.Descendants(page).Where(e => e.GetType().Name.StartsWith("Domanda")).ToList();
            // A question of type 2, for example, must appear as a Domanda2ViewCell.
            Assert.NotEmpty(cells);
            Assert.All(cells, c => Assert.Equal("Domanda" + ((ViewAuditDomandeRisposte)c.BindingContext).IdTipoDomanda + "ViewCell", c.GetType().Name));
            return page;
        }

        // The element of type T in the cell of the question (a custom one has no IdDomanda).
        static T In<T>(Page page, int? idDomanda, Func<T, bool> also = null) where T : Element =>
            AppHarness.Descendants(page).OfType<T>().First(e => e.BindingContext is ViewAuditDomandeRisposte d && d.IdDomanda == idDomanda && (also == null || also(e)));

        /// <summary>
        /// Reads the stored answer straight from the database, not from the bound view model, so
        /// assertions see what was actually saved.
        /// </summary>
        static AuditDomandeRisposte Row(AppHarness app, int idAudit, int idDomanda) =>
            app.Db.Table<AuditDomandeRisposte>().First(r => r.IdAudit == idAudit && r.IdDomanda == idDomanda);

        /// <summary>
        /// SendClicked raises Clicked and runs the Command, as a real tap does, whether the element
        /// is a Button or an ImageButton.
        /// </summary>
        static void Click(Element b) => ((IButtonController)b).SendClicked();

        /// <summary>
        /// Only the first TapGestureRecognizer fires, and a view without one throws.
        /// </summary>
        static void Tap(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(v);

        // Taps the tappable row that holds a label with the text.
        static void Tap(Page page, string label) => Tap(AppHarness.Descendants(page).OfType<StackLayout>()
            .First(l => l.GestureRecognizers.Count > 0 && l.Children.OfType<Label>().Any(t => t.Text == label)));

        /// <summary>
        /// The focus key is read by reflection and then set true and then false, so Unfocused fires
        /// as if the user left the field. Setting only false on a field that never had focus would
        /// change nothing, and the entry saves its answer only when focus goes.
        /// </summary>
        static void Unfocus(Entry entry)
        {
            var key = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ((IElementController)entry).SetValueFromRenderer(key, true);
            ((IElementController)entry).SetValueFromRenderer(key, false);
        }

        /// <summary>
        /// Waits until the popup on top of the stack is a T, then returns that one rather than any
        /// older popup below it.
        /// </summary>
        static T Popup<T>() where T : Rg.Plugins.Popup.Pages.PopupPage
        {
            AppHarness.RunUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is T);
            return (T)PopupNavigation.Instance.PopupStack.Last();
        }

        /// <summary>
        /// The back press must be handled (it returns true), and the wait then requires exactly the
        /// given page to be current again.
        /// </summary>
        static void GoBack(Page to)
        {
            Assert.True(AppHarness.MainPage.SendBackButtonPressed());
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage == to);
        }

        /// <summary>
        /// Throws if the key is missing or the resource is not a Color.
        /// </summary>
        static Color Res(string key) => (Color)Application.Current.Resources[key];

        // Picks a date on the open day/month/year picker and taps its OK button.
        static void PickDate(AuditManager.Controls.CustomDatePicker picker, string day, int month)
        {
            // SelectedItem takes three columns: the day as a string, the month entry taken from
            // the picker's own month list, and the year. For example, month 3 picks index 2 of
            // Date[1].
            AppHarness.RunUntil(() => picker.IsOpen);
            picker.SelectedItem = new System.Collections.ObjectModel.ObservableCollection<object> { day, ((System.Collections.IList)picker.Date[1])[month - 1], "2026" };
            Click(((StackLayout)picker.FooterView).Children.OfType<Button>().Last());
        }

        [Fact]
        public void AnswerEachKindStoresColoursCountsCopiesAndRefusesLeavingWithoutNc()
        {
            // With an English culture, the read-back at the end of the test checks stored dates on
            // a device that is not Italian.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            var app = Home();
            var db = app.Db;
            // A valid signature on question 1's answer must become invalid once that question is
            // answered.
            db.Insert(new AuditRisposteFirme { IdAudit = 101, IdRispostaGuid = Row(app, 101, 1).IdRispostaGuid, IsValid = true, Sincronizzato = true });
            // This links question 3 to question 12, so text typed into 3 is expected to be copied
            // into 12.
            db.Insert(new DomandeRelated { IdDomandaRelated = 1, IdDomandaFirst = 3, IdDomandaSecond = 12, Risposte = true });
            // With no default NC answers on question 2, a KO there stays on this page and only
            // reveals follow-up question 12.
            db.Execute("UPDATE AuditDomandeRisposte SET RisposteNcDft = NULL WHERE IdDomanda = ?", 2);
            var page = Open(101, 1);
            // Question 12 is the follow-up of question 2 and stays hidden until question 2 is
            // answered KO.
            Assert.False(In<Grid>(page, 12).IsVisible);

            // OK is stored as "1". The colour bar and the button both take the ColoreRispostaOK
            // resource.
            Click(In<Button>(page, 1, b => b.Text == "OK"));
            AppHarness.RunUntil(() => !db.Table<AuditRisposteFirme>().Single().IsValid);
            Assert.Equal("1", Row(app, 101, 1).Risposta);
            Assert.Equal(Res("ColoreRispostaOK"), In<BoxView>(page, 1).Color);
            Assert.Equal(Res("ColoreRispostaOK"), In<Button>(page, 1, b => b.Text == "OK").BackgroundColor);

            // The entry saves nothing until focus leaves it, hence the Unfocus call before waiting
            // for the rows.
            var entry = In<Entry>(page, 3);
            entry.Text = "P-123";
            Unfocus(entry);
            AppHarness.RunUntil(() => Row(app, 101, 12).Risposta == "P-123");
            Assert.Equal("P-123", Row(app, 101, 3).Risposta);

            var picker = In<AuditManager.Controls.CustomDatePicker>(page, 4);
            // The picker opens through the image button that shares its parent. Day 20 of month 3
            // is stored as "20/03/2026".
            Click(In<ImageButton>(page, 4, b => b.Parent == picker.Parent));
            PickDate(picker, "20", 3);
            AppHarness.RunUntil(() => Row(app, 101, 4).Risposta == "20/03/2026");

            // The note row is the tappable parent of the HtmlLabel. The saved note is shown as an
            // HTML paragraph and stored with a trailing separator, and saving closes the popup.
            Tap((View)In<HtmlLabel>(page, 1, l => ((View)l.Parent).GestureRecognizers.Count > 0).Parent);
            var note = Popup<PopupNotePage>();
            AppHarness.Descendants(note).OfType<Entry>().First().Text = "nota uno";
            Click(AppHarness.Descendants(note).OfType<Button>().Last());
            AppHarness.RunUntil(() => In<HtmlLabel>(page, 1, l => ((View)l.Parent).GestureRecognizers.Count > 0).Text == "<p>nota uno</p>");
            Assert.StartsWith("nota uno|", Row(app, 101, 1).Note);
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            // KO is stored as "0", and it also makes the follow-up question 12 visible.
            Click(In<Button>(page, 2, b => b.Text == "KO"));
            AppHarness.RunUntil(() => In<Grid>(page, 12).IsVisible);
            Assert.Equal("0", Row(app, 101, 2).Risposta);
            var cat = App.Database.GetAuditCategorieAsync(101, 1).Result.First(c => c.IdCategoria == 1);
            // After these answers, category 1 counts three OK, one KO and no DV.
            Assert.Equal((3, 1, 0), (cat.RisposteOK, cat.RisposteKO, cat.RisposteDV));
            // Question 2 is KO with no active NC, so leaving is refused with the missing-NC alert
            // and the page stays current.
            Assert.True(AppHarness.MainPage.SendBackButtonPressed());
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.LastOrDefault()?.Contains(AppResources.StringAlertNcMancanti) == true);
            Assert.Same(page, HeadlessPlatform.CurrentPage);

            // This gives question 6 two text note fields: the first placeholder is empty and the
            // second is "Azioni suggerite".
            db.Execute("UPDATE AuditDomandeRisposte SET NrCampiNote = ?, PlaceholderNote = ?, TipoCampiNote = ? WHERE IdAudit = ? AND IdDomanda = ?", 2, "|Azioni suggerite|", "T|T|", 101, 6);
            page = Open(101, 2);
            // An empty placeholder keeps its field, so the second one is labelled by its own.
            Assert.EndsWith(" - <strong>Azioni suggerite</strong>: </p>", In<HtmlLabel>(page, 6, l => ((View)l.Parent).GestureRecognizers.Count > 0).Text);
            var combo = In<SfComboBox>(page, 6);
            // A single-choice combo stores the chosen value. The multi-choice one ends each chosen
            // value with a semicolon.
            combo.SelectedItem = ((System.Collections.IList)combo.DataSource)[1];
            AppHarness.RunUntil(() => Row(app, 101, 6).Risposta == "Danneggiata");
            var multi = In<SfComboBox>(page, 7);
            multi.SelectedItem = ((System.Collections.IList)multi.DataSource)[2];
            AppHarness.RunUntil(() => Row(app, 101, 7).Risposta == "Scarpe antinfortunistiche;");
            // Only the visible image button that has a command opens question 5's calendar popup.
            Click(In<ImageButton>(page, 5, b => b.Command != null && b.IsVisible));
            var cal = Popup<PopupCalendarPage>();
            var calendar = AppHarness.Descendants(cal).OfType<SfCalendar>().First();
            // The dates are tapped end first, yet the stored range is still ordered from start to
            // end, as the later assertion shows.
            calendar.TapDate(new DateTime(2026, 3, 16));
            calendar.TapDate(new DateTime(2026, 3, 2));
            Click(AppHarness.Descendants(cal).OfType<Button>().Last());
            AppHarness.RunUntil(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.Equal("02/03/2026 - 16/03/2026", Row(app, 101, 5).Risposta);
            // Stored dates read back on a device whose language is not Italian.
            Click(In<ImageButton>(page, 5, b => b.Command != null && b.IsVisible));
            // Reopening the calendar must read the stored dd/MM/yyyy range back into the same
            // DateTime values under the English culture.
            var range = (SelectionRange)AppHarness.Descendants(Popup<PopupCalendarPage>()).OfType<SfCalendar>().First().SelectedRange;
            Assert.Equal((new DateTime(2026, 3, 2), new DateTime(2026, 3, 16)), (range.StartDate, range.EndDate));
            // Another category is opened and then category 1 again, so question 4's cell is
            // rebuilt from the stored "20/03/2026".
            PopupNavigation.Instance.PopAllAsync();
            Open(101, 3);
            page = Open(101, 1);
            // Under en-US, RispostaAsDate splits that stored date into the picker's day,
            // abbreviated month and year.
            Assert.Equal(new object[] { "20", "Mar", "2026" }, ((ViewAuditDomandeRisposte)In<AuditManager.Controls.CustomDatePicker>(page, 4).BindingContext).RispostaAsDate);
        }

        [Fact]
        public void DatePickerUnderFrenchRebuildsTheDaysAndStoresTheDate()
        {
            // The caller's culture is saved and restored in finally, so French never leaks into
            // the tests that follow.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try
            {
                var app = Home();
                var page = Open(101, 1);
                var picker = In<AuditManager.Controls.CustomDatePicker>(page, 4);
                Click(In<ImageButton>(page, 4, b => b.Parent == picker.Parent));
                AppHarness.RunUntil(() => picker.IsOpen);
                var months = (System.Collections.IList)picker.Date[1];
                // Selecting day 31 in the first month and then switching to the second month must
                // shrink the day column. February 2026 leaves 28 days, and the selected day is
                // clamped to "28".
                AppHarness.Ui(() => picker.SelectedItem = new System.Collections.ObjectModel.ObservableCollection<object> { "31", months[0], "2026" });
                AppHarness.Ui(() => picker.SelectedItem = new System.Collections.ObjectModel.ObservableCollection<object> { "31", months[1], "2026" });
                Assert.Equal((28, "28"), (((System.Collections.IList)picker.Date[0]).Count, ((System.Collections.IList)picker.SelectedItem)[0]));
                // "avr" is no month name DateTime.Parse knows (it falls back to English ones, so "mar" would pass).
                PickDate(picker, "20", 4);
                // The stored form is dd/MM/yyyy whatever the display culture.
                AppHarness.RunUntil(() => Row(app, 101, 4).Risposta == "20/04/2026");
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        // Taps the question's action icon, then the entry of the actions popup (PopupOperazioniPage).
        static void Op(QuestionarioPage page, int? idDomanda, string text)
        {
            // The question's actions icon is its CachedImage that has a gesture. The popup it
            // opens is kept in the view model's private popupLayout field, which is read by
            // reflection until that popup is open.
            Tap(In<FFImageLoading.Forms.CachedImage>(page, idDomanda, i => i.GestureRecognizers.Count > 0));
            var field = typeof(QuestionarioViewModel).GetField("popupLayout", BindingFlags.NonPublic | BindingFlags.Instance);
            AppHarness.RunUntil(() => (field.GetValue(page.BindingContext) as PopupOperazioniPage)?.IsOpen == true);
            var popup = (PopupOperazioniPage)field.GetValue(page.BindingContext);
            // Only visible rows are searched, so an operation that is hidden for this question
            // cannot be tapped.
            Tap(AppHarness.Descendants(popup.PopupView).OfType<StackLayout>().First(r => r.IsVisible && (r.BindingContext as BottoneDomanda)?.TestoBottone == text));
        }

        [Fact]
        public void OperationsAddAndListNcAndAttachmentsThenResetTheAnswer()
        {
            var app = Home();
            var db = app.Db;
            var q1 = Row(app, 101, 1);
            // Question 1 is made KO and given one active NC. Both must be reset by the last
            // operation of the test.
            db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", "0", 101, 1);
            db.Insert(new AuditRisposteDettaglio { IdAudit = 101, IdRispostaGuid = q1.IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), Testo = "nc", IdStatoNC = 1, Attivo = true, IdRisposteDettaglioMacroAttributo1 = 1, IdRisposteDettaglioAttributo1 = 11 });
            var file = System.IO.Path.Combine(app.DataFolder, "verbale.pdf");
            System.IO.File.WriteAllText(file, "pdf");
            // The file-system attachment action is expected to add this PDF, so the variable
            // points at it before the page opens.
            Environment.SetEnvironmentVariable("AUDITMANAGER_PICK_FILE", file);
            var page = Open(101, 1);

            Op(page, 1, AppResources.StringAggiungiAllegato);
            AppHarness.RunUntil(() => page.FindByName<AbsoluteLayout>("attachmentMenu").IsVisible);
            var menu = page.FindByName<SfListView>("listViewAllegati");
            var fs = menu.DataSource.DisplayItems.Cast<BottoneDomanda>().First(b => b.TestoBottone == AppResources.StringAddFileSystem);
            // The menu's rows are not in the visual tree, so the file-system row is created with
            // CreateRowView and its image button clicked.
            Click(AppHarness.Descendants(menu.CreateRowView(fs)).OfType<ImageButton>().First());
            AppHarness.RunUntil(() => db.Table<AuditAllegatiRisposta>().Count(a => a.IdRispostaGuid == q1.IdRispostaGuid) == 1);

            // The questionnaire is reopened so the attachment list reflects the new row.
            page = Open(101, 1);
            Op(page, 1, AppResources.StringListaAllegati);
            var list = Popup<PopupListaAllegatiPage>();
            // The listed name ends with "_verbale.pdf", so the stored file keeps the original name
            // after a prefix.
            Assert.Contains(AppHarness.Descendants(list).OfType<Label>(), l => l.IsVisible && l.Text?.EndsWith("_verbale.pdf") == true);
            // A background click closes the list popup before the next operation.
            list.SendBackgroundClick().Wait();

            Op(page, 1, AppResources.StringListaNC);
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is ListaLavoriPage);
            // The NC list must hold exactly the one NC inserted above.
            var nc = AppHarness.Descendants(HeadlessPlatform.CurrentPage).OfType<SfListView>().SelectMany(l => l.DataSource.DisplayItems.Cast<object>()).OfType<ViewListaLavori>();
            Assert.Equal("nc", Assert.Single(nc).Testo);
            GoBack(page);

            Op(page, 1, AppResources.StringAggiungiNCFull);
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is DettaglioPage);
            GoBack(page);

            // Resetting clears the answer to null and deactivates both the question's NC and its
            // attachment, and the KO button goes back to transparent.
            Op(page, 1, AppResources.StringAzzeraRisposta);
            AppHarness.RunUntil(() => In<Button>(page, 1, b => b.Text == "KO").BackgroundColor == Color.Transparent);
            Assert.Equal((null, false, false), (Row(app, 101, 1).Risposta, db.Table<AuditRisposteDettaglio>().Single().Attivo, db.Table<AuditAllegatiRisposta>().Single().Attivo));
        }

        /// <summary>
        /// Lists every question cell, visible or not, sorted by IdDomanda, with a custom question
        /// counted as 0. That is why 12 appears even while hidden.
        /// </summary>
        static int[] Shown(Page page) => AppHarness.Descendants(page).Where(e => e.GetType().Name.StartsWith("Domanda"))
            .Select(e => ((ViewAuditDomandeRisposte)e.BindingContext).IdDomanda ?? 0).OrderBy(i => i).ToArray();

        /// <summary>
        /// Activate runs the toolbar item's Clicked and Command, as a user tap would.
        /// </summary>
        static void Toolbar(Page page, string text) => ((IMenuItemController)page.ToolbarItems.First(t => t.Text == text)).Activate();

        [Fact]
        public void SearchAndFilterQuestionsThenRemoveChipsOneByOne()
        {
            var app = Home();
            var db = app.Db;
            // This sets question 1 to OK and question 2 to "2", and gives question 4 an NC in
            // state 2, so each filter below has a distinct match.
            db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", "1", 101, 1);
            db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", "2", 101, 2);
            db.Insert(new AuditRisposteDettaglio { IdAudit = 101, IdRispostaGuid = Row(app, 101, 4).IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), Testo = "nc", IdStatoNC = 2, Attivo = true });
            var page = Open(101, 1);
            Assert.Equal(new[] { 1, 2, 3, 4, 12 }, Shown(page));

            Toolbar(page, AppResources.StringCerca);
            var search = page.FindByName<AbsoluteLayout>("searchMenu");
            Assert.True(search.IsVisible);
            // Searching "REGISTRO" must leave only question 2, and the search panel closes once
            // applied.
            AppHarness.Descendants(search).OfType<Entry>().First().Text = "REGISTRO";
            Click(AppHarness.Descendants(search).OfType<Button>().First());
            AppHarness.RunUntil(() => !search.IsVisible);
            Assert.Equal(new[] { 2 }, Shown(page));
            // An empty search restores every question before the filters are tried.
            AppHarness.Descendants(search).OfType<Entry>().First().Text = "";
            Click(AppHarness.Descendants(search).OfType<Button>().First());

            Toolbar(page, AppResources.StringFiltro);
            var filter = page.FindByName<AbsoluteLayout>("filterMenu");
            Assert.True(filter.IsVisible);
            // Opens the filter group whose button carries that group as CommandParameter, ticks
            // the row of the one visible list whose label equals the value, and then taps the row
            // whose CommandParameter is "F" to apply.
            void Filter(string group, string value)
            {
                Click(AppHarness.Descendants(filter).OfType<Syncfusion.XForms.Buttons.SfButton>().First(b => b.CommandParameter as string == group));
                var list = AppHarness.Descendants(filter).OfType<SfListView>().Single(l => l.IsVisible);
                // The list's rows are built with CreateRowView to find the one whose label shows
                // the value.
                var item = list.DataSource.DisplayItems.Cast<object>().First(i => AppHarness.Descendants(list.CreateRowView(i)).OfType<Label>().Any(l => l.Text == value));
                AppHarness.Descendants(list.CreateRowView(item)).OfType<Syncfusion.XForms.Buttons.SfCheckBox>().First().IsChecked = true;
                Tap(AppHarness.Descendants(filter).OfType<StackLayout>().First(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.CommandParameter as string == "F")));
            }
            Filter(AppResources.LabelFilterStato, "OK");
            AppHarness.RunUntil(() => !filter.IsVisible);
            Assert.Equal(new[] { 1 }, Shown(page));
            Toolbar(page, AppResources.StringFiltro);
            // The filters add up across groups: question 1 matches the OK state and question 4
            // matches the NC state.
            Filter(AppResources.LabelFilterStatoNC, "In lavorazione");
            Assert.Equal(new[] { 1, 4 }, Shown(page));

            // Each active filter shows as an SfBorder chip bound to a ValoriFiltroSelezionati,
            // named as "group: value".
            View[] Chips() => AppHarness.Descendants(page).OfType<Syncfusion.XForms.Border.SfBorder>().Where(b => b.BindingContext is ValoriFiltroSelezionati).ToArray();
            Assert.Equal(new[] { AppResources.LabelFilterStato + ": OK", AppResources.LabelFilterStatoNC + ": In lavorazione" }, Chips().Select(c => ((ValoriFiltroSelezionati)c.BindingContext).NomeFiltro));
            // Removing the state chip leaves only the NC-state filter, so question 4 remains.
            Tap(Chips()[0]);
            AppHarness.RunUntil(() => Chips().Length == 1);
            Assert.Equal(new[] { 4 }, Shown(page));
            // Removing the last chip restores every question and hides the chips' scroll view.
            Tap(Chips()[0]);
            AppHarness.RunUntil(() => Chips().Length == 0);
            Assert.Equal(new[] { 1, 2, 3, 4, 12 }, Shown(page));
            Assert.False(((View)AppHarness.Descendants(page).OfType<ScrollView>().First()).IsVisible);
        }

        [Fact]
        public void AddCustomQuestionThenDeleteIt()
        {
            var app = Home();
            var page = Open(101, 1);
            // Save is pressed at each stage to walk the validation in order: no type, then type 6
            // with no values, then type 2 with no text. Each stage must show its own message.
            Click(AppHarness.Descendants(page).OfType<Button>().First(b => b.Text == AppResources.StringAggiungiDomanda));
            var add = Popup<PopupAddDomandaPage>();
            var save = AppHarness.Descendants(add).OfType<Button>().Last();
            Click(save);
            var message = AppHarness.Descendants(add).OfType<Label>().Last();
            AppHarness.RunUntil(() => message.Text == AppResources.StringMessaggioErroreTipologia);
            var tipo = add.FindByName<SfComboBox>("ComboboxTipiDomande");
            tipo.SelectedItem = add.Modello.ListaTipiDomande.First(t => t.ID == 6);
            Click(save);
            AppHarness.RunUntil(() => message.Text == AppResources.StringMessaggioErroreValori);
            tipo.SelectedItem = add.Modello.ListaTipiDomande.First(t => t.ID == 2);
            Click(save);
            AppHarness.RunUntil(() => message.Text == AppResources.StringMessaggioErroreDomandaVuota);
            // With a criticality and a text the question is saved, and the message starts with the
            // new-question text.
            add.FindByName<SfComboBox>("ComboboxCriticita").SelectedItem = add.Modello.ListaCriticita.First(t => t.ID == 3);
            AppHarness.Descendants(add).OfType<Editor>().First().Text = "Estintori revisionati?";
            Click(save);
            AppHarness.RunUntil(() => message.Text.StartsWith(AppResources.StringMessaggioNuovoQuesito));
            var row = app.Db.Table<AuditDomandeRisposte>().Single(r => r.DomandaCustom);
            // The custom row goes to audit 101 and category 1 with type 2 and criticality 3. It is
            // marked not synced, and its default NC answer is "-0|".
            Assert.Equal((101, 1, 2, 3, 1, false, "-0|"), (row.IdAudit, row.IdCategoria, row.IdTipoDomanda, row.IdCriticita.Value, row.Attributo, row.SincronizzatoCustom, row.RisposteNcDft));
            // Adding a question moves audit 101 to state 3.
            Assert.Equal(3, App.Database.GetAudit(101).IdStato);

            // Once the popup is closed, the new question appears as a Domanda2ViewCell and is
            // answered like any other.
            add.SendBackgroundClick().Wait();
            AppHarness.RunUntil(() => AppHarness.Descendants(page).OfType<Domanda2ViewCell>().Any(c => c.BindingContext is ViewAuditDomandeRisposte d && d.DomandaCustom));
            Click(In<Button>(page, null, b => b.Text == "OK"));
            AppHarness.RunUntil(() => app.Db.Table<AuditDomandeRisposte>().Single(r => r.DomandaCustom).Risposta == "1");
            // Deleting a custom question removes its cell and only deactivates its row.
            Op(page, null, AppResources.StringCancellaDomanda);
            AppHarness.RunUntil(() => !Shown(page).Contains(0));
            Assert.False(app.Db.Table<AuditDomandeRisposte>().Single(r => r.DomandaCustom).Attivo);
        }

        static void Pick(SfComboBox combo, Func<object, bool> which) =>
            combo.SelectedItem = ((System.Collections.IEnumerable)combo.DataSource).Cast<object>().First(which);

        // Opens a recorded NC from the question's NC list; Back() returns to the questionnaire.
        static Page OpenNc(QuestionarioPage page, int idDomanda, string testo)
        {
            // The NC list is left through a tapped row, and the row is matched by Testo. The wait
            // accepts any BasePage whose type starts with "Dettaglio", which covers the plain,
            // evidence and coded NC pages.
            Op(page, idDomanda, AppResources.StringListaNC);
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is ListaLavoriPage);
            var list = AppHarness.Descendants(HeadlessPlatform.CurrentPage).OfType<SfListView>().First();
            Tap(list.CreateRowView(list.DataSource.DisplayItems.Cast<object>().OfType<ViewListaLavori>().First(d => d.Testo == testo)) as StackLayout);
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is BasePage p && p.GetType().Name.StartsWith("Dettaglio"));
            return HeadlessPlatform.CurrentPage;
        }

        // From the NC list the NC page went back to, back to the questionnaire.
        static void Back(Page to)
        {
            // Saving or deleting from an opened NC returns to the NC list, so the test waits for
            // it before pressing back.
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is ListaLavoriPage);
            GoBack(to);
        }

        [Fact]
        public void RecordNcOnPlainPageSaveAnotherAndDelete()
        {
            var app = Home();
            var db = app.Db;
            var page = Open(101, 1);
            // KO on a question with no NC opens the plain NC page straight away.
            Click(In<Button>(page, 1, b => b.Text == "KO"));
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is DettaglioPage);
            var nc = (DettaglioPage)HeadlessPlatform.CurrentPage;
            var save = AppHarness.Descendants(nc).OfType<Button>().Last();
            // An empty save must be refused with the missing-text dialog.
            Click(save);
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.LastOrDefault()?.Contains(AppResources.StringMissingFieldsFormDescriptionTesto) == true);
            nc.FindByName<Editor>("entry1").Text = "Manca il POS";
            Pick(nc.FindByName<SfComboBox>("comboAttributi1"), a => ((RisposteDettaglioAttributo)a).DescRisposteDettaglioAttributo == "Magazzino");
            // Tapping panelRisoluzione opens the resolution date picker.
            Tap(nc.FindByName<StackLayout>("panelRisoluzione"));
            PickDate(nc.FindByName<AuditManager.Controls.CustomDatePicker>("picker"), "20", 3);
            nc.FindByName<Editor>("entryNote").Text = "Entro marzo";
            Click(save);
            // A successful save clears the form and stays on the page, ready for another NC.
            AppHarness.RunUntil(() => string.IsNullOrEmpty(nc.FindByName<Editor>("entry1").Text));
            var first = db.Table<AuditRisposteDettaglio>().Single();
            // The "Magazzino" attribute is stored as id 12, the NC starts in state 1, and the
            // resolution date is 20 March 2026.
            Assert.Equal(("Manca il POS", 12, 1, "Entro marzo", new DateTime(2026, 3, 20), true), (first.Testo, first.IdRisposteDettaglioAttributo1.Value, first.IdStatoNC, first.Nota, first.DataPrevistaRisoluzione.Value, first.Attivo));
            Assert.Equal("0", Row(app, 101, 1).Risposta);

            nc.FindByName<Editor>("entry1").Text = "Copia non firmata";
            Pick(nc.FindByName<SfComboBox>("comboAttributi1"), a => ((RisposteDettaglioAttributo)a).DescRisposteDettaglioAttributo == "Uffici");
            Click(save);
            // The second save must add a second row, not overwrite the first.
            AppHarness.RunUntil(() => db.Table<AuditRisposteDettaglio>().Count() == 2);
            GoBack(page);
            // Back on the questionnaire, the KO button shows ColoreRispostaKO.
            AppHarness.RunUntil(() => In<Button>(page, 1, b => b.Text == "KO").BackgroundColor == Res("ColoreRispostaKO"));

            var edit = (DettaglioPage)OpenNc(page, 1, "Manca il POS");
            edit.FindByName<Editor>("entry1").Text = "Manca il POS firmato";
            Click(AppHarness.Descendants(edit).OfType<Button>().Last());
            Back(page);
            // Editing updates the same row, found by its PKID, instead of adding a new one.
            Assert.Equal("Manca il POS firmato", db.Find<AuditRisposteDettaglio>(first.PKID).Testo);

            // Each NC is deleted in turn. After the last one, every NC is inactive and the answer
            // goes back to "1".
            foreach (var testo in new[] { "Manca il POS firmato", "Copia non firmata" })
            {
                edit = (DettaglioPage)OpenNc(page, 1, testo);
                Click(AppHarness.Descendants(edit).OfType<Button>().First(b => b.Text == AppResources.StringCancellaDettaglio));
                Back(page);
            }
            Assert.All(db.Table<AuditRisposteDettaglio>().ToList(), d => Assert.False(d.Attivo));
            Assert.Equal("1", Row(app, 101, 1).Risposta);
        }

        [Fact]
        public void RecordNcWithEvidenceThenDelete()
        {
            var app = Home();
            var db = app.Db;
            var page = Open(103, 4);
            // In audit 103, a KO on question 13 opens the NC page that asks for evidence.
            Click(In<Button>(page, 13, b => b.Text == "KO"));
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is DettaglioConEvidenzaPage);
            var nc = (DettaglioConEvidenzaPage)HeadlessPlatform.CurrentPage;
            // Saving is a tappable row labelled with StringSave, not a button. With no evidence,
            // saving is refused with the evidence dialog.
            Tap(nc, AppResources.StringSave);
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.LastOrDefault()?.Contains(AppResources.StringMissingFieldsFormDescriptionEvidenza) == true);
            AppHarness.Descendants(nc).OfType<Syncfusion.XForms.RichTextEditor.SfRichTextEditor>().First().Text = "Etichette sbiadite sul lotto 42";
            nc.FindByName<Editor>("entry1").Text = "Etichetta illeggibile";
            nc.FindByName<Entry>("entry2").Text = "Rietichettare";
            Pick(nc.FindByName<SfComboBox>("comboAttributi4"), a => ((RisposteDettaglioAttributo)a).DescRisposteDettaglioAttributo == "Controllo qualità");
            Tap(nc, AppResources.StringSave);
            AppHarness.RunUntil(() => db.Table<AuditRisposteDettaglio>().Count() == 1);
            var d = db.Table<AuditRisposteDettaglio>().Single();
            var ev = db.Table<AuditEvidenze>().Single();
            // Testo joins entry1 and entry2 with pipes and keeps three trailing empty fields. The
            // NC points at the evidence row through IdAllegatoPerAzione, and that row holds the
            // rich-text content.
            Assert.Equal(("Etichetta illeggibile|Rietichettare|||", ev.IdEvidenza, "Etichette sbiadite sul lotto 42"), (d.Testo, d.IdAllegatoPerAzione, ev.Allegato));
            AppHarness.RunUntil(() => Row(app, 103, 13).Risposta == "0");
            GoBack(page);

            // The user in charge of the NC's attribute 4 may close it.
            var edit = OpenNc(page, 13, d.Testo);
            // Choosing "Chiusa" and saving stores state 3.
            Pick(edit.FindByName<SfComboBox>("comboStati"), s => ((StatiDomandeRisposteDettaglio)s).DescStatoNC == "Chiusa");
            Tap(edit, AppResources.StringSave);
            Back(page);
            Assert.Equal(3, db.Table<AuditRisposteDettaglio>().Single().IdStatoNC);

            edit = OpenNc(page, 13, d.Testo);
            Click(AppHarness.Descendants(edit).OfType<Button>().First(b => b.Text == AppResources.StringCancellaDettaglio));
            Back(page);
            Assert.False(db.Table<AuditRisposteDettaglio>().Single().Attivo);
            Assert.Equal("1", Row(app, 103, 13).Risposta);
        }

        [Fact]
        public void RecordCodedNcThenDelete()
        {
            var app = Home();
            var db = app.Db;
            // Insert type 3 on audit 102 makes a KO open the coded NC page.
            db.Execute("UPDATE AuditTipiAudit SET TipoInserimentoNC = ? WHERE IdAudit = ?", 3, 102);
            // This maps question 1 to attributes 11 and 12 so the coded list offers them.
            db.InsertAll(new[] { 11, 12 }.Select(a => new RisposteDettaglioAttributoCodificato { IdDomanda = 1, IdRisposteDettaglioMacroAttributo1 = 1, IdRisposteDettaglioAttributo1 = a }));
            var page = Open(102, 1);
            Click(In<Button>(page, 1, b => b.Text == "KO"));
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is DettaglioCodificatoPage);
            var nc = (DettaglioCodificatoPage)HeadlessPlatform.CurrentPage;
            var codes = nc.FindByName<SfListView>("listViewAttributi");
            // Tapping a code fills the first editor with the defect label followed by ":
            // Magazzino".
            codes.Tap(codes.DataSource.DisplayItems.Cast<RisposteDettaglioAttributoCodificatoXF>().First(c => c.DescRisposteDettaglioAttributo == "Magazzino"));
            Assert.Equal(AppResources.StringDifetto + ": Magazzino", AppHarness.Descendants(nc).OfType<Editor>().First().Text);
            Tap(nc, AppResources.StringDataRisoluzione);
            PickDate(nc.FindByName<AuditManager.Controls.CustomDatePicker>("picker"), "09", 4);
            Click(AppHarness.Descendants(nc).OfType<Button>().Last());
            AppHarness.RunUntil(() => db.Table<AuditRisposteDettaglio>().Count() == 1);
            var d = db.Table<AuditRisposteDettaglio>().Single();
            // The tapped code is stored as attribute 12 in state 1, and 9 April 2026 is the chosen
            // resolution date.
            Assert.Equal((12, 1, new DateTime(2026, 4, 9)), (d.IdRisposteDettaglioAttributo1.Value, d.IdStatoNC, d.DataPrevistaRisoluzione.Value));
            AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.LastOrDefault()?.Contains(AppResources.StringNuovaNC) == true);
            GoBack(page);
            Assert.Equal("0", Row(app, 102, 1).Risposta);

            // The saved attribute 1 has lost its coded mapping: the NC opens with nothing selected.
            db.Execute("DELETE FROM RisposteDettaglioAttributoCodificato WHERE IdRisposteDettaglioAttributo1 = ?", 12);
            var reopened = OpenNc(page, 1, d.Testo);
            // The reopened NC must load with no attribute selected instead of failing.
            Assert.Empty(((DettaglioCodificatoViewModel)reopened.BindingContext).SelectedAttributi);
            Click(AppHarness.Descendants(reopened).OfType<Button>().First(b => b.Text == AppResources.StringCancellaDettaglio));
            Back(page);
            Assert.False(db.Table<AuditRisposteDettaglio>().Single().Attivo);
            Assert.Equal("1", Row(app, 102, 1).Risposta);
        }

        [Fact]
        public void LeavingNeedsEachKoNcAndTheMediaOfFlaggedAnswers()
        {
            var app = Home();
            var db = app.Db;
            var q9 = Row(app, 101, 9);
            // Questions 9 and 10 are KO. Question 9 has an active NC and question 10 only an
            // inactive one.
            db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda IN (?, ?)", "0", 101, 9, 10);
            var nc = new AuditRisposteDettaglio { IdAudit = 101, IdRispostaGuid = q9.IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), IdStatoNC = 1, Attivo = true };
            db.Insert(nc);
            db.Insert(new AuditRisposteDettaglio { IdAudit = 101, IdRispostaGuid = Row(app, 101, 10).IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), IdStatoNC = 1, Attivo = false });
            var page = Open(101, 3);
            // A refusal must add a new dialog that contains the reason while the questionnaire
            // stays current.
            void Refused(string why)
            {
                var before = HeadlessPlatform.Dialogs.Count;
                Assert.True(AppHarness.MainPage.SendBackButtonPressed());
                AppHarness.RunUntil(() => HeadlessPlatform.Dialogs.Count > before);
                Assert.Contains(why, HeadlessPlatform.Dialogs.Last());
                Assert.Same(page, HeadlessPlatform.CurrentPage);
            }
            // An inactive NC does not count.
            Refused(AppResources.StringAlertNcMancanti);
            // Once question 10 is no longer "0", it stops needing an NC, and the next check, media
            // for question 9, refuses instead.
            db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", "2", 101, 10);
            Refused(AppResources.StringAlertFlagMultimediale);
            // A document is not a picture; a picture from the file system is.
            var doc = new AuditAllegatiRisposta { IdAudit = 101, IdRispostaGuid = q9.IdRispostaGuid, IdAllegatoGuid = Guid.NewGuid(), TipoAllegato = "FileSystem", PathAllegato = "Attach/a.pdf", Attivo = true };
            db.Insert(doc);
            Refused(AppResources.StringAlertFlagMultimediale);
            // A picture on another answer does not count for this one.
            doc.PathAllegato = "Attach/a.png";
            doc.IdRispostaGuid = Guid.NewGuid();
            db.Update(doc);
            // VerificaFlagMultimediale checks an audit's category. Moving the picture to another
            // answer GUID makes it fail, and moving it back makes it pass.
            Assert.False(App.Database.VerificaFlagMultimediale(101, 3));
            doc.IdRispostaGuid = q9.IdRispostaGuid;
            db.Update(doc);
            Assert.True(App.Database.VerificaFlagMultimediale(101, 3));
            doc.Attivo = false;
            db.Update(doc);
            // With the file-system picture inactive, an active Photo attachment satisfies the
            // check alone.
            db.Insert(new AuditAllegatiRisposta { IdAudit = 101, IdRispostaGuid = q9.IdRispostaGuid, IdAllegatoGuid = Guid.NewGuid(), TipoAllegato = "Photo", PathAllegato = "Attach/p.jpg", Attivo = true });
            Assert.True(App.Database.VerificaFlagMultimediale(101, 3));
            // Answers outside the parameter's list need no media; a completed audit is not checked.
            db.Execute("UPDATE AuditAllegatiRisposta SET Attivo = ?", 0);
            db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", "1", 101, 9);
            Assert.True(App.Database.VerificaFlagMultimediale(101, 3));
            db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", "0", 101, 9);
            db.Execute("UPDATE AuditRisposteDettaglio SET Attivo = ?", 0);
            db.Execute("UPDATE Audit SET IdStato = ? WHERE IdAudit = ?", 4, 101);
            // In state 4, both checks pass even with no active NC and no active media.
            Assert.True(App.Database.VerificaRisposteNC(101, 3) && App.Database.VerificaFlagMultimediale(101, 3));
            AppHarness.MainPage.SendBackButtonPressed();
            // With both checks passing, back leaves the questionnaire for the audit list.
            AppHarness.RunUntil(() => HeadlessPlatform.CurrentPage is AuditListPage);
        }

        [Fact]
        public void ChangingAnAnswerClearsHiddenFollowUpsAndConfirmedNcs()
        {
            var app = Home();
            var db = app.Db;
            var q1 = Row(app, 101, 1);
            db.Execute("UPDATE AuditDomandeRisposte SET Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", "0", 101, 1);
            db.Execute("UPDATE AuditDomandeRisposte SET RisposteNcDft = NULL WHERE IdAudit = ? AND IdDomanda = ?", 101, 2);
            db.Insert(new AuditRisposteDettaglio { IdAudit = 101, IdRispostaGuid = q1.IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), IdStatoNC = 2, Attivo = true });
            var page = Open(101, 1);

            // Turning a KO with an NC in state 2 to OK stores "1", warns with StringWarningNC, and
            // deactivates that NC.
            Click(In<Button>(page, 1, b => b.Text == "OK"));
            AppHarness.RunUntil(() => Row(app, 101, 1).Risposta == "1");
            Assert.Contains(AppResources.StringWarningNC, HeadlessPlatform.Dialogs.Last());
            AppHarness.RunUntil(() => !db.Table<AuditRisposteDettaglio>().Single().Attivo);

            Click(In<Button>(page, 2, b => b.Text == "KO"));
            AppHarness.RunUntil(() => In<Grid>(page, 12).IsVisible);
            var entry = In<Entry>(page, 12);
            entry.Text = "Verifica gru";
            Unfocus(entry);
            AppHarness.RunUntil(() => Row(app, 101, 12).Risposta == "Verifica gru");
            // Turning question 2 back to OK hides follow-up question 12 and clears its stored
            // answer to null.
            Click(In<Button>(page, 2, b => b.Text == "OK"));
            AppHarness.RunUntil(() => !In<Grid>(page, 12).IsVisible);
            AppHarness.RunUntil(() => Row(app, 101, 12).Risposta == null);

            // A multi-choice answer shows the follow-up of each chosen value and selects whole values only.
            db.Execute("UPDATE AuditDomandeRisposte SET Valori = ?, Risposta = ? WHERE IdAudit = ? AND IdDomanda = ?", "A;BA;C;", "BA;C;", 101, 7);
            // Question 16 follows question 7's value "C". Its answer "x" must be cleared when the
            // parent's choice goes.
            db.Insert(new AuditDomandeRisposte { IdAudit = 101, IdDomanda = 16, IdTipoDomanda = 3, IdCategoria = 2, Testo = "Dettagli", NrCampiNote = 1, PlaceholderNote = "Note...|", TipoCampiNote = "T|", IdDomandaParent = 7, ValoreDomandaParent = "C", IdRispostaGuid = Guid.NewGuid(), Attivo = true, Risposta = "x" });
            page = Open(101, 2);
            Assert.True(In<Grid>(page, 16).IsVisible);
            // Only "BA" and "C" are selected. "A" stays unselected even though it is part of "BA".
            Assert.Equal(new[] { "BA", "C" }, ((System.Collections.IEnumerable)In<SfComboBox>(page, 7).SelectedItem).Cast<ValoriComboboxDomanda>().Select(v => v.Testo));
            // Resetting question 7 hides its follow-up and clears question 16's stored answer.
            Op(page, 7, AppResources.StringAzzeraRisposta);
            AppHarness.RunUntil(() => !In<Grid>(page, 16).IsVisible);
            Assert.Null(Row(app, 101, 16).Risposta);
        }
    }
}
