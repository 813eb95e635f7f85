/*
 * Shows recorded script execution status for one project version. The top grid lists batches;
 * clicking a batch's first column fills the bottom grid with that batch's script rows, icons and
 * status text. Load takes the ProjectVersionID from the tree node's Tag and fetches script items
 * and active versions over remoting. It then builds a ScriptStatusDS from the path made by
 * formatting the session's scriptExecutionLogPath with that ID. The clear button deletes the
 * selected batches from that dataset, saves it and rebuilds the batch grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObdeTra.DBSignOff.DataTools;
using ObdeTra.DBSignOff.ScriptWarehouse;

public sealed class ScriptStatusForm : ScriptBrowserControl
{
    #region Private State

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.Button btnCancel;
    /// <summary>
    /// Read-only, with full-row selection and the grid's default multiselect, so btnDelete_Click
    /// can act on several batches at once. Load turns off column auto-generation, so only the
    /// designer columns appear.
    /// </summary>
    private System.Windows.Forms.DataGridView dgBatches;
    /// <summary>
    /// Display only: its SelectionChanged handler removes any selection as soon as it appears.
    /// </summary>
    private System.Windows.Forms.DataGridView dgStatus;
    private System.Windows.Forms.Button btnDelete;
    private System.Windows.Forms.DataGridViewTextBoxColumn BatchID;
    private System.Windows.Forms.DataGridViewImageColumn PrevIcon;
    private System.Windows.Forms.DataGridViewImageColumn CurIcon;
    private System.Windows.Forms.DataGridViewTextBoxColumn ScriptDesc;
    private System.Windows.Forms.DataGridViewTextBoxColumn PrevVer;
    private System.Windows.Forms.DataGridViewTextBoxColumn NewVer;
    private System.Windows.Forms.DataGridViewTextBoxColumn ExecVer;
    private System.Windows.Forms.DataGridViewTextBoxColumn ExecStatusDesc;
    private System.Windows.Forms.DataGridViewButtonColumn dgStat_Log;
    private System.Windows.Forms.DataGridViewTextBoxColumn dgStat_BatchID;
    private System.Windows.Forms.DataGridViewTextBoxColumn dgStat_NewVer;
    private System.Windows.Forms.DataGridViewTextBoxColumn dgStat_ScriptDesc;
    private System.Windows.Forms.DataGridViewImageColumn dgStat_logViewer;
    private System.Windows.Forms.DataGridViewTextBoxColumn dgStat_PrevVer;
    private System.Windows.Forms.DataGridViewTextBoxColumn dgStat_ExecVer;
    private System.Windows.Forms.DataGridViewTextBoxColumn dgStat_InstalledVer;
    private System.Windows.Forms.DataGridViewTextBoxColumn dgStat_ExecStatusDesc;
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// Its Tag must hold a ProjectsDS.ProjectVersionsRow. The as cast gives null for anything else,
    /// and Load then throws on reading ProjectVersionID.
    /// </summary>
    private System.Windows.Forms.TreeNode _selectedNode;
    private ScriptItemsDS.ScriptItemsDataTable dtScriptItems = null;
    private ScriptItemsDS.ScriptVersionsDataTable dtScriptVersions = null;
    private AppSession _session;
    private int _projectVersionID;
    /// <summary>
    /// Rebuilt on each batch click and bound to dgStatus.
    /// </summary>
    private StatusProxy _statusProxy;

    /// <summary>
    /// Built and loaded in Load. LoadBatches reads it, and btnDelete_Click deletes rows from it and
    /// saves it.
    /// </summary>
    private ScriptStatusDS _scriptStatus;

    #endregion

    #region Constructor/Cleanup

    public ScriptStatusForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Both arguments must be set before Load runs. The Load handler casts the node's Tag to a
    /// ProjectVersionsRow and reads the session's remoting client and scriptExecutionLogPath.
    /// </summary>
    public ScriptStatusForm(AppSession appSession, System.Windows.Forms.TreeNode node)
        : this()
    {
        _session = appSession;
        _selectedNode = node;
    }

    #endregion

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptStatusForm));
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
        this.splitContainer1 = new System.Windows.Forms.SplitContainer();
        this.dgBatches = new System.Windows.Forms.DataGridView();
        this.dgStatus = new System.Windows.Forms.DataGridView();
        this.BatchID = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.PrevIcon = new System.Windows.Forms.DataGridViewImageColumn();
        this.CurIcon = new System.Windows.Forms.DataGridViewImageColumn();
        this.ScriptDesc = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.PrevVer = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.NewVer = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.ExecVer = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.ExecStatusDesc = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.splitContainer2 = new System.Windows.Forms.SplitContainer();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnDelete = new System.Windows.Forms.Button();
        this.dgStat_Log = new System.Windows.Forms.DataGridViewButtonColumn();
        this.dgStat_BatchID = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dgStat_NewVer = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dgStat_ScriptDesc = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dgStat_logViewer = new System.Windows.Forms.DataGridViewImageColumn();
        this.dgStat_PrevVer = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dgStat_ExecVer = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dgStat_InstalledVer = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dgStat_ExecStatusDesc = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.splitContainer1.Panel1.SuspendLayout();
        this.splitContainer1.Panel2.SuspendLayout();
        this.splitContainer1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dgBatches)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.dgStatus)).BeginInit();
        this.splitContainer2.Panel1.SuspendLayout();
        this.splitContainer2.Panel2.SuspendLayout();
        this.splitContainer2.SuspendLayout();
        this.SuspendLayout();
        // 
        // splitContainer1
        // 
        this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainer1.Location = new System.Drawing.Point(0, 0);
        this.splitContainer1.Name = "splitContainer1";
        this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
        // 
        // splitContainer1.Panel1
        // 
        this.splitContainer1.Panel1.Controls.Add(this.dgBatches);
        // 
        // splitContainer1.Panel2
        // 
        this.splitContainer1.Panel2.Controls.Add(this.dgStatus);
        this.splitContainer1.Size = new System.Drawing.Size(700, 337);
        this.splitContainer1.SplitterDistance = 158;
        this.splitContainer1.TabIndex = 0;
        // 
        // dgBatches
        // 
        this.dgBatches.AllowUserToAddRows = false;
        this.dgBatches.AllowUserToDeleteRows = false;
        this.dgBatches.AllowUserToResizeRows = false;
        this.dgBatches.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dgBatches.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.dgStat_Log,
        this.dgStat_BatchID,
        this.dgStat_NewVer,
        this.dgStat_ScriptDesc,
        this.dgStat_logViewer,
        this.dgStat_PrevVer,
        this.dgStat_ExecVer,
        this.dgStat_InstalledVer,
        this.dgStat_ExecStatusDesc});
        this.dgBatches.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dgBatches.Location = new System.Drawing.Point(0, 0);
        this.dgBatches.Name = "dgBatches";
        this.dgBatches.ReadOnly = true;
        this.dgBatches.RowHeadersVisible = false;
        this.dgBatches.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.dgBatches.Size = new System.Drawing.Size(700, 158);
        this.dgBatches.TabIndex = 0;
        // 
        // dgStatus
        // 
        this.dgStatus.AllowUserToAddRows = false;
        this.dgStatus.AllowUserToDeleteRows = false;
        this.dgStatus.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.dgStatus.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.BatchID,
        this.PrevIcon,
        this.CurIcon,
        this.ScriptDesc,
        this.PrevVer,
        this.NewVer,
        this.ExecVer,
        this.ExecStatusDesc});
        this.dgStatus.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dgStatus.Location = new System.Drawing.Point(0, 0);
        this.dgStatus.MultiSelect = false;
        this.dgStatus.Name = "dgStatus";
        this.dgStatus.ReadOnly = true;
        this.dgStatus.RowHeadersVisible = false;
        dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
        this.dgStatus.RowsDefaultCellStyle = dataGridViewCellStyle9;
        this.dgStatus.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
        this.dgStatus.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.dgStatus.Size = new System.Drawing.Size(700, 175);
        this.dgStatus.TabIndex = 1;
        // 
        // BatchID
        // 
        this.BatchID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.BatchID.DataPropertyName = "BatchID";
        this.BatchID.HeaderText = "Batch ID";
        this.BatchID.Name = "BatchID";
        this.BatchID.ReadOnly = true;
        this.BatchID.Width = 90;
        // 
        // PrevIcon
        // 
        this.PrevIcon.DataPropertyName = "PrevIcon";
        dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle1.NullValue = ((object)(resources.GetObject("dataGridViewCellStyle1.NullValue")));
        this.PrevIcon.DefaultCellStyle = dataGridViewCellStyle1;
        this.PrevIcon.HeaderText = "";
        this.PrevIcon.Name = "PrevIcon";
        this.PrevIcon.ReadOnly = true;
        this.PrevIcon.Resizable = System.Windows.Forms.DataGridViewTriState.False;
        this.PrevIcon.Width = 9;
        // 
        // CurIcon
        // 
        this.CurIcon.DataPropertyName = "CurIcon";
        dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        dataGridViewCellStyle2.NullValue = ((object)(resources.GetObject("dataGridViewCellStyle2.NullValue")));
        this.CurIcon.DefaultCellStyle = dataGridViewCellStyle2;
        this.CurIcon.HeaderText = "";
        this.CurIcon.Name = "CurIcon";
        this.CurIcon.ReadOnly = true;
        this.CurIcon.Resizable = System.Windows.Forms.DataGridViewTriState.False;
        this.CurIcon.Width = 9;
        // 
        // ScriptDesc
        // 
        this.ScriptDesc.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.ScriptDesc.DataPropertyName = "ScriptDesc";
        this.ScriptDesc.HeaderText = "Script Description";
        this.ScriptDesc.Name = "ScriptDesc";
        this.ScriptDesc.ReadOnly = true;
        this.ScriptDesc.Width = 62;
        // 
        // PrevVer
        // 
        this.PrevVer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.PrevVer.DataPropertyName = "PrevVerDesc";
        dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
        this.PrevVer.DefaultCellStyle = dataGridViewCellStyle3;
        this.PrevVer.HeaderText = "Prev Ver";
        this.PrevVer.Name = "PrevVerDesc";
        this.PrevVer.ReadOnly = true;
        this.PrevVer.Width = 99;
        // 
        // NewVer
        // 
        this.NewVer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.NewVer.DataPropertyName = "CurVerDesc";
        this.NewVer.HeaderText = "New Ver";
        this.NewVer.Name = "CurVerDesc";
        this.NewVer.ReadOnly = true;
        this.NewVer.Width = 87;
        // 
        // ExecVer
        // 
        this.ExecVer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.ExecVer.DataPropertyName = "ActiveExecVerDesc";
        dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.ExecVer.DefaultCellStyle = dataGridViewCellStyle4;
        this.ExecVer.HeaderText = "Installed Ver";
        this.ExecVer.Name = "ActiveExecVerDesc";
        this.ExecVer.ReadOnly = true;
        this.ExecVer.Width = 94;
        // 
        // ExecStatusDesc
        // 
        this.ExecStatusDesc.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.ExecStatusDesc.DataPropertyName = "ExecStatusDesc";
        dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
        this.ExecStatusDesc.DefaultCellStyle = dataGridViewCellStyle5;
        this.ExecStatusDesc.HeaderText = "Installation Status";
        this.ExecStatusDesc.Name = "ExecStatusDesc";
        this.ExecStatusDesc.ReadOnly = true;
        // 
        // splitContainer2
        // 
        this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
        this.splitContainer2.IsSplitterFixed = true;
        this.splitContainer2.Location = new System.Drawing.Point(0, 0);
        this.splitContainer2.Name = "splitContainer2";
        this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
        // 
        // splitContainer2.Panel1
        // 
        this.splitContainer2.Panel1.Controls.Add(this.btnCancel);
        this.splitContainer2.Panel1.Controls.Add(this.btnDelete);
        // 
        // splitContainer2.Panel2
        // 
        this.splitContainer2.Panel2.Controls.Add(this.splitContainer1);
        this.splitContainer2.Size = new System.Drawing.Size(700, 428);
        this.splitContainer2.SplitterDistance = 87;
        this.splitContainer2.TabIndex = 1;
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new System.Drawing.Point(29, 33);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 1;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // btnDelete
        // 
        this.btnDelete.Location = new System.Drawing.Point(366, 33);
        this.btnDelete.Name = "btnDelete";
        this.btnDelete.Size = new System.Drawing.Size(148, 23);
        this.btnDelete.TabIndex = 0;
        this.btnDelete.Text = "Clear Status of Selected Batches";
        this.btnDelete.UseVisualStyleBackColor = true;
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        // 
        // dgStat_Log
        // 
        this.dgStat_Log.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
        dataGridViewCellStyle6.BackColor = System.Drawing.Color.Silver;
        dataGridViewCellStyle6.ForeColor = System.Drawing.Color.Black;
        dataGridViewCellStyle6.NullValue = "Log";
        dataGridViewCellStyle6.SelectionBackColor = System.Drawing.Color.Silver;
        dataGridViewCellStyle6.SelectionForeColor = System.Drawing.Color.Black;
        this.dgStat_Log.DefaultCellStyle = dataGridViewCellStyle6;
        this.dgStat_Log.HeaderText = "";
        this.dgStat_Log.Name = "Log";
        this.dgStat_Log.ReadOnly = true;
        this.dgStat_Log.Resizable = System.Windows.Forms.DataGridViewTriState.True;
        this.dgStat_Log.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
        this.dgStat_Log.Text = "";
        this.dgStat_Log.Width = 19;
        // 
        // dgStat_BatchID
        // 
        this.dgStat_BatchID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.dgStat_BatchID.DataPropertyName = "BatchID";
        dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.dgStat_BatchID.DefaultCellStyle = dataGridViewCellStyle7;
        this.dgStat_BatchID.HeaderText = "Batch ID";
        this.dgStat_BatchID.Name = "BatchID";
        this.dgStat_BatchID.ReadOnly = true;
        this.dgStat_BatchID.Width = 74;
        // 
        // dgStat_NewVer
        // 
        this.dgStat_NewVer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.dgStat_NewVer.DataPropertyName = "CurVerDesc";
        this.dgStat_NewVer.HeaderText = "New Ver";
        this.dgStat_NewVer.Name = "New Ver";
        this.dgStat_NewVer.ReadOnly = true;
        this.dgStat_NewVer.Width = 86;
        // 
        // dgStat_ScriptDesc
        // 
        this.dgStat_ScriptDesc.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.dgStat_ScriptDesc.DataPropertyName = "ScriptDesc";
        this.dgStat_ScriptDesc.HeaderText = "Script Description";
        this.dgStat_ScriptDesc.Name = "ScriptDesc";
        this.dgStat_ScriptDesc.ReadOnly = true;
        this.dgStat_ScriptDesc.Width = 97;
        // 
        // dgStat_logViewer
        // 
        this.dgStat_logViewer.DataPropertyName = "LogSignature";
        this.dgStat_logViewer.HeaderText = "";
        this.dgStat_logViewer.Name = "dgStat_logViewer";
        this.dgStat_logViewer.ReadOnly = true;
        this.dgStat_logViewer.Resizable = System.Windows.Forms.DataGridViewTriState.False;
        this.dgStat_logViewer.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
        this.dgStat_logViewer.Width = 19;
        // 
        // dgStat_PrevVer
        // 
        this.dgStat_PrevVer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.dgStat_PrevVer.DataPropertyName = "ScriptDesc";
        this.dgStat_PrevVer.HeaderText = "Script Description";
        this.dgStat_PrevVer.Name = "dgStat_PrevVer";
        this.dgStat_PrevVer.ReadOnly = true;
        this.dgStat_PrevVer.Width = 62;
        // 
        // dgStat_ExecVer
        // 
        this.dgStat_ExecVer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.dgStat_ExecVer.DataPropertyName = "CurVerDesc";
        this.dgStat_ExecVer.HeaderText = "New Ver";
        this.dgStat_ExecVer.Name = "New Ver";
        this.dgStat_ExecVer.ReadOnly = true;
        this.dgStat_ExecVer.Width = 87;
        // 
        // dgStat_InstalledVer
        // 
        this.dgStat_InstalledVer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.dgStat_InstalledVer.DataPropertyName = "ActiveExecVerDesc";
        dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.dgStat_InstalledVer.DefaultCellStyle = dataGridViewCellStyle8;
        this.dgStat_InstalledVer.HeaderText = "Installed Ver";
        this.dgStat_InstalledVer.Name = "dgStat_InstalledVer";
        this.dgStat_InstalledVer.ReadOnly = true;
        this.dgStat_InstalledVer.Width = 87;
        // 
        // dgStat_ExecStatusDesc
        // 
        this.dgStat_ExecStatusDesc.DataPropertyName = "ExecStatusDesc";
        this.dgStat_ExecStatusDesc.HeaderText = "Installation Status";
        this.dgStat_ExecStatusDesc.Name = "dgStat_ExecStatusDesc";
        this.dgStat_ExecStatusDesc.ReadOnly = true;
        // 
        // SolutionStatus
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.splitContainer2);
        this.Name = "SolutionStatus";
        this.Size = new System.Drawing.Size(700, 428);
        this.Load += new System.EventHandler(delegate(object sender, System.EventArgs e)
        {
            dgBatches.AutoGenerateColumns = false;

            dgStatus.AutoGenerateColumns = false;

            _projectVersionID = (_selectedNode.Tag as ProjectsDS.ProjectVersionsRow).ProjectVersionID;
            dtScriptItems = this._session.GetRemotingClient().RemoteDataProxy.GetScriptItemsTable(_projectVersionID);
            dtScriptVersions = this._session.GetRemotingClient().RemoteDataProxy.GetActiveScriptVersionsTable(_projectVersionID);
            string statusCacheFile = string.Format(this._session.scriptExecutionLogPath, _projectVersionID);
            this._scriptStatus = new ScriptStatusDS(statusCacheFile, dtScriptItems, dtScriptVersions);
            this._scriptStatus.LoadScriptStatusDataSet();

            LoadBatches();

            dgBatches.CellClick += new DataGridViewCellEventHandler(dgBatches_CellClick);
            dgStatus.SelectionChanged += new EventHandler(dgStatus_SelectionChanged);
        });
        this.splitContainer1.Panel1.ResumeLayout(false);
        this.splitContainer1.Panel2.ResumeLayout(false);
        this.splitContainer1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dgBatches)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.dgStatus)).EndInit();
        this.splitContainer2.Panel1.ResumeLayout(false);
        this.splitContainer2.Panel2.ResumeLayout(false);
        this.splitContainer2.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion

    #region Private Events

    /// <summary>
    /// Only a click in column 0, the Log button column in dgBatches' column order, on a data row
    /// loads statuses. Header clicks have RowIndex -1 and are ignored.
    /// </summary>
    private void dgBatches_CellClick(object sender, DataGridViewCellEventArgs e)
    {
        if (e.ColumnIndex == 0 && e.RowIndex >= 0)
        {
            DataGridView thisDataGridView = (DataGridView)sender;
            // The clicked row, whatever the selection: a control-click may have deselected it, and
            // with several batches selected the first selected row may be another one.
            DataGridViewRow thisRow = thisDataGridView.Rows[e.RowIndex];

            BatchStatusProxyItem batch = (BatchStatusProxyItem)thisRow.DataBoundItem;

            this.LoadScriptStatuses(batch.BatchStatusRow.GetScriptStatusRows());
        }
    }
    
    private void dgStatus_SelectionChanged(object sender, EventArgs e)
    {
        ((DataGridView)sender).ClearSelection();
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Wraps the current ScriptStatusDS in a new BatchStatusProxy on each call, so a reload after a
    /// delete shows the dataset as it now stands. Clearing the selection means no batch starts out
    /// selected for deletion.
    /// </summary>
    public void LoadBatches()
    {
        BatchStatusProxy batches = new BatchStatusProxy(_scriptStatus);
        this.dgBatches.DataSource = batches;
        this.dgBatches.AutoResizeRows();
        this.dgBatches.ClearSelection();
    }

    /// <summary>
    /// GetStatusImages gives each item its icons and status text. execStatusPrevious,
    /// versionChangedScriptID and runOrderChangedScriptID are passed by ref and carry over from one
    /// item to the next, so the order of the rows affects the result. The installed-version text
    /// shown is the current row's VersionNum.
    /// </summary>
    public void LoadScriptStatuses(ScriptStatusDS.ScriptStatusRow[] aScriptStatusRows)
    {
        _statusProxy = new StatusProxy(aScriptStatusRows);

        ScriptExecStatus execStatusPrevious = default(ScriptExecStatus);
        int versionChangedScriptID = 0;
        int runOrderChangedScriptID = 0;
        Bitmap prevIcon, curIcon;
        string activeExecVerDesc, execStatusDesc;

        foreach (StatusProxyItem item in _statusProxy)
        {
            // The previous version number is passed only when the previous status is above
            // ExecutionDisabled; otherwise 0 goes in its place.
            StatusProxy.GetStatusImages(item.ScriptID, EnumConverter.Int32ToEnum<ScriptExecStatus>(item.PreviousExecStatusRow.ExecStatus), ref execStatusPrevious, item.ExecStatusRow.RunOrder, item.PreviousExecStatusRow.RunOrder, item.ExecStatusRow.ScriptVersionID, item.PreviousExecStatusRow.ScriptVersionID, item.ExecStatusRow.VersionNum, item.PreviousExecStatusRow.ExecStatus > (int)ScriptExecStatus.ExecutionDisabled ? item.PreviousExecStatusRow.VersionNum : 0, ref versionChangedScriptID, ref runOrderChangedScriptID, out curIcon, out prevIcon, out activeExecVerDesc, out execStatusDesc);

            item.CurIcon = curIcon;
            item.PrevIcon = prevIcon;
            item.ActiveExecVerDesc = item.ExecStatusRow.VersionNum.ToString();
            item.ExecStatusDesc = execStatusDesc;
        }

        this.dgStatus.DataSource = _statusProxy;
        this.dgStatus.AutoResizeRows();
        this.dgStatus.ClearSelection();

    }

    /// <summary>
    /// A failure in the confirm, delete or save step is reported in a message box. Either way the
    /// batch grid is reloaded from _scriptStatus and the script grid is unbound, since the batch it
    /// showed may have been removed.
    /// </summary>
    private void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            DialogResult rc = MessageBox.Show("Do you wish to clear the status of the selected batches(s)?", string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

            if (rc == DialogResult.OK)
            {
                foreach (DataGridViewRow aRow in this.dgBatches.SelectedRows)
                {
                    BatchStatusProxyItem batch = (BatchStatusProxyItem)aRow.DataBoundItem;

                    // Each selected batch is looked up in ExecBatches by its BatchID and its row
                    // deleted. A single save follows after the loop.
                    this._scriptStatus.ExecBatches.FindByBatchID(batch.BatchStatusRow.BatchID).Delete();
                }

                this._scriptStatus.SaveScriptStatusDataSet();
            }
        }
        catch (System.Exception ex)
        {
            MessageBox.Show(string.Format("WARNING - SERIOUS ERROR OCCURRED!! Error Retrieving XML Cache. {0}", ex.Message), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        // Unbinding first makes the grid drop the old proxy before LoadBatches binds a new one.
        this.dgBatches.DataSource = null;

        this.LoadBatches();

        this.dgStatus.DataSource = null;
    }

    #endregion

    #region Private Data
    /// <summary>
    /// Closes the hosting form without saving anything.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        ParentForm.Close();
    }
    #endregion
}
