/*
 * Holds one project version's scripts as three typed tables in a WarehouseDataSet named
 * ScriptItemsDS: ScriptItems, their ScriptVersions, and ScriptSignOffs. Each
 * SaveScriptItemsDataSet overload takes one table's changes and hands them straight to
 * MergeAndSave, with none of the date stamping that ProjectsDS does. GetActiveScriptVersions joins
 * the first two tables, because each script names its current text through ActiveVersionID, which
 * is looked up as a ScriptVersionID. A deserialized copy finds its tables again by the names the
 * table constructors give.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    /// <summary>
    /// The scripts of one project version, with their versions and sign-offs, kept in that
    /// version's ScriptItemsDS.xml.
    /// </summary>
    [Serializable]
    public class ScriptItemsDS : WarehouseDataSet
    {
        private ScriptItemsDataTable tableScriptItems;
        private ScriptVersionsDataTable tableScriptVersions;
        private ScriptSignOffsDataTable tableScriptSignOffs;

        /// <summary>
        /// All three tables are created and added here, so the typed properties are never null on a
        /// newly built set.
        /// </summary>
        public ScriptItemsDS(string fileName)
            : base("ScriptItemsDS", fileName)
        {
            this.tableScriptItems = new ScriptItemsDataTable();
            this.tableScriptVersions = new ScriptVersionsDataTable();
            this.tableScriptSignOffs = new ScriptSignOffsDataTable();
            this.Tables.Add(this.tableScriptItems);
            this.Tables.Add(this.tableScriptVersions);
            this.Tables.Add(this.tableScriptSignOffs);
        }

        /// <summary>
        /// On deserialization the three tables are found by name; a table missing under its name
        /// leaves its field null.
        /// </summary>
        protected ScriptItemsDS(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.tableScriptItems = (ScriptItemsDataTable)this.Tables["ScriptItems"];
            this.tableScriptVersions = (ScriptVersionsDataTable)this.Tables["ScriptVersions"];
            this.tableScriptSignOffs = (ScriptSignOffsDataTable)this.Tables["ScriptSignOffs"];
        }

        public ScriptItemsDataTable ScriptItems
        {
            get { return this.tableScriptItems; }
        }

        public ScriptVersionsDataTable ScriptVersions
        {
            get { return this.tableScriptVersions; }
        }

        public ScriptSignOffsDataTable ScriptSignOffs
        {
            get { return this.tableScriptSignOffs; }
        }

        public void LoadScriptItemsDataSet()
        {
            this.LoadFile();
        }

        public void SaveScriptItemsDataSet(ScriptItemsDataTable diffgram, int projectVersionID)
        {
            this.MergeAndSave(diffgram);
        }

        public void SaveScriptItemsDataSet(ScriptVersionsDataTable diffgram, int scriptID)
        {
            this.MergeAndSave(diffgram);
        }

        public void SaveScriptItemsDataSet(ScriptSignOffsDataTable diffgram)
        {
            this.MergeAndSave(diffgram);
        }

        /// <summary>
        /// The active version of each script of the project version, in run order; a script
        /// without an active version is left out.
        /// </summary>
        public ScriptVersionsRow[] GetActiveScriptVersions(int projectVersionID)
        {
            List<ScriptVersionsRow> active = new List<ScriptVersionsRow>();
            // Select without a row-state argument returns current rows only, so rows marked
            // deleted drop out, and the sort string orders the rest by RunOrder. Disabled scripts
            // are not filtered out. Example: script A has RunOrder 2 and ActiveVersionID 7, and
            // script B has RunOrder 1 and ActiveVersionID 0. B comes first, but with no version 0
            // it is skipped, leaving one row, version 7.
            foreach (ScriptItemsRow item in this.tableScriptItems.Select(
                string.Format("ProjectVersionID = {0}", projectVersionID), "RunOrder ASC"))
            {
                // ActiveVersionID defaults to 0, so a script whose active version was never set
                // finds a row only if some version has ID 0.
                ScriptVersionsRow version = this.tableScriptVersions.FindByScriptVersionID(item.ActiveVersionID);
                // A lookup that finds no row returns null here, and that script is dropped.
                if (version != null)
                {
                    active.Add(version);
                }
            }
            // The array keeps RunOrder order. It is empty when the project version has no scripts,
            // or when no script's active version is found.
            return active.ToArray();
        }

        [Serializable]
        public class ScriptItemsDataTable : WarehouseTable<ScriptItemsRow>
        {
            public ScriptItemsDataTable()
                : base("ScriptItems")
            {
                this.AddColumn("ScriptID", typeof(int));
                this.AddColumn("ProjectVersionID", typeof(int));
                // ScriptName is capped at 100 characters and Description at 500; assigning a
                // longer value throws ArgumentException.
                this.AddColumn("ScriptName", typeof(string)).MaxLength = 100;
                this.AddColumn("Description", typeof(string)).MaxLength = 500;
                // RunOrder, ActiveVersionID and IsDisabled have defaults, so they read as 0, 0 and
                // false on a new row. ScriptID, ProjectVersionID and the text columns start empty,
                // and their getters throw until set.
                this.AddColumn("RunOrder", typeof(int)).DefaultValue = 0;
                this.AddColumn("ActiveVersionID", typeof(int)).DefaultValue = 0;
                this.AddColumn("IsDisabled", typeof(bool)).DefaultValue = false;
                this.SetPrimaryKey("ScriptID");
            }

            protected ScriptItemsDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public DataColumn ScriptNameColumn
            {
                get { return this.Columns["ScriptName"]; }
            }

            public DataColumn DescriptionColumn
            {
                get { return this.Columns["Description"]; }
            }

            public ScriptItemsRow NewScriptItemsRow()
            {
                // The cast relies on the base table building rows of type ScriptItemsRow.
                return (ScriptItemsRow)this.NewRow();
            }

            public void AddScriptItemsRow(ScriptItemsRow row)
            {
                this.Rows.Add(row);
            }

            public ScriptItemsRow FindByScriptID(int scriptID)
            {
                return this.FindByKey(scriptID);
            }
        }

        public class ScriptItemsRow : DataRow
        {
            internal ScriptItemsRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int ScriptID
            {
                get { return (int)this["ScriptID"]; }
                set { this["ScriptID"] = value; }
            }

            public int ProjectVersionID
            {
                get { return (int)this["ProjectVersionID"]; }
                set { this["ProjectVersionID"] = value; }
            }

            public string ScriptName
            {
                get { return (string)this["ScriptName"]; }
                set { this["ScriptName"] = value; }
            }

            public string Description
            {
                get { return (string)this["Description"]; }
                set { this["Description"] = value; }
            }

            public int RunOrder
            {
                get { return (int)this["RunOrder"]; }
                set { this["RunOrder"] = value; }
            }

            /// <summary>
            /// Names a ScriptVersionID in the ScriptVersions table, matched by value; it is 0 until
            /// set.
            /// </summary>
            public int ActiveVersionID
            {
                get { return (int)this["ActiveVersionID"]; }
                set { this["ActiveVersionID"] = value; }
            }

            public bool IsDisabled
            {
                get { return (bool)this["IsDisabled"]; }
                set { this["IsDisabled"] = value; }
            }
        }

        [Serializable]
        public class ScriptVersionsDataTable : WarehouseTable<ScriptVersionsRow>
        {
            public ScriptVersionsDataTable()
                : base("ScriptVersions")
            {
                this.AddColumn("ScriptVersionID", typeof(int));
                this.AddColumn("ScriptID", typeof(int));
                this.AddColumn("VersionNum", typeof(int));
                this.AddColumn("ScriptText", typeof(string));
                // VersionDate and CreatedBy come from the caller of AddScriptVersionsRow; this
                // table fills in neither.
                this.AddColumn("VersionDate", typeof(DateTime));
                this.AddColumn("CreatedBy", typeof(string));
                this.SetPrimaryKey("ScriptVersionID");
            }

            protected ScriptVersionsDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            /// <summary>
            /// The array must follow the column order set in the constructor: ScriptVersionID,
            /// ScriptID, VersionNum, ScriptText, VersionDate, CreatedBy. Only the parent row's
            /// ScriptID is taken, so a null parent throws NullReferenceException before any row is
            /// added.
            /// </summary>
            public ScriptVersionsRow AddScriptVersionsRow(int ScriptVersionID, ScriptItemsRow parentScriptItemsRow, int VersionNum, string ScriptText, DateTime VersionDate, string CreatedBy)
            {
                ScriptVersionsRow row = (ScriptVersionsRow)this.NewRow();
                row.ItemArray = new object[] { ScriptVersionID, parentScriptItemsRow.ScriptID, VersionNum, ScriptText, VersionDate, CreatedBy };
                this.Rows.Add(row);
                return row;
            }

            public ScriptVersionsRow FindByScriptVersionID(int scriptVersionID)
            {
                return this.FindByKey(scriptVersionID);
            }
        }

        /// <summary>
        /// Every property is read-only, so a version row's values come only from
        /// AddScriptVersionsRow or from data loaded into the table.
        /// </summary>
        public class ScriptVersionsRow : DataRow
        {
            internal ScriptVersionsRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int ScriptVersionID
            {
                get { return (int)this["ScriptVersionID"]; }
            }

            /// <summary>
            /// Links the version to its ScriptItems row by value.
            /// </summary>
            public int ScriptID
            {
                get { return (int)this["ScriptID"]; }
            }

            public int VersionNum
            {
                get { return (int)this["VersionNum"]; }
            }

            public string ScriptText
            {
                get { return (string)this["ScriptText"]; }
            }

            public DateTime VersionDate
            {
                get { return (DateTime)this["VersionDate"]; }
            }

            public string CreatedBy
            {
                get { return (string)this["CreatedBy"]; }
            }
        }

        [Serializable]
        public class ScriptSignOffsDataTable : WarehouseTable<ScriptSignOffsRow>
        {
            public ScriptSignOffsDataTable()
                : base("ScriptSignOffs")
            {
                this.AddColumn("ScriptSignOffID", typeof(int));
                this.AddColumn("ScriptID", typeof(int));
                this.AddColumn("ScriptVersionID", typeof(int));
                this.AddColumn("RunOrder", typeof(int));
                // Holds a ScriptExecStatus as its integer.
                // EnumConverter.Int32ToEnum<ScriptExecStatus> turns it back, so 2 reads as
                // ExecutionSuccess and -1 as UnSigned.
                this.AddColumn("SignOffState", typeof(int));
                // SignOffDate has no default, and ScriptSignOffsRow.SignOffDate throws
                // InvalidCastException until it is set.
                this.AddColumn("SignOffDate", typeof(DateTime));
                // The key is ScriptID, not ScriptSignOffID, so a script's sign-off is found
                // directly by the script's ID.
                this.SetPrimaryKey("ScriptID");
            }

            protected ScriptSignOffsDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public ScriptSignOffsRow NewScriptSignOffsRow()
            {
                return (ScriptSignOffsRow)this.NewRow();
            }

            public void AddScriptSignOffsRow(ScriptSignOffsRow row)
            {
                this.Rows.Add(row);
            }

            public ScriptSignOffsRow FindByScriptID(int scriptID)
            {
                return this.FindByKey(scriptID);
            }
        }

        public class ScriptSignOffsRow : DataRow
        {
            internal ScriptSignOffsRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int ScriptSignOffID
            {
                get { return (int)this["ScriptSignOffID"]; }
                set { this["ScriptSignOffID"] = value; }
            }

            public int ScriptID
            {
                get { return (int)this["ScriptID"]; }
                set { this["ScriptID"] = value; }
            }

            public int ScriptVersionID
            {
                get { return (int)this["ScriptVersionID"]; }
                set { this["ScriptVersionID"] = value; }
            }

            public int RunOrder
            {
                get { return (int)this["RunOrder"]; }
                set { this["RunOrder"] = value; }
            }

            /// <summary>
            /// Stored as a plain int, so the column accepts any value; the enum gives names only to
            /// -2 through 7.
            /// </summary>
            public int SignOffState
            {
                get { return (int)this["SignOffState"]; }
                set { this["SignOffState"] = value; }
            }

            public DateTime SignOffDate
            {
                get { return (DateTime)this["SignOffDate"]; }
                set { this["SignOffDate"] = value; }
            }
        }
    }
}
