/*
 * Builds the bindable list of per-script status items for one connection and works out the icons
 * and texts that show each script's status. The main constructor either loads the last batch's
 * rows for display or creates a new batch. It pairs each row with the same script's row from the
 * last batch and makes one StatusProxyItem per row. DBManager calls ResetAllStatuses before a run,
 * reads CurrentBatch and the row array during it, and calls GetStatusImages after each script,
 * carrying a running status and change markers from one script to the next.
 */
using System;
using System.Drawing;
using System.Data.Common;

using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.Collections;

namespace ObdeTra.DBSignOff.DataTools
{
    public class StatusProxy : SortableBindingList<StatusProxyItem>
    {
        ScriptStatusDS.ScriptStatusRow[] m_rows;

        ScriptStatusDS.ScriptStatusRow[] m_prevRows;

        /// <summary>
        /// Set only when the constructor creates a new batch; it stays null when showing the
        /// previous batch or when built from a row array.
        /// </summary>
        ScriptStatusDS.ExecBatchesRow m_currentBatch;

        public StatusProxy(ScriptStatusDS execStatusDataSet, string connectionName, bool showPrevious)
        {
            // Rows of the last batch, used only to find each script's previous result.
            m_prevRows = execStatusDataSet.GetLastBatchStatusTable(connectionName);

            if (showPrevious)
            {
                m_rows = execStatusDataSet.GetLastBatchStatusTableForDisplay(connectionName);
            }
            else
            {
                m_rows = execStatusDataSet.AddNewBatchStatus(connectionName, out m_currentBatch);
            }
     
            this.AllowEdit = true;
            this.RaiseListChangedEvents = true;

            // Pairs each row with the first last-batch row that has the same ScriptID, or with
            // null if the script was absent. The scan is nested, so its cost grows with the
            // product of both row counts.
            foreach (ScriptStatusDS.ScriptStatusRow row in m_rows)
            {
                ScriptStatusDS.ScriptStatusRow prevRow = null;

                foreach (ScriptStatusDS.ScriptStatusRow lastBatchRow in m_prevRows)
                {
                    if (row.ScriptID == lastBatchRow.ScriptID)
                    {
                        prevRow = lastBatchRow;
                        break;
                    }
                }

                // The previous row is passed in both modes, but the flag is true only when showing
                // previous results and a match exists.
                StatusProxyItem item = new StatusProxyItem(row, prevRow, showPrevious && prevRow != null, this);

                // Each script starts checked unless its item reports it disabled.
                item.Execute = !item.IsDisabled;

                this.Add(item);        
            }
        }

        public StatusProxy(ScriptStatusDS.ScriptStatusRow[] execStatusRows)
        {
            this.AllowEdit = true;
            this.RaiseListChangedEvents = true;

            foreach (ScriptStatusDS.ScriptStatusRow row in execStatusRows)
            {
                // Each row serves as its own previous row, and no batch is created.
                StatusProxyItem item = new StatusProxyItem(row, row, false, this);

                item.Execute = !item.IsDisabled;

                this.Add(item);
            }
        }

        public ScriptStatusDS.ExecBatchesRow CurrentBatch
        {
            get { return m_currentBatch; }
        }

        public ScriptStatusDS.ScriptStatusRow[] ScriptStatusDataTable
        {
            get { return m_rows; }
        }

        /// <summary>
        /// Ranks statuses for the running display status: ExecutionSuccess 1, ExecutionDisabled 2,
        /// ExecutionError 3, and others, including RolledBack, 0. Unlike DBManager's ranking,
        /// disabled here outranks success.
        /// </summary>
        static int valueForExecStatus(ScriptExecStatus status)
        {
            switch (status)
            {
                case ScriptExecStatus.ExecutionSuccess:
                    return 1;
                case ScriptExecStatus.ExecutionDisabled:
                    return 2;

                case ScriptExecStatus.ExecutionError:
                    return 3;

            }

            return 0;
        }

