/*
 * Shows the details of whichever node is selected in the session's tree view. A header shows the
 * node's name, full path, child count and an icon, and a grid below it is rebuilt for the type of
 * row stored in the node's Tag. BindSession must be called once before use: it stores the session,
 * hooks the tree, channel and grid events, and loads the icons that UpdateDetail looks up. Each
 * selection goes through UpdateDetail, then UpdateGrid, then one Populate method, which reads the
 * child nodes and, for project versions, the script sign-offs from the remote proxy. With a
 * project version shown, the up and down buttons reorder scripts through changeOrder, which saves
 * the change and reselects the version node so the grid is rebuilt.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.DataTools;
using System.Collections.Generic;
using System.Linq;
using ObdeTra.DBSignOff.RemotingLibrary;
using ObdeTra.DBSignOff.Forms;

public sealed class ScriptWarehouseView : UserControl {
	/// <summary>
	/// Null until BindSession runs.
	/// </summary>
	private AppSession session;
	/// <summary>
	/// Keyed by the full type name of each row class. UpdateDetail looks up a node's ImageKey here,
	/// so tree nodes must use these names as their image keys.
	/// </summary>
	private Dictionary<string, Icon> iconsDictionary = new Dictionary<string, Icon>();

	public ScriptWarehouseView() {
		InitializeComponent();
	}

	public void BindSession(AppSession session) {
		this.session = session;

		// From here on, every tree selection refreshes this view.
		session.treeView.AfterSelect += OnAfterSelect;
		// When the remote channel closes, the view falls back to the no-selection state.
		session.GetRemotingClient().ChannelClosed += delegate(object sender, EventArgs ev) { UpdateDetail(null); };
		gridView.SelectionChanged += OnSelectionChanged;
		// A right click does not select a row by itself. This handler selects the clicked row
		// first, so the row's context menu acts on the row under the cursor, and SelectionChanged
		// updates the buttons for it.
		gridView.MouseDown += delegate(object sender, MouseEventArgs me2) {
													if (me2.Button == MouseButtons.Right) {
														DataGridView.HitTestInfo hti = gridView.HitTest(me2.X, me2.Y);
														if (hti.Type == DataGridViewHitTestType.Cell) {
															if (!gridView.Rows[hti.RowIndex].Selected) {
																// make sure the item that we right click on is selected
																gridView.ClearSelection();
																gridView.Rows[hti.RowIndex].Selected = true;
															}
														}
													}
		};			

		// Runs before the icons are loaded. That works because the null branch of UpdateDetail
		// uses the no-selection icon and never reads the dictionary.
		UpdateDetail(null);
		// Dictionary.Add throws on a duplicate key, so calling BindSession a second time on the
		// same instance fails here.
		iconsDictionary.Add(typeof(PlaceHolderDS.ServerRow).ToString(), new Icon(ImageResources.GetServerIcon(), new Size(32, 32)));
		iconsDictionary.Add(typeof(PlaceHolderDS.FolderRow).ToString(), new Icon(ImageResources.GetFolderIcon(), new Size(32, 32)));
		iconsDictionary.Add(typeof(ProjectsDS.ProjectsRow).ToString(), new Icon(ImageResources.GetProjectIcon(), new Size(32, 32)));
		iconsDictionary.Add(typeof(ProjectsDS.ProjectVersionsRow).ToString(), new Icon(ImageResources.GetProjectVersionIcon(), new Size(32, 32)));
		iconsDictionary.Add(typeof(ScriptItemsDS.ScriptItemsRow).ToString(), new Icon(ImageResources.GetScriptIcon(), new Size(32, 32)));
		iconsDictionary.Add(typeof(ScriptItemsDS.ScriptVersionsRow).ToString(), new Icon(ImageResources.GetScriptVersionIcon(), new Size(32, 32)));
		iconsDictionary.Add(typeof(AuthenticationDS.UsersRow).ToString(), new Icon(ImageResources.GetUserIcon(), new Size(32, 32)));
	}

	/// <summary>
	/// The up and down buttons are enabled only for a selected script row, so both are off when
	/// nothing is selected. The first row can never move up and the last can never move down, and
	/// changeOrder relies on this to keep SelectedRows[0] and Rows[i + diff] in range.
	/// </summary>
	private void OnSelectionChanged(object sender, EventArgs e) {
		// control up and down buttons accordingly
		upButton.Enabled = false;
		downButton.Enabled = false;
		// Only PopulateProjectVersion tags rows with a TreeNode. In every other grid this test
		// fails and both buttons stay disabled.
		if (gridView.SelectedRows.Count > 0  && gridView.SelectedRows[0].Tag is TreeNode) {
			object rowObject = (gridView.SelectedRows[0].Tag as TreeNode).Tag;
			if (rowObject is ScriptItemsDS.ScriptItemsRow) {
				if (gridView.SelectedRows[0].Index == 0) {
					upButton.Enabled = false;
				} else {
					upButton.Enabled = true;
				}

				if (gridView.SelectedRows[0].Index == gridView.Rows.Count - 1) {
					downButton.Enabled = false;
				} else {
					downButton.Enabled = true;
				}
			}
		}
	}
			
	private void OnAfterSelect(object sender, TreeViewEventArgs tvea) {
		UpdateDetail(session.treeView.SelectedNode);
	}

	private void UpdateDetail(TreeNode selectedNode) {
		// Kept so that it can be released once the picture box holds its replacement.
		Image previousImage = iconPictureBox.Image;
		UpdateGrid(selectedNode);
		if (selectedNode == null) {
			nameLabel.Text = StringResources.GetString(-1782767181);
			pathLabel.Text = StringResources.GetString(-1782767284);
			// With nothing selected, the child-count text is formatted with 0.
			childrenLabel.Text = string.Format(StringResources.GetString(-1782767241), 0);
			iconPictureBox.Image = ImageResources.GetNoSelectionIcon().ToBitmap();
		} else {
			nameLabel.Text = selectedNode.Text;
			pathLabel.Text = selectedNode.FullPath;
			childrenLabel.Text = string.Format(StringResources.GetString(-1782767241), selectedNode.Nodes.Count);
			// Throws KeyNotFoundException if the node's ImageKey is not one of the type names
			// added in BindSession.
			iconPictureBox.Image = iconsDictionary[selectedNode.ImageKey].ToBitmap();
		}
		// Each call makes a new bitmap, so the one it replaces is released.
		if (previousImage != null) previousImage.Dispose();
	}

	/// <summary>
	/// Rebuilds the grid from scratch for the selected node's type. Any ScriptVersionView hosted by
	/// an earlier script selection is disposed, which also removes it from the grid.
	/// </summary>
	private void UpdateGrid(TreeNode selectedNode) {
		// Reset on every rebuild, so no grid layout shows row headers.
		this.gridView.RowHeadersVisible = false;
		// remove old controls
		this.gridView.Rows.Clear();
		this.gridView.Columns.Clear();
		// ToList takes a snapshot first, because disposing a viewer changes the Controls
		// collection being enumerated.
		foreach (ScriptVersionView viewer in this.gridView.Controls.OfType<ScriptVersionView>().ToList())
			viewer.Dispose();
		this.gridView.Controls.Clear();

		// All buttons start hidden. Only the project-version branch shows up and down again.
		editButton.Visible = false;
		downButton.Visible = false;
		upButton.Visible = false;

		// add new ones
		if (selectedNode != null) {
			if (selectedNode.Tag is PlaceHolderDS.ServerRow) {
				PopulateServer(selectedNode, gridView);
			}
			if (selectedNode.Tag is PlaceHolderDS.FolderRow) {
				// A folder is told apart by its Name matching one of two resource strings. Any
				// other folder name leaves the grid empty.
				if ((selectedNode.Tag as PlaceHolderDS.FolderRow).Name == StringResources.GetString(-1782774053)) {
					PopulateProjects(selectedNode, gridView);
				} else if ((selectedNode.Tag as PlaceHolderDS.FolderRow).Name == StringResources.GetString(-1782774040)) {
					PopulateUsers(selectedNode, gridView);
				}
			}
			if (selectedNode.Tag is ProjectsDS.ProjectsRow) {
				PopulateProject(selectedNode, gridView);
			}
			if (selectedNode.Tag is ProjectsDS.ProjectVersionsRow) {
				PopulateProjectVersion(selectedNode, gridView);
				// Visible but disabled until OnSelectionChanged sees a script row selected.
				downButton.Enabled = false;
				upButton.Enabled = false;
				upButton.Visible = true;
				downButton.Visible = true;
			}
			if (selectedNode.Tag is ScriptItemsDS.ScriptItemsRow) {
				PopulateScript(selectedNode, gridView);
			}
			if (selectedNode.Tag is ScriptItemsDS.ScriptVersionsRow) {
				PopulateScriptVersion(selectedNode, gridView);
			}
		}
		// DataGridView selects the first added row by default. Clearing that leaves nothing
		// selected, so the move buttons stay disabled until the user picks a row.
		if (gridView.Rows.Count > 0) {
			gridView.Rows[0].Selected = false;
		}
	}

	private void PopulateServer(TreeNode treeNode, DataGridView grid) {
		DataGridViewColumn newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782770452);
		newCol.HeaderText = StringResources.GetString(-1782770452);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		grid.Columns.Add(newCol);

		foreach (TreeNode node in treeNode.Nodes) {
			PlaceHolderDS.FolderRow folderRow = node.Tag as PlaceHolderDS.FolderRow;

			// Each child's Tag must be a FolderRow: the as-cast gives null for anything else, and
			// reading Name then throws. The other Populate methods make the same assumption about
			// their row type.
			int i = grid.Rows.Add(folderRow.Name);
			// Copies the tree node's menu, so right-clicking the row offers the same actions as
			// right-clicking the node.
			grid.Rows[i].ContextMenuStrip = node.ContextMenuStrip;
			
		}
	}

	private void PopulateProjects(TreeNode treeNode, DataGridView grid) {
		DataGridViewColumn newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782770452);
		newCol.HeaderText = StringResources.GetString(-1782770452);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767351);
		newCol.HeaderText = StringResources.GetString(-1782767336);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767318);
		newCol.HeaderText = StringResources.GetString(-1782767318);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		grid.Columns.Add(newCol);

		foreach (TreeNode node in treeNode.Nodes) {
			ProjectsDS.ProjectsRow projectRow = node.Tag as ProjectsDS.ProjectsRow;

			// Cell values are positional and follow the three columns added above: name, modifier,
			// modified date.
			int i = grid.Rows.Add(projectRow.ProjectName, projectRow.ModifiedBy, projectRow.ModifiedDate);
			grid.Rows[i].ContextMenuStrip = node.ContextMenuStrip;
		}
	}

	private void PopulateProject(TreeNode treeNode, DataGridView grid) {
		DataGridViewColumn newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782770452);
		newCol.HeaderText = StringResources.GetString(-1782770452);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767351);
		newCol.HeaderText = StringResources.GetString(-1782767336);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767318);
		newCol.HeaderText = StringResources.GetString(-1782767318);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		grid.Columns.Add(newCol);

		foreach (TreeNode node in treeNode.Nodes) {
			ProjectsDS.ProjectVersionsRow version = node.Tag as ProjectsDS.ProjectVersionsRow;

			// Same three-column layout as PopulateProjects, filled from project version rows.
			int i = grid.Rows.Add(version.VersionName, version.ModifiedBy, version.ModifiedDate);
			grid.Rows[i].ContextMenuStrip = node.ContextMenuStrip;
		}
	}
	

	/// <summary>
	/// Builds one row per script under a project version. The grid has eleven columns, and the
	/// eleven values passed to Rows.Add at the end must stay in the same order as the columns are
	/// added here.
	/// </summary>
	private void PopulateProjectVersion(TreeNode treeNode, DataGridView grid) {
		DataGridViewColumn newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767301);
		newCol.HeaderText = string.Empty;
		newCol.Width = 25;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		newCol.Resizable = DataGridViewTriState.False;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782770452);
		newCol.HeaderText = StringResources.GetString(-1782770452);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		grid.Columns.Add(newCol);

		// With valuesAreIcons set to false, the cells expect Image values, which matches the
		// bitmaps GetStatusImages returns.
		newCol = new DataGridViewImageColumn(false);
		newCol.Name = StringResources.GetString(-1782775606);
		newCol.HeaderText = string.Empty;
		newCol.Width = 9;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		newCol.Resizable = DataGridViewTriState.False;
		grid.Columns.Add(newCol);
		newCol = new DataGridViewImageColumn(false);
		
		newCol.Name = StringResources.GetString(-1782767416);
		newCol.HeaderText = string.Empty;
		newCol.Width = 9;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
		newCol.Resizable = DataGridViewTriState.False;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767065);
		newCol.HeaderText = StringResources.GetString(-1782775741);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		// Wrapping in this column is why each row is auto-resized after it is added.
		newCol.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
		grid.Columns.Add(newCol);


		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767389);
		newCol.HeaderText = StringResources.GetString(-1782775706);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767375);
		newCol.HeaderText = StringResources.GetString(-1782767488);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767470);
		newCol.HeaderText = StringResources.GetString(-1782767447);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767548);
		newCol.HeaderText = StringResources.GetString(-1782767548);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767318);
		newCol.HeaderText = StringResources.GetString(-1782767318);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		grid.Columns.Add(newCol);

		newCol = new DataGridViewTextBoxColumn();
		newCol.Name = StringResources.GetString(-1782767534);
		newCol.HeaderText = StringResources.GetString(-1782767534);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		newCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
		grid.Columns.Add(newCol);


		// Fetched once per call for the whole project version. FindByScriptID below returns null
		// for a script that has no sign-off row.
		ScriptItemsDS.ScriptSignOffsDataTable scriptsignoffs = this.session.GetRemotingClient().RemoteDataProxy.GetScriptSignOffsTable((treeNode.Tag as ProjectsDS.ProjectVersionsRow).ProjectVersionID);

		// These three are declared outside the loop and passed by ref. They are never reset
		// between scripts, so each GetStatusImages call sees the values left by the previous
		// script in tree order.
		ScriptExecStatus signoutstatus = ScriptExecStatus.Inactive;
		int currRunCode = 0;
		int currSignOffCode = 0;
		int signedOffVersionNum = 0;
		int activeVersionNum = 0;
		Bitmap execImage, signoutImage;
		string signoutToolTip, executionToolTip;
		int newRow;
		string signoutModifier;
		string signoutModDate;
		string signoutDateString;

		foreach (TreeNode node in treeNode.Nodes) {
			ScriptItemsDS.ScriptItemsRow scriptRow = node.Tag as ScriptItemsDS.ScriptItemsRow;
			ScriptItemsDS.ScriptSignOffsRow rowForScript = scriptsignoffs.FindByScriptID(scriptRow.ScriptID);
			// These are reset for every script, so values from one script never leak into the
			// next.
			activeVersionNum = 0;
			signedOffVersionNum = 0;
			signoutModifier = string.Empty;
			signoutModDate = string.Empty;
			signoutDateString = string.Empty;
			// activeVersionNum comes from the active version. signedOffVersionNum is set only when a
			// sign-off beyond UnSigned exists for that exact version. signoutDateString ends up
			// holding the date of the last child version visited.
			foreach(TreeNode node2 in node.Nodes){
				ScriptItemsDS.ScriptVersionsRow vrow = node2.Tag as ScriptItemsDS.ScriptVersionsRow;
				signoutDateString = vrow.VersionDate.ToString();
				if (vrow.ScriptVersionID == scriptRow.ActiveVersionID) {
					activeVersionNum = vrow.VersionNum;
					signoutModifier = vrow.CreatedBy;
					signoutModDate = vrow.VersionDate.ToString();
				}
				if (rowForScript != null && rowForScript.SignOffState > (int)ScriptExecStatus.UnSigned && vrow.ScriptVersionID == rowForScript.ScriptVersionID) {
					signedOffVersionNum = vrow.VersionNum;
				}
			}
			if (rowForScript != null) {
				// The stored int state is converted to the enum. The signed-off version number is
				// passed only when the state is beyond UnSigned; otherwise 0 is passed.
				StatusProxy.GetStatusImages(scriptRow.ScriptID, EnumConverter.Int32ToEnum<ScriptExecStatus>(rowForScript.SignOffState), ref signoutstatus, scriptRow.RunOrder, rowForScript.RunOrder, scriptRow.ActiveVersionID, rowForScript.ScriptVersionID, activeVersionNum, (rowForScript.SignOffState > (int)ScriptExecStatus.UnSigned ? signedOffVersionNum : 0), ref currRunCode, ref currSignOffCode, out signoutImage, out execImage, out executionToolTip, out signoutToolTip);
			} else {
				// With no sign-off row, the script is treated as UnSigned, and its own run order
				// and active version fill both the current and the signed-off arguments.
				StatusProxy.GetStatusImages(scriptRow.ScriptID, ScriptExecStatus.UnSigned, ref signoutstatus, scriptRow.RunOrder, scriptRow.RunOrder, scriptRow.ActiveVersionID, scriptRow.ActiveVersionID, activeVersionNum, 0, ref currRunCode, ref currSignOffCode, out signoutImage, out execImage, out executionToolTip, out signoutToolTip);
			}
			// When a script has no sign-off row, the sign-off date cell shows a resource string
			// instead of a date.
			newRow = grid.Rows.Add(scriptRow.RunOrder, scriptRow.ScriptName, signoutImage, execImage, signoutToolTip, executionToolTip, ((rowForScript == null) ? StringResources.GetString(-1782770680) : rowForScript.SignOffDate.ToString()), signoutModifier, signoutDateString, signoutModDate, scriptRow.Description);
			// The row Tag holds the tree node, which OnSelectionChanged and changeOrder read to
			// reach the ScriptItemsRow.
			grid.Rows[newRow].Tag = node;
			grid.Rows[newRow].ContextMenuStrip = node.ContextMenuStrip;
			grid.AutoResizeRow(newRow);
		}
	}

	private void PopulateScript(TreeNode treeNode, DataGridView grid) {
		ScriptItemsDS.ScriptItemsRow scriptRow = treeNode.Tag as ScriptItemsDS.ScriptItemsRow;
		// Hosts a read-only viewer for the script's active version. The loop stops at the first
		// child whose version ID matches; if none matches, the grid stays empty.
		foreach (TreeNode node in treeNode.Nodes) {
			ScriptItemsDS.ScriptVersionsRow versionRow = node.Tag as ScriptItemsDS.ScriptVersionsRow;
			if (versionRow.ScriptVersionID == scriptRow.ActiveVersionID) {
				// activeversion found
				ScriptVersionView viewer = new ScriptVersionView(scriptRow, versionRow);
				viewer.Dock = DockStyle.Fill;
				viewer.Text = versionRow.ScriptText;
				viewer.toolStrip.Visible = false;
				// No columns are added, so the docked viewer is the only thing visible in the
				// grid.
				grid.Controls.Add(viewer);
				break;
			}
		}
	}

	private void PopulateScriptVersion(TreeNode treeNode, DataGridView grid) {
		ScriptItemsDS.ScriptVersionsRow versionRow = treeNode.Tag as ScriptItemsDS.ScriptVersionsRow;
		// The parent node's Tag is taken as the script row, so a version node must sit directly
		// under its script node.
		ScriptVersionView viewer = new ScriptVersionView(treeNode.Parent.Tag as ScriptItemsDS.ScriptItemsRow, versionRow);
		viewer.Dock = DockStyle.Fill;
		viewer.Text = versionRow.ScriptText;
		viewer.toolStrip.Visible = false;
		grid.Controls.Add(viewer);
	}

	private void PopulateUsers(TreeNode treeNode, DataGridView grid) {
		// This Columns.Add overload creates text box columns from a name and a header.
		grid.Columns.Add(StringResources.GetString(-1782770452), StringResources.GetString(-1782770452));
		grid.Columns.Add(StringResources.GetString(-1782767516), StringResources.GetString(-1782767516));

		DataGridViewColumn newCol = new DataGridViewCheckBoxColumn();
		newCol.Name = StringResources.GetString(-1782775546);
		newCol.HeaderText = StringResources.GetString(-1782775546);
		newCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
		grid.Columns.Add(newCol);

		foreach (TreeNode node in treeNode.Nodes) {
			AuthenticationDS.UsersRow userRow = node.Tag as AuthenticationDS.UsersRow;

			// The role ID is turned into the enum and then into its description text. IsDisabled
			// fills the check box column.
			int i = grid.Rows.Add(userRow.UserName, EnumConverter.GetEnumDescription(EnumConverter.Int32ToEnum<AuthenticationDS.UserRoles>(userRow.RoleID)), userRow.IsDisabled);
			grid.Rows[i].ContextMenuStrip = node.ContextMenuStrip;
		}
	}

	private void AddToPending(object sender, EventArgs ev) {
		if (session.treeView.SelectedNode != null) {
			session.treeView.SelectedNode.Nodes.Add(StringResources.GetString(-1782767503));
			// Refreshes the header right away, so the child count includes the node just added.
			UpdateDetail(session.treeView.SelectedNode);
		}
	}

	private void ExecuteSelectedNode(object sender, EventArgs ev) {
		PlaceHolderDS.ServerRow serverRow = session.treeView.SelectedNode.Tag as PlaceHolderDS.ServerRow;
	}

	private void UpButton_Click(object sender, EventArgs e) {
		this.changeOrder(true);
	}
	private void DownButton_Click(object sender, EventArgs e) {
		this.changeOrder(false);
	}

	/// <summary>
	/// The neighbour row is i-1 when moving up and i+1 when moving down. The button states
	/// guarantee that the neighbour exists and that a script row is selected.
	/// </summary>
	private void changeOrder(bool up) {
		int diff = up ? -1 : 1;
		int i = gridView.SelectedRows[0].Index;
		
		TreeNode currNode = gridView.Rows[i].Tag as TreeNode;
		TreeNode diffNode = gridView.Rows[i + diff].Tag as TreeNode;
		ScriptItemsDS.ScriptItemsRow currRow = (currNode).Tag as ScriptItemsDS.ScriptItemsRow;
		ScriptItemsDS.ScriptItemsRow diffRow = (diffNode).Tag as ScriptItemsDS.ScriptItemsRow;
		int verid = currRow.ProjectVersionID;
		// The current row's run order moves by diff and the neighbour's moves the opposite way.
		// For example, moving up with run orders 3 and 2 gives 2 and 3. This exchanges the two
		// values when they are consecutive.
		currRow.RunOrder += diff;
		diffRow.RunOrder -= diff;
		// GetChanges collects the modified rows of the script table, and these are sent with the
		// project version ID.
		ScriptItemsDS.ScriptItemsDataTable changed = (currRow.Table.GetChanges() as ScriptItemsDS.ScriptItemsDataTable);
		try {
			session.GetRemotingClient().RemoteDataProxy.SaveScriptDataChanges(changed, verid);
			(currNode.Parent as WarehouseTreeNode).ChildrenLoaded = false; // reload the version node
			// Assigning the already-selected node raises no selection event. Clearing it first
			// makes selecting the version node a real change, so the grid is rebuilt from the
			// reloaded children.
			currNode.TreeView.SelectedNode = null;
			currNode.TreeView.SelectedNode = currNode.Parent;
			// Selects the row at the script's new position after the rebuild.
			gridView.Rows[i + diff].Selected = true;
		} catch (Exception eve) {
			// The swap was not stored, so the two rows go back to their run orders as loaded.
			currRow.Table.RejectChanges();
			// The exception message is inserted into a resource format string.
			System.Windows.Forms.MessageBox.Show(string.Format(StringResources.GetString(-1782769855), eve.Message));
		}
	}

	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			components.Dispose();
		}
		// The base implementation also disposes the child controls, including any hosted
		// ScriptVersionView.
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the layout: a tool strip at the top, and a split container with a fixed header panel
	/// and the grid in the padded lower panel. The grid is read-only with single, full-row
	/// selection, which lets OnSelectionChanged and changeOrder read only SelectedRows[0]. The
	/// folder column added here is removed by the first UpdateGrid call.
	/// </summary>
	private void InitializeComponent() {
		System.Windows.Forms.DataGridViewCellStyle columnHeadersStyle = new System.Windows.Forms.DataGridViewCellStyle();
		System.Windows.Forms.DataGridViewCellStyle defaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
		System.Windows.Forms.DataGridViewCellStyle rowHeadersStyle = new System.Windows.Forms.DataGridViewCellStyle();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptWarehouseView));
		this.gridView = new System.Windows.Forms.DataGridView();
		this.folder = new System.Windows.Forms.DataGridViewTextBoxColumn();
		this.splitContainer1 = new System.Windows.Forms.SplitContainer();
		this.childrenLabel = new System.Windows.Forms.Label();
		this.pathLabel = new System.Windows.Forms.Label();
		this.nameLabel = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.toolStrip1 = new System.Windows.Forms.ToolStrip();
		this.iconPictureBox = new System.Windows.Forms.PictureBox();
		this.editButton = new System.Windows.Forms.ToolStripButton();
		this.upButton = new System.Windows.Forms.ToolStripButton();
		this.downButton = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
		((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
		this.splitContainer1.Panel1.SuspendLayout();
		this.splitContainer1.Panel2.SuspendLayout();
		this.splitContainer1.SuspendLayout();
		this.toolStrip1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
		this.SuspendLayout();
		// 
		// gridView
		// 
		this.gridView.AllowUserToAddRows = false;
		this.gridView.AllowUserToDeleteRows = false;
		this.gridView.AllowUserToResizeRows = false;
		this.gridView.BackgroundColor = System.Drawing.Color.White;
		this.gridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
		columnHeadersStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
		columnHeadersStyle.BackColor = System.Drawing.SystemColors.Control;
		columnHeadersStyle.Font = new System.Drawing.Font(StringResources.GetString(-1782769115), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		columnHeadersStyle.ForeColor = System.Drawing.SystemColors.WindowText;
		columnHeadersStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
		columnHeadersStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
		columnHeadersStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
		this.gridView.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
		this.gridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.gridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.folder});
		defaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
		defaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
		defaultCellStyle.Font = new System.Drawing.Font(StringResources.GetString(-1782769115), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		defaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
		defaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
		defaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
		defaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
		this.gridView.DefaultCellStyle = defaultCellStyle;
		this.gridView.Dock = System.Windows.Forms.DockStyle.Fill;
		this.gridView.GridColor = System.Drawing.Color.White;
		this.gridView.Location = new System.Drawing.Point(10, 10);
		this.gridView.MultiSelect = false;
		this.gridView.Name = StringResources.GetString(-1782767494);
		this.gridView.ReadOnly = true;
		rowHeadersStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
		rowHeadersStyle.BackColor = System.Drawing.SystemColors.Control;
		rowHeadersStyle.Font = new System.Drawing.Font(StringResources.GetString(-1782769115), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		rowHeadersStyle.ForeColor = System.Drawing.SystemColors.WindowText;
		rowHeadersStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
		rowHeadersStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
		rowHeadersStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
		this.gridView.RowHeadersDefaultCellStyle = rowHeadersStyle;
		this.gridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
		this.gridView.Size = new System.Drawing.Size(634, 333);
		this.gridView.TabIndex = 0;
		// 
		// folder
		// 
		this.folder.HeaderText = StringResources.GetString(-1782770452);
		this.folder.Name = StringResources.GetString(-1782767598);
		this.folder.ReadOnly = true;
		// 
		// splitContainer1
		// 
		this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
		this.splitContainer1.IsSplitterFixed = true;
		this.splitContainer1.Location = new System.Drawing.Point(0, 25);
		this.splitContainer1.Name = StringResources.GetString(-1782771901);
		this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
		this.splitContainer1.Panel1.Controls.Add(this.childrenLabel);
		this.splitContainer1.Panel1.Controls.Add(this.pathLabel);
		this.splitContainer1.Panel1.Controls.Add(this.iconPictureBox);
		this.splitContainer1.Panel1.Controls.Add(this.nameLabel);
		this.splitContainer1.Panel1.Controls.Add(this.label2);
		this.splitContainer1.Panel2.Controls.Add(this.gridView);
		this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(10);
		this.splitContainer1.Size = new System.Drawing.Size(654, 438);
		this.splitContainer1.SplitterDistance = 81;
		this.splitContainer1.TabIndex = 1;
		// 
		// childrenLabel
		// 
		this.childrenLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.childrenLabel.Location = new System.Drawing.Point(570, 45);
		this.childrenLabel.Name = StringResources.GetString(-1782767584);
		this.childrenLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
		this.childrenLabel.Size = new System.Drawing.Size(74, 23);
		this.childrenLabel.TabIndex = 15;
		this.childrenLabel.Text = StringResources.GetString(-1782767241);
		this.childrenLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// pathLabel
		// 
		this.pathLabel.AutoSize = true;
		this.pathLabel.Location = new System.Drawing.Point(49, 50);
		this.pathLabel.Name = StringResources.GetString(-1782767565);
		this.pathLabel.Size = new System.Drawing.Size(29, 13);
		this.pathLabel.TabIndex = 14;
		this.pathLabel.Text = StringResources.GetString(-1782763579);
		// 
		// nameLabel
		// 
		this.nameLabel.AutoSize = true;
		this.nameLabel.Font = new System.Drawing.Font(StringResources.GetString(-1782769115), 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.nameLabel.Location = new System.Drawing.Point(46, 13);
		this.nameLabel.Name = StringResources.GetString(-1782763570);
		this.nameLabel.Size = new System.Drawing.Size(86, 31);
		this.nameLabel.TabIndex = 12;
		this.nameLabel.Text = StringResources.GetString(-1782770452);
		// 
		// label2
		// 
		this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.label2.Location = new System.Drawing.Point(10, 72);
		this.label2.Name = StringResources.GetString(-1782763552);
		this.label2.Size = new System.Drawing.Size(634, 2);
		this.label2.TabIndex = 11;
		this.label2.Text = StringResources.GetString(-1782772586);
		// 
		// toolStrip1
		// 
		this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
		this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.editButton,
			this.upButton,
			this.downButton});
		this.toolStrip1.Location = new System.Drawing.Point(0, 0);
		this.toolStrip1.Name = StringResources.GetString(-1782763534);
		this.toolStrip1.Size = new System.Drawing.Size(654, 25);
		this.toolStrip1.TabIndex = 2;
		this.toolStrip1.Text = StringResources.GetString(-1782763646);
		// 
		// iconPictureBox
		// 
		this.iconPictureBox.Location = new System.Drawing.Point(10, 13);
		this.iconPictureBox.Name = StringResources.GetString(-1782763619);
		this.iconPictureBox.Size = new System.Drawing.Size(36, 36);
		this.iconPictureBox.TabIndex = 13;
		this.iconPictureBox.TabStop = false;
		// 
		// editButton
		// 
		this.editButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.editButton.Image = ImageResources.GetEditBitmap();
		this.editButton.ImageTransparentColor = System.Drawing.Color.Black;
		this.editButton.Name = StringResources.GetString(-1782763600);
		this.editButton.Size = new System.Drawing.Size(23, 22);
		this.editButton.Text = StringResources.GetString(-1782763709);
		this.editButton.Click += new System.EventHandler(this.ExecuteSelectedNode);
		// 
		// upButton
		// 
		this.upButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.upButton.Image = ImageResources.GetMoveUpBitmap();
		this.upButton.ImageTransparentColor = System.Drawing.Color.Black;
		this.upButton.Name = StringResources.GetString(-1782763696);
		this.upButton.Size = new System.Drawing.Size(23, 22);
		this.upButton.Text = StringResources.GetString(-1782763680);
		this.upButton.ToolTipText = StringResources.GetString(-1782763655);
		this.upButton.Click += new System.EventHandler(this.UpButton_Click);
		// 
		// downButton
		// 
		this.downButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.downButton.Image = ImageResources.GetMoveDownBitmap();
		this.downButton.ImageTransparentColor = System.Drawing.Color.Black;
		this.downButton.Name = StringResources.GetString(-1782763769);
		this.downButton.Size = new System.Drawing.Size(23, 22);
		this.downButton.Text = StringResources.GetString(-1782763680);
		this.downButton.ToolTipText = StringResources.GetString(-1782763751);
		this.downButton.Click += new System.EventHandler(this.DownButton_Click);
		// 
		// toolStripButton1
		// 
		this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject(StringResources.GetString(-1782763735))));
		this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
		this.toolStripButton1.Name = StringResources.GetString(-1782763839);
		this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
		this.toolStripButton1.Text = StringResources.GetString(-1782763709);
		this.toolStripButton1.Click += new System.EventHandler(this.AddToPending);
		// 
		// ScriptWarehouseView
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.splitContainer1);
		this.Controls.Add(this.toolStrip1);
		this.Name = StringResources.GetString(-1782763821);
		this.Size = new System.Drawing.Size(654, 463);
		((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
		this.splitContainer1.Panel1.ResumeLayout(false);
		this.splitContainer1.Panel1.PerformLayout();
		this.splitContainer1.Panel2.ResumeLayout(false);
		this.splitContainer1.ResumeLayout(false);
		this.toolStrip1.ResumeLayout(false);
		this.toolStrip1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	/// <summary>
	/// Its columns, rows and hosted viewer are all replaced on every UpdateGrid call.
	/// </summary>
	private System.Windows.Forms.DataGridView gridView;
	private System.Windows.Forms.DataGridViewTextBoxColumn folder;
	private System.Windows.Forms.SplitContainer splitContainer1;
	private System.Windows.Forms.ToolStrip toolStrip1;
	private System.Windows.Forms.ToolStripButton toolStripButton1;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label nameLabel;
	private System.Windows.Forms.Label pathLabel;
	private System.Windows.Forms.Label childrenLabel;
	private System.Windows.Forms.PictureBox iconPictureBox;
	private System.Windows.Forms.ToolStripButton editButton;
	private System.Windows.Forms.ToolStripButton upButton;
	private System.Windows.Forms.ToolStripButton downButton;
	private System.ComponentModel.IContainer components;
}
