/*
 * Holds the client settings as a typed DataSet with two tables: one for the server connection and
 * one for the database connections. Each row class reads and writes its columns by name, with a
 * cast. AppSession fills a fresh instance from the settings file with ReadXml, reads the first
 * server connection row, and writes the set back with WriteXml. Its reset clears the server table
 * and adds one row, so the readers of row 0 get that row.
 */
using System.Data;
using ObdeTra.DBSignOff.ScriptWarehouse;

/// <summary>
/// The client's settings, kept in Config\ClientSettings.xml: the one connection to the server
/// (protocol, port, server, service, encryption) and the database connections scripts run on.
/// </summary>
public class ClientSettingsDataSet : DataSet
{
    /// <summary>
    /// The database kind a connection is meant for; stored as its integer value.
    /// </summary>
    public enum ProviderKind
    {
        /// <summary>
        /// Each member is stored as its position: SqlNative is 0, SqlNative10 is 1, Oracle is 2 and
        /// MySql is 3. Reordering or inserting members changes what already-saved Provider values
        /// mean.
        /// </summary>
        SqlNative,
        SqlNative10,
        Oracle,
        MySql
    }

    private ServerConnectionDataTable tableServerConnection;
    private DbConnectionsDataTable tableDbConnections;

    public ClientSettingsDataSet()
    {
        // WriteXml uses the data set name as the root element of the written file, so renaming it
        // changes the saved file's layout.
        this.DataSetName = "AppDataSet";
        this.tableServerConnection = new ServerConnectionDataTable();
        this.tableDbConnections = new DbConnectionsDataTable();
        // Only tables that belong to the set are filled by ReadXml and written by WriteXml.
        this.Tables.Add(this.tableServerConnection);
        this.Tables.Add(this.tableDbConnections);
    }

    public ServerConnectionDataTable GetServerConnectionTable()
    {
        return this.tableServerConnection;
    }

    public DbConnectionsDataTable GetDbConnectionsTable()
    {
        return this.tableDbConnections;
    }

    public class ServerConnectionDataTable : WarehouseTable<ServerConnectionRow>
    {
        public ServerConnectionDataTable()
            : base("ServerConnection")
        {
            // ConnProtocol holds a ConnectionSettings.Protocol value as an int, and the login form
            // casts it back to that enum.
            this.AddColumn("ConnProtocol", typeof(int));
            this.AddColumn("CommPort", typeof(int));
            this.AddColumn("ServerName", typeof(string));
            this.AddColumn("ServiceName", typeof(string));
            this.AddColumn("IsEncryptedConn", typeof(bool));
        }

        /// <summary>
        /// This adds a row but removes none, which is why AppSession clears the table first so that
        /// the row it reads at index 0 is this one.
        /// </summary>
        public ServerConnectionRow AddServerConnectionRow(int connProtocol, int commPort, string serverName, string serviceName, bool isEncryptedConn)
        {
            // The cast holds only if the base table creates ServerConnectionRow instances from
            // NewRow.
            ServerConnectionRow row = (ServerConnectionRow)this.NewRow();
            row.ConnProtocol = connProtocol;
            row.CommPort = commPort;
            row.ServerName = serverName;
            row.ServiceName = serviceName;
            row.IsEncryptedConn = isEncryptedConn;
            this.Rows.Add(row);
            return row;
        }
    }

    public class ServerConnectionRow : DataRow
    {
        internal ServerConnectionRow(DataRowBuilder rb)
            : base(rb)
        {
        }

        public int ConnProtocol
        {
            // Each getter in both row classes casts the indexer value directly. Reading a column
            // that holds DBNull, such as one absent from a loaded file, throws
            // InvalidCastException.
            get { return (int)this["ConnProtocol"]; }
            set { this["ConnProtocol"] = value; }
        }

        public int CommPort
        {
            get { return (int)this["CommPort"]; }
            set { this["CommPort"] = value; }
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

        public bool IsEncryptedConn
        {
            get { return (bool)this["IsEncryptedConn"]; }
            set { this["IsEncryptedConn"] = value; }
        }
    }

    /// <summary>
    /// ConnectionID numbers itself: a new row takes the next number above those already read.
    /// </summary>
    public class DbConnectionsDataTable : WarehouseTable<DbConnectionsRow>
    {
        public DbConnectionsDataTable()
            : base("DbConnections")
        {
            DataColumn connectionID = this.AddColumn("ConnectionID", typeof(int));
            // With the seed of 1 and the default step of 1, the first connection added to an empty
            // table gets ID 1.
            connectionID.AutoIncrement = true;
            connectionID.AutoIncrementSeed = 1;
            // MaxLength makes the column reject a longer string with an ArgumentException when it
            // is assigned: a 51-character name fails and a 50-character name is accepted.
            this.AddColumn("ConnectionName", typeof(string)).MaxLength = 50;
            this.AddColumn("ConnectionDescription", typeof(string)).MaxLength = 500;
            // Provider holds a ProviderKind value as an int.
            this.AddColumn("Provider", typeof(int));
            this.AddColumn("ConnectionString", typeof(string));
            this.SetPrimaryKey("ConnectionID");
        }

        public DataColumn GetNameColumn()
        {
            return this.Columns["ConnectionName"];
        }

        public DataColumn GetDescriptionColumn()
        {
            return this.Columns["ConnectionDescription"];
        }

        public DataColumn GetConnectionStringColumn()
        {
            return this.Columns["ConnectionString"];
        }

        /// <summary>
        /// The row takes its ConnectionID from the auto-increment column when it is created, but it
        /// stays detached until AddDbConnectionsRow adds it.
        /// </summary>
        public DbConnectionsRow NewDbConnectionsRow()
        {
            return (DbConnectionsRow)this.NewRow();
        }

        public void AddDbConnectionsRow(DbConnectionsRow row)
        {
            this.Rows.Add(row);
        }

        public DbConnectionsRow FindByConnectionID(int connectionID)
        {
            return this.FindByKey(connectionID);
        }
    }

    public class DbConnectionsRow : DataRow
    {
        internal DbConnectionsRow(DataRowBuilder rb)
            : base(rb)
        {
        }

        /// <summary>
        /// ConnectionID has no setter because the auto-increment column supplies it.
        /// </summary>
        public int ConnectionID
        {
            get { return (int)this["ConnectionID"]; }
        }

        public string ConnectionName
        {
            get { return (string)this["ConnectionName"]; }
            set { this["ConnectionName"] = value; }
        }

        public string ConnectionDescription
        {
            get { return (string)this["ConnectionDescription"]; }
            set { this["ConnectionDescription"] = value; }
        }

        public int Provider
        {
            get { return (int)this["Provider"]; }
            set { this["Provider"] = value; }
        }

        public string ConnectionString
        {
            get { return (string)this["ConnectionString"]; }
            set { this["ConnectionString"] = value; }
        }
    }
}