        public void ResetAllStatuses()
        {
            foreach (StatusProxyItem item in this)
            {
                item.ExecStatus = ScriptExecStatus.NotExecuted;
                item.Persistence = ScriptPersistence.NotSaved;
                item.ErrorMessage = String.Empty;
                item.Duration = String.Empty;
            }
        }

        /// <summary>
        /// Works out one script's icons and texts. The caller carries accumExecStatus and the two
        /// changed-script IDs from script to script, so the previous-column icon reflects every
        /// script seen so far.
        /// </summary>
        public static void GetStatusImages(int scriptID,
            ScriptExecStatus execStatus, ref ScriptExecStatus accumExecStatus, int runOrder, int prevRunOrder,
            int scriptVersionID, int prevScriptVersionID, int activeVerNum, int execVerNum,
            ref int versionChangedScriptID, ref int runOrderChangedScriptID, out Bitmap curIcon, out Bitmap prevIcon,
            out string activeExecVerDesc, out string execStatusDesc)
        {
            curIcon = ResourceImages.BlankIcon();
            prevIcon = ResourceImages.BlankIcon();

            if (execStatus == ScriptExecStatus.ExecutionSuccess)
            {
                curIcon = ResourceImages.SuccessIcon();

                // A success whose version ID or run order differs from the previous one shows the
                // changed icon and records this script's ID in the matching marker.
                if (scriptVersionID != prevScriptVersionID)
                {
                    curIcon = ResourceImages.ChangedIcon();
                    versionChangedScriptID = scriptID;
                }

                if (runOrder != prevRunOrder)
                {
                    curIcon = ResourceImages.ChangedIcon();
                    runOrderChangedScriptID = scriptID;
                }
            }
            else if (execStatus == ScriptExecStatus.ExecutionError)
            {
                curIcon = ResourceImages.ErrorIcon();
            }
            else if (execStatus == ScriptExecStatus.ExecutionDisabled)
            {
                curIcon = ResourceImages.BlankIcon();
            }

            // Example: after a success (1), a disabled script (2) raises the running status to
            // ExecutionDisabled, and a later success leaves it there.
            if (valueForExecStatus(accumExecStatus) < valueForExecStatus(execStatus))
            {
                accumExecStatus = execStatus;
            }

            // Compares by the enum's numeric order, not the ranking above: once a change is
            // recorded, the changed icon shows until the running status reaches ExecutionError.
            // With no change recorded, a status matching none of the branches keeps the blank
            // icon.
            if ((versionChangedScriptID != 0 || runOrderChangedScriptID!=0) && accumExecStatus < ScriptExecStatus.ExecutionError)
            {
                prevIcon = ResourceImages.ChangedIcon();
            }
            else
                if (accumExecStatus == ScriptExecStatus.ExecutionSuccess)
                {
                    prevIcon = ResourceImages.SuccessIcon();
                }
                else
                    if (accumExecStatus == ScriptExecStatus.ExecutionError)
                    {
                        prevIcon = ResourceImages.ErrorIcon();
                    }
                    else
                        if (accumExecStatus == ScriptExecStatus.ExecutionDisabled)
                        {
                            prevIcon = ResourceImages.BlankIcon();
                        }

            // Example: active version 3 with an unexecuted script gives "3 / None"; 0 on either
            // side shows as None.
            activeExecVerDesc = string.Format("{0} / {1}",
                activeVerNum == 0 ? "None" : activeVerNum.ToString(),
                execVerNum == 0 ? "None" : execVerNum.ToString());

            // A suffix appears only for the script currently recorded in a marker, so later
            // scripts in the same pass don't inherit it.
            execStatusDesc =EnumConverter.GetEnumDescription(execStatus) + (versionChangedScriptID == scriptID? " (version changed)" : string.Empty)
                + (runOrderChangedScriptID == scriptID? " (order changed)": string.Empty);
        }
    }
}
