/*
 * Lets a user pick a database connection, choose which scripts of a project version to run,
 * execute them on a background worker, watch their progress, and then write sign-off states back
 * to the server. The Load handler fetches the version's script items and active versions and
 * builds a ScriptStatusDS from a per-version cache file. Choosing a connection builds a
 * StatusProxy from that dataset and binds it to the grid. Start hands the proxy to a new DBManager
 * whose RunScripts runs in the worker. Worker events are marshalled back through Invoke, and
 * completion saves the status dataset and enables Save. m_dsScriptStatus, m_currentStatusProxy and
 * m_dbManager are shared across these steps, so Load must run before a connection is chosen, and
 * Start must run before any pause, resume, cancel or kill.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.DataTools;
using ObdeTra.DBSignOff.Utilities;
using ObdeTra.DBSignOff.Forms;
using System.Data.OleDb;
using ADODB;

/// <summary>
/// User control for managing and executing SQL scripts.
/// </summary>
public sealed class ScriptRunForm : ScriptBrowserControl
{
    #region ENUMS

    /// <summary>
    /// State tag carried with each log update sent from the worker thread to the UI.
    /// </summary>
    private enum RunState
    {
        Running,
        Paused,
        Stopped,
        Warning
    };

    #endregion

    #region DELEGATES

    /// <summary>
    /// Matches updateLogText so that it can be passed to Control.Invoke and run on the UI thread
    /// when DBManager raises its events from the worker.
    /// </summary>
    private delegate void StatusUpdateHandler(string PostText, RunState ExecState);

    #endregion

    #region MEMBERS

    /// <summary>
    /// Owns the context menu, so Dispose releases it through this container.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.SplitContainer m_splitContainer;
    private System.Windows.Forms.CheckBox m_stopOnErrorCb;
    private System.Windows.Forms.Button m_startExecBtn;
    private System.Windows.Forms.Button m_backBtn;
    private System.Windows.Forms.GroupBox m_batchRunParamGb;
    private System.Windows.Forms.CheckBox m_rollbackErrorCb;
    private System.Windows.Forms.CheckBox m_rollbackSuccessCb;
    private System.Windows.Forms.Label m_selectConnectionLbl;
    /// <summary>
    /// Shows the connection's name but carries the encrypted connection string as its value, which
    /// the start handler decrypts.
    /// </summary>
    private System.Windows.Forms.ComboBox m_selectConnectionCb;
    private System.Windows.Forms.CheckBox m_rollbackOnFinishCb;
    private System.Windows.Forms.GroupBox m_runParamsGb;
    /// <summary>
    /// Bound to a StatusProxy; its columns map to proxy item properties through DataPropertyName,
    /// because automatic column generation is turned off in Load.
    /// </summary>
    private System.Windows.Forms.DataGridView m_existingStatusDataGrid;
    private System.Windows.Forms.Button m_saveBtn;
    private System.Windows.Forms.ToolStripMenuItem m_selectExecMenuItem;
    private System.Windows.Forms.ContextMenuStrip m_statusContextMenu;
    private System.Windows.Forms.GroupBox m_settingsGb;
    /// <summary>
    /// With this option, saving overwrites every existing sign-off row of the batch, including
    /// scripts whose status is ExecutionDisabled.
    /// </summary>
    private System.Windows.Forms.RadioButton m_individualSignOffRb;
    /// <summary>
    /// With this option, saving leaves existing sign-off rows of ExecutionDisabled scripts
    /// untouched.
    /// </summary>
    private System.Windows.Forms.RadioButton m_defaultCommitRb;
    private System.Windows.Forms.Button m_viewStatusBtn;
    /// <summary>
    /// Enabled only after DBManager reports that it has actually paused, not when Pause is clicked.
    /// </summary>
    private System.Windows.Forms.Button m_resumeBtn;
    private System.Windows.Forms.Button m_cancelBtn;
    private System.Windows.Forms.GroupBox m_executionGb;
    /// <summary>
    /// Shows the ready, running or outcome image for the current or last run.
    /// </summary>
    private System.Windows.Forms.PictureBox m_statusPictureBox;
    private System.Windows.Forms.Button m_pauseBtn;
    /// <summary>
    /// Cancels the command that DBManager is currently executing and closes that command's
    /// connection.
    /// </summary>
    private System.Windows.Forms.Button m_killBtn;
    /// <summary>
    /// Its DoWork handler runs m_dbManager.RunScripts away from the UI thread, and its completion
    /// handler runs back on the UI thread.
    /// </summary>
    private System.ComponentModel.BackgroundWorker m_threadRunner;
    private System.Windows.Forms.DataGridViewTextBoxColumn m_fpScriptName;
    /// <summary>
    /// Check box column holding each script's Execute flag; LoadStatusProxy copies it into a new
    /// proxy, and the context menu handlers set it.
    /// </summary>
    private System.Windows.Forms.DataGridViewCheckBoxColumn m_fpExec;
    private System.Windows.Forms.DataGridViewTextBoxColumn m_fpVersion;
    private System.Windows.Forms.DataGridViewImageColumn m_fpCurIcon;
    private System.Windows.Forms.DataGridViewImageColumn m_fpPrevIcon;
    private System.Windows.Forms.DataGridViewTextBoxColumn m_fpStatus;
    private System.Windows.Forms.DataGridViewTextBoxColumn m_fpRunOrder;
    private System.Windows.Forms.DataGridViewTextBoxColumn m_fpActiveVersion;
    private System.Windows.Forms.DataGridViewTextBoxColumn m_fpExecDate;
    private System.Windows.Forms.DataGridViewTextBoxColumn m_fpDescription;
    /// <summary>
    /// Single status line for the run, replaced on each update rather than appended to.
    /// </summary>
    private System.Windows.Forms.RichTextBox m_globalLogTextBox;

    // This instance holds all of the current execution status information.
    private StatusProxy m_currentStatusProxy;

    // Populated when connecting to the script warehouse.
    private ScriptStatusDS m_dsScriptStatus;

    // Executes the scripts of the current batch.
    private DBManager<OleDbConnection> m_dbManager;

    // The batch ID of the execution (if any) which has just completed.
    private int m_completedBatchID;

    #endregion

    #region CONSTRUCTORS

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ScriptRunForm()
    {
        // Builds the designer controls; all runtime wiring waits for the Load event.
        InitializeComponent();
    }

    /// <summary>
    /// Constructor takes specific project (as tree node) over which to operate.
    /// </summary>
    /// <param name="appSession">
    /// The application session.
    /// </param>
    /// <param name="node">
    /// An instance of the node (may be project or script) over which to operate in the execution control.
    /// </param>
    public ScriptRunForm(AppSession appSession, TreeNode node) : this()
    {
        // ScriptRunForm_Load dereferences session and currentNode, and this constructor is the one
        // that sets them.
        session = appSession;
        currentNode = node;
    }

    #endregion

    #region METHODS

    #region PROTECTED METHODS

    /// <summary>
    /// Implements custom resource destruction.
    /// </summary>
    /// <param name="disposing">
    /// True if resources should be disposed otherwise false.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        // Only the container's components are released here; everything else goes through
        // base.Dispose.
        if (disposing && (components != null))
            components.Dispose();

        base.Dispose(disposing);
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Creates and lays out the controls.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.Windows.Forms.DataGridViewCellStyle rowsCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle curIconCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptRunForm));
        System.Windows.Forms.DataGridViewCellStyle prevIconCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle runOrderCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle execDateCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle descriptionCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
        this.m_existingStatusDataGrid = new System.Windows.Forms.DataGridView();
        this.m_fpScriptName = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.m_fpExec = new System.Windows.Forms.DataGridViewCheckBoxColumn();
        this.m_fpVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.m_fpCurIcon = new System.Windows.Forms.DataGridViewImageColumn();
        this.m_fpPrevIcon = new System.Windows.Forms.DataGridViewImageColumn();
        this.m_fpStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.m_fpRunOrder = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.m_fpActiveVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.m_fpExecDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.m_fpDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.m_statusContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.m_selectExecMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.m_splitContainer = new System.Windows.Forms.SplitContainer();
        this.m_executionGb = new System.Windows.Forms.GroupBox();
        this.m_killBtn = new System.Windows.Forms.Button();
        this.m_pauseBtn = new System.Windows.Forms.Button();
        this.m_statusPictureBox = new System.Windows.Forms.PictureBox();
        this.m_cancelBtn = new System.Windows.Forms.Button();
        this.m_resumeBtn = new System.Windows.Forms.Button();
        this.m_startExecBtn = new System.Windows.Forms.Button();
        this.m_globalLogTextBox = new System.Windows.Forms.RichTextBox();
        this.m_viewStatusBtn = new System.Windows.Forms.Button();
        this.m_settingsGb = new System.Windows.Forms.GroupBox();
        this.m_individualSignOffRb = new System.Windows.Forms.RadioButton();
        this.m_defaultCommitRb = new System.Windows.Forms.RadioButton();
        this.m_saveBtn = new System.Windows.Forms.Button();
        this.m_runParamsGb = new System.Windows.Forms.GroupBox();
        this.m_batchRunParamGb = new System.Windows.Forms.GroupBox();
        this.m_rollbackErrorCb = new System.Windows.Forms.CheckBox();
        this.m_rollbackSuccessCb = new System.Windows.Forms.CheckBox();
        this.m_rollbackOnFinishCb = new System.Windows.Forms.CheckBox();
        this.m_stopOnErrorCb = new System.Windows.Forms.CheckBox();
        this.m_selectConnectionLbl = new System.Windows.Forms.Label();
        this.m_selectConnectionCb = new System.Windows.Forms.ComboBox();
        this.m_backBtn = new System.Windows.Forms.Button();
        this.m_threadRunner = new System.ComponentModel.BackgroundWorker();
        ((System.ComponentModel.ISupportInitialize)(this.m_existingStatusDataGrid)).BeginInit();
        this.m_statusContextMenu.SuspendLayout();
        this.m_splitContainer.Panel1.SuspendLayout();
        this.m_splitContainer.Panel2.SuspendLayout();
        this.m_splitContainer.SuspendLayout();
        this.m_executionGb.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_statusPictureBox)).BeginInit();
        this.m_settingsGb.SuspendLayout();
        this.m_runParamsGb.SuspendLayout();
        this.m_batchRunParamGb.SuspendLayout();
        this.SuspendLayout();
        //
        // m_existingStatusDataGrid
        //
        this.m_existingStatusDataGrid.AllowUserToAddRows = false;
        this.m_existingStatusDataGrid.AllowUserToDeleteRows = false;
        this.m_existingStatusDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.m_existingStatusDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.m_fpScriptName,
            this.m_fpExec,
            this.m_fpVersion,
            this.m_fpCurIcon,
            this.m_fpPrevIcon,
            this.m_fpStatus,
            this.m_fpRunOrder,
            this.m_fpActiveVersion,
            this.m_fpExecDate,
            this.m_fpDescription});
        this.m_existingStatusDataGrid.ContextMenuStrip = this.m_statusContextMenu;
        this.m_existingStatusDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
        this.m_existingStatusDataGrid.Location = new System.Drawing.Point(0, 0);
        this.m_existingStatusDataGrid.Name = StringResources.GetString(-1782775377);
        this.m_existingStatusDataGrid.RowHeadersVisible = false;
        rowsCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
        this.m_existingStatusDataGrid.RowsDefaultCellStyle = rowsCellStyle;
        this.m_existingStatusDataGrid.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
        this.m_existingStatusDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.m_existingStatusDataGrid.Size = new System.Drawing.Size(823, 199);
        this.m_existingStatusDataGrid.TabIndex = 0;
        //
        // m_fpScriptName
        //
        this.m_fpScriptName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.m_fpScriptName.DataPropertyName = StringResources.GetString(-1782775484);
        this.m_fpScriptName.HeaderText = StringResources.GetString(-1782775465);
        this.m_fpScriptName.Name = StringResources.GetString(-1782775484);
        this.m_fpScriptName.ReadOnly = true;
        this.m_fpScriptName.Width = 83;
        //
        // m_fpExec
        //
        this.m_fpExec.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.m_fpExec.DataPropertyName = StringResources.GetString(-1782775447);
        this.m_fpExec.HeaderText = StringResources.GetString(-1782775447);
        this.m_fpExec.Name = StringResources.GetString(-1782775447);
        this.m_fpExec.Width = 52;
        //
        // m_fpVersion
        //
        this.m_fpVersion.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.m_fpVersion.DataPropertyName = StringResources.GetString(-1782775433);
        this.m_fpVersion.HeaderText = StringResources.GetString(-1782775546);
        this.m_fpVersion.Name = StringResources.GetString(-1782775433);
        this.m_fpVersion.ReadOnly = true;
        this.m_fpVersion.Resizable = System.Windows.Forms.DataGridViewTriState.True;
        this.m_fpVersion.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
        this.m_fpVersion.Width = 54;
        //
        // m_fpCurIcon
        //
        this.m_fpCurIcon.DataPropertyName = StringResources.GetString(-1782775529);
        curIconCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        curIconCellStyle.NullValue = resources.GetObject(StringResources.GetString(-1782775515));
        this.m_fpCurIcon.DefaultCellStyle = curIconCellStyle;
        this.m_fpCurIcon.HeaderText = string.Empty;
        this.m_fpCurIcon.Name = StringResources.GetString(-1782775606);
        this.m_fpCurIcon.Resizable = System.Windows.Forms.DataGridViewTriState.False;
        this.m_fpCurIcon.Width = 9;
        //
        // m_fpPrevIcon
        //
        this.m_fpPrevIcon.DataPropertyName = StringResources.GetString(-1782775586);
        prevIconCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        prevIconCellStyle.NullValue = resources.GetObject(StringResources.GetString(-1782775569));
        this.m_fpPrevIcon.DefaultCellStyle = prevIconCellStyle;
        this.m_fpPrevIcon.HeaderText = string.Empty;
        this.m_fpPrevIcon.Name = StringResources.GetString(-1782775660);
        this.m_fpPrevIcon.Resizable = System.Windows.Forms.DataGridViewTriState.False;
        this.m_fpPrevIcon.Width = 9;
        //
        // m_fpStatus
        //
        this.m_fpStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.m_fpStatus.DataPropertyName = StringResources.GetString(-1782775636);
        this.m_fpStatus.HeaderText = StringResources.GetString(-1782775741);
        this.m_fpStatus.Name = StringResources.GetString(-1782775636);
        this.m_fpStatus.ReadOnly = true;
        this.m_fpStatus.Width = 62;
        //
        // m_fpRunOrder
        //
        this.m_fpRunOrder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.m_fpRunOrder.DataPropertyName = StringResources.GetString(-1782775730);
        runOrderCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
        this.m_fpRunOrder.DefaultCellStyle = runOrderCellStyle;
        this.m_fpRunOrder.HeaderText = StringResources.GetString(-1782775706);
        this.m_fpRunOrder.Name = StringResources.GetString(-1782775730);
        this.m_fpRunOrder.Width = 111;
        //
        // m_fpActiveVersion
        //
        this.m_fpActiveVersion.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.m_fpActiveVersion.DataPropertyName = StringResources.GetString(-1782775803);
        this.m_fpActiveVersion.HeaderText = StringResources.GetString(-1782775781);
        this.m_fpActiveVersion.Name = StringResources.GetString(-1782775803);
        this.m_fpActiveVersion.ReadOnly = true;
        this.m_fpActiveVersion.Width = 87;
        //
        // m_fpExecDate
        //
        this.m_fpExecDate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.m_fpExecDate.DataPropertyName = StringResources.GetString(-1782775763);
        execDateCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
        this.m_fpExecDate.DefaultCellStyle = execDateCellStyle;
        this.m_fpExecDate.HeaderText = StringResources.GetString(-1782775750);
        this.m_fpExecDate.Name = StringResources.GetString(-1782775763);
        this.m_fpExecDate.ReadOnly = true;
        this.m_fpExecDate.Width = 87;
        //
        // m_fpDescription
        //
        this.m_fpDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
        this.m_fpDescription.DataPropertyName = StringResources.GetString(-1782771762);
        descriptionCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
        this.m_fpDescription.DefaultCellStyle = descriptionCellStyle;
        this.m_fpDescription.HeaderText = StringResources.GetString(-1782771741);
        this.m_fpDescription.Name = StringResources.GetString(-1782771762);
        this.m_fpDescription.ReadOnly = true;
        this.m_fpDescription.Width = 92;
        //
        // m_statusContextMenu
        //
        this.m_statusContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_selectExecMenuItem});
        this.m_statusContextMenu.Name = StringResources.GetString(-1782771721);
        this.m_statusContextMenu.Size = new System.Drawing.Size(179, 26);
        //
        // m_selectExecMenuItem
        //
        this.m_selectExecMenuItem.Name = StringResources.GetString(-1782771825);
        this.m_selectExecMenuItem.Size = new System.Drawing.Size(178, 22);
        this.m_selectExecMenuItem.Text = StringResources.GetString(-1782771802);
        //
        // m_splitContainer
        //
        this.m_splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
        this.m_splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
        this.m_splitContainer.IsSplitterFixed = true;
        this.m_splitContainer.Location = new System.Drawing.Point(0, 0);
        this.m_splitContainer.Name = StringResources.GetString(-1782771901);
        this.m_splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
        this.m_splitContainer.Panel1.Controls.Add(this.m_executionGb);
        this.m_splitContainer.Panel1.Controls.Add(this.m_viewStatusBtn);
        this.m_splitContainer.Panel1.Controls.Add(this.m_settingsGb);
        this.m_splitContainer.Panel1.Controls.Add(this.m_runParamsGb);
        this.m_splitContainer.Panel1.Controls.Add(this.m_selectConnectionLbl);
        this.m_splitContainer.Panel1.Controls.Add(this.m_selectConnectionCb);
        this.m_splitContainer.Panel1.Controls.Add(this.m_backBtn);
        this.m_splitContainer.Panel2.Controls.Add(this.m_existingStatusDataGrid);
        this.m_splitContainer.Size = new System.Drawing.Size(823, 378);
        this.m_splitContainer.SplitterDistance = 175;
        this.m_splitContainer.TabIndex = 1;
        //
        // m_executionGb
        //
        this.m_executionGb.Controls.Add(this.m_killBtn);
        this.m_executionGb.Controls.Add(this.m_pauseBtn);
        this.m_executionGb.Controls.Add(this.m_statusPictureBox);
        this.m_executionGb.Controls.Add(this.m_cancelBtn);
        this.m_executionGb.Controls.Add(this.m_resumeBtn);
        this.m_executionGb.Controls.Add(this.m_startExecBtn);
        this.m_executionGb.Controls.Add(this.m_globalLogTextBox);
        this.m_executionGb.Location = new System.Drawing.Point(234, 62);
        this.m_executionGb.Name = StringResources.GetString(-1782771879);
        this.m_executionGb.Size = new System.Drawing.Size(352, 100);
        this.m_executionGb.TabIndex = 14;
        this.m_executionGb.TabStop = false;
        this.m_executionGb.Text = StringResources.GetString(-1782771864);
        //
        // m_killBtn
        //
        this.m_killBtn.Location = new System.Drawing.Point(223, 71);
        this.m_killBtn.Name = StringResources.GetString(-1782771967);
        this.m_killBtn.Size = new System.Drawing.Size(75, 23);
        this.m_killBtn.TabIndex = 17;
        this.m_killBtn.Text = StringResources.GetString(-1782771952);
        this.m_killBtn.UseVisualStyleBackColor = true;
        this.m_killBtn.Visible = false;
        this.m_killBtn.Click += new System.EventHandler(this.m_killBtn_Click);
        //
        // m_pauseBtn
        //
        this.m_pauseBtn.Location = new System.Drawing.Point(180, 23);
        this.m_pauseBtn.Name = StringResources.GetString(-1782771938);
        this.m_pauseBtn.Size = new System.Drawing.Size(75, 23);
        this.m_pauseBtn.TabIndex = 16;
        this.m_pauseBtn.Text = StringResources.GetString(-1782771921);
        this.m_pauseBtn.UseVisualStyleBackColor = true;
        this.m_pauseBtn.Click += new System.EventHandler(this.m_pauseBtn_Click);
        //
        // m_statusPictureBox
        //
        this.m_statusPictureBox.InitialImage = null;
        this.m_statusPictureBox.Location = new System.Drawing.Point(18, 55);
        this.m_statusPictureBox.Name = StringResources.GetString(-1782771909);
        this.m_statusPictureBox.Size = new System.Drawing.Size(32, 32);
        this.m_statusPictureBox.TabIndex = 15;
        this.m_statusPictureBox.TabStop = false;
        //
        // m_cancelBtn
        //
        this.m_cancelBtn.Location = new System.Drawing.Point(99, 23);
        this.m_cancelBtn.Name = StringResources.GetString(-1782772015);
        this.m_cancelBtn.Size = new System.Drawing.Size(75, 23);
        this.m_cancelBtn.TabIndex = 12;
        this.m_cancelBtn.Text = StringResources.GetString(-1782772002);
        this.m_cancelBtn.UseVisualStyleBackColor = true;
        this.m_cancelBtn.Click += new System.EventHandler(this.m_cancelBtn_Click);
        //
        // m_resumeBtn
        //
        this.m_resumeBtn.Location = new System.Drawing.Point(261, 23);
        this.m_resumeBtn.Name = StringResources.GetString(-1782771990);
        this.m_resumeBtn.Size = new System.Drawing.Size(75, 23);
        this.m_resumeBtn.TabIndex = 13;
        this.m_resumeBtn.Text = StringResources.GetString(-1782771974);
        this.m_resumeBtn.UseVisualStyleBackColor = true;
        this.m_resumeBtn.Click += new System.EventHandler(this.m_resumeBtn_Click);
        //
        // m_startExecBtn
        //
        this.m_startExecBtn.Location = new System.Drawing.Point(18, 23);
        this.m_startExecBtn.Name = StringResources.GetString(-1782772087);
        this.m_startExecBtn.Size = new System.Drawing.Size(75, 23);
        this.m_startExecBtn.TabIndex = 1;
        this.m_startExecBtn.Text = StringResources.GetString(-1782775447);
        this.m_startExecBtn.UseVisualStyleBackColor = true;
        this.m_startExecBtn.Click += new System.EventHandler(this.m_startExecBtn_Click);
        //
        // m_globalLogTextBox
        //
        this.m_globalLogTextBox.BackColor = System.Drawing.SystemColors.Control;
        this.m_globalLogTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.m_globalLogTextBox.ForeColor = System.Drawing.SystemColors.HotTrack;
        this.m_globalLogTextBox.Location = new System.Drawing.Point(56, 55);
        this.m_globalLogTextBox.Name = StringResources.GetString(-1782772072);
        this.m_globalLogTextBox.ReadOnly = true;
        this.m_globalLogTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
        this.m_globalLogTextBox.Size = new System.Drawing.Size(278, 39);
        this.m_globalLogTextBox.TabIndex = 19;
        this.m_globalLogTextBox.Text = StringResources.GetString(-1782772052);
        //
        // m_viewStatusBtn
        //
        this.m_viewStatusBtn.Location = new System.Drawing.Point(481, 31);
        this.m_viewStatusBtn.Name = StringResources.GetString(-1782772154);
        this.m_viewStatusBtn.Size = new System.Drawing.Size(87, 23);
        this.m_viewStatusBtn.TabIndex = 11;
        this.m_viewStatusBtn.Text = StringResources.GetString(-1782772135);
        this.m_viewStatusBtn.UseVisualStyleBackColor = true;
        this.m_viewStatusBtn.Click += new System.EventHandler(this.m_viewStatusBtn_Click);
        //
        // m_settingsGb
        //
        this.m_settingsGb.Controls.Add(this.m_individualSignOffRb);
        this.m_settingsGb.Controls.Add(this.m_defaultCommitRb);
        this.m_settingsGb.Controls.Add(this.m_saveBtn);
        this.m_settingsGb.Location = new System.Drawing.Point(603, 17);
        this.m_settingsGb.Name = StringResources.GetString(-1782772115);
        this.m_settingsGb.Size = new System.Drawing.Size(200, 105);
        this.m_settingsGb.TabIndex = 10;
        this.m_settingsGb.TabStop = false;
        this.m_settingsGb.Text = StringResources.GetString(-1782772221);
        //
        // m_individualSignOffRb
        //
        this.m_individualSignOffRb.AutoSize = true;
        this.m_individualSignOffRb.Location = new System.Drawing.Point(19, 43);
        this.m_individualSignOffRb.Name = StringResources.GetString(-1782772188);
        this.m_individualSignOffRb.Size = new System.Drawing.Size(64, 17);
        this.m_individualSignOffRb.TabIndex = 11;
        this.m_individualSignOffRb.TabStop = true;
        this.m_individualSignOffRb.Text = StringResources.GetString(-1782772172);
        this.m_individualSignOffRb.UseVisualStyleBackColor = true;
        //
        // m_defaultCommitRb
        //
        this.m_defaultCommitRb.AutoSize = true;
        this.m_defaultCommitRb.Location = new System.Drawing.Point(19, 20);
        this.m_defaultCommitRb.Name = StringResources.GetString(-1782772283);
        this.m_defaultCommitRb.Size = new System.Drawing.Size(122, 17);
        this.m_defaultCommitRb.TabIndex = 10;
        this.m_defaultCommitRb.TabStop = true;
        this.m_defaultCommitRb.Text = StringResources.GetString(-1782772260);
        this.m_defaultCommitRb.UseVisualStyleBackColor = true;
        //
        // m_saveBtn
        //
        this.m_saveBtn.Location = new System.Drawing.Point(63, 69);
        this.m_saveBtn.Name = StringResources.GetString(-1782772233);
        this.m_saveBtn.Size = new System.Drawing.Size(75, 23);
        this.m_saveBtn.TabIndex = 9;
        this.m_saveBtn.Text = StringResources.GetString(-1782772341);
        this.m_saveBtn.UseVisualStyleBackColor = true;
        this.m_saveBtn.Click += new System.EventHandler(this.m_saveBtn_Click);
        //
        // m_runParamsGb
        //
        this.m_runParamsGb.Controls.Add(this.m_batchRunParamGb);
        this.m_runParamsGb.Controls.Add(this.m_rollbackOnFinishCb);
        this.m_runParamsGb.Controls.Add(this.m_stopOnErrorCb);
        this.m_runParamsGb.Location = new System.Drawing.Point(25, 17);
        this.m_runParamsGb.Name = StringResources.GetString(-1782772332);
        this.m_runParamsGb.Size = new System.Drawing.Size(189, 145);
        this.m_runParamsGb.TabIndex = 8;
        this.m_runParamsGb.TabStop = false;
        this.m_runParamsGb.Text = StringResources.GetString(-1782772307);
        //
        // m_batchRunParamGb
        //
        this.m_batchRunParamGb.Controls.Add(this.m_rollbackErrorCb);
        this.m_batchRunParamGb.Controls.Add(this.m_rollbackSuccessCb);
        this.m_batchRunParamGb.Location = new System.Drawing.Point(20, 62);
        this.m_batchRunParamGb.Name = StringResources.GetString(-1782772416);
        this.m_batchRunParamGb.Size = new System.Drawing.Size(153, 69);
        this.m_batchRunParamGb.TabIndex = 4;
        this.m_batchRunParamGb.TabStop = false;
        this.m_batchRunParamGb.Text = StringResources.GetString(-1782772392);
        //
        // m_rollbackErrorCb
        //
        this.m_rollbackErrorCb.AutoSize = true;
        this.m_rollbackErrorCb.Location = new System.Drawing.Point(24, 42);
        this.m_rollbackErrorCb.Name = StringResources.GetString(-1782772370);
        this.m_rollbackErrorCb.Size = new System.Drawing.Size(65, 17);
        this.m_rollbackErrorCb.TabIndex = 4;
        this.m_rollbackErrorCb.Text = StringResources.GetString(-1782772471);
        this.m_rollbackErrorCb.UseVisualStyleBackColor = true;
        //
        // m_rollbackSuccessCb
        //
        this.m_rollbackSuccessCb.AutoSize = true;
        this.m_rollbackSuccessCb.Location = new System.Drawing.Point(24, 19);
        this.m_rollbackSuccessCb.Name = StringResources.GetString(-1782772458);
        this.m_rollbackSuccessCb.Size = new System.Drawing.Size(84, 17);
        this.m_rollbackSuccessCb.TabIndex = 3;
        this.m_rollbackSuccessCb.Text = StringResources.GetString(-1782772429);
        this.m_rollbackSuccessCb.UseVisualStyleBackColor = true;
        //
        // m_rollbackOnFinishCb
        //
        this.m_rollbackOnFinishCb.AutoSize = true;
        this.m_rollbackOnFinishCb.Location = new System.Drawing.Point(44, 39);
        this.m_rollbackOnFinishCb.Name = StringResources.GetString(-1782772542);
        this.m_rollbackOnFinishCb.Size = new System.Drawing.Size(93, 17);
        this.m_rollbackOnFinishCb.TabIndex = 7;
        this.m_rollbackOnFinishCb.Text = StringResources.GetString(-1782772520);
        this.m_rollbackOnFinishCb.UseVisualStyleBackColor = true;
        this.m_rollbackOnFinishCb.CheckedChanged += new System.EventHandler(this.m_rollbackOnFinishCb_CheckedChanged);
        //
        // m_stopOnErrorCb
        //
        this.m_stopOnErrorCb.AutoSize = true;
        this.m_stopOnErrorCb.Location = new System.Drawing.Point(30, 20);
        this.m_stopOnErrorCb.Name = StringResources.GetString(-1782772497);
        this.m_stopOnErrorCb.Size = new System.Drawing.Size(88, 17);
        this.m_stopOnErrorCb.TabIndex = 2;
        this.m_stopOnErrorCb.Text = StringResources.GetString(-1782772606);
        this.m_stopOnErrorCb.UseVisualStyleBackColor = true;
        this.m_stopOnErrorCb.CheckedChanged += new System.EventHandler(this.m_stopOnErrorCb_CheckedChanged);
        //
        // m_selectConnectionLbl
        //
        this.m_selectConnectionLbl.AutoSize = true;
        this.m_selectConnectionLbl.Location = new System.Drawing.Point(231, 17);
        this.m_selectConnectionLbl.Name = StringResources.GetString(-1782772586);
        this.m_selectConnectionLbl.Size = new System.Drawing.Size(87, 13);
        this.m_selectConnectionLbl.TabIndex = 6;
        this.m_selectConnectionLbl.Text = StringResources.GetString(-1782772571);
        //
        // m_selectConnectionCb
        //
        this.m_selectConnectionCb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.m_selectConnectionCb.FormattingEnabled = true;
        this.m_selectConnectionCb.Location = new System.Drawing.Point(234, 33);
        this.m_selectConnectionCb.Name = StringResources.GetString(-1782772549);
        this.m_selectConnectionCb.Size = new System.Drawing.Size(200, 21);
        this.m_selectConnectionCb.TabIndex = 5;
        //
        // m_backBtn
        //
        this.m_backBtn.Location = new System.Drawing.Point(666, 139);
        this.m_backBtn.Name = StringResources.GetString(-1782772662);
        this.m_backBtn.Size = new System.Drawing.Size(75, 23);
        this.m_backBtn.TabIndex = 0;
        this.m_backBtn.Text = StringResources.GetString(-1782772645);
        this.m_backBtn.UseVisualStyleBackColor = true;
        this.m_backBtn.Click += new System.EventHandler(this.m_backBtn_Click);
        //
        // ScriptRunForm
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.m_splitContainer);
        this.Name = StringResources.GetString(-1782772633);
        this.Size = new System.Drawing.Size(823, 378);
        this.Load += new System.EventHandler(this.ScriptRunForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.m_existingStatusDataGrid)).EndInit();
        this.m_statusContextMenu.ResumeLayout(false);
        this.m_splitContainer.Panel1.ResumeLayout(false);
        this.m_splitContainer.Panel1.PerformLayout();
        this.m_splitContainer.Panel2.ResumeLayout(false);
        this.m_splitContainer.ResumeLayout(false);
        this.m_executionGb.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_statusPictureBox)).EndInit();
        this.m_settingsGb.ResumeLayout(false);
        this.m_settingsGb.PerformLayout();
        this.m_runParamsGb.ResumeLayout(false);
        this.m_runParamsGb.PerformLayout();
        this.m_batchRunParamGb.ResumeLayout(false);
        this.m_batchRunParamGb.PerformLayout();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Custom init method to initialize some non-designer properties.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void ScriptRunForm_Load(object sender, EventArgs e)
    {
        // The value changes from its default of false, so m_stopOnErrorCb_CheckedChanged fires and
        // enables the rollback-on-finish box.
        m_stopOnErrorCb.Checked = true;
        // Keeps only the designer columns, so proxy properties without a matching column stay
        // hidden.
        m_existingStatusDataGrid.AutoGenerateColumns = false;
        m_saveBtn.Enabled = false;
        // Start stays disabled until a connection is chosen in the combo's SelectedIndexChanged
        // handler below.
        m_startExecBtn.Enabled = false;
        // Cancel, pause and resume only make sense while the worker is running, so the start
        // handler enables them.
        m_cancelBtn.Enabled = false;
        m_pauseBtn.Enabled = false;
        m_resumeBtn.Enabled = false;
        m_defaultCommitRb.Checked = true;

        // Sign-off settings depend on the user's access rights.
        m_settingsGb.Enabled = session.GetAccessRights().CanSignOff();

        // Initial text shown before any run.
        m_globalLogTextBox.Text = "Ready (Press Start button to begin)";
        m_statusPictureBox.Image = new System.Drawing.Icon(ImageResources.GetReadyIcon(), new System.Drawing.Size(32, 32)).ToBitmap();

        // Only a project version node loads the script tables and status dataset; for any other
        // tag these steps are skipped.
        if (currentNode.Tag is ProjectsDS.ProjectVersionsRow)
        {
            // Needed before validation and by every later server call, the cache file path and the
            // save handler.
            activeProjectVersionId = (currentNode.Tag as ProjectsDS.ProjectVersionsRow).ProjectVersionID;

            // Returning here also skips the connection binding and worker wiring below, so the
            // control is left without a usable run path.
            if (!ValidateNodeSelection(currentNode))
                return;

            // Both cached tables are passed to the ScriptStatusDS constructor, so they must be
            // fetched before LoadStatusDataSet.
            cachedScriptItems = session.GetRemotingClient().RemoteDataProxy.GetScriptItemsTable(activeProjectVersionId);
            cachedScriptVersions = session.GetRemotingClient().RemoteDataProxy.GetActiveScriptVersionsTable(activeProjectVersionId);
            LoadStatusDataSet();
        }

        // Let user know if no active connections exist even before they begin the actual run.
        m_selectConnectionCb.DisplayMember = session.GetConnectionTable()
            .GetNameColumn().ColumnName;
        // The connection string column is the value, which becomes SelectedValue in the start
        // handler.
        m_selectConnectionCb.ValueMember = session.GetConnectionTable()
            .GetConnectionStringColumn().ColumnName;
        // Binding the data source selects the first item, which is undone on the next line.
        m_selectConnectionCb.DataSource = session.GetConnectionTable();
        // Starts with no connection selected. The SelectedIndexChanged handler is attached
        // afterwards, so these binding steps don't build a proxy or enable Start.
        m_selectConnectionCb.SelectedIndex = -1;

        if (m_selectConnectionCb.Items.Count == 1)
            m_startExecBtn.Enabled = false;

        // Builds the context menu per right-click from the clicked row and the current selection.
        m_existingStatusDataGrid.MouseDown += m_existingStatusDataGrid_MouseDown;
        // Each new connection choice rebuilds the status proxy for that connection name and makes
        // Start available.
        m_selectConnectionCb.SelectedIndexChanged += new EventHandler(
        delegate(object s, EventArgs args)
        {
            // refresh is true, so rows that have a previous execution get icons comparing it with
            // the current row.
            LoadStatusProxy(true, m_selectConnectionCb.Text);
            m_startExecBtn.Enabled = true;
        });

        // Initialize thread runner. This will do almost all the work of executing the
        // currently loaded batch of scripts.
        m_threadRunner.WorkerSupportsCancellation = true;
        // Runs on a pool thread. A false return from RunScripts puts its error text in
        // args.Result, while an exception thrown here reaches RunWorkerCompleted as e.Error.
        m_threadRunner.DoWork += new System.ComponentModel.DoWorkEventHandler(
        delegate(object s, System.ComponentModel.DoWorkEventArgs args)
        {
            string errors;
            if (!m_dbManager.RunScripts(out errors))
                args.Result = errors;
        });
        // Runs on the UI thread once DoWork returns or throws.
        m_threadRunner.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(
            m_threadRunner_RunWorkerCompleted);
    }

    /// <summary>
    /// Load a fresh copy of the status dataset.
    /// </summary>
    private void LoadStatusDataSet()
    {
        // session.scriptExecutionLogPath is a format string whose {0} placeholder receives the
        // project version ID, giving one cache file per version; for example, ID 42 fills {0} with
        // 42.
        string statusCacheFile = string.Format(session.scriptExecutionLogPath,
            activeProjectVersionId);
        // Replaces the whole dataset instance, so any unsaved changes in the previous one are
        // dropped.
        m_dsScriptStatus = new ScriptStatusDS(statusCacheFile, cachedScriptItems, cachedScriptVersions);
        m_dsScriptStatus.LoadScriptStatusDataSet();
    }

    /// <summary>
    /// Marks all selected rows in the status table for execution.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_selectAllExecClickHandler(object sender, EventArgs e)
    {
        // All flags are cleared first, so only the rows captured in the menu item's Tag end up
        // marked.
        foreach (DataGridViewRow dataGridRow in m_existingStatusDataGrid.Rows)
            dataGridRow.Cells[m_fpExec.Name].Value = false;

        // The Tag holds the grid's SelectedRows collection, stored when the menu was built in
        // m_existingStatusDataGrid_MouseDown.
        foreach (DataGridViewRow dataGridRow
        in (((sender as ToolStripItem).Tag) as DataGridViewSelectedRowCollection))
            dataGridRow.Cells[m_fpExec.Name].Value = true;
    }

    /// <summary>
    /// Mark only the single right-clicked row in the status table for execution.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_selectSingleExecClickHandler(object sender, EventArgs e)
    {
        // Clears every flag so that exactly one row, the right-clicked one from the Tag, is
        // marked.
        foreach (DataGridViewRow dataGridRow in m_existingStatusDataGrid.Rows)
            dataGridRow.Cells[m_fpExec.Name].Value = false;

        (((sender as ToolStripItem).Tag) as DataGridViewRow)
            .Cells[m_fpExec.Name].Value = true;
    }

    /// <summary>
    /// Marks the right-clicked row and all status rows "below" it for execution.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_selectExecAllBelowClickHandler(object sender, EventArgs e)
    {
        // Grid order decides "below". For example, clicking row 3 of 6 unmarks rows 0 to 2 and
        // marks rows 3 to 5.
        foreach (DataGridViewRow dataGridRow in m_existingStatusDataGrid.Rows)
        {
            // The clicked row is read from the Tag on each pass; its index does not change during
            // the loop.
            if (dataGridRow.Index < (((sender as ToolStripItem).Tag) as DataGridViewRow).Index)
                dataGridRow.Cells[m_fpExec.Name].Value = false;
            else
                dataGridRow.Cells[m_fpExec.Name].Value = true;
        }
    }

    /// <summary>
    /// Catches right-click mouse events on the status datagrid
    /// to presenting a context menu tailored to the clicked cells.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_existingStatusDataGrid_MouseDown(object sender, MouseEventArgs e)
    {
        // Only a right-click rebuilds the menu; other buttons keep the default grid behaviour.
        if (e.Button == MouseButtons.Right)
        {
            DataGridView.HitTestInfo hitTest = m_existingStatusDataGrid.HitTest(e.X, e.Y);

            // Clicks on headers or empty space leave the menu as it was last built.
            if (hitTest.Type == DataGridViewHitTestType.Cell)
            {
                // The menu is emptied and rebuilt on each right-click over a cell, so the
                // designer's own item is dropped after the first rebuild.
                m_statusContextMenu.Items.Clear();

                ToolStripItem tsi;

                // The "selected rows" entry appears only when something is selected; with full-row
                // selection its Tag is the collection of selected rows.
                if (m_existingStatusDataGrid.SelectedCells.Count > 0)
                {
                    tsi = m_statusContextMenu.Items.Add(
                    StringResources.GetString(-1782771802),
                    null,
                    new EventHandler(m_selectAllExecClickHandler));
                    tsi.Tag = m_existingStatusDataGrid.SelectedRows;
                }

                tsi = m_statusContextMenu.Items.Add(
                StringResources.GetString(-1782772691),
                null,
                new EventHandler(m_selectSingleExecClickHandler));
                // The single-row entry is tied to the row under the mouse, which can differ from
                // the selection.
                tsi.Tag = m_existingStatusDataGrid.Rows[hitTest.RowIndex];

                tsi = m_statusContextMenu.Items.Add(
                StringResources.GetString(-1782772795),
                null,
                new EventHandler(m_selectExecAllBelowClickHandler));
                // The "this and below" entry uses the same clicked row as its starting point.
                tsi.Tag = m_existingStatusDataGrid.Rows[hitTest.RowIndex];
            }
        }
    }

    /// <summary>
    /// Self-explanatory.
    /// </summary>
    /// <param name="enabled">
    /// True if controls are to be enabled otherwise false. The sign-off settings are enabled only
    /// for a user who may sign off.
    /// </param>
    private void SetCommandControlStates(bool enabled)
    {
        m_runParamsGb.Enabled = enabled;
        // Even when enabled, the sign-off settings stay off for users without sign-off rights,
        // matching the check in Load.
        m_settingsGb.Enabled = enabled && session.GetAccessRights().CanSignOff();
        // Locking the connection during a run keeps SelectedIndexChanged from rebinding the grid
        // under the worker.
        m_selectConnectionCb.Enabled = enabled;
        m_viewStatusBtn.Enabled = enabled;
        m_backBtn.Enabled = enabled;
    }

    /// <summary>
    /// Shows the execution status.
    /// </summary>
    /// <param name="refresh">
    /// Pass "true" in this parameter to refresh the status information.
    /// </param>
    /// <param name="connectionName">
    /// The active connection name.
    /// </param>
    /// <returns>
    /// <see cref="ObdeTra.DBSignOff.DataTools.StatusProxy"/>
    /// </returns>
    public StatusProxy LoadStatusProxy(bool refresh, string connectionName)
    {
        // A new proxy is built from the current status dataset for the named connection, and the
        // refresh flag is passed through.
        StatusProxy retVal = new StatusProxy(m_dsScriptStatus, connectionName, refresh);

        // Row i of the bound grid supplies the Execute flag for item i, so the grid must still
        // hold a list of the same length and order as the new proxy.
        if (m_existingStatusDataGrid.Rows.Count > 0)
        {
            for (int i = 0; i < retVal.Count; i++)
            {
                retVal[i].Execute =
                    (bool)m_existingStatusDataGrid.Rows[i].Cells[m_fpExec.Name].Value;
            }
        }

        // prevFileStatus, versionChangedScriptID and runOrderChangedScriptID are passed by ref and carried from item to
        // item. The icons for one script can therefore depend on the scripts before it, so the
        // loop must keep the proxy's order.
        ScriptExecStatus prevFileStatus = ScriptExecStatus.NotExecuted;
        // Zero means that no version or run-order change has been carried forward yet;
        // GetStatusImages updates both IDs by reference.
        int versionChangedScriptID = 0;
        int runOrderChangedScriptID = 0;
        System.Drawing.Bitmap previousIcon;
        System.Drawing.Bitmap icon;
        string activeExecVerDesc;
        string execStatusDesc;

        // Must follow the proxy's order because of the by-ref state carried from one item to the
        // next.
        foreach (StatusProxyItem statusItem in retVal)
        {
            // A full comparison is made only on refresh and only when a previous execution row
            // exists for the script.
            if (refresh && statusItem.PreviousExecStatusRow != null)
            {
                // The previous version number is passed only if the previous ExecStatus is greater
                // than ExecutionDisabled; otherwise 0 is sent in its place.
                StatusProxy.GetStatusImages(
                    statusItem.ScriptID,
                    EnumConverter.Int32ToEnum<ScriptExecStatus>(statusItem.PreviousExecStatusRow.ExecStatus),
                    ref prevFileStatus,
                    statusItem.ExecStatusRow.RunOrder,
                    statusItem.PreviousExecStatusRow.RunOrder,
                    statusItem.ExecStatusRow.ScriptVersionID,
                    statusItem.PreviousExecStatusRow.ScriptVersionID,
                    statusItem.ExecStatusRow.VersionNum,
                    (statusItem.PreviousExecStatusRow.ExecStatus > (int)ScriptExecStatus.ExecutionDisabled ?
                        statusItem.PreviousExecStatusRow.VersionNum : 0),
                    ref versionChangedScriptID,
                    ref runOrderChangedScriptID,
                    out icon,
                    out previousIcon,
                    out activeExecVerDesc,
                    out execStatusDesc);
                // The icons and descriptions are stored on the item so that the image and text
                // columns can bind to them.
                statusItem.CurIcon = icon;
                statusItem.PrevIcon = previousIcon;
                statusItem.ActiveExecVerDesc = activeExecVerDesc;
                statusItem.ExecStatusDesc = execStatusDesc;
            }
            else
            {
                // The current row's run order and version ID are passed on both sides, so each
                // comparison sees equal values, and the previous status is the enum default.
                StatusProxy.GetStatusImages(
                    statusItem.ScriptID,
                    default(ScriptExecStatus),
                    ref prevFileStatus,
                    statusItem.ExecStatusRow.RunOrder,
                    statusItem.ExecStatusRow.RunOrder,
                    statusItem.ExecStatusRow.ScriptVersionID,
                    statusItem.ExecStatusRow.ScriptVersionID,
                    statusItem.ExecStatusRow.VersionNum,
                    0,
                    ref versionChangedScriptID,
                    ref runOrderChangedScriptID,
                    out icon,
                    out previousIcon,
                    out activeExecVerDesc,
                    out execStatusDesc);

                // Same assignment as in the refresh branch, so every item gets both icons and both
                // descriptions.
                statusItem.CurIcon = icon;
                statusItem.PrevIcon = previousIcon;
                statusItem.ActiveExecVerDesc = activeExecVerDesc;
                statusItem.ExecStatusDesc = execStatusDesc;
            }
        }

        // Rebinding replaces the grid rows, so the Execute flags shown now come from the new
        // proxy.
        m_existingStatusDataGrid.DataSource = retVal;
        // Row heights follow the wrapped description text.
        m_existingStatusDataGrid.AutoResizeRows();
        // Leaves no row selected, so the "selected rows" menu entry stays hidden until the user
        // selects again.
        m_existingStatusDataGrid.ClearSelection();

        // The start handler keeps this instance as m_currentStatusProxy and gives it to DBManager.
        return retVal;
    }

    /// <summary>
    /// Launches the active batch of scripts, starting with the input run parameters.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_startExecBtn_Click(object sender, EventArgs e)
    {
        RunParameters runParam = new RunParameters();

        // The per-batch rollback flags are copied here, but the rollback-on-finish box is not read
        // in this method.
        runParam.GlobalRollBackOnSuccess = m_rollbackSuccessCb.Checked;
        runParam.GlobalRollBackOnError = m_rollbackErrorCb.Checked;
        runParam.StopOnError = m_stopOnErrorCb.Checked;
        // The display name is used in the confirmation text and for the status proxy.
        runParam.ConnectionName = m_selectConnectionCb.Text;
        // The stored value is encrypted; it is decrypted only here, just before DBManager receives
        // it.
        runParam.ConnectionString =
            ConnectionSettingsForm.DecryptString(
            m_selectConnectionCb.SelectedValue.ToString());

        // The confirmation names the target connection so that the user can check it before
        // anything runs.
        DialogResult doExec = MessageBox.Show(
            string.Format(StringResources.GetString(-1782772761),
            runParam.ConnectionName),
            string.Empty,
            MessageBoxButtons.OKCancel,
            MessageBoxIcon.Question);

        // Cancel leaves every control as it was.
        if (doExec == DialogResult.OK)
        {
            m_startExecBtn.Enabled = false;

            // Locks the run parameters, settings, connection, status and back controls for the
            // length of the run.
            SetCommandControlStates(false);

            // Drops uncommitted changes in the status dataset so that the run proxy starts from
            // its last accepted state.
            m_dsScriptStatus.RejectChanges();
            // refresh is false, so each item takes the branch that compares the current row with
            // itself.
            m_currentStatusProxy =
                LoadStatusProxy(false, runParam.ConnectionName);

            // Freezes the Execute flags while the worker reads the proxy.
            m_existingStatusDataGrid.Enabled = false;
            // The same proxy is shared by the UI and the worker, which is why ScriptFinished
            // triggers ResetBindings.
            runParam.StatusProxyList = m_currentStatusProxy;
            m_dbManager = new DBManager<OleDbConnection>(runParam);
            // Both events are raised on the worker thread; their handlers marshal to the UI with
            // Invoke.
            m_dbManager.ExecutionPaused += new EventHandler(DBManager_ExecutionPaused);
            m_dbManager.ScriptFinished += new EventHandler(DBManager_ScriptFinished);
            m_globalLogTextBox.Text = StringResources.GetString(-1782772848);

            m_statusPictureBox.Image = ImageResources.GetRunningBitmap();
            // Stamped on the UI thread just before the worker starts.
            m_currentStatusProxy.CurrentBatch.ExecDate = DateTime.Now;
            // Cancel and Pause become available only for the length of the run; the completion
            // handler disables them again.
            m_cancelBtn.Enabled = true;
            m_pauseBtn.Enabled = true;

            // It's important to perform the actual execution of the scripts within the
            // context of a background thread, or else the continuously repainting UI
            // will block all other operations, which is an experience you definitely
            // do not want for your users.
            m_threadRunner.RunWorkerAsync(runParam);
        }
    }

    /// <summary>
    /// Opens the script status dialog and reloads the status information afterwards.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_viewStatusBtn_Click(object sender, EventArgs e)
    {
        // Opens the status dialog modally for the same node.
        DialogHost dialog = new DialogHost(new ScriptStatusForm(session, currentNode));
        dialog.AutoSize = false;
        dialog.MinimumSize = Size.Empty;
        dialog.MaximumSize = Size.Empty;
        dialog.FormBorderStyle = FormBorderStyle.Sizable;
        dialog.ShowDialog(this);
        // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
        dialog.Dispose();

        // Reloads the status dataset from the cache file after the dialog, discarding the previous
        // instance.
        LoadStatusDataSet();

        // If the last completed batch is no longer in the reloaded data, there is nothing to save,
        // because Save walks that batch's rows. Before any run the ID is 0.
        if (m_dsScriptStatus.ExecBatches.FindByBatchID(m_completedBatchID) == null)
            m_saveBtn.Enabled = false;

        // A proxy needs a connection name, so the grid is rebound only when one is selected.
        if (m_selectConnectionCb.SelectedIndex >= 0)
            LoadStatusProxy(true, m_selectConnectionCb.Text);
    }

    /// <summary>
    /// Saves changes made to the input sign-off status.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_saveBtn_Click(object sender, EventArgs e)
    {
        // Disabled before the save starts, so a second click can't send the changes twice; it
        // stays disabled if the save fails.
        m_saveBtn.Enabled = false;

        try
        {
            // Starts from the server's current sign-off table for this project version, so only
            // the differences are sent back.
            ScriptItemsDS.ScriptSignOffsDataTable dtSignOffs =
                session.GetRemotingClient().RemoteDataProxy.GetScriptSignOffsTable(activeProjectVersionId);

            // One timestamp is shared by every sign-off written in this save.
            DateTime signOffDate = DateTime.Now;
            ScriptItemsDS.ScriptSignOffsRow rowSignOff = null;

            // Walks only the status rows of the batch held by the current proxy.
            foreach (ScriptStatusDS.ScriptStatusRow rowStatus in
            m_dsScriptStatus.ScriptStatus.FindByBatchID(
                m_currentStatusProxy.CurrentBatch.BatchID))
            {
                rowSignOff = dtSignOffs.FindByScriptID(rowStatus.ScriptID);

                // A script with no sign-off row gets a new one, whichever commit mode is selected.
                if (rowSignOff == null)
                {
                    // The new row's key comes from the server.
                    int signOffId = session.GetRemotingClient().RemoteDataProxy.GetNextUniqueID();
                    rowSignOff = dtSignOffs.NewScriptSignOffsRow();
                    rowSignOff.ScriptSignOffID = signOffId;
                    rowSignOff.ScriptID = rowStatus.ScriptID;
                    rowSignOff.ScriptVersionID = rowStatus.ScriptVersionID;
                    rowSignOff.RunOrder = rowStatus.RunOrder;
                    rowSignOff.SignOffState = rowStatus.ExecStatus;
                    rowSignOff.SignOffDate = signOffDate;
                    dtSignOffs.AddScriptSignOffsRow(rowSignOff);
                }
                else if (m_individualSignOffRb.Checked ||
                    (m_defaultCommitRb.Checked && rowStatus.ExecStatus != (int)ScriptExecStatus.ExecutionDisabled))
                {
                    // Existing rows are overwritten in individual mode, or in default mode when
                    // the script's status is not ExecutionDisabled.
                    rowSignOff.ScriptVersionID = rowStatus.ScriptVersionID;
                    rowSignOff.RunOrder = rowStatus.RunOrder;
                    rowSignOff.SignOffState = rowStatus.ExecStatus;
                    rowSignOff.SignOffDate = signOffDate;
                }
            }

            // GetChanges returns only the added and modified rows, or null when no row changed.
            ScriptItemsDS.ScriptSignOffsDataTable dtChanges =
                (ScriptItemsDS.ScriptSignOffsDataTable)dtSignOffs.GetChanges();

            // Sends only those changes for this project version to the server.
            session.GetRemotingClient().RemoteDataProxy.SaveScriptSignOffsDataChanges(dtChanges, activeProjectVersionId);
        }
        catch (Exception ex)
        {
            // Any failure in fetching, building or saving is reported in a message box and is not
            // thrown further.
            MessageBox.Show(
            string.Format(StringResources.GetString(-1782772889),
            ex.Message));
        }
    }

    /// <summary>
    /// Fired by execution worker thread to update UI activity.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void DBManager_ScriptFinished(object sender, EventArgs e)
    {
        // Runs on the worker thread; sender is the StatusProxyItem that has just finished.
        StatusUpdateHandler d = updateLogText;

        // Invoke blocks the worker until the UI update completes, so the next script does not
        // start before the grid has refreshed.
        this.Invoke(d, new object[] {
            string.Format(StringResources.GetString(-1782772987),
            (sender as StatusProxyItem).ScriptName),
            RunState.Running
        });
    }

    /// <summary>
    /// Updates the log text and refreshes the status bindings.
    /// </summary>
    private void updateLogText(string postText, RunState execState)
    {
        m_globalLogTextBox.Text = postText;
        // The worker changed proxy items directly, so the bindings are reset to repaint the grid
        // from them.
        m_currentStatusProxy.ResetBindings();

        // Resume is enabled only once DBManager reports that it is paused, not when the pause was
        // requested.
        if (m_dbManager.IsPausedExecution)
            m_resumeBtn.Enabled = true;
    }

    /// <summary>
    /// Fired by worker thread if execution has been paused.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void DBManager_ExecutionPaused(object sender, EventArgs e)
    {
        // Runs on the worker thread when DBManager actually pauses.
        StatusUpdateHandler d = updateLogText;

        // updateLogText sees IsPausedExecution as true here and enables Resume.
        this.Invoke(d, new object[] {
            StringResources.GetString(-1782772959),
            RunState.Paused
        });
    }

    /// <summary>
    /// Clean-up tasks when the execution thread has been completed.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_threadRunner_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Runs on the UI thread and unlocks the controls whatever the outcome.
        SetCommandControlStates(true);

        m_cancelBtn.Enabled = false;
        m_pauseBtn.Enabled = false;
        m_resumeBtn.Enabled = false;
        // Save is disabled first and re-enabled below only for a run with no error.
        m_saveBtn.Enabled = false;
        m_existingStatusDataGrid.Enabled = true;
        m_statusPictureBox.Image = null;
        // Remembered so that the status dialog handler can tell whether this batch still exists.
        m_completedBatchID = m_currentStatusProxy.CurrentBatch.BatchID;

        // Status changes are accepted and written to the cache file before the outcome is checked,
        // so failed and aborted runs are kept as well.
        m_dsScriptStatus.AcceptChanges();
        m_dsScriptStatus.SaveScriptStatusDataSet();

        // e.Error holds an exception thrown inside DoWork.
        if (e.Error != null)
        {
            m_globalLogTextBox.Text = string.Format(StringResources.GetString(-1782772930), e.Error.Message);
            m_statusPictureBox.Image = new System.Drawing.Icon(ImageResources.GetErrorIcon(), new System.Drawing.Size(32, 32)).ToBitmap();
        }
        else if (!string.IsNullOrEmpty(e.Result as string))
        {
            // A non-empty e.Result is the error text that RunScripts returned along with false.
            m_globalLogTextBox.Text = string.Format(StringResources.GetString(-1782773021), e.Result);
            m_statusPictureBox.Image = new System.Drawing.Icon(ImageResources.GetErrorIcon(), new System.Drawing.Size(32, 32)).ToBitmap();
        }
        else
        {
            // Only a run without errors can be signed off.
            m_saveBtn.Enabled = true;

            // The outcome is checked in a fixed order: cancellation, abort, warnings, success,
            // nothing to run, then any other status.
            if (e.Cancelled)
            {
                m_globalLogTextBox.Text = StringResources.GetString(-1782773103);
                m_statusPictureBox.Image = new System.Drawing.Icon(ImageResources.GetCancelledIcon(), new System.Drawing.Size(32, 32)).ToBitmap();
            }
            else if (m_dbManager.IsAbortExecution)
            {
                // Set after the Cancel button called AbortExecution.
                m_globalLogTextBox.Text = StringResources.GetString(-1782773061);
                m_statusPictureBox.Image = new System.Drawing.Icon(ImageResources.GetCancelledIcon(), new System.Drawing.Size(32, 32)).ToBitmap();
            }
            else if (m_dbManager.BatchExecStatus == ScriptExecStatus.FinishedWarnings)
            {
                m_globalLogTextBox.Text = StringResources.GetString(-1782773149);
                m_statusPictureBox.Image = new System.Drawing.Icon(ImageResources.GetWarningsIcon(), new System.Drawing.Size(32, 32)).ToBitmap();
            }
            else if (m_dbManager.BatchExecStatus == ScriptExecStatus.FinishedSuccess)
            {
                m_globalLogTextBox.Text = StringResources.GetString(-1782773231);
                m_statusPictureBox.Image = new System.Drawing.Icon(
                    ImageResources.GetSuccessIcon(), new System.Drawing.Size(32, 32)).ToBitmap();

            }
            else if (m_dbManager.BatchExecStatus == ScriptExecStatus.Noop)
            {
                // Noop gets its own message and icon.
                m_globalLogTextBox.Text = StringResources.GetString(-1782773186);
                m_statusPictureBox.Image = new System.Drawing.Icon(ImageResources.GetNothingToRunIcon(), new System.Drawing.Size(32, 32)).ToBitmap();
            }
            else
            {
                m_globalLogTextBox.Text = StringResources.GetString(-1782773260);
                m_statusPictureBox.Image = new System.Drawing.Icon(ImageResources.GetIcon26(), new System.Drawing.Size(32, 32)).ToBitmap();
            }
        }

        // Start is re-enabled last, whatever the outcome, because the connection is still
        // selected.
        m_startExecBtn.Enabled = true;
    }

    /// <summary>
    /// Handles the cancel button event.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_cancelBtn_Click(object sender, EventArgs e)
    {
        // All run controls are disabled at once; the completion handler reports the result once
        // the worker stops.
        m_cancelBtn.Enabled = false;
        m_pauseBtn.Enabled = false;
        m_resumeBtn.Enabled = false;
        m_globalLogTextBox.Text = StringResources.GetString(-1782773356);
        // Only requests the abort; RunWorkerCompleted later detects it through IsAbortExecution.
        m_dbManager.AbortExecution();
    }

    /// <summary>
    /// Handles the pause button event.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_pauseBtn_Click(object sender, EventArgs e)
    {
        m_pauseBtn.Enabled = false;
        m_globalLogTextBox.Text = StringResources.GetString(-1782773428);
        // Resume stays disabled until DBManager raises ExecutionPaused.
        m_dbManager.PauseExecution();
    }

    /// <summary>
    /// Handles the resume button event.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_resumeBtn_Click(object sender, EventArgs e)
    {
        m_resumeBtn.Enabled = false;
        // Pause is available again as soon as execution is resumed.
        m_pauseBtn.Enabled = true;
        m_dbManager.ResumeExecution();
    }

    /// <summary>
    /// Cancels the currently running command and closes its connection.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_killBtn_Click(object sender, EventArgs e)
    {
        // Runs on the UI thread while the worker may still be executing this command.
        m_dbManager.CurrentCommand.Cancel();
        // The connection is closed after the command is cancelled.
        m_dbManager.CurrentCommand.Connection.Close();
    }

    /// <summary>
    /// Handles the back button event.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_backBtn_Click(object sender, EventArgs e)
    {
        // The prompt appears only when an unsaved result exists and the user is allowed to sign
        // off.
        if (m_saveBtn.Enabled && m_settingsGb.Enabled)
        {
            DialogResult doLeave = MessageBox.Show(
            StringResources.GetString(-1782772819),
            string.Empty,
            MessageBoxButtons.YesNoCancel,
            MessageBoxIcon.Question);

            // Yes saves and then leaves, No leaves without saving, and Cancel stays on this
            // control.
            if (doLeave == DialogResult.Yes)
                m_saveBtn_Click(sender, e);
            else if (doLeave == DialogResult.Cancel)
                return;
        }

        // Closes the form that hosts this control.
        this.ParentForm.Close();
    }

    /// <summary>
    /// Handles the stop on error checkbox event.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_stopOnErrorCb_CheckedChanged(object sender, EventArgs e)
    {
        // Rollback-on-finish is offered only while stop-on-error is checked.
        if (m_stopOnErrorCb.Checked)
            m_rollbackOnFinishCb.Enabled = true;
        else
        {
            m_rollbackOnFinishCb.Enabled = false;
            // Clearing it fires m_rollbackOnFinishCb_CheckedChanged, which enables the batch
            // rollback group again.
            m_rollbackOnFinishCb.Checked = false;
        }
    }

    /// <summary>
    /// Handles the rollback on finish checkbox event.
    /// </summary>
    /// <param name="sender">
    /// Instance of delegate caller.
    /// </param>
    /// <param name="e">
    /// Argument passed by the caller.
    /// </param>
    private void m_rollbackOnFinishCb_CheckedChanged(object sender, EventArgs e)
    {
        // Rollback-on-finish and the per-batch rollback options are mutually exclusive.
        if (m_rollbackOnFinishCb.Checked)
        {
            m_batchRunParamGb.Enabled = false;
            // Both are cleared so that no hidden choice is passed to RunParameters by the start
            // handler.
            m_rollbackSuccessCb.Checked = false;
            m_rollbackErrorCb.Checked = false;
        }
        else
            m_batchRunParamGb.Enabled = true;
    }

    #endregion

    #endregion
}
