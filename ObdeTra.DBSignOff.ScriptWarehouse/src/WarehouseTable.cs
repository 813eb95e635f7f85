using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    /// <summary>
    /// Common part of the typed tables: the members a designer-generated typed table repeats for
    /// every table (count, indexer, typed row creation). Columns are read by name, so a table
    /// rebuilt from a remoting stream needs no extra wiring.
    /// </summary>
    [Serializable]
    public abstract class WarehouseTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
    {
        protected WarehouseTable(string tableName)
        {
            this.TableName = tableName;
        }

        protected WarehouseTable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public int Count
        {
            get { return this.Rows.Count; }
        }

        public TRow this[int index]
        {
            get { return (TRow)this.Rows[index]; }
        }

        protected DataColumn AddColumn(string name, Type type)
        {
            return this.Columns.Add(name, type);
        }

        protected void SetPrimaryKey(params string[] names)
        {
            DataColumn[] key = new DataColumn[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                key[i] = this.Columns[names[i]];
            }
            this.PrimaryKey = key;
        }

        protected TRow FindByKey(params object[] keys)
        {
            return (TRow)this.Rows.Find(keys);
        }

        /// <summary>
        /// The rows, deleted ones left out, that match.
        /// </summary>
        protected TRow[] FindAll(Predicate<TRow> match)
        {
            List<TRow> found = new List<TRow>();
            foreach (TRow row in this)
            {
                if (row.RowState != DataRowState.Deleted && match(row))
                {
                    found.Add(row);
                }
            }
            return found.ToArray();
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataTable CreateInstance()
        {
            return (DataTable)Activator.CreateInstance(this.GetType(), true);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return (DataRow)Activator.CreateInstance(typeof(TRow),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { builder }, null);
        }
    }

    /// <summary>
    /// A typed data set kept in one XML file: Load reads it (a file not there yet gives an empty
    /// set), Save writes it, and MergeAndSave folds a client's changed table into the set first.
    /// </summary>
    [Serializable]
    public abstract class WarehouseDataSet : DataSet
    {
        private string fileName;

        protected WarehouseDataSet(string dataSetName, string fileName)
        {
            this.DataSetName = dataSetName;
            this.fileName = fileName;
        }

        protected WarehouseDataSet(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        protected void LoadFile()
        {
            this.Clear();
            if (File.Exists(this.fileName.Replace('\\', Path.DirectorySeparatorChar)))
            {
                this.ReadXml(this.fileName, XmlReadMode.IgnoreSchema);
            }
            this.AcceptChanges();
        }

        protected void SaveFile()
        {
            this.AcceptChanges();
            // The stored paths keep the product's backslashes; the folder is made from the
            // same path read with this system's separator.
            string directory = Path.GetDirectoryName(this.fileName.Replace('\\', Path.DirectorySeparatorChar));
            if (directory.Length > 0)
            {
                Directory.CreateDirectory(directory);
            }
            this.WriteXml(this.fileName);
        }

        /// <summary>
        /// Merges the added, changed and deleted rows of a client's table into this set's table
        /// of the same name, then writes the file. A null table (no changes) only writes.
        /// </summary>
        protected void MergeAndSave(DataTable changes)
        {
            if (changes != null)
            {
                this.Tables[changes.TableName].Merge(changes, false, MissingSchemaAction.Ignore);
            }
            this.SaveFile();
        }
    }
}
