/*
 * Drives the roll/pitch measurement page end to end through the headless harness. A test opens the
 * process page from question 11, then calibrates. It plays the recorder by writing its result or
 * error file into the inclinometer folder, then saves. The helpers expect this order: Open,
 * Calibrate on a freshly opened page, Record, Reset before any further Record, and Save last,
 * which leaves the page. The assertions then read the local tables for samples, NCs, attachments
 * and the answer, and after a sync they read what the fake server received.
 */
using System;
using System.IO;
using System.Linq;
using AuditManager.Models.Tables;
using AuditManager.ViewModels;
using AuditManager.Views;
using Xamarin.Forms;
using Xunit;
using R = AuditManager.Resx.AppResources;

namespace AuditManager.Tests
{
    /// <summary>
    /// The roll/pitch process of question 11 (audit 105: thresholds Sx -2, Dx 2, Poppa -1, Prua 1;
    /// recording 2 s at 100 ms). On Android the page shows only "platform not supported": its
    /// controls are for the inclinometer on a PC, so the tests run the page's own commands.
    /// </summary>
    public class RollPitchTests
    {
        static AddRollPitchViewModel Open(AppHarness app, out Page page)
        {
            var q = Walk.Questions(app, 105, 2);
            var question = q.ListaDomande.First(d => d.IdDomanda == 11);
            // The page is reached through the question's own command with its answer GUID, as a
            // tap would do; RunUntil waits for the navigation to land on the roll/pitch page.
            question.GoToProcessoCommand.Execute(question.IdRispostaGuid);
            AppHarness.RunUntil(() => Walk.Current is AddRollPitchPage);
            page = Walk.Current;
            return (AddRollPitchViewModel)page.BindingContext;
        }

        /// <summary>
        /// The configuration file and the recorder's result and error files are exchanged in this
        /// folder.
        /// </summary>
        static string Folder(AppHarness app) => Path.Combine(app.DataFolder, "Angolometro");

        // A recording: the recorder app, given the configuration file, writes its result file
        // (roll, pitch in hundredths of a degree, milliseconds, counter) or its error file.
        static void Record(AppHarness app, AddRollPitchViewModel vm, string file, params string[] lines)
        {
            vm.RegistraCommand.Execute(null);
            // The file is written only after IsRecording is set, so the recorder's output appears
            // once the view model has started a recording.
            AppHarness.RunUntil(() => vm.IsRecording);
            File.WriteAllLines(Path.Combine(Folder(app), file), lines);
            // This uses a longer wait limit than the default, since reading the file and computing
            // the means happen after the write.
            AppHarness.RunUntil(() => vm.IsFinished || vm.IsError, 30);
        }

        static void Reset(AddRollPitchViewModel vm)
        {
            vm.ResetCommand.Execute(null);
            // The page must be ready again with neither outcome flag set, so the next Record
            // starts from a clean state.
            AppHarness.RunUntil(() => vm.IsReady && !vm.IsFinished && !vm.IsError);
        }

        static void Calibrate(AppHarness app, AddRollPitchViewModel vm)
        {
            // A freshly opened page needs calibration and is not yet ready to record.
            Assert.True(vm.DaCalibrare && !vm.IsReady);
            vm.SetTaraCommand.Execute("T");
            AppHarness.RunUntil(() => File.Exists(Path.Combine(Folder(app), "config.txt")));
            // During calibration the configuration asks for calibration; the later recording
            // rewrites the file with fnCalib=0.
            Assert.Contains("fnCalib=1", File.ReadAllText(Path.Combine(Folder(app), "config.txt")));
            AppHarness.RunUntil(() => vm.IsReady, 30);
        }

        // The page's save captures its report as an image file and hands it to SaveCommand.
        static void Save(AppHarness app, AddRollPitchViewModel vm)
        {
            var shot = Path.Combine(app.DataFolder, "report.png");
            // The report image is a copy of the first PNG found anywhere under the data folder,
            // saved under its own name for SaveCommand.
            File.Copy(Directory.GetFiles(app.DataFolder, "*.png", SearchOption.AllDirectories).First(), shot);
            vm.SaveCommand.Execute(shot);
            // Save is complete once the page has been popped.
            AppHarness.RunUntil(() => !(Walk.Current is AddRollPitchPage));
        }

