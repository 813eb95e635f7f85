/*
 * Round-trips the warehouse's typed DataSets (ProjectsDS, ScriptItemsDS, AuthenticationDS) through
 * XML files in a per-instance temporary folder. Each test saves rows through the class's Save
 * method, then opens a second instance on the same path and checks what Load reads back, which
 * shows the data reached the file rather than staying in memory. One test makes the folder the
 * current directory to resolve a relative path, so Dispose restores it before deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using ObdeTra.DBSignOff.ScriptWarehouse;
using Xunit;

public class DataLayerTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "dbsignoff-data-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured at construction so Dispose can put back the current directory that the script test
    /// changes; without it, later tests would resolve relative paths inside a deleted folder.
    /// </summary>
    private readonly string current = Environment.CurrentDirectory;

    public void Dispose()
    {
        // Restored before the delete, since the folder being deleted may be the current directory.
        Environment.CurrentDirectory = current;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    private string FilePath(string name) { return Path.Combine(folder, name); }

    [Fact]
    public void ProjectWithVersionIsSavedAndReadBack()
    {
        // The folder is not created in this test, so it expects ProjectsDS to load and save on a
        // path whose folder does not exist yet.
        ProjectsDS projects = new ProjectsDS(FilePath("ProjectsDS.xml"));
        projects.LoadProjectsDataSet();
        ProjectsDS.ProjectsDataTable changes = new ProjectsDS.ProjectsDataTable();
        ProjectsDS.ProjectsRow project = changes.NewProjectsRow();
        project.ProjectID = 7; project.ProjectName = "Billing"; project.ModifiedBy = "ann";
        changes.AddProjectsRow(project);
        projects.SaveProjectsDataSet(changes);
        ProjectsDS.ProjectVersionsDataTable versions = new ProjectsDS.ProjectVersionsDataTable();
        ProjectsDS.ProjectVersionsRow version = versions.NewProjectVersionsRow();
        version.ProjectVersionID = 8; version.ProjectID = 7; version.VersionName = "1.0"; version.ModifiedBy = "ann";
        versions.AddProjectVersionsRow(version);
        // Versions are saved in a second call, with the ID 7 of the project they belong to.
        projects.SaveProjectsDataSet(versions, 7);

        ProjectsDS reread = new ProjectsDS(FilePath("ProjectsDS.xml"));
        reread.LoadProjectsDataSet();
        Assert.Equal("Billing", reread.Projects.FindByProjectID(7).ProjectName);
        Assert.Equal(7, reread.ProjectVersions.FindByProjectVersionID(8).ProjectID);
        Assert.Equal("1.0", reread.ProjectVersions[0].VersionName);
        // ModifiedDate is never set in this test, so a value within the last minute shows that
        // saving stamps it.
        Assert.True(reread.Projects[0].ModifiedDate > DateTime.Now.AddMinutes(-1));
    }

    [Fact]
    public void ScriptWithTwoVersionsAndSignOffIsSavedAndActiveVersionFound()
    {
        // the path as the server builds it from the shipped settings: the relative root Warehouse
        // (in the temporary folder, made the current one) and the pattern {0}\{1}\ScriptItemsDS.xml
        Directory.CreateDirectory(folder);
        Environment.CurrentDirectory = folder;
        // With 1 and 2 the pattern gives Warehouse\1\2\ScriptItemsDS.xml, resolved against the
        // current directory set just above.
        string path = Path.Combine("Warehouse", string.Format("{0}\\{1}\\ScriptItemsDS.xml", 1, 2));
        ScriptItemsDS scripts = new ScriptItemsDS(path);
        scripts.LoadScriptItemsDataSet();
        ScriptItemsDS.ScriptItemsDataTable items = new ScriptItemsDS.ScriptItemsDataTable();
        ScriptItemsDS.ScriptItemsRow item = items.NewScriptItemsRow();
        item.ScriptID = 10; item.ProjectVersionID = 2; item.ScriptName = "create.sql"; item.Description = ""; item.RunOrder = 1;
        items.AddScriptItemsRow(item);
        ScriptItemsDS.ScriptVersionsDataTable versions = new ScriptItemsDS.ScriptVersionsDataTable();
        versions.AddScriptVersionsRow(11, item, 1, "create table a (x int)", DateTime.Now, "ann");
        versions.AddScriptVersionsRow(12, item, 2, "create table a (x int, y int)", DateTime.Now, "bob");
        item.ActiveVersionID = 12;
        // Each kind is saved with its owner ID: items with project version 2, versions with script
        // 10, sign-offs with none.
        scripts.SaveScriptItemsDataSet(items, 2);
        scripts.SaveScriptItemsDataSet(versions, 10);
        ScriptItemsDS.ScriptSignOffsDataTable signOffs = new ScriptItemsDS.ScriptSignOffsDataTable();
        ScriptItemsDS.ScriptSignOffsRow signOff = signOffs.NewScriptSignOffsRow();
        signOff.ScriptSignOffID = 13; signOff.ScriptID = 10; signOff.ScriptVersionID = 12; signOff.RunOrder = 1;
        signOff.SignOffState = (int)ScriptExecStatus.ExecutionSuccess; signOff.SignOffDate = DateTime.Now;
        signOffs.AddScriptSignOffsRow(signOff);
        scripts.SaveScriptItemsDataSet(signOffs);

        ScriptItemsDS reread = new ScriptItemsDS(path);
        reread.LoadScriptItemsDataSet();
        // Both versions are stored, but only the one that ActiveVersionID names, 12 and not 11, is
        // returned for version 2.
        ScriptItemsDS.ScriptVersionsRow[] active = reread.GetActiveScriptVersions(2);
        Assert.Single(active);
        Assert.Equal("create table a (x int, y int)", active[0].ScriptText);
        Assert.Equal(2, reread.ScriptVersions.Count);
        Assert.Equal(12, reread.ScriptSignOffs.FindByScriptID(10).ScriptVersionID);
        // An unknown project version gives an empty array rather than an exception.
        Assert.Empty(reread.GetActiveScriptVersions(3));
    }

    [Fact]
    public void UserWithRoleIsSavedAndDeletedUsersAreLeftOut()
    {
        AuthenticationDS authentication = new AuthenticationDS(FilePath("AuthenticationDS.xml"));
        authentication.LoadAuthenticationDataSet();
        AuthenticationDS.UsersDataTable users = new AuthenticationDS.UsersDataTable();
        // bob is saved with IsDeleted set, so he must be absent both from GetNonDeletedUsers and
        // from FindByUserName with these flags.
        foreach (var (id, name, deleted) in new[] { (1, "ann", false), (2, "bob", true) })
        {
            AuthenticationDS.UsersRow user = users.NewUsersRow();
            user.UserID = id; user.UserName = name; user.Password = "x"; user.IsDeleted = deleted;
            user.RoleID = (int)AuthenticationDS.UserRoles.DBA;
            users.AddUsersRow(user);
        }
        authentication.SaveAuthenticationDataSet(users);

        AuthenticationDS reread = new AuthenticationDS(FilePath("AuthenticationDS.xml"));
        reread.LoadAuthenticationDataSet();
        AuthenticationDS.UsersRow[] live = reread.Users.GetNonDeletedUsers();
        Assert.Equal(new[] { "ann" }, live.Select(u => u.UserName));
        // RoleID is stored as an int; EnumConverter maps it back to UserRoles.
        Assert.Equal(AuthenticationDS.UserRoles.DBA, EnumConverter.Int32ToEnum<AuthenticationDS.UserRoles>(live[0].RoleID));
        Assert.Single(reread.Users.FindByUserName("ann", false, false));
        Assert.Empty(reread.Users.FindByUserName("bob", false, false));
    }

    [Fact]
    public void ClientChangesAreMergedAndSaved()
    {
        ProjectsDS projects = new ProjectsDS(FilePath("ProjectsDS.xml"));
        projects.LoadProjectsDataSet();
        ProjectsDS.ProjectsDataTable seed = new ProjectsDS.ProjectsDataTable();
        foreach (int id in new[] { 1, 2 })
        {
            ProjectsDS.ProjectsRow row = seed.NewProjectsRow();
            row.ProjectID = id; row.ProjectName = "p" + id; row.ModifiedBy = "ann";
            seed.AddProjectsRow(row);
        }
        projects.SaveProjectsDataSet(seed);

        // the client holds a copy, changes it and sends only the changes
        ProjectsDS.ProjectsDataTable copy = DataUtility.CreateTable<ProjectsDS.ProjectsDataTable, ProjectsDS.ProjectsRow>(
            projects.Projects.Select(string.Empty, "ProjectName ASC") as ProjectsDS.ProjectsRow[]);
        copy.FindByProjectID(1).ProjectName = "renamed";
        copy.FindByProjectID(2).Delete();
        ProjectsDS.ProjectsRow added = copy.NewProjectsRow();
        added.ProjectID = 3; added.ProjectName = "p3"; added.ModifiedBy = "bob";
        copy.AddProjectsRow(added);
        projects.SaveProjectsDataSet((ProjectsDS.ProjectsDataTable)copy.GetChanges());

        ProjectsDS reread = new ProjectsDS(FilePath("ProjectsDS.xml"));
        reread.LoadProjectsDataSet();
        // After the merge, 2 is gone, 1 is renamed and 3 is added; the IDs are sorted because row
        // order is not the point.
        Assert.Equal(new[] { 1, 3 }, reread.Projects.Select(p => p.ProjectID).OrderBy(i => i));
        Assert.Equal("renamed", reread.Projects.FindByProjectID(1).ProjectName);
    }
}
