/*
 * Keeps a run history for each connection for one project version. Each run is a batch row in
 * ExecBatches, and its results for each script sit in ScriptStatus, linked to the batch by
 * BatchID. New status rows are built from the script and version tables passed in, sorted by
 * RunOrder, and carry each script's active version text. AddNewBatchStatus stores a batch together
 * with its rows, while the display method builds the same rows without storing them. Data lives in
 * memory between LoadScriptStatusDataSet, which clears the set and rereads the file, and
 * SaveScriptStatusDataSet, which accepts the changes and writes the file.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    /// <summary>
    /// The client's run log of one project version, kept in its ExecLog\{0}-ExecStatus.xml: a
    /// batch per run on a connection, with a status row per script of the batch. The script tables
    /// given to the constructor are the version's scripts and their active versions.
    /// </summary>
    public class ScriptStatusDS : WarehouseDataSet
    {
        private ExecBatchesDataTable tableExecBatches;
        private ScriptStatusDataTable tableScriptStatus;
        /// <summary>
        /// Kept as given and read on every NewStatusRows call, so changes made to these tables
        /// later show up in the next batch built.
        /// </summary>
        private ScriptItemsDS.ScriptItemsDataTable scriptItems;
        private ScriptItemsDS.ScriptVersionsDataTable scriptVersions;

        public ScriptStatusDS(string fileName, ScriptItemsDS.ScriptItemsDataTable scriptItems, ScriptItemsDS.ScriptVersionsDataTable scriptVersions)
            : base("ScriptStatusDS", fileName)
        {
            this.scriptItems = scriptItems;
            this.scriptVersions = scriptVersions;
            this.tableExecBatches = new ExecBatchesDataTable();
            this.tableScriptStatus = new ScriptStatusDataTable();
            // Both tables must be in the set before the relation below is added, because that
            // relation names their columns. The relation also adds a foreign key, so a status row
            // can only be added while a batch with its BatchID is present.
            this.Tables.Add(this.tableExecBatches);
            this.Tables.Add(this.tableScriptStatus);
            // Deleting a batch deletes its status rows with it.
            this.Relations.Add("ExecBatches_ScriptStatus", this.tableExecBatches.Columns["BatchID"], this.tableScriptStatus.Columns["BatchID"]);
        }

        public ExecBatchesDataTable ExecBatches
        {
            get { return this.tableExecBatches; }
        }

        public ScriptStatusDataTable ScriptStatus
        {
            get { return this.tableScriptStatus; }
        }

        public void LoadScriptStatusDataSet()
        {
            // LoadFile clears both tables first, so rows added since the last save are lost. A
            // file that isn't there yet leaves the set empty.
            this.LoadFile();
        }

        public void SaveScriptStatusDataSet()
        {
            // SaveFile accepts all changes before writing. Rows deleted in memory are therefore
            // dropped from the file, and no row stays marked as added or modified.
            this.SaveFile();
        }

        /// <summary>
        /// The status rows of the connection's last batch; none when it has no batch.
        /// </summary>
        public ScriptStatusRow[] GetLastBatchStatusTable(string connectionName)
        {
            ExecBatchesRow batch = this.FindLastBatch(connectionName);
            // Returns an empty array rather than null when the connection has never run, so
            // callers can loop over the result without a check.
            return batch == null ? new ScriptStatusRow[0] : batch.GetScriptStatusRows();
        }

        /// <summary>
        /// The version's scripts as a new batch would run them now (current run order and active
        /// version), to be shown against the connection's last batch. The rows are not kept in the
        /// set.
        /// </summary>
        public ScriptStatusRow[] GetLastBatchStatusTableForDisplay(string connectionName)
        {
            ExecBatchesRow batch = this.FindLastBatch(connectionName);
            // When the connection has no batch, the rows carry BatchID 0. In either case they are
            // never added to the table, so changing them leaves the stored batches untouched.
            return this.NewStatusRows(batch == null ? 0 : batch.BatchID);
        }

        /// <summary>
        /// Adds a batch for the connection, numbered after the highest one, with a status row per
        /// script that has an active version, in run order.
        /// </summary>
        public ScriptStatusRow[] AddNewBatchStatus(string connectionName, out ExecBatchesRow batch)
        {
            // Starts at 1 and moves past the highest live BatchID of any connection, so all
            // connections share one number sequence. With batches 1 and 3 stored, the new one is
            // 4; an empty table gives 1.
            int batchID = 1;
            foreach (ExecBatchesRow row in this.tableExecBatches)
            {
                // Deleted rows are skipped because reading BatchID from a deleted row would throw.
                if (row.RowState != DataRowState.Deleted && row.BatchID >= batchID)
                {
                    batchID = row.BatchID + 1;
                }
            }
            batch = (ExecBatchesRow)this.tableExecBatches.NewRow();
            batch.BatchID = batchID;
            batch.ConnectionName = connectionName;
            // Local time of the machine running this code.
            batch.ExecDate = DateTime.Now;
            // The batch goes in before its status rows, because the relation's foreign key rejects
            // a status row whose BatchID has no parent batch.
            this.tableExecBatches.Rows.Add(batch);
            ScriptStatusRow[] rows = this.NewStatusRows(batchID);
            foreach (ScriptStatusRow row in rows)
            {
                this.tableScriptStatus.Rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Scans from the last row backward, so "last" means latest by position in the table (file
        /// order after a load), not the highest BatchID or the newest ExecDate. Deleted rows are
        /// passed over. The name comparison is exact and case-sensitive, and null comes back when
        /// nothing matches.
        /// </summary>
        private ExecBatchesRow FindLastBatch(string connectionName)
        {
            for (int i = this.tableExecBatches.Count - 1; i >= 0; i--)
            {
                ExecBatchesRow row = this.tableExecBatches[i];
                if (row.RowState != DataRowState.Deleted && row.ConnectionName == connectionName)
                {
                    return row;
                }
            }
            return null;
        }

        private ScriptStatusRow[] NewStatusRows(int batchID)
        {
            List<ScriptStatusRow> rows = new List<ScriptStatusRow>();
            // The empty filter selects every current script row, and the sort string orders them
            // by RunOrder ascending.
            foreach (ScriptItemsDS.ScriptItemsRow item in this.scriptItems.Select(string.Empty, "RunOrder ASC"))
            {
                ScriptItemsDS.ScriptVersionsRow version = this.scriptVersions.FindByScriptVersionID(item.ActiveVersionID);
                // A script whose active version isn't found is skipped, so a batch lists only
                // scripts that have an active version.
                if (version != null)
                {
                    // NewRow only creates the row; it stays detached until a caller adds it to
                    // Rows. The ItemArray that follows is positional and must match the twelve
                    // columns of ScriptStatusDataTable in their declared order.
                    ScriptStatusRow row = (ScriptStatusRow)this.tableScriptStatus.NewRow();
                    // A null keeps the column's default: not run, not saved, no error, no time.
                    row.ItemArray = new object[] { batchID, item.ScriptID, item.ScriptName, version.ScriptText, item.IsDisabled, null, null, null, null, item.RunOrder, version.ScriptVersionID, version.VersionNum };
                    rows.Add(row);
                }
            }
            return rows.ToArray();
        }

        /// <summary>
        /// One row per run. The run-wide outcome columns start at their defaults until set, while
        /// BatchID, ConnectionName and ExecDate have no default and must be filled before their
        /// getters can read them.
        /// </summary>
        public class ExecBatchesDataTable : WarehouseTable<ExecBatchesRow>
        {
            public ExecBatchesDataTable()
                : base("ExecBatches")
            {
                this.AddColumn("BatchID", typeof(int));
                this.AddColumn("ConnectionName", typeof(string));
                this.AddColumn("ExecDate", typeof(DateTime));
                this.AddColumn("ExecStatus", typeof(int)).DefaultValue = (int)ScriptExecStatus.NotExecuted;
                this.AddColumn("Persistence", typeof(int)).DefaultValue = (int)ScriptPersistence.NotSaved;
                this.AddColumn("ErrorMessage", typeof(string)).DefaultValue = string.Empty;
                this.AddColumn("Duration", typeof(int)).DefaultValue = 0;
                // BatchID alone is the key, so two batches can't share an ID even when they belong
                // to different connections.
                this.SetPrimaryKey("BatchID");
            }

            public ExecBatchesRow FindByBatchID(int batchID)
            {
                // Returns null when no batch has that ID.
                return this.FindByKey(batchID);
            }
        }

        public class ExecBatchesRow : DataRow
        {
            /// <summary>
            /// Created by WarehouseTable's NewRowFromBuilder, which finds this non-public
            /// constructor by reflection.
            /// </summary>
            internal ExecBatchesRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int BatchID
            {
                // Each getter casts the stored value directly, so reading a column that still
                // holds DBNull throws InvalidCastException.
                get { return (int)this["BatchID"]; }
                set { this["BatchID"] = value; }
            }

            public string ConnectionName
            {
                get { return (string)this["ConnectionName"]; }
                set { this["ConnectionName"] = value; }
            }

            public DateTime ExecDate
            {
                get { return (DateTime)this["ExecDate"]; }
                set { this["ExecDate"] = value; }
            }

            public int ExecStatus
            {
                get { return (int)this["ExecStatus"]; }
                set { this["ExecStatus"] = value; }
            }

            public int Persistence
            {
                get { return (int)this["Persistence"]; }
                set { this["Persistence"] = value; }
            }

            public string ErrorMessage
            {
                get { return (string)this["ErrorMessage"]; }
                set { this["ErrorMessage"] = value; }
            }

            public int Duration
            {
                get { return (int)this["Duration"]; }
                set { this["Duration"] = value; }
            }

            public ScriptStatusRow[] GetScriptStatusRows()
            {
                // The cast relies on the child table's GetRowType returning ScriptStatusRow, which
                // makes the returned array of that type. The rows are those whose BatchID matches
                // this batch.
                return (ScriptStatusRow[])this.GetChildRows("ExecBatches_ScriptStatus");
            }
        }

        /// <summary>
        /// One row per script per batch. The key (BatchID, ScriptID) lets a script appear only once
        /// in a batch. RunOrder, ScriptVersionID and VersionNum have no default and are filled by
        /// NewStatusRows.
        /// </summary>
        public class ScriptStatusDataTable : WarehouseTable<ScriptStatusRow>
        {
            public ScriptStatusDataTable()
                : base("ScriptStatus")
            {
                this.AddColumn("BatchID", typeof(int));
                this.AddColumn("ScriptID", typeof(int));
                this.AddColumn("ScriptName", typeof(string));
                this.AddColumn("ScriptText", typeof(string));
                this.AddColumn("IsDisabled", typeof(bool)).DefaultValue = false;
                this.AddColumn("ExecStatus", typeof(int)).DefaultValue = (int)ScriptExecStatus.NotExecuted;
                this.AddColumn("Persistence", typeof(int)).DefaultValue = (int)ScriptPersistence.NotSaved;
                this.AddColumn("ErrorMessage", typeof(string)).DefaultValue = string.Empty;
                this.AddColumn("Duration", typeof(int)).DefaultValue = 0;
                this.AddColumn("RunOrder", typeof(int));
                this.AddColumn("ScriptVersionID", typeof(int));
                this.AddColumn("VersionNum", typeof(int));
                this.SetPrimaryKey("BatchID", "ScriptID");
            }

            /// <summary>
            /// The status rows of the batch, in run order.
            /// </summary>
            public ScriptStatusRow[] FindByBatchID(int batchID)
            {
                // FindAll passes over deleted rows and tests the rest against the batchID captured
                // by the delegate.
                return this.FindAll(delegate(ScriptStatusRow row) { return row.BatchID == batchID; });
            }
        }

        /// <summary>
        /// The identity and script columns have no setters here and are filled only through the
        /// positional ItemArray in NewStatusRows. IsDisabled and the outcome columns can be written
        /// by callers.
        /// </summary>
        public class ScriptStatusRow : DataRow
        {
            internal ScriptStatusRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int BatchID
            {
                get { return (int)this["BatchID"]; }
            }

            public int ScriptID
            {
                get { return (int)this["ScriptID"]; }
            }

            public string ScriptName
            {
                get { return (string)this["ScriptName"]; }
            }

            public string ScriptText
            {
                get { return (string)this["ScriptText"]; }
            }

            public bool IsDisabled
            {
                get { return (bool)this["IsDisabled"]; }
                // This value is a copy taken from the script when the row was built, so changing
                // it doesn't touch the script table.
                set { this["IsDisabled"] = value; }
            }

            public int ExecStatus
            {
                get { return (int)this["ExecStatus"]; }
                set { this["ExecStatus"] = value; }
            }

            public int Persistence
            {
                get { return (int)this["Persistence"]; }
                set { this["Persistence"] = value; }
            }

            public string ErrorMessage
            {
                get { return (string)this["ErrorMessage"]; }
                set { this["ErrorMessage"] = value; }
            }

            public int Duration
            {
                get { return (int)this["Duration"]; }
                set { this["Duration"] = value; }
            }

            public int RunOrder
            {
                get { return (int)this["RunOrder"]; }
            }

            public int ScriptVersionID
            {
                get { return (int)this["ScriptVersionID"]; }
            }

            public int VersionNum
            {
                get { return (int)this["VersionNum"]; }
            }
        }
    }
}
