/*
 * Holds the server's configuration in a single table, loaded from and saved to the file named at
 * construction through WarehouseDataSet. The columns have no defaults and no key, so a caller
 * creates a row and sets each value before any getter can read it. A second constructor rebuilds
 * the set from a serialization stream.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using ObdeTra.DBSignOff.ScriptWarehouse;

namespace ObdeTra.DBSignOff.ServerLibrary
{
    /// <summary>
    /// The server's settings (channels, ports, service URI, warehouse folder and the admin
    /// password as Credentials.Encrypt output), kept in Config\ServerSettings.xml.
    /// </summary>
    [Serializable]
    public class ServerSettingsDS : WarehouseDataSet
    {
        private ServerSettingsDataTable tableServerSettings;

        public ServerSettingsDS(string fileName)
            : base("ServerSettingsDS", fileName)
        {
            this.tableServerSettings = new ServerSettingsDataTable();
            this.Tables.Add(this.tableServerSettings);
        }

        protected ServerSettingsDS(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Deserialization skips the constructor that creates the table, so the field is taken
            // from the rebuilt table named ServerSettings. The cast needs that table to come back
            // as a ServerSettingsDataTable.
            this.tableServerSettings = (ServerSettingsDataTable)this.Tables["ServerSettings"];
        }

        public ServerSettingsDataTable ServerSettings
        {
            get { return this.tableServerSettings; }
        }

        public void LoadServerSettings()
        {
            // Clears the current values before reading, and a missing file leaves the table with
            // no rows.
            this.LoadFile();
        }

        public void SaveServerSettings()
        {
            // Accepts all pending changes, creates the file's folder if needed, then writes the
            // whole set.
            this.SaveFile();
        }

        [Serializable]
        public class ServerSettingsDataTable : WarehouseTable<ServerSettingsRow>
        {
            public ServerSettingsDataTable()
                : base("ServerSettings")
            {
                // No column sets a DefaultValue, so each column of a new row holds DBNull until it
                // is assigned.
                this.AddColumn("TcpEnabled", typeof(bool));
                this.AddColumn("TcpPort", typeof(int));
                this.AddColumn("HttpEnabled", typeof(bool));
                this.AddColumn("HttpPort", typeof(int));
                this.AddColumn("ServerUri", typeof(string));
                this.AddColumn("ProjectRootDir", typeof(string));
                // No SetPrimaryKey call follows, so rows can only be reached by index, for example
                // ServerSettings[0].
                this.AddColumn("AdminPassword", typeof(string));
            }

            /// <summary>
            /// Lets the table be rebuilt from a serialization stream. It adds no columns, since
            /// those are restored by the base constructor.
            /// </summary>
            protected ServerSettingsDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }
        }

        public class ServerSettingsRow : DataRow
        {
            /// <summary>
            /// Built by WarehouseTable's NewRowFromBuilder through reflection, which is why an
            /// internal constructor is enough.
            /// </summary>
            internal ServerSettingsRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public bool TcpEnabled
            {
                // Each getter casts the stored value directly, so reading a column that still
                // holds DBNull throws InvalidCastException.
                get { return (bool)this["TcpEnabled"]; }
                set { this["TcpEnabled"] = value; }
            }

            public int TcpPort
            {
                get { return (int)this["TcpPort"]; }
                set { this["TcpPort"] = value; }
            }

            public bool HttpEnabled
            {
                get { return (bool)this["HttpEnabled"]; }
                set { this["HttpEnabled"] = value; }
            }

            public int HttpPort
            {
                get { return (int)this["HttpPort"]; }
                set { this["HttpPort"] = value; }
            }

            public string ServerUri
            {
                get { return (string)this["ServerUri"]; }
                set { this["ServerUri"] = value; }
            }

            public string ProjectRootDir
            {
                get { return (string)this["ProjectRootDir"]; }
                set { this["ProjectRootDir"] = value; }
            }

            public string AdminPassword
            {
                get { return (string)this["AdminPassword"]; }
                set { this["AdminPassword"] = value; }
            }
        }
    }
}
