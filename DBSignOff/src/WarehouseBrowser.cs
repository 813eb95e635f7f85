/*
 * A WinForms user control shows the script warehouse as a tree, with a toolbar for signing in,
 * closing the connection and refreshing. After Attach hands it the session, a successful sign-in
 * through a login dialog rebuilds the whole tree. From then on, expanding or selecting a node
 * loads its children on demand through the session's tree builder. Context-menu handlers read the
 * target node from the menu strip's Tag and pass it to RunNodeAction, which picks a dialog by the
 * node's row type and reloads the affected node afterwards. Load failures and explicit disconnects
 * both go through DeleteConnection, which closes the remote connection, clears the tree and raises
 * the closed event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.RemotingLibrary;
using System.Runtime.Remoting;


public sealed partial class WarehouseBrowser : UserControl {
    IContainer components;
    TreeView ProjectExplorerTreeView;
    ToolStrip ProjectExplorerToolStrip;
    ToolStripButton ProjectExplorerAddConnectionToolStripButton;
    ToolStripButton ProjectExplorerCloseConnectionToolStripButton;
    ToolStripButton ProjectExplorerRefreshToolStripButton;
    /// <summary>
    /// Holds the most recent login dialog; it is disposed as soon as that dialog returns.
    /// </summary>
    DialogHost _ConnectionForm;
    /// <summary>
    /// Session set by Attach and shared with the tree builder and every editor dialog; every
    /// handler that touches the connection or tree goes through it.
    /// </summary>
    AppSession _ClientViewFacade;

    //Events
    EventHandler _DataChangedHandler;
    /// <summary>
    /// Multicast delegates combined and split only through the synchronized add/remove methods
    /// below; both are invoked without a null check.
    /// </summary>
    EventHandler _ClosedHandler;

    /// <summary>
    /// Only builds the controls; Attach must run before any toolbar or tree event, since those
    /// handlers use the session.
    /// </summary>
    public WarehouseBrowser() {
        InitializeComponent();
    }
    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The sign-in button shows text only, while close and refresh show only their images. The tree
    /// fills the space below the 25-pixel tool strip and accepts drops.
    /// </summary>
    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WarehouseBrowser));
        this.ProjectExplorerTreeView = new System.Windows.Forms.TreeView();
        this.ProjectExplorerToolStrip = new System.Windows.Forms.ToolStrip();
        this.ProjectExplorerAddConnectionToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.ProjectExplorerCloseConnectionToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.ProjectExplorerRefreshToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.ProjectExplorerToolStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // Initialize tree view control.
        // 
        this.ProjectExplorerTreeView.AllowDrop = true;
        this.ProjectExplorerTreeView.BackColor = System.Drawing.SystemColors.Window;
        this.ProjectExplorerTreeView.Cursor = System.Windows.Forms.Cursors.Default;
        this.ProjectExplorerTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
        this.ProjectExplorerTreeView.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(160)))), ((int)(((byte)(160)))));
        this.ProjectExplorerTreeView.Location = new System.Drawing.Point(0, 25);
        this.ProjectExplorerTreeView.Name = "ProjectExplorerTreeView";
        this.ProjectExplorerTreeView.ShowNodeToolTips = true;
        this.ProjectExplorerTreeView.Size = new System.Drawing.Size(221, 394);
        this.ProjectExplorerTreeView.TabIndex = 0;
        this.ProjectExplorerTreeView.Text = "TreeView1";
        this.ProjectExplorerTreeView.Click += new System.EventHandler(this.ProjectExplorerTreeView_Clicked);
        // 
        // Initialize tool strip control.
        // 
        this.ProjectExplorerToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.ProjectExplorerToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.ProjectExplorerAddConnectionToolStripButton,
        this.ProjectExplorerCloseConnectionToolStripButton,
        this.ProjectExplorerRefreshToolStripButton});
        this.ProjectExplorerToolStrip.Location = new System.Drawing.Point(0, 0);
        this.ProjectExplorerToolStrip.Name = "ProjectExplorerToolStrip";
        this.ProjectExplorerToolStrip.Size = new System.Drawing.Size(221, 25);
        this.ProjectExplorerToolStrip.TabIndex = 1;
        this.ProjectExplorerToolStrip.Text = "ProjectExplorerToolStrip";
        // 
        // ProjectExplorerAddConnectionToolStripButton
        // 
        this.ProjectExplorerAddConnectionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.ProjectExplorerAddConnectionToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("ProjectExplorerAddConnectionToolStripButton.Image")));
        this.ProjectExplorerAddConnectionToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.ProjectExplorerAddConnectionToolStripButton.Name = "ProjectExplorerAddConnectionToolStripButton";
        this.ProjectExplorerAddConnectionToolStripButton.Size = new System.Drawing.Size(56, 22);
        this.ProjectExplorerAddConnectionToolStripButton.Text = "Sign In";
        this.ProjectExplorerAddConnectionToolStripButton.Click += new System.EventHandler(this.ProjectExplorerAddConnectionToolStripButton_Clicked);
        // 
        // ProjectExplorerCloseConnectionToolStripButton
        // 
        this.ProjectExplorerCloseConnectionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.ProjectExplorerCloseConnectionToolStripButton.Image = ImageResources.GetCloseConnectionBitmap();
        this.ProjectExplorerCloseConnectionToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.ProjectExplorerCloseConnectionToolStripButton.Name = "ProjectExplorerCloseConnectionToolStripButton";
        this.ProjectExplorerCloseConnectionToolStripButton.Size = new System.Drawing.Size(23, 22);
        this.ProjectExplorerCloseConnectionToolStripButton.Text = "toolStripButton2";
        this.ProjectExplorerCloseConnectionToolStripButton.Click += new System.EventHandler(this.ProjectExplorerCloseConnectionToolStripButton_Clicked);
        // 
        // ProjectExplorerRefreshToolStripButton
        // 
        this.ProjectExplorerRefreshToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.ProjectExplorerRefreshToolStripButton.Image = ImageResources.GetRefreshBitmap();
        this.ProjectExplorerRefreshToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.ProjectExplorerRefreshToolStripButton.Name = "ProjectExplorerRefreshToolStripButton";
        this.ProjectExplorerRefreshToolStripButton.Size = new System.Drawing.Size(23, 22);
        this.ProjectExplorerRefreshToolStripButton.Text = "toolStripButton1";
        this.ProjectExplorerRefreshToolStripButton.Click += new System.EventHandler(this.ProjectExplorerRefreshToolStripButton_Clicked);
        // 
        // WarehouseBrowser
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.ProjectExplorerTreeView);
        this.Controls.Add(this.ProjectExplorerToolStrip);
        this.Name = "ExplorerTreeViewUserControl";
        this.Size = new System.Drawing.Size(221, 419);
        this.ProjectExplorerToolStrip.ResumeLayout(false);
        this.ProjectExplorerToolStrip.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    //Events
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddDataChangedHandler(EventHandler eventHandler)
    {
        // Synchronized on an instance method locks on this control, so concurrent add/remove calls
        // cannot lose a handler from the combined delegate.
        _DataChangedHandler += eventHandler;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveDataChangedHandler(EventHandler eventHandler)
    {
        _DataChangedHandler -= eventHandler;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddClosedHandler(EventHandler eventHandler)
    {
        _ClosedHandler += eventHandler;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveClosedHandler(EventHandler eventHandler)
    {
        _ClosedHandler -= eventHandler;
    }
    //

    public void Attach(AppSession facade) {
        _ClientViewFacade = facade;
        // Gives the session a reference to this control's tree view.
        _ClientViewFacade.treeView = ProjectExplorerTreeView;
        ProjectExplorerTreeView.HideSelection = false;
        // BeforeSelect is routed to the same handler as BeforeExpand, so selecting a node also
        // loads its children if they are not loaded yet.
        ProjectExplorerTreeView.BeforeExpand += new TreeViewCancelEventHandler(ProjectExplorerTreeView_BeforeExpand);
        ProjectExplorerTreeView.BeforeSelect += new TreeViewCancelEventHandler(ProjectExplorerTreeView_BeforeExpand);
        ProjectExplorerTreeView.MouseDown += new MouseEventHandler(ProjectExplorerTreeView_MouseDown);
        ProjectExplorerAddConnectionToolStripButton.ToolTipText = "Sign In to ScriptWarehouse";
        SetTreeViewImageLists();
        // Starts in the signed-out state: sign-in enabled, close and refresh disabled.
        SetExplorerEnabled(false);
    }

    public void OnSaveSettingsRequested(object sender, System.EventArgs e) {
        // Saving settings is delegated entirely to the session.
        _ClientViewFacade.SaveSettings();
    }
    private void ExpandTreeView(TreeView treeViewControl, TreeNode parentNode) {
        //Turn off events for ExpandBefore, BeforeSelect.
        ProjectExplorerTreeView.BeforeExpand -= new TreeViewCancelEventHandler(ProjectExplorerTreeView_BeforeExpand);
        // Both handlers are detached so that nodes added by PopulateTree, and the default
        // selection below, do not re-enter this method through BeforeExpand/BeforeSelect.
        ProjectExplorerTreeView.BeforeSelect -= new TreeViewCancelEventHandler(ProjectExplorerTreeView_BeforeExpand);


        System.Windows.Forms.Cursor currentCursor = this.Cursor;
        this.Cursor = Cursors.WaitCursor;
        // Counts calls to this method in the tree's Tag: a null Tag becomes 1, then each later
        // call adds one (1, 2, 3...).
        if (ProjectExplorerTreeView.Tag == null)
            ProjectExplorerTreeView.Tag = 1;
        else
            ProjectExplorerTreeView.Tag = (int)ProjectExplorerTreeView.Tag + 1;

        // Stays empty unless a catch block fills it; the finally block uses its length to decide
        // whether to report and disconnect.
        string errorMessage = string.Empty;

        //Always show the server/folder structure.
        int intTreeDepth = 1;
        try
        {
            // A full rebuild clears every node and starts a fresh TreeBuilder, and it passes depth
            // 2 instead of 1 to PopulateTree.
            if (parentNode == null)
            {
                ProjectExplorerTreeView.Nodes.Clear();
                _ClientViewFacade.treeBuilder = new TreeBuilder(_ClientViewFacade);
                intTreeDepth = 2;
            }

            //This call will eventually fail if the connection is not open.
            _ClientViewFacade.treeBuilder.PopulateTree(treeViewControl,parentNode,intTreeDepth);

            //Always select the first node by default.
            if (parentNode == null)
                ProjectExplorerTreeView.SelectedNode = ProjectExplorerTreeView.Nodes[0];

            // Restores the cursor on the success path; the assignment after the finally block
            // restores it again and also covers the error path.
            this.Cursor = currentCursor;

            // Re-attached only after a successful load, which restores lazy loading on expand and
            // select.
            ProjectExplorerTreeView.BeforeExpand += new TreeViewCancelEventHandler(ProjectExplorerTreeView_BeforeExpand);
            ProjectExplorerTreeView.BeforeSelect += new TreeViewCancelEventHandler(ProjectExplorerTreeView_BeforeExpand);
       }
        catch (CredentialSinkException ex)
        {
            // Credential errors carry their own message, which is shown as-is.
            errorMessage = ex.Message;
        }
        catch (System.Exception)
        {
            // Any other failure is reported with one generic connection message instead of the
            // exception text.
            errorMessage = "Unable to connect to server.  Please check connection and try again.";
        }
        finally
        {
            //Only show one exception at a time.
            if (errorMessage.Length > 0)
            {
                // One message box per call, followed by a full disconnect, so a failed load never
                // leaves a partly built tree connected.
                MessageBox.Show("An error occurred when expanding the Project Explorer tree: " + errorMessage, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                
                //Remove the server connection.
                DeleteConnection();
            }
        }

        this.Cursor = currentCursor;
    }

    private void ProjectExplorerTreeView_Clicked(object sender, EventArgs e) {
    }

    private void ProjectExplorerTreeView_DragEnter(object sender, DragEventArgs e) {
    }

    private void ProjectExplorerTreeView_DragDrop(object sender, DragEventArgs e) {
    }

    private void ProjectExplorerAddConnectionToolStripButton_Clicked(object sender, EventArgs e) {
        // The login form receives the session, so a successful sign-in leaves the connection open
        // on it before OK is returned.
        _ConnectionForm = new DialogHost(new LoginForm(_ClientViewFacade));
        DialogResult dialogResult = _ConnectionForm.ShowDialog(this.ParentForm);
        // Only the dialog result is needed after this point, so the dialog is disposed straight
        // away.
        _ConnectionForm.Dispose();

        //Only if the server connection was successfully added.
        if (dialogResult == DialogResult.OK) {
            //We have to redefine the entire tree view to protect against dummy/dead nodes.
            ExpandTreeView(ProjectExplorerTreeView,null);
            // A tree that failed to load has already closed the connection and told the listeners.
            if (_ClientViewFacade.GetRemotingClient().RemoteDataProxy == null)
                return;
            // Reached only when the rebuild left the connection open; it switches the buttons to
            // the signed-in state before listeners are told.
            SetExplorerEnabled(true);
            //Register with parent form that a server connection was added.
            _DataChangedHandler.Invoke(this, null);
        }
    }

    private void ProjectExplorerCloseConnectionToolStripButton_Clicked(object sender, EventArgs e) {
        DeleteConnection();
    }

    private void ProjectExplorerRefreshToolStripButton_Clicked(object sender, EventArgs e) {
        // A right-click on empty space leaves no node selected, and then there is nothing to refresh.
        if (ProjectExplorerTreeView.SelectedNode != null)
            RefreshNode(ProjectExplorerTreeView.SelectedNode);
    }

    /// <summary>
    /// Lets a right-click choose the node that a context menu acts on.
    /// </summary>
    private void ProjectExplorerTreeView_MouseDown(object sender, MouseEventArgs e) {
        if (e.Button == MouseButtons.Right) {
            // GetNodeAt returns null over empty space, so a right-click there clears the
            // selection.
            TreeNode clickedNode = ProjectExplorerTreeView.GetNodeAt(e.X, e.Y);
            ProjectExplorerTreeView.SelectedNode = clickedNode;
        }
    }

    private void ProjectExplorerTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e) {
        // Every node must be a WarehouseTreeNode for this cast. A node whose children are loaded
        // is left as it is; otherwise ExpandTreeView loads one level beneath it.
        if (!(e.Node as WarehouseTreeNode).ChildrenLoaded)
            ExpandTreeView(sender as TreeView, e.Node);
        // Never blocks the expansion or selection, even when loading failed.
        e.Cancel = false;
    }

    public void OnAddChildClick(object sender, EventArgs e)
    {
        // The menu item's owning strip carries the right-clicked node in its Tag; each menu
        // handler below reads it the same way and differs only in the action it passes on.
        TreeNode tn = ((((ToolStripItem)sender).Owner).Tag) as TreeNode;

        RunNodeAction(tn, NodeAction.AddChild);
    }

    public void OnInsertScriptBeforeClick(object sender, EventArgs e)
    {
        TreeNode tn = ((((ToolStripItem)sender).Owner).Tag) as TreeNode;
        RunNodeAction(tn, NodeAction.InsertScriptBefore);
    }

    public void OnInsertScriptAfterClick(object sender, EventArgs e)
    {
        TreeNode tn = ((((ToolStripItem)sender).Owner).Tag) as TreeNode;
        RunNodeAction(tn, NodeAction.InsertScriptAfter);
    }

    public void OnEditClick(object sender, EventArgs e)
    {
        TreeNode tn = ((((ToolStripItem)sender).Owner).Tag) as TreeNode;
        RunNodeAction(tn, NodeAction.Edit);
    }

    public void OnRunScriptsClick(object sender, EventArgs e)
    {
        TreeNode tn = ((((ToolStripItem)sender).Owner).Tag) as TreeNode;
        RunNodeAction(tn, NodeAction.RunScripts);
    }

    public void OnRunHistoryClick(object sender, EventArgs e)
    {
        TreeNode tn = ((((ToolStripItem)sender).Owner).Tag) as TreeNode;
        RunNodeAction(tn, NodeAction.RunHistory);
    }
    public void OnRefreshClick(object sender, EventArgs e)
    {
        TreeNode tn = ((((ToolStripItem)sender).Owner).Tag) as TreeNode;
        RunNodeAction(tn, NodeAction.Refresh);
    }

    public void OnDisconnectClick(object sender, EventArgs e)
    {
        TreeNode tn = ((((ToolStripItem)sender).Owner).Tag) as TreeNode;
        RunNodeAction(tn, NodeAction.Disconnect);
    }
    
    /// <summary>
    /// Picks a dialog by action and by the node's row type and shows it modally. It then reloads
    /// either the node itself or, for script inserts, its parent. A row type with no matching
    /// branch opens no dialog but still refreshes.
    /// </summary>
    private void RunNodeAction(TreeNode currentTreeNode, NodeAction action)
    {
        // Needed only by the insert actions, which refresh the parent; it is null for a root node.
        TreeNode tnParent = currentTreeNode.Parent;
        TreeNode refreshTreeNode = null;
        DialogHost currentForm = null;

        if (action==NodeAction.AddChild)
        {
            // Folder nodes other than "Projects" and "Users" get no dialog, but the node is still
            // refreshed.
            if (currentTreeNode.Tag is PlaceHolderDS.FolderRow)
            {
                // Folder rows are told apart only by their Name, and only the "Projects" and
                // "Users" folders open an editor.
                if ( ((PlaceHolderDS.FolderRow)(currentTreeNode.Tag)).Name == "Projects")
                    currentForm = new DialogHost(new ProjectEditorForm(_ClientViewFacade, currentTreeNode));
                else if (((PlaceHolderDS.FolderRow)(currentTreeNode.Tag)).Name == "Users")
                    currentForm = new DialogHost(new UserEditForm(_ClientViewFacade, currentTreeNode));
            }
            else if (currentTreeNode.Tag is ProjectsDS.ProjectsRow)
                currentForm = new DialogHost(new ProjectVersionEditForm(_ClientViewFacade, currentTreeNode));
            else if (currentTreeNode.Tag is ProjectsDS.ProjectVersionsRow)
                currentForm = new DialogHost(new ScriptEditorForm(_ClientViewFacade,currentTreeNode,false, false));

            // Refreshing the node itself shows the newly added child beneath it.
            refreshTreeNode = currentTreeNode;
        }
        else if (action==NodeAction.Edit)
        {
            if (currentTreeNode.Tag is ProjectsDS.ProjectsRow)
                currentForm = new DialogHost(new ProjectEditorForm(_ClientViewFacade, currentTreeNode));
            else if (currentTreeNode.Tag is ProjectsDS.ProjectVersionsRow)
                currentForm = new DialogHost(new ProjectVersionEditForm(_ClientViewFacade, currentTreeNode));
            else if (currentTreeNode.Tag is ScriptItemsDS.ScriptItemsRow)
                currentForm = new DialogHost(new ScriptEditorForm(_ClientViewFacade, currentTreeNode, false, false));
            else if (currentTreeNode.Tag is AuthenticationDS.UsersRow)
                currentForm = new DialogHost(new UserEditForm(_ClientViewFacade, currentTreeNode));

            refreshTreeNode = currentTreeNode;
        }
        else if (action == NodeAction.RunScripts)
        {
            if (currentTreeNode.Tag is ProjectsDS.ProjectVersionsRow)
            {
                currentForm = new DialogHost(new ScriptRunForm(_ClientViewFacade, currentTreeNode));
                // AutoSize is turned off, Size.Empty removes both size limits, and a sizable
                // border lets the user resize the run window freely.
                currentForm.AutoSize = false;
                currentForm.MinimumSize = Size.Empty;
                currentForm.MaximumSize = Size.Empty;
                currentForm.FormBorderStyle = FormBorderStyle.Sizable;
            }
            refreshTreeNode = currentTreeNode;
        } else if (action == NodeAction.RunHistory) 
        {
            if (currentTreeNode.Tag is ProjectsDS.ProjectVersionsRow)
            {
                currentForm = new DialogHost(new ScriptStatusForm(_ClientViewFacade, currentTreeNode));
                currentForm.AutoSize = false;
                currentForm.MinimumSize = Size.Empty;
                currentForm.MaximumSize = Size.Empty;
                currentForm.FormBorderStyle = FormBorderStyle.Sizable;
            }
            refreshTreeNode = currentTreeNode;
        }
        else if (action == NodeAction.InsertScriptBefore)
        {
            if (currentTreeNode.Tag is ScriptItemsDS.ScriptItemsRow)
            {
                currentForm = new DialogHost(new ScriptEditorForm(_ClientViewFacade, currentTreeNode, true, false));
            }
            // Inserting a script refreshes the parent node, so the script's siblings and
            // the script itself are reloaded.
            refreshTreeNode = tnParent;
        }
        else if (action == NodeAction.InsertScriptAfter)
        {
            if (currentTreeNode.Tag is ScriptItemsDS.ScriptItemsRow)
            {
                currentForm = new DialogHost(new ScriptEditorForm(_ClientViewFacade, currentTreeNode, false, true));
            }
            refreshTreeNode = tnParent;
        }

        else if (action == NodeAction.Refresh)
        {
            refreshTreeNode = currentTreeNode;
        }
        else if (action == NodeAction.Disconnect)
        {
            // Disconnect leaves both refreshTreeNode and currentForm null, so nothing is shown or
            // reloaded after the connection closes.
            DeleteConnection();
        }


        
        // ShowDialog blocks until the dialog closes, and the using block then disposes it; this is
        // why the refresh below sees the edits.
        if (currentForm != null)
            using (currentForm)
                currentForm.ShowDialog(this);

        //Onlt refresh once we're done showing the dialog.
        if (refreshTreeNode != null)
            RefreshNode(refreshTreeNode);

    }

    /// <summary>
    /// Clearing ChildrenLoaded and calling ExpandTreeView directly reloads one level under the
    /// node. Re-assigning the selection afterwards raises the selection events again for the same
    /// node.
    /// </summary>
    private void RefreshNode(TreeNode tnCurrent)
    {
        //Forces the child nodes to be populated again.
        (tnCurrent as WarehouseTreeNode).ChildrenLoaded = false;
        ExpandTreeView(ProjectExplorerTreeView, tnCurrent);

        TreeNode currentSelectedNode = ProjectExplorerTreeView.SelectedNode;
        ProjectExplorerTreeView.SelectedNode = null;
        //We have to do this to insure the event handler will fire.
        ProjectExplorerTreeView.SelectedNode = currentSelectedNode;
    }

    private void DeleteConnection()
    {
        // The remote connection is closed first, then the tree is emptied and the UI reset, so
        // listeners of the closed event see a fully signed-out control.
        _ClientViewFacade.GetRemotingClient().CloseConnection();

        // The builder can be null here, for example when no full rebuild has run yet.
        if (_ClientViewFacade.treeBuilder != null)
            _ClientViewFacade.treeBuilder.ClearTree(ProjectExplorerTreeView);

        SetExplorerEnabled(false);

        _ClosedHandler.Invoke(this, null);
    }

    private void SetTreeViewImageLists() {
        //Define the tree view image list.
        ProjectExplorerTreeView.ImageList = new ImageList();
        ProjectExplorerTreeView.ImageList.ColorDepth = ColorDepth.Depth32Bit;
        // Each icon is keyed by the full name of its row type and scaled to 16x16 from the
        // resource icon; 32-bit depth keeps the icons' alpha channel.
        ProjectExplorerTreeView.ImageList.Images.Add(typeof(PlaceHolderDS.ServerRow).ToString(), new System.Drawing.Icon(ImageResources.GetServerIcon(), new System.Drawing.Size(16, 16)));
        ProjectExplorerTreeView.ImageList.Images.Add(typeof(PlaceHolderDS.FolderRow).ToString(), new System.Drawing.Icon(ImageResources.GetFolderIcon(), new System.Drawing.Size(16, 16)));
        ProjectExplorerTreeView.ImageList.Images.Add(typeof(ProjectsDS.ProjectsRow).ToString(), new System.Drawing.Icon(ImageResources.GetProjectIcon(), new System.Drawing.Size(16, 16)));
        ProjectExplorerTreeView.ImageList.Images.Add(typeof(ProjectsDS.ProjectVersionsRow).ToString(), new System.Drawing.Icon(ImageResources.GetProjectVersionIcon(), new System.Drawing.Size(16, 16)));
        ProjectExplorerTreeView.ImageList.Images.Add(typeof(ScriptItemsDS.ScriptItemsRow).ToString(), new System.Drawing.Icon(ImageResources.GetScriptIcon(), new System.Drawing.Size(16, 16)));
        ProjectExplorerTreeView.ImageList.Images.Add(typeof(ScriptItemsDS.ScriptVersionsRow).ToString(), new System.Drawing.Icon(ImageResources.GetScriptVersionIcon(), new System.Drawing.Size(16, 16)));
        ProjectExplorerTreeView.ImageList.Images.Add(typeof(AuthenticationDS.UsersRow).ToString(), new System.Drawing.Icon(ImageResources.GetUserIcon(), new System.Drawing.Size(16, 16)));
    }

    /// <summary>
    /// Sign-in and the other two buttons are mutually exclusive. For example, true disables sign-in
    /// and enables close and refresh, while false does the reverse.
    /// </summary>
    private void SetExplorerEnabled(bool isEnabled)
    {
        ProjectExplorerAddConnectionToolStripButton.Enabled = !isEnabled;
        ProjectExplorerCloseConnectionToolStripButton.Enabled = isEnabled;
        ProjectExplorerRefreshToolStripButton.Enabled = isEnabled;
    }

}
