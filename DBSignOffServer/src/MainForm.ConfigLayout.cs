/*
 * Provides a settings and control window for a Windows service: it shows the service's live
 * status, starts, stops and restarts it, and edits the server's port, address, folder and
 * administrator-password settings. Load creates the server library object, copies its saved
 * settings row into the controls and starts a 200 ms timer that polls the service and sets the
 * three control buttons. Any edit raises settings_Changed, which enables Apply and Cancel. Apply
 * checks the inputs again, writes them into that same settings row and saves it, while Cancel
 * copies the row back into the controls. Minimizing hides the window from the taskbar, and the
 * tray icon restores it.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Drawing;
using ObdeTra.DBSignOff.ServerLibrary;
using ObdeTra.DBSignOff.RemotingLibrary;
using ObdeTra.DBSignOff.Utilities;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

public sealed partial class MainForm : System.Windows.Forms.Form
{
    /// <summary>
    /// Tray icon that stays visible while the form is minimized and out of the taskbar.
    /// Double-clicking it, or its Show menu item, sets the window back to Normal.
    /// </summary>
    private System.Windows.Forms.NotifyIcon notifyIconMain;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripTray;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShow;
    /// <summary>
    /// Holds three pages: service control, server settings and administrator password. Load
    /// switches to the server page when no project folder is saved yet.
    /// </summary>
    private System.Windows.Forms.TabControl tabControlSettings;
    private System.Windows.Forms.TabPage tabPageService;
    private System.Windows.Forms.TabPage tabPageServer;
    private System.Windows.Forms.TabPage tabPageAdministrator;
    private System.Windows.Forms.Button buttonStopService;
    private System.Windows.Forms.Label labelTcpPort;
    /// <summary>
    /// Holds the TCP port as text. It is checked with ushort.TryParse when it loses focus and again
    /// in Apply, so ushort.Parse in Apply gets a valid number.
    /// </summary>
    private System.Windows.Forms.TextBox txtTcpPort;
    private System.Windows.Forms.TextBox txtProjectRootDir;
    /// <summary>
    /// Fills txtProjectRootDir from the Browse button. The path is checked and possibly created
    /// only later, in WarnAboutProjectRootDir, after Apply saves.
    /// </summary>
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogProjectRootDir;
    private System.Windows.Forms.Button buttonBrowseProjectRootDir;
    private System.Windows.Forms.Label labelProjectRootDir;
    /// <summary>
    /// Apply and Cancel are enabled together by settings_Changed or by a non-empty retyped
    /// password. Load, Apply and Cancel all disable them together again.
    /// </summary>
    private System.Windows.Forms.Button buttonApply;
    private System.Windows.Forms.Button buttonRestartService;
    private System.Windows.Forms.CheckBox chckHttpEnabled;
    private System.Windows.Forms.Label labelHttpPort;
    private System.Windows.Forms.TextBox txtHttpPort;
    private System.Windows.Forms.CheckBox chckTcpEnabled;
    private System.Windows.Forms.Label labelServerUri;
    private System.Windows.Forms.TextBox txtServerUri;
    /// <summary>
    /// The password boxes are never filled from the saved settings. A blank pair in Apply leaves
    /// the stored encrypted password as it is.
    /// </summary>
    private System.Windows.Forms.TextBox txtAdminPassword;
    private System.Windows.Forms.Label labelAdminPassword;
    private System.Windows.Forms.TextBox txtAdminPasswordRetype;
    private System.Windows.Forms.Button buttonSendMessage;
    private System.Windows.Forms.Label labelAdminPasswordRetype;
    private System.Windows.Forms.Button buttonStartService;
    /// <summary>
    /// Shared by StartRefreshServiceStatusTimer and StartRegistrationCheckTimer. Each one adds its
    /// own Tick handler and overwrites the single Interval.
    /// </summary>
    private System.Windows.Forms.Timer timerRefreshServiceStatus;
    private System.Windows.Forms.TextBox txtBroadcastMessage;
    private System.Windows.Forms.Label labelBroadcastMessage;
    private System.Windows.Forms.Label labelServiceStatusCaption;
    /// <summary>
    /// Text and colour are set on each timer tick by DisplayServiceStatus, or set to a red error
    /// text when reading the status throws.
    /// </summary>
    private System.Windows.Forms.Label labelServiceStatus;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Label labelPasswordNote;

    #region Constructor, dispose, load, close
    public MainForm()
    {
        // Must run first, because every handler attached below hooks a control that this call
        // creates.
        InitializeConfigComponent();
        // The port boxes get named Leave handlers because Apply calls the same two methods to
        // check again before parsing.
        this.txtTcpPort.Leave += new EventHandler(txtTcpPort_Leave);
        this.txtHttpPort.Leave += new EventHandler(txtHttpPort_Leave);
        // An empty server URI is not accepted. It is replaced with the value from the saved
        // settings row, so the box never stays blank after losing focus.
        this.txtServerUri.Leave += new EventHandler(delegate(object sender, EventArgs e)
            {
                if (this.txtServerUri.Text.Length == 0)
                {
                    MessageBox.Show (StringTable.GetString(1084312088));
                    this.txtServerUri.Text = this.serverLib.ServerSettingsDataRow.ServerUri;
                }
            });
        this.txtProjectRootDir.Leave += new EventHandler(delegate(object sender, EventArgs e)
            {
            });
        this.txtAdminPassword.Leave += new EventHandler(delegate(object sender, EventArgs e)
            {
            });
        this.txtAdminPasswordRetype.Leave += new EventHandler(delegate(object sender, EventArgs e)
            {
                // Typing only the retyped password still counts as an edit. This enables Apply and
                // Cancel even when TextChanged has not fired for the first password box.
                if (this.txtAdminPasswordRetype.Text.Length > 0)
                {
                    this.buttonApply.Enabled = true;
                    this.buttonCancel.Enabled = true;
                }
                // Runs whenever the box loses focus, even when it is empty. So a filled first box
                // with an empty retype box is also a mismatch, and both boxes are cleared.
                if (this.txtAdminPasswordRetype.Text.CompareTo(this.txtAdminPassword.Text) != 0)
                {
                    MessageBox.Show(StringTable.GetString(1084310881));
                    this.txtAdminPassword.Text = string.Empty;
                    this.txtAdminPasswordRetype.Text = string.Empty;
                }
            });
        // Each editable control reports changes through settings_Changed. As a result, any
        // programmatic assignment to these controls also enables Apply and Cancel.
        this.txtTcpPort.TextChanged += new EventHandler(settings_Changed);
        this.txtHttpPort.TextChanged += new EventHandler(settings_Changed);
        this.txtServerUri.TextChanged += new EventHandler(settings_Changed);
        this.txtProjectRootDir.TextChanged += new EventHandler(settings_Changed);
        this.txtAdminPassword.TextChanged += new EventHandler(settings_Changed);
        this.txtAdminPasswordRetype.TextChanged += new EventHandler(settings_Changed);
        this.chckTcpEnabled.CheckedChanged += new EventHandler(settings_Changed);
        this.chckHttpEnabled.CheckedChanged += new EventHandler(settings_Changed);
        this.Resize += new EventHandler(MainForm_Resize);
        // The tray tooltip copies the window title. The icon set here replaces the resource icon
        // set in InitializeConfigComponent, because this assignment runs later.
        this.Text = StringTable.GetString(1084311799);
        this.notifyIconMain.Text = this.Text;
        this.Icon = IconResources.SERVER_ICON;
        this.notifyIconMain.Icon = IconResources.SERVER_ICON;
    }

    private void InitializeConfigComponent()
    {
        // The tray icon, its context menu and the timer are created with this container, so their
        // lifetime is tied to it rather than to the control tree.
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        this.notifyIconMain = new System.Windows.Forms.NotifyIcon(this.components);
        this.contextMenuStripTray = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.toolStripMenuItemShow = new System.Windows.Forms.ToolStripMenuItem();
        this.tabControlSettings = new System.Windows.Forms.TabControl();
        this.tabPageService = new System.Windows.Forms.TabPage();
        this.labelServiceStatus = new System.Windows.Forms.Label();
        this.labelServiceStatusCaption = new System.Windows.Forms.Label();
        this.labelBroadcastMessage = new System.Windows.Forms.Label();
        this.txtBroadcastMessage = new System.Windows.Forms.TextBox();
        this.buttonSendMessage = new System.Windows.Forms.Button();
        this.buttonStartService = new System.Windows.Forms.Button();
        this.buttonRestartService = new System.Windows.Forms.Button();
        this.buttonStopService = new System.Windows.Forms.Button();
        this.tabPageServer = new System.Windows.Forms.TabPage();
        this.labelServerUri = new System.Windows.Forms.Label();
        this.txtServerUri = new System.Windows.Forms.TextBox();
        this.labelHttpPort = new System.Windows.Forms.Label();
        this.txtHttpPort = new System.Windows.Forms.TextBox();
        this.chckTcpEnabled = new System.Windows.Forms.CheckBox();
        this.chckHttpEnabled = new System.Windows.Forms.CheckBox();
        this.labelProjectRootDir = new System.Windows.Forms.Label();
        this.buttonBrowseProjectRootDir = new System.Windows.Forms.Button();
        this.txtProjectRootDir = new System.Windows.Forms.TextBox();
        this.labelTcpPort = new System.Windows.Forms.Label();
        this.txtTcpPort = new System.Windows.Forms.TextBox();
        this.tabPageAdministrator = new System.Windows.Forms.TabPage();
        this.labelPasswordNote = new System.Windows.Forms.Label();
        this.labelAdminPasswordRetype = new System.Windows.Forms.Label();
        this.txtAdminPasswordRetype = new System.Windows.Forms.TextBox();
        this.txtAdminPassword = new System.Windows.Forms.TextBox();
        this.labelAdminPassword = new System.Windows.Forms.Label();
        this.folderBrowserDialogProjectRootDir = new System.Windows.Forms.FolderBrowserDialog();
        this.buttonApply = new System.Windows.Forms.Button();
        this.timerRefreshServiceStatus = new System.Windows.Forms.Timer(this.components);
        this.buttonCancel = new System.Windows.Forms.Button();
        // Layout is suspended on every container before its children and properties are set. It is
        // resumed at the end of the method, so the form lays out once instead of after every
        // change.
        this.contextMenuStripTray.SuspendLayout();
        this.tabControlSettings.SuspendLayout();
        this.tabPageService.SuspendLayout();
        this.tabPageServer.SuspendLayout();
        this.tabPageAdministrator.SuspendLayout();
        this.SuspendLayout();
        // 
        // notifyIconMain
        // 
        this.notifyIconMain.ContextMenuStrip = this.contextMenuStripTray;
        // The tray icon is first loaded from the form's resource file. The constructor then
        // replaces it.
        this.notifyIconMain.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.GetString(1084312874))));
        this.notifyIconMain.Visible = true;
        this.notifyIconMain.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIconMain_MouseDoubleClick);
        // 
        // contextMenuStripTray
        // 
        this.contextMenuStripTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemShow});
        this.contextMenuStripTray.Name = StringTable.GetString(1084312849);
        this.contextMenuStripTray.Size = new System.Drawing.Size(104, 26);
        // 
        // toolStripMenuItemShow
        // 
        this.toolStripMenuItemShow.Name = StringTable.GetString(1084312825);
        this.toolStripMenuItemShow.Size = new System.Drawing.Size(103, 22);
        this.toolStripMenuItemShow.Text = StringTable.GetString(1084312805);
        // Show only restores the window state. MainForm_Resize then puts the form back in the
        // taskbar.
        this.toolStripMenuItemShow.Click += new EventHandler(delegate(object sender, EventArgs e)
            {
                this.WindowState = FormWindowState.Normal;
            });
        // 
        // tabControlSettings
        // 
        this.tabControlSettings.Controls.Add(this.tabPageService);
        this.tabControlSettings.Controls.Add(this.tabPageServer);
        this.tabControlSettings.Controls.Add(this.tabPageAdministrator);
        this.tabControlSettings.Location = new System.Drawing.Point(12, 12);
        this.tabControlSettings.Name = StringTable.GetString(1084312784);
        // The window opens on the service page by default.
        this.tabControlSettings.SelectedIndex = 0;
        this.tabControlSettings.Size = new System.Drawing.Size(480, 249);
        this.tabControlSettings.TabIndex = 1;
        // 
        // tabPageService
        // 
        this.tabPageService.Controls.Add(this.labelServiceStatus);
        this.tabPageService.Controls.Add(this.labelServiceStatusCaption);
        this.tabPageService.Controls.Add(this.labelBroadcastMessage);
        this.tabPageService.Controls.Add(this.txtBroadcastMessage);
        this.tabPageService.Controls.Add(this.buttonSendMessage);
        this.tabPageService.Controls.Add(this.buttonStartService);
        this.tabPageService.Controls.Add(this.buttonRestartService);
        this.tabPageService.Controls.Add(this.buttonStopService);
        this.tabPageService.Location = new System.Drawing.Point(4, 22);
        this.tabPageService.Name = StringTable.GetString(1084312770);
        this.tabPageService.Padding = new System.Windows.Forms.Padding(3);
        this.tabPageService.Size = new System.Drawing.Size(472, 223);
        this.tabPageService.TabIndex = 0;
        this.tabPageService.Text = StringTable.GetString(1084312745);
        this.tabPageService.UseVisualStyleBackColor = true;
        // 
        // labelServiceStatus
        // 
        this.labelServiceStatus.AutoSize = true;
        this.labelServiceStatus.Font = new System.Drawing.Font(StringTable.GetString(1084312734), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelServiceStatus.Location = new System.Drawing.Point(93, 26);
        this.labelServiceStatus.Name = StringTable.GetString(1084312697);
        this.labelServiceStatus.Size = new System.Drawing.Size(72, 13);
        this.labelServiceStatus.TabIndex = 7;
        this.labelServiceStatus.Text = StringTable.GetString(1084312687);
        // 
        // labelServiceStatusCaption
        // 
        this.labelServiceStatusCaption.AutoSize = true;
        this.labelServiceStatusCaption.Location = new System.Drawing.Point(13, 26);
        this.labelServiceStatusCaption.Name = StringTable.GetString(1084312657);
        this.labelServiceStatusCaption.Size = new System.Drawing.Size(79, 13);
        this.labelServiceStatusCaption.TabIndex = 6;
        this.labelServiceStatusCaption.Text = StringTable.GetString(1084312654);
        // 
        // labelBroadcastMessage
        // 
        this.labelBroadcastMessage.AutoSize = true;
        this.labelBroadcastMessage.Location = new System.Drawing.Point(13, 171);
        this.labelBroadcastMessage.Name = StringTable.GetString(1084312628);
        this.labelBroadcastMessage.Size = new System.Drawing.Size(96, 13);
        this.labelBroadcastMessage.TabIndex = 5;
        this.labelBroadcastMessage.Text = StringTable.GetString(1084312609);
        // The label, text box and Send button for broadcast messages are all created hidden.
        this.labelBroadcastMessage.Visible = false;
        // 
        // txtBroadcastMessage
        // 
        this.txtBroadcastMessage.Location = new System.Drawing.Point(16, 187);
        // Broadcast text is limited to 50 characters by the text box itself, not by the send code.
        this.txtBroadcastMessage.MaxLength = 50;
        this.txtBroadcastMessage.Name = StringTable.GetString(1084312586);
        this.txtBroadcastMessage.Size = new System.Drawing.Size(360, 20);
        this.txtBroadcastMessage.TabIndex = 4;
        this.txtBroadcastMessage.Visible = false;
        // 
        // buttonSendMessage
        // 
        this.buttonSendMessage.Location = new System.Drawing.Point(382, 186);
        this.buttonSendMessage.Name = StringTable.GetString(1084313597);
        this.buttonSendMessage.Size = new System.Drawing.Size(75, 23);
        this.buttonSendMessage.TabIndex = 2;
        this.buttonSendMessage.Text = StringTable.GetString(1084313570);
        this.buttonSendMessage.UseVisualStyleBackColor = true;
        this.buttonSendMessage.Visible = false;
        this.buttonSendMessage.Click += new EventHandler(delegate(object sender, EventArgs e)
            {
                // Each send builds a new client connection and drops it afterwards. Closing first
                // removes any connection left over from an earlier click.
                this.remotingClient.CloseConnection();
                // The channel name joins the IPC port name, a separator, the current tick count
                // and a new Guid. So two clicks, even in the same tick, never register the same
                // channel name.
                this.remotingClient.RegisterClientChannel(this.serverLib.IpcPortName,
                    string.Concat(this.serverLib.IpcPortName, StringTable.GetString(1084310827), DateTime.Now.Ticks.ToString(), Guid.NewGuid()),
                    ConnectionSettings.Protocol.Ipc, 0, string.Empty, this.serverLib.ServerSettingsDataRow.ServerUri, true,
                    StringTable.GetString(1084310820), StringTable.GetString(1084310820));
                // Called on the remote proxy of the connection that was just registered. Any
                // exception here skips the final CloseConnection and goes to the
                // Application.ThreadException handler added in Load.
                this.remotingClient.RemoteDataProxy.SendBroadcastedMessage(this.txtBroadcastMessage.Text);
                this.remotingClient.CloseConnection();
            });
        // 
        // buttonStartService
        // 
        this.buttonStartService.Location = new System.Drawing.Point(361, 26);
        this.buttonStartService.Name = StringTable.GetString(1084313565);
        this.buttonStartService.Size = new System.Drawing.Size(96, 23);
        this.buttonStartService.TabIndex = 3;
        this.buttonStartService.Text = StringTable.GetString(1084313539);
        this.buttonStartService.UseVisualStyleBackColor = true;
        // The service buttons are enabled or disabled by timerRefreshServiceStatus_Tick, not by
        // these click handlers. The handlers only disable all three at their start.
        this.buttonStartService.Click += new System.EventHandler(this.Start);
        // 
        // buttonRestartService
        // 
        this.buttonRestartService.Location = new System.Drawing.Point(361, 85);
        this.buttonRestartService.Name = StringTable.GetString(1084313527);
        this.buttonRestartService.Size = new System.Drawing.Size(96, 23);
        this.buttonRestartService.TabIndex = 1;
        this.buttonRestartService.Text = StringTable.GetString(1084313503);
        this.buttonRestartService.UseVisualStyleBackColor = true;
        this.buttonRestartService.Click += new System.EventHandler(this.Restart);
        // 
        // buttonStopService
        // 
        this.buttonStopService.Location = new System.Drawing.Point(361, 55);
        this.buttonStopService.Name = StringTable.GetString(1084313477);
        this.buttonStopService.Size = new System.Drawing.Size(96, 23);
        this.buttonStopService.TabIndex = 0;
        this.buttonStopService.Text = StringTable.GetString(1084313450);
        this.buttonStopService.UseVisualStyleBackColor = true;
        this.buttonStopService.Click += new System.EventHandler(this.Stop);
        // 
        // tabPageServer
        // 
        this.tabPageServer.Controls.Add(this.labelServerUri);
        this.tabPageServer.Controls.Add(this.txtServerUri);
        this.tabPageServer.Controls.Add(this.labelHttpPort);
        this.tabPageServer.Controls.Add(this.txtHttpPort);
        this.tabPageServer.Controls.Add(this.chckTcpEnabled);
        this.tabPageServer.Controls.Add(this.chckHttpEnabled);
        this.tabPageServer.Controls.Add(this.labelProjectRootDir);
        this.tabPageServer.Controls.Add(this.buttonBrowseProjectRootDir);
        this.tabPageServer.Controls.Add(this.txtProjectRootDir);
        this.tabPageServer.Controls.Add(this.labelTcpPort);
        this.tabPageServer.Controls.Add(this.txtTcpPort);
        this.tabPageServer.Location = new System.Drawing.Point(4, 22);
        this.tabPageServer.Name = StringTable.GetString(1084313437);
        this.tabPageServer.Padding = new System.Windows.Forms.Padding(3);
        // The server page is laid out right-to-left, and its text boxes and some labels switch
        // back to left-to-right one by one.
        this.tabPageServer.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.tabPageServer.Size = new System.Drawing.Size(472, 223);
        this.tabPageServer.TabIndex = 1;
        this.tabPageServer.Text = StringTable.GetString(1084313411);
        this.tabPageServer.UseVisualStyleBackColor = true;
        // 
        // labelServerUri
        // 
        this.labelServerUri.AutoSize = true;
        this.labelServerUri.Location = new System.Drawing.Point(60, 96);
        this.labelServerUri.Name = StringTable.GetString(1084313399);
        this.labelServerUri.Size = new System.Drawing.Size(60, 13);
        this.labelServerUri.TabIndex = 10;
        this.labelServerUri.Text = StringTable.GetString(1084313380);
        // 
        // txtServerUri
        // 
        this.txtServerUri.Location = new System.Drawing.Point(126, 93);
        // The server URI box accepts at most 10 characters, and its Leave handler refuses an empty
        // value.
        this.txtServerUri.MaxLength = 10;
        this.txtServerUri.Name = StringTable.GetString(1084313365);
        this.txtServerUri.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.txtServerUri.Size = new System.Drawing.Size(100, 20);
        this.txtServerUri.TabIndex = 9;
        // 
        // labelHttpPort
        // 
        this.labelHttpPort.AutoSize = true;
        this.labelHttpPort.Location = new System.Drawing.Point(159, 31);
        this.labelHttpPort.Name = StringTable.GetString(1084313351);
        this.labelHttpPort.Size = new System.Drawing.Size(58, 13);
        this.labelHttpPort.TabIndex = 8;
        this.labelHttpPort.Text = StringTable.GetString(1084313332);
        // 
        // txtHttpPort
        // 
        this.txtHttpPort.Location = new System.Drawing.Point(223, 28);
        // Five characters fit the largest port, 65535. Text such as 99999 still fits, and it is
        // rejected later by TryParse in txtHttpPort_Leave.
        this.txtHttpPort.MaxLength = 5;
        this.txtHttpPort.Name = StringTable.GetString(1084313316);
        this.txtHttpPort.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.txtHttpPort.Size = new System.Drawing.Size(68, 20);
        this.txtHttpPort.TabIndex = 7;
        // 
        // chckTcpEnabled
        // 
        this.chckTcpEnabled.AutoSize = true;
        this.chckTcpEnabled.Location = new System.Drawing.Point(54, 56);
        this.chckTcpEnabled.Name = StringTable.GetString(1084313301);
        this.chckTcpEnabled.Size = new System.Drawing.Size(83, 17);
        this.chckTcpEnabled.TabIndex = 6;
        this.chckTcpEnabled.Text = StringTable.GetString(1084313282);
        this.chckTcpEnabled.UseVisualStyleBackColor = true;
        // 
        // chckHttpEnabled
        // 
        this.chckHttpEnabled.AutoSize = true;
        this.chckHttpEnabled.Location = new System.Drawing.Point(46, 30);
        this.chckHttpEnabled.Name = StringTable.GetString(1084313267);
        this.chckHttpEnabled.Size = new System.Drawing.Size(91, 17);
        this.chckHttpEnabled.TabIndex = 5;
        this.chckHttpEnabled.Text = StringTable.GetString(1084313249);
        this.chckHttpEnabled.UseVisualStyleBackColor = true;
        // 
        // labelProjectRootDir
        // 
        this.labelProjectRootDir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.labelProjectRootDir.AutoSize = true;
        this.labelProjectRootDir.Location = new System.Drawing.Point(6, 174);
        this.labelProjectRootDir.Name = StringTable.GetString(1084313235);
        this.labelProjectRootDir.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.labelProjectRootDir.Size = new System.Drawing.Size(111, 13);
        this.labelProjectRootDir.TabIndex = 4;
        this.labelProjectRootDir.Text = StringTable.GetString(1084313216);
        this.labelProjectRootDir.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // buttonBrowseProjectRootDir
        // 
        this.buttonBrowseProjectRootDir.Location = new System.Drawing.Point(382, 169);
        this.buttonBrowseProjectRootDir.Name = StringTable.GetString(1084313197);
        this.buttonBrowseProjectRootDir.Size = new System.Drawing.Size(75, 23);
        this.buttonBrowseProjectRootDir.TabIndex = 3;
        this.buttonBrowseProjectRootDir.Text = StringTable.GetString(1084313181);
        this.buttonBrowseProjectRootDir.UseVisualStyleBackColor = true;
        this.buttonBrowseProjectRootDir.Click += new EventHandler(delegate(object sender, EventArgs e)
            {
                // The dialog result isn't checked. Any non-empty SelectedPath the dialog holds
                // after closing is copied into the box, which raises settings_Changed.
                this.folderBrowserDialogProjectRootDir.ShowDialog();
                if (!string.IsNullOrEmpty(this.folderBrowserDialogProjectRootDir.SelectedPath))
                {
                    this.txtProjectRootDir.Text = this.folderBrowserDialogProjectRootDir.SelectedPath;
                }
            });
        // 
        // txtProjectRootDir
        // 
        this.txtProjectRootDir.Location = new System.Drawing.Point(123, 171);
        // The folder box allows up to 1000 characters and does not wrap, so long paths scroll on
        // one line.
        this.txtProjectRootDir.MaxLength = 1000;
        this.txtProjectRootDir.Name = StringTable.GetString(1084313162);
        this.txtProjectRootDir.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.txtProjectRootDir.Size = new System.Drawing.Size(253, 20);
        this.txtProjectRootDir.TabIndex = 2;
        this.txtProjectRootDir.WordWrap = false;
        // 
        // labelTcpPort
        // 
        this.labelTcpPort.AutoSize = true;
        this.labelTcpPort.Location = new System.Drawing.Point(167, 57);
        this.labelTcpPort.Name = StringTable.GetString(1084313150);
        this.labelTcpPort.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.labelTcpPort.Size = new System.Drawing.Size(50, 13);
        this.labelTcpPort.TabIndex = 1;
        this.labelTcpPort.Text = StringTable.GetString(1084313131);
        this.labelTcpPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // txtTcpPort
        // 
        this.txtTcpPort.Location = new System.Drawing.Point(223, 54);
        // Same five-character limit as the HTTP port. Range checking is done by ushort.TryParse in
        // txtTcpPort_Leave.
        this.txtTcpPort.MaxLength = 5;
        this.txtTcpPort.Name = StringTable.GetString(1084313114);
        this.txtTcpPort.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.txtTcpPort.Size = new System.Drawing.Size(68, 20);
        this.txtTcpPort.TabIndex = 0;
        // 
        // tabPageAdministrator
        // 
        this.tabPageAdministrator.Controls.Add(this.labelPasswordNote);
        this.tabPageAdministrator.Controls.Add(this.labelAdminPasswordRetype);
        this.tabPageAdministrator.Controls.Add(this.txtAdminPasswordRetype);
        this.tabPageAdministrator.Controls.Add(this.txtAdminPassword);
        this.tabPageAdministrator.Controls.Add(this.labelAdminPassword);
        this.tabPageAdministrator.Location = new System.Drawing.Point(4, 22);
        this.tabPageAdministrator.Name = StringTable.GetString(1084313098);
        this.tabPageAdministrator.Size = new System.Drawing.Size(472, 223);
        this.tabPageAdministrator.TabIndex = 3;
        this.tabPageAdministrator.Text = StringTable.GetString(1084312057);
        this.tabPageAdministrator.UseVisualStyleBackColor = true;
        // 
        // labelPasswordNote
        // 
        this.labelPasswordNote.AutoSize = true;
        this.labelPasswordNote.Location = new System.Drawing.Point(21, 93);
        this.labelPasswordNote.Name = StringTable.GetString(1084312045);
        this.labelPasswordNote.Size = new System.Drawing.Size(212, 13);
        this.labelPasswordNote.TabIndex = 4;
        this.labelPasswordNote.Text = StringTable.GetString(1084312026);
        // 
        // labelAdminPasswordRetype
        // 
        this.labelAdminPasswordRetype.AutoSize = true;
        this.labelAdminPasswordRetype.Location = new System.Drawing.Point(3, 56);
        this.labelAdminPasswordRetype.Name = StringTable.GetString(1084311981);
        this.labelAdminPasswordRetype.Size = new System.Drawing.Size(93, 13);
        this.labelAdminPasswordRetype.TabIndex = 3;
        this.labelAdminPasswordRetype.Text = StringTable.GetString(1084311962);
        // 
        // txtAdminPasswordRetype
        // 
        this.txtAdminPasswordRetype.Location = new System.Drawing.Point(97, 53);
        this.txtAdminPasswordRetype.Name = StringTable.GetString(1084311937);
        // Both password boxes mask their input with '*'. Apply compares them with CompareTo, which
        // is culture-sensitive, before the first one is encrypted.
        this.txtAdminPasswordRetype.PasswordChar = '*';
        this.txtAdminPasswordRetype.Size = new System.Drawing.Size(118, 20);
        this.txtAdminPasswordRetype.TabIndex = 2;
        // 
        // txtAdminPassword
        // 
        this.txtAdminPassword.Location = new System.Drawing.Point(97, 27);
        this.txtAdminPassword.Name = StringTable.GetString(1084311923);
        this.txtAdminPassword.PasswordChar = '*';
        this.txtAdminPassword.Size = new System.Drawing.Size(118, 20);
        this.txtAdminPassword.TabIndex = 1;
        // 
        // labelAdminPassword
        // 
        this.labelAdminPassword.AutoSize = true;
        this.labelAdminPassword.Location = new System.Drawing.Point(40, 30);
        this.labelAdminPassword.Name = StringTable.GetString(1084311908);
        this.labelAdminPassword.Size = new System.Drawing.Size(56, 13);
        this.labelAdminPassword.TabIndex = 0;
        this.labelAdminPassword.Text = StringTable.GetString(1084311889);
        // 
        // buttonApply
        // 
        this.buttonApply.Location = new System.Drawing.Point(398, 279);
        this.buttonApply.Name = StringTable.GetString(1084311873);
        this.buttonApply.Size = new System.Drawing.Size(75, 23);
        this.buttonApply.TabIndex = 2;
        this.buttonApply.Text = StringTable.GetString(1084311871);
        this.buttonApply.UseVisualStyleBackColor = true;
        // Apply and Cancel sit below the tab control, outside every page, so they act on edits
        // from all three pages at once.
        this.buttonApply.Click += new System.EventHandler(this.Apply);
        // 
        // buttonCancel
        // 
        this.buttonCancel.Location = new System.Drawing.Point(317, 279);
        this.buttonCancel.Name = StringTable.GetString(1084311850);
        this.buttonCancel.Size = new System.Drawing.Size(75, 23);
        this.buttonCancel.TabIndex = 3;
        this.buttonCancel.Text = StringTable.GetString(1084311834);
        this.buttonCancel.UseVisualStyleBackColor = true;
        this.buttonCancel.Click += new System.EventHandler(this.Cancel);
        // 
        // MainForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        // This client size becomes fixed: Load copies the resulting window size into both
        // MinimumSize and MaximumSize.
        this.ClientSize = new System.Drawing.Size(504, 314);
        this.Controls.Add(this.buttonCancel);
        this.Controls.Add(this.buttonApply);
        this.Controls.Add(this.tabControlSettings);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringTable.GetString(1084311831))));
        this.Name = StringTable.GetString(1084311800);
        this.Load += new System.EventHandler(this.MainForm_Load);
        this.contextMenuStripTray.ResumeLayout(false);
        this.tabControlSettings.ResumeLayout(false);
        this.tabPageService.ResumeLayout(false);
        this.tabPageService.PerformLayout();
        this.tabPageServer.ResumeLayout(false);
        this.tabPageServer.PerformLayout();
        this.tabPageAdministrator.ResumeLayout(false);
        this.tabPageAdministrator.PerformLayout();
        this.ResumeLayout(false);
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
        // Exceptions thrown on the UI thread, for example from button handlers, are routed to
        // HandleException instead of ending the application with the default dialog.
        System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(delegate(object sr, System.Threading.ThreadExceptionEventArgs ex)
        {
            this.HandleException(ex.Exception);
            
        });
        // Exceptions from other threads reach HandleException through the app-domain event
        // instead.
        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(this.CurrentDomain_UnhandledException);
        this.MaximizeBox = false;
        // Setting minimum and maximum to the current size, together with MaximizeBox off, keeps
        // the window at one fixed size.
        this.MaximumSize = this.Size;
        this.MinimumSize = this.Size;
        // The server library and remoting client are created here, not in the constructor, so any
        // handler that uses them works only after Load has run.
        this.serverLib = new ServerLib();
        this.remotingClient = new RemotingClient();
        this.serverLib.LoadServerSettings();
        // Needs serverLib, because the service name comes from it. That is why the timer starts
        // only after ServerLib is built and its settings are loaded.
        this.StartRefreshServiceStatusTimer();
        // All three service buttons stay off until the first tick, about 200 ms later, reads the
        // real service state.
        this.DisableServiceControl();
        // These assignments raise TextChanged and CheckedChanged, and so settings_Changed, which
        // enables Apply and Cancel. The two lines after them turn both buttons off again.
        this.chckTcpEnabled.Checked = this.serverLib.ServerSettingsDataRow.TcpEnabled;
        this.txtTcpPort.Text = this.serverLib.ServerSettingsDataRow.TcpPort.ToString();
        this.chckHttpEnabled.Checked = this.serverLib.ServerSettingsDataRow.HttpEnabled;
        this.txtHttpPort.Text = this.serverLib.ServerSettingsDataRow.HttpPort.ToString();
        this.txtServerUri.Text = this.serverLib.ServerSettingsDataRow.ServerUri;
        this.txtProjectRootDir.Text = this.serverLib.ServerSettingsDataRow.ProjectRootDir;
        this.buttonApply.Enabled = false;
        this.buttonCancel.Enabled = false;
        // An empty saved project folder opens the server page and shows a notice, so the folder is
        // the first setting the user meets.
        if (this.serverLib.ServerSettingsDataRow.ProjectRootDir.Length == 0)
        {
            this.tabControlSettings.SelectedTab = this.tabPageServer;
            MessageBox.Show (StringTable.GetString(1084311774), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
    /// <summary>
    /// Can be called from a thread other than the UI thread. Invoke runs the close on the form's
    /// own thread and blocks the caller until Close returns.
    /// </summary>
    private void delegateMethod_FormClose(object sender, EventArgs e)
    {
        CloseHandler closeDelegate = new CloseHandler(delegate(object s, EventArgs args)
            {
                this.Close();
            });
        this.Invoke(closeDelegate, new object[] { sender, e });
    }
    #endregion
    #region Timers
    /// <summary>
    /// Uses the same timer as the status refresh. Interval 300000 ms is five minutes, and setting
    /// it also slows the status handler if both handlers are attached.
    /// </summary>
    private void StartRegistrationCheckTimer()
    {
        timerRefreshServiceStatus.Interval = 300000;
        timerRefreshServiceStatus.Tick += new EventHandler(CheckRegistration_Tick);
        timerRefreshServiceStatus.Enabled = true;
        timerRefreshServiceStatus.Start();
    }
    private void StartRefreshServiceStatusTimer()
    {
        // A new controller is bound to the machine name from the string table and to the service
        // name that the server library reports.
        this.serviceController = new ServiceController();
        this.serviceController.MachineName = StringTable.GetString(1084311684);
        this.serviceController.ServiceName = this.serverLib.WindowsServiceName;

        // Polls five times a second, so button states and the status label follow a service
        // transition within about 200 ms.
        this.timerRefreshServiceStatus.Interval = 200;
        this.timerRefreshServiceStatus.Tick += new EventHandler(timerRefreshServiceStatus_Tick);
        this.timerRefreshServiceStatus.Enabled = true;
        this.timerRefreshServiceStatus.Start();
    }
    private void CheckRegistration_Tick(object sender, EventArgs e)
    {
        StartupController.CheckRegistration(LaunchMode.Config);
    }
    private void timerRefreshServiceStatus_Tick(object sender, EventArgs e)
    {
        // Refresh drops the cached status, so the Status read below queries the service again
        // instead of reusing the previous tick's value.
        this.serviceController.Refresh();
        try
        {
            // The button states follow the service state: Start is offered for Paused and
            // Stopped, Stop and Restart for Paused and Running, and nothing while any transition
            // is pending.
            switch (this.serviceController.Status)
            {
                case ServiceControllerStatus.Paused:
                    this.buttonStartService.Enabled = true;
                    this.buttonStopService.Enabled = true;
                    this.buttonRestartService.Enabled = true;
                    break;
                case ServiceControllerStatus.Running:
                    this.buttonStartService.Enabled = false;
                    this.buttonStopService.Enabled = true;
                    this.buttonRestartService.Enabled = true;
                    break;
                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.StopPending:
                case ServiceControllerStatus.ContinuePending:
                case ServiceControllerStatus.PausePending:
                    this.buttonStartService.Enabled = false;
                    this.buttonStopService.Enabled = false;
                    this.buttonRestartService.Enabled = false;
                    break;
                case ServiceControllerStatus.Stopped:
                    this.buttonStartService.Enabled = true;
                    this.buttonStopService.Enabled = false;
                    this.buttonRestartService.Enabled = false;
                    break;
            }
            // Reached only when reading Status does not throw. The label then gets the text and
            // colour for the state used by the switch above.
            DisplayServiceStatus(this.serviceController.Status, this.labelServiceStatus);
        }
        catch (Exception)
        {
            // Reading Status throws when the service can't be queried, for example when it isn't
            // installed. The label then shows a red error text, and the buttons keep their
            // previous state.
            this.labelServiceStatus.Text = StringTable.GetString(1084311676);
            this.labelServiceStatus.ForeColor = Color.Red;
        }
    }
    #endregion

    #region ServiceControl
    /// <summary>
    /// Called before every start, stop or restart, so a second click can't be sent while the first
    /// one is still running. The next timer tick turns the buttons on again to match the new state.
    /// </summary>
    private void DisableServiceControl()
    {
        this.buttonStartService.Enabled = false;
        this.buttonStopService.Enabled = false;
        this.buttonRestartService.Enabled = false;
    }
    private void DisplayServiceStatus(ServiceControllerStatus status, Label statusLabel)
    {
        // Green marks running, starting and continuing, green-yellow marks paused and pausing, and
        // red marks stopped and stopping. Any other value leaves the label unchanged.
        switch (status)
        {
            case ServiceControllerStatus.ContinuePending:
                statusLabel.Text = StringTable.GetString(1084311617);
                statusLabel.ForeColor = Color.Green;
                break;
            case ServiceControllerStatus.Paused:
                statusLabel.Text = StringTable.GetString(1084311578);
                statusLabel.ForeColor = Color.GreenYellow;
                break;
            case ServiceControllerStatus.PausePending:
                statusLabel.Text = StringTable.GetString(1084311559);
                statusLabel.ForeColor = Color.GreenYellow;
                break;
            case ServiceControllerStatus.Running:
                statusLabel.Text = StringTable.GetString(1084312541);
                statusLabel.ForeColor = Color.Green;
                break;
            case ServiceControllerStatus.StartPending:
                statusLabel.Text = StringTable.GetString(1084312507);
                statusLabel.ForeColor = Color.Green;
                break;
            case ServiceControllerStatus.Stopped:
                statusLabel.Text = StringTable.GetString(1084312476);
                statusLabel.ForeColor = Color.Red;
                break;
            case ServiceControllerStatus.StopPending:
                statusLabel.Text = StringTable.GetString(1084312446);
                statusLabel.ForeColor = Color.Red;
                break;
        }
    }
    #endregion

    #region On Resize of Main Form
    private void MainForm_Resize(object sender, EventArgs e)
    {
        // A minimized window leaves the taskbar, so the tray icon is the way back. Maximized
        // matches neither branch and changes nothing.
        if (this.WindowState == FormWindowState.Minimized)
        {
            this.ShowInTaskbar = false;
        }
        else if (this.WindowState == FormWindowState.Normal)
        {
            this.ShowInTaskbar = true;
        }
    }
    #endregion
    #region TrayIcon OnClick event
    private void notifyIconMain_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        // Setting Normal raises Resize, which puts the window back in the taskbar.
        this.WindowState = FormWindowState.Normal;
    }
    #endregion
    #region Handling events
    /// <summary>
    /// The port boxes are checked when they lose focus, and again here, since Apply can be clicked
    /// with invalid text while the box still has focus; so is the retyped password, which Apply
    /// can meet unconfirmed.
    /// </summary>
    private void Apply(object sender, EventArgs e)
    {
        // A port box holding invalid text is reset here to its saved value, so the ushort.Parse
        // calls below always get a number from 0 to 65535.
        this.txtTcpPort_Leave(sender, e);
        this.txtHttpPort_Leave(sender, e);
        // A mismatch clears both boxes and the method continues. The empty first box then fails
        // the length check below, so the stored password is kept and the other settings are still
        // saved.
        if (this.txtAdminPasswordRetype.Text.CompareTo(this.txtAdminPassword.Text) != 0)
        {
            MessageBox.Show(StringTable.GetString(1084310881));
            this.txtAdminPassword.Text = string.Empty;
            this.txtAdminPasswordRetype.Text = string.Empty;
        }
        // Every value is written into the same row that Cancel and the Leave handlers read from,
        // so after this point the row, not the controls, holds the current settings.
        this.serverLib.ServerSettingsDataRow.TcpEnabled = this.chckTcpEnabled.Checked;
        this.serverLib.ServerSettingsDataRow.TcpPort = ushort.Parse(this.txtTcpPort.Text);
        this.serverLib.ServerSettingsDataRow.HttpEnabled = this.chckHttpEnabled.Checked;
        this.serverLib.ServerSettingsDataRow.HttpPort = ushort.Parse(this.txtHttpPort.Text);
        this.serverLib.ServerSettingsDataRow.ServerUri = this.txtServerUri.Text;
        this.serverLib.ServerSettingsDataRow.ProjectRootDir = this.txtProjectRootDir.Text;
        // Only a non-empty password replaces the stored one, and only in encrypted form. The boxes
        // are cleared right away, so the plain text does not stay in the form.
        if (this.txtAdminPassword.Text.Length > 0)
        {
            this.serverLib.ServerSettingsDataRow.AdminPassword = Credentials.Encrypt(this.txtAdminPassword.Text);
            this.txtAdminPassword.Text = string.Empty;
            this.txtAdminPasswordRetype.Text = string.Empty;
        }
        // The folder warning runs after saving, so a path that WarnAboutProjectRootDir rewrites to
        // its full form is shown in the box but not in the saved settings until the next Apply.
        this.serverLib.ServerSettingsDataSet.SaveServerSettings();
        this.WarnAboutProjectRootDir();
        MessageBox.Show (StringTable.GetString(1084312415), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        // Clearing the password boxes above raised settings_Changed, so both buttons are turned
        // off only at the very end.
        this.buttonApply.Enabled = false;
        this.buttonCancel.Enabled = false;
    }
    private void Cancel(object sender, EventArgs e)
    {
        // Restores every control from the saved row, but not the password boxes, which are never
        // loaded from settings. The assignments raise settings_Changed, so the buttons are
        // disabled last.
        this.chckTcpEnabled.Checked = this.serverLib.ServerSettingsDataRow.TcpEnabled;
        this.txtTcpPort.Text = this.serverLib.ServerSettingsDataRow.TcpPort.ToString();
        this.chckHttpEnabled.Checked = this.serverLib.ServerSettingsDataRow.HttpEnabled;
        this.txtHttpPort.Text = this.serverLib.ServerSettingsDataRow.HttpPort.ToString();
        this.txtServerUri.Text = this.serverLib.ServerSettingsDataRow.ServerUri;
        this.txtProjectRootDir.Text = this.serverLib.ServerSettingsDataRow.ProjectRootDir;
        this.buttonApply.Enabled = false;
        this.buttonCancel.Enabled = false;
    }
    private void Start(object sender, EventArgs e)
    {
        this.DisableServiceControl();
        try
        {
            bool completed = false;
            // Makes up to five attempts, each one a Start and then a wait of up to 2 seconds for
            // Running. A start that is refused or times out just moves on to the next attempt.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    this.serviceController.Start();
                    this.serviceController.WaitForStatus (ServiceControllerStatus.Running, TimeSpan.FromSeconds (2));
                    completed = true;
                    break;
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    continue;
                }
            }
            // After five failed attempts, about 10 seconds of waiting, the method waits once more
            // for up to 2 seconds. Only a timeout in that last wait shows the warning.
            if (!completed)
            {
                this.serviceController.WaitForStatus (ServiceControllerStatus.Running, TimeSpan.FromSeconds (2));
            }
        }
        catch (System.ServiceProcess.TimeoutException)
        {
            MessageBox.Show (StringTable.GetString(1084312334), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
    private void Stop(object sender, EventArgs e)
    {
        this.DisableServiceControl();
        try
        {
            bool completed = false;
            // Same retry pattern as Start: up to five Stop calls, each followed by a wait of up to
            // 2 seconds for Stopped.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    this.serviceController.Stop();
                    this.serviceController.WaitForStatus (ServiceControllerStatus.Stopped, TimeSpan.FromSeconds (2));
                    completed = true;
                    break;
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    continue;
                }
            }
            // A last 2-second wait for Stopped. Its timeout is the only one that reaches the
            // warning below.
            if (!completed)
            {
                this.serviceController.WaitForStatus (ServiceControllerStatus.Stopped, TimeSpan.FromSeconds (2));
            }
        }
        catch (System.ServiceProcess.TimeoutException)
        {
            MessageBox.Show (StringTable.GetString(1084312287), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
    private void Restart(object sender, EventArgs e)
    {
        this.DisableServiceControl();
        try
        {
            bool completed = false;
            // Each attempt stops the service, waits up to 2 seconds for Stopped and then starts
            // it. Reaching Running is not awaited, so the timer shows the start as it happens.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    this.serviceController.Stop();
                    this.serviceController.WaitForStatus (ServiceControllerStatus.Stopped, TimeSpan.FromSeconds (2));
                    this.serviceController.Start();
                    completed = true;
                    break;
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    continue;
                }
            }
            // After five failed attempts, the method makes one more stop wait and start. Unlike
            // Start and Stop, both a refused operation and a timeout here end in a warning
            // message.
            if (!completed)
            {
                this.serviceController.WaitForStatus (ServiceControllerStatus.Stopped, TimeSpan.FromSeconds (2));
                this.serviceController.Start();
            }
        }
        catch (InvalidOperationException)
        {
            MessageBox.Show (StringTable.GetString(1084312239), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        catch (System.ServiceProcess.TimeoutException)
        {
            MessageBox.Show (StringTable.GetString(1084312197), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
    private void RestartApplication(object sender, EventArgs e)
    {
        // Closes the application and starts a new instance with the same command line.
        System.Windows.Forms.Application.Restart();
    }
    /// <summary>
    /// Connected to every editable control, and also runs on programmatic changes. This is why Load
    /// and Cancel switch the buttons off after filling the controls.
    /// </summary>
    private void settings_Changed(object sender, EventArgs e)
    {
        this.buttonApply.Enabled = true;
        this.buttonCancel.Enabled = true;
    }
    private void txtTcpPort_Leave(object sender, EventArgs e)
    {
        ushort checkPort;
        // Only the parse result counts, and the parsed value is thrown away. Empty text, letters
        // or 70000 all fail, and the message shows the allowed range, 0 to 65535.
        if (!ushort.TryParse (this.txtTcpPort.Text, out checkPort))
        {
            MessageBox.Show (string.Format (StringTable.GetString(1084312136), ushort.MinValue, ushort.MaxValue));
            // Resets to the last saved port, not the last valid text that was typed, so an unsaved
            // valid edit is lost together with the invalid one.
            this.txtTcpPort.Text = this.serverLib.ServerSettingsDataRow.TcpPort.ToString();
        }
    }
    private void txtHttpPort_Leave(object sender, EventArgs e)
    {
        ushort checkPort;
        // Same check as the TCP port: any text that isn't a whole number from 0 to 65535 is
        // replaced with the saved HTTP port.
        if (!ushort.TryParse (this.txtHttpPort.Text, out checkPort))
        {
            MessageBox.Show (string.Format (StringTable.GetString(1084312136), ushort.MinValue, ushort.MaxValue));
            this.txtHttpPort.Text = this.serverLib.ServerSettingsDataRow.HttpPort.ToString();
        }
    }
    private void WarnAboutProjectRootDir()
    {
        // Because of short-circuit evaluation, the question appears only for an absolute path that
        // doesn't exist. A relative path such as "projects" never prompts, and neither does an
        // existing folder.
        if (!Directory.Exists (this.txtProjectRootDir.Text) && Path.IsPathRooted (this.txtProjectRootDir.Text) &&
            MessageBox.Show(string.Format(StringTable.GetString(1084311038), Path.GetFullPath(this.txtProjectRootDir.Text)), StringTable.GetString(1084310938), 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            try
            {
                // Creates the whole path, including any missing parent folders. On success the box
                // shows the full form of the path, which raises settings_Changed.
                Directory.CreateDirectory(this.txtProjectRootDir.Text);
                this.txtProjectRootDir.Text = Path.GetFullPath(this.txtProjectRootDir.Text);
            }
            catch (Exception)
            {
                // Any failure to create the folder, such as a bad path or missing rights, shows
                // one general warning and leaves the box text as it was.
                MessageBox.Show (StringTable.GetString(1084310922), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed as object, and the as-cast gives null when it isn't an
        // Exception. HandleException then receives null.
        this.HandleException(e.ExceptionObject as Exception);
    }
    #endregion
}