        [Fact]
        public void MeasurementStoresSamplesCreatesNcsAttachesTheReportAndUploadsTheSamples()
        {
            var app = Walk.Home("lbianchi", "bianchi2026");
            // An attribute left unset on the process gives the NCs none.
            app.Db.Execute("UPDATE Processi SET Attributo3 = NULL");
            var vm = Open(app, out var page);
            Assert.True(page.FindByName<View>("platformNotSupportedContent").IsVisible);
            Assert.False(page.FindByName<View>("content").IsVisible);

            Calibrate(app, vm);
            // Roll values 250, 300 and 280 hundredths become 2.5, 3 and 2.8, with a mean of 2.77
            // above Dx 2. Pitch values -100, -150 and -200 have a mean of -1.50, below Poppa -1,
            // so both axes need an NC.
            Record(app, vm, "output.csv", "250 -100 100 1", "300 -150 100 2", "280 -200 100 3");
            var config = File.ReadAllText(Path.Combine(Folder(app), "config.txt"));
            Assert.Contains("szSerDevNam=COM1", config);
            // A recording of 2 s at 100 ms gives 20 requested samples.
            Assert.Contains("cRqSampsOnFil=20", config);
            Assert.Contains("fnCalib=0", config);
            Assert.Equal(("2.77", "-1.50", true, true), (vm.RollMedio, vm.PitchMedio, vm.NcDaCreareRoll, vm.NcDaCrearePitch));
            // The result file is removed after it is read, so a later recording cannot pick up
            // stale data.
            Assert.False(File.Exists(Path.Combine(Folder(app), "output.csv")));
            Save(app, vm);

            var samples = app.Db.Table<AuditDatiRollPitch>().Where(r => !r.Sincronizzato).ToList();
            Assert.Equal(new[] { 2.5f, 3f, 2.8f }, samples.Select(s => s.ValoreRoll));
            // Each sample adds its 100 ms, giving 0.1, 0.2 and 0.3 s; rounding to three places
            // absorbs floating-point noise.
            Assert.Equal(new[] { 0.1, 0.2, 0.3 }, samples.Select(s => Math.Round(s.Secondi, 3)));
            Assert.All(samples, s => Assert.True(s.Memorizzato && !s.Sincronizzato && s.IdAudit == 105));
            var q11 = app.Db.Table<AuditDomandeRisposte>().First(d => d.IdAudit == 105 && d.IdDomanda == 11).IdRispostaGuid;
            var ncs = app.Db.Table<AuditRisposteDettaglio>().Where(n => n.IdRispostaGuid == q11).ToList();
            // One NC is created per axis out of range, roll first and then pitch.
            Assert.Equal(new[] { "R", "P" }, ncs.Select(n => n.TypeRP));
            // The NC text starts with 2.76 for the same 2.7666… mean that RollMedio shows as 2.77,
            // so only its start is checked.
            Assert.StartsWith("Rollio a destra fuori soglia: 2.76", ncs[0].Testo);
            Assert.Equal("Beccheggio a poppa fuori soglia: -1.5", ncs[1].Testo);
            Assert.All(ncs, n => Assert.True(n.IdStatoNC == 1 && n.IdRisposteDettaglioAttributo1 == 11 && n.IdRisposteDettaglioAttributo2 == 22));
            var reports = app.Db.Table<AuditAllegatiRisposta>().Where(r => r.IdRispostaGuid == q11).ToList();
            // Each NC gets its own report attachment, linked through the NC's detail GUID, in the
            // same order as the NCs.
            Assert.Equal(ncs.Select(n => (Guid?)n.IdRispostaDettaglioGuid), reports.Select(r => r.IdRispostaDettaglioGuid));
            Assert.All(reports, r => Assert.True(r.TipoAllegato == "Rollpitch" && File.Exists(r.PathAllegato)));
            // With NCs created the question's answer is "0"; a measurement within range gives "1".
            Assert.Equal("0", app.Db.Table<AuditDomandeRisposte>().First(d => d.IdAudit == 105 && d.IdDomanda == 11).Risposta);

            // Measured again from the roll NC in the work list: within range, the NC is closed.
            Walk.Back<CategoriePage>();
            Walk.Tool(Walk.Current, t => t.Text == R.StringListaLavori);
            // The work list holds the two NCs created above.
            AppHarness.RunUntil(() => Walk.Current is ListaLavoriPage && ((ListaLavoriViewModel)Walk.Current.BindingContext).ListaDettagli.Count == 2);
            ((ListaLavoriViewModel)Walk.Current.BindingContext).GoToProcessoCommand.Execute(ncs[0].IdRispostaDettaglioGuid);
            // Reopening from an NC waits only for IsReady, with no calibration step.
            AppHarness.RunUntil(() => Walk.Current is AddRollPitchPage && ((AddRollPitchViewModel)Walk.Current.BindingContext).IsReady);
            vm = (AddRollPitchViewModel)Walk.Current.BindingContext;
            // A roll of 120 hundredths is 1.2, within ±2, so the roll NC is closed.
            Record(app, vm, "output.csv", "120 10 100 1");
            Save(app, vm);
            var roll = app.Db.Table<AuditRisposteDettaglio>().First(n => n.IdRispostaGuid == q11 && n.TypeRP == "R");
            Assert.Equal(3, roll.IdStatoNC);
            // The new value is appended to the NC text after " --> ".
            Assert.EndsWith(" --> 1.2", roll.Testo);
            Assert.Equal(1.2f, app.Db.Table<AuditDatiRollPitch>().Single(r => r.IdRispostaDettaglioGuid == roll.IdRispostaDettaglioGuid).ValoreRoll);
            // The three samples from the first recording plus the one new sample tied to the NC
            // make four.
            Assert.Equal(4, app.Db.Table<AuditDatiRollPitch>().Count(r => !r.Sincronizzato));

            Walk.Back<CategoriePage>();
            Walk.Back<AuditListPage>();
            // A report the backend cannot store stays unsent, whatever the ones after it do.
            Directory.CreateDirectory(Path.Combine(AppHarness.ServerData, "files", "Rollpitch", reports[0].NomeAllegato));
            Walk.Sync<AuditDatiRollPitch>(app);
            Assert.False(app.Db.Get<AuditAllegatiRisposta>(reports[0].PKID).Sincronizzato);
            // The three samples share their creation time, so matching on the first one finds all
            // of them on the server.
            var sent = Walk.Server["audits"]["auditDatiRollPitch"].Where(s => (int)s["idAudit"] == 105 && (DateTime)s["dataCreazione"] == samples[0].DataCreazione);
            Assert.Equal(new[] { 2.5f, 3f, 2.8f }, sent.Select(s => (float)s["valoreRoll"]));
        }

