/*
 * Exercises the client assembly, reached through the extern alias client, against a settings file
 * copied into a fresh temporary folder and, in some tests, a TestServer that the test starts
 * itself. The helpers build on each other in order: Session writes the settings file, SignIn loads
 * it and registers a remoting channel to the running server, and BrowserTree with Expand drives a
 * TreeBuilder over a tree parented to a barely built WarehouseBrowser. The folder, the server and
 * the message-box timer are per-instance state that Dispose releases, and xUnit makes a new
 * instance for each test, so tests share none of it.
 */
extern alias client;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ObdeTra.DBSignOff.DataTools;
using ObdeTra.DBSignOff.RemotingLibrary;
using ObdeTra.DBSignOff.ScriptWarehouse;
using Xunit;
using AppSession = client::AppSession;
using RoleChecker = client::RoleChecker;
using TreeBuilder = client::TreeBuilder;

// The client's screens read hidden text as they open (see README), so these tests go through the
// logic beneath them: the session, the sign-in call LoginForm makes, the tree and the roles, and
// the few screens whose layout holds plain text. Their message boxes are answered by a timer that
// runs in the boxes' modal loop.
public class ClientTests : IDisposable
{
    /// <summary>
    /// Used for reflection on the non-public instance members reached here: the box's msgbox_text
    /// field, DataGridView.OnCellClick, and WarehouseBrowser's tree field and refresh handler.
    /// </summary>
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// A GUID in the name gives each test instance its own folder, so no two instances write the
    /// same settings or log files; Dispose deletes it with everything under it.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "dbsignoff-client-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Text of each box the answerer closed, in the order seen; tests assert on it once the screen
    /// is gone.
    /// </summary>
    private readonly List<string> shown = new List<string>();
    /// <summary>
    /// A Windows Forms timer, so Tick runs on the UI thread, also while a message box runs its
    /// modal loop; it stays null until AnswerMessageBoxes is called.
    /// </summary>
    private Timer answerer;
    /// <summary>
    /// Set only by the tests that need a server, and before SignIn, which reads its TcpPort.
    /// </summary>
    private TestServer server;

