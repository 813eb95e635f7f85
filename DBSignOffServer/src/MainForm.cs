/*
 * Runs a Windows Forms control panel in one of two launch modes. In Server mode it hosts the
 * remoting server in-process through ServerLib, keeps only the application tab, and re-checks
 * registration every five minutes. In Config mode it polls a Windows service through a
 * ServiceController every 200 ms, and the status drives the start, stop and restart buttons and a
 * coloured status label. In both modes, Load copies the server settings row into the server
 * fields, Leave handlers put bad entries back to the stored values, and Save writes the fields
 * back into the row and persists the data set. While the window is minimized, the tray icon is the
 * only way back to it.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.ServiceProcess;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using ObdeTra.DBSignOff.ServerLibrary;
using ObdeTra.DBSignOff.RemotingLibrary;
using static ObdeTra.DBSignOff.RemotingLibrary.ConnectionSettings;
using ObdeTra.DBSignOff.Utilities;

public sealed partial class MainForm : Form
{
	/// <summary>
	/// Signature that Control.Invoke needs to marshal CloseFromEvents onto the UI thread with its
	/// sender and event arguments.
	/// </summary>
	private delegate void CloseHandler(object sender, EventArgs e);

	/// <summary>
	/// Created on Load. It owns the settings row that every field handler reads and Save writes,
	/// and in Server mode it also owns the hosted remoting server.
	/// </summary>
	private ServerLib serverLib;
	private LaunchMode launchMode;
	/// <summary>
	/// Used only by BroadcastButton_Click, which opens and closes its connection on each click.
	/// </summary>
	private RemotingClient remotingClient;
	/// <summary>
	/// Assigned only in Config mode by StartUpdatingServiceStatus. The start, stop and restart
	/// handlers use it, so they depend on that mode having run.
	/// </summary>
	private ServiceController serviceController;

	/// <summary>
	/// Owns the tray icon, the context menu and the timer, so disposing it in Dispose releases all
	/// three.
	/// </summary>
	private System.ComponentModel.IContainer components;
	private NotifyIcon notify_icon;
	private ContextMenuStrip context_menu;
	private ToolStripMenuItem show_menu_item;
    private TabControl tab_control;
    private TabPage service_tab;
    private TabPage server_tab;
    private TabPage security_tab;
    private Button stop_btn;
    private Label tcp_port_lbl;
    private TextBox tcp_port_txt_box;
    private TextBox location_txt_box;
    private FolderBrowserDialog folder_browser_dlg;
    private Button browse_btn;
    private Label path_lbl;
    private Button save_btn;
    private Button restart_btn;
    private CheckBox http_enabled_chk;
    private Label http_port_lbl;
    private TextBox http_port_txt_box;
    private CheckBox tcp_enabled_chk;
    private Label uri_lbl;
    private TextBox uri_txt_box;
    private TextBox password_txt_box;
    private Label password_lbl;
    private TextBox confirm_password_txt_box;
    private Button broadcast_btn;
    private Label confirm_password_lbl;
    private TabPage application_tab;
    private Button start_btn;
    /// <summary>
    /// One timer serves both modes. Only one of StartCheckingRegistration or
    /// StartUpdatingServiceStatus runs per launch, so its interval and Tick handler are never
    /// mixed.
    /// </summary>
    private System.Windows.Forms.Timer timer;
    private TextBox broadcast_txt_box;
    private Label broadcast_lbl;
    private Label status_caption_lbl;
    private Label remoting_status;
    private Button restart_app_btn;
    private Button close_app_btn;
    private Label app_broadcast_lbl;
    private TextBox app_broadcast_txt_box;
    private Button app_broadcast_btn;

    /// <summary>
    /// The Load handler registered here runs only after the constructor returns. By then launchMode
    /// has been assigned further down, so the mode branch inside Load sees the value passed in.
    /// </summary>
    public MainForm(LaunchMode mode)
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();

		Load += new EventHandler((object sender, EventArgs args) =>
        {
            // These process-wide handlers are added on every Load. Both send the exception to
            // HandleException, which closes the form.
            Application.ThreadException += new ThreadExceptionEventHandler((object threadSender, ThreadExceptionEventArgs threadArgs) =>
            {
                HandleException(threadArgs.Exception);
            });
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((object domainSender, UnhandledExceptionEventArgs domainArgs)
                => {
                    // ExceptionObject can hold a non-Exception object, and the "as" cast turns
                    // that into null before it is passed on.
                    HandleException(domainArgs.ExceptionObject as Exception);
                });

            MaximizeBox = false;
            // Setting both limits to the current size, with maximize disabled, pins the window at
            // its designed size.
            MaximumSize = Size;
            MinimumSize = Size;

            serverLib = new ServerLib();
            remotingClient = new RemotingClient();

            // The settings must be loaded before the mode branch and before the field assignments
            // at the end of this handler, because both read ServerSettingsDataRow.
            serverLib.LoadServerSettings();

            // In Server mode this process hosts the remoting server itself, so only the
            // application tab and no Save button are left. The settings fields are still filled
            // below even though their tabs are removed.
            if (launchMode == LaunchMode.Server)
            {
                // The remoting server is loaded before its listeners are registered and before
                // ShutdownReady is subscribed to.
                serverLib.LoadRemotingServer();

                serverLib.RegisterServerListeners();

                // ShutdownReady lets the hosted server ask the panel to close. Its handler
                // marshals that request onto the UI thread.
                serverLib.ShutdownReady += new EventHandler(ServerLib_ShutdownReady);

                // Mono leaves hidden the page it selects when the selected page is removed, so the
                // page that stays is selected first.
                tab_control.SelectedTab = application_tab;
                tab_control.TabPages.Remove(this.service_tab);

                // Starts the five-minute registration timer. The Service-tab controls in this mode
                // are removed with their tab and never polled.
                StartCheckingRegistration();

                tab_control.TabPages.Remove(security_tab);
                tab_control.TabPages.Remove(server_tab);
                tab_control.TabPages.Remove(service_tab);

                save_btn.Visible = false;
            }
            else if (launchMode == LaunchMode.Config)
            {
                // In Config mode the buttons start disabled, and the first 200 ms tick enables
                // them according to the service status.
                StartUpdatingServiceStatus();

                DisableButtons();

                // Config mode manages the service from outside, so the in-process application
                // controls are removed.
                tab_control.TabPages.Remove(application_tab);
            }

            // Ports are stored as numbers and shown as text. The Leave handlers later restore
            // these same stored values when an entry fails to parse.
            tcp_enabled_chk.Checked = serverLib.ServerSettingsDataRow.TcpEnabled;
            tcp_port_txt_box.Text = serverLib.ServerSettingsDataRow.TcpPort.ToString();

            http_enabled_chk.Checked = serverLib.ServerSettingsDataRow.HttpEnabled;
            http_port_txt_box.Text = serverLib.ServerSettingsDataRow.HttpPort.ToString();

            uri_txt_box.Text = serverLib.ServerSettingsDataRow.ServerUri;
            location_txt_box.Text = serverLib.ServerSettingsDataRow.ProjectRootDir;
        });

        this.Resize += new EventHandler((object sender, EventArgs args) =>
        {
            // Minimizing removes the taskbar button, so the window comes back only through the
            // tray icon or its Show item, which sets Normal and puts the button back.
            if (this.WindowState == FormWindowState.Minimized)
            { this.ShowInTaskbar = false; return; }
            if (this.WindowState == FormWindowState.Normal)
            { this.ShowInTaskbar = true; }
        });

        launchMode = mode;
        // The mode name is appended to the title, and the tray tooltip copies the title, so both
        // show which mode is running.
        this.Text = ResourceText.TITLE + launchMode.ToString();

        notify_icon.Text = this.Text;

        tcp_port_txt_box.Leave += new EventHandler(TcpLostFocus);
        // ushort.TryParse accepts 0 to 65535 only. "70000", "-1", "abc" and an empty box all fail,
        // show the range message, and put back the stored HTTP port.
        http_port_txt_box.Leave += new EventHandler((object sender, EventArgs args) =>
        {
            ushort port;

            if (!ushort.TryParse(this.http_port_txt_box.Text, out port))
            {
                MessageBox.Show(string.Format(ResourceText.PORT_MESSAGE, ushort.MinValue, ushort.MaxValue));
                this.http_port_txt_box.Text = this.serverLib.ServerSettingsDataRow.HttpPort.ToString();
            }

        });

        uri_txt_box.Leave += new EventHandler((object sender, EventArgs args) =>
        {
            // An empty URI is refused and replaced with the stored one. Any non-empty text is
            // accepted here.
            if (this.uri_txt_box.Text.Length == 0)
            {
                MessageBox.Show(ResourceText.URI_MESSAGE);
                this.uri_txt_box.Text = this.serverLib.ServerSettingsDataRow.ServerUri;
            }
        });

        location_txt_box.Leave += new EventHandler((object sender, EventArgs args) =>
        {
            CheckWorkingPath();
        });

        password_txt_box.Leave += new EventHandler((object sender, EventArgs args) =>
        {
        });

        confirm_password_txt_box.Leave += new EventHandler(PasswordConfirmLostFocus);

        // The window and the tray icon get the same icon, chosen by mode, which overrides the
        // designer icon.
        if (mode == LaunchMode.Config)
        {
            Icon = IconResources.SERVER_ICON;
            this.notify_icon.Icon = IconResources.SERVER_ICON;
        }
        else
        {
            Icon = IconResources.WORK_ICON;
            this.notify_icon.Icon = IconResources.WORK_ICON;
        }
    }

    /// <summary>
    /// Raised by the hosted server, possibly off the UI thread. Invoke runs CloseFromEvents on the
    /// UI thread and blocks the caller until it returns.
    /// </summary>
    void ServerLib_ShutdownReady(object sender, EventArgs e)
	{
        this.Invoke(new CloseHandler(CloseFromEvents), new object[] { sender, e });
	}

    /// <summary>
    /// Every 300000 ms (five minutes), asks StartupController to check registration for the current
    /// mode.
    /// </summary>
    void StartCheckingRegistration()
    {
        timer.Interval = 300000;
        timer.Tick += new EventHandler((object sender, EventArgs args) =>
        {
            StartupController.CheckRegistration(launchMode);
        });
        timer.Enabled = true;
        timer.Start();
    }

	/// <summary>
	/// MachineName "." selects the local machine. The service name comes from ServerLib, so it is
	/// set after serverLib is created on Load.
	/// </summary>
	void StartUpdatingServiceStatus()
	{
		serviceController = new ServiceController();

		serviceController.MachineName = ".";
        serviceController.ServiceName = this.serverLib.WindowsServiceName;

		timer.Interval = 200;
		timer.Tick += new EventHandler((object sender, EventArgs args) =>
        {
            // Refresh drops the cached status, so each tick reads the live state before the
            // switch.
            serviceController.Refresh();

            try
            {
                // Running allows only stop and restart, Stopped allows only start, and Paused
                // allows all three. Any pending state disables all three until the transition
                // finishes.
                switch (serviceController.Status)
                {
                    case ServiceControllerStatus.Paused:
                        start_btn.Enabled = true;
                        stop_btn.Enabled = true;
                        restart_btn.Enabled = true;
                        break;

                    case ServiceControllerStatus.Running:
                        start_btn.Enabled = false;
                        stop_btn.Enabled = true;
                        restart_btn.Enabled = true;
                        break;

                    case ServiceControllerStatus.StartPending:
                    case ServiceControllerStatus.StopPending:
                    case ServiceControllerStatus.ContinuePending:
                    case ServiceControllerStatus.PausePending:
                        start_btn.Enabled = false;
                        stop_btn.Enabled = false;
                        restart_btn.Enabled = false;
                        break;

                    case ServiceControllerStatus.Stopped:
                        start_btn.Enabled = true;
                        stop_btn.Enabled = false;
                        restart_btn.Enabled = false;
                        break;
                }

                UpdateServiceStatusLabel(serviceController.Status, remoting_status);
            }
            catch (Exception)
            {
                // Reading Status fails when the named service cannot be opened. In that case the
                // label shows the uninstalled text in red, and the buttons keep whatever state
                // they already had.
                remoting_status.Text = ResourceText.UNINSTALLED_MESSAGE;
                remoting_status.ForeColor = System.Drawing.Color.Red;
            }
        });

		timer.Enabled = true;
		timer.Start();
    }

    /// <summary>
    /// Called before each service command and at Config start-up. The next timer tick enables the
    /// buttons again from the real status.
    /// </summary>
    void DisableButtons()
    {
        start_btn.Enabled = false;
        stop_btn.Enabled = false;
        restart_btn.Enabled = false;
    }

    /// <summary>
    /// Green covers Running, StartPending and ContinuePending, green-yellow covers Paused and
    /// PausePending, and red covers Stopped and StopPending. Any other value leaves the label
    /// unchanged.
    /// </summary>
    void UpdateServiceStatusLabel(ServiceControllerStatus status, Label target)
    {
        switch (status)
        {
            case ServiceControllerStatus.ContinuePending:
                target.Text = ResourceText.TITLE_STATUS_CONTINUE_PENDING_LABEL;
                target.ForeColor = System.Drawing.Color.Green;
                break;

            case ServiceControllerStatus.Paused:
                target.Text = ResourceText.TITLE_STATUS_PAUSED_LABEL;
                target.ForeColor = System.Drawing.Color.GreenYellow;
                break;

            case ServiceControllerStatus.PausePending:
                target.Text = ResourceText.TITLE_STATUS_PAUSE_PENDING_LABEL;
                target.ForeColor = System.Drawing.Color.GreenYellow;
                break;

            case ServiceControllerStatus.Running:
                target.Text = ResourceText.TITLE_STATUS_RUNNING_LABEL;
                target.ForeColor = System.Drawing.Color.Green;
                break;

            case ServiceControllerStatus.StartPending:
                target.Text = ResourceText.TITLE_STATUS_START_PENDING_LABEL;
                target.ForeColor = System.Drawing.Color.Green;
                break;

            case ServiceControllerStatus.Stopped:
                target.Text = ResourceText.TITLE_STATUS_STOPPED_LABEL;
                target.ForeColor = System.Drawing.Color.Red;
                break;

            case ServiceControllerStatus.StopPending:
                target.Text = ResourceText.TITLE_STATUS_STOP_PENDING_LABEL;
                target.ForeColor = System.Drawing.Color.Red;
                break;
        }
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams cp;
            // The extra class style is applied only in Server mode. Config mode uses the
            // default window class style unchanged.
            if (launchMode == LaunchMode.Server)
            {
                cp = base.CreateParams;
                // ORs one extra bit into the class style inherited from the base parameters.
                cp.ClassStyle = cp.ClassStyle | 0x200;
                return cp;
            }

            return base.CreateParams;
        }
    }

    /// <summary>
    /// Restores the window from the tray. The Resize handler then shows the taskbar button again.
    /// </summary>
    void NotifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
	{
        WindowState = FormWindowState.Normal;
	}

    void SaveButton_Click(object sender, System.EventArgs e)
	{
        // Saved by its mnemonic, the focus stays in the box being edited: moving it here runs
        // that box's checks (Leave) as a click does, and the password's confirmation is checked.
        save_btn.Select();
        PasswordConfirmLostFocus(sender, e);

        serverLib.ServerSettingsDataRow.TcpEnabled = tcp_enabled_chk.Checked;
        // ushort.Parse depends on the Leave handlers having already replaced any unparsable port
        // text with the stored value.
        serverLib.ServerSettingsDataRow.TcpPort = ushort.Parse(tcp_port_txt_box.Text);

        serverLib.ServerSettingsDataRow.HttpEnabled = http_enabled_chk.Checked;
        serverLib.ServerSettingsDataRow.HttpPort = ushort.Parse(http_port_txt_box.Text);
        serverLib.ServerSettingsDataRow.ServerUri = uri_txt_box.Text;

        serverLib.ServerSettingsDataRow.ProjectRootDir = location_txt_box.Text;

        // A blank password box leaves the stored admin password unchanged. If the confirmation
        // check above has just cleared both boxes, the password is not changed either.
        if (password_txt_box.Text.Length > 0)
        {
            serverLib.ServerSettingsDataRow.AdminPassword = Credentials.Encrypt(password_txt_box.Text);
            password_txt_box.Text = string.Empty;
            confirm_password_txt_box.Text = string.Empty;
        }

        serverLib.ServerSettingsDataSet.SaveServerSettings();

        // Runs after saving, so if it creates the directory and expands the box to a full path,
        // the expanded text is not yet in the saved row.
        CheckWorkingPath();
    }
	
	/// <summary>
	/// Each of up to five attempts starts the service and waits two seconds for Running, skipping
	/// failures such as a start issued while the service is still pending. If none succeeds, one
	/// last two-second wait either returns or shows the start error. The worst case blocks the UI
	/// thread for about 12 seconds.
	/// </summary>
	void StartButton_Click(object sender, System.EventArgs e)
	{
		DisableButtons();

		try
        {
            bool complete = false;

			for (int i = 0; i < 5; ++i)
            {
				try
                {
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(2));
                    complete = true;
                    break;
				}
                catch (System.InvalidOperationException) { }
				catch (System.ServiceProcess.TimeoutException) { }
            }

            if(!complete)
                serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(2));
		}
        catch (System.ServiceProcess.TimeoutException)
        {
            MessageBox.Show(ResourceText.ERROR_STRING_STARTING, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	}
	
	/// <summary>
	/// Works like StartButton_Click with Stop and the Stopped state: up to five attempts of two
	/// seconds each, then a final wait whose timeout shows the stop error.
	/// </summary>
	void StopButton_Click(object sender, System.EventArgs e)
	{
		DisableButtons();

		try
        {
            bool complete = false;

            for (int i = 0; i < 5; ++i)
            {
                try
                {
                    this.serviceController.Stop();
                    this.serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(2));
                    complete = true;
                    break;
                }
				catch (System.InvalidOperationException) { }
				catch (System.ServiceProcess.TimeoutException) { }
            }

            if (!complete)
                this.serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(2));
		}
        catch (System.ServiceProcess.TimeoutException)
        {
            MessageBox.Show(ResourceText.ERROR_STRING_STOPPING, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	}

	/// <summary>
	/// Each attempt stops the service, waits two seconds for Stopped, and then starts it without
	/// waiting for Running. The timer shows when it is running. The fallback after five failed
	/// attempts can raise either exception, and both lead to the restart error.
	/// </summary>
	void RestartButton_Click(object sender, System.EventArgs e)
	{
		DisableButtons();

		try
        {
            bool complete = false;

            for (int i = 0; i < 5; ++i)
            {
                try
                {
                    this.serviceController.Stop();
                    this.serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(2));
                    this.serviceController.Start();
                    complete = true;
                    break;
                }
                catch (System.InvalidOperationException) { }
                catch (System.ServiceProcess.TimeoutException) { }
            }

            if (!complete)
            {
                this.serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(2));
                this.serviceController.Start();
            }

		}
		catch(System.InvalidOperationException)
		{
			MessageBox.Show(ResourceText.ERROR_STRING_RESTARTING, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
        catch (System.ServiceProcess.TimeoutException)
        {
            MessageBox.Show(ResourceText.ERROR_STRING_RESTARTING, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	}
	
	/// <summary>
	/// Shared by the Close Application button and the marshalled ShutdownReady event.
	/// </summary>
	void CloseFromEvents(object sender, System.EventArgs e)
	{
        this.Close();
	}

    /// <summary>
    /// Only an OK result changes the box. The path is not checked here, only on Leave and after
    /// Save.
    /// </summary>
    void BrowseButton_Click(object sender, System.EventArgs e)
	{
		if (folder_browser_dlg.ShowDialog() == DialogResult.OK)
            location_txt_box.Text = folder_browser_dlg.SelectedPath;
    }

    /// <summary>
    /// Same range check as the HTTP box. For example, "65536" fails and the stored TCP port is put
    /// back.
    /// </summary>
    void TcpLostFocus(object sender, System.EventArgs e)
    {
        ushort port;

        if (!ushort.TryParse(tcp_port_txt_box.Text, out port))
        {
            MessageBox.Show(string.Format(ResourceText.PORT_MESSAGE, ushort.MinValue, ushort.MaxValue));
            tcp_port_txt_box.Text = serverLib.ServerSettingsDataRow.TcpPort.ToString();
        }
    }

    /// <summary>
    /// For example, a missing "D:\ws" triggers the prompt, and Yes creates it and puts its full
    /// path in the box. A relative "ws" is left as typed.
    /// </summary>
    void CheckWorkingPath()
    {
        // The checks short-circuit: the Yes/No prompt appears only when the path does not exist
        // and is rooted. Relative or empty paths are left alone without any prompt. A path that
        // the checks cannot read is reported as one that cannot be created.
        try
        {
            if ( !Directory.Exists(location_txt_box.Text) && 
                Path.IsPathRooted(location_txt_box.Text) &&
                MessageBox.Show(string.Format(ResourceText.WORKING_DIRECTORY_MESSAGE, Path.GetFullPath(location_txt_box.Text)), ResourceText.WORKING_DIRECTORY_HEADER,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Directory.CreateDirectory(location_txt_box.Text);
                location_txt_box.Text = Path.GetFullPath(location_txt_box.Text);
            }
        }
        catch (Exception)
        {
            MessageBox.Show(ResourceText.WORKING_DIRECTORY_ERROR_MESSAGE, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// Both boxes are cleared on any difference, including an empty confirmation under a typed
    /// password. Two empty boxes count as a match.
    /// </summary>
    void PasswordConfirmLostFocus(object sender, System.EventArgs e)
    {
        if (confirm_password_txt_box.Text.CompareTo(password_txt_box.Text) != 0)
        {
            MessageBox.Show(ResourceText.PASSWORD_MISMATCH_MESSAGE);
            password_txt_box.Text = string.Empty;
            confirm_password_txt_box.Text = string.Empty;
        }
    }

    /// <summary>
    /// Each click registers a new IPC client channel whose name is made unique with the current
    /// tick count and a new GUID. It sends the text once and closes the connection, so no channel
    /// stays open between clicks.
    /// </summary>
    private void BroadcastButton_Click(object sender, EventArgs e)
    {
        remotingClient.CloseConnection();
        remotingClient.RegisterClientChannel(serverLib.IpcPortName, serverLib.IpcPortName + "-" + ResourceText.SERVER_LIB_NAME + "-" + DateTime.Now.Ticks.ToString() + Guid.NewGuid(),
            Protocol.Ipc, 0, string.Empty, this.serverLib.ServerSettingsDataRow.ServerUri,
            true, ResourceText.SERVER_ADMIN_USER, ResourceText.SERVER_ADMIN_USER);
        remotingClient.RemoteDataProxy.SendBroadcastedMessage(broadcast_txt_box.Text);
        remotingClient.CloseConnection();
    }
    
    /// <summary>
    /// The Enterprise Library policy named by ERROR_STRING_UNHANDLED_EXCEPTION handles the
    /// exception. Whatever the policy returns, the form is then closed.
    /// </summary>
    void HandleException(Exception e)
    {
        bool rethrow = false;

        try
        {
            rethrow = ExceptionPolicy.HandleException(e, ResourceText.ERROR_STRING_UNHANDLED_EXCEPTION);
        }
        catch (Exception) { if (rethrow) throw; }

        Close();
    }

	/// <summary>
	/// Disposing the container also disposes the tray icon, so the icon is removed from the
	/// notification area when the form goes away.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
            if (components != null)
            {
                components.Dispose();
            }
		}
		base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// In the designer layout, all broadcast controls start hidden. The application tab's broadcast
    /// sends straight through the hosted server's proxy instead of an IPC client. The URI box is
    /// limited to 10 characters and each port box to 5.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        this.notify_icon = new System.Windows.Forms.NotifyIcon(this.components);
        this.context_menu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.show_menu_item = new System.Windows.Forms.ToolStripMenuItem();
        this.tab_control = new System.Windows.Forms.TabControl();
        this.service_tab = new System.Windows.Forms.TabPage();
        this.remoting_status = new System.Windows.Forms.Label();
        this.status_caption_lbl = new System.Windows.Forms.Label();
        this.broadcast_lbl = new System.Windows.Forms.Label();
        this.broadcast_txt_box = new System.Windows.Forms.TextBox();
        this.broadcast_btn = new System.Windows.Forms.Button();
        this.start_btn = new System.Windows.Forms.Button();
        this.restart_btn = new System.Windows.Forms.Button();
        this.stop_btn = new System.Windows.Forms.Button();
        this.application_tab = new System.Windows.Forms.TabPage();
        this.app_broadcast_lbl = new System.Windows.Forms.Label();
        this.app_broadcast_txt_box = new System.Windows.Forms.TextBox();
        this.app_broadcast_btn = new System.Windows.Forms.Button();
        this.restart_app_btn = new System.Windows.Forms.Button();
        this.close_app_btn = new System.Windows.Forms.Button();
        this.server_tab = new System.Windows.Forms.TabPage();
        this.uri_lbl = new System.Windows.Forms.Label();
        this.uri_txt_box = new System.Windows.Forms.TextBox();
        this.http_port_lbl = new System.Windows.Forms.Label();
        this.http_port_txt_box = new System.Windows.Forms.TextBox();
        this.http_enabled_chk = new System.Windows.Forms.CheckBox();
        this.tcp_enabled_chk = new System.Windows.Forms.CheckBox();
        this.path_lbl = new System.Windows.Forms.Label();
        this.browse_btn = new System.Windows.Forms.Button();
        this.location_txt_box = new System.Windows.Forms.TextBox();
        this.tcp_port_lbl = new System.Windows.Forms.Label();
        this.tcp_port_txt_box = new System.Windows.Forms.TextBox();
        this.security_tab = new System.Windows.Forms.TabPage();
        this.confirm_password_lbl = new System.Windows.Forms.Label();
        this.confirm_password_txt_box = new System.Windows.Forms.TextBox();
        this.password_txt_box = new System.Windows.Forms.TextBox();
        this.password_lbl = new System.Windows.Forms.Label();
        this.folder_browser_dlg = new System.Windows.Forms.FolderBrowserDialog();
        this.save_btn = new System.Windows.Forms.Button();
        this.timer = new System.Windows.Forms.Timer(this.components);
        this.context_menu.SuspendLayout();
        this.tab_control.SuspendLayout();
        this.service_tab.SuspendLayout();
        this.application_tab.SuspendLayout();
        this.server_tab.SuspendLayout();
        this.security_tab.SuspendLayout();
        this.SuspendLayout();
        // 
        // notifyIcon1
        // 
        this.notify_icon.ContextMenuStrip = this.context_menu;
        this.notify_icon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
        this.notify_icon.Visible = true;
        this.notify_icon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.NotifyIcon_MouseDoubleClick);
        // 
        // contextMenuStrip1
        // 
        this.context_menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.show_menu_item});
        this.context_menu.Name = "contextMenuStrip1";
        this.context_menu.Size = new System.Drawing.Size(104, 26);
        // 
        // showToolStripMenuItem1
        // 
        this.show_menu_item.Name = "showToolStripMenuItem1";
        this.show_menu_item.Size = new System.Drawing.Size(103, 22);
        this.show_menu_item.Text = "&Show...";
        this.show_menu_item.Click += new System.EventHandler((object sender, EventArgs args) =>
        {
            WindowState = FormWindowState.Normal;
        });
        // 
        // tabControl1
        // 
        this.tab_control.Controls.Add(this.service_tab);
        this.tab_control.Controls.Add(this.application_tab);
        this.tab_control.Controls.Add(this.server_tab);
        this.tab_control.Controls.Add(this.security_tab);
        this.tab_control.Location = new System.Drawing.Point(12, 12);
        this.tab_control.Name = "tabControl1";
        this.tab_control.SelectedIndex = 0;
        this.tab_control.Size = new System.Drawing.Size(480, 249);
        this.tab_control.TabIndex = 1;
        // 
        // tabPage1
        // 
        this.service_tab.Controls.Add(this.remoting_status);
        this.service_tab.Controls.Add(this.status_caption_lbl);
        this.service_tab.Controls.Add(this.broadcast_lbl);
        this.service_tab.Controls.Add(this.broadcast_txt_box);
        this.service_tab.Controls.Add(this.broadcast_btn);
        this.service_tab.Controls.Add(this.start_btn);
        this.service_tab.Controls.Add(this.restart_btn);
        this.service_tab.Controls.Add(this.stop_btn);
        this.service_tab.Location = new System.Drawing.Point(4, 22);
        this.service_tab.Name = "tabPage1";
        this.service_tab.Padding = new System.Windows.Forms.Padding(3);
        this.service_tab.Size = new System.Drawing.Size(472, 223);
        this.service_tab.TabIndex = 0;
        this.service_tab.Text = "Service";
        this.service_tab.UseVisualStyleBackColor = true;
        // 
        // label4
        // 
        this.remoting_status.AutoSize = true;
        this.remoting_status.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.remoting_status.Location = new System.Drawing.Point(93, 26);
        this.remoting_status.Name = "label4";
        this.remoting_status.Size = new System.Drawing.Size(72, 13);
        this.remoting_status.TabIndex = 7;
        this.remoting_status.Text = "Not Installed";
        // 
        // label3
        // 
        this.status_caption_lbl.AutoSize = true;
        this.status_caption_lbl.Location = new System.Drawing.Point(13, 26);
        this.status_caption_lbl.Name = "label3";
        this.status_caption_lbl.Size = new System.Drawing.Size(79, 13);
        this.status_caption_lbl.TabIndex = 6;
        this.status_caption_lbl.Text = "Server Status, Is :";
        // 
        // label2
        // 
        this.broadcast_lbl.AutoSize = true;
        this.broadcast_lbl.Location = new System.Drawing.Point(13, 171);
        this.broadcast_lbl.Name = "label2";
        this.broadcast_lbl.Size = new System.Drawing.Size(96, 13);
        this.broadcast_lbl.TabIndex = 5;
        this.broadcast_lbl.Text = "Broadcast Network Packet";
        this.broadcast_lbl.Visible = false;
        // 
        // textBox1
        // 
        this.broadcast_txt_box.Location = new System.Drawing.Point(16, 187);
        this.broadcast_txt_box.MaxLength = 50;
        this.broadcast_txt_box.Name = "textBox1";
        this.broadcast_txt_box.Size = new System.Drawing.Size(360, 20);
        this.broadcast_txt_box.TabIndex = 4;
        this.broadcast_txt_box.Visible = false;
        // 
        // button1
        // 
        this.broadcast_btn.Location = new System.Drawing.Point(382, 186);
        this.broadcast_btn.Name = "button1";
        this.broadcast_btn.Size = new System.Drawing.Size(75, 23);
        this.broadcast_btn.TabIndex = 2;
        this.broadcast_btn.Text = "Broadcast";
        this.broadcast_btn.UseVisualStyleBackColor = true;
        this.broadcast_btn.Visible = false;
        this.broadcast_btn.Click += new System.EventHandler(this.BroadcastButton_Click);
        // 
        // button3
        // 
        this.start_btn.Location = new System.Drawing.Point(361, 26);
        this.start_btn.Name = "button3";
        this.start_btn.Size = new System.Drawing.Size(96, 23);
        this.start_btn.TabIndex = 3;
        this.start_btn.Text = "Start Server";
        this.start_btn.UseVisualStyleBackColor = true;
        this.start_btn.Click += new System.EventHandler(this.StartButton_Click);
        // 
        // button4
        // 
        this.restart_btn.Location = new System.Drawing.Point(361, 85);
        this.restart_btn.Name = "button4";
        this.restart_btn.Size = new System.Drawing.Size(96, 23);
        this.restart_btn.TabIndex = 1;
        this.restart_btn.Text = "Restart Server";
        this.restart_btn.UseVisualStyleBackColor = true;
        this.restart_btn.Click += new System.EventHandler(this.RestartButton_Click);
        // 
        // button5
        // 
        this.stop_btn.Location = new System.Drawing.Point(361, 55);
        this.stop_btn.Name = "button5";
        this.stop_btn.Size = new System.Drawing.Size(96, 23);
        this.stop_btn.TabIndex = 0;
        this.stop_btn.Text = "Stop Server";
        this.stop_btn.UseVisualStyleBackColor = true;
        this.stop_btn.Click += new System.EventHandler(this.StopButton_Click);
        // 
        // tabPage3
        // 
        this.application_tab.Controls.Add(this.app_broadcast_lbl);
        this.application_tab.Controls.Add(this.app_broadcast_txt_box);
        this.application_tab.Controls.Add(this.app_broadcast_btn);
        this.application_tab.Controls.Add(this.restart_app_btn);
        this.application_tab.Controls.Add(this.close_app_btn);
        this.application_tab.Location = new System.Drawing.Point(4, 22);
        this.application_tab.Name = "tabPage3";
        this.application_tab.Size = new System.Drawing.Size(472, 223);
        this.application_tab.TabIndex = 4;
        this.application_tab.Text = "Service";
        this.application_tab.UseVisualStyleBackColor = true;
        // 
        // label5
        // 
        this.app_broadcast_lbl.AutoSize = true;
        this.app_broadcast_lbl.Location = new System.Drawing.Point(12, 174);
        this.app_broadcast_lbl.Name = "label5";
        this.app_broadcast_lbl.Size = new System.Drawing.Size(96, 13);
        this.app_broadcast_lbl.TabIndex = 8;
        this.app_broadcast_lbl.Text = "Broadcast Network Packet";
        this.app_broadcast_lbl.Visible = false;
        // 
        // textBox3
        // 
        this.app_broadcast_txt_box.Location = new System.Drawing.Point(15, 190);
        this.app_broadcast_txt_box.MaxLength = 50;
        this.app_broadcast_txt_box.Name = "textBox3";
        this.app_broadcast_txt_box.Size = new System.Drawing.Size(360, 20);
        this.app_broadcast_txt_box.TabIndex = 7;
        this.app_broadcast_txt_box.Visible = false;
        // 
        // button7
        // 
        this.app_broadcast_btn.Location = new System.Drawing.Point(381, 189);
        this.app_broadcast_btn.Name = "button7";
        this.app_broadcast_btn.Size = new System.Drawing.Size(75, 23);
        this.app_broadcast_btn.TabIndex = 6;
        this.app_broadcast_btn.Text = "Broadcast";
        this.app_broadcast_btn.UseVisualStyleBackColor = true;
        this.app_broadcast_btn.Visible = false;
        this.app_broadcast_btn.Click += new System.EventHandler((object sender, EventArgs args) =>
        {
            this.serverLib.RemotingServer.RemoteDataProxy.SendBroadcastedMessage(app_broadcast_txt_box.Text);
        });
        // 
        // button8
        // 
        this.restart_app_btn.Location = new System.Drawing.Point(26, 53);
        this.restart_app_btn.Name = "button8";
        this.restart_app_btn.Size = new System.Drawing.Size(96, 23);
        this.restart_app_btn.TabIndex = 5;
        this.restart_app_btn.Text = "Restart Application";
        this.restart_app_btn.UseVisualStyleBackColor = true;
        this.restart_app_btn.Click += new System.EventHandler((object sender, EventArgs args) =>
        {
            Application.Restart();
        });
        // 
        // button9
        // 
        this.close_app_btn.Location = new System.Drawing.Point(26, 23);
        this.close_app_btn.Name = "button9";
        this.close_app_btn.Size = new System.Drawing.Size(96, 23);
        this.close_app_btn.TabIndex = 4;
        this.close_app_btn.Text = "Close Application";
        this.close_app_btn.UseVisualStyleBackColor = true;
        this.close_app_btn.Click += new System.EventHandler(this.CloseFromEvents);
        // 
        // tabPage2
        // 
        this.server_tab.Controls.Add(this.uri_lbl);
        this.server_tab.Controls.Add(this.uri_txt_box);
        this.server_tab.Controls.Add(this.http_port_lbl);
        this.server_tab.Controls.Add(this.http_port_txt_box);
        this.server_tab.Controls.Add(this.tcp_enabled_chk);
        this.server_tab.Controls.Add(this.http_enabled_chk);
        this.server_tab.Controls.Add(this.path_lbl);
        this.server_tab.Controls.Add(this.browse_btn);
        this.server_tab.Controls.Add(this.location_txt_box);
        this.server_tab.Controls.Add(this.tcp_port_lbl);
        this.server_tab.Controls.Add(this.tcp_port_txt_box);
        this.server_tab.Location = new System.Drawing.Point(4, 22);
        this.server_tab.Name = "tabPage2";
        this.server_tab.Padding = new System.Windows.Forms.Padding(3);
        this.server_tab.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
        this.server_tab.Size = new System.Drawing.Size(472, 223);
        this.server_tab.TabIndex = 1;
        this.server_tab.Text = "Server";
        this.server_tab.UseVisualStyleBackColor = true;
        // 
        // label7
        // 
        this.uri_lbl.AutoSize = true;
        this.uri_lbl.Location = new System.Drawing.Point(60, 96);
        this.uri_lbl.Name = "label7";
        this.uri_lbl.Size = new System.Drawing.Size(60, 13);
        this.uri_lbl.TabIndex = 10;
        this.uri_lbl.Text = "Server URI:";
        // 
        // textBox5
        // 
        this.uri_txt_box.Location = new System.Drawing.Point(126, 93);
        this.uri_txt_box.MaxLength = 10;
        this.uri_txt_box.Name = "textBox5";
        this.uri_txt_box.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.uri_txt_box.Size = new System.Drawing.Size(100, 20);
        this.uri_txt_box.TabIndex = 9;
        // 
        // label6
        // 
        this.http_port_lbl.AutoSize = true;
        this.http_port_lbl.Location = new System.Drawing.Point(159, 31);
        this.http_port_lbl.Name = "label6";
        this.http_port_lbl.Size = new System.Drawing.Size(58, 13);
        this.http_port_lbl.TabIndex = 8;
        this.http_port_lbl.Text = "HTTP Port:";
        // 
        // textBox4
        // 
        this.http_port_txt_box.Location = new System.Drawing.Point(223, 28);
        this.http_port_txt_box.MaxLength = 5;
        this.http_port_txt_box.Name = "textBox4";
        this.http_port_txt_box.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.http_port_txt_box.Size = new System.Drawing.Size(68, 20);
        this.http_port_txt_box.TabIndex = 7;
        // 
        // checkBox2
        // 
        this.http_enabled_chk.AutoSize = true;
        this.http_enabled_chk.Location = new System.Drawing.Point(46, 30);
        this.http_enabled_chk.Name = "checkBox2";
        this.http_enabled_chk.Size = new System.Drawing.Size(91, 17);
        this.http_enabled_chk.TabIndex = 5;
        this.http_enabled_chk.Text = "Enable HTTP REMOTING";
        this.http_enabled_chk.UseVisualStyleBackColor = true;
        // 
        // checkBox1
        // 
        this.tcp_enabled_chk.AutoSize = true;
        this.tcp_enabled_chk.Location = new System.Drawing.Point(54, 56);
        this.tcp_enabled_chk.Name = "checkBox1";
        this.tcp_enabled_chk.Size = new System.Drawing.Size(83, 17);
        this.tcp_enabled_chk.TabIndex = 6;
        this.tcp_enabled_chk.Text = "Enable TCP REMOTING";
        this.tcp_enabled_chk.UseVisualStyleBackColor = true;
        // 
        // label2
        // 
        this.path_lbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.path_lbl.AutoSize = true;
        this.path_lbl.Location = new System.Drawing.Point(6, 174);
        this.path_lbl.Name = "label2";
        this.path_lbl.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.path_lbl.Size = new System.Drawing.Size(111, 13);
        this.path_lbl.TabIndex = 4;
        this.path_lbl.Text = "Workspace Root Directory Location: ";
        this.path_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // button2
        // 
        this.browse_btn.Location = new System.Drawing.Point(382, 169);
        this.browse_btn.Name = "button2";
        this.browse_btn.Size = new System.Drawing.Size(75, 23);
        this.browse_btn.TabIndex = 3;
        this.browse_btn.Text = "Brows&e...";
        this.browse_btn.UseVisualStyleBackColor = true;
        this.browse_btn.Click += new System.EventHandler(this.BrowseButton_Click);
        // 
        // textBox2
        // 
        this.location_txt_box.Location = new System.Drawing.Point(123, 171);
        this.location_txt_box.MaxLength = 1000;
        this.location_txt_box.Name = "textBox2";
        this.location_txt_box.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.location_txt_box.Size = new System.Drawing.Size(253, 20);
        this.location_txt_box.TabIndex = 2;
        this.location_txt_box.WordWrap = false;
        // 
        // label1
        // 
        this.tcp_port_lbl.AutoSize = true;
        this.tcp_port_lbl.Location = new System.Drawing.Point(167, 57);
        this.tcp_port_lbl.Name = "label1";
        this.tcp_port_lbl.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.tcp_port_lbl.Size = new System.Drawing.Size(50, 13);
        this.tcp_port_lbl.TabIndex = 1;
        this.tcp_port_lbl.Text = "Remoting:";
        this.tcp_port_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // textBox1
        // 
        this.tcp_port_txt_box.Location = new System.Drawing.Point(223, 54);
        this.tcp_port_txt_box.MaxLength = 5;
        this.tcp_port_txt_box.Name = "textBox1";
        this.tcp_port_txt_box.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.tcp_port_txt_box.Size = new System.Drawing.Size(68, 20);
        this.tcp_port_txt_box.TabIndex = 0;
        // 
        // tabPage4
        // 
        this.security_tab.Controls.Add(this.confirm_password_lbl);
        this.security_tab.Controls.Add(this.confirm_password_txt_box);
        this.security_tab.Controls.Add(this.password_txt_box);
        this.security_tab.Controls.Add(this.password_lbl);
        this.security_tab.Location = new System.Drawing.Point(4, 22);
        this.security_tab.Name = "tabPage4";
        this.security_tab.Size = new System.Drawing.Size(472, 223);
        this.security_tab.TabIndex = 3;
        this.security_tab.Text = "Security";
        this.security_tab.UseVisualStyleBackColor = true;
        // 
        // label3
        // 
        this.confirm_password_lbl.AutoSize = true;
        this.confirm_password_lbl.Location = new System.Drawing.Point(3, 56);
        this.confirm_password_lbl.Name = "label3";
        this.confirm_password_lbl.Size = new System.Drawing.Size(93, 13);
        this.confirm_password_lbl.TabIndex = 3;
        this.confirm_password_lbl.Text = "Confirm Password:";
        // 
        // textBox3
        // 
        this.confirm_password_txt_box.Location = new System.Drawing.Point(97, 53);
        this.confirm_password_txt_box.Name = "textBox3";
        this.confirm_password_txt_box.PasswordChar = '*';
        this.confirm_password_txt_box.Size = new System.Drawing.Size(118, 20);
        this.confirm_password_txt_box.TabIndex = 2;
        // 
        // textBox2
        // 
        this.password_txt_box.Location = new System.Drawing.Point(97, 27);
        this.password_txt_box.Name = "textBox2";
        this.password_txt_box.PasswordChar = '*';
        this.password_txt_box.Size = new System.Drawing.Size(118, 20);
        this.password_txt_box.TabIndex = 1;
        // 
        // label1
        // 
        this.password_lbl.AutoSize = true;
        this.password_lbl.Location = new System.Drawing.Point(40, 30);
        this.password_lbl.Name = "label1";
        this.password_lbl.Size = new System.Drawing.Size(56, 13);
        this.password_lbl.TabIndex = 0;
        this.password_lbl.Text = "Password: ";
        // 
        // button10
        // 
        this.save_btn.Location = new System.Drawing.Point(398, 279);
        this.save_btn.Name = "button10";
        this.save_btn.Size = new System.Drawing.Size(75, 23);
        this.save_btn.TabIndex = 2;
        this.save_btn.Text = "Save &Changes";
        this.save_btn.UseVisualStyleBackColor = true;
        this.save_btn.Click += new System.EventHandler(this.SaveButton_Click);
        // 
        // PG
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(504, 314);
        this.Controls.Add(this.save_btn);
        this.Controls.Add(this.tab_control);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "PG";
        this.context_menu.ResumeLayout(false);
        this.tab_control.ResumeLayout(false);
        this.service_tab.ResumeLayout(false);
        this.service_tab.PerformLayout();
        this.application_tab.ResumeLayout(false);
        this.application_tab.PerformLayout();
        this.server_tab.ResumeLayout(false);
        this.server_tab.PerformLayout();
        this.security_tab.ResumeLayout(false);
        this.security_tab.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion
}
