/*
 * Wraps a WarehouseDataSet named PlaceHolderDS whose only table is UniqueID. It is read with
 * LoadPlaceHolderDataSet and written with SavePlaceHolderDataSet. The nested Folder and Server
 * table types are never added to this set's Tables. A caller creates them on its own and fills
 * them through their New and Add methods.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    /// <summary>
    /// The server's last issued unique id (kept in PlaceHolderDS.xml), and the folder and server
    /// rows the client's tree shows above the warehouse data.
    /// </summary>
    [Serializable]
    public class PlaceHolderDS : WarehouseDataSet
    {
        private UniqueIDDataTable tableUniqueID;

        /// <summary>
        /// Only UniqueID is added, so Tables holds a single table after construction.
        /// </summary>
        public PlaceHolderDS(string fileName)
            : base("PlaceHolderDS", fileName)
        {
            this.tableUniqueID = new UniqueIDDataTable();
            this.Tables.Add(this.tableUniqueID);
        }

        /// <summary>
        /// Deserialization finds the table by the name "UniqueID" that its constructor gives; a
        /// table missing under that name leaves the field null.
        /// </summary>
        protected PlaceHolderDS(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.tableUniqueID = (UniqueIDDataTable)this.Tables["UniqueID"];
        }

        public UniqueIDDataTable UniqueID
        {
            get { return this.tableUniqueID; }
        }

        public void LoadPlaceHolderDataSet()
        {
            this.LoadFile();
        }

        /// <summary>
        /// Takes no diffgram, unlike the other sets' save methods, and calls SaveFile rather than
        /// MergeAndSave.
        /// </summary>
        public void SavePlaceHolderDataSet()
        {
            this.SaveFile();
        }

        [Serializable]
        public class UniqueIDDataTable : WarehouseTable<UniqueIDRow>
        {
            public UniqueIDDataTable()
                : base("UniqueID")
            {
                // This table has no primary key, and AddUniqueIDRow appends a new row on each
                // call. An existing value is changed in place only through the ID setter of a row
                // already in the table.
                this.AddColumn("ID", typeof(int));
            }

            protected UniqueIDDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public UniqueIDRow AddUniqueIDRow(int ID)
            {
                // ID is set before Rows.Add, so the row never sits in the table with an empty ID.
                UniqueIDRow row = (UniqueIDRow)this.NewRow();
                row.ID = ID;
                this.Rows.Add(row);
                return row;
            }
        }

        public class UniqueIDRow : DataRow
        {
            internal UniqueIDRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int ID
            {
                get { return (int)this["ID"]; }
                set { this["ID"] = value; }
            }
        }

        [Serializable]
        public class FolderDataTable : WarehouseTable<FolderRow>
        {
            public FolderDataTable()
                : base("Folder")
            {
                // A folder row carries only a name and has no key.
                this.AddColumn("Name", typeof(string));
            }

            protected FolderDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public FolderRow NewFolderRow()
            {
                return (FolderRow)this.NewRow();
            }

            public void AddFolderRow(FolderRow row)
            {
                this.Rows.Add(row);
            }
        }

        public class FolderRow : DataRow
        {
            internal FolderRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }
        }

        [Serializable]
        public class ServerDataTable : WarehouseTable<ServerRow>
        {
            public ServerDataTable()
                : base("Server")
            {
                // A server row pairs a server name with a service name. No key is set, so repeated
                // pairs are kept.
                this.AddColumn("ServerName", typeof(string));
                this.AddColumn("ServiceName", typeof(string));
            }

            protected ServerDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public ServerRow NewServerRow()
            {
                return (ServerRow)this.NewRow();
            }

            public void AddServerRow(ServerRow row)
            {
                this.Rows.Add(row);
            }
        }

        public class ServerRow : DataRow
        {
            internal ServerRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public string ServerName
            {
                get { return (string)this["ServerName"]; }
                set { this["ServerName"] = value; }
            }

            public string ServiceName
            {
                get { return (string)this["ServiceName"]; }
                set { this["ServiceName"] = value; }
            }
        }
    }
}
