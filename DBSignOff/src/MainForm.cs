/*
 * Hosts the client's main window. The window has a menu, a split view with a warehouse browser on
 * the left and a tabbed script warehouse view on the right, and a status strip. On load it hooks
 * process-wide exception handlers and calls Authorize, which finds or creates the client settings
 * file, builds the AppSession, checks registration and loads the connection settings. Only when
 * Authorize succeeds is the session attached to the browser and the view, and the view shown. That
 * one session is handed to every settings and help dialog and is exposed through
 * IConnectionProvider.GetConnectionHost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using ObdeTra.DBSignOff.Client.Properties;
using ObdeTra.DBSignOff.DataTools;
using ObdeTra.DBSignOff.Utilities;
using System.Drawing;
using ObdeTra.DBSignOff.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.RemotingLibrary;

public sealed class MainForm : Form, IConnectionProvider
{
    #region Constructor, Dispose
    public MainForm()
    {
        InitializeComponent();
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion

    #region Designer Member(s)
    private IContainer components;
    private TabPage tabPage;
    private WarehouseBrowser acquireConnectionsControl;
    private MenuStrip mainMenuStrip;
    private ToolStripMenuItem fileMenuStripMenuItem;
    private ToolStripMenuItem settingsMenuStripMenuItem;
    private ToolStripMenuItem connectionSettingsMenuStripMenuItem;
    private ToolStripMenuItem serverConnectionMenuStripMenuItem;
    private ScriptWarehouseView scriptWarehouseView;
    private StatusStrip statusStrip;
    private SplitContainer splitContainer;
    public TabControl mainTabs;
    private ToolStripMenuItem changePasswordMenuStripMenuItem;
    private ToolStripMenuItem helpMenuStripMenuItem;
    private ToolStripMenuItem aboutMenuStripMenuItem;
    private ToolStripMenuItem registrationMenuStripMenuItem;

    /// <summary>
    /// The menu click lambdas read SignOffServices when they run, not when they are wired here, so
    /// they use the session that Authorize assigns later during Load.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
        this.mainMenuStrip = new MenuStrip();
        this.fileMenuStripMenuItem = new ToolStripMenuItem();
        this.settingsMenuStripMenuItem = new ToolStripMenuItem();
        this.connectionSettingsMenuStripMenuItem = new ToolStripMenuItem();
        this.serverConnectionMenuStripMenuItem = new ToolStripMenuItem();
        this.changePasswordMenuStripMenuItem = new ToolStripMenuItem();
        this.helpMenuStripMenuItem = new ToolStripMenuItem();
        this.registrationMenuStripMenuItem = new ToolStripMenuItem();
        this.aboutMenuStripMenuItem = new ToolStripMenuItem();
        this.statusStrip = new StatusStrip();
        this.splitContainer = new SplitContainer();
        this.acquireConnectionsControl = new WarehouseBrowser();
        this.mainTabs = new TabControl();
        this.tabPage = new TabPage();
        this.scriptWarehouseView = new ScriptWarehouseView();
        this.mainMenuStrip.SuspendLayout();
        this.splitContainer.Panel1.SuspendLayout();
        this.splitContainer.Panel2.SuspendLayout();
        this.splitContainer.SuspendLayout();
        this.mainTabs.SuspendLayout();
        this.tabPage.SuspendLayout();
        this.SuspendLayout();
        // 
        // mainMenuStrip
        // 
        this.mainMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.fileMenuStripMenuItem,
            this.settingsMenuStripMenuItem,
            this.helpMenuStripMenuItem});
        this.mainMenuStrip.Location = new Point(0, 0);
        this.mainMenuStrip.Name = StringResources.GetString(-1782768679);
        this.mainMenuStrip.Size = new Size(838, 24);
        this.mainMenuStrip.TabIndex = 3;
        this.mainMenuStrip.Text = StringResources.GetString(-1782768679);
        // 
        // fileMenuStripMenuItem
        // 
        this.fileMenuStripMenuItem.Enabled = false;
        this.fileMenuStripMenuItem.Name = StringResources.GetString(-1782768664);
        this.fileMenuStripMenuItem.Size = new Size(37, 20);
        this.fileMenuStripMenuItem.Text = StringResources.GetString(-1782768764);
        // 
        // settingsMenuStripMenuItem
        // 
        this.settingsMenuStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.connectionSettingsMenuStripMenuItem,
            this.serverConnectionMenuStripMenuItem,
            this.changePasswordMenuStripMenuItem});
        this.settingsMenuStripMenuItem.Name = StringResources.GetString(-1782768751);
        this.settingsMenuStripMenuItem.Size = new Size(48, 20);
        this.settingsMenuStripMenuItem.Text = StringResources.GetString(-1782768724);
        // 
        // connectionSettingsMenuStripMenuItem
        // 
        this.connectionSettingsMenuStripMenuItem.Name = StringResources.GetString(-1782768712);
        this.connectionSettingsMenuStripMenuItem.Size = new Size(192, 22);
        this.connectionSettingsMenuStripMenuItem.Text = StringResources.GetString(-1782768795);
        this.connectionSettingsMenuStripMenuItem.Click += new EventHandler(this.settingsForScriptExecution_Click);
        // 
        // serverConnectionMenuStripMenuItem
        // 
        this.serverConnectionMenuStripMenuItem.Name = StringResources.GetString(-1782768770);
        this.serverConnectionMenuStripMenuItem.Size = new Size(192, 22);
        this.serverConnectionMenuStripMenuItem.Text = StringResources.GetString(-1782768858);
        this.serverConnectionMenuStripMenuItem.Click += new EventHandler((clickSender, clickEventArgs) =>
        {
            DialogHost dialogHost = new DialogHost(new ServerConnectionSettingsForm(SignOffServices));
            dialogHost.ShowDialog(this);
            dialogHost.Dispose();
        });
        // 
        // changePasswordMenuStripMenuItem
        // 
        this.changePasswordMenuStripMenuItem.Name = StringResources.GetString(-1782768834);
        this.changePasswordMenuStripMenuItem.Size = new Size(192, 22);
        this.changePasswordMenuStripMenuItem.Text = StringResources.GetString(-1782768924);
        this.changePasswordMenuStripMenuItem.Click += new EventHandler((clickSender, clickEventArgs) =>
        {
            DialogHost dialogHost = new DialogHost(new ChangePasswordForm(SignOffServices));
            dialogHost.ShowDialog(this);
            dialogHost.Dispose();
        });
        // 
        // helpMenuStripMenuItem
        // 
        this.helpMenuStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.registrationMenuStripMenuItem,
            this.aboutMenuStripMenuItem});
        this.helpMenuStripMenuItem.Name = StringResources.GetString(-1782768902);
        this.helpMenuStripMenuItem.Size = new Size(44, 20);
        this.helpMenuStripMenuItem.Text = StringResources.GetString(-1782769002);
        // 
        // registrationMenuStripMenuItem
        // 
        this.registrationMenuStripMenuItem.Name = StringResources.GetString(-1782768989);
        this.registrationMenuStripMenuItem.Size = new Size(116, 22);
        this.registrationMenuStripMenuItem.Text = StringResources.GetString(-1782771104);
        this.registrationMenuStripMenuItem.Click += new EventHandler((clickSender, clickEventArgs) =>
        {
            DialogHost dialogHost = new DialogHost(new RegistrationForm(SignOffServices));
            dialogHost.ShowDialog(this);
        });
        // 
        // aboutMenuStripMenuItem
        // 
        this.aboutMenuStripMenuItem.Name = StringResources.GetString(-1782769085);
        this.aboutMenuStripMenuItem.Size = new Size(116, 22);
        this.aboutMenuStripMenuItem.Click += new EventHandler(this.helpAbout_Click);
        // 
        // statusStrip
        // 
        this.statusStrip.Location = new Point(0, 408);
        this.statusStrip.Name = StringResources.GetString(-1782769047);
        this.statusStrip.Size = new Size(838, 22);
        this.statusStrip.TabIndex = 5;
        this.statusStrip.Text = StringResources.GetString(-1782769047);
        // 
        // splitContainer
        // 
        this.splitContainer.Dock = DockStyle.Fill;
        this.splitContainer.FixedPanel = FixedPanel.Panel1;
        this.splitContainer.Location = new Point(0, 24);
        this.splitContainer.Name = StringResources.GetString(-1782769030);
        this.splitContainer.Panel1.Controls.Add(this.acquireConnectionsControl);
        this.splitContainer.Panel2.Controls.Add(this.mainTabs);
        this.splitContainer.Size = new Size(838, 384);
        this.splitContainer.SplitterDistance = 205;
        this.splitContainer.TabIndex = 6;
        // 
        // acquireConnectionsControl
        // 
        this.acquireConnectionsControl.AutoScroll = true;
        this.acquireConnectionsControl.Dock = DockStyle.Fill;
        this.acquireConnectionsControl.Location = new Point(0, 0);
        this.acquireConnectionsControl.Name = StringResources.GetString(-1782769136);
        this.acquireConnectionsControl.Size = new Size(205, 384);
        this.acquireConnectionsControl.TabIndex = 1;
        // 
        // mainTabs
        // 
        this.mainTabs.Controls.Add(this.tabPage);
        this.mainTabs.Dock = DockStyle.Fill;
        this.mainTabs.Font = new Font(StringResources.GetString(-1782769115), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.mainTabs.Location = new Point(0, 0);
        this.mainTabs.Margin = new Padding(0);
        this.mainTabs.Name = StringResources.GetString(-1782769090);
        this.mainTabs.SelectedIndex = 0;
        this.mainTabs.Size = new Size(629, 384);
        this.mainTabs.TabIndex = 2;
        // 
        // tabPage
        // 
        this.tabPage.BackColor = Color.Transparent;
        this.tabPage.Controls.Add(this.scriptWarehouseView);
        this.tabPage.Location = new Point(4, 22);
        this.tabPage.Margin = new Padding(0);
        this.tabPage.Name = StringResources.GetString(-1782769200);
        this.tabPage.Size = new Size(621, 358);
        this.tabPage.TabIndex = 0;
        this.tabPage.Text = StringResources.GetString(-1782769173);
        this.tabPage.UseVisualStyleBackColor = true;
        // 
        // scriptWarehouseView
        // 
        this.scriptWarehouseView.BackColor = SystemColors.Control;
        this.scriptWarehouseView.Dock = DockStyle.Fill;
        this.scriptWarehouseView.Location = new Point(0, 0);
        this.scriptWarehouseView.Margin = new Padding(0);
        this.scriptWarehouseView.Name = StringResources.GetString(-1782769280);
        this.scriptWarehouseView.Size = new Size(621, 358);
        this.scriptWarehouseView.TabIndex = 0;
        // 
        // MainForm
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(838, 430);
        this.Controls.Add(this.splitContainer);
        this.Controls.Add(this.statusStrip);
        this.Controls.Add(this.mainMenuStrip);
        this.Icon = ((Icon)(resources.GetObject(StringResources.GetString(-1782769257))));
        this.MainMenuStrip = this.mainMenuStrip;
        this.Name = StringResources.GetString(-1782769242);
        this.Load += new EventHandler(this.mainForm_Load);
        this.mainMenuStrip.ResumeLayout(false);
        this.mainMenuStrip.PerformLayout();
        this.splitContainer.Panel1.ResumeLayout(false);
        this.splitContainer.Panel2.ResumeLayout(false);
        this.splitContainer.ResumeLayout(false);
        this.mainTabs.ResumeLayout(false);
        this.tabPage.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion

    #region Local Member(s)
    /// <summary>
    /// The session shared by the browser, the view, every dialog and GetConnectionHost. It is
    /// assigned only in Authorize and stays null if the client settings file cannot be found or
    /// created.
    /// </summary>
    private AppSession SignOffServices;
    #endregion

    #region Public Method(s)
    /// <summary>
    /// Returns the session field as is, so callers get null before Load has run Authorize or when
    /// Authorize stopped early.
    /// </summary>
    public AppSession GetConnectionHost()
    {
        return SignOffServices;
    }
    #endregion

    #region Private Method(s)
    /// <summary>
    /// This method set up basic default and general environmental settings for the application....
    /// </summary>
    private void mainForm_Load(object sender, EventArgs eventArgs)
    {
        // Application.ThreadException catches exceptions raised on the UI thread, and
        // AppDomain.UnhandledException catches those on other threads. Both send the exception to
        // ExceptionManaged.
        Application.ThreadException += (threadSender, threadEventArgs) => ExceptionManaged(threadEventArgs.Exception);

        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionCaught);

        this.Text = StringResources.GetString(-1782769225);

        aboutMenuStripMenuItem.Text = "Connect";
        changePasswordMenuStripMenuItem.Enabled = false;

        // When the browser reports a data change, the server item is disabled, the password
        // item is enabled and server messages are subscribed. The closed handler below restores
        // the two menu states.
        acquireConnectionsControl.AddDataChangedHandler(new EventHandler(connectServerToMessage));
        acquireConnectionsControl.AddClosedHandler(new EventHandler((closedSender, closedEventArgs) =>
        {
            serverConnectionMenuStripMenuItem.Enabled = true;
            changePasswordMenuStripMenuItem.Enabled = false;
        }));

        // The view stays hidden unless Authorize returns true, so a failed or unregistered start
        // shows only the browser and the menus.
        scriptWarehouseView.Visible = false;

        if (Authorize())
        {
            // The log path is set on the session before the session is attached to the browser and
            // bound to the view.
            SignOffServices.scriptExecutionLogPath = LoadScriptExecutionLogFile();
            acquireConnectionsControl.Attach(SignOffServices);
            scriptWarehouseView.BindSession(SignOffServices);
            scriptWarehouseView.Visible = true;
        }
    }

    private void serverMessageNotice(object @sender, EventArgs eventArgs)
    {
        // Expects the event args to be a NotifySinkEventArg carrying the text that the server
        // pushed.
        MessageBox.Show((eventArgs as NotifySinkEventArg).Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void connectServerToMessage(object @sender, EventArgs eventArgs)
    {
        serverConnectionMenuStripMenuItem.Enabled = false;
        changePasswordMenuStripMenuItem.Enabled = true;

        // From this point, messages from the remoting client are shown through
        // serverMessageNotice.
        SignOffServices.GetRemotingClient().ServerMessageReceived += new EventHandler(serverMessageNotice);
    }

    /// <summary>
    /// Resolves the configured settings path against the startup folder and offers to create an
    /// empty file if it is missing. Returns false with an empty name when the user declines or when
    /// any step throws. For example, a setting of \Config\client.xml under C:\App becomes
    /// C:\App\Config\client.xml.
    /// </summary>
    private bool LoadClientSettings(out string clientSettingsFileName)
    {
        bool OK = true;
        clientSettingsFileName = string.Empty;

        try
        {
            string tempClientSettingsFileName = Settings.Default.ClientSettingsFilePath;

            // Path.Combine returns its second argument unchanged when that argument is rooted, so
            // leading backslashes are removed to keep the result under the startup folder.
            while (tempClientSettingsFileName.IndexOf(@"\") == 0)
            {
                tempClientSettingsFileName = tempClientSettingsFileName.Substring(1);
            }

            clientSettingsFileName = Path.Combine(Application.StartupPath, tempClientSettingsFileName);

            if (!File.Exists(clientSettingsFileName))
            {
                DialogResult dialogResult = MessageBox.Show(string.Format("The file location {0} does not exist. Do you wish to create it?",
                    clientSettingsFileName), string.Empty, MessageBoxButtons.OKCancel);

                if (dialogResult == DialogResult.OK)
                {
                    string fileDir = Path.GetDirectoryName(clientSettingsFileName);
                    if (!Directory.Exists(fileDir))
                    {
                        Directory.CreateDirectory(fileDir);
                    }

                    // File.Create returns an open stream. Closing it at once leaves an empty file
                    // and releases the handle for later readers.
                    File.Create(clientSettingsFileName).Close();
                }
                else
                {
                    clientSettingsFileName = string.Empty;
                    OK = false;
                }
            }
        }
        catch (Exception)
        {
            clientSettingsFileName = string.Empty;
            OK = false;
        }
        return OK;
    }

    /// <summary>
    /// Uses the same leading-backslash trimming as LoadClientSettings. It does no existence check
    /// and shows no prompt, and it returns an empty string if reading or combining the path throws.
    /// </summary>
    private string LoadScriptExecutionLogFile()
    {
        string scriptExecutionLogFileName;

        try
        {
            string tempScriptExecutionLogFileName = Settings.Default.ScriptExecutionLogPath;

            while (tempScriptExecutionLogFileName.IndexOf(@"\") == 0)
            {
                tempScriptExecutionLogFileName = tempScriptExecutionLogFileName.Substring(1);
            }

            scriptExecutionLogFileName = Path.Combine(Application.StartupPath, tempScriptExecutionLogFileName);
        }
        catch (Exception)
        {
            scriptExecutionLogFileName = string.Empty;
        }
        return scriptExecutionLogFileName;
    }

    /// <summary>
    /// This method set up basic environmental settings for the user....
    /// </summary>
    public bool Authorize()
    {
        string clientSettingsFileName;

        // Application.Exit does not stop this method, so the explicit false return keeps Load from
        // using a session that was never created.
        if (!LoadClientSettings(out clientSettingsFileName))
        {
            MessageBox.Show("No client settings file was found or created...session close", string.Empty,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            Application.Exit();
            return false;
        }

        SignOffServices = new AppSession(clientSettingsFileName);

        // Any one of the three flags blocks use. The browser, File and Settings menus are
        // disabled, while Help stays enabled so the registration dialog can still be opened.
        if (!SignOffServices.GetRegistrationStatus().IsRegistered ||
            SignOffServices.GetRegistrationStatus().IsDayLimitExpired ||
            SignOffServices.GetRegistrationStatus().IsRenewalDatePast)
        {
            acquireConnectionsControl.Enabled = false;
            fileMenuStripMenuItem.Enabled = false;
            settingsMenuStripMenuItem.Enabled = false;

            string message = "This software is not registered";
            // An expired day limit takes precedence over a past renewal date. In that case the
            // text reads "The day limit of use for this software has expired." followed by a line
            // break and "This software is not registered".
            if (SignOffServices.GetRegistrationStatus().IsDayLimitExpired)
            {
                message = "The day limit of use for this software has expired" + ".\n" + message;
            }
            else if (SignOffServices.GetRegistrationStatus().IsRenewalDatePast)
            {
                message = "The registration date has expired" + ".\n" + message;
            }
            MessageBox.Show(message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
        else if (SignOffServices.GetRegistrationStatus().DayLimit > 0)
        {
            // A positive DayLimit on a registered copy marks an evaluation. The days remaining are
            // shown, and the registered name is appended to the window title.
            MessageBox.Show(string.Format("Days left of evaluation of {0}: {1}", SignOffServices.GetRegistrationStatus().RegisteredName, SignOffServices.GetRegistrationStatus().DaysRemaining),
                string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
            this.Text = this.Text + " --- Evaluation Copy of " + SignOffServices.GetRegistrationStatus().RegisteredName;
        }

        try
        {
            // If loading fails, the user can regenerate the settings with CreateSettingsFile. When
            // that succeeds, the method returns true without calling LoadSettings again.
            SignOffServices.LoadSettings();
        }
        catch (Exception)
        {
            DialogResult dialogResult = MessageBox.Show(string.Format("Load failure with DBSignOff settings - Check format in file {0}. Would you like to retry the ADO.NET connection settings?",
                clientSettingsFileName), string.Empty, MessageBoxButtons.OKCancel);

            if (dialogResult == DialogResult.OK)
            {
                try
                {
                    SignOffServices.CreateSettingsFile();
                }
                catch (Exception)
                {
                    MessageBox.Show("DBSignOff connectivity settings load failure reiterated...session abort", string.Empty,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                    return false;
                }
            }
            else
            {
                MessageBox.Show("DBSignOff connectivity settings not loaded...session close",
                    string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return false;
            }
        }
        return true;
    }
    #endregion

    #region Exception Handling
    private void UnhandledExceptionCaught(object sender, UnhandledExceptionEventArgs unhandled)
    {
        // ExceptionObject is typed as object, so the as cast passes null when the thrown object is
        // not an Exception.
        this.ExceptionManaged(unhandled.ExceptionObject as Exception);
    }

    /// <summary>
    /// Hands the exception to the Enterprise Library policy named DBSignOffClientPolicy, whose
    /// configuration decides how it is logged or replaced. The rethrow flag holds the policy's
    /// rethrow answer.
    /// </summary>
    private void ExceptionManaged(Exception exception)
    {
        bool rethrow = false;
        try
        {
            rethrow = ExceptionPolicy
                .HandleException(exception, @"DBSignOffClientPolicy");

        }
        catch (Exception)
        {
            if (rethrow)
            {
                throw;
            }
        }
    }
    #endregion

    #region Settings Menu Methods
    private void settingsForScriptExecution_Click(object sender, EventArgs args)
    {
        // Each settings and help dialog wraps its form in a DialogHost that gets the shared
        // session, shows it modally with this form as owner, and disposes it after it closes.
        DialogHost scriptExecutionSettings = new DialogHost(new ConnectionSettingsForm(SignOffServices));
        scriptExecutionSettings.ShowDialog(this);
        scriptExecutionSettings.Dispose();
    }
    #endregion

    #region Help Menu Methods
    private void helpAbout_Click(object sender, EventArgs args)
    {
        DialogHost aboutBoxModel = new DialogHost(new AboutForm(SignOffServices));
        aboutBoxModel.ShowDialog(this);
        aboutBoxModel.Dispose();
    }
    #endregion
}
