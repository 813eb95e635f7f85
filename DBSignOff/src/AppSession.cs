using System.Data;
using System.IO;
using System.Windows.Forms;
using ObdeTra.DBSignOff.RemotingLibrary;
using ObdeTra.DBSignOff.Utilities;

/// <summary>
/// Holds the per-session state: the remoting client, the access rights, the tree objects, and the
/// client settings loaded from the XML file at strClientconfigPath.
/// </summary>
public sealed class AppSession
{

    #region Local Variables

    private string strClientconfigPath;
    private RemotingClient rcRemotingClient;
    private RoleChecker accessRights;
    public TreeBuilder treeBuilder;
    public TreeView treeView;
    public string scriptExecutionLogPath;
    private RegistrationStatus rsRegStatus;
    private ClientSettingsDataSet clientSettings;
    #endregion Local Variables
    #region Public Functions
    public AppSession(
        string strClientconfigPath
        )
    {
        this.strClientconfigPath = strClientconfigPath;
        this.rcRemotingClient = new RemotingClient();
        // The registration status is read once, when the session is built, and is then only
        // returned by GetRegistrationStatus.
        this.rsRegStatus = ProductInfo.GetRegStatus();
    }//public AppSession()
    #region Local Properties
    public RegistrationStatus GetRegistrationStatus()
    {
        return this.rsRegStatus;
    }//public RegistrationStatus GetRegistrationStatus()

    public RemotingClient GetRemotingClient()
    {
        return this.rcRemotingClient;
    }//public RemotingClient GetRemotingClient()

    public RoleChecker GetAccessRights()
    {
        return this.accessRights;
    }//public RoleChecker GetAccessRights()

    public void SetAccessRights(  RoleChecker accessRights )
    {
        this.accessRights = accessRights;
    }//public void SetAccessRights(  RoleChecker accessRights )

    /// <summary>
    /// The settings file is expected to hold exactly one server connection row. An empty table
    /// throws here, which is why ResetSettings always writes one default row.
    /// </summary>
    public ClientSettingsDataSet.ServerConnectionRow GetServerConnectionRow()
    {
        return (this.clientSettings.GetServerConnectionTable().Rows[0] as ClientSettingsDataSet.ServerConnectionRow);
    }//public ClientSettingsDataSet.ServerConnectionRow GetServerConnectionRow()

    public ClientSettingsDataSet.DbConnectionsDataTable GetConnectionTable()
    {
        return this.clientSettings.GetDbConnectionsTable();
    }
    #endregion Local Properties

    #region Local Methods
    /// <summary>
    /// A fresh data set is created because ReadXml into an existing one would add the file's rows
    /// to rows already loaded, and Rows[0] could then be stale.
    /// </summary>
    public void LoadSettings()
    {
        this.clientSettings = new ClientSettingsDataSet(); //new instance to avoid append problem
        this.clientSettings.ReadXml(this.strClientconfigPath, XmlReadMode.Fragment);
        //reload incase the file gets over written

        var strProtocol = this.GetServerConnectionRow().ConnProtocol;
        var strPort = this.GetServerConnectionRow().CommPort;
        var strServer = this.GetServerConnectionRow().ServerName;
        var strService = this.GetServerConnectionRow().ServiceName;

    }//public void LoadSettings()

    /// <summary>
    /// File.Create truncates or creates the file, so any existing settings are lost before the
    /// defaults are written.
    /// </summary>
    public void CreateSettingsFile()
    {
        File.Create(this.strClientconfigPath).Close();
        this.ResetSettings();
    }//public void CreateSettingsFile()

    public void SaveSettings()
    {
        this.clientSettings.WriteXml(this.strClientconfigPath);
    }//public void SaveSettings()

    /// <summary>
    /// Like LoadSettings, the file is read into a fresh data set, so rows already loaded are not
    /// read in twice.
    /// </summary>
    public void ResetSettings()
    {
        //reload the settings file
        this.clientSettings = new ClientSettingsDataSet(); //new instance to avoid append problem
        this.clientSettings.ReadXml(this.strClientconfigPath, XmlReadMode.Fragment);
        //remove all the rows
        this.clientSettings.GetServerConnectionTable().Rows.Clear();
        // After clearing, exactly one default row is added, which keeps Rows[0] valid for
        // GetServerConnectionRow.
        this.clientSettings.GetServerConnectionTable().AddServerConnectionRow((int)ConnectionSettings.Protocol.Tcp,
        11345, StringResources.GetString(-1782769949),
        StringResources.GetString(-1782769933), false);
        //save to file
        this.SaveSettings();
    }//public void ResetSettings()

    #endregion Local Methods
    #endregion Public Functions
}//public sealed class AppSession
