/*
 * Runs a list of SQL scripts over one connection and records the outcome of each script and of the
 * batch. RunScripts walks the StatusProxyList from RunParameters in order and sends each enabled
 * script through ExecuteCommand. Depending on the rollback settings, it wraps each script in its
 * own transaction or the whole batch in one. Script and batch statuses are merged through
 * resultExecStatus, persistence is tracked alongside, and both are written to the proxy items and
 * the current batch row. Another thread can pause, resume or abort the run; the public methods
 * share the pause and abort flags and a wait handle with the running loop.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Text.RegularExpressions;

using ObdeTra.DBSignOff.ScriptWarehouse;

namespace ObdeTra.DBSignOff.DataTools
{
    public class DBManager<TConnection> where TConnection : IDbConnection, new()
    {
        event EventHandler m_executionPausedEvent;

        /// <summary>
        /// Add and remove lock on this instance. The event is raised on the thread running
        /// RunScripts, just before that thread blocks to wait for a resume.
        /// </summary>
        public event EventHandler ExecutionPaused
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_executionPausedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_executionPausedEvent -= value; }
        }

        event EventHandler m_scriptFinishedEvent;

        /// <summary>
        /// Raised on the running thread after each script, whether it ran or was skipped, with the
        /// StatusProxyItem as sender and null event arguments.
        /// </summary>
        public event EventHandler ScriptFinished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_scriptFinishedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_scriptFinishedEvent -= value; }
        }

        /// <summary>
        /// Batch-wide status merged from each script through resultExecStatus; it is reset to
        /// NotExecuted at the start of each run.
        /// </summary>
        ScriptExecStatus m_batchExecStatus;

        ScriptPersistence batchPersistence()
        {
            return m_batchPersistence;
        }

        /// <summary>
        /// Batch-wide persistence: it moves from NotSaved to NotCommited when a script runs, then
        /// to Commited or RolledBack as transactions finish.
        /// </summary>
        ScriptPersistence m_batchPersistence;

        /// <summary>
        /// Auto-reset and created unsignaled, so each Set releases at most one WaitOne in
        /// RunScripts.
        /// </summary>
        EventWaitHandle m_eventWaitHandle;

        bool m_isPausedExecution;

        bool m_isAbortExecution;

        public bool IsAbortExecution
        {
            get { return m_isAbortExecution; }
        }

        public bool IsPausedExecution
        {
            get { return m_isPausedExecution; }
        }

        /// <summary>
        /// Takes effect only between scripts: the loop checks the flag after each script finishes,
        /// so the script in progress completes first.
        /// </summary>
        public void PauseExecution()
        {
            // Clears a resume that no wait took, so this pause waits.
            m_eventWaitHandle.Reset();

            this.m_isPausedExecution = true;
        }

        public void ResumeExecution()
        {
            this.m_isPausedExecution = false;

            // The AutoReset handle releases one wait. If resumed before the run reaches its wait,
            // the handle stays signaled until the next pause clears it.
            m_eventWaitHandle.Set();
        }

        /// <summary>
        /// Clears the pause and signals the handle. A loop blocked in WaitOne then wakes, sees the
        /// abort flag and marks each remaining script disabled.
        /// </summary>
        public void AbortExecution()
        {
            this.m_isPausedExecution = false;

            this.m_isAbortExecution = true;

            m_eventWaitHandle.Set();

        }

        RunParameters m_runParams;

        public ScriptExecStatus BatchExecStatus
        {
            get { return m_batchExecStatus; }
        }

        /// <summary>
        /// The command used by the current or last run; RunScripts replaces it at the start of each
        /// call.
        /// </summary>
        public DbCommand CurrentCommand
        {
            get { return m_sqlCmd; }
        }

        DbCommand m_sqlCmd;

        /// <summary>
        /// Ranks statuses for merging: NotExecuted and any unlisted value 0, ExecutionDisabled 1,
        /// ExecutionSuccess 2, RolledBack 3, ExecutionError 4.
        /// </summary>
        int valueForExecStatus(ScriptExecStatus status)
        {
            switch (status)
            {
                case ScriptExecStatus.ExecutionDisabled:
                    return 1;

                case ScriptExecStatus.ExecutionSuccess:
                    return 2;

                case ScriptExecStatus.RolledBack:
                    return 3;
                    
                case ScriptExecStatus.ExecutionError:
                    return 4;
            }

            return 0;
        }

        /// <summary>
        /// Keeps the higher-ranked status, except that mixing success with disabled gives
        /// RolledBack. Example: Success then Disabled ranks 2 over 1 and would stay Success, but
        /// the rule below turns it into RolledBack. A later Success keeps RolledBack because 3
        /// beats 2, and an Error wins at rank 4.
        /// </summary>
        ScriptExecStatus resultExecStatus(ScriptExecStatus accum, ScriptExecStatus newStatus)
        {
            ScriptExecStatus result = accum;

            if (this.valueForExecStatus(accum) < this.valueForExecStatus(newStatus))
            {
                result = newStatus;
            }

            if (accum == ScriptExecStatus.ExecutionSuccess)
            {
                if (newStatus == ScriptExecStatus.ExecutionDisabled)
                {
                    result = ScriptExecStatus.RolledBack;
                }
            }
            else if (accum == ScriptExecStatus.ExecutionDisabled)
            {
                if (newStatus == ScriptExecStatus.ExecutionSuccess)
                {
                    result = ScriptExecStatus.RolledBack;
                }
            }

            return result;
        }

        /// <summary>
        /// Only stores the parameters and creates the wait handle; no connection is opened until
        /// RunScripts.
        /// </summary>
        public DBManager(RunParameters runParams)
        {
            m_runParams = runParams;

            m_eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        }

        /// <summary>
        /// Returns false with errorMsg set when opening the connection, starting or ending a
        /// transaction, or other work outside script execution throws. Errors inside a script are
        /// returned by ExecuteCommand and leave the result true. Both paths end by writing status,
        /// persistence and message to CurrentBatch.
        /// </summary>
        public bool RunScripts(out string errorMsg)
        {

            bool retVal = true;

            // A batch-wide transaction opens when either global rollback flag is set; the flags
            // then decide at the end whether it is committed or rolled back.
            bool tryGlobalTransaction = m_runParams.GlobalRollBackOnSuccess | m_runParams.GlobalRollBackOnError;

            bool globalRollBack;

            bool haltExecution = false;

            errorMsg = string.Empty;

            this.m_batchExecStatus = ScriptExecStatus.NotExecuted;

            this.m_batchPersistence = ScriptPersistence.NotSaved;

            // Clears results from an earlier run so skipped scripts don't show stale values.
            m_runParams.StatusProxyList.ResetAllStatuses();

            // Running status passed to GetStatusImages from script to script; it is separate from
            // m_batchExecStatus and uses StatusProxy's own ranking.
            ScriptExecStatus accumExecStatus = ScriptExecStatus.NotExecuted;

            // Hold the last script whose version or run order was flagged as changed; 0 means none
            // yet.
            int versionChangedScriptID = 0;

            int runOrderChangedScriptID = 0;

            using (TConnection sqlConn = new TConnection())
            {
                try
                {
                    // One command serves every script, so its Transaction property decides which
                    // transaction each statement joins.
                    this.m_sqlCmd = (DbCommand)sqlConn.CreateCommand();

                    sqlConn.ConnectionString = m_runParams.ConnectionString;
                   
                    sqlConn.Open();

                    DbTransaction globalTransaction = null;
 
                    if (tryGlobalTransaction)
                        globalTransaction = (DbTransaction)sqlConn.BeginTransaction(IsolationLevel.Serializable);

                    try
                    {
                        bool execErrorOccurred = false;

                        if (tryGlobalTransaction)
                            m_sqlCmd.Transaction = globalTransaction;

                        DateTime execStartTime = DateTime.Now;

                        // The loop visits every item in list order; after a halt or abort, the
                        // remaining scripts are still visited and marked disabled.
                        foreach (StatusProxyItem item in m_runParams.StatusProxyList)
                        {

                            bool scriptExecuted;

                            // A script is skipped when unchecked, after a halting error, or after
                            // AbortExecution; a skipped script still feeds ExecutionDisabled into
                            // the batch status.
                            if (!item.Execute || haltExecution || m_isAbortExecution)
                            {
                                scriptExecuted = false;

                                item.ExecStatus = ScriptExecStatus.ExecutionDisabled;

                                this.m_batchExecStatus = resultExecStatus(this.m_batchExecStatus, ScriptExecStatus.ExecutionDisabled);
                            }
                            else
                            {
                                scriptExecuted = true;

                                DbTransaction localTransaction = null;

                                // A connection holds one transaction at a time: with a global
                                // transaction open, no script transaction is opened.
                                if (m_runParams.RollbackLastError && globalTransaction == null)
                                    localTransaction = (DbTransaction)sqlConn.BeginTransaction(IsolationLevel.Serializable);

                                try
                                {
                                    if (localTransaction != null)
                                        m_sqlCmd.Transaction = localTransaction;

                                    DateTime scriptExecStartTime = DateTime.Now;

                                    Exception ex = this.ExecuteCommand(m_sqlCmd, item.ScriptText);

                                    TimeSpan scriptDuration = DateTime.Now - scriptExecStartTime;

                                    // Whole milliseconds as text, e.g. 250 for a quarter second.
                                    item.Duration = ((long)scriptDuration.TotalMilliseconds).ToString();

                                    // Set to NotCommited before the outcome is known. A local
                                    // commit or rollback below replaces it; under a global
                                    // transaction it stays until the final step.
                                    item.Persistence = ScriptPersistence.NotCommited;

                                    this.m_batchPersistence = ScriptPersistence.NotCommited;

                                    if (ex == null)
                                    {
                                        item.ExecStatus = ScriptExecStatus.ExecutionSuccess;

                                        this.m_batchExecStatus = resultExecStatus(this.m_batchExecStatus, ScriptExecStatus.ExecutionSuccess);

                                        item.ErrorMessage = String.Empty;
                                        // Commits only this script. With a global transaction open,
                                        // the final global step decides instead.
                                        if (localTransaction != null)
                                        {
                                            m_sqlCmd.Transaction.Commit();

                                            item.Persistence = ScriptPersistence.Commited;

                                            this.m_batchPersistence = ScriptPersistence.Commited;
                                        }
                                    }
                                    else
                                        if (ex is DbException)
                                        {
                                            item.ExecStatus = ScriptExecStatus.ExecutionError;

                                            this.m_batchExecStatus = resultExecStatus(this.m_batchExecStatus, ScriptExecStatus.ExecutionError);

                                            item.ErrorMessage = ex.Message;

                                            if (localTransaction != null)
                                            {
                                                m_sqlCmd.Transaction.Rollback();

                                                item.Persistence = ScriptPersistence.RolledBack;

                                                // Batch persistence becomes RolledBack only while
                                                // nothing has been committed; once a script commits,
                                                // the batch stays Commited.
                                                if (this.m_batchPersistence == ScriptPersistence.NotCommited)
                                                    this.m_batchPersistence = ScriptPersistence.RolledBack;
                                            }

                                            // Recorded so the final global step can choose between
                                            // the on-error and on-success rollback setting.
                                            execErrorOccurred = true;

                                            // SQL errors halt the run only when StopOnError is
                                            // set; other exception types, handled below, always
                                            // halt it.
                                            if (m_runParams.StopOnError)
                                                haltExecution = true;
                                        }
                                        else
                                        {
                                            if (localTransaction != null)
                                            {
                                                m_sqlCmd.Transaction.Rollback();

                                                item.Persistence = ScriptPersistence.RolledBack;

                                                if (this.m_batchPersistence == ScriptPersistence.NotCommited)
                                                    this.m_batchPersistence = ScriptPersistence.RolledBack;
                                            }

                                            execErrorOccurred = true;

                                            haltExecution = true;
                                        }
                                }
                                finally
                                {
                                    // Disposed even if commit or rollback throws; that exception
                                    // then leaves the loop for the outer catch.
                                    if (localTransaction != null)
                                        localTransaction.Dispose();
                                }
                            }

                            Bitmap curIcon;
                            Bitmap prevIcon;
                            string activeExecVerDesc;
                            string execStatusDesc;

                            // Passes each row's own run order and version as both current and
                            // previous, so no change marker is raised during a run. A skipped
                            // script passes 0 as its executed version, which shows as None.
                            StatusProxy.GetStatusImages(item.ScriptID, EnumConverter.Int32ToEnum<ScriptExecStatus>(item.ExecStatusRow.ExecStatus),
                                ref accumExecStatus, item.ExecStatusRow.RunOrder, item.ExecStatusRow.RunOrder,
                                item.ExecStatusRow.ScriptVersionID, item.ExecStatusRow.ScriptVersionID,
                                item.ExecStatusRow.VersionNum, scriptExecuted ? item.ExecStatusRow.VersionNum : 0,
                                ref versionChangedScriptID, ref runOrderChangedScriptID,
                                out curIcon, out prevIcon, out activeExecVerDesc, out execStatusDesc);



                            item.CurIcon = curIcon;
                            item.PrevIcon = prevIcon;
                            item.ActiveExecVerDesc = activeExecVerDesc;
                            item.ExecStatusDesc = execStatusDesc;


                            // Raised after the item's fields are set, so handlers see this
                            // script's final status.
                            if (this.m_scriptFinishedEvent != null)
                                this.m_scriptFinishedEvent(item, null);

                            if (m_isPausedExecution)
                            {
                                if (this.m_executionPausedEvent != null)
                                    this.m_executionPausedEvent(this, null);

                                // Blocks the running thread until ResumeExecution or
                                // AbortExecution signals the handle.
                                m_eventWaitHandle.WaitOne();
                            }

                        }

                        if (tryGlobalTransaction)
                        {

                            // Rebuilt from NotSaved because the global commit or rollback below
                            // decides the outcome for every script that ran.
                            this.m_batchPersistence =  ScriptPersistence.NotSaved;

                            if (execErrorOccurred)
                            {
                                // Example: with only GlobalRollBackOnError set, a batch with an
                                // error is rolled back while a clean batch is committed.
                                globalRollBack = m_runParams.GlobalRollBackOnError;
                            }
                            else
                            {
                                globalRollBack = m_runParams.GlobalRollBackOnSuccess;
                            }

                            if (globalRollBack)
                            {
                                m_sqlCmd.Transaction.Rollback();

                                foreach (ScriptStatusDS.ScriptStatusRow row in m_runParams.StatusProxyList.ScriptStatusDataTable)
                                {
                                    // Each script that is not disabled, including one that failed,
                                    // is marked with the global outcome.
                                    if (row.ExecStatus != (int)ScriptExecStatus.ExecutionDisabled)
                                    {
                                        row.Persistence = (int)ScriptPersistence.RolledBack;
                                        if (this.m_batchPersistence== ScriptPersistence.NotSaved)
                                            this.m_batchPersistence= ScriptPersistence.RolledBack;
                                    }
                                }
                            }
                            else
                            {
                                m_sqlCmd.Transaction.Commit();

                                foreach (ScriptStatusDS.ScriptStatusRow row in m_runParams.StatusProxyList.ScriptStatusDataTable)
                                {
                                    if (row.ExecStatus != (int)ScriptExecStatus.ExecutionDisabled)
                                    {
                                        row.Persistence = (int)ScriptPersistence.Commited;
                                        this.m_batchPersistence= ScriptPersistence.Commited;
                                    }                                       
                                }
                            }
                        }

                        TimeSpan batchDuration = DateTime.Now - execStartTime;

                        // Elapsed whole milliseconds for the whole loop, including time spent
                        // paused.
                        m_runParams.StatusProxyList.CurrentBatch.Duration = (int)batchDuration.TotalMilliseconds;            
                    }
                    finally
                    {
                        if (globalTransaction!= null)
                            globalTransaction.Dispose();
                    } 

               
                }
                catch (Exception ex)
                {
                    // An exception here replaces the merged status with ExecutionError; the using
                    // block still disposes the connection.
                    this.m_batchExecStatus = ScriptExecStatus.ExecutionError;

                    errorMsg = ex.Message;

                    retVal = false;
                 }
              }

            // Runs after both success and failure, so the batch row gets the last status,
            // persistence and message.
            m_runParams.StatusProxyList.CurrentBatch.ExecStatus = (int)this.m_batchExecStatus;

            m_runParams.StatusProxyList.CurrentBatch.Persistence = (int)this.m_batchPersistence;

            m_runParams.StatusProxyList.CurrentBatch.ErrorMessage = errorMsg;

            return retVal;

        }

        /// <summary>
        /// Runs a script as separate statements split at GO and returns the first exception instead
        /// of throwing, or null on success. Statements before the failing one have already run in
        /// the command's transaction, if there is one.
        /// </summary>
        public Exception ExecuteCommand(DbCommand cmd, string script)
        {
            try
            {

                // Splits at GO in any letter case with whitespace on both sides; a GO at the very
                // start or end, with nothing before or after it, is not a separator. Example:
                // "A\nGO\nB" gives "A" and "B".
                Regex rx = new Regex(@"\s+GO\s+", RegexOptions.Multiline | RegexOptions.IgnoreCase);

                string[] sqlStrs = rx.Split(script);

                foreach (string sqlStr in sqlStrs)
                {
                    // Empty pieces are skipped; pieces holding only whitespace are still sent.
                    if (sqlStr.Length > 0)
                    {
                        cmd.CommandText = sqlStr;
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
            }

    }
}
