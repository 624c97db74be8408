/*
 * Brings the on-device SQLite schema in line with the model classes found by reflection in the
 * configured assembly and namespace. It lists the stored tables from sqlite_master and, for each
 * replicated model, compares the table's columns with the model's property names, creating or updating
 * the table when something is missing. Indexes and views are built only after every model has been
 * checked, and the ready flag in Settings is set last. Async and blocking variants run the same
 * pass over two connections to the same file, and each returns whether any table was created or
 * updated.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace AuditManager.Data
{
    public partial class SQLiteDatabase : object
    {
        /// <summary>
        /// Async connection used by the awaitable structure check; it shares the database file with
        /// the blocking connection below.
        /// </summary>
        private readonly SQLiteAsyncConnection databaseAsync;
        /// <summary>
        /// Blocking connection used by the synchronous check and always by IndexDatabase, even when
        /// called from the async path.
        /// </summary>
        private readonly SQLiteConnection database;


        #region QUERIES

        private readonly string ListaTipoDomanda = "(1, 2, 9, 10, 11)";

        /// <summary>
        /// The ? placeholder takes an IdAudit, so the result holds the non-conformity states for
        /// every audit type linked to that audit.
        /// </summary>
        private readonly string queryStringStatiNC = "SELECT IdStatoNC, DescStatoNC, DescStatoEng, ColoreStatoNC " +
                                                     "FROM StatiDomandeRisposteDettaglio " +
                                                     "WHERE IdTipoAudit IN (SELECT IdTipoAudit FROM AuditTipiAudit WHERE IdAudit = ?)";

        /// <summary>
        /// Kept apart from the base query, so it has to be appended after any extra conditions are
        /// added.
        /// </summary>
        private readonly string queryStringStatiNCOrderBy = "ORDER BY IdStatoNC";
        #endregion QUERIES

        /// <summary>
        /// Sqlite Database constructor
        /// </summary>
        public SQLiteDatabase(string dbPath)
        {
            // The true argument makes SQLite-net store DateTime values as ticks, and both
            // connections pass it, so dates read back the same through either one. The async
            // connection opens without FullMutex, so SQLite-net locks it for each call and
            // overlapping transactions (a background sync and a screen's save) run one at a time.
            databaseAsync = new SQLiteAsyncConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true);
            database = new SQLiteConnection(dbPath, true);

            databaseAsync.EnableLoadExtensionAsync(true);

            // Write-ahead logging lets one connection read while the other is writing the same
            // file.
            database.EnableWriteAheadLogging();
        }

        #region CHECK DATABASE
        public async Task<bool> CheckDatabaseStructureAsync()
        {
            bool res = false;

            try
            {
                // Each row names an existing table. The column check below reads the table's
                // columns directly.
                var tables = await databaseAsync.QueryAsync<SqliteMaster>("SELECT * FROM sqlite_master WHERE type = 'table'");

                var objs = await ReflectionHelper.GetTypesByAsync(Constants.DatabaseAssembly, Constants.DatabaseNameSpace);

                foreach (var obj in objs)
                {
                    try
                    {
                        // The table name comes from the first constructor argument of the Table
                        // attribute. Types without that attribute yield null and are skipped. Any
                        // failure while reading the attribute is caught for this type only.
                        var tableName = obj.GetAttribute("TableAttribute")?.ConstructorArguments[0].Value.ToString();

                        if (!string.IsNullOrEmpty(tableName) && !tableName.Equals("sqlite_master"))
                        {
                            //Controllo la proprietà:
                            // [TableReplication(true)]
                            var isTableReplication = obj.GetAttribute("TableReplicationAttribute")?.NamedArguments[0].TypedValue.Value;

                            // Only models marked TableReplication(true) are checked. Any other
                            // model is left alone even when its table is missing.
                            if (isTableReplication != null && (bool)isTableReplication)
                            {
                                SqliteMaster sqlco = tables.FirstOrDefault(w => w.name == tableName);

                                if (sqlco != null)
                                {
                                    //Controllo le proprietà della tabella
                                    var pn = ReflectionHelper.GetPropertiesNames(obj);

                                    // Properties marked Ignore never become columns, so they must
                                    // not count as missing.
                                    var ign = obj.GetProperties()
                                           .Where(w => w.GetCustomAttributes(typeof(IgnoreAttribute), true).Any())
                                           .Select(s => s.Name)?.ToList();

                                    var cols = (await databaseAsync.GetTableInfoAsync(tableName)).Select(c => c.Name).ToList();
                                    foreach (var item in pn)
                                    {
                                        // The test compares whole column names read from the
                                        // table, ignoring case as SQLite does.
                                        if (!cols.Contains(item, StringComparer.OrdinalIgnoreCase) && !ign.Contains(item))
                                        {
                                            // One SQLite-net create call adds every missing column
                                            // of an existing table, so the loop stops after the
                                            // first gap is found.
                                            await databaseAsync.CreateTablesAsync(CreateFlags.None, obj);
                                            await FunctionsHelper.Log("CheckDatabaseStructureAsync", "CREATA TABELLA " + tableName);
                                            res = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // No table with this name exists yet, so it is created from
                                    // the model.
                                    await databaseAsync.CreateTablesAsync(CreateFlags.None, obj);
                                    await FunctionsHelper.Log("CheckDatabaseStructureAsync", "CREATA TABELLA " + tableName);
                                    res = true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one model is logged and the loop moves on. Tables already
                        // changed still leave res true.
                        await FunctionsHelper.Log("CheckDatabaseStructureAsync", ex.Message, true);
                    }
                }

                // Indexes and views refer to the tables, so they come after the loop. If one
                // fails, the outer catch skips the views and the ready flag.
                IndexDatabase();

                CreateViews();

                // Reached only when the whole pass, including indexes and views, finished without
                // an outer exception.
                Settings.IsDatabaseCreated = true;
            }
            catch (Exception ex)
            {
                await FunctionsHelper.Log("CheckDatabaseStructureAsync", ex.Message, true);
            }

            // True means at least one table was created or altered during this pass, even if a
            // later step failed.
            return res;
        }

        /// <summary>
        /// Funzione di controllo e aggiornamento della struttura del database.
        /// Se manca una Tabella oppure una proprietà di una tabella viene aggiunta>
        /// </summary>
        public bool CheckDatabaseStructure()
        {
            // Same rules and order as the async variant, using the blocking connection throughout.
            var res = false;
            try
            {
                var tables = database.Query<SqliteMaster>("SELECT * FROM sqlite_master WHERE type = 'table'");

                var tablesWithoutSQLCipher = ReflectionHelper.GetTypesBy(Constants.DatabaseAssembly, Constants.DatabaseNameSpace);

                // Turned into a list once, so the loop below works from a fixed set of types.
                var objs = tablesWithoutSQLCipher.ToList();

                foreach (var obj in objs)
                {
                    try
                    {
                        var tableName = obj.GetAttribute("TableAttribute")?.ConstructorArguments[0].Value.ToString();

                        if (!string.IsNullOrEmpty(tableName) && !tableName.Equals("sqlite_master"))
                        {
                            //Controllo la proprietà:
                            // [TableReplication(true)]
                            var isTableReplication = obj.GetAttribute("TableReplicationAttribute")?.NamedArguments[0].TypedValue.Value;

                            if (isTableReplication != null && (bool)isTableReplication)
                            {
                                SqliteMaster sqlco = tables.FirstOrDefault(w => w.name == tableName);

                                if (sqlco != null)
                                {
                                    //Controllo le proprietà della tabella
                                    var pn = ReflectionHelper.GetPropertiesNames(obj);

                                    var ign = obj.GetProperties()
                                           .Where(w => w.GetCustomAttributes(typeof(IgnoreAttribute), true).Any())
                                           .Select(s => s.Name)?.ToList();

                                    var cols = database.GetTableInfo(tableName).Select(c => c.Name).ToList();
                                    foreach (var item in pn)
                                    {
                                        if (!cols.Contains(item, StringComparer.OrdinalIgnoreCase) && !ign.Contains(item))
                                        {
                                            database.CreateTables(CreateFlags.None, obj);
                                            FunctionsHelper.Log("CheckDatabaseStructure", "CREATA TABELLA " + tableName);
                                            res = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    database.CreateTables(CreateFlags.None, obj);
                                    FunctionsHelper.Log("CheckDatabaseStructure", "CREATA TABELLA " + tableName);
                                    res = true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FunctionsHelper.Log("CheckDatabaseStructureAsync", ex.Message, true);
                    }
                }

                IndexDatabase();

                CreateViews();

                Settings.IsDatabaseCreated = true;
            }
            catch (Exception ex)
            {
                FunctionsHelper.Log("CheckDatabaseStructureAsync", ex.Message, true);
            }

            return res;
        }

        #endregion CHECK DATABASE

        #region INIT
        /// <summary>
        /// Each call builds a statement from the template with {0} as the index name, {1} as the
        /// table and {2} as the columns. IF NOT EXISTS makes repeated runs harmless, and a missing
        /// table makes Execute throw to the caller.
        /// </summary>
        public void IndexDatabase()
        {
            var sql_idx = "CREATE INDEX IF NOT EXISTS {0} ON {1} ({2})";

            // This call expands to CREATE INDEX IF NOT EXISTS IdxDomande1 ON AuditDomandeRisposte
            // (IdAudit, IdCategoria).
            database.Execute(string.Format(sql_idx, "IdxDomande1", "AuditDomandeRisposte", "IdAudit, IdCategoria"));
            // This index adds IdTipoDomanda after the same two leading columns, so lookups that
            // also filter on question type can use it.
            database.Execute(string.Format(sql_idx, "IdxDomande2", "AuditDomandeRisposte", "IdAudit, IdCategoria, IdTipoDomanda"));
            database.Execute(string.Format(sql_idx, "IdxDomande3", "AuditDomandeRisposte", "IdAudit, IdRispostaGuid"));
            database.Execute(string.Format(sql_idx, "IdxAuditCategorie1", "AuditCategorie", "IdAudit"));
            database.Execute(string.Format(sql_idx, "IdxAuditCategorie2", "AuditCategorie", "IdAudit, IdCategoria"));
            database.Execute(string.Format(sql_idx, "IdxRisposteDettaglio1", "AuditRisposteDettaglio", "IdAudit, IdRispostaGuid, Attivo"));
            database.Execute(string.Format(sql_idx, "IdxAllegatiRisposta1", "AuditAllegatiRisposta", "IdAudit, IdRispostaGuid, IdRispostaDettaglioGuid, Attivo"));
            database.Execute(string.Format(sql_idx, "IdxGrigliaAllegati1", "AuditGrigliaAllegati", "IdAudit, IdRispostaGuid, IdRispostaDettaglioGuid, Attivo"));
            database.Execute(string.Format(sql_idx, "IdxDocumentiEsaminati1", "AuditDocumentiEsaminati", "IdAudit, IdRispostaGuid, IdRispostaDettaglioGuid, Attivo"));
            // This is the only index here keyed by IdTipoAudit rather than IdAudit, with Ordine
            // second, so rows for one audit type can be read in that order.
            database.Execute(string.Format(sql_idx, "IdxRisposteDettaglioMacroAttributo1", "RisposteDettaglioMacroAttributo", "IdTipoAudit, Ordine"));
        }
        #endregion INIT
    }
}
