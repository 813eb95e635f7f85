/*
 * Runs the data service in-process for tests. The constructor writes a settings file that points
 * the project root at a fresh temporary folder and gives it its own ports. It then builds the
 * warehouse's authentication data from the shipped copy plus any supplied users, and calls Start,
 * which runs ServerLib's load steps in order. Connect opens clients against those ports. Stop and
 * Dispose undo the setup: they turn off the settings watcher, disconnect the proxy, drop every
 * channel, empty the HttpRuntime cache and delete the folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Web;
using System.Windows.Forms;
using ObdeTra.DBSignOff.RemotingLibrary;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.ServerLibrary;
using ObdeTra.DBSignOff.Utilities;

/// <summary>
/// The data service set up as the server program sets it up (ServerLib.LoadServerSettings,
/// LoadRemotingServer, RegisterServerListeners), from the shipped settings file with the
/// warehouse in a temporary folder and ports of its own.
/// </summary>
public sealed class TestServer : IDisposable
{
    /// <summary>
    /// Shared by all instances. Each instance takes two consecutive ports: the first gets TCP 23400
    /// and HTTP 23401, the next 23402 and 23403.
    /// </summary>
    private static int nextPort = 23400;
    public const string IpcPortName = "IpcDbSignOff";
    public const string ServiceName = "DBSignOff";
    /// <summary>
    /// Every instance writes to this same path, so the last one constructed sets its contents.
    /// </summary>
    public static readonly string SettingsFile = Path.Combine(Application.StartupPath, "Config", "ServerSettings.xml");

    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so each instance gets a separate folder.
    /// </summary>
    public readonly string Root = Path.Combine(Path.GetTempPath(), "dbsignoff-server-" + Guid.NewGuid().ToString("N"));
    public readonly int TcpPort = nextPort++;
    public readonly int HttpPort = nextPort++;
    public ServerLib Lib;

    /// <summary>
    /// Writes the settings file and the shipped warehouse data; users (name, password, role)
    /// are added to the warehouse before the server reads it.
    /// </summary>
    public TestServer(params object[] users)
    {
        Directory.CreateDirectory(Root);
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
        ServerSettingsDS settings = new ServerSettingsDS(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Shipped", "Config", "ServerSettings.xml"));
        settings.LoadServerSettings();
        settings.ServerSettings[0].ProjectRootDir = Root;
        settings.ServerSettings[0].TcpPort = TcpPort;
        settings.ServerSettings[0].HttpPort = HttpPort;
        settings.WriteXml(SettingsFile);
        AuthenticationDS authentication = new AuthenticationDS(Path.Combine(Root, "AuthenticationDS.xml"));
        authentication.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Shipped", "Warehouse", "AuthenticationDS.xml"));
        AuthenticationDS.UsersDataTable added = new AuthenticationDS.UsersDataTable();
        // Users come as a flat array read in triples of string, string and int, so its length must
        // be a multiple of three. UserID is 1000 plus the triple's offset: 1000, then 1003, and so
        // on.
        for (int i = 0; i < users.Length; i += 3)
        {
            AuthenticationDS.UsersRow user = added.NewUsersRow();
            user.UserID = 1000 + i;
            user.UserName = (string)users[i];
            user.Password = Credentials.Encrypt((string)users[i + 1]);
            user.RoleID = (int)users[i + 2];
            added.AddUsersRow(user);
        }
        authentication.SaveAuthenticationDataSet(added);
        Start();
    }

    public DataProxy Proxy
    {
        get { return Lib.RemotingServer.RemoteDataProxy; }
    }

    public void Start()
    {
        Lib = new ServerLib();
        Lib.ShutdownReady += delegate { };
        Lib.LoadServerSettings();
        Lib.LoadRemotingServer();
        Lib.RegisterServerListeners();
    }

    /// <summary>
    /// Takes the service off its channels, as the end of the server process would.
    /// </summary>
    public void Stop()
    {
        ((FileSystemWatcher)typeof(ServerLib).GetField("serverSettingsWatcher", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).EnableRaisingEvents = false;
        RemotingServices.Disconnect(Proxy);
        foreach (IChannel channel in ChannelServices.RegisteredChannels)
        {
            ChannelServices.UnregisterChannel(channel);
        }
        // Keys are copied out first, so the cache is not changed while its enumerator is in use.
        IDictionaryEnumerator cached = HttpRuntime.Cache.GetEnumerator();
        ArrayList keys = new ArrayList();
        while (cached.MoveNext()) keys.Add(cached.Key);
        foreach (string key in keys) HttpRuntime.Cache.Remove(key);
    }

    public RemotingClient Connect(string user = RemotingServer.ADMIN_USER_NAME, string password = "admin", ConnectionSettings.Protocol protocol = ConnectionSettings.Protocol.Ipc)
    {
        RemotingClient client = new RemotingClient();
        // Both Ipc and Tcp use TcpPort; only Http uses HttpPort.
        int port = protocol == ConnectionSettings.Protocol.Http ? HttpPort : TcpPort;
        // A new Guid in the callback name keeps each client's callback name distinct.
        client.RegisterClientChannel(IpcPortName, "IpcDbSignOffCB-" + Guid.NewGuid().ToString("N"), protocol, port, "localhost", ServiceName, false, user, password);
        return client;
    }

    public void Dispose()
    {
        Stop();
        // Stop runs first. The recursive delete then removes the settings-pointed root with all
        // the warehouse files.
        Directory.Delete(Root, true);
    }
}
