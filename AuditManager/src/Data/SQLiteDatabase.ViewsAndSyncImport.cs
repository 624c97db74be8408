/*
 * Builds the SQLite views the app reads for work lists, per-category and per-checklist answer
 * totals, progress bars, per-user function rights and signature checks, and replaces local rows
 * with data received from sync. CreateViews drops and re-creates every view from SQL text put
 * together with string.Format, so each call picks up the current UI language and the current
 * ListaTipoDomanda list. Views that read other views are created after them.
 * InsertTabelleAccessorie uses reflection to pair each flagged lookup list with the table type of
 * the same name, then empties and refills that table. InsertCatenaAudit writes audit headers one
 * by one and then bulk-inserts their child rows. Both sync methods log any exception and return
 * -1.
 */
namespace AuditManager.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using AuditManager.Helpers;
    using AuditManager.Models.Sync;
    using AuditManager.Models.Tables;
    using AuditManager.Shared.Attributes;
    using AuditManager.Shared.Constants;
    using AuditManager.Shared.Extensions;
    using SQLite;

    /// <summary>
    /// Classe per la gestione del Db SQL
    /// </summary>
    public partial class SQLiteDatabase
    {
        #region Database init

        /// <summary>
        /// Crea le Viste
        /// </summary>
        public void CreateViews()
        {
            // The drop is needed because CREATE VIEW IF NOT EXISTS on its own would keep an older
            // definition. Without it, a change of language, of ListaTipoDomanda or of the SQL text
            // would never reach a database that already has the view.
            string cmdDrop = "DROP VIEW IF EXISTS {0}";
            // The template slots are view name, select list, FROM clause and WHERE clause. GROUP
            // BY has no slot of its own, so grouped views pass it inside the WHERE text after a
            // dummy 1 = 1.
            string cmdCreate = "CREATE VIEW IF NOT EXISTS {0} AS SELECT {1} FROM {2} WHERE {3}";

            // Domande
            // View lista lavori
            string campiViewQuery = @"
                a.*
                , b.Testo AS TestoDomanda
                , CAST(CASE WHEN IFNULL(LENGTH(b.Risposta), 0) = 0 THEN (SELECT ValoreParametroString FROM ParametriGlobali WHERE DescParametro = '" + Constants.ConstValoreDaValutare + @"') ELSE CASE WHEN b.IdTipoDomanda IN " + this.ListaTipoDomanda + @" THEN b.Risposta ELSE '1' END END AS integer) AS StatoDomanda
                , c.DescCategoria
                , c.IdCategoria
                , d.IdChecklist
                , z.DescChecklist
                , b.PrevedeProcesso AS PrevedeProcesso
                , ma1.DescRisposteDettaglioMacroAttributo AS DescMacro1
                , a1.DescRisposteDettaglioAttributo AS DescAttr1
                , ma2.DescRisposteDettaglioMacroAttributo AS DescMacro2
                , a2.DescRisposteDettaglioAttributo AS DescAttr2
                , ma3.DescRisposteDettaglioMacroAttributo AS DescMacro3
                , a3.DescRisposteDettaglioAttributo AS DescAttr3
                , ma4.DescRisposteDettaglioMacroAttributo AS DescMacro4
                , ma5.DescRisposteDettaglioMacroAttributo AS DescMacro5
                , a5.DescRisposteDettaglioAttributo AS DescAttr5
                , CASE WHEN f.ColoreValoreRisposta IS NULL THEN (SELECT ColoreValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = '0') ELSE f.ColoreValoreRisposta END AS ColoreDomanda
                , e.ColoreStatoNC AS ColoreDettaglio
                , (SELECT COUNT(*) FROM AuditAllegatiRisposta b WHERE a.IdRispostaDettaglioGuid = b.IdRispostaDettaglioGuid AND b.Attivo = 1) + (SELECT COUNT(*) FROM AuditEvidenze b WHERE a.IdRispostaDettaglioGuid = b.IdRispostaDettaglioGuid AND b.Attivo = 1) + (SELECT COUNT(*) FROM AuditGrigliaAllegati b WHERE a.IdRispostaDettaglioGuid = b.IdRispostaDettaglioGuid AND b.Attivo = 1) + (SELECT COUNT(*) FROM AuditDocumentiEsaminati b WHERE a.IdRispostaDettaglioGuid = b.IdRispostaDettaglioGuid AND b.Attivo = 1) AS ContaAllegati
                , " + (App.CultureInfo.TwoLetterISOLanguageName == "it" ? "e.DescStatoNC AS DescStatoNc" : "e.DescStatoEng AS DescStatoNc") + @" 
                , t.PlaceholderTestoNc
                , t.NrCampiTestoNc
                , d.Ordine
                , CASE WHEN IFNULL(TestoTradotto, '') = '' THEN 0 ELSE 1 END AS IsVisibleTestoTradotto
                , CASE WHEN IFNULL(NoteTradotte, '') = '' THEN 0 ELSE 1 END AS IsVisibleNoteTradotte
                , ";

            // The detail row a drives the view, and the comma-joined tables are matched in
            // campiJoinWhere. Attributes, macro-attributes (also matched on audit type) and answer
            // values are outer joins, so a detail without them still appears with NULL columns.
            // The text ends in whitespace so that the fourth-attribute join appended below stays a
            // separate token.
            string campiTablesQuery = @"
                AuditRisposteDettaglio a,
                AuditDomandeRisposte b,
                AuditCategorie c,
                AuditCheckCategorie d,
                StatiDomandeRisposteDettaglio e,
                AuditChecklist z,
                AuditTipiAudit t
                LEFT OUTER JOIN RisposteDettaglioMacroAttributo ma1 ON a.IdRisposteDettaglioMacroAttributo1 = ma1.IdRisposteDettaglioMacroAttributo AND b.IdTipoAudit = ma1.IdTipoAudit
                LEFT OUTER JOIN RisposteDettaglioMacroAttributo ma2 ON a.IdRisposteDettaglioMacroAttributo2 = ma2.IdRisposteDettaglioMacroAttributo AND b.IdTipoAudit = ma2.IdTipoAudit
                LEFT OUTER JOIN RisposteDettaglioMacroAttributo ma3 ON a.IdRisposteDettaglioMacroAttributo3 = ma3.IdRisposteDettaglioMacroAttributo AND b.IdTipoAudit = ma3.IdTipoAudit
                LEFT OUTER JOIN RisposteDettaglioMacroAttributo ma4 ON a.IdRisposteDettaglioMacroAttributo4 = ma4.IdRisposteDettaglioMacroAttributo AND b.IdTipoAudit = ma4.IdTipoAudit
                LEFT OUTER JOIN RisposteDettaglioMacroAttributo ma5 ON a.IdRisposteDettaglioMacroAttributo5 = ma5.IdRisposteDettaglioMacroAttributo AND b.IdTipoAudit = ma5.IdTipoAudit
                LEFT OUTER JOIN RisposteDettaglioAttributo a1 ON a.IdRisposteDettaglioAttributo1 = a1.IdRisposteDettaglioAttributo
                LEFT OUTER JOIN RisposteDettaglioAttributo a2 ON a.IdRisposteDettaglioAttributo2 = a2.IdRisposteDettaglioAttributo
                LEFT OUTER JOIN RisposteDettaglioAttributo a3 ON a.IdRisposteDettaglioAttributo3 = a3.IdRisposteDettaglioAttributo
                LEFT OUTER JOIN RisposteDettaglioAttributo a5 ON a.IdRisposteDettaglioAttributo5 = a5.IdRisposteDettaglioAttributo
                LEFT OUTER JOIN ValoriRisposta f ON b.Risposta = f.CodValoreRisposta
            ";

            // Only active details are listed. Every joined row must share the detail's audit and
            // audit type. The state table is an inner join, so a detail whose IdStatoNC has no
            // StatiDomandeRisposteDettaglio entry for that audit type is dropped.
            string campiJoinWhere = @"
                a.IdAudit = b.IdAudit
                AND a.IdRispostaGuid = b.IdRispostaGuid
                AND b.IdCategoria = d.IdCategoria
                AND b.IdChecklist = d.IdChecklist
                AND b.IdAudit = d.IdAudit
                AND d.IdCategoria = c.IdCategoria
                AND d.IdAudit = c.IdAudit
                AND d.IdAudit = z.IdAudit
                AND d.IdChecklist = z.IdCheckList
                AND a.IdStatoNC = e.IdStatoNC
                AND b.IdTipoAudit = e.IdTipoAudit
                AND b.IdTipoAudit = t.IdTipoAudit
                AND b.IdAudit = t.IdAudit
                AND a.Attivo = 1
            ";
            // The two work-list views share everything except DescAttr4. The select list ends in
            // ', ' and the FROM text in whitespace, so the fourth column and its join can be
            // appended per view.
            this.database.Execute(string.Format(cmdDrop, "ViewListaLavori"));
            // In this variant DescAttr4 comes from the attribute table. The DescStatoNc column is
            // fixed when the view is created: DescStatoNC when the app culture is Italian,
            // DescStatoEng otherwise. After a language change the view must be built again for the
            // labels to follow. ContaAllegati adds up the active rows of four attachment tables
            // that point at the detail.
            this.database.Execute(string.Format(cmdCreate, "ViewListaLavori", campiViewQuery + "a4.DescRisposteDettaglioAttributo AS DescAttr4", campiTablesQuery + "LEFT OUTER JOIN RisposteDettaglioAttributo a4 ON a.IdRisposteDettaglioAttributo4 = a4.IdRisposteDettaglioAttributo", campiJoinWhere));
            this.database.Execute(string.Format(cmdDrop, "ViewListaLavoriAuditor"));
            // Here the fourth attribute id is read as an IdAuditor and shown as 'surname name'.
            // The DISTINCT subquery collapses identical auditor rows, so a detail gets one row per
            // distinct name pair for that id rather than one per Auditor record.
            this.database.Execute(string.Format(cmdCreate, "ViewListaLavoriAuditor", campiViewQuery + "a4.CognomeAuditor || ' ' || a4.NomeAuditor AS DescAttr4", campiTablesQuery + "LEFT OUTER JOIN (SELECT DISTINCT IdAuditor, NomeAuditor, CognomeAuditor FROM Auditor) a4 ON a.IdRisposteDettaglioAttributo4 = a4.IdAuditor", campiJoinWhere));

            // View Categorie
            string formulaTotalAnswers = "(SELECT COUNT(*) FROM AuditDomandeRisposte b WHERE b.IdDomandaParent IS NULL AND b.Attivo = 1 AND a.IdAudit = b.IdAudit AND a.IdCategoria = b.IdCategoria ";
            // ViewAuditChecklist and ViewAuditTotaliRisposte both read this view, which is why
            // they are created after it.
            this.database.Execute(string.Format(cmdDrop, "ViewAuditCategorie"));
            // formulaTotalAnswers is left open, and each use appends its own filter and the
            // closing parenthesis. All counts therefore cover only active top-level questions
            // (IdDomandaParent IS NULL) of the category. For list-type questions the answer code
            // 1, 0, 2 or 3 picks OK, KO, NA or NT, and an empty answer falls back to RisposteDft.
            // Any non-empty answer of another type counts as OK. RisposteDV counts every empty
            // answer, so an empty list question with default '1' is in both OK and DV.
            // RisposteTotali uses the formula with no extra filter.
            this.database.Execute(string.Format(cmdCreate, "ViewAuditCategorie", @"a.*, c.IdCheckList, c.CodCheckList, c.DescChecklist, c.Immagine AS ImmagineChecklist, c.ImmagineScaricata AS ImmagineChecklistScaricata, b.Ordine, " + formulaTotalAnswers + @" AND (
                                                (b.Risposta = '1' AND b.IdTipoDomanda IN " + this.ListaTipoDomanda + @") OR
                                                (b.RisposteDft = '1' AND b.IdTipoDomanda IN " + this.ListaTipoDomanda + @" AND IFNULL(b.Risposta, '') = '') OR
                                                (IFNULL(b.Risposta, '') != '' AND b.IdTipoDomanda NOT IN " + this.ListaTipoDomanda + @")
                                                )
                                            ) AS RisposteOK, " + formulaTotalAnswers + @" AND (
                                                (b.Risposta = '0' AND b.IdTipoDomanda IN " + this.ListaTipoDomanda + @") OR
                                                (b.RisposteDft = '0' AND b.IdTipoDomanda IN " + this.ListaTipoDomanda + @" AND IFNULL(b.Risposta, '') = '')
                                                )
                                            ) AS RisposteKO, " + formulaTotalAnswers + @" AND (
                                                (b.Risposta = '2' AND b.IdTipoDomanda IN " + this.ListaTipoDomanda + @") OR
                                                (b.RisposteDft = '2' AND b.IdTipoDomanda IN " + this.ListaTipoDomanda + @" AND IFNULL(b.Risposta, '') = '')
                                                )
                                            ) AS RisposteNA, " + formulaTotalAnswers + @" AND (
                                                (b.Risposta = '3' AND b.IdTipoDomanda IN " + this.ListaTipoDomanda + @") OR
                                                (b.RisposteDft = '3' AND b.IdTipoDomanda IN " + this.ListaTipoDomanda + @" AND IFNULL(b.Risposta, '') = '')
                                                )
                                            ) AS RisposteNT, " + formulaTotalAnswers + @" AND (
                                                (b.Risposta IS NULL OR b.Risposta = '')
                                                )
                                            ) AS RisposteDV, IFNULL((SELECT 1 FROM AuditAllegatiRisposta g, AuditDomandeRisposte h WHERE g.IdAudit = h.IdAudit AND g.IdRispostaGuid = h.IdRispostaGuid AND(h.Risposta = '' OR h.Risposta IS NULL) AND h.IdTipoDomanda NOT IN " + this.ListaTipoDomanda + @" AND h.IdDomandaParent IS NULL AND h.Attivo = 1 AND g.Attivo = 1 AND h.IdAudit = a.IdAudit AND h.IdCategoria = a.IdCategoria ), 0) AS RisposteAllegati, " + formulaTotalAnswers + @" ) AS RisposteTotali", "AuditCategorie a, AuditCheckCategorie b, AuditChecklist c", "a.IdCategoria = b.IdCategoria AND a.IdAudit = b.IdAudit AND b.IdChecklist = c.IdCheckList AND b.IdAudit = c.IdAudit"));

            this.database.Execute(string.Format(cmdDrop, "ViewAuditChecklist"));
            // Sums the category totals per checklist. A category linked to two checklists appears
            // once under each, so its counts go into both sums. The 1 = 1 only lets the GROUP BY
            // ride in the WHERE slot.
            this.database.Execute(string.Format(cmdCreate, "ViewAuditChecklist", "a.IdAudit AS IdAudit, a.IdCheckList AS IdCheckList, a.CodCheckList AS CodCheckList, a.DescChecklist AS DescChecklist, a.ImmagineChecklist AS ImmagineChecklist, a.ImmagineChecklistScaricata AS ImmagineChecklistScaricata, a.IdTipoAudit AS IdTipoAudit, SUM(RisposteOK) AS RisposteOK, SUM(RisposteKO) AS RisposteKO, SUM(RisposteNA) AS RisposteNA, SUM(RisposteNT) AS RisposteNT, SUM(RisposteDV) AS RisposteDV, SUM(RisposteAllegati) AS RisposteAllegati, SUM(RisposteTotali) AS RisposteTotali", "ViewAuditCategorie a", "1 = 1 GROUP BY a.IdAudit, a.IdCheckList, a.CodCheckList, a.DescChecklist, a.ImmagineChecklist, a.ImmagineChecklistScaricata, a.IdTipoAudit"));

            // This is the per-question view. ContaAllegati counts active attachments tied to the
            // question itself (no detail guid) across four tables. ContaAllegatiDettagli counts
            // those tied to a detail, plus one for each active mapped detail. StatoDomanda follows
            // the work-list rule: an empty answer takes the global parameter named by
            // ConstValoreDaValutare, a list answer is its own code, and any other answer is 1. For
            // example, a text answer 'abc' gives 1. ConcatStatiNC yields e.g. '-3-,-5-', so a
            // search for '-3-' cannot match state 13.
            campiViewQuery = $@"
                a.*
                , (SELECT COUNT(*) FROM AuditAllegatiRisposta b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.IdRispostaDettaglioGuid IS NULL AND b.Attivo = 1 ) + (SELECT COUNT(*) FROM AuditEvidenze b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.IdRispostaDettaglioGuid IS NULL AND b.Attivo = 1 ) + (SELECT COUNT(*) FROM AuditGrigliaAllegati b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.IdRispostaDettaglioGuid IS NULL AND b.Attivo = 1 ) + (SELECT COUNT(*) FROM AuditDocumentiEsaminati b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.IdRispostaDettaglioGuid IS NULL AND b.Attivo = 1) AS ContaAllegati
                , (SELECT COUNT(*) FROM AuditRisposteDettaglio b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.Attivo = 1) AS ContaDettagli
                , (SELECT COUNT(*) FROM AuditAllegatiRisposta b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.IdRispostaDettaglioGuid IS NOT NULL AND b.Attivo = 1 ) + (SELECT COUNT(*) FROM AuditEvidenze b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.IdRispostaDettaglioGuid IS NOT NULL AND b.Attivo = 1 ) + (SELECT COUNT(*) FROM AuditGrigliaAllegati b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.IdRispostaDettaglioGuid IS NOT NULL AND b.Attivo = 1 ) + (SELECT COUNT(*) FROM AuditDocumentiEsaminati b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.IdRispostaDettaglioGuid IS NOT NULL AND b.Attivo = 1) + (SELECT COUNT(*) FROM AuditRisposteDettaglio b WHERE a.IdAudit = b.IdAudit AND a.IdRispostaGuid = b.IdRispostaGuid AND b.Attivo = 1 AND b.IsMappata = 1) AS ContaAllegatiDettagli
                , CAST(CASE WHEN IFNULL(LENGTH(a.Risposta), 0) = 0 THEN (SELECT ValoreParametroString FROM ParametriGlobali WHERE DescParametro = '{Constants.ConstValoreDaValutare}') ELSE CASE WHEN a.IdTipoDomanda IN {ListaTipoDomanda} THEN a.Risposta ELSE '1' END END AS integer) AS StatoDomanda
                , (SELECT GROUP_CONCAT('-' || IdStatoNC || '-') FROM AuditRisposteDettaglio c WHERE a.IdAudit = c.IdAudit AND a.IdRispostaGuid = c.IdRispostaGuid AND c.Attivo = 1) AS ConcatStatiNC
            ";

            this.database.Execute(string.Format(cmdDrop, "ViewAuditDomandeRisposte"));
            // With the filter 1 = 1 and no join, the view has exactly one row per
            // AuditDomandeRisposte row, inactive ones included.
            this.database.Execute(string.Format(cmdCreate, "ViewAuditDomandeRisposte", campiViewQuery, "AuditDomandeRisposte a", "1 = 1"));

            // Funzioni App
            this.database.Execute(string.Format(cmdDrop, "ViewFunzioniAppBase"));
            // ViewFunzioniApp reads ViewFunzioniAppBase. Both are dropped before either is
            // created, so the pair is rebuilt base first.
            this.database.Execute(string.Format(cmdDrop, "ViewFunzioniApp"));

            // Gives one row per grant of a function to a user for an audit type. The function's
            // FlagTipoAudit is carried along so the rights view can decide whether the type
            // matters.
            campiViewQuery = @"
                a.IdFunzioneApp
                , b.IdUtente
                , b.IdTipoAudit
                , a.FlagTipoAudit
            ";

            campiTablesQuery = @"
                FunzioniApp a,
                UtentiFunzioniApp b
            ";

            campiJoinWhere = @"
                a.IdFunzioneApp = b.IdFunzioneApp
            ";

            // Inner join, so a function that no user holds produces no row here.
            this.database.Execute(string.Format(cmdCreate, "ViewFunzioniAppBase", campiViewQuery, campiTablesQuery, campiJoinWhere));

            campiViewQuery = @"
                a.IdAudit
                , a.IdUtente
            ";

            // Counts the user's grants of function XX that apply to this audit. When FlagTipoAudit
            // is 0 any grant counts; otherwise the grant's audit type must be one of the audit's
            // types in AuditTipiAudit. A value above 0 means granted. Example: user 7 holds
            // function 3 for type 2 with flag 1. For an audit whose types are {2}, Funzione3 is 1;
            // for one with types {4}, it is 0.
            string recordQuery = @"(SELECT COUNT(*) FROM ViewFunzioniAppBase b WHERE b.IdUtente = a.IdUtente AND CASE WHEN FlagTipoAudit = 0 THEN 1 = 1 ELSE b.IdTipoAudit IN (SELECT e.IdTipoAudit FROM AuditTipiAudit e WHERE e.IdAudit = a.IdAudit) END AND b.IdFunzioneApp = XX) ";
            // XX is replaced textually, turning function ids 1 to 45 into fixed columns Funzione1
            // to Funzione45. A function id outside that range gets no column in this view.
            campiViewQuery += @"
                , " + recordQuery.Replace("XX", "1") + @"AS Funzione1
                , " + recordQuery.Replace("XX", "2") + @"AS Funzione2
                , " + recordQuery.Replace("XX", "3") + @"AS Funzione3
                , " + recordQuery.Replace("XX", "4") + @"AS Funzione4
                , " + recordQuery.Replace("XX", "5") + @"AS Funzione5
                , " + recordQuery.Replace("XX", "6") + @"AS Funzione6
                , " + recordQuery.Replace("XX", "7") + @"AS Funzione7
                , " + recordQuery.Replace("XX", "8") + @"AS Funzione8
                , " + recordQuery.Replace("XX", "9") + @"AS Funzione9
                , " + recordQuery.Replace("XX", "10") + @"AS Funzione10
                , " + recordQuery.Replace("XX", "11") + @"AS Funzione11
                , " + recordQuery.Replace("XX", "12") + @"AS Funzione12
                , " + recordQuery.Replace("XX", "13") + @"AS Funzione13
                , " + recordQuery.Replace("XX", "14") + @"AS Funzione14
                , " + recordQuery.Replace("XX", "15") + @"AS Funzione15
                , " + recordQuery.Replace("XX", "16") + @"AS Funzione16
                , " + recordQuery.Replace("XX", "17") + @"AS Funzione17
                , " + recordQuery.Replace("XX", "18") + @"AS Funzione18
                , " + recordQuery.Replace("XX", "19") + @"AS Funzione19
                , " + recordQuery.Replace("XX", "20") + @"AS Funzione20
                , " + recordQuery.Replace("XX", "21") + @"AS Funzione21
                , " + recordQuery.Replace("XX", "22") + @"AS Funzione22
                , " + recordQuery.Replace("XX", "23") + @"AS Funzione23
                , " + recordQuery.Replace("XX", "24") + @"AS Funzione24
                , " + recordQuery.Replace("XX", "25") + @"AS Funzione25
                , " + recordQuery.Replace("XX", "26") + @"AS Funzione26
                , " + recordQuery.Replace("XX", "27") + @"AS Funzione27
                , " + recordQuery.Replace("XX", "28") + @"AS Funzione28
                , " + recordQuery.Replace("XX", "29") + @"AS Funzione29
                , " + recordQuery.Replace("XX", "30") + @"AS Funzione30
                , " + recordQuery.Replace("XX", "31") + @"AS Funzione31
                , " + recordQuery.Replace("XX", "32") + @"AS Funzione32
                , " + recordQuery.Replace("XX", "33") + @"AS Funzione33
                , " + recordQuery.Replace("XX", "34") + @"AS Funzione34
                , " + recordQuery.Replace("XX", "35") + @"AS Funzione35
                , " + recordQuery.Replace("XX", "36") + @"AS Funzione36
                , " + recordQuery.Replace("XX", "37") + @"AS Funzione37
                , " + recordQuery.Replace("XX", "38") + @"AS Funzione38
                , " + recordQuery.Replace("XX", "39") + @"AS Funzione39
                , " + recordQuery.Replace("XX", "40") + @"AS Funzione40
                , " + recordQuery.Replace("XX", "41") + @"AS Funzione41
                , " + recordQuery.Replace("XX", "42") + @"AS Funzione42
                , " + recordQuery.Replace("XX", "43") + @"AS Funzione43
                , " + recordQuery.Replace("XX", "44") + @"AS Funzione44
                , " + recordQuery.Replace("XX", "45") + @"AS Funzione45
            ";

            // Produces one rights row for each IdAudit and IdUtente pair in AuditUtenti, so rights
            // are always read for a given audit and user.
            campiTablesQuery = "AuditUtenti a";

            campiJoinWhere = @"1 = 1";

            this.database.Execute(string.Format(cmdCreate, "ViewFunzioniApp", campiViewQuery, campiTablesQuery, campiJoinWhere));

            // View totali da inserire nei progressbar
            this.database.Execute(string.Format(cmdDrop, "ViewAuditTotaliRisposte"));

            // Builds the audit-wide progress bar data, with labels and colours taken from
            // ValoriRisposta codes 1, 0, 2 and 3. RisposteAllegati is 0 or 1 per category: it is 1
            // when an empty, non-list, active top-level question there has an active attachment.
            // That flag is moved from DV to OK. Example: a category with OK 4, DV 2 and flag 1
            // shows OK 5 and DV 1.
            campiViewQuery = @"
                IdAudit
                , (SELECT DescValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = 1) AS LabelOK
                , (SELECT ColoreValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = 1) AS ColoreOK
                , SUM(RisposteOK) + SUM(RisposteAllegati) AS RisposteOK
                , (SELECT DescValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = 0) AS LabelKO
                , (SELECT ColoreValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = 0) AS ColoreKO
                , SUM(RisposteKO) AS RisposteKO
                , (SELECT DescValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = 2) AS LabelNA
                , (SELECT ColoreValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = 2) AS ColoreNA
                , SUM(RisposteNA) AS RisposteNA
                , (SELECT DescValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = 3) AS LabelNT
                , (SELECT ColoreValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = 3) AS ColoreNT
                , SUM(RisposteNT) AS RisposteNT
                , SUM(RisposteDV) - SUM(RisposteAllegati) AS RisposteDV 
            ";

            campiTablesQuery = @"ViewAuditCategorie a";

            // Grouping by IdAudit sums all categories of the audit. The label and colour
            // subqueries do not depend on the audit, so every row repeats the same values.
            campiJoinWhere = @"1 = 1 GROUP BY IdAudit";

            this.database.Execute(string.Format(cmdCreate, "ViewAuditTotaliRisposte", campiViewQuery, campiTablesQuery, campiJoinWhere));

            // View attività di convalida firme
            this.database.Execute(string.Format(cmdDrop, "ViewAuditConvalidaFirme"));

            // Lists every active question marked DaFirmare with each of its active details. A
            // question with three details yields three rows; one with none yields one row with
            // HaDettagli 0 and NULL detail columns. NrAllegatiDomanda counts question-level rows
            // from the attachment, grid and examined-document tables. NrAllegatiDettaglio counts
            // the same tables for the detail, plus 1 if it is mapped, and is 0 without a detail.
            // NrDomande, the number of questions to sign in that category, repeats on each row.
            campiViewQuery = @"
                a.IdAudit
                , a.IdRispostaGuid
                , IdDomanda
                , Risposta
                , Note
                , a.Testo AS TestoDomanda
                , a.PKID AS PkidDomanda
                , b.IdCategoria
                , b.DescCategoria
                , c.Testo AS TestoDettaglio
                , f.NrCampiTestoNc AS NrCampiTestoNc
                , f.PlaceholderTestoNc AS PlaceholderTestoNc
                , c.IdRispostaDettaglio
                , c.IdRispostaDettaglioGuid
                , c.IdStatoNC
                , c.PKID AS PkidDettaglio
                , d.ColoreStatoNC AS ColoreDettaglio
                , CASE WHEN e.ColoreValoreRisposta IS NULL THEN (SELECT ColoreValoreRisposta FROM ValoriRisposta WHERE CodValoreRisposta = '0') ELSE e.ColoreValoreRisposta END AS ColoreDomanda
 
                , (SELECT COUNT(*) FROM AuditAllegatiRisposta aar WHERE a.IdRispostaGuid = aar.IdRispostaGuid AND aar.Attivo = 1 AND aar.IdRispostaDettaglioGuid IS NULL) + 
                (SELECT COUNT(*) FROM AuditGrigliaAllegati aga WHERE a.IdRispostaGuid = aga.IdRispostaGuid AND aga.Attivo = 1 AND aga.IdRispostaDettaglioGuid IS NULL) + 
                (SELECT COUNT(*) FROM AuditDocumentiEsaminati aae WHERE a.IdRispostaGuid = aae.IdRispostaGuid AND aae.Attivo = 1 AND aae.IdRispostaDettaglioGuid IS NULL) AS NrAllegatiDomanda
                
                , CASE WHEN c.IdRispostaDettaglioGuid IS NOT NULL 
                    THEN 
                        ((SELECT COUNT(*) FROM AuditAllegatiRisposta aar WHERE c.IdRispostaDettaglioGuid = aar.IdRispostaDettaglioGuid AND aar.Attivo = 1) + 
                        (SELECT COUNT(*) FROM AuditGrigliaAllegati aga WHERE c.IdRispostaDettaglioGuid = aga.IdRispostaDettaglioGuid AND aga.Attivo = 1) + 
                        (SELECT COUNT(*) FROM AuditDocumentiEsaminati aae WHERE c.IdRispostaDettaglioGuid = aae.IdRispostaDettaglioGuid AND aae.Attivo = 1) + 
                        CASE WHEN c.IsMappata = 1 THEN 1 ELSE 0 END 
                    )
                    ELSE 0
                END AS NrAllegatiDettaglio

                , CASE WHEN c.IdRispostaDettaglioGuid IS NULL THEN 0 ELSE 1 END AS HaDettagli
                , (SELECT COUNT(*) FROM AuditDomandeRisposte adr WHERE a.IdAudit = adr.IdAudit AND a.IdCategoria = adr.IdCategoria AND adr.DaFirmare = 1 AND adr.Attivo = 1) AS NrDomande
            ";

            // The detail join keeps c.Attivo = 1 in its ON clause rather than in WHERE, so
            // inactive details are just not matched and their question still appears. The state
            // and answer-value joins are outer too. A missing answer colour makes ColoreDomanda
            // fall back to the colour of answer code '0'.
            campiTablesQuery = @"
                AuditDomandeRisposte a, 
                AuditCategorie b,
                AuditTipiAudit f 
                LEFT OUTER JOIN AuditRisposteDettaglio c ON a.IdRispostaGuid = c.IdRispostaGuid AND a.IdAudit = c.IdAudit AND c.Attivo = 1
                LEFT OUTER JOIN StatiDomandeRisposteDettaglio d ON c.IdStatoNC = d.IdStatoNC AND a.IdTipoAudit = d.IdTipoAudit
                LEFT OUTER JOIN ValoriRisposta e ON a.Risposta = e.CodValoreRisposta";

            // A question is kept only if it has a matching category and an AuditTipiAudit row for
            // its own audit and audit type.
            campiJoinWhere = @"
                a.IdAudit = b.IdAudit 
                AND a.IdCategoria = b.IdCategoria 
                AND a.IdAudit = f.IdAudit 
                AND a.IdTipoAudit = f.IdTipoAudit 
                AND a.DaFirmare = 1
                AND a.Attivo = 1
            ";

            this.database.Execute(string.Format(cmdCreate, "ViewAuditConvalidaFirme", campiViewQuery, campiTablesQuery, campiJoinWhere));
        }

        #endregion

        #region Database Sync

        /// <summary>
        /// Inserisce le tabelle accessorie
        /// </summary>
        /// <param name="taj">Elementi da inserire</param>
        /// <returns>Numero di elementi inseriti</returns>
        public async Task<int> InsertTabelleAccessorie(TabelleAccessorieJson taj)
        {
            // Counts the tables actually replaced, and becomes -1 on the first failure.
            int retValue = 0;

            // Maps each table name, taken from the first constructor argument of a type's
            // TableAttribute, to that type. Add throws if two types declare the same table name.
            // This loop runs outside the try block below, so such an exception reaches the caller
            // instead of producing -1.
            Dictionary<string, Type> classesOverTableName = new Dictionary<string, Type>();
            foreach (var t in await ReflectionHelper.GetTypesByAsync(Constants.DatabaseAssembly, Constants.DatabaseNameSpace))
            {
                var tableAttr = t.GetAttribute("TableAttribute");
                if (tableAttr != null)
                {
                    classesOverTableName.Add(tableAttr.ConstructorArguments[0].Value.ToString(), Type.GetType(t.AssemblyQualifiedName));
                }
            }

            // When Sync is null, no table is touched and 0 is returned.
            if (taj.Sync != null)
            {
                // Ciclo le proprietà di Sync per prelevare solo le tabelle da aggiornare
                foreach (var pi in taj.Sync.GetType().GetRuntimeProperties())
                {
                    var exclude = false;
                    var attrs = pi.GetCustomAttributes(typeof(ExcludeAttribute), true);
                    if (attrs.Length > 0)
                    {
                        // A property whose ExcludeAttribute carries true is skipped even when
                        // flagged. Without the attribute, the property is processed.
                        exclude = ((ExcludeAttribute)attrs[0]).Exclude;
                    }

                    if (!exclude)
                    {
                        // Each remaining Sync property is a flag, and only a true value triggers a
                        // refresh. The same name then finds both the list on taj and the table
                        // type, so the Sync property, the taj list property and the table name
                        // must all match. A mismatch throws inside the try and ends the loop with
                        // -1.
                        if (bool.Parse(taj.Sync.GetType().GetRuntimeProperty(pi.Name).GetValue(taj.Sync)?.ToString()))
                        {
                            try
                            {
                                // Prelevo la lista non vuota
                                var l = (System.Collections.IEnumerable)taj.GetType().GetRuntimeProperty(pi.Name).GetValue(taj);

                                // An empty list leaves the existing table untouched and is not
                                // counted. Example: three flagged tables arriving with 3, 0 and 5
                                // rows give a return of 2.
                                if (l.AsQueryable().GetEnumerator().MoveNext())
                                {
                                    var mapping = await this.databaseAsync.GetMappingAsync(classesOverTableName[pi.Name], CreateFlags.None);

                                    // ParametriGlobali is the only table that keeps a row across
                                    // the refresh. Every other flagged table is emptied completely
                                    // before its insert.
                                    if (pi.Name.Equals("ParametriGlobali"))
                                    {
                                        // Elimino tutti i parametri tranne quello della porta dell'angolometro
                                        await this.databaseAsync.ExecuteAsync("DELETE FROM ParametriGlobali WHERE DescParametro <> '" + Constants.ConstPortaAngolometro + "'");
                                    }
                                    else
                                    {
                                        // The delete and the insert are separate calls, and
                                        // nothing is rolled back on failure. Tables replaced
                                        // earlier in the loop keep their new rows.
                                        await this.databaseAsync.DeleteAllAsync(mapping);
                                    }

                                    await FunctionsHelper.Log("InsertTabelleAccessorie", classesOverTableName[pi.Name].Name.ToString() + " tabella " + pi.Name + " campi", true);

                                    // Inserisco tutti gli elementi in un'unica transazione
                                    await this.databaseAsync.InsertAllAsync(l, true);
                                    retValue++;
                                }
                            }
                            catch (Exception ex)
                            {
                                // After the failure is logged, the result is forced to -1 and the
                                // loop stops, so later flagged tables are not processed.
                                await FunctionsHelper.Log("InsertTabelleAccessorie", ex.Message, true);
                                retValue = -1;
                                break;
                            }
                        }
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Inserisce la catena di Audit (se esistente)
        /// </summary>
        /// <param name="djl">Catena di Audit.</param>
        /// <param name="isLogin">Indica se il caricamento arriva dal Login</param>
        /// <returns>Numero di Audit inseriti, -1 Errore</returns>
        public async Task<int> InsertCatenaAudit(TabellaJson djl, bool isLogin = false)
        {
            // Stays 0 when no audits arrive or when the pending-change check refuses the chain.
            int retValue = 0;

            // djl.Audit must not be null, because it is read outside the try. An empty list writes
            // nothing at all, not even the child lists.
            if (djl.Audit.Count > 0)
            {
                bool CheckOk = true;

                try
                {
                    // Serve per evitare di sovrascrivere gli elementi in attesa di invio al portale
                    if (!isLogin)
                    {
                        // Outside login, CheckUnsynchronizedItems decides whether the chain may be
                        // written. When it returns false nothing is stored and the method returns
                        // 0. At login the check is skipped and the whole chain is written.
                        CheckOk = await this.CheckUnsynchronizedItems(djl.Audit);
                    }

                    if (CheckOk)
                    {
                        // Ciclo gli elementi nella catena
                        foreach (var item in djl.Audit)
                        {
                            // Controllo se esiste già un elemento con le stesse chiavi del payload: se si cancello il precedente
                            int count = await this.databaseAsync.Table<Audit>().Where(w => w.IdAudit == item.IdAudit).CountAsync();

                            // Every received header is stored flagged as synchronized, stamped
                            // with the device's local time.
                            item.Sincronizzato = true;
                            item.DataSincronizzato = DateTime.Now;

                            // An audit already present is updated, and DeleteCascadeAsync is then
                            // called with its id. A new audit is simply inserted. Headers are
                            // always handled before any child list below.
                            if (count > 0)
                            {
                                await this.UpdateAudit(item);
                                await this.DeleteCascadeAsync(item.IdAudit);
                            }
                            else
                            {
                                await this.databaseAsync.InsertAsync(item);
                            }
                        }

                        // Each child list goes in through its own InsertAllAsync call, each in its
                        // own transaction and in the order shown. If one fails, the lists already
                        // written stay and the method returns -1.
                        await this.databaseAsync.InsertAllAsync(djl.AuditTipiAudit, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditUtenti, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditMotivi, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditChecklist, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditCategorie, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditCheckCategorie, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditAllegati, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditPersone, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditServizi, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditSoggetti, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditDomandeRisposte, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditRisposteDettaglio, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditAuditor, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditAllegatiRisposta, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditEvidenze, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditGrigliaAllegati, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditDocumentiEsaminati, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditRisposteFirme, true);
                        await this.databaseAsync.InsertAllAsync(djl.AuditDomandeRelated, true);

                        // Equals the number of audit headers received, whether they were new or
                        // updated.
                        retValue = djl.Audit.Count;
                    }
                }
                catch (Exception ex)
                {
                    // Failures from the check, the header loop or any child insert all end here:
                    // the message is logged and -1 is returned.
                    await FunctionsHelper.Log("InsertCatenaAudit", ex.Message, true);
                    retValue = -1;
                }
            }

            return retValue;
        }
        #endregion
    }
}
