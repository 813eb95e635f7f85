/*
 * Wraps the execution-batch rows of a ScriptStatusDS as a bindable, sortable list.
 * BatchStatusProxy builds one BatchStatusProxyItem per ExecBatches row, and each item exposes that
 * row's columns as read-only properties, turning stored integers into enums, descriptions, an icon
 * and duration text.
 */
using System;

using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.Collections;

namespace ObdeTra.DBSignOff.DataTools
{
    public class BatchStatusProxy : SortableBindingList<BatchStatusProxyItem>
    {
        public BatchStatusProxy(ScriptStatusDS execStatusDataSet)
        {
            this.AllowEdit = true;
            this.RaiseListChangedEvents = true;
            
            // Walks the rows from last to first, so the list holds batches in reverse of table
            // order; an empty table gives an empty list.
            for (int i = execStatusDataSet.ExecBatches.Count - 1; i >= 0; i--)
            {
                BatchStatusProxyItem item = new BatchStatusProxyItem(execStatusDataSet.ExecBatches[i], this);
                this.Add(item);
            }

        }
    }

    public class BatchStatusProxyItem
    {
        SortableBindingList<BatchStatusProxyItem> m_list;

        ScriptStatusDS.ExecBatchesRow m_batchStatusRow;

        #region Constructors
        public BatchStatusProxyItem(ScriptStatusDS.ExecBatchesRow batchStatusRow, SortableBindingList<BatchStatusProxyItem> list)
        {
            m_list = list;

            m_batchStatusRow = batchStatusRow;

        }
        #endregion
        /// <summary>
        /// Picks an icon from the batch status. RolledBack shows the skipped icon; DBManager gives
        /// a batch that status when it mixes successful and disabled scripts with no error.
        /// NotExecuted, ExecutionDisabled and any other value fall through to the blank icon.
        /// </summary>
        public System.Drawing.Bitmap StatusIcon
        {
            get
            {
                if (this.ExecStatus == ScriptExecStatus.ExecutionSuccess)
                {
                    return ResourceImages.SuccessIcon();
                }
                else if (this.ExecStatus == ScriptExecStatus.ExecutionError)
                {
                    return ResourceImages.ErrorIcon();
                }
                else if (this.ExecStatus == ScriptExecStatus.RolledBack)
                {
                    return ResourceImages.SkippedIcon();
                }

                return ResourceImages.BlankIcon();
            }
        }

        public ScriptStatusDS.ExecBatchesRow BatchStatusRow
        {
            get { return m_batchStatusRow; }
        }

        public int BatchID
        {
            get { return m_batchStatusRow.BatchID; }
        }

        public string ConnectionName
        {
            get { return m_batchStatusRow.ConnectionName; }
        }

        public DateTime ExecDate
        {
            get { return m_batchStatusRow.ExecDate; }
        }

        public string ErrorMessage
        {
            get { return m_batchStatusRow.ErrorMessage; }
        }

        public ScriptExecStatus ExecStatus
        {
            // Casts the stored integer with no range check, so an unknown value gives an unnamed
            // enum value, which StatusIcon shows as blank.
            get { return (ScriptExecStatus)m_batchStatusRow.ExecStatus; }
        }

        public string ExecStatusDesc
        {
            get { return EnumConverter.GetEnumDescription(this.ExecStatus); }
        }

        public ScriptPersistence Persistence
        {
            get { return (ScriptPersistence)m_batchStatusRow.Persistence; }
        }

        public string PersistenceDesc
        {
            get { return EnumConverter.GetEnumDescription(this.Persistence); }
        }

        public string Duration
        {
            // DBManager stores the batch's elapsed whole milliseconds here, so a run of 1.5
            // seconds reads as 1500.
            get { return m_batchStatusRow.Duration.ToString(); }
        }
    }
}
