using System;
using System.Windows.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;

public class ScriptBrowserControl : UserControl, IDisplayText
{
    #region Members
    protected TreeNode currentNode;
    protected ScriptItemsDS.ScriptItemsDataTable scriptItems;
    protected ScriptItemsDS.ScriptVersionsDataTable scriptVersions;
    protected ScriptItemsDS.ScriptItemsDataTable cachedScriptItems;
    protected ScriptItemsDS.ScriptVersionsDataTable cachedScriptVersions;
    protected ScriptItemsDS.ScriptItemsRow currentScriptItem;
    protected ProjectsDS.ProjectVersionsDataTable projectVersions;
    protected ProjectsDS.ProjectVersionsRow projectVersion;
    protected ProjectsDS.ProjectsDataTable projects;
    protected ProjectsDS.ProjectsRow project;
    protected int activeProjectVersionId;
    protected int projectId;
    protected AuthenticationDS.UsersDataTable users;
    protected AuthenticationDS.UsersRow user;
    protected AppSession session;
    protected Boolean isEditable;
    protected Button saveButton;
    protected Boolean hasChanges;
    #endregion Members

    #region Functions

    #region Events
    protected void OnFieldChanged(object sender, EventArgs e)
    {
        if (!this.isEditable)
            return;
        this.saveButton.Enabled = true;
        this.hasChanges = true;

    }//OnFieldChanged

    /// <summary>
    /// Checks that the row behind the selected node still exists on the server. A missing item is
    /// handled by walking up to its parent level, and the most serious missing level decides which
    /// message is shown. On any failure the parent form is closed and false is returned, so callers
    /// must not touch the form afterwards.
    /// </summary>
    protected Boolean ValidateNodeSelection(TreeNode tnSelected)
    {
        Boolean bScriptMissing = false;
        Boolean bVersionMissing = false;
        Boolean bProjectMissing = false;
        Boolean bUsersFlag = false;

        // Reset first so the project step below can tell whether the project version step already
        // supplied the project id.
        this.projectId = 0;

        if (tnSelected.Tag is ScriptItemsDS.ScriptItemsRow)
        {
            if (this.scriptItems == null)
            {
                // Without a loaded script table the script cannot be checked, so the check moves
                // up to the project version node that holds the script. Nothing is missing yet:
                // the version check below decides.
                tnSelected = tnSelected.Parent;//find the parent of the document calling
                //the control and select it instead of the document node
            }
            else
            {
                this.currentScriptItem =
                    this.scriptItems.FindByScriptID((tnSelected.Tag as ScriptItemsDS.ScriptItemsRow).ScriptID
                    );
                if (currentScriptItem == null)//need to get the parent of the document version
                {
                    tnSelected = tnSelected.Parent;//node to get the project version
                    bScriptMissing = true;//set flag that node....
                    //should be active
                }
                else
                {
                    // This reloads the versions for the active project version, not for the
                    // version stored on the script row.
                    this.scriptVersions =
                        this.session.GetRemotingClient().RemoteDataProxy.GetScriptVersionsTable(this.activeProjectVersionId,
                        this.currentScriptItem.ScriptID);//retrieve the new document version  table
                    if (this.scriptVersions == null)//sanity check
                    {
                        tnSelected = tnSelected.Parent;//find the parent of the node for project version
                        bScriptMissing = true;
                    }
                }
            }//else
        }

        // This is reached either because a script check failed and tnSelected now points at the
        // parent, or because a project version was selected directly.
        if (bScriptMissing ||
            tnSelected.Tag is ProjectsDS.ProjectVersionsRow)
        {
            //take the project id from the project version row before
            //loading the versions of that project
            this.projectId = (tnSelected.Tag as ProjectsDS.ProjectVersionsRow).ProjectID;

            this.projectVersions =
               this.session.GetRemotingClient().RemoteDataProxy.GetProjectVersionsTable(this.projectId);
            // The version table is reloaded from the server on every call, so a version deleted by
            // another user is reported as missing here.
            this.projectVersion = this.projectVersions.FindByProjectVersionID((tnSelected.Tag as ProjectsDS.ProjectVersionsRow).ProjectVersionID);
            if (this.projectVersion == null)
            {//wrong node get project node
                bVersionMissing = true;
            }
        }

        if (bVersionMissing ||
            tnSelected.Tag is ProjectsDS.ProjectsRow)
        {
            // A nonzero id means the project version step set it and the project list is
            // refetched. Otherwise the id comes from the selected project node and the project
            // list already held by the control is used.
            if (this.projectId == 0)
            {
                this.projectId = (tnSelected.Tag as ProjectsDS.ProjectsRow).ProjectID;
            }
            else
            {
                this.projects =
                   this.session.GetRemotingClient().RemoteDataProxy.GetProjectsTable();
            }
            this.project = this.projects.FindByProjectID(this.projectId);
            if (this.project == null)//sanity
            {
                bProjectMissing = true;
            }
        }

        if (tnSelected.Tag is AuthenticationDS.UsersRow)
        {
            this.user = this.users.FindByUserID((tnSelected.Tag as AuthenticationDS.UsersRow).UserID);
            if (this.user == null)
            {
                bUsersFlag = true;
            }
        }

        // The checks below run from the top level down, so only one message appears even when
        // several levels are missing.
        if (bProjectMissing)//no such project
        {
            MessageBox.Show("The selected project cannnot be found.  Please restart the application",
                                    string.Empty,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
            this.ParentForm.Close();

            return false;
        }

        if (bVersionMissing)
        {//neither the selected nor the parent exist
            MessageBox.Show("The user has removed the project version from the repository.\r\nPlease verify the repository connection and restart the application.",
                                    string.Empty,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
            this.ParentForm.Close();

            return false;
        }//if (bVersionMissing)

        if (bScriptMissing)
        {//the script or its project version is gone
            MessageBox.Show(
                "The selected document or project version has been removed.  Please restart the application",
                                    string.Empty,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
            this.ParentForm.Close();

            return false;
        }

        if (bUsersFlag)
        {//no such user
            MessageBox.Show("The selected user cannnot be found.  Please restart the application",
                                    string.Empty,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
            this.ParentForm.Close();

            return false;
        }

        return true;

    }//bool ValidateNodeSelection(TreeNode tnSelected)



    #endregion Events
    #endregion Functions
}//public class ScriptBrowserControl : UserControl
