/*
 * Exercises the remoting data service end to end through TestServer: clients sign in with
 * RemotingClient and drive the DataProxy it exposes. Data changes follow one pattern: fetch a
 * typed table, add or edit rows, send only GetChanges() to a Save method, then check the table
 * that comes back or is read again. Other tests cover sign-in rules, locks between clients, ids
 * across a restart, concurrent calls, shutdown, each protocol, and reloading the admin password
 * from the settings file. Each test gets its own server, because xUnit builds a new instance per
 * test and Dispose tears that server down.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using ObdeTra.DBSignOff.RemotingLibrary;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.ServerLibrary;
using ObdeTra.DBSignOff.Utilities;
using Xunit;

public class RemotingTests : IDisposable
{
    /// <summary>
    /// The seeded user is ann, with password ann-pw, in the Developer role.
    /// </summary>
    private readonly TestServer server = new TestServer("ann", "ann-pw", (int)AuthenticationDS.UserRoles.Developer);

    public void Dispose()
    {
        server.Dispose();
    }

    [Fact]
    public void AdminAndUserSignInAndAWrongPasswordIsRefused()
    {
        // Connect without arguments signs in as the administrator, as the role check below shows.
        RemotingClient admin = server.Connect();
        Assert.Equal((int)AuthenticationDS.UserRoles.Admin, admin.UserRole.RoleID);
        RemotingClient ann = server.Connect("ann", "ann-pw");
        Assert.Equal("ann", ann.UserName);
        Assert.Equal((int)AuthenticationDS.UserRoles.Developer, ann.UserRole.RoleID);
        // A wrong password, or a user's password given for the admin name, is refused at sign-in
        // with CredentialSinkException.
        Assert.Throws<CredentialSinkException>(() => server.Connect("ann", "wrong"));
        Assert.Throws<CredentialSinkException>(() => server.Connect(RemotingServer.ADMIN_USER_NAME, "ann-pw"));
    }

    [Fact]
    public void ProjectsAndVersionsAreAddedAndRenamed()
    {
        DataProxy proxy = server.Connect().RemoteDataProxy;
        ProjectsDS.ProjectsDataTable projects = proxy.GetProjectsTable();
        foreach (string name in new[] { "Zeta", "Alpha" })
        {
            ProjectsDS.ProjectsRow row = projects.NewProjectsRow();
            row.ProjectID = proxy.GetNextUniqueID(); row.ProjectName = name; row.ModifiedBy = "admin";
            projects.AddProjectsRow(row);
        }
        // Only the added rows are sent. The returned table replaces the local one and comes back
        // ordered by name, so Zeta, Alpha returns as Alpha, Zeta.
        projects = proxy.SaveProjectDataChanges((ProjectsDS.ProjectsDataTable)projects.GetChanges());
        Assert.Equal(new[] { "Alpha", "Zeta" }, projects.Select(p => p.ProjectName));
        // After that ordering, projects[0] is Alpha. Renamed to Beta it stays first, giving Beta,
        // Zeta.
        projects[0].ProjectName = "Beta";
        projects = proxy.SaveProjectDataChanges((ProjectsDS.ProjectsDataTable)projects.GetChanges());
        Assert.Equal(new[] { "Beta", "Zeta" }, projects.Select(p => p.ProjectName));

        int projectID = projects[0].ProjectID;
        // Versions are read per project, and each new version row carries that project's id.
        ProjectsDS.ProjectVersionsDataTable versions = proxy.GetProjectVersionsTable(projectID);
        ProjectsDS.ProjectVersionsRow version = versions.NewProjectVersionsRow();
        version.ProjectVersionID = proxy.GetNextUniqueID(); version.ProjectID = projectID; version.VersionName = "1.0"; version.ModifiedBy = "admin";
        versions.AddProjectVersionsRow(version);
        // The returned table replaces the local one, so the next GetChanges carries only the
        // rename and not the insert again.
        versions = proxy.SaveProjectVersionDataChanges((ProjectsDS.ProjectVersionsDataTable)versions.GetChanges(), projectID);
        versions[0].VersionName = "1.1";
        versions = proxy.SaveProjectVersionDataChanges((ProjectsDS.ProjectVersionsDataTable)versions.GetChanges(), projectID);
        // Single shows that the rename updated the existing row rather than adding a second one.
        Assert.Equal("1.1", proxy.GetProjectVersionsTable(projectID).Single().VersionName);
    }

    /// <summary>
    /// Adds a project with one version and returns the version's id.
    /// </summary>
    internal static int AddProjectVersion(DataProxy proxy)
    {
        ProjectsDS.ProjectsDataTable projects = proxy.GetProjectsTable();
        ProjectsDS.ProjectsRow project = projects.NewProjectsRow();
        project.ProjectID = proxy.GetNextUniqueID(); project.ProjectName = "Billing"; project.ModifiedBy = "admin";
        projects.AddProjectsRow(project);
        // The returned table is not kept, because the ids assigned locally are all the caller
        // needs.
        proxy.SaveProjectDataChanges((ProjectsDS.ProjectsDataTable)projects.GetChanges());
        ProjectsDS.ProjectVersionsDataTable versions = proxy.GetProjectVersionsTable(project.ProjectID);
        ProjectsDS.ProjectVersionsRow version = versions.NewProjectVersionsRow();
        version.ProjectVersionID = proxy.GetNextUniqueID(); version.ProjectID = project.ProjectID; version.VersionName = "1.0"; version.ModifiedBy = "admin";
        versions.AddProjectVersionsRow(version);
        proxy.SaveProjectVersionDataChanges((ProjectsDS.ProjectVersionsDataTable)versions.GetChanges(), project.ProjectID);
        return version.ProjectVersionID;
    }

    [Fact]
    public void ScriptWithTwoVersionsIsAddedAndSignedOff()
    {
        DataProxy proxy = server.Connect().RemoteDataProxy;
        int versionID = AddProjectVersion(proxy);
        ScriptItemsDS.ScriptItemsDataTable scripts = proxy.GetScriptItemsTable(versionID);
        ScriptItemsDS.ScriptItemsRow script = scripts.NewScriptItemsRow();
        script.ScriptID = proxy.GetNextUniqueID(); script.ProjectVersionID = versionID; script.ScriptName = "a.sql"; script.Description = ""; script.RunOrder = 1;
        scripts.AddScriptItemsRow(script);
        ScriptItemsDS.ScriptVersionsDataTable versions = new ScriptItemsDS.ScriptVersionsDataTable();
        // Passing the script row as the parent ties both versions, numbered 1 and 2, to that
        // script.
        versions.AddScriptVersionsRow(proxy.GetNextUniqueID(), script, 1, "select 1", DateTime.Now, "admin");
        int activeID = proxy.GetNextUniqueID();
        versions.AddScriptVersionsRow(activeID, script, 2, "select 2", DateTime.Now, "admin");
        // ActiveVersionID points at version 2, so the active-version query below must return
        // "select 2".
        script.ActiveVersionID = activeID;
        // The script row is saved before the version rows that refer to it.
        proxy.SaveScriptDataChanges((ScriptItemsDS.ScriptItemsDataTable)scripts.GetChanges(), versionID);
        proxy.SaveScriptVersionDataChanges((ScriptItemsDS.ScriptVersionsDataTable)versions.GetChanges(), versionID, script.ScriptID);

        // The test fixes no order for the returned versions, so they are sorted descending before
        // comparing.
        Assert.Equal(new[] { 2, 1 }, proxy.GetScriptVersionsTable(versionID, script.ScriptID).Select(v => v.VersionNum).OrderByDescending(n => n));
        Assert.Equal("select 2", proxy.GetActiveScriptVersionsTable(versionID).Single().ScriptText);

        ScriptItemsDS.ScriptSignOffsDataTable signOffs = proxy.GetScriptSignOffsTable(versionID);
        ScriptItemsDS.ScriptSignOffsRow signOff = signOffs.NewScriptSignOffsRow();
        signOff.ScriptSignOffID = proxy.GetNextUniqueID(); signOff.ScriptID = script.ScriptID; signOff.ScriptVersionID = activeID;
        signOff.RunOrder = 1; signOff.SignOffState = (int)ScriptExecStatus.ExecutionSuccess; signOff.SignOffDate = DateTime.Now;
        signOffs.AddScriptSignOffsRow(signOff);
        proxy.SaveScriptSignOffsDataChanges((ScriptItemsDS.ScriptSignOffsDataTable)signOffs.GetChanges(), versionID);
        // FindByScriptID finds the sign-off by script and shows it was recorded against the active
        // version.
        Assert.Equal(activeID, proxy.GetScriptSignOffsTable(versionID).FindByScriptID(script.ScriptID).ScriptVersionID);
    }

    [Fact]
    public void UsersAreListedAPasswordChangesAndTheLicenceRefusesANewUser()
    {
        DataProxy proxy = server.Connect().RemoteDataProxy;
        AuthenticationDS.UsersDataTable users = proxy.GetUsers();
        // The administrator is not a row here; ann is the only user.
        Assert.Equal(new[] { "ann" }, users.Select(u => u.UserName));
        // Passwords are stored encrypted, so the new one goes through Credentials.Encrypt before
        // the save.
        users[0].Password = Credentials.Encrypt("new-pw");
        proxy.SaveUsersDataChanges((AuthenticationDS.UsersDataTable)users.GetChanges());
        Assert.Equal("ann", server.Connect("ann", "new-pw").UserName);
        // Once the change is saved, the old password no longer signs in.
        Assert.Throws<CredentialSinkException>(() => server.Connect("ann", "ann-pw"));

        users = proxy.GetUsers();
        AuthenticationDS.UsersRow bob = users.NewUsersRow();
        bob.UserID = proxy.GetNextUniqueID(); bob.UserName = "bob"; bob.Password = Credentials.Encrypt("bob"); bob.RoleID = 3;
        users.AddUsersRow(bob);
        // A second user exceeds the licence, so the whole save is refused; the test checks the
        // message rather than the exception type.
        Exception refused = Assert.ThrowsAny<Exception>(() => proxy.SaveUsersDataChanges((AuthenticationDS.UsersDataTable)users.GetChanges()));
        Assert.Contains("maximum number of users", refused.Message);

        // the admin password is the administrator's own to change
        server.Connect("ann", "new-pw").RemoteDataProxy.ChangeAdminPassword(Credentials.Encrypt("ann-made"));
        // Ann's call goes through but leaves the admin password unchanged.
        Assert.Throws<CredentialSinkException>(() => server.Connect(RemotingServer.ADMIN_USER_NAME, "ann-made"));
        proxy.ChangeAdminPassword(Credentials.Encrypt("admin-made"));
        Assert.Equal("admin", server.Connect(RemotingServer.ADMIN_USER_NAME, "admin-made").UserName);
    }

    [Fact]
    public void UniqueIdsKeepGoingUpAcrossARestart()
    {
        int first = server.Connect().RemoteDataProxy.GetNextUniqueID();
        server.Stop();
        server.Start();
        // The id counter survives the restart: if the first call returned 7, the first call after
        // restarting returns 8.
        Assert.Equal(first + 1, server.Connect().RemoteDataProxy.GetNextUniqueID());
    }

    [Fact]
    public void ALockHeldByOneClientIsRefusedToAnotherUntilReleased()
    {
        RemotingClient ann = server.Connect("ann", "ann-pw");
        RemotingClient admin = server.Connect();
        int versionID = AddProjectVersion(admin.RemoteDataProxy);
        // The version row is read back to get its ProjectID, which is passed as the lock's parent
        // id.
        ProjectsDS.ProjectVersionsRow version = admin.RemoteDataProxy.GetProjectVersionsTable(admin.RemoteDataProxy.GetProjectsTable()[0].ProjectID)[0];
        Type type = typeof(ProjectsDS.ProjectVersionsRow);

        // The arguments are the row type, the item id, the parent id and the lock kind.
        Assert.True(ann.RemoteDataProxy.RequestExclusiveLock(type, versionID, version.ProjectID, ExclusiveItemLocksDS.ExclusiveLockType.Read));
        // While ann holds a read lock, another client gets neither a read lock nor a write lock on
        // the same version.
        Assert.False(admin.RemoteDataProxy.RequestExclusiveLock(type, versionID, version.ProjectID, ExclusiveItemLocksDS.ExclusiveLockType.Read));
        Assert.False(admin.RemoteDataProxy.RequestExclusiveLock(type, versionID, version.ProjectID, ExclusiveItemLocksDS.ExclusiveLockType.Write));
        // the lock on the version marks its project as in use too
        Assert.False(admin.RemoteDataProxy.RequestExclusiveLock(typeof(ProjectsDS.ProjectsRow), version.ProjectID, 0, ExclusiveItemLocksDS.ExclusiveLockType.Write));

        // The release names no item; it frees what this client holds.
        ann.RemoteDataProxy.ReleaseExclusiveLock();
        Assert.True(admin.RemoteDataProxy.RequestExclusiveLock(type, versionID, version.ProjectID, ExclusiveItemLocksDS.ExclusiveLockType.Write));
        // a client that has signed out holds nothing
        admin.CloseConnection();
        // Closing admin's connection freed its write lock, so ann can take one.
        Assert.True(ann.RemoteDataProxy.RequestExclusiveLock(type, versionID, version.ProjectID, ExclusiveItemLocksDS.ExclusiveLockType.Write));
        // a version locked for deletion lends none of its scripts to another client
        admin = server.Connect();
        int scriptID = admin.RemoteDataProxy.GetNextUniqueID();
        // With ann holding the version, admin is refused both a Delete and a Read lock on a script
        // under it, even one whose id is brand new.
        Assert.False(admin.RemoteDataProxy.RequestExclusiveLock(typeof(ScriptItemsDS.ScriptItemsRow), scriptID, versionID, ExclusiveItemLocksDS.ExclusiveLockType.Delete));
        Assert.False(admin.RemoteDataProxy.RequestExclusiveLock(typeof(ScriptItemsDS.ScriptItemsRow), scriptID, versionID, ExclusiveItemLocksDS.ExclusiveLockType.Read));
    }

    [Fact]
    public void ConcurrentCallsGetDistinctIdsTakeAndReleaseLocksAndLeaveNoRequestQueued()
    {
        // Four clients, two admins and two ann sessions, call the server at once.
        RemotingClient[] clients = { server.Connect(), server.Connect("ann", "ann-pw"), server.Connect(), server.Connect("ann", "ann-pw") };
        int[][] ids = new int[clients.Length][];
        Exception[] errors = new Exception[clients.Length];
        // Each thread writes only its own slot i in ids and errors, so the arrays need no locking.
        Thread[] threads = clients.Select((client, i) => new Thread(() =>
        {
            try
            {
                ids[i] = Enumerable.Range(0, 40).Select(n => client.RemoteDataProxy.GetNextUniqueID()).ToArray();
                for (int n = 0; n < 500; n++) client.RemoteDataProxy.TestConnection();
                for (int n = 0; n < 100; n++)
                {
                    // Each thread locks the project id equal to its own first id. The locks never
                    // overlap, so every request must succeed.
                    Assert.True(client.RemoteDataProxy.RequestExclusiveLock(typeof(ProjectsDS.ProjectsRow), ids[i][0], 0, ExclusiveItemLocksDS.ExclusiveLockType.Write));
                    client.RemoteDataProxy.ReleaseExclusiveLock();
                }
            }
            catch (Exception ex)
            {
                // Failures, assertions included, are caught and stored because an exception on
                // another thread never reaches xUnit.
                errors[i] = ex;
            }
        })).ToArray();
        foreach (Thread thread in threads) thread.Start();
        foreach (Thread thread in threads) thread.Join();

        // Every slot must still be null, meaning no thread failed.
        Assert.Equal(new Exception[clients.Length], errors);
        // 4 threads × 40 ids = 160, and all of them must be distinct.
        Assert.Equal(160, ids.SelectMany(i => i).Distinct().Count());
        // After every thread has joined, no request may be left in the proxy's queue.
        Assert.Equal(0, server.Proxy.QueueCount);
    }

    [Fact]
    public void CallsWithoutCredentialsAndCallsAfterAShutdownAreRefused()
    {
        RemotingClient ann = server.Connect("ann", "ann-pw");
        // A proxy taken straight from Activator.GetObject has no sign-in, so the service refuses
        // its calls.
        DataProxy bare = (DataProxy)Activator.GetObject(typeof(DataProxy), "ipc://" + TestServer.IpcPortName + "/" + TestServer.ServiceName);
        Assert.Throws<CredentialSinkException>(() => bare.GetProjectsTable());

        // The root channel token and the admin credential go into the logical call context, which
        // flows with remoting calls made from this thread.
        CallContext.LogicalSetData(DataProxy.CONTEXT_DATA_SECURITY_TOKEN, "ROOT_CHANNEL");
        CallContext.LogicalSetData(TokenCredential.CONTEXT_DATA_CREDENTIAL, new TokenCredential(RemotingServer.ADMIN_USER_NAME, "admin"));
        try
        {
            Assert.True(bare.ShutdownServer());
        }
        finally
        {
            // The slots are freed in finally so later calls from this thread do not carry root
            // rights.
            CallContext.FreeNamedDataSlot(DataProxy.CONTEXT_DATA_SECURITY_TOKEN);
            CallContext.FreeNamedDataSlot(TokenCredential.CONTEXT_DATA_CREDENTIAL);
        }
        // Once the server has shut down, an already signed-in client's call fails with
        // RemotingException.
        Assert.Throws<RemotingException>(() => ann.RemoteDataProxy.GetProjectsTable());
    }

    [Theory]
    [InlineData(ConnectionSettings.Protocol.Ipc)]
    [InlineData(ConnectionSettings.Protocol.Tcp)]
    [InlineData(ConnectionSettings.Protocol.Http)]
    public void SignInAndListingWorkOverEachProtocol(ConnectionSettings.Protocol protocol)
    {
        // The admin adds the data over the default connection, and ann then reads it over the
        // protocol under test.
        AddProjectVersion(server.Connect().RemoteDataProxy);
        RemotingClient ann = server.Connect("ann", "ann-pw", protocol);
        Assert.Equal("Billing", ann.RemoteDataProxy.GetProjectsTable().Single().ProjectName);
        Assert.Throws<CredentialSinkException>(() => server.Connect("ann", "wrong", protocol));
    }

    [Fact]
    public void TheAdminPasswordIsReloadedWhenTheSettingsFileChanges()
    {
        // a change seen while its writer still holds the file is not read, and the next is
        ServerSettingsDS loaded = server.Lib.ServerSettingsDataSet;
        // FileShare.None keeps the server from reading the file while this writer has it open.
        using (FileStream writer = new FileStream(TestServer.SettingsFile, FileMode.Append, FileAccess.Write, FileShare.None))
        {
            writer.WriteByte((byte)' ');
            writer.Flush();
            // Polls for up to 100 × 100 ms for the appended byte to change the server's loaded
            // settings object.
            for (int i = 0; i < 100 && server.Lib.ServerSettingsDataSet == loaded; i++)
            {
                Thread.Sleep(100);
            }
            // Holds the file a little longer before releasing it.
            Thread.Sleep(200);
        }
        ServerSettingsDS settings = new ServerSettingsDS(TestServer.SettingsFile);
        settings.LoadServerSettings();
        // This save is a second change, made after the file is free, and it carries a new admin
        // password.
        settings.ServerSettings[0].AdminPassword = Credentials.Encrypt("changed");
        settings.SaveServerSettings();
        // Polls until the server's encrypted admin password matches the new one, then proves it by
        // signing in with it.
        for (int i = 0; i < 100 && server.Proxy.EncryptedAdminPassword != Credentials.Encrypt("changed"); i++)
        {
            Thread.Sleep(100);
        }
        Assert.Equal("admin", server.Connect(RemotingServer.ADMIN_USER_NAME, "changed").UserName);
    }
}