        [Fact]
        public void ThresholdsDecideTheNcAndTheRecordersErrorIsShown()
        {
            var app = Walk.Home("lbianchi", "bianchi2026");
            var vm = Open(app, out _);
            var question = app.Db.Table<AuditDomandeRisposte>().First(d => d.IdAudit == 105 && d.IdDomanda == 11).IdRispostaGuid;
            var samples = app.Db.Table<AuditDatiRollPitch>();
            var ncs = app.Db.Table<AuditRisposteDettaglio>().Where(n => n.IdRispostaGuid == question);
            // Baseline counts let the assertions check only what this test adds.
            var (nSamples, nNcs) = (samples.Count(), ncs.Count());
            Calibrate(app, vm);
            // The recorder writes its error file instead of a result, so the page shows the error
            // and no samples are stored.
            Record(app, vm, "errore.txt", "porta non trovata");
            Assert.True(vm.IsError);
            Assert.Equal(nSamples, samples.Count());

            // A mean on a threshold is out of range, for pitch the stern or bow one; a slightly
            // negative pitch mean is within.
            Reset(vm);
            // A roll mean of -2.00 sits exactly on Sx and is out of range; a pitch of 0 is within.
            Record(app, vm, "output.csv", "-200 0 100 1");
            Assert.Equal((true, false), (vm.NcDaCreareRoll, vm.NcDaCrearePitch));
            Reset(vm);
            // The roll mean is 0, while the pitch mean of -1.00 is on the stern threshold.
            Record(app, vm, "output.csv", "-199 -100 100 1", "199 -100 100 2");
            Assert.Equal((false, true), (vm.NcDaCreareRoll, vm.NcDaCrearePitch));
            Reset(vm);
            // The means are 0.50 for roll and -0.30 for pitch, both within range.
            Record(app, vm, "output.csv", "-199 -10 100 1", "199 10 100 2", "150 -90 100 3");
            Assert.False(vm.NcDaCreare);
            // The count grows by three, the size of the last recording, not by the six samples
            // recorded in total across the three recordings.
            Assert.Equal(nSamples + 3, samples.Count());
            Save(app, vm);

            // Within range the question is answered OK and the report attached to it.
            Assert.Equal(nNcs, ncs.Count());
            Assert.Equal("1", app.Db.Table<AuditDomandeRisposte>().First(d => d.IdRispostaGuid == question).Risposta);
            // With no NC the single new report is attached to the question itself, with no detail
            // GUID.
            var report = app.Db.Table<AuditAllegatiRisposta>().Single(r => !r.Sincronizzato);
            Assert.Equal((question, (Guid?)null, "Rollpitch"), (report.IdRispostaGuid, report.IdRispostaDettaglioGuid, report.TipoAllegato));
        }
    }
}
