/*
 * Lets a user add, edit or delete one script item of a project version and save a new version of
 * its content, working on tables fetched from and saved through the session's remote data proxy.
 * On load, the tree node's Tag decides the mode. A project version node, or either add flag,
 * creates a detached row slotted into the run order. Editing an existing script first takes an
 * exclusive read lock, which is released when the parent form closes. ShowRowDetails fills the
 * fields and builds one tab per stored version, and field and tab events mark changes.
 * SaveSelectedRow copies the fields into the row and adds a version when content is entered, then
 * SaveAllChanges sends only the changed rows and reloads the results.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;

public sealed class ScriptEditorForm : ScriptBrowserControl {
    private IContainer components;
    private Button deleteScriptButton;
    private Button closeButton;
    private Button saveChangesButton;
    private TextBox scriptDescriptionTextBox;
    private Label scriptDescriptionLabel;
    private Label scriptNameLabel;
    private TextBox scriptNameTextBox;
    private SplitContainer detailsSplitContainer;
    private OpenFileDialog openScriptDialog;
    private TabControl scriptVersionsTabControl;
    private TabPage newVersionTabPage;
    public ScriptContentEditor ContentEditor;
    private CheckBox scriptDisabledCheckBox;
    /// <summary>
    /// Active version ID as of the last ShowRowDetails or save. RedrawVersionTabNames marks its tab
    /// with an asterisk, apart from the row's live ActiveVersionID.
    /// </summary>
    private Int32 currentActiveVersionID;
    /// <summary>
    /// Together with addAfter, chooses where a new script goes in the run order when the selected
    /// node is a script. addFirst takes precedence when both are set.
    /// </summary>
    private bool addFirst;
    private bool addAfter;
    /// <summary>
    /// ID of a version row added by SaveSelectedRow but not yet saved, with zero meaning none is
    /// pending. SaveAllChanges resets it only after a successful save, so a retry after a failure
    /// does not add a second version row.
    /// </summary>
    private Int32 newScriptVersionID;

    /// <summary>
    /// Chains to the parameterless constructor so the controls are built first. The session and
    /// node stored here are read by the Load handler, which needs them set.
    /// </summary>
    public ScriptEditorForm(AppSession session, TreeNode currentNode, Boolean addFirst, Boolean addAfter)
        : this() {
        this.session = session;
        this.currentNode = currentNode;
        this.addFirst = addFirst;
        this.addAfter = addAfter;
    }

    public ScriptEditorForm() {
        this.InitializeComponent();
    }

    protected override void Dispose(Boolean disposing) {
        if (disposing && (this.components != null)) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        this.deleteScriptButton = new Button();
        this.closeButton = new Button();
        this.saveChangesButton = new Button();
        this.scriptDescriptionTextBox = new TextBox();
        this.scriptDescriptionLabel = new Label();
        this.scriptNameLabel = new Label();
        this.scriptNameTextBox = new TextBox();
        this.detailsSplitContainer = new SplitContainer();
        this.scriptDisabledCheckBox = new CheckBox();
        this.scriptVersionsTabControl = new TabControl();
        this.newVersionTabPage = new TabPage();
        this.ContentEditor = new ScriptContentEditor();
        this.openScriptDialog = new OpenFileDialog();
        this.detailsSplitContainer.Panel1.SuspendLayout();
        this.detailsSplitContainer.Panel2.SuspendLayout();
        this.detailsSplitContainer.SuspendLayout();
        this.scriptVersionsTabControl.SuspendLayout();
        this.newVersionTabPage.SuspendLayout();
        this.SuspendLayout();
        // 
        // deleteScriptButton
        // 
        this.deleteScriptButton.Location = new Point(346, 106);
        this.deleteScriptButton.Name = StringResources.GetString(-1782773394);
        this.deleteScriptButton.Size = new Size(75, 23);
        this.deleteScriptButton.TabIndex = 24;
        this.deleteScriptButton.Text = StringResources.GetString(-1782773378);
        this.deleteScriptButton.UseVisualStyleBackColor = true;
        this.deleteScriptButton.Click += new EventHandler(this.deleteScriptButton_Click);
        // 
        // closeButton
        // 
        this.closeButton.Location = new Point(440, 106);
        this.closeButton.Name = StringResources.GetString(-1782772662);
        this.closeButton.Size = new Size(75, 23);
        this.closeButton.TabIndex = 22;
        this.closeButton.Text = StringResources.GetString(-1782772645);
        this.closeButton.UseVisualStyleBackColor = true;
        this.closeButton.Click += new EventHandler(this.closeButton_Click);
        // 
        // saveChangesButton
        // 
        this.saveChangesButton.Location = new Point(521, 106);
        this.saveChangesButton.Name = StringResources.GetString(-1782773491);
        this.saveChangesButton.Size = new Size(75, 23);
        this.saveChangesButton.TabIndex = 21;
        this.saveChangesButton.Text = StringResources.GetString(-1782772341);
        this.saveChangesButton.UseVisualStyleBackColor = true;
        this.saveChangesButton.Click += new EventHandler(this.saveChangesButton_Click);
        // 
        // scriptDescriptionTextBox
        // 
        this.scriptDescriptionTextBox.Location = new Point(105, 51);
        this.scriptDescriptionTextBox.Multiline = true;
        this.scriptDescriptionTextBox.Name = StringResources.GetString(-1782773477);
        this.scriptDescriptionTextBox.Size = new Size(491, 49);
        this.scriptDescriptionTextBox.TabIndex = 18;
        // 
        // scriptDescriptionLabel
        // 
        this.scriptDescriptionLabel.AutoSize = true;
        this.scriptDescriptionLabel.Location = new Point(41, 54);
        this.scriptDescriptionLabel.Name = StringResources.GetString(-1782773457);
        this.scriptDescriptionLabel.Size = new Size(63, 13);
        this.scriptDescriptionLabel.TabIndex = 17;
        this.scriptDescriptionLabel.Text = StringResources.GetString(-1782773446);
        // 
        // scriptNameLabel
        // 
        this.scriptNameLabel.AutoSize = true;
        this.scriptNameLabel.Location = new Point(36, 28);
        this.scriptNameLabel.Name = StringResources.GetString(-1782772586);
        this.scriptNameLabel.Size = new Size(68, 13);
        this.scriptNameLabel.TabIndex = 14;
        this.scriptNameLabel.Text = StringResources.GetString(-1782773553);
        // 
        // scriptNameTextBox
        // 
        this.scriptNameTextBox.Location = new Point(105, 25);
        this.scriptNameTextBox.Name = StringResources.GetString(-1782773536);
        this.scriptNameTextBox.Size = new Size(491, 20);
        this.scriptNameTextBox.TabIndex = 13;
        // 
        // detailsSplitContainer
        // 
        this.detailsSplitContainer.Dock = DockStyle.Fill;
        this.detailsSplitContainer.IsSplitterFixed = true;
        this.detailsSplitContainer.Location = new Point(0, 0);
        this.detailsSplitContainer.Name = StringResources.GetString(-1782771901);
        this.detailsSplitContainer.Orientation = Orientation.Horizontal;
        this.detailsSplitContainer.Panel1.Controls.Add(this.scriptDisabledCheckBox);
        this.detailsSplitContainer.Panel1.Controls.Add(this.deleteScriptButton);
        this.detailsSplitContainer.Panel1.Controls.Add(this.scriptNameTextBox);
        this.detailsSplitContainer.Panel1.Controls.Add(this.closeButton);
        this.detailsSplitContainer.Panel1.Controls.Add(this.scriptNameLabel);
        this.detailsSplitContainer.Panel1.Controls.Add(this.saveChangesButton);
        this.detailsSplitContainer.Panel1.Controls.Add(this.scriptDescriptionLabel);
        this.detailsSplitContainer.Panel1.Controls.Add(this.scriptDescriptionTextBox);
        this.detailsSplitContainer.Panel2.Controls.Add(this.scriptVersionsTabControl);
        this.detailsSplitContainer.Size = new Size(633, 533);
        this.detailsSplitContainer.SplitterDistance = 140;
        this.detailsSplitContainer.TabIndex = 25;
        // 
        // scriptDisabledCheckBox
        // 
        this.scriptDisabledCheckBox.AutoSize = true;
        this.scriptDisabledCheckBox.Location = new Point(105, 110);
        this.scriptDisabledCheckBox.Name = StringResources.GetString(-1782773515);
        this.scriptDisabledCheckBox.Size = new Size(67, 17);
        this.scriptDisabledCheckBox.TabIndex = 25;
        this.scriptDisabledCheckBox.Text = StringResources.GetString(-1782775546);
        this.scriptDisabledCheckBox.UseVisualStyleBackColor = true;
        // 
        // scriptVersionsTabControl
        // 
        this.scriptVersionsTabControl.Controls.Add(this.newVersionTabPage);
        this.scriptVersionsTabControl.Dock = DockStyle.Fill;
        this.scriptVersionsTabControl.Location = new Point(0, 0);
        this.scriptVersionsTabControl.Name = StringResources.GetString(-1782773625);
        this.scriptVersionsTabControl.SelectedIndex = 0;
        this.scriptVersionsTabControl.Size = new Size(633, 389);
        this.scriptVersionsTabControl.TabIndex = 1;
        // 
        // newVersionTabPage
        // 
        this.newVersionTabPage.Controls.Add(this.ContentEditor);
        this.newVersionTabPage.Location = new Point(4, 22);
        this.newVersionTabPage.Name = StringResources.GetString(-1782773601);
        this.newVersionTabPage.Size = new Size(625, 363);
        this.newVersionTabPage.TabIndex = 0;
        this.newVersionTabPage.Text = StringResources.GetString(-1782773590);
        this.newVersionTabPage.UseVisualStyleBackColor = true;
        // 
        // ContentEditor
        // 
        this.ContentEditor.Dock = DockStyle.Fill;
        this.ContentEditor.Location = new Point(0, 0);
        this.ContentEditor.Name = StringResources.GetString(-1782773572);
        this.ContentEditor.Size = new Size(625, 363);
        this.ContentEditor.TabIndex = 0;
        // 
        // openScriptDialog
        // 
        this.openScriptDialog.FileName = StringResources.GetString(-1782773671);
        // 
        // ScriptEditorForm
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.detailsSplitContainer);
        this.Name = StringResources.GetString(-1782773649);
        this.Size = new Size(633, 533);
        this.Load += new EventHandler(this.ScriptEditorForm_Load);
        this.detailsSplitContainer.Panel1.ResumeLayout(false);
        this.detailsSplitContainer.Panel1.PerformLayout();
        this.detailsSplitContainer.Panel2.ResumeLayout(false);
        this.detailsSplitContainer.ResumeLayout(false);
        this.scriptVersionsTabControl.ResumeLayout(false);
        this.newVersionTabPage.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Runs once when the control loads. It decides between adding and editing from the node's Tag,
    /// prepares currentScriptItem and the tables, then shows the details. Change handlers are
    /// attached only at the end, so filling the fields here does not set hasChanges.
    /// </summary>
    private void ScriptEditorForm_Load(Object sender, EventArgs e) {
        // Add close event to unlock script when closing form.
        this.ParentForm.FormClosing += (Object closingForm, FormClosingEventArgs fcArgs) => {
            try {
                // Releasing is best-effort: any failure is swallowed so it cannot stop the parent
                // form from closing.
                this.session.GetRemotingClient().RemoteDataProxy.ReleaseExclusiveLock();
            }
            catch (Exception) {
                return;
            }
        };
        Boolean adding = false;
        Int32 targetRunOrder = 0;

        // A project version node always means adding a script at the end of its list.
        if (this.currentNode.Tag is ProjectsDS.ProjectVersionsRow) {
            this.activeProjectVersionId = (this.currentNode.Tag as ProjectsDS.ProjectVersionsRow).ProjectVersionID;
            this.scriptItems = this.session.GetRemotingClient().RemoteDataProxy.GetScriptItemsTable(this.activeProjectVersionId);
            adding = true;
        }
        else if (this.currentNode.Tag is ScriptItemsDS.ScriptItemsRow) {
            this.activeProjectVersionId = (this.currentNode.Tag as ScriptItemsDS.ScriptItemsRow).ProjectVersionID;

            this.scriptItems = this.session.GetRemotingClient().RemoteDataProxy.GetScriptItemsTable(this.activeProjectVersionId);

            // A null table means the script's version could not be loaded. Validation reports a
            // missing version and closes the panel; with no table to edit, loading stops either way.
            if (this.scriptItems == null) {
                this.ValidateNodeSelection(this.currentNode);
                return; // No valid version found;
            }

            if ((this.addFirst == true) || (this.addAfter == true)) {
                // Adding a script.
                adding = true;
                // The new script is positioned relative to the selected script's run order, looked
                // up again by ScriptID in the freshly loaded table.
                targetRunOrder = this.scriptItems.FindByScriptID((this.currentNode.Tag as ScriptItemsDS.ScriptItemsRow).ScriptID).RunOrder;
            }
            else {
                // Editing a script.
                adding = false;
            }
        }

        this.scriptNameTextBox.MaxLength = this.scriptItems.ScriptNameColumn.MaxLength;
        this.scriptDescriptionTextBox.MaxLength = this.scriptItems.DescriptionColumn.MaxLength;

        if (adding == true) { // Add new script.

            // Create new row to contain new node.
            Int32 insertRunOrderSpot = (this.scriptItems.Count - 1) + 2;
            // The default spot is Count + 1, after the last script. For example, with three
            // scripts at run orders 1 to 3 it is 4, so no row shifts.
            if (this.addFirst == true) {
                insertRunOrderSpot = targetRunOrder;
            }
            else if (this.addAfter == true) {
                insertRunOrderSpot = targetRunOrder + 1;
            }
            // Every row at or after the spot moves down one to free it. Example: with rows at 1, 2
            // and 3, addAfter on run order 2 gives spot 3, so the row at 3 becomes 4 and the new
            // script takes 3. addFirst on run order 2 gives spot 2 and pushes the selected script
            // to 3.
            foreach (ScriptItemsDS.ScriptItemsRow temp in this.scriptItems) {
                if (temp.RunOrder >= insertRunOrderSpot) {
                    ++temp.RunOrder;
                }
            }
            // The new row stays detached, with ID -1, until SaveSelectedRow gives it a real ID and
            // adds it to the table.
            this.currentScriptItem = this.scriptItems.NewScriptItemsRow();
            this.currentScriptItem.ScriptID = -1;
            this.currentScriptItem.ProjectVersionID = this.activeProjectVersionId;
            this.currentScriptItem.ScriptName = StringResources.GetString(-1782773634);
            this.currentScriptItem.Description = String.Empty;
            this.currentScriptItem.RunOrder = insertRunOrderSpot;

            // A new script starts with an empty versions table, so no version tabs are shown.
            this.scriptVersions = new ScriptItemsDS.ScriptVersionsDataTable();

            // Disable "Delete" button for new script.
            this.deleteScriptButton.Enabled = false;
        }
        else { // Edit an existing script.
            // Editing needs an exclusive read lock on the script. If the lock is refused, the form
            // closes without loading anything.
            if (this.session.GetRemotingClient().RemoteDataProxy.RequestExclusiveLock(((this.currentNode.Tag as ScriptItemsDS.ScriptItemsRow).GetType()), (this.currentNode.Tag as ScriptItemsDS.ScriptItemsRow).ScriptID, (this.currentNode.Tag as ScriptItemsDS.ScriptItemsRow).ProjectVersionID, ObdeTra.DBSignOff.ScriptWarehouse.ExclusiveItemLocksDS.ExclusiveLockType.Read) == false) {
                MessageBox.Show("Script item is in use. Please try again later.", String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.ParentForm.Close();
                return;
            }

            if (this.ValidateNodeSelection(this.currentNode) == false) {
                return; // No valid version found.
            }

            // Disable "Save Changes" button until changes are made.
            this.saveChangesButton.Enabled = false;
        }

        this.ShowRowDetails(this.currentScriptItem);

        this.isEditable = true;
        this.saveButton = this.saveChangesButton;
        this.hasChanges = false;

        // The content box is hooked too, so loading a file into it also counts as a change.
        this.scriptNameTextBox.TextChanged += new EventHandler(OnFieldChanged);
        this.scriptDescriptionTextBox.TextChanged += new EventHandler(OnFieldChanged);
        this.scriptDisabledCheckBox.CheckedChanged += new EventHandler(OnFieldChanged);
        this.ContentEditor.ContentBox.TextChanged += new EventHandler(OnFieldChanged);
        this.ContentEditor.LoadFileButton.Click += new EventHandler(LoadScriptVersionButton_Click);
    }

    /// <summary>
    /// Deletes the script after confirmation, closes the run-order gap it leaves, then saves at
    /// once. RunOrder is read before Delete because a deleted DataRow's current values can no
    /// longer be read, and for the same reason the loop skips the deleted row itself. Example:
    /// deleting run order 2 of 1, 2, 3 turns 3 into 2.
    /// </summary>
    private void deleteScriptButton_Click(Object sender, EventArgs e) {
        DialogResult result = MessageBox.Show(String.Format(StringResources.GetString(-1782769779), this.currentScriptItem.ScriptName), String.Empty, MessageBoxButtons.YesNo);
        if (result == DialogResult.Yes) {
            Int32 removedRunOrder = this.currentScriptItem.RunOrder;
            this.currentScriptItem.Delete();
            foreach (ScriptItemsDS.ScriptItemsRow temp in this.scriptItems) {
                if ((this.currentScriptItem.Equals(temp) == false) && (temp.RunOrder > removedRunOrder)) {
                    --temp.RunOrder;
                }
            }
            // The form closes only if saving succeeded; on failure the error has already been
            // shown and the form stays open.
            if (this.SaveAllChanges() == true) {
                this.ParentForm.Close();
            }
        }
    }

    /// <summary>
    /// Yes saves and closes only if the save succeeds; No closes without saving; Cancel keeps the
    /// form open.
    /// </summary>
    private void closeButton_Click(Object sender, EventArgs e) {
        if (this.hasChanges == true) {
            DialogResult result = MessageBox.Show(StringResources.GetString(-1782769832), String.Empty, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Yes) {
                if (this.SaveSelectedRow() == true) {
                    this.ParentForm.Close();
                }
            }
            else if (result != DialogResult.Cancel) {
                this.ParentForm.Close();
            }
        }
        else {
            this.ParentForm.Close();
        }
    }

    /// <summary>
    /// After a successful save the row exists in the database, so Delete becomes available even for
    /// a script that was just added.
    /// </summary>
    private void saveChangesButton_Click(Object sender, EventArgs e) {
        if (this.SaveSelectedRow() == true) {
            this.deleteScriptButton.Enabled = true;
            this.saveChangesButton.Enabled = false;
            this.hasChanges = false;
        }
    }

    /// <summary>
    /// The chosen file's text replaces the content box, whose TextChanged handler then marks the
    /// form as changed.
    /// </summary>
    private void LoadScriptVersionButton_Click(Object sender, EventArgs e) {
        openScriptDialog.Multiselect = false;
        openScriptDialog.CheckFileExists = true;
        openScriptDialog.CheckPathExists = true;
        openScriptDialog.FileName = String.Empty;
        DialogResult result = openScriptDialog.ShowDialog();
        if (result == DialogResult.OK) {
            this.ContentEditor.ContentBox.Text = System.IO.File.ReadAllText(openScriptDialog.FileName);
        }
    }

    /// <summary>
    /// Rebuilds the view from a row and the current scriptVersions table. It runs on load and again
    /// after every successful save.
    /// </summary>
    private void ShowRowDetails(ScriptItemsDS.ScriptItemsRow scriptRow) {
        // Fill text and check boxes.
        this.scriptNameTextBox.Text = scriptRow.ScriptName;
        this.scriptDescriptionTextBox.Text = scriptRow.Description;
        this.scriptDisabledCheckBox.Checked = scriptRow.IsDisabled;

        // Create, populate, and display tabs for versions.
        this.ContentEditor.ContentBox.Text = String.Empty;
        // Tabs are removed from the last down to index 1, keeping the first tab with the content
        // editor. Going backwards keeps the remaining indices valid, and the using block disposes
        // each removed page.
        for (Int32 count = this.scriptVersionsTabControl.TabPages.Count - 1; count > 0; --count) {
            using (TabPage removedPage = this.scriptVersionsTabControl.TabPages[count]) {
                this.scriptVersionsTabControl.TabPages.RemoveAt(count);
            }
        }
        this.currentActiveVersionID = scriptRow.ActiveVersionID;

        ScriptVersionView tempVersionCtrl;
        foreach (ScriptItemsDS.ScriptVersionsRow iterVersionRow in this.scriptVersions) {
            // Each tab is keyed by the version ID string. RedrawVersionTabNames finds the tab by
            // that key and its view by the control name set below.
            this.scriptVersionsTabControl.TabPages.Add(iterVersionRow.ScriptVersionID.ToString(), string.Empty);
            tempVersionCtrl = new ScriptVersionView(scriptRow, iterVersionRow);
            this.scriptVersionsTabControl.TabPages[iterVersionRow.ScriptVersionID.ToString()].Controls.Add(tempVersionCtrl);

            // Set docking
            tempVersionCtrl.Dock = DockStyle.Fill;

            // Set name, this is used to get this control later 
            // when redrawing the tab names.
            tempVersionCtrl.Name = "ScriptVersionControl" + iterVersionRow.ScriptVersionID.ToString();
            // Activating a version relabels the tabs and counts as an unsaved change.
            tempVersionCtrl.activateButton.Click += (Object sender, EventArgs eArgs) => {
                this.RedrawVersionTabNames();
                this.OnFieldChanged(sender, eArgs);
            };
        }
        this.RedrawVersionTabNames();
    }

    /// <summary>
    /// Labels each version tab with its version number plus a marker. The row's live
    /// ActiveVersionID gets " (for all environments)", but the ID last shown or saved gets " *",
    /// which wins when both match. For example, version 3 saved as active shows "3 *".
    /// </summary>
    private void RedrawVersionTabNames() {
        // Redraw version tab names based on current changes.
        String tabMarker = String.Empty;
        TabPage currentTab;
        foreach (ScriptItemsDS.ScriptVersionsRow iterVersionRow in this.scriptVersions) {
            tabMarker = String.Empty;
            currentTab = this.scriptVersionsTabControl.TabPages[iterVersionRow.ScriptVersionID.ToString()];

            if (iterVersionRow.ScriptVersionID == this.currentScriptItem.ActiveVersionID) {
                tabMarker = " (for all environments)";
            }
            if (iterVersionRow.ScriptVersionID == this.currentActiveVersionID) {
                tabMarker = " *";
            }
            currentTab.Text = (currentTab.Controls["ScriptVersionControl" + iterVersionRow.ScriptVersionID.ToString()] as ScriptVersionView).GetCurrentVersionRow().VersionNum.ToString() + tabMarker;
        }
    }

    private Boolean SaveSelectedRow() {
        // A blank or whitespace-only name stops the save before any field is copied into the row.
        if (this.scriptNameTextBox.Text.Trim().Length == 0) {
            MessageBox.Show("You must enter a script name. Please select a script name and try again.", String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }
        // Update dataset with current info

        // Save script changes
        this.currentScriptItem.ScriptName = this.scriptNameTextBox.Text.Trim();
        // Only the name is trimmed; the description is stored as typed.
        this.currentScriptItem.Description = this.scriptDescriptionTextBox.Text;
        this.currentScriptItem.IsDisabled = this.scriptDisabledCheckBox.Checked;

        // Add row to database table.
        if (this.currentScriptItem.RowState == DataRowState.Detached) {
            this.currentScriptItem.ScriptID = this.session.GetRemotingClient().RemoteDataProxy.GetNextUniqueID();
            this.scriptItems.AddScriptItemsRow(this.currentScriptItem);
        }

        // Save version changes
        if ((this.ContentEditor.ContentBox.Text.Trim().Length > 0) &&
            (this.newScriptVersionID == 0)) {
            this.newScriptVersionID = this.session.GetRemotingClient().RemoteDataProxy.GetNextUniqueID();
            this.scriptVersions.AddScriptVersionsRow(this.newScriptVersionID, this.currentScriptItem, this.scriptVersions.Count + 1, this.ContentEditor.ContentBox.Text, DateTime.Now, this.session.GetRemotingClient().UserName);

            this.currentScriptItem.ActiveVersionID = this.newScriptVersionID;
        }
        this.currentActiveVersionID = this.currentScriptItem.ActiveVersionID;

        return this.SaveAllChanges();
    }

    /// <summary>
    /// Sends only the changed rows, captured by GetChanges before the call, and replaces the local
    /// tables with what the server returns. The current row is looked up again by ScriptID because
    /// the old row object belongs to the replaced table. A deleted script skips the version save
    /// and the redraw. Any exception is shown and reported as false.
    /// </summary>
    private Boolean SaveAllChanges() {
        ScriptItemsDS.ScriptItemsDataTable diffScriptTable = (ScriptItemsDS.ScriptItemsDataTable)this.scriptItems.GetChanges();
        ScriptItemsDS.ScriptVersionsDataTable diffVersionTable = (ScriptItemsDS.ScriptVersionsDataTable)this.scriptVersions.GetChanges();
        try {
            // Save changes to database.
            this.scriptItems = this.session.GetRemotingClient().RemoteDataProxy.SaveScriptDataChanges(diffScriptTable, this.activeProjectVersionId);
            if (this.currentScriptItem.RowState != DataRowState.Deleted) {
                this.currentScriptItem = this.scriptItems.FindByScriptID(this.currentScriptItem.ScriptID);
                this.scriptVersions = this.session.GetRemotingClient().RemoteDataProxy.SaveScriptVersionDataChanges(diffVersionTable, this.activeProjectVersionId, this.currentScriptItem.ScriptID);

                // Show changes in details window.
                this.ShowRowDetails(this.currentScriptItem);
            }
            this.newScriptVersionID = 0;
        }
        catch (Exception ex) {
            MessageBox.Show("An error occured while saving the changes.  Please try saving the changes again." + Environment.NewLine + Environment.NewLine + ex.Message);
            return false;
        }
        return true;
    }
}
