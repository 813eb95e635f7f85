/*
 * Drives the status log (ScriptStatusDS), its list wrappers (StatusProxy, BatchStatusProxy) and
 * DBManager over SQLite files in a per-instance temporary folder. Scripts are built in two shared
 * in-memory tables by AddScript, each with one active version, and StatusLog opens a log for
 * project version 5 over those same tables, so scripts added after a log is opened still show up
 * through it. Runs go through RunParameters, which carries the connection string, the StatusProxy
 * to fill and the rollback choice.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using ObdeTra.DBSignOff.DataTools;
using ObdeTra.DBSignOff.ScriptWarehouse;
using Xunit;

// DBManager runs on Mono.Data.Sqlite here (OLE DB is not in Mono). After each script it asks for
// status icons, whose resource names are hidden strings, so a run fails after its first script.
public class DataToolsTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "dbsignoff-tools-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Shared by AddScript and StatusLog, so every log in a test reads the scripts added so far.
    /// </summary>
    private readonly ScriptItemsDS.ScriptItemsDataTable items = new ScriptItemsDS.ScriptItemsDataTable();
    private readonly ScriptItemsDS.ScriptVersionsDataTable versions = new ScriptItemsDS.ScriptVersionsDataTable();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    private ScriptItemsDS.ScriptItemsRow AddScript(int id, int runOrder, string text)
    {
        ScriptItemsDS.ScriptItemsRow item = items.NewScriptItemsRow();
        item.ScriptID = id; item.ProjectVersionID = 5; item.ScriptName = "s" + id; item.Description = ""; item.RunOrder = runOrder;
        items.AddScriptItemsRow(item);
        // The version ID is the script ID times ten plus one, e.g. script 2 gets 21, and the
        // item's ActiveVersionID points at it.
        item.ActiveVersionID = versions.AddScriptVersionsRow(id * 10 + 1, item, 1, text, DateTime.Now, "ann").ScriptVersionID;
        return item;
    }

    private ScriptStatusDS StatusLog()
    {
        // Always project version 5, matching the ProjectVersionID that AddScript sets.
        ScriptStatusDS log = new ScriptStatusDS(Path.Combine(folder, string.Format("ExecLog\\{0}-ExecStatus.xml", 5)), items, versions);
        log.LoadScriptStatusDataSet();
        return log;
    }

    private SqliteConnection Open(string file)
    {
        SqliteConnection conn = new SqliteConnection("Data Source=" + file);
        conn.Open();
        return conn;
    }

    private long Count(SqliteConnection conn)
    {
        // SQLite returns count(*) as a 64-bit integer, hence the cast to long.
        return (long)new SqliteCommand("select count(*) from t", conn).ExecuteScalar();
    }

    [Fact]
    public void NewBatchHasARowPerScriptInRunOrderAndIsReadBackAsTheConnectionsLastBatch()
    {
        // Run orders 2, 1, 3 run against ID order; script 3's active version is reset to 0, which
        // keeps it out of the batch.
        AddScript(1, 2, "select 2");
        AddScript(2, 1, "select 1");
        AddScript(3, 3, "select 3").ActiveVersionID = 0;
        ScriptStatusDS log = StatusLog();
        ScriptStatusDS.ExecBatchesRow batch;
        ScriptStatusDS.ScriptStatusRow[] rows = log.AddNewBatchStatus("dev", out batch);
        // A later batch on another connection must not hide the dev batch.
        log.AddNewBatchStatus("test", out _);
        log.SaveScriptStatusDataSet();

        ScriptStatusDS.ScriptStatusRow[] last = StatusLog().GetLastBatchStatusTable("dev");
        // Rows follow run order, script 2 then 1, and script 3 is left out.
        Assert.Equal(new[] { 2, 1 }, rows.Select(r => r.ScriptID));
        Assert.Equal(new[] { 2, 1 }, last.Select(r => r.ScriptID));
        Assert.Equal(batch.BatchID, last[0].BatchID);
        Assert.Equal("select 1", last[0].ScriptText);
        // A connection with no batch gives an empty array.
        Assert.Empty(StatusLog().GetLastBatchStatusTable("prod"));
    }

    [Fact]
    public void StatusProxyPairsEachScriptWithItsResultInThePreviousBatch()
    {
        AddScript(1, 1, "select 1");
        ScriptStatusDS log = StatusLog();
        ScriptStatusDS.ExecBatchesRow first;
        // The first batch's only row is marked a success; script 2 is added afterwards, so it has
        // no result in that batch.
        log.AddNewBatchStatus("dev", out first)[0].ExecStatus = (int)ScriptExecStatus.ExecutionSuccess;
        AddScript(2, 2, "select 2");

        // With false the proxy adds a new batch, numbered one past the first, and links each row
        // to its result in the previous batch.
        StatusProxy proxy = new StatusProxy(log, "dev", false);
        Assert.Equal(first.BatchID + 1, proxy.CurrentBatch.BatchID);
        Assert.Equal(first.BatchID, proxy[0].PreviousExecStatusRow.BatchID);
        Assert.Equal(ScriptExecStatus.ExecutionSuccess, proxy[0].PrevExecStatus);
        Assert.Equal(ScriptExecStatus.NotExecuted, proxy[0].ExecStatus);
        Assert.Null(proxy[1].PreviousExecStatusRow);
    }

    [Fact]
    public void DisplayListShowsTheCurrentScriptsAgainstTheLastBatchAndAddsNothing()
    {
        ScriptItemsDS.ScriptItemsRow item = AddScript(1, 1, "select 1");
        ScriptStatusDS log = StatusLog();
        // With no batch yet, the display list still lists the one script.
        Assert.Single(new StatusProxy(log, "dev", true));
        ScriptStatusDS.ExecBatchesRow batch;
        log.AddNewBatchStatus("dev", out batch)[0].ExecStatus = (int)ScriptExecStatus.ExecutionError;
        // Script 1 gets version 2 after the batch; the display row shows version 2 with the
        // batch's error, while the previous row still records version 1.
        item.ActiveVersionID = versions.AddScriptVersionsRow(12, item, 2, "select 11", DateTime.Now, "ann").ScriptVersionID;
        AddScript(2, 2, "select 2");

        StatusProxy proxy = new StatusProxy(log, "dev", true);
        Assert.Equal(2, proxy.Count);
        Assert.Equal(ScriptExecStatus.ExecutionError, proxy[0].ExecStatus);
        Assert.Equal(2, proxy[0].ExecStatusRow.VersionNum);
        Assert.Equal(1, proxy[0].PreviousExecStatusRow.VersionNum);
        Assert.Null(proxy[1].PreviousExecStatusRow);
        // The log still holds only the batch's one row, so the display list added no batch.
        Assert.Equal(1, log.ScriptStatus.Count);
    }

    [Fact]
    public void BatchStatusProxyListsBatchesNewestFirst()
    {
        AddScript(1, 1, "select 1");
        ScriptStatusDS log = StatusLog();
        log.AddNewBatchStatus("dev", out _);
        log.AddNewBatchStatus("test", out _);
        // dev is added before test, so newest first lists test, then dev.
        Assert.Equal(new[] { "test", "dev" }, new BatchStatusProxy(log).Select(b => b.ConnectionName));
    }

    [Fact]
    public void ResetAllStatusesClearsTheList()
    {
        AddScript(1, 1, "select 1");
        StatusProxy proxy = new StatusProxy(StatusLog(), "dev", false);
        proxy[0].ExecStatus = ScriptExecStatus.ExecutionError;
        proxy[0].Persistence = ScriptPersistence.RolledBack;
        proxy[0].ErrorMessage = "failed";
        proxy[0].Duration = "12";

        // Every row goes back to NotExecuted, NotSaved, an empty message and zero duration;
        // Duration was set as the text "12" and is read back as a number through the row.
        proxy.ResetAllStatuses();
        Assert.Equal(ScriptExecStatus.NotExecuted, proxy[0].ExecStatus);
        Assert.Equal(ScriptPersistence.NotSaved, proxy[0].Persistence);
        Assert.Equal("", proxy[0].ErrorMessage);
        Assert.Equal(0, proxy[0].ExecStatusRow.Duration);
    }

    [Fact]
    public void ExecuteCommandRunsEachPieceSplitOnGo()
    {
        Directory.CreateDirectory(folder);
        using (SqliteConnection conn = Open(Path.Combine(folder, "go.db")))
        {
            Exception ex = new DBManager<SqliteConnection>(new RunParameters()).ExecuteCommand(conn.CreateCommand(),
                "create table t (x int)\nGO\ninsert into t values (1)\r\ngo\ninsert into t values (2)");
            Assert.Null(ex);
            Assert.Equal(2L, Count(conn));
        }
    }

    [Fact]
    public void ExecuteCommandReturnsTheDatabaseErrorAndRunsNoFurtherPiece()
    {
        Directory.CreateDirectory(folder);
        using (SqliteConnection conn = Open(Path.Combine(folder, "error.db")))
        {
            Exception ex = new DBManager<SqliteConnection>(new RunParameters()).ExecuteCommand(conn.CreateCommand(),
                "create table t (x int) GO insert into nowhere values (1) GO insert into t values (1)");
            // The database error is returned, not thrown.
            Assert.IsAssignableFrom<DbException>(ex);
            Assert.Equal(0L, Count(conn));
        }
    }

    [Fact]
    public void AScriptThatSucceedsInItsOwnTransactionIsCommitted()
    {
        AddScript(1, 1, "create table t (x int)");
        Directory.CreateDirectory(folder);
        RunParameters run = new RunParameters();
        run.ConnectionString = "Data Source=" + Path.Combine(folder, "run.db");
        run.StatusProxyList = new StatusProxy(StatusLog(), "dev", false);
        // With RollbackLastError set, the script runs in its own transaction; one that succeeds is
        // committed.
        run.RollbackLastError = true;

        string errorMsg;
        new DBManager<SqliteConnection>(run).RunScripts(out errorMsg);
        Assert.Equal(ScriptExecStatus.ExecutionSuccess, run.StatusProxyList[0].ExecStatus);
        Assert.Equal(ScriptPersistence.Commited, run.StatusProxyList[0].Persistence);
        using (SqliteConnection conn = Open(Path.Combine(folder, "run.db")))
        {
            // Counting succeeds only if t exists in run.db, so the create was committed; it has no
            // rows because the script inserts none.
            Assert.Equal(0L, Count(conn));
        }
    }

    [Fact]
    public void ConnectionThatCannotOpenIsReportedAndRecordedInTheBatch()
    {
        AddScript(1, 1, "select 1");
        RunParameters run = new RunParameters();
        // The folder named missing does not exist, so the database file cannot be created and
        // opening fails before any script runs.
        run.ConnectionString = "Data Source=" + Path.Combine(folder, "missing", "run.db");
        run.StatusProxyList = new StatusProxy(StatusLog(), "dev", false);

        string errorMsg;
        Assert.False(new DBManager<SqliteConnection>(run).RunScripts(out errorMsg));
        Assert.NotEqual("", errorMsg);
        // The failure is written onto the current batch with the same message, while the script
        // row stays NotExecuted.
        Assert.Equal((int)ScriptExecStatus.ExecutionError, run.StatusProxyList.CurrentBatch.ExecStatus);
        Assert.Equal(errorMsg, run.StatusProxyList.CurrentBatch.ErrorMessage);
        Assert.Equal(ScriptExecStatus.NotExecuted, run.StatusProxyList[0].ExecStatus);
    }
}
