/*
 * Builds and refreshes a WinForms tree of warehouse data fetched through the session's remoting
 * proxy. The tree has a server root, Projects and Users folders, projects, project versions,
 * scripts and script versions. PopulateTree clears a node's children, refills them from fresh
 * server tables and recurses while a depth counter stays positive. CreateTreeNode stamps each node
 * with the tree's current generation, an int kept in TreeView.Tag, and attaches a menu built from
 * the session's access rights. Before refilling an existing record node, ResyncNode reloads its
 * row if the generation is stale, or reports the record gone so the parent is rebuilt.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;
using ObdeTra.DBSignOff.DataTools;
using ObdeTra.DBSignOff.RemotingLibrary;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.Utilities;

/// <summary>
/// Holds no tree state of its own. The data shown lives in each node's Tag row and Generation, so
/// one builder can be used for repeated rebuilds of the same TreeView.
/// </summary>
public sealed class TreeBuilder
{
    #region Properties
    /// <summary>
    /// Supplies the remoting client (server name, service name, data proxy) and the access rights
    /// that decide which folders and menu items appear.
    /// </summary>
    private AppSession session;
    #endregion Properties
    #region Functions
    public TreeBuilder(
        AppSession session
        )
    {
        this.session = session;
    }//public TreeBuilder(AppSession session)

    #region Helper
    /// <summary>
    /// Selection is reset first, then all nodes are removed; a later PopulateTree call with a null
    /// node builds a fresh root.
    /// </summary>
    public void ClearTree(TreeView tvTreeView)
    {
        //clear the selected node
        tvTreeView.SelectedNode = null;
        //clean the existing tree
        tvTreeView.Nodes.Clear();
    }//public void ClearTree(TreeView tvTreeView)

    /// <summary>
    /// Pass null to create the server root in the view, or pass a node to rebuild its children.
    /// Depth counts levels including the one being created: PopulateTree(tv, null, 2) makes the
    /// root and decrements to 1. It then recurses into the root, which decrements to 0 and adds the
    /// folder nodes without filling them. A depth of 1 on an existing node fills exactly its direct
    /// children. Existing children are discarded, so any expanded state below the node is lost.
    /// </summary>
    public void PopulateTree(TreeView tvTreeView, TreeNode tnExpandNode, Int32 intDoSubDepth)
    {

        // The node is cast to WarehouseTreeNode. ChildrenLoaded is set here, before any server
        // call, so it is true even if the server returns no children.
        if (null != tnExpandNode)//is it the root node
        {
            //clear the existing sub nodes
            tnExpandNode.Nodes.Clear();


            (tnExpandNode as WarehouseTreeNode).ChildrenLoaded = true;
        }//if

        //decrement the depth any way either it is the root node or sub node
        intDoSubDepth--;


        // Root case: the server row is built locally from the remoting client's names, not
        // fetched. While depth stays positive, the method recurses into the new root and returns;
        // otherwise the root is left without children.
        if (null == tnExpandNode)
        {
            //create the new node
            TreeNode tnNewNode = this.CreateTreeNode(tvTreeView,
                this.CreateServerRow(this.session.GetRemotingClient().ServerName,
                this.session.GetRemotingClient().ServiceName));


            if (intDoSubDepth > 0)
            {
                this.PopulateTree(tvTreeView, tnNewNode, intDoSubDepth);
                return;
            }
        }//if
        else
        {

            // The server root gets the two folder nodes; Users is created only when
            // CanViewBasic(ADMIN) passes. Depth is passed unchanged to each folder because it was
            // already decremented for this level. The root is then expanded so the folders show at
            // once.
            if (tnExpandNode.Tag is PlaceHolderDS.ServerRow)
            {//root server node useful for cleaner display
                //create the new node
                TreeNode tnProjects = this.CreateTreeNode(tnExpandNode,
                                            this.CreateFolderRow("Projects"));
                if (intDoSubDepth > 0)
                {
                    this.PopulateTree(tvTreeView, tnProjects, intDoSubDepth);
                }
                //should this node be shown
                if (this.session.GetAccessRights().CanViewBasic(AccessLevel.ADMIN)){
                    //create the new node
                    TreeNode tnUsers = this.CreateTreeNode(tnExpandNode,
                                                this.CreateFolderRow("Users"));
                    if (intDoSubDepth > 0)
                    {
                        this.PopulateTree(tvTreeView, tnUsers, intDoSubDepth);
                    }
                }
                tnExpandNode.Expand();
                return;
            }
            else if (tnExpandNode.Tag is PlaceHolderDS.FolderRow)
            {
                //if it is about projects
                if ((tnExpandNode.Tag as PlaceHolderDS.FolderRow).Name == "Projects")
                {
                    // Projects folder: one child per row of a freshly fetched projects table, each
                    // recursed into while depth remains.
                    ProjectsDS.ProjectsDataTable pdCurrent =
                        this.session.GetRemotingClient().RemoteDataProxy.GetProjectsTable();

                    foreach (ProjectsDS.ProjectsRow prCurrent in pdCurrent)
                    {
                        TreeNode tnChild = this.CreateTreeNode(tnExpandNode,
                                            prCurrent);
                        if (intDoSubDepth > 0)
                        {
                            this.PopulateTree(tvTreeView, tnChild, intDoSubDepth);
                        }

                    }//foreach (ProjectsRow prCurrent in pdCurrent)
                }
                else if ((tnExpandNode.Tag as PlaceHolderDS.FolderRow).Name == "Users")
                {
                    // The Users folder lists rows from the whole users table fetched from the
                    // server.
                    AuthenticationDS.UsersDataTable udCurrent =
                        this.session.GetRemotingClient().RemoteDataProxy.GetUsers();

                    foreach (AuthenticationDS.UsersRow usrCurrent in udCurrent)
                    {
                        // Rows flagged deleted are skipped, so a deleted user never gets a node.
                        // User nodes are leaves and are not recursed into.
                        if (usrCurrent.IsDeleted)
                            continue;

                        TreeNode tnChild = this.CreateTreeNode(tnExpandNode,
                                            usrCurrent);

                    }//foreach (UsersRow usrCurrent in udCurrent)
                }//if ((tnExpandNode.Tag as PlaceHolderDS.FolderRow).Name == "Projects")
            }//else if (tnExpandNode.Tag is PlaceHolderDS.FolderRow)
            else if (tnExpandNode.Tag is ProjectsDS.ProjectsRow)
            {
                // ResyncNode may replace the node's Tag with a fresh row, but prCurrent still
                // holds the row read before the call. Only ProjectID is used afterwards, and that
                // is the key the fresh row was found by, so the value is the same.
                ProjectsDS.ProjectsRow prCurrent = (tnExpandNode.Tag as ProjectsDS.ProjectsRow);

                //is this sync able
                if (!this.ResyncNode(tnExpandNode, prCurrent))
                {
                    // The project no longer exists on the server, so the parent folder is rebuilt
                    // with depth 1. That drops this node and lists the current projects; this
                    // node's own children are not loaded.
                    this.PopulateTree(tvTreeView, tnExpandNode.Parent, 1);
                    return;
                }//if (this.ResyncNode(tnExpandNode, prCurrent))


                // Versions are fetched for this project's id; each becomes a child and is recursed
                // into while depth remains.
                ProjectsDS.ProjectVersionsDataTable pvdCurrent =
                    this.session.GetRemotingClient().RemoteDataProxy.GetProjectVersionsTable(prCurrent.ProjectID);

                foreach (ProjectsDS.ProjectVersionsRow pvrCurrent in pvdCurrent)
                {
                    TreeNode tnChild = this.CreateTreeNode(tnExpandNode,
                                        pvrCurrent);
                    if (intDoSubDepth > 0)
                    {
                        this.PopulateTree(tvTreeView, tnChild, intDoSubDepth);
                    }
                }//foreach (ProjectVersionsRow pvrCurrent in pvdCurrent)
            }
            else if (tnExpandNode.Tag is ProjectsDS.ProjectVersionsRow)
            {
                ProjectsDS.ProjectVersionsRow pvrCurrent = (tnExpandNode.Tag as ProjectsDS.ProjectVersionsRow);

                //is this sync able
                if (!this.ResyncNode(tnExpandNode, pvrCurrent))
                {
                    // A version that has vanished from the server is handled as for projects: its
                    // parent project node is rebuilt one level deep.
                    this.PopulateTree(tvTreeView, tnExpandNode.Parent, 1);
                    return;
                }//if (this.ResyncNode(tnExpandNode, pvrCurrent))

                ScriptItemsDS.ScriptItemsDataTable ptdCurrent =
                    this.session.GetRemotingClient().RemoteDataProxy.GetScriptItemsTable(pvrCurrent.ProjectVersionID);

                foreach (ScriptItemsDS.ScriptItemsRow ptrCurrent in ptdCurrent)
                {

                    TreeNode tnChild = this.CreateTreeNode(tnExpandNode,
                                        ptrCurrent);
                    // Unlike other levels, every script child is recursed into whatever the depth,
                    // so each script node gets its versions at once. The new child's generation
                    // already matches the tree, so its ResyncNode makes no server call.
                    this.PopulateTree(tvTreeView, tnChild, intDoSubDepth);
                }//foreach (ScriptItemsRow ptrCurrent in ptdCurrent)
            }//else if (tnExpandNode.Tag is ProjectVersionsRow)
            else if (tnExpandNode.Tag is ScriptItemsDS.ScriptItemsRow)
            {
                // Script node: the same stale check, then versions are fetched by both the project
                // version id and the script id.
                ScriptItemsDS.ScriptItemsRow ptrCurrent = (tnExpandNode.Tag as ScriptItemsDS.ScriptItemsRow);

                //can we find the document on the server
                if (!this.ResyncNode(tnExpandNode, ptrCurrent))
                {
                    this.PopulateTree(tvTreeView, tnExpandNode.Parent, 1);
                    return;
                }

                ScriptItemsDS.ScriptVersionsDataTable pvdCurrent =
                    this.session.GetRemotingClient().RemoteDataProxy.GetScriptVersionsTable(
                       ptrCurrent.ProjectVersionID,
                    ptrCurrent.ScriptID);

                foreach (ScriptItemsDS.ScriptVersionsRow pvrCurrent in pvdCurrent)
                {
                    // Script version nodes are leaves. They are never recursed into, and
                    // ResyncNode has no branch for them.
                    TreeNode tnChild = this.CreateTreeNode(tnExpandNode,
                                        pvrCurrent);
                }//foreach (ScriptVersionsRow pvrCurrent in pvdCurrent)

            }//else if (tnExpandNode.Tag is ScriptItemsRow)
            else if (tnExpandNode.Tag is AuthenticationDS.UsersRow)
            {
                // Users have no children to load. The resync only refreshes the name, or rebuilds
                // the parent folder if the user is gone; execution then falls through to the final
                // return.
                AuthenticationDS.UsersRow usrCurrent = (tnExpandNode.Tag as AuthenticationDS.UsersRow);

                //is this sync able
                if (!this.ResyncNode(tnExpandNode, usrCurrent))
                {
                    this.PopulateTree(tvTreeView, tnExpandNode.Parent, 1);
                }
            }
        }//else

        return;//do nothing
    }//public void PopulateTree(TreeView tvTreeView, TreeNode tnExpandNode, Int32 intDoSubDepth)

    private TreeNode CreateTreeNode(TreeView tvTreeView, DataRow drData)
    {
        // Adds a top-level node directly to the view; used only for the server root.
        return (this.CreateTreeNode(tvTreeView, null, drData));
    }//private TreeNode CreateTreeNode(TreeView tvTreeView, DataRow drData)

    private TreeNode CreateTreeNode(TreeNode tnParent, DataRow drData)
    {
        // Adds a child under tnParent; the view is reached later through the parent.
        return (this.CreateTreeNode(null, tnParent, drData));
    }//private TreeNode CreateTreeNode(TreeNode tnParent, DataRow drData)

    /// <summary>
    /// Exactly one target is used: a null view means the node goes under tnParent, which must then
    /// be non-null.
    /// </summary>
    private TreeNode CreateTreeNode(TreeView tvTreeView, TreeNode tnParent, DataRow drData)
    {

        // Created as a WarehouseTreeNode because Generation is set, and ChildrenLoaded later set,
        // by casting to that type.
        TreeNode tnTree =new WarehouseTreeNode();

        // Attaching comes before anything else because tnTree.TreeView stays null until the node
        // is in a tree, and the generation is read from it. TreeView.Tag must hold a boxed int or
        // that cast throws.
        if (null == tvTreeView)
        {//no tree view means added to the parent node

            tnParent.Nodes.Add(tnTree);
        }//if (null == tvTreeView)
        else
        {


            tvTreeView.Nodes.Add(tnTree);
        }//else



        (tnTree as WarehouseTreeNode).Generation = (int)tnTree.TreeView.Tag;
        // The row's runtime type name is used as the icon key, such as the full name of
        // ProjectsDS.ProjectsRow; an image list entry with that key supplies the icon.
        tnTree.ImageKey = drData.GetType().ToString();
        tnTree.SelectedImageKey = drData.GetType().ToString();

        if (drData is PlaceHolderDS.ServerRow)
        {
            PlaceHolderDS.ServerRow srData = drData as PlaceHolderDS.ServerRow;
            // Text reads service then server, e.g. service "svc" on server "host" gives "svc ->
            // host".
            tnTree.Text = tnTree.Name = String.Format("{0} -> {1}",
                srData.ServiceName,
                srData.ServerName);
            tnTree.Tag = srData;
        }
        else if (drData is PlaceHolderDS.FolderRow)
        {
            PlaceHolderDS.FolderRow frData = drData as PlaceHolderDS.FolderRow;
            // The display text becomes "Current Projects" or "Current Users", but the row's Name
            // keeps the bare word that PopulateTree and BuildContextMenu compare against.
            tnTree.Text = tnTree.Name = String.Format("Current {0}",
                frData.Name);
            tnTree.Tag = frData;
        }
        else if (drData is ProjectsDS.ProjectsRow)
        {
            ProjectsDS.ProjectsRow prData = drData as ProjectsDS.ProjectsRow;
            tnTree.Text = tnTree.Name = prData.ProjectName;
            tnTree.Tag = prData; 
        }
        else if (drData is ProjectsDS.ProjectVersionsRow)
        {
            ProjectsDS.ProjectVersionsRow pvData = drData as ProjectsDS.ProjectVersionsRow;
            tnTree.Text = tnTree.Name = pvData.VersionName;
            tnTree.Tag = pvData;
        }
        else if (drData is ScriptItemsDS.ScriptItemsRow)
        {
            ScriptItemsDS.ScriptItemsRow ptData = drData as ScriptItemsDS.ScriptItemsRow;
            tnTree.Text = tnTree.Name = ptData.ScriptName;
            tnTree.Tag = ptData;
        }
        else if (drData is ScriptItemsDS.ScriptVersionsRow)
        {
            ScriptItemsDS.ScriptVersionsRow pvData = drData as ScriptItemsDS.ScriptVersionsRow;
            // The active version is read from the parent script row, so version rows must be added
            // under a node whose Tag is a ScriptItemsRow. A match swaps the icon to the script
            // icon to mark the active version.
            int activeVer = (tnParent.Tag as ScriptItemsDS.ScriptItemsRow).ActiveVersionID;
            if (pvData.ScriptVersionID == activeVer){
                tnTree.ImageKey = typeof(ScriptItemsDS.ScriptItemsRow).ToString();
                tnTree.SelectedImageKey = typeof(ScriptItemsDS.ScriptItemsRow).ToString();
            }
            // e.g. VersionNum 3 and CreatedBy "ops" gives "3 -> ops".
            tnTree.Text = tnTree.Name = pvData.VersionNum.ToString() +
                " -> " + pvData.CreatedBy;
            tnTree.Tag = pvData;
        }
        else if (drData is AuthenticationDS.UsersRow)
        {
            AuthenticationDS.UsersRow user = drData as AuthenticationDS.UsersRow;
            tnTree.Text = tnTree.Name = user.UserName;
            tnTree.Tag = user;
        }
        else
        {
            // Any other row type gets fixed text, no Name and a null Tag. PopulateTree finds no
            // branch for it, and BuildContextMenu adds only the common items.
            tnTree.Text = "Level One > Level Two > Level Three";
            tnTree.Tag = null;
        }

        //create the context menu for each node on the fly
        tnTree.ContextMenuStrip = this.BuildContextMenu(tnTree);

        return tnTree;
    }//private TreeNode CreateTreeNode(TreeView tvTreeView, TreeNode tnParent, DataRow drData)

    /// <summary>
    /// Returns true when the node can be expanded with its current data, false when its record is
    /// gone from the server. Nodes stamped in the current generation skip the server entirely.
    /// Stale ones refetch the table that holds their record, look it up by key, and take the fresh
    /// row and its name as Tag, Text and Name. Rows of other types are only restamped.
    /// </summary>
    private Boolean ResyncNode(TreeNode tnNode, DataRow drData)
    {
        //the node was loaded in the current tree generation, nothing to pull from the server
        if ((tnNode as WarehouseTreeNode).Generation ==
            (int)tnNode.TreeView.Tag)
        {
            //server and client are in sync
            return true;
        }//if

        //find the data and if it exists update it
        if (drData is ProjectsDS.ProjectsRow)
        {
            //re-synchronize the data relations
            ProjectsDS.ProjectsDataTable pdCurrent =
                        this.session.GetRemotingClient().RemoteDataProxy.GetProjectsTable();

            // Looks up the old row's ProjectID in the refetched table; null means the project was
            // removed.
            ProjectsDS.ProjectsRow prCurrent = pdCurrent.FindByProjectID((drData as ProjectsDS.ProjectsRow).ProjectID);

            if (null == prCurrent)
            {
                return false;
            }
            {//reevaluate
                tnNode.Text = tnNode.Name = prCurrent.ProjectName;
                tnNode.Tag = prCurrent;
            }
        }
        else if (drData is ProjectsDS.ProjectVersionsRow)
        {//re-synchronize the data relations

            ProjectsDS.ProjectVersionsDataTable pdCurrent =
                        this.session.GetRemotingClient().RemoteDataProxy.GetProjectVersionsTable(
                        (drData as ProjectsDS.ProjectVersionsRow).ProjectID
                        );

            // Refetches the versions of the owning project and finds this version by its id.
            ProjectsDS.ProjectVersionsRow pvrCurrent = pdCurrent.FindByProjectVersionID((drData as ProjectsDS.ProjectVersionsRow).ProjectVersionID);

            if (null == pvrCurrent)
            {
                return false;
            }
            //reevaluate
            tnNode.Text = tnNode.Name = pvrCurrent.VersionName;
            tnNode.Tag = pvrCurrent;
        }//else if (drData is ProjectVersionsRow)
        else if (drData is ScriptItemsDS.ScriptItemsRow)
        {//re-synchronize the data relations

            ScriptItemsDS.ScriptItemsDataTable ptdCurrent =
                        this.session.GetRemotingClient().RemoteDataProxy.GetScriptItemsTable(
                        (drData as ScriptItemsDS.ScriptItemsRow).ProjectVersionID
                        );

            // Refetches the scripts of the owning project version and finds this script by its id.
            ScriptItemsDS.ScriptItemsRow ptrCurrent = ptdCurrent.FindByScriptID((drData as ScriptItemsDS.ScriptItemsRow).ScriptID);

            if (null == ptrCurrent)
            {//assuming the pased rows can be trusted
                return false;
            }

            //reevaluate
            tnNode.Text = tnNode.Name = ptrCurrent.ScriptName;
            tnNode.Tag = ptrCurrent;
        }//else if (drData is ScriptItemsRow)
        else if (drData is AuthenticationDS.UsersRow)
        {//re-synchronize the data relations

            AuthenticationDS.UsersDataTable udCurrent =
                        this.session.GetRemotingClient().RemoteDataProxy.GetUsers();

            // A found row is accepted whatever its IsDeleted flag; only the Users folder listing
            // filters deleted users.
            AuthenticationDS.UsersRow ucCurrent = udCurrent.FindByUserID((drData as AuthenticationDS.UsersRow).UserID);

            if (null == ucCurrent)
            {//assuming the pased rows can be trusted
                return false;
            }

            //reevaluate
            tnNode.Text = tnNode.Name = ucCurrent.UserName;
            tnNode.Tag = ucCurrent;
        }//else if (drData is UsersRow)

        (tnNode as WarehouseTreeNode).Generation =
            (int)tnNode.TreeView.Tag;

        // Because the node was restamped just above, later expansions of it in this generation
        // skip the server call.
        return true;
    }//private Boolean ResyncNode(TreeNode tnNode, DataRow drData)

    #region Context Menu
    /// <summary>
    /// Builds a fresh menu per node whose items call handlers on the WarehouseBrowser that owns the
    /// view. Which items appear depends on the node's row type and on CanAccess checks.
    /// </summary>
    private ContextMenuStrip BuildContextMenu(TreeNode tnTree)
    {
        ContextMenuStrip rmContext = new ContextMenuStrip();

        //should this node be shown
        if (null == rmContext.Tag)
        {

            // A fresh strip's Tag is null, so the node is always stored here, linking the menu to
            // the node it was built for.
            rmContext.Tag = tnTree;
        }


        // The view's parent control must be a WarehouseBrowser; otherwise frmParent is null and
        // taking any handler from it throws, even for the common Properties item.
        WarehouseBrowser frmParent = tnTree.TreeView.Parent as WarehouseBrowser;

        {
            //if this is child then the action is different from the root

            if (tnTree.Tag is PlaceHolderDS.ServerRow)
            {//root server node useful for cleaner display

                rmContext.Items.Add("Sync.", null, frmParent.OnDisconnectClick);
            } 
            else if (tnTree.Tag is PlaceHolderDS.FolderRow)
            {
                if ((tnTree.Tag as PlaceHolderDS.FolderRow).Name == "Projects")
                {
                    //should this node be shown
                    if (this.session.GetAccessRights().CanAccess(AccessLevel.OWNER))
                    {
                        rmContext.Items.Add("New Project", null, frmParent.OnAddChildClick);
                    }
                }
                else if ((tnTree.Tag as PlaceHolderDS.FolderRow).Name == "Users")
                {
                    if (this.session.GetAccessRights().CanAccess(AccessLevel.ADMIN))
                    {
                        rmContext.Items.Add("New User", null, frmParent.OnAddChildClick);
                    }
                }
            }
            else if (tnTree.Tag is ProjectsDS.ProjectsRow)
            {
                //add a project version
                //should this node be shown
                if (this.session.GetAccessRights().CanAccess(AccessLevel.MANAGE))
                {
                    rmContext.Items.Add("New Project Version", null, frmParent.OnAddChildClick);
                }

                //should this node be shown
                if (this.session.GetAccessRights().CanAccess(AccessLevel.OWNER))
                {
                    rmContext.Items.Add("Rename Project", null, frmParent.OnEditClick);
                }

            }
            else if (tnTree.Tag is ProjectsDS.ProjectVersionsRow)
            {
                //should this node be shown
                if (this.session.GetAccessRights().CanAccess(AccessLevel.EDIT))
                {
                    rmContext.Items.Add("New Script", null, frmParent.OnAddChildClick);
                }

                if (this.session.GetAccessRights().CanAccess(AccessLevel.MANAGE))
                {
                    rmContext.Items.Add("Rename Version", null, frmParent.OnEditClick);
                }

                // Separates the checked items from Make Active and Run Scripts, which are added to
                // every version node without an access check.
                rmContext.Items.Add("-");

                rmContext.Items.Add("Make Active", null,
                            frmParent.OnRunScriptsClick);

                rmContext.Items.Add("Run Scripts", null, frmParent.OnRunHistoryClick);

            }
            else if (tnTree.Tag is ScriptItemsDS.ScriptItemsRow)
            {
                //should this node be shown
                if (this.session.GetAccessRights().CanAccess(AccessLevel.EDIT))
                {
                    rmContext.Items.Add("Rename Script", null, frmParent.OnEditClick);
                }

                if (this.session.GetAccessRights().CanAccess(AccessLevel.EDIT))
                {

                    rmContext.Items.Add("Edit Script Code", null,
                                frmParent.OnInsertScriptBeforeClick);

                    rmContext.Items.Add("Delete Script Code", null,
                                frmParent.OnInsertScriptAfterClick);
                }                
            }
            else if (tnTree.Tag is ScriptItemsDS.ScriptVersionsRow)
            {
                //nothing to do for now
            }
            else if (tnTree.Tag is AuthenticationDS.UsersRow)
            {
                //should this node be shown
                if (this.session.GetAccessRights().CanAccess(AccessLevel.ADMIN))
                {
                    rmContext.Items.Add("Edit User", null, frmParent.OnEditClick);
                }
            }


            // Every node's menu ends with a separator and Properties, including script version and
            // placeholder nodes.
            rmContext.Items.Add("-");
            rmContext.Items.Add("Properties", null,
                frmParent.OnRefreshClick);
        }

        return rmContext;
    }//private ContextMenuStrip BuildContextMenu(TreeNode tnTree)

    /// <summary>
    /// Each folder gets its own one-row table. The row is added to that table so it is an attached
    /// row, not a detached one.
    /// </summary>
    private PlaceHolderDS.FolderRow CreateFolderRow(String strName)
    {
        PlaceHolderDS.FolderDataTable folderData = new PlaceHolderDS.FolderDataTable();

        PlaceHolderDS.FolderRow frData = folderData.NewFolderRow();
        frData.Name = strName;
        folderData.AddFolderRow(frData);

        return frData;
    }//private PlaceHolderDS.FolderRow CreateFolderRow(String strName)

    //create server node
    private PlaceHolderDS.ServerRow CreateServerRow(String strServername, String strServicename)
    {
        // Same pattern for the server root row; PopulateTree passes in the names from the remoting
        // client.
        PlaceHolderDS.ServerDataTable seData = new PlaceHolderDS.ServerDataTable();

        PlaceHolderDS.ServerRow seRow = seData.NewServerRow();
        seRow.ServerName = strServername;
        seRow.ServiceName = strServicename;
        seData.AddServerRow(seRow);

        return seRow;
    }//private PlaceHolderDS.ServerRow CreateServerRow(String strServername, String strServicename)
    #endregion Context Menu
    #endregion Helper
    #endregion Functions
}//public sealed class TreeBuilder
