/*
 * Holds the Projects and ProjectVersions typed tables in a WarehouseDataSet named ProjectsDS.
 * Callers fill it with LoadProjectsDataSet and save one table's changes at a time through a
 * SaveProjectsDataSet overload. Each overload first stamps ModifiedDate on the new and changed
 * rows of its diffgram, then hands the diffgram to MergeAndSave. ProjectVersions refers to
 * Projects only by the ProjectID value, since no relation or foreign key is declared between the
 * two tables.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    /// <summary>
    /// The warehouse's projects and their versions, kept in the server's ProjectsDS.xml.
    /// </summary>
    [Serializable]
    public class ProjectsDS : WarehouseDataSet
    {
        private ProjectsDataTable tableProjects;
        private ProjectVersionsDataTable tableProjectVersions;

        public ProjectsDS(string fileName)
            : base("ProjectsDS", fileName)
        {
            // Both tables are created and added to Tables here, so the typed properties are set on
            // a newly built set.
            this.tableProjects = new ProjectsDataTable();
            this.tableProjectVersions = new ProjectVersionsDataTable();
            this.Tables.Add(this.tableProjects);
            this.Tables.Add(this.tableProjectVersions);
        }

        /// <summary>
        /// On deserialization the tables are found by the names their constructors give, "Projects"
        /// and "ProjectVersions".
        /// </summary>
        protected ProjectsDS(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.tableProjects = (ProjectsDataTable)this.Tables["Projects"];
            this.tableProjectVersions = (ProjectVersionsDataTable)this.Tables["ProjectVersions"];
        }

        public ProjectsDataTable Projects
        {
            get { return this.tableProjects; }
        }

        public ProjectVersionsDataTable ProjectVersions
        {
            get { return this.tableProjectVersions; }
        }

        public void LoadProjectsDataSet()
        {
            this.LoadFile();
        }

        public void SaveProjectsDataSet(ProjectsDataTable diffgram)
        {
            // Stamping comes before the merge, so the rows handed on carry the server's time in
            // place of any ModifiedDate the client sent.
            StampModified(diffgram);
            this.MergeAndSave(diffgram);
        }

        public void SaveProjectsDataSet(ProjectVersionsDataTable diffgram, int projectID)
        {
            // Same order as for projects: stamp first, then merge.
            StampModified(diffgram);
            this.MergeAndSave(diffgram);
        }

        // the client names who changed a row; the server records when
        private static void StampModified(DataTable diffgram)
        {
            // A null diffgram is left alone here and is still handed to MergeAndSave by the
            // caller.
            if (diffgram == null)
            {
                return;
            }
            foreach (DataRow row in diffgram.Rows)
            {
                // Deleted rows are skipped, since writing to one would throw
                // DeletedRowInaccessibleException, and Unchanged rows keep their date, since a
                // write would turn them Modified. An Added row stays Added and a Modified row
                // stays Modified after the write.
                if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                {
                    // DateTime.Now is the server's local time, not UTC.
                    row["ModifiedDate"] = DateTime.Now;
                }
            }
        }

        [Serializable]
        public class ProjectsDataTable : WarehouseTable<ProjectsRow>
        {
            public ProjectsDataTable()
                : base("Projects")
            {
                this.AddColumn("ProjectID", typeof(int));
                // With MaxLength 50, assigning a longer project name to a row throws
                // ArgumentException.
                this.AddColumn("ProjectName", typeof(string)).MaxLength = 50;
                this.AddColumn("ModifiedBy", typeof(string));
                // ModifiedDate starts empty on a new row, and ProjectsRow.ModifiedDate throws
                // InvalidCastException until a value is written, since DBNull cannot be cast to
                // DateTime.
                this.AddColumn("ModifiedDate", typeof(DateTime));
                this.SetPrimaryKey("ProjectID");
            }

            protected ProjectsDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            /// <summary>
            /// Gives callers the column itself, for example to read its MaxLength of 50.
            /// </summary>
            public DataColumn ProjectNameColumn
            {
                get { return this.Columns["ProjectName"]; }
            }

            public ProjectsRow NewProjectsRow()
            {
                return (ProjectsRow)this.NewRow();
            }

            public void AddProjectsRow(ProjectsRow row)
            {
                this.Rows.Add(row);
            }

            public ProjectsRow FindByProjectID(int projectID)
            {
                return this.FindByKey(projectID);
            }
        }

        public class ProjectsRow : DataRow
        {
            internal ProjectsRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int ProjectID
            {
                get { return (int)this["ProjectID"]; }
                set { this["ProjectID"] = value; }
            }

            public string ProjectName
            {
                get { return (string)this["ProjectName"]; }
                set { this["ProjectName"] = value; }
            }

            public string ModifiedBy
            {
                get { return (string)this["ModifiedBy"]; }
                set { this["ModifiedBy"] = value; }
            }

            /// <summary>
            /// Read-only here; the value is written through the row indexer by StampModified.
            /// </summary>
            public DateTime ModifiedDate
            {
                get { return (DateTime)this["ModifiedDate"]; }
            }
        }

        [Serializable]
        public class ProjectVersionsDataTable : WarehouseTable<ProjectVersionsRow>
        {
            public ProjectVersionsDataTable()
                : base("ProjectVersions")
            {
                this.AddColumn("ProjectVersionID", typeof(int));
                this.AddColumn("ProjectID", typeof(int));
                // Version names have the same 50-character limit as project names.
                this.AddColumn("VersionName", typeof(string)).MaxLength = 50;
                this.AddColumn("ModifiedBy", typeof(string));
                this.AddColumn("ModifiedDate", typeof(DateTime));
                this.SetPrimaryKey("ProjectVersionID");
            }

            protected ProjectVersionsDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public DataColumn VersionNameColumn
            {
                get { return this.Columns["VersionName"]; }
            }

            public ProjectVersionsRow NewProjectVersionsRow()
            {
                return (ProjectVersionsRow)this.NewRow();
            }

            public void AddProjectVersionsRow(ProjectVersionsRow row)
            {
                this.Rows.Add(row);
            }

            public ProjectVersionsRow FindByProjectVersionID(int projectVersionID)
            {
                return this.FindByKey(projectVersionID);
            }
        }

        public class ProjectVersionsRow : DataRow
        {
            internal ProjectVersionsRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int ProjectVersionID
            {
                get { return (int)this["ProjectVersionID"]; }
                set { this["ProjectVersionID"] = value; }
            }

            public int ProjectID
            {
                get { return (int)this["ProjectID"]; }
                set { this["ProjectID"] = value; }
            }

            public string VersionName
            {
                get { return (string)this["VersionName"]; }
                set { this["VersionName"] = value; }
            }

            public string ModifiedBy
            {
                get { return (string)this["ModifiedBy"]; }
                set { this["ModifiedBy"] = value; }
            }

            public DateTime ModifiedDate
            {
                get { return (DateTime)this["ModifiedDate"]; }
            }
        }
    }
}
