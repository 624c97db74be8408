/*
 * Tests of the data layer and helpers on the app's own SQLite connection, exposed as Db by an
 * AppHarness that is started but not logged in. The constructor seeds audit 900 with a type, a
 * checklist, two categories and seven answers covering distinct counting cases. Each test then
 * calls App.Database or a helper and checks counts, order, or the Sincronizzato and
 * DataSincronizzato columns. Awaited work is finished through Wait, which spins the harness's
 * main-thread loop rather than blocking it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AuditManager.Helpers;
using AuditManager.Models.Sync;
using AuditManager.Models.Tables;
using AuditManager.Shared.Attributes;
using SQLite;
using Xunit;

namespace AuditManager.Tests
{
    /// <summary>Rules of the data layer and helpers, on the app's own database (started, not logged in).</summary>
    public class DataLayerTests
    {
        /// <summary>
        /// Audit id shared by every row the tests seed.
        /// </summary>
        const int A = 900;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own harness and seeded
        /// database.
        /// </summary>
        readonly AppHarness app = new AppHarness();
        readonly SQLiteConnection db;
        /// <summary>
        /// Seeded answers; q[i] is question i + 1.
        /// </summary>
        readonly AuditDomandeRisposte[] q;

        // What the app awaits goes on through its main-thread loop, so the loop runs until the task ends.
        static void Wait(Task task) => AppHarness.RunUntil(() => task.IsCompleted);

        /// <summary>
        /// Once the loop has run the task to its end, Result returns without blocking, or rethrows
        /// the task's fault wrapped in an AggregateException.
        /// </summary>
        static T Wait<T>(Task<T> task)
        {
            Wait((Task)task);
            return task.Result;
        }

        public DataLayerTests()
        {
            db = app.Db;
            db.Insert(new AuditTipiAudit { IdAudit = A, IdTipoAudit = 1, CodTipoAudit = "T", DesTipoAudit = "Tipo", PlaceholderTestoNc = "", FlagConteggioOre = true });
            db.Insert(new AuditChecklist { IdAudit = A, IdCheckList = 1, IdTipoAudit = 1 });
            // Ordine equals the category id, so category 10 ("Beta") is ordered before 11
            // ("Alfa").
            foreach (var (id, desc) in new[] { (10, "Beta"), (11, "Alfa") })
            {
                db.Insert(new AuditCategorie { IdAudit = A, IdCategoria = id, DescCategoria = desc, IdTipoAudit = 1 });
                db.Insert(new AuditCheckCategorie { IdAudit = A, IdChecklist = 1, IdCategoria = id, Ordine = id });
            }
            db.Insert(new StatiDomandeRisposteDettaglio { IdStatoNC = 1, DescStatoNC = "Aperta", ColoreStatoNC = "#f00", IdTipoAudit = 1 });
            db.Insert(new ValoriRisposta { IdValoreRisposta = 1, CodValoreRisposta = 1, DescValoreRisposta = "Conforme", ColoreValoreRisposta = "#0f0", Attivo = true });
            // 1: OK; 2: empty, default KO; 3: KO over default OK; 4: text; 5: empty text with an attachment; 6: inactive; 7: child.
            q = new[] { ("1", null, 10, 1), ("", "0", 10, 1), ("0", "1", 10, 1), ("abc", null, 11, 3), (null, null, 11, 3), ("1", null, 11, 1), ("1", null, 10, 1) }
                .Select((r, i) => new AuditDomandeRisposte
                {
                    IdAudit = A, IdDomanda = i + 1, IdRispostaGuid = Guid.NewGuid(), Risposta = r.Item1, RisposteDft = r.Item2, IdCategoria = r.Item3, IdTipoDomanda = r.Item4,
                    IdChecklist = 1, IdTipoAudit = 1, Testo = "Q" + (i + 1), Note = "n" + (i + 1), PlaceholderNote = "", TipoCampiNote = "", Attivo = i != 5, Sincronizzato = true, IdDomandaParent = i == 6 ? 1 : null
                }).ToArray();
            // Each tuple is (Risposta, RisposteDft, IdCategoria, IdTipoDomanda). Only question 6
            // is inactive, and question 7 is a child of question 1. Every row starts as
            // synchronised, so later tests can see which rows a call touched.
            db.InsertAll(q);
            // The attachment makes question 5, whose text is empty, count among the answers with
            // attachments.
            db.Insert(new AuditAllegatiRisposta { IdAudit = A, IdAllegatoGuid = Guid.NewGuid(), IdRispostaGuid = q[4].IdRispostaGuid, TipoAllegato = "Foto" });
        }

        [Fact]
        public void StructureCheckBuildsEveryReplicatedTableAndMendsMissingOnes()
        {
            // Replicated tables are the model types in this namespace with a Table attribute other
            // than sqlite_master and a TableReplication attribute set to Replicate.
            var types = typeof(AuditDomandeRisposte).Assembly.GetTypes().Where(t => t.Namespace == typeof(AuditDomandeRisposte).Namespace
                && t.GetCustomAttribute<TableAttribute>() is TableAttribute ta && ta.Name != "sqlite_master" && t.GetCustomAttribute<TableReplicationAttribute>()?.Replicate == true).ToList();
            Assert.Contains(typeof(DomandeRelated), types);
            foreach (var t in types)
                Assert.Empty(db.GetMapping(t).Columns.Select(c => c.Name).Except(db.GetTableInfo(db.GetMapping(t).TableName).Select(c => c.Name)));
            // On an intact schema the check returns false; after the repairs below it returns
            // true.
            Assert.False(App.Database.CheckDatabaseStructure());

            // One replicated table is removed entirely, and another is recreated with only two of
            // its columns.
            db.Execute("DROP TABLE DomandeRelated");
            db.Execute("DROP TABLE AuditOreLavorate");
            db.Execute("CREATE TABLE AuditOreLavorate (PKID integer primary key autoincrement, IdAudit integer)");
            Assert.True(Wait(App.Database.CheckDatabaseStructureAsync()));
            Assert.NotEmpty(db.GetTableInfo("DomandeRelated"));
            Assert.Contains(db.GetTableInfo("AuditOreLavorate"), c => c.Name == "SecondiLavoro");
            // The repair also leaves exactly one ViewAuditTotaliRisposte view.
            Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE name = ?", "ViewAuditTotaliRisposte"));

            // A missing column whose name is part of another's (Sincronizzato, DataSincronizzato).
            db.Execute("ALTER TABLE AuditOreLavorate DROP COLUMN Sincronizzato");
            // The sync version must add the column back even though DataSincronizzato, whose name
            // contains it, is still there.
            Assert.True(App.Database.CheckDatabaseStructure());
            Assert.Contains(db.GetTableInfo("AuditOreLavorate"), c => c.Name == "Sincronizzato");
        }

        [Fact]
        public void DownloadingAStoredAuditAgainReplacesItsRows()
        {
            // Chain builds fresh objects on each call, so the second download does not reuse rows
            // from the first.
            TabellaJson Chain() => new TabellaJson
            {
                Audit = { new Audit { IdAudit = A, CodAudit = "A900" } },
                AuditEvidenze = { new AuditEvidenze { IdAudit = A, IdRispostaGuid = q[0].IdRispostaGuid, Allegato = "e.txt", Sincronizzato = true } },
            };
            Assert.Equal(1, Wait(App.Database.InsertCatenaAudit(Chain(), true)));
            Assert.Equal(1, Wait(App.Database.InsertCatenaAudit(Chain(), true)));
            // Two downloads of the same chain leave one evidence row: the second replaces the
            // first instead of adding to it.
            Assert.Equal(1, db.Table<AuditEvidenze>().Count(e => e.IdAudit == A));
        }

        [Fact]
        public void CountersMatchAnswerOrDefaultAndAddAttachmentsToUnanswered()
        {
            var d = App.Database;
            Assert.Equal(1, Wait(d.GetCountersAudit(A, "1")));
            // Counting "0" matches question 3, answered 0, and question 2, which is empty with
            // default 0.
            Assert.Equal(2, Wait(d.GetCountersAudit(A, "0")));
            Assert.Equal(2, Wait(d.GetCountersAudit(A, "")));
            Assert.Equal(2, Wait(d.GetCountersAudit(A, 11, null)));
            Assert.Equal(2, Wait(d.GetCountersAudit(A, 10, "0")));

            var tot = Wait(d.GetAuditTotaliRisposteAsync(A));
            Assert.Equal(("Conforme", 3, 2, 1), (tot.LabelOK, tot.RisposteOK, tot.RisposteKO, tot.RisposteDV));
            // Categories come in Ordine order, 10 then 11; category 11's attachment count of 1 is
            // question 5's photo.
            Assert.Equal(new[] { (1, 2, 1, 0), (1, 0, 1, 1) }, d.GetAuditCategorie(A).Select(c => (c.RisposteOK, c.RisposteKO, c.RisposteDV, c.RisposteAllegati)));
            var check = Assert.Single(Wait(d.GetViewAuditChecklistAsync(A)));
            Assert.Equal((2, 2, 2, 1, 5), (check.RisposteOK, check.RisposteKO, check.RisposteDV, check.RisposteAllegati, check.RisposteTotali));

            // An answer's NCs: the listed states are left out; none listed, or null, counts them all.
            db.Insert(new AuditRisposteDettaglio { IdAudit = A, IdRispostaGuid = q[0].IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), IdStatoNC = 3, Attivo = true });
            var g = q[0].IdRispostaGuid;
            // Excluding state 3 hides the only NC; no argument and null both count it.
            Assert.Equal((0, 1, 1, 1), (Wait(d.ContaNcAsync(A, g, 3)), Wait(d.ContaNcAsync(A, g)), Wait(d.ContaNcAsync(A, g, null)), d.ContaNc(A, g, null)));
        }

        [Fact]
        public void WorkListFiltersByCategoryAndAnswerAndSortsByCategoryQuestionDate()
        {
            // Nc builds an NC on a given answer, created the stated number of minutes after a
            // fixed base time.
            AuditRisposteDettaglio Nc(AuditDomandeRisposte on, string testo, int minutes, bool attivo = true) =>
                new AuditRisposteDettaglio { IdAudit = A, IdRispostaGuid = on.IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), Testo = testo, IdStatoNC = 1, DataCreazione = new DateTime(2026, 3, 2).AddMinutes(minutes), Attivo = attivo };
            db.InsertAll(new[] { Nc(q[0], "z", 0), Nc(q[0], "a", 5), Nc(q[2], "b", 0), Nc(q[3], "y", 9), Nc(q[0], "gone", 1, false) });

            // 'y', on question 4 in category 11 "Alfa", comes first; then question 1's 'z' (minute
            // 0) and 'a' (minute 5), then question 3's 'b'. The inactive 'gone' is left out.
            Assert.Equal(new[] { "y", "z", "a", "b" }, App.Database.GetListRisposteDettaglio(A, 1, null).Select(r => r.Testo));
            Assert.Equal(new[] { "z", "a", "b" }, App.Database.GetListRisposteDettaglio(A, 1, 10).Select(r => r.Testo));
            Assert.Equal(new[] { "z", "a" }, App.Database.GetListRisposteDettaglio(A, 1, 10, q[0].IdRispostaGuid).Select(r => r.Testo));
            // Question 1 is not in category 11, so the two filters together match nothing.
            Assert.Empty(App.Database.GetListRisposteDettaglio(A, 1, 11, q[0].IdRispostaGuid));
        }

        [Fact]
        public void CustomOrderBySortsByEachKeyInTurnAndEmptyGivesNothing()
        {
            var rows = new[] { new Categorie { DescCategoria = "b", IdCategoria = 1 }, new Categorie { DescCategoria = "a", IdCategoria = 2 }, new Categorie { DescCategoria = "b", IdCategoria = 3 } }.AsQueryable();
            // Keys are split on "|||": the names descending give b(1), b(3), a(2), then the id
            // descending within the b rows gives 3, 1, 2.
            Assert.Equal(new[] { 3, 1, 2 }, FunctionsHelper.CustomOrderBy("DescCategoria DESC|||IdCategoria DESC", rows).Select(c => c.IdCategoria));
            Assert.Equal(new[] { 2, 1, 3 }, FunctionsHelper.CustomOrderBy("DescCategoria|||IdCategoria desc", rows).Select(c => c.IdCategoria));
            // An empty key string yields no rows at all.
            Assert.Empty(FunctionsHelper.CustomOrderBy("", rows));
        }

        [Fact]
        public void CopyToRelatedQuestionsFollowsEachPairsFlagsOnBothSides()
        {
            // Pair 1 copies answers but not notes from question 1 to 3; pair 2 links 4 and 1 for
            // notes, NCs, NC handling and attachments.
            db.Insert(new DomandeRelated { IdDomandaRelated = 1, IdDomandaFirst = 1, IdDomandaSecond = 3, Risposte = true, Note = false });
            db.Insert(new DomandeRelated { IdDomandaRelated = 2, IdDomandaFirst = 4, IdDomandaSecond = 1, Note = true, NC = true, GestioneNC = true, Allegati = true });

            DuplicazioneHelper.CercaRisposteDaDuplicare(A, 1, "R");
            AuditDomandeRisposte Q(int id) => db.Table<AuditDomandeRisposte>().First(r => r.IdDomanda == id);
            // With "R", question 3 takes answer "1", keeps its note and is marked unsent, while
            // question 4 is left untouched.
            Assert.Equal(("1", "n3", false, "n4", true), (Q(3).Risposta, Q(3).Note, Q(3).Sincronizzato, Q(4).Note, Q(4).Sincronizzato));
            DuplicazioneHelper.CercaRisposteDaDuplicare(A, 1);
            // Without "R", question 1's note reaches question 4 through pair 2, where question 1
            // is the second side, and question 4's answer stays, since pair 2 does not copy
            // answers.
            Assert.Equal(("abc", "n1"), (Q(4).Risposta, Q(4).Note));

            var nc = new AuditRisposteDettaglio { IdAudit = A, IdRispostaGuid = q[0].IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), Testo = "nc", IdStatoNC = 1, Sincronizzato = true };
            db.Insert(nc);
            // INS_DETT copies the NC to question 4 over pair 2, and the copy is unsent.
            Wait(DuplicazioneHelper.CercaDettagliDaDuplicare(A, nc.IdRispostaDettaglioGuid, q[0].IdRispostaGuid, "INS_DETT"));
            var copy = Assert.Single(db.Table<AuditRisposteDettaglio>().Where(r => r.IdRispostaDettaglioGuid != nc.IdRispostaDettaglioGuid));
            Assert.Equal((q[3].IdRispostaGuid, "nc", false), (copy.IdRispostaGuid, copy.Testo, copy.Sincronizzato));

            // A deleted NC or evidence takes its copy under the linked question along; the others there stay.
            bool NcActive(Guid g) => db.Table<AuditRisposteDettaglio>().First(r => r.IdRispostaDettaglioGuid == g).Attivo;
            bool EvidenceActive(Guid g) => db.Table<AuditEvidenze>().First(e => e.IdEvidenza == g).Attivo;
            var own = new AuditRisposteDettaglio { IdAudit = A, IdRispostaGuid = q[3].IdRispostaGuid, IdRispostaDettaglioGuid = Guid.NewGuid(), Testo = "own", IdStatoNC = 1, Attivo = true };
            db.Insert(own);
            // DEL_DETT turns off only the copy; question 4's own NC stays active.
            Wait(DuplicazioneHelper.CercaDettagliDaDuplicare(A, nc.IdRispostaDettaglioGuid, q[0].IdRispostaGuid, "DEL_DETT"));
            Assert.Equal((false, true), (NcActive(copy.IdRispostaDettaglioGuid), NcActive(own.IdRispostaDettaglioGuid)));
            var evidence = new[] { (q[0], "e"), (q[3], "e"), (q[3], "f") }.Select(e => new AuditEvidenze { IdAudit = A, IdEvidenza = Guid.NewGuid(), IdRispostaGuid = e.Item1.IdRispostaGuid, Allegato = e.Item2, Attivo = true }).ToArray();
            db.InsertAll(evidence);
            App.Database.DeleteAuditEvidenza(evidence[0]);
            // evidence[1], named 'e' like the deleted one, goes inactive, while 'f' on the same
            // question stays.
            Wait(DuplicazioneHelper.CercaEvidenzeDaDuplicare(A, evidence[0].IdEvidenza, q[0].IdRispostaGuid, "DEL"));
            Assert.Equal((false, true), (EvidenceActive(evidence[1].IdEvidenza), EvidenceActive(evidence[2].IdEvidenza)));
        }

        [Fact]
        public void AUserImageThatDidNotDownloadKeepsItsPathBesideTheDownloadedSignature()
        {
            // Only the signature path is expected to download; the image path is not.
            var user = new AuditUtenti { IdAudit = A, IdUtente = 9, Email = "u9@example.com", Immagine = "/Allegati/Utenti/assente.png", Firma = "/Allegati/Utenti/utente1.png" };
            db.Insert(user);
            Wait(FunctionsHelper.DownloadImagesUtenti(user));
            var stored = db.Table<AuditUtenti>().Single(u => u.IdUtente == 9);
            // The image keeps its server path with ImmagineScaricata false, while the signature
            // now points to a local file.
            Assert.Equal(("/Allegati/Utenti/assente.png", false, true), (stored.Immagine, stored.ImmagineScaricata, stored.FirmaScaricata));
            Assert.True(System.IO.File.Exists(stored.Firma));
        }

        [Fact]
        public void PostPairsPickUnsentRowsAndMarkThemSent()
        {
            var d = App.Database;
            // Each table gets one unsent and one sent row; false makes sqlite-net insert them
            // outside a transaction.
            db.InsertAll(new AuditBaseTable[]
            {
                new AuditGrigliaAllegati { IdAudit = A }, new AuditGrigliaAllegati { IdAudit = A, Sincronizzato = true },
                new AuditRisposteFirme { IdAudit = A, PathFirma = "Firme/900/f1.png" }, new AuditRisposteFirme { IdAudit = A, PathFirma = "x.png", Sincronizzato = true },
                new AuditDocumentiEsaminati { IdAudit = A }, new AuditDocumentiEsaminati { IdAudit = A, Sincronizzato = true },
                new AuditDatiRollPitch { IdAudit = A }, new AuditDatiRollPitch { IdAudit = A, Sincronizzato = true },
                new AuditEvidenze { IdAudit = A }, new AuditEvidenze { IdAudit = A, Sincronizzato = true },
            }, false);
            // NomeFirma is the file name taken from PathFirma.
            Assert.Equal("f1.png", Assert.Single(Wait(d.GetAuditRisposteFirmePost())).NomeFirma);
            Pair(d.GetAuditRisposteFirmePost, d.UpdateAuditRisposteFirmeAfterPost);
            Pair(d.GetAuditGrigliaAllegatiPost, d.UpdateAuditGrigliaAllegatiAfterPost);
            Pair(d.GetAuditDocumentiEsaminatiPost, d.UpdateAuditDocumentiEsaminatiAfterPost);
            Pair(d.GetAuditDatiRollPitchPost, d.UpdateAuditDatiRollPitchAfterPost);
            Pair(d.GetAuditEvidenzePost, d.UpdateAuditEvidenzeAfterPost);

            // A sync marks signatures sent while screens reset others: each write keeps its own transaction.
            var answers = Enumerable.Range(0, 20).Select(_ => Guid.NewGuid()).ToList();
            // 400 valid signatures, 20 for each of 20 answers.
            db.InsertAll(Enumerable.Range(0, 400).Select(i => new AuditRisposteFirme { IdAudit = A, IdRispostaGuid = answers[i % 20], PathFirma = "f.png", IsValid = true }));
            // The unsent list is read before WhenAll starts, then the post marking runs alongside
            // the 20 per-answer resets.
            var writes = Task.WhenAll(answers.Select(a => d.UpdateSignaturesAsync(a)).Append(d.UpdateAuditRisposteFirmeAfterPost(Wait(d.GetAuditRisposteFirmePost()))));
            Wait(writes);
            Assert.Null(writes.Exception);
            // No call faulted, and every row ends up invalid, so each reset reached all of its
            // answer's rows.
            Assert.DoesNotContain(db.Table<AuditRisposteFirme>().ToList(), f => f.IsValid);
        }

        /// <summary>
        /// Each table must hold exactly one unsent row: after marking it, the get returns nothing
        /// and the row has a DataSincronizzato date.
        /// </summary>
        void Pair<T>(Func<Task<List<T>>> get, Func<List<T>, Task> after) where T : AuditBaseTable, new()
        {
            var rows = Wait(get());
            var pkid = Assert.Single(rows).PKID;
            Wait(after(rows));
            Assert.Empty(Wait(get()));
            Assert.NotNull(db.Find<T>(pkid).DataSincronizzato);
        }

        [Fact]
        public void HoursGoUpOncePerAuditAndDayAndLaterOnesWaitForTheNextUpload()
        {
            var d = App.Database;
            // Two visits ending 600 and 900 seconds after they began, same audit and page, give
            // two rows.
            FunctionsHelper.DispatcherTimerEnd(DateTimeOffset.Now.AddSeconds(-600), A, "P");
            FunctionsHelper.DispatcherTimerEnd(DateTimeOffset.Now.AddSeconds(-900), A, "P");
            AppHarness.RunUntil(() => db.Table<AuditOreLavorate>().Count() == 2);
            // An inactive row is left out of the upload.
            db.Insert(new AuditOreLavorate { IdAudit = A, GiornoLavoro = DateTime.Today, SecondiLavoro = 7, Pagina = "P", Attivo = false });
            var post = Wait(d.GetAuditOreLavoratePost());
            // The day's active rows are summed: 600 + 900 = 1500 in one row.
            Assert.Equal(1500, Assert.Single(post).SecondiLavoro);

            // This row is written after the upload list was read.
            FunctionsHelper.DispatcherTimerEnd(DateTimeOffset.Now.AddSeconds(-60), A, "P");
            AppHarness.RunUntil(() => db.Table<AuditOreLavorate>().Count() == 4);
            Wait(d.UpdateAuditOreLavorateAfterPost(post));
            // Marking only covers the rows that were posted, so the later 60 seconds wait for the
            // next upload.
            Assert.Equal(60, Assert.Single(Wait(d.GetAuditOreLavoratePost())).SecondiLavoro);
        }
    }
}
