/*
 * Edits one project row inside a host form. Load either builds a detached new row for a folder
 * node, or takes a read lock on the node's existing project row. Apply trims and checks the name,
 * gives a new row a server-issued ID, and sends only the table's changes to the server, replacing
 * the local table with the one returned. Delete first needs a write lock, and closing the host
 * form releases the lock.
 */
using System;
using System.Data;
using System.Windows.Forms;


namespace ObdeTra.DBSignOff {
	namespace Client {
		public sealed class ProjectEditorForm : ScriptBrowserControl
		{
			private System.ComponentModel.IContainer components;
			private Button deleteButton;
			private Button cancelButton;
			private Button applyButton;
			private Label projectNameLabel;
			private TextBox projectNameTextBox;

			public ProjectEditorForm(AppSession appSession, TreeNode node) : this()
			{
				session = appSession;
				currentNode = node;
				projects = appSession.GetRemotingClient().RemoteDataProxy.GetProjectsTable();
			}

			public ProjectEditorForm()
			{
				InitializeComponent();
			}

			protected override void Dispose(Boolean disposing)
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}

			private void InitializeComponent()
			{
				deleteButton = new Button();
				cancelButton = new Button();
				applyButton = new Button();
				projectNameLabel = new Label();
				projectNameTextBox = new TextBox();
				SuspendLayout();
				deleteButton.Location = new System.Drawing.Point(15, 60);
				deleteButton.Name = StringResources.GetString(-1782773394);
				deleteButton.Size = new System.Drawing.Size(75, 23);
				deleteButton.TabIndex = 14;
				deleteButton.Text = StringResources.GetString(-1782773378);
				deleteButton.UseVisualStyleBackColor = true;
				deleteButton.Click += (sender, e) =>
				{
					DialogResult answer = MessageBox.Show(String.Format(StringResources.GetString(-1782771311), project.ProjectName), String.Empty, MessageBoxButtons.YesNo);
					if (answer == DialogResult.Yes)
					{
						if (session.GetRemotingClient().RemoteDataProxy.RequestExclusiveLock(project.GetType(), project.ProjectID, 0, ObdeTra.DBSignOff.ScriptWarehouse.ExclusiveItemLocksDS.ExclusiveLockType.Write) == false)
						{
							MessageBox.Show(StringResources.GetString(-1782771388), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							return;
						}
						project.Delete();
						if (SaveChanges())
						{
							ParentForm.Close();
						}
					}
				};
				cancelButton.Location = new System.Drawing.Point(109, 60);
				cancelButton.Name = StringResources.GetString(-1782772662);
				cancelButton.Size = new System.Drawing.Size(75, 23);
				cancelButton.TabIndex = 13;
				cancelButton.Text = StringResources.GetString(-1782772645);
				cancelButton.UseVisualStyleBackColor = true;
				cancelButton.Click += OnCancelClick;
				applyButton.Location = new System.Drawing.Point(190, 60);
				applyButton.Name = StringResources.GetString(-1782773491);
				applyButton.Size = new System.Drawing.Size(75, 23);
				applyButton.TabIndex = 12;
				applyButton.Text = StringResources.GetString(-1782772341);
				applyButton.UseVisualStyleBackColor = true;
				applyButton.Click += (sender, e) =>
				{
					if (SaveProject())
					{
						deleteButton.Enabled = true;
						applyButton.Enabled = false;
						hasChanges = false;
					}
				};
				projectNameLabel.AutoSize = true;
				projectNameLabel.Location = new System.Drawing.Point(29, 21);
				projectNameLabel.Name = StringResources.GetString(-1782772586);
				projectNameLabel.Size = new System.Drawing.Size(74, 13);
				projectNameLabel.TabIndex = 15;
				projectNameLabel.Text = StringResources.GetString(-1782771087);
				projectNameTextBox.Location = new System.Drawing.Point(109, 18);
				projectNameTextBox.Name = StringResources.GetString(-1782771195);
				projectNameTextBox.Size = new System.Drawing.Size(137, 20);
				projectNameTextBox.TabIndex = 16;
				AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
				AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				Controls.Add(projectNameTextBox);
				Controls.Add(projectNameLabel);
				Controls.Add(deleteButton);
				Controls.Add(cancelButton);
				Controls.Add(applyButton);
				Name = StringResources.GetString(-1782771175);
				Size = new System.Drawing.Size(283, 103);
				Load += (sender, e) =>
				{
					this.ParentForm.FormClosing += OnParentFormClosing;
					if (currentNode.Tag is ObdeTra.DBSignOff.ScriptWarehouse.PlaceHolderDS.FolderRow)
					{
						project = projects.NewProjectsRow();
						project.ProjectID = -1;
						project.ProjectName = StringResources.GetString(-1782771157);
						deleteButton.Enabled = false;
					}
					else if (currentNode.Tag is ObdeTra.DBSignOff.ScriptWarehouse.ProjectsDS.ProjectsRow)
					{
						if (session.GetRemotingClient().RemoteDataProxy.RequestExclusiveLock((currentNode.Tag as ObdeTra.DBSignOff.ScriptWarehouse.ProjectsDS.ProjectsRow).GetType(), (currentNode.Tag as ObdeTra.DBSignOff.ScriptWarehouse.ProjectsDS.ProjectsRow).ProjectID, 0, ObdeTra.DBSignOff.ScriptWarehouse.ExclusiveItemLocksDS.ExclusiveLockType.Read) == false)
						{
							MessageBox.Show(StringResources.GetString(-1782771142), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							this.ParentForm.Close();
							return;
						}
						if (ValidateNodeSelection(currentNode) == false)
							return;
						applyButton.Enabled = false;
					}
					ShowProject(project);
					projectNameTextBox.MaxLength = projects.ProjectNameColumn.MaxLength;
					isEditable = true;
					saveButton = applyButton;
					hasChanges = false;
					projectNameTextBox.TextChanged += OnFieldChanged;
				};
				ResumeLayout(false);
				PerformLayout();
			}

			/// <summary>
			/// Release errors are swallowed, so a failed call never cancels the closing of the host
			/// form.
			/// </summary>
			private void OnParentFormClosing(object sender, FormClosingEventArgs e)
			{
				try
				{
					session.GetRemotingClient().RemoteDataProxy.ReleaseExclusiveLock();
				}
				catch (Exception)
				{
				}
			}

			private void ShowProject(ObdeTra.DBSignOff.ScriptWarehouse.ProjectsDS.ProjectsRow row)
			{
				projectNameTextBox.Text = row.ProjectName;
			}

			private Boolean SaveProject()
			{
				if (projectNameTextBox.Text.Trim().Length == 0)
				{
					MessageBox.Show(StringResources.GetString(-1782771220), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					return false;
				}
				project.ProjectName = projectNameTextBox.Text.Trim();
				project.ModifiedBy = session.GetRemotingClient().UserName;
				// Only a row built in Load for a folder node is still Detached here; on its first
				// save it swaps its placeholder ID of -1 for a server-issued one.
				if (project.RowState == DataRowState.Detached)
				{
					project.ProjectID = session.GetRemotingClient().RemoteDataProxy.GetNextUniqueID();
					projects.AddProjectsRow(project);
				}
				return SaveChanges();
			}

			private Boolean SaveChanges()
			{
				ObdeTra.DBSignOff.ScriptWarehouse.ProjectsDS.ProjectsDataTable changes = (ObdeTra.DBSignOff.ScriptWarehouse.ProjectsDS.ProjectsDataTable)projects.GetChanges();
				try
				{
					projects = session.GetRemotingClient().RemoteDataProxy.SaveProjectDataChanges(changes);
					// The returned table replaces the old one, so the row is looked up again by ID
					// to stay bound to live data; a deleted row is not looked up.
					if (project.RowState != DataRowState.Deleted)
					{
						project = projects.FindByProjectID(project.ProjectID);
						ShowProject(project);
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(String.Format(StringResources.GetString(-1782769855), ex.Message));
					return false;
				}
				return true;
			}

			private void OnCancelClick(object sender, EventArgs e)
			{
				// Yes closes only after a successful save, No closes without saving, and Cancel
				// keeps the editor open.
				if (hasChanges)
				{
					DialogResult answer = MessageBox.Show(StringResources.GetString(-1782769832), String.Empty, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (answer == DialogResult.Yes)
					{
						if (SaveProject())
						{
							ParentForm.Close();
						}
					}
					else if (answer == DialogResult.Cancel)
					{
						return;
					}
					else
					{
						ParentForm.Close();
					}
				}
				else
				{
					ParentForm.Close();
				}
			}
		}
	}
}
