using System;
using System.ComponentModel;
using System.Drawing;
using ObdeTra.DBSignOff.Collections;
using ObdeTra.DBSignOff.ScriptWarehouse;

namespace ObdeTra.DBSignOff.DataTools
{
    /// <summary>
    /// Wraps one script's status rows for a bound list. Reads and writes go to the row chosen at
    /// construction, so edits made while showing the previous run change that row, not the current
    /// one.
    /// </summary>
    public class StatusProxyItem
    {
        private ScriptStatusDS.ScriptStatusRow curStatusRow;
        private ScriptStatusDS.ScriptStatusRow execStatusRow;
        private ScriptStatusDS.ScriptStatusRow prevExecStatusRow;
        private SortableBindingList<StatusProxyItem> list;
        private bool execute = false;
        private Bitmap curIcon;
        private Bitmap prevIcon;
        private string activeExecVerDesc;
        private string execStatusDesc;
        private ScriptExecStatus accumExecStatus;

        public StatusProxyItem(ScriptStatusDS.ScriptStatusRow execStatusRow,
                            ScriptStatusDS.ScriptStatusRow prevExecStatusRow,
                            bool displayPrevious,
                            SortableBindingList<StatusProxyItem> list)
        {
            this.list = list;
            this.execStatusRow = execStatusRow;
            this.prevExecStatusRow = prevExecStatusRow;

            // Picks which row the display properties read. This choice is fixed for the item's
            // lifetime; to switch views, build a new item.
            if (displayPrevious)
                curStatusRow = this.prevExecStatusRow;
            else
                curStatusRow = this.execStatusRow;
        }

        public ScriptStatusDS.ScriptStatusRow ExecStatusRow
        {
            get { return execStatusRow; }
        }

        public ScriptStatusDS.ScriptStatusRow PreviousExecStatusRow
        {
            get { return prevExecStatusRow; }
        }

        public Bitmap CurIcon
        {
            get { return curIcon; }
            set { curIcon = value; }
        }

        public Bitmap PrevIcon
        {
            get { return prevIcon; }
            set { prevIcon = value; }
        }

        public int ScriptID
        {
            get { return curStatusRow.ScriptID; }
        }

        public string ScriptName
        {
            get { return curStatusRow.ScriptName; }
        }

        public string ScriptText
        {
            get { return curStatusRow.ScriptText; }
        }

        public bool Execute
        {
            get { return execute; }
            set { execute = value; }
        }

        public bool IsDisabled
        {
            get { return curStatusRow.IsDisabled; }
            set { curStatusRow.IsDisabled = value; }
        }

        public ScriptExecStatus PrevExecStatus
        {
            // A missing previous row reads as ExecutionDisabled rather than throwing, so scripts never run
            // before still show a status.
            get { return (prevExecStatusRow == null) ? ScriptExecStatus.ExecutionDisabled : (ScriptExecStatus)prevExecStatusRow.ExecStatus; }
        }

        public string PrevExecStatusDesc
        {
            get { return EnumConverter.GetEnumDescription(PrevExecStatus); }
        }

        public ScriptExecStatus ExecStatus
        {
            get { return (ScriptExecStatus)curStatusRow.ExecStatus; }
            // Stored as the enum's integer value in the row.
            set { curStatusRow.ExecStatus = (int)value; }
        }

        public ScriptExecStatus AccumExecStatus
        {
            get { return accumExecStatus; }
            set { accumExecStatus = value; }
        }

        public string ExecStatusDesc
        {
            get
            {
                // An explicit description overrides the enum text; setting null or an empty string
                // falls back to the description of ExecStatus.
                if (!String.IsNullOrEmpty(execStatusDesc))
                    return execStatusDesc;
                else
                    return EnumConverter.GetEnumDescription(ExecStatus);
            }
            set { execStatusDesc = value; }
        }

        public string ActiveExecVerDesc
        {
            get { return activeExecVerDesc; }
            set { activeExecVerDesc = value; }
        }

        public ScriptPersistence PrevPersistence
        {
            // A missing previous row reads as NotSaved, matching the ExecutionDisabled fallback for
            // PrevExecStatus.
            get { return (prevExecStatusRow == null) ? ScriptPersistence.NotSaved : (ScriptPersistence)prevExecStatusRow.Persistence; }
        }

        public string PrevPersistenceDesc
        {
            get { return EnumConverter.GetEnumDescription(PrevPersistence); }
        }

        public ScriptPersistence Persistence
        {
            get { return (ScriptPersistence)curStatusRow.Persistence; }
            set { curStatusRow.Persistence = (int)value; }
        }

        public string PersistenceDesc
        {
            get { return EnumConverter.GetEnumDescription(Persistence); }
        }

        public string ErrorMessage
        {
            get { return curStatusRow.ErrorMessage; }
            set { curStatusRow.ErrorMessage = value; }
        }

        public string Duration
        {
            // Only statuses ordered above NotExecuted show a duration; NotExecuted and anything below it
            // show an empty cell.
            get { return (curStatusRow.ExecStatus > (int)ScriptExecStatus.NotExecuted) ? curStatusRow.Duration.ToString() : String.Empty; }
            set 
            {
                // Unparsable or empty text stores 0, for example "abc" or "" gives 0. Text such as
                // "12" stores 12.
                int duration = 0;
                Int32.TryParse(value, out duration);
                curStatusRow.Duration = duration;
            }
        }
    }
}
