/*
 * Edits or creates the name of one project version inside a host form. On load, a project node in
 * the tree yields a new, detached version row with a placeholder name; a version node first needs
 * a lock from the remote data proxy, and the form closes if the lock is refused. Saving trims and
 * checks the name, gives a new row a server-issued ID, sends only the changed rows to the server,
 * then re-reads the row from the table the server returns. Delete takes a write lock, marks the
 * row deleted and saves. Every close of the host form releases this client's locks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using ObdeTra.DBSignOff.ScriptWarehouse;

public sealed class ProjectVersionEditForm : ScriptBrowserControl
{
	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;
	private System.Windows.Forms.Button btnDelete;
	private System.Windows.Forms.Button btnCancel;
	private System.Windows.Forms.Button btnOk;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.TextBox textVersion;

	/// <summary>
	/// Stores the session and the tree node; Load reads both, and the type of the node's Tag
	/// decides between creating and editing.
	/// </summary>
	public ProjectVersionEditForm(AppSession appSession, TreeNode node) : this()
	{
		session = appSession;
		currentNode = node;
	}

	public ProjectVersionEditForm()
	{
		// This call is required by the Windows.Forms Designer.
		InitializeComponent();
	}

	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if( components != null )
				components.Dispose();
		}
		base.Dispose( disposing );
	}

	#region Component Designer generated code
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.btnDelete = new System.Windows.Forms.Button();
		this.btnCancel = new System.Windows.Forms.Button();
		this.btnOk = new System.Windows.Forms.Button();
		this.label1 = new System.Windows.Forms.Label();
		this.textVersion = new System.Windows.Forms.TextBox();
		this.SuspendLayout();
		// 
		// btnDelete
		// 
		this.btnDelete.Location = new System.Drawing.Point(141, 60);
		this.btnDelete.Name = "btnDelete";
		this.btnDelete.Size = new System.Drawing.Size(75, 23);
		this.btnDelete.TabIndex = 14;
		this.btnDelete.Text = "&Delete";
		this.btnDelete.UseVisualStyleBackColor = true;
		this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
		// 
		// btnCancel
		// 
		this.btnCancel.Location = new System.Drawing.Point(235, 60);
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new System.Drawing.Size(75, 23);
		this.btnCancel.TabIndex = 13;
		this.btnCancel.Text = "&Cancel";
		this.btnCancel.UseVisualStyleBackColor = true;
		this.btnCancel.Click += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			if (hasChanges)
			{
				DialogResult rs = MessageBox.Show("You may lose data entered on this page. Are you sure you" +
					" want to close the dialog?","",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
				if (rs == DialogResult.Yes)
				{
					if (SaveVersion())
					{
						ParentForm.Close();
					}
				}
				else if (rs != DialogResult.Cancel)
				{
					ParentForm.Close();
				}
			}
			else
			{
				ParentForm.Close();
			}
		});
		// 
		// btnOk
		// 
		this.btnOk.Location = new System.Drawing.Point(316, 60);
		this.btnOk.Name = "btnOk";
		this.btnOk.Size = new System.Drawing.Size(75, 23);
		this.btnOk.TabIndex = 12;
		this.btnOk.Text = "&OK";
		this.btnOk.UseVisualStyleBackColor = true;
		this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
		// 
		// label1
		// 
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(23, 21);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(112, 13);
		this.label1.TabIndex = 15;
		this.label1.Text = "Version Descriptions:";
		// 
		// textVersion
		// 
		this.textVersion.Location = new System.Drawing.Point(141, 18);
		this.textVersion.MaxLength = 50;
		this.textVersion.Name = "textVersion";
		this.textVersion.Size = new System.Drawing.Size(250, 20);
		this.textVersion.TabIndex = 16;
		// 
		// ProjectVersionEditForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.textVersion);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.btnDelete);
		this.Controls.Add(this.btnCancel);
		this.Controls.Add(this.btnOk);
		this.Name = "ProjVersionsWizardPage";
		this.Size = new System.Drawing.Size(411, 103);
		this.Load += new System.EventHandler(this.ProjectVersionEditForm_Load);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
	#endregion

	/// <summary>
	/// Runs once the control sits in its host form, because it subscribes to
	/// ParentForm.FormClosing, which needs a parent.
	/// </summary>
	private void ProjectVersionEditForm_Load(object sender, EventArgs e)
	{
		ParentForm.FormClosing +=new FormClosingEventHandler(OnParentForm_Closing);
		// populate data
		if (currentNode.Tag is ProjectsDS.ProjectsRow)
		{
			// this is a new version
			projectId = (currentNode.Tag as ProjectsDS.ProjectsRow).ProjectID;
			// Loads the project's existing versions so the new row can be added to that table and
			// sent later as part of its changes.
			projectVersions = session.GetRemotingClient().RemoteDataProxy.GetProjectVersionsTable(projectId);
			projectVersion = projectVersions.NewProjectVersionsRow();
			// -1 stands until SaveVersion replaces it with a server ID, which it does while the
			// row is still Detached.
			projectVersion.ProjectVersionID = -1;
			projectVersion.VersionName = "(New Version Name)";
			projectVersion.ProjectID = projectId;
			// A row that is not yet on the server has nothing to delete.
			btnDelete.Enabled = false;
		}
		else if (currentNode.Tag is ProjectsDS.ProjectVersionsRow)
		{
            // request exclusive lock - if user is not able to acquire it then tell
            // the user that he is unable to change the project row and return from
            // the page load
            if (!session.GetRemotingClient().RemoteDataProxy.RequestExclusiveLock(
                ((ProjectsDS.ProjectVersionsRow)(currentNode.Tag)).GetType(),
                ((ProjectsDS.ProjectVersionsRow)(currentNode.Tag)).ProjectVersionID,
                ((ProjectsDS.ProjectVersionsRow)(currentNode.Tag)).ProjectID, 
                ExclusiveItemLocksDS.ExclusiveLockType.Read))
            {
                // The lock is refused, so the dialog warns and closes the host form; the return
                // skips populating and leaves the change handler unattached.
                MessageBox.Show("You are unable to change this project version because another" +
                    " member is currently changing this project.", "", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ParentForm.Close();
                return;
            }

            // but this is updating current project version
            if (!ValidateNodeSelection(currentNode))
            {
                // Returning here leaves isEditable unset and the text box without its change
                // handler.
                return;
            }
			// OK starts disabled for an existing version, whose name has not been edited yet.
			btnOk.Enabled = false;
		}
		Populate(projectVersion);
		// The text box limit follows the column's MaxLength and replaces the designer's limit of
		// 50.
		textVersion.MaxLength = projectVersions.VersionNameColumn.MaxLength;

		isEditable = true;
		saveButton = btnOk;

        // Populate sets the text before TextChanged is subscribed, so loading is not counted as an
        // edit; hasChanges is reset and the handler is attached last.
        hasChanges = false;
		textVersion.TextChanged +=new EventHandler(OnFieldChanged);
	}

    /// <summary>
    /// Runs on every close path, including Cancel and the failed-lock close; any exception from the
    /// release is swallowed so that closing cannot fail.
    /// </summary>
    private void OnParentForm_Closing(object sender, FormClosingEventArgs e)
    {
        // release all user input locks because user is quitting dialog
        try
        {
            session.GetRemotingClient().RemoteDataProxy.ReleaseExclusiveLock();
        }
        catch (Exception)
        {
            // do nothing - perhaps lock done'nt exist because was timed out
        }
    }

	private void Populate(ProjectsDS.ProjectVersionsRow rw)
	{
		textVersion.Text = rw.VersionName;
	}

	/// <summary>
	/// Returns false and leaves the row as it was when the trimmed name is empty, e.g. "   ".
	/// Otherwise it writes the trimmed name and the user name. A Detached row (one created in Load)
	/// gets an ID and is added to the table, so GetChanges sees it as Added. The result is that of
	/// SaveVersionChangesToServer.
	/// </summary>
	private bool SaveVersion()
	{
		// check data first
		if (textVersion.Text.Trim().Length == 0)
		{
			MessageBox.Show("Please enter a version name. This field is required.", "", 
				MessageBoxButtons.OK, MessageBoxIcon.Information);
			return false;
		}
		
		// update row
		projectVersion.VersionName = textVersion.Text.Trim();
        projectVersion.ModifiedBy = session.GetRemotingClient().UserName;
		
		// insert & save row
		// check if we need to add new row or update it
		if (projectVersion.RowState == DataRowState.Detached)
		{
			 projectVersion.ProjectVersionID = session.GetRemotingClient().RemoteDataProxy.GetNextUniqueID();
			 projectVersions.AddProjectVersionsRow(projectVersion);
		}

		return SaveVersionChangesToServer();
	}

    /// <summary>
    /// After a save the row exists on the server, so Delete is enabled and OK is disabled until the
    /// next edit.
    /// </summary>
    private void btnOk_Click(object sender, EventArgs e)
    {
		if (SaveVersion())			
		{
			btnDelete.Enabled = true;
			btnOk.Enabled = false;
			hasChanges = false;
		}
	}

	/// <summary>
	/// Order is confirm, write lock, mark deleted, save, close. A refused lock changes nothing; a
	/// failed save leaves the row marked deleted locally and the form open.
	/// </summary>
	private void btnDelete_Click(object sender, EventArgs e)
	{
		DialogResult rs = MessageBox.Show(String.Format("Are you sure that you want to delete the version '{0}'?", projectVersion.VersionName), 
			String.Empty, MessageBoxButtons.YesNo);
		if (rs == DialogResult.Yes)
		{
            // We may not delete this row unless we acquire a full lock on it
            if (!session.GetRemotingClient().RemoteDataProxy.RequestExclusiveLock(
                projectVersion.GetType(),
                projectVersion.ProjectVersionID,
                projectVersion.ProjectID,
                ExclusiveItemLocksDS.ExclusiveLockType.Write))
            {
                MessageBox.Show("You are unable to delete this member because another member working" +
                    " on the client is currently using it. Our apology about that.", "", MessageBoxButtons.OK, 
                    MessageBoxIcon.Warning);
                return;
            }

            projectVersion.Delete();
            
            // save changes
            if (SaveVersionChangesToServer())
            {
                // close wizard
                ParentForm.Close();
            }
		}
	}

	/// <summary>
	/// Sends only the GetChanges diff. The server returns a new table that replaces
	/// projectVersions, so projectVersion is looked up again by ID, because the old reference
	/// belongs to the discarded table. A Deleted row is skipped, since ADO.NET refuses to read its
	/// current values. If the proxy call throws, projectVersions keeps its old value, the error is
	/// shown and false is returned.
	/// </summary>
	private bool SaveVersionChangesToServer()
	{
        // save the changes
        ProjectsDS.ProjectVersionsDataTable changes = (ProjectsDS.ProjectVersionsDataTable)projectVersions.GetChanges();
        try
		{
            // call remote proxy
            projectVersions = session.GetRemotingClient().RemoteDataProxy.SaveProjectVersionDataChanges(changes, projectId);
           
			// update DataRow
			if (projectVersion.RowState != DataRowState.Deleted)
			{
				projectVersion = projectVersions.FindByProjectVersionID(projectVersion.ProjectVersionID);
				Populate(projectVersion);
			}
		}
		catch (Exception ex)
		{
			MessageBox.Show(String.Format("Error saving to server: {0}. Please try again later,"
				+ " or contact technical support.", ex.Message));
			return false;
		}

		return true;
	}
}