    /// <summary>
    /// Each step checks for null or existence because a test creates only the parts it uses.
    /// </summary>
    public void Dispose()
    {
        if (answerer != null) answerer.Dispose();
        if (server != null) server.Dispose();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>
    /// From now on every message box is noted and closed with OK.
    /// </summary>
    private void AnswerMessageBoxes()
    {
        // At 50 ms a box waits at most about that long before it is answered.
        answerer = new Timer { Interval = 50 };
        answerer.Tick += delegate
        {
            // Only modal forms are taken, which leaves out the host forms that tests show with
            // Show; ToList snapshots them, so the loop does not enumerate the live collection that
            // closing a box changes.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // The text is read by reflection from the non-public msgbox_text field, so each
                // modal form met here must be a box with that field, or GetField returns null and
                // GetValue throws.
                shown.Add((string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
                // Setting DialogResult ends the box's modal loop, so the screen code that showed
                // it resumes as if OK had been pressed.
                box.DialogResult = DialogResult.OK;
            }
        };
        answerer.Start();
    }

    /// <summary>
    /// The one version that RemotingTests.AddProjectVersion added, as the tree's node holds it.
    /// </summary>
    private static TreeNode VersionNode(DataProxy proxy)
    {
        // Index 0 on both tables picks the first project and its first version; the node has no
        // tree or parent, and only its Tag carries the version row that the screen or check reads.
        return new TreeNode { Tag = proxy.GetProjectVersionsTable(proxy.GetProjectsTable()[0].ProjectID)[0] };
    }

    /// <summary>
    /// The check every editing screen runs on its node when it opens.
    /// </summary>
    private sealed class NodeCheck : client::ScriptBrowserControl
    {
        /// <summary>
        /// Sets the base class's session field directly, the one thing the check needs to reach the
        /// server; the subclass exists because ValidateNodeSelection cannot be called from outside
        /// the class family.
        /// </summary>
        public NodeCheck(AppSession session) { this.session = session; }
        public bool Validate(TreeNode node) { return ValidateNodeSelection(node); }
    }

    /// <summary>
    /// A copy of the shipped Config\ClientSettings.xml (or of the given text) to load a session from.
    /// </summary>
    private AppSession Session(string settingsText = null)
    {
        // CreateDirectory does nothing if the folder exists, so Session can be called twice in one
        // test; each call overwrites the same ClientSettings.xml.
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, "ClientSettings.xml");
        // Null means the shipped file under the test output's Shipped\Config; any other text, even
        // empty, becomes the whole file, which is how a file without a server connection is fed
        // in.
        if (settingsText == null)
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Shipped", "Config", "ClientSettings.xml"), path, true);
        else
            File.WriteAllText(path, settingsText);
        return new AppSession(path);
    }

    /// <summary>
    /// Signs in as LoginForm.Login does, with the settings' values; only the port is the test
    /// server's own. The IPC names are the Settings defaults (their keys are hidden).
    /// </summary>
    private AppSession SignIn(string user, string password)
    {
        AppSession session = Session();
        session.LoadSettings();
        // The port is changed on the loaded row only and never saved, so the copied file keeps
        // 11345 while the channel goes to the test server.
        session.GetServerConnectionRow().CommPort = server.TcpPort;
        // Every other argument comes from the row: with the shipped file, TCP to localhost for
        // service DBSignOff, unencrypted. The callback channel name ends in a GUID, so a second
        // sign-in in the same test, such as ann after admin, registers a name not used before.
        session.GetRemotingClient().RegisterClientChannel("IpcDbSignOff", "IpcDbSignOffCB-" + Guid.NewGuid().ToString("N"), (ConnectionSettings.Protocol)session.GetServerConnectionRow().ConnProtocol, session.GetServerConnectionRow().CommPort, session.GetServerConnectionRow().ServerName, session.GetServerConnectionRow().ServiceName, session.GetServerConnectionRow().IsEncryptedConn, user, password);
        // The rights come from the role the server returned at sign-in, so a tree built from this
        // session shows the menus of that user's role.
        session.SetAccessRights(new RoleChecker(session.GetRemotingClient().UserRole));
        return session;
    }

    /// <summary>
    /// The browser's tree. Its menus call back into the WarehouseBrowser holding it, whose own
    /// layout reads hidden text: the parent here is a WarehouseBrowser with only UserControl's
    /// constructor run.
    /// </summary>
    private static TreeView BrowserTree()
    {
        // GetUninitializedObject gives an object with every field at its default and no
        // constructor run.
        client::WarehouseBrowser browser = (client::WarehouseBrowser)FormatterServices.GetUninitializedObject(typeof(client::WarehouseBrowser));
        // Invoking a ConstructorInfo on an existing object runs that constructor on it; here only
        // UserControl's runs, so the browser has the control state it needs to take the TreeView
        // as a child.
        typeof(UserControl).GetConstructor(Type.EmptyTypes).Invoke(browser, null);
        return new TreeView { Parent = browser };
    }

    /// <summary>
    /// What WarehouseBrowser.ExpandTreeView does: a new tree generation, then the whole tree
    /// (node null, two levels) or one node's children.
    /// </summary>
    private static void Expand(TreeBuilder builder, TreeView tree, TreeNode node)
    {
        // Tag counts generations: null becomes 1, then 2, 3 and so on, so each PopulateTree call
        // gets a number higher than any before it.
        tree.Tag = tree.Tag == null ? 1 : (int)tree.Tag + 1;
        // Depth 2 for the whole tree yields the server node and its folders in one call; a given
        // node gets one level, its children.
        builder.PopulateTree(tree, node, node == null ? 2 : 1);
    }

    /// <summary>
    /// Captions in collection order, so assertions check order as well as content.
    /// </summary>
    private static string[] Texts(TreeNodeCollection nodes)
    {
        return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
    }

    /// <summary>
    /// Separators are dropped, so menu assertions compare only the commands, in their order.
    /// </summary>
    private static string[] MenuItems(TreeNode node)
    {
        return node.ContextMenuStrip.Items.Cast<ToolStripItem>().Where(i => !(i is ToolStripSeparator)).Select(i => i.Text).ToArray();
    }

    [Fact]
    public void TheSessionReadsTheShippedSettingsWritesAChangedConnectionAndIsNotRegistered()
    {
        AppSession session = Session();
        Assert.False(session.GetRegistrationStatus().IsRegistered);
        session.LoadSettings();
        client::ClientSettingsDataSet.ServerConnectionRow row = session.GetServerConnectionRow();
        // The values of the shipped ClientSettings.xml; the server-connection screen test expects
        // the same TCP and 11345 when a change is refused.
        Assert.Equal(new object[] { ConnectionSettings.Protocol.Tcp, 11345, "localhost", "DBSignOff", false },
            new object[] { (ConnectionSettings.Protocol)row.ConnProtocol, row.CommPort, row.ServerName, row.ServiceName, row.IsEncryptedConn });

        // as ServerConnectionSettingsForm's OK does
        row.ConnProtocol = (int)ConnectionSettings.Protocol.Http;
        row.CommPort = 11346;
        session.SaveSettings();

        // GetServerConnectionRow is called again after the reload, so the asserts check what came
        // back from the file.
        session.LoadSettings();
        Assert.Equal(ConnectionSettings.Protocol.Http, (ConnectionSettings.Protocol)session.GetServerConnectionRow().ConnProtocol);
        Assert.Equal(11346, session.GetServerConnectionRow().CommPort);
    }

    [Fact]
    public void ASettingsFileWithoutAServerConnectionFailsToLoadSoTheProgramOffersANewOne()
    {
        // MainForm creates an empty file when there is none; Authorize then relies on
        // LoadSettings failing to offer CreateSettingsFile.
        Assert.ThrowsAny<Exception>(() => Session(string.Empty).LoadSettings());
        // An empty file is not XML at all; this one has a root element but no server connection.
        // Both must throw.
        Assert.ThrowsAny<Exception>(() => Session("<AppDataSet />").LoadSettings());
    }

    [Fact]
    public void ADatabaseConnectionIsSavedAndANewOneAfterReloadingTakesTheNextIdAndIsFoundByName()
    {
        AppSession session = Session();
        session.LoadSettings();
        // as ConnectionSettingsForm's New and Save do
        client::ClientSettingsDataSet.DbConnectionsRow first = session.GetConnectionTable().NewDbConnectionsRow();
        first.ConnectionName = "Test"; first.ConnectionDescription = string.Empty; first.Provider = 0; first.ConnectionString = "x";
        session.GetConnectionTable().AddDbConnectionsRow(first);
        session.SaveSettings();

        session.LoadSettings();
        client::ClientSettingsDataSet.DbConnectionsRow second = session.GetConnectionTable().NewDbConnectionsRow();
        second.ConnectionName = "Live"; second.ConnectionDescription = string.Empty; second.Provider = 0; second.ConnectionString = "y";
        session.GetConnectionTable().AddDbConnectionsRow(second);

        // The second row is added after a save and reload, so a different ID shows that numbering
        // goes on past the IDs already in the file.
        Assert.NotEqual(first.ConnectionID, second.ConnectionID);
        // Single needs exactly one 'Test' row after the reload, so the saved row was neither lost
        // nor doubled.
        client::ClientSettingsDataSet.DbConnectionsRow[] found = (client::ClientSettingsDataSet.DbConnectionsRow[])session.GetConnectionTable().Select("ConnectionName='Test'");
        Assert.Equal("x", session.GetConnectionTable().FindByConnectionID(found.Single().ConnectionID).ConnectionString);
    }

    [Fact]
    public void SignedInTheTreeShowsTheServerItsFoldersProjectsVersionsAndScriptsWithMenusByRole()
    {
        // The server gets one extra user, ann, as a Developer; the admin signs in further down as
        // RemotingServer.ADMIN_USER_NAME with password admin.
        server = new TestServer("ann", "ann-pw", (int)AuthenticationDS.UserRoles.Developer);
        DataProxy proxy = server.Connect().RemoteDataProxy;
        int versionID = RemotingTests.AddProjectVersion(proxy);
        // The script and its version are written straight through the proxy: IDs come from
        // GetNextUniqueID, and only GetChanges of each table is sent, scripts before versions.
        ScriptItemsDS.ScriptItemsDataTable scripts = proxy.GetScriptItemsTable(versionID);
        ScriptItemsDS.ScriptItemsRow script = scripts.NewScriptItemsRow();
        script.ScriptID = proxy.GetNextUniqueID(); script.ProjectVersionID = versionID; script.ScriptName = "a.sql"; script.Description = ""; script.RunOrder = 1;
        scripts.AddScriptItemsRow(script);
        ScriptItemsDS.ScriptVersionsDataTable versions = new ScriptItemsDS.ScriptVersionsDataTable();
        // Arguments: new ID, parent script row, version number 1, text, date, author; the new
        // row's ID becomes the script's active version.
        script.ActiveVersionID = versions.AddScriptVersionsRow(proxy.GetNextUniqueID(), script, 1, "select 1", DateTime.Now, "admin").ScriptVersionID;
        proxy.SaveScriptDataChanges((ScriptItemsDS.ScriptItemsDataTable)scripts.GetChanges(), versionID);
        proxy.SaveScriptVersionDataChanges((ScriptItemsDS.ScriptVersionsDataTable)versions.GetChanges(), versionID, script.ScriptID);

        AppSession admin = SignIn(RemotingServer.ADMIN_USER_NAME, "admin");
        TreeView tree = BrowserTree();
        TreeBuilder builder = new TreeBuilder(admin);
        Expand(builder, tree, null);
        TreeNode serverNode = tree.Nodes.Cast<TreeNode>().Single();
        // The server node's caption is the service and server names from the settings.
        Assert.Equal("DBSignOff -> localhost", serverNode.Text);
        // The admin gets both folders; for ann below, the users folder is absent.
        Assert.Equal(new[] { "Current Projects", "Current Users" }, Texts(serverNode.Nodes));
        TreeNode projects = serverNode.Nodes[0];
        Assert.Contains("New Project", MenuItems(projects));
        // Each Expand loads one level under the given node: the project, then its version, then
        // its scripts with their versions.
        Expand(builder, tree, projects);
        Assert.Equal(new[] { "Billing" }, Texts(projects.Nodes));
        Expand(builder, tree, projects.Nodes[0]);
        TreeNode version = projects.Nodes[0].Nodes.Cast<TreeNode>().Single();
        Assert.Equal("1.0", version.Text);
        Expand(builder, tree, version);
        Assert.Equal(new[] { "a.sql" }, Texts(version.Nodes));
        // Script version nodes show version number and author, here 1 and admin as added above.
        Assert.Equal(new[] { "1 -> admin" }, Texts(version.Nodes[0].Nodes));
        Assert.Equal(new[] { "New Script", "Rename Version", "Make Active", "Run Scripts", "Properties" }, MenuItems(version));
        admin.GetRemotingClient().CloseConnection();

        AppSession ann = SignIn("ann", "ann-pw");
        tree = BrowserTree();
        builder = new TreeBuilder(ann);
        Expand(builder, tree, null);
        // As a Developer, ann gets only the projects folder, and its menu holds just Properties,
        // where the admin's also had New Project.
        Assert.Equal(new[] { "Current Projects" }, Texts(tree.Nodes[0].Nodes));
        Assert.Equal(new[] { "Properties" }, MenuItems(tree.Nodes[0].Nodes[0]));
        ann.GetRemotingClient().CloseConnection();
    }

    [Fact]
    public void AProjectDeletedOnTheServerIsDroppedFromTheTreeWhenItsNodeIsExpandedAgain()
    {
        server = new TestServer();
        DataProxy proxy = server.Connect().RemoteDataProxy;
        RemotingTests.AddProjectVersion(proxy);
        AppSession admin = SignIn(RemotingServer.ADMIN_USER_NAME, "admin");
        TreeView tree = BrowserTree();
        TreeBuilder builder = new TreeBuilder(admin);
        Expand(builder, tree, null);
        TreeNode projects = tree.Nodes[0].Nodes[0];
        Expand(builder, tree, projects);
        TreeNode billing = projects.Nodes.Cast<TreeNode>().Single();

        // The project is deleted through the server proxy, not the client; the tree still holds
        // the Billing node.
        ProjectsDS.ProjectsDataTable table = proxy.GetProjectsTable();
        table[0].Delete();
        proxy.SaveProjectDataChanges((ProjectsDS.ProjectsDataTable)table.GetChanges());
        // Expanding the stale Billing node is what finds the project gone: it is removed from the
        // projects folder instead of getting children.
        Expand(builder, tree, billing);

        Assert.Empty(projects.Nodes);
        admin.GetRemotingClient().CloseConnection();
    }

    [Fact]
    public void TheUserScreenChangesAUsersRoleAndPasswordOnTheServer()
    {
        server = new TestServer("ann", "ann-pw", (int)AuthenticationDS.UserRoles.Developer);
        AppSession admin = SignIn(RemotingServer.ADMIN_USER_NAME, "admin");
        TreeView tree = BrowserTree();
        TreeBuilder builder = new TreeBuilder(admin);
        Expand(builder, tree, null);
        // Nodes[1] is the users folder, which only the admin's tree has; Single asserts that ann
        // is the one user node listed.
        Expand(builder, tree, tree.Nodes[0].Nodes[1]);
        TreeNode ann = tree.Nodes[0].Nodes[1].Nodes.Cast<TreeNode>().Single();

        using (Form host = new Form())
        {
            client::UserEditForm screen = new client::UserEditForm(admin, ann);
            host.Controls.Add(screen);
            host.Show();
            ((ComboBox)screen.Controls["roleComboBox"]).SelectedItem = AuthenticationDS.UserRoles.DBA;
            screen.Controls["passwordTextBox"].Text = "new-pw";
            ((Button)screen.Controls["applyButton"]).PerformClick();
        }
        admin.GetRemotingClient().CloseConnection();

        // Connecting as ann with the new password proves the password changed and also returns her
        // role, now DBA.
        Assert.Equal((int)AuthenticationDS.UserRoles.DBA, server.Connect("ann", "new-pw").UserRole.RoleID);
    }

    [Theory]
    // role: sees the Users folder, users (ADMIN), projects (OWNER), versions (MANAGE), scripts (EDIT), signs off
    [InlineData(AuthenticationDS.UserRoles.Admin, true, true, true, true, true, true)]
    [InlineData(AuthenticationDS.UserRoles.DBA, true, false, true, true, true, true)]
    [InlineData(AuthenticationDS.UserRoles.Developer, false, false, false, false, true, false)]
    public void EachRoleHasItsRightsOnEachLevel(AuthenticationDS.UserRoles role, bool viewUsers, bool users, bool projects, bool versions, bool scripts, bool signOff)
    {
        // A roles table with one row holding only RoleID is enough for RoleChecker.
        AuthenticationDS.RolesDataTable roles = new AuthenticationDS.RolesDataTable();
        System.Data.DataRow row = roles.NewRow();
        row["RoleID"] = (int)role;
        roles.Rows.Add(row);
        RoleChecker rights = new RoleChecker(roles[0]);
        // CanViewBasic(ADMIN) is what shows the Users folder. Only Admin may access the ADMIN
        // level; DBA sees the folder but cannot access users, and has every other right; Developer
        // has only EDIT.
        Assert.Equal(new[] { viewUsers, users, projects, versions, scripts, signOff },
            new[] { rights.CanViewBasic(AccessLevel.ADMIN), rights.CanAccess(AccessLevel.ADMIN), rights.CanAccess(AccessLevel.OWNER), rights.CanAccess(AccessLevel.MANAGE), rights.CanAccess(AccessLevel.EDIT), rights.CanSignOff() });
    }

    [Fact]
    public void ActivatingAVersionInItsViewMakesItTheScriptsActiveVersion()
    {
        ScriptItemsDS.ScriptItemsDataTable items = new ScriptItemsDS.ScriptItemsDataTable();
        ScriptItemsDS.ScriptItemsRow item = items.NewScriptItemsRow();
        item.ScriptID = 1; item.ProjectVersionID = 5; item.ScriptName = "a.sql"; item.Description = ""; item.RunOrder = 1;
        items.AddScriptItemsRow(item);
        ScriptItemsDS.ScriptVersionsDataTable versions = new ScriptItemsDS.ScriptVersionsDataTable();
        // Version 12 is made active, so the view opened on version 11 shows an inactive version.
        ScriptItemsDS.ScriptVersionsRow older = versions.AddScriptVersionsRow(11, item, 1, "select 1", DateTime.Now, "ann");
        item.ActiveVersionID = versions.AddScriptVersionsRow(12, item, 2, "select 2", DateTime.Now, "ann").ScriptVersionID;

        client::ScriptVersionView view = new client::ScriptVersionView(item, older);
        // The view's Text is the script text of the version it was given.
        Assert.Equal("select 1", view.Text);
        // Reached as a field, not by control name; the click rewrites ActiveVersionID on the
        // script row itself, from 12 to 11.
        view.activateButton.PerformClick();
        Assert.Equal(11, item.ActiveVersionID);
    }

    [Fact]
    public void TheServerConnectionScreenRefusesAnEmptyPortAndChangesNoSetting()
    {
        AppSession session = Session();
        session.LoadSettings();
        // Started before the screen opens, so the refusal box closes with OK instead of blocking
        // PerformClick.
        AnswerMessageBoxes();
        using (Form host = new Form())
        {
            client::ServerConnectionSettingsForm screen = new client::ServerConnectionSettingsForm(session);
            host.Controls.Add(screen);
            host.Show();
            ((RadioButton)screen.Controls["groupBox1"].Controls["radHTTP"]).Checked = true;
            screen.Controls["textPort"].Text = string.Empty;
            ((Button)screen.Controls["btnOk"]).PerformClick();
        }

        // Exactly one box was shown, naming the port; the row still holds Tcp and 11345, so the
        // HTTP choice was dropped as well.
        Assert.Contains("port number", shown.Single());
        Assert.Equal(ConnectionSettings.Protocol.Tcp, (ConnectionSettings.Protocol)session.GetServerConnectionRow().ConnProtocol);
        Assert.Equal(11345, session.GetServerConnectionRow().CommPort);
    }

    [Fact]
    public void AScriptNodeWhoseScriptsAreNotLoadedIsCheckedByItsVersionWhichStillExists()
    {
        server = new TestServer();
        DataProxy proxy = server.Connect().RemoteDataProxy;
        int versionID = RemotingTests.AddProjectVersion(proxy);
        AppSession admin = SignIn(RemotingServer.ADMIN_USER_NAME, "admin");
        TreeNode version = VersionNode(proxy);
        // The script row comes from a new table that is never filled, and its node sits under a
        // version node that is in no tree; the check has no loaded scripts to find it in and must
        // fall back on the version, which exists on the server.
        ScriptItemsDS.ScriptItemsRow script = new ScriptItemsDS.ScriptItemsDataTable().NewScriptItemsRow();
        script.ScriptID = 1; script.ProjectVersionID = versionID;
        TreeNode scriptNode = version.Nodes.Add("a.sql");
        scriptNode.Tag = script;
        AnswerMessageBoxes();

        using (Form host = new Form())
        {
            NodeCheck check = new NodeCheck(admin);
            host.Controls.Add(check);
            host.Show();
            Assert.True(check.Validate(scriptNode));
        }
        // No box appeared, so the check passed without asking anything.
        Assert.Empty(shown);
        admin.GetRemotingClient().CloseConnection();
    }

    [Fact]
    public void TheStatusScreenShowsTheBatchWhoseLogIsClickedWhenNoRowIsSelected()
    {
        server = new TestServer();
        DataProxy proxy = server.Connect().RemoteDataProxy;
        int versionID = RemotingTests.AddProjectVersion(proxy);
        AppSession admin = SignIn(RemotingServer.ADMIN_USER_NAME, "admin");
        // {0} takes the version ID in the string.Format below.
        admin.scriptExecutionLogPath = Path.Combine(folder, "ExecLog\\{0}-ExecStatus.xml");
        // a run of the version, which has no scripts yet
        ScriptStatusDS log = new ScriptStatusDS(string.Format(admin.scriptExecutionLogPath, versionID), proxy.GetScriptItemsTable(versionID), proxy.GetActiveScriptVersionsTable(versionID));
        log.LoadScriptStatusDataSet();
        // One batch for connection dev, saved with no script rows, since the version has no
        // scripts.
        log.AddNewBatchStatus("dev", out _);
        log.SaveScriptStatusDataSet();

        using (Form host = new Form())
        {
            client::ScriptStatusForm screen = new client::ScriptStatusForm(admin, VersionNode(proxy));
            host.Controls.Add(screen);
            host.Show();
            DataGridView batches = (DataGridView)screen.Controls.Find("dgBatches", true).Single();
            // No batch row is selected when the screen opens, which is the case under test.
            Assert.Empty(batches.SelectedRows);
            // a click on the Log cell of the batch's row
            typeof(DataGridView).GetMethod("OnCellClick", Private).Invoke(batches, new object[] { new DataGridViewCellEventArgs(0, 0) });
            // dgStatus is bound to a StatusProxy afterwards, so the batch was taken from the
            // clicked row and not from the selection.
            Assert.IsType<StatusProxy>(((DataGridView)screen.Controls.Find("dgStatus", true).Single()).DataSource);
        }
        admin.GetRemotingClient().CloseConnection();
    }

    [Fact]
    public void RefreshWithNoNodeSelectedLeavesTheTreeAsItIs()
    {
        // The same bare WarehouseBrowser as BrowserTree builds, but here the tree is also put into
        // the ProjectExplorerTreeView field, which the refresh handler reads.
        client::WarehouseBrowser browser = (client::WarehouseBrowser)FormatterServices.GetUninitializedObject(typeof(client::WarehouseBrowser));
        typeof(UserControl).GetConstructor(Type.EmptyTypes).Invoke(browser, null);
        TreeView tree = new TreeView { Parent = browser };
        tree.Nodes.Add("DBSignOff -> localhost");
        typeof(client::WarehouseBrowser).GetField("ProjectExplorerTreeView", Private).SetValue(browser, tree);

        // a right-click on empty space has cleared the selection; then the refresh button
        typeof(client::WarehouseBrowser).GetMethod("ProjectExplorerRefreshToolStripButton_Clicked", Private).Invoke(browser, new object[] { null, EventArgs.Empty });
        Assert.Equal(new[] { "DBSignOff -> localhost" }, Texts(tree.Nodes));
    }
}
