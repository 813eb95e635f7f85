/*
 * Drives the server program's MainForm inside the test process, reaching its private controls,
 * fields and handlers through reflection. Show starts a timer that, every 50 ms, records the text
 * of each open modal box and answers it with the current value of answer. Tests then assert which
 * messages appeared, and in what order. Pump runs the message loop until a condition holds, so
 * asynchronous status changes and closes can take effect. What Save wrote is checked by reading
 * TestServer's settings file back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Forms;
using ObdeTra.DBSignOff.RemotingLibrary;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.ServerLibrary;
using ObdeTra.DBSignOff.Utilities;
using Xunit;

/// <summary>
/// The server program's panel, built and shown as Main does once the licence check has passed
/// (here the check always refuses). The settings are TestServer's, whose own service is stopped
/// unless a test starts it. Message boxes are answered by a timer that runs in their modal loop.
/// </summary>
public class ServerProgramTests : IDisposable
{
    /// <summary>
    /// Binding flags for the form's and the controls' non-public instance members.
    /// </summary>
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    private readonly TestServer server = new TestServer("ann", "ann-pw", (int)AuthenticationDS.UserRoles.Developer);
    /// <summary>
    /// Texts of the message boxes closed so far, in the order they appeared.
    /// </summary>
    private readonly List<string> shown = new List<string>();
    /// <summary>
    /// The result given to every box the timer closes; tests switch it to Yes or No before a
    /// prompt.
    /// </summary>
    private DialogResult answer = DialogResult.OK;
    private System.Windows.Forms.Timer answerer;
    private MainForm form;

    public ServerProgramTests()
    {
        server.Stop();
    }

    public void Dispose()
    {
        // form and answerer are set only by Show, so they may still be null here.
        form?.Dispose();
        answerer?.Dispose();
        server.Dispose();
    }

    private void Show(LaunchMode mode)
    {
        // A Windows Forms timer ticks on the UI thread, and it keeps ticking inside a message
        // box's modal loop, so it can close the box the form is waiting on.
        answerer = new System.Windows.Forms.Timer { Interval = 50 };
        answerer.Tick += delegate
        {
            // ToList copies the open forms first, because closing a box changes
            // Application.OpenForms.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                shown.Add((string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
                // Setting DialogResult on a modal form ends its loop and returns answer to the
                // code that showed it.
                box.DialogResult = answer;
            }
        };
        answerer.Start();
        form = new MainForm(mode);
        form.Show();
        if (mode == LaunchMode.Server)
        {
            // the panel hosts the service now: TestServer takes it off its channels at the end
            server.Lib = Field<ServerLib>("serverLib");
        }
    }

    private T Field<T>(string name)
    {
        return (T)typeof(MainForm).GetField(name, Private).GetValue(form);
    }

    private static void Leave(Control control)
    {
        // Invoking OnLeave raises Leave as if focus had moved away, which runs the field's
        // validation without real focus changes.
        typeof(Control).GetMethod("OnLeave", Private).Invoke(control, new object[] { EventArgs.Empty });
    }

    private static string Text(string name)
    {
        // Expected texts come from the panel's own ResourceText fields, so assertions match
        // whatever the panel shows.
        return (string)typeof(MainForm).Assembly.GetType("ResourceText").GetField(name).GetValue(null);
    }

    private static ServerSettingsDS Settings()
    {
        ServerSettingsDS settings = new ServerSettingsDS(TestServer.SettingsFile);
        settings.LoadServerSettings();
        return settings;
    }

    private static void Pump(Func<bool> done)
    {
        // Gives up after 500 × 10 ms, about 5 s, without failing; callers assert the outcome
        // afterwards.
        for (int i = 0; i < 500 && !done(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void ServerModeHostsTheServiceOnTheChannelsTheSettingsEnable()
    {
        ServerSettingsDS settings = Settings();
        // HTTP is switched off before Show, so the panel registers only the TCP and IPC channels.
        settings.ServerSettings[0].HttpEnabled = false;
        settings.SaveServerSettings();
        Show(LaunchMode.Server);

        Assert.Equal(server.TcpPort.ToString(), Field<TextBox>("tcp_port_txt_box").Text);
        RemotingTests.AddProjectVersion(server.Connect(protocol: ConnectionSettings.Protocol.Tcp).RemoteDataProxy);
        Assert.Equal("Billing", server.Connect("ann", "ann-pw").RemoteDataProxy.GetProjectsTable().Single().ProjectName);
        // With HTTP disabled in the settings, connecting over HTTP fails.
        Assert.ThrowsAny<Exception>(() => server.Connect(protocol: ConnectionSettings.Protocol.Http));
    }

    [Fact]
    public void ServerModeShowsOnlyTheApplicationTab()
    {
        Show(LaunchMode.Server);
        Assert.Equal(new[] { Field<TabPage>("application_tab") }, Field<TabControl>("tab_control").TabPages.Cast<TabPage>());
        Assert.True(Field<Button>("close_app_btn").Visible);
        Assert.False(Field<Button>("save_btn").Visible);
    }

    [Fact]
    public void CloseApplicationClosesThePanel()
    {
        Show(LaunchMode.Server);
        Field<Button>("close_app_btn").PerformClick();
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void AShutdownSignalledByTheDataServiceClosesThePanel()
    {
        Show(LaunchMode.Server);
        server.Connect(protocol: ConnectionSettings.Protocol.Tcp);
        bool accepted = false;
        // The root channel's call, over the client channel registered above. The service counts
        // the call while it runs and signals ShutdownReady when the count falls back to none.
        Thread root = new Thread(() =>
        {
            CallContext.LogicalSetData(DataProxy.CONTEXT_DATA_SECURITY_TOKEN, "ROOT_CHANNEL");
            CallContext.LogicalSetData(TokenCredential.CONTEXT_DATA_CREDENTIAL, new TokenCredential(RemotingServer.ADMIN_USER_NAME, "admin"));
            accepted = ((DataProxy)Activator.GetObject(typeof(DataProxy), "tcp://localhost:" + server.TcpPort + "/" + TestServer.ServiceName)).ShutdownServer();
        });
        root.Start();
        // The panel is closed through its message loop, so this thread pumps while the root call
        // runs on the other thread.
        Pump(() => form.IsDisposed);
        root.Join();
        Assert.True(accepted);
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public void ConfigModeShowsTheSavedSettingsAndSaveWritesThemBack()
    {
        Show(LaunchMode.Config);
        // Config mode fills the fields from TestServer's saved settings.
        Assert.True(Field<CheckBox>("http_enabled_chk").Checked);
        Assert.Equal(server.HttpPort.ToString(), Field<TextBox>("http_port_txt_box").Text);
        Assert.Equal(TestServer.ServiceName, Field<TextBox>("uri_txt_box").Text);
        Assert.Equal(server.Root, Field<TextBox>("location_txt_box").Text);

        Field<CheckBox>("http_enabled_chk").Checked = false;
        Field<TextBox>("tcp_port_txt_box").Text = "12001";
        Field<TextBox>("uri_txt_box").Text = "Warehouse2";
        Field<Button>("save_btn").PerformClick();
        ServerSettingsDS.ServerSettingsRow saved = Settings().ServerSettings[0];
        Assert.False(saved.HttpEnabled);
        Assert.Equal(12001, saved.TcpPort);
        Assert.Equal("Warehouse2", saved.ServerUri);
        Assert.Equal(server.Root, saved.ProjectRootDir);
        // no password was typed, so the saved one stays
        Assert.Equal(Credentials.Encrypt("admin"), saved.AdminPassword);
        Assert.Empty(shown);
    }

    [Fact]
    public void ATypedPasswordIsSavedEncryptedAndAMismatchClearsBothBoxes()
    {
        Show(LaunchMode.Config);
        TextBox password = Field<TextBox>("password_txt_box");
        TextBox confirm = Field<TextBox>("confirm_password_txt_box");
        password.Text = "secret";
        confirm.Text = "secrets";
        // Leaving the confirm box triggers the comparison; a mismatch shows the message and clears
        // both boxes.
        Leave(confirm);
        Assert.Equal(new[] { Text("PASSWORD_MISMATCH_MESSAGE") }, shown);
        Assert.Equal("", password.Text + confirm.Text);

        password.Text = confirm.Text = "secret";
        Leave(confirm);
        Field<Button>("save_btn").PerformClick();
        Assert.Equal(Credentials.Encrypt("secret"), Settings().ServerSettings[0].AdminPassword);
        Assert.Equal("", password.Text + confirm.Text);
        // A matching pair shows no message, so the only entry is the earlier mismatch.
        Assert.Single(shown);

        // saved before the confirmation was typed
        password.Text = "unconfirmed";
        Field<Button>("save_btn").PerformClick();
        Assert.Equal(Credentials.Encrypt("secret"), Settings().ServerSettings[0].AdminPassword);
        // Saving with an unconfirmed password shows the mismatch message again and keeps the
        // stored password.
        Assert.Equal(new[] { Text("PASSWORD_MISMATCH_MESSAGE"), Text("PASSWORD_MISMATCH_MESSAGE") }, shown);
    }

    [Fact]
    public void APortOutside0To65535OrAnEmptyUriIsRefusedAndTheSavedValueReturns()
    {
        Show(LaunchMode.Config);
        TextBox tcp = Field<TextBox>("tcp_port_txt_box");
        TextBox http = Field<TextBox>("http_port_txt_box");
        TextBox uri = Field<TextBox>("uri_txt_box");
        // 65535 is the top of the allowed range, so it passes without a message.
        tcp.Text = "65535";
        Leave(tcp);
        Assert.Empty(shown);
        // 65536 and -1 fall outside 0 to 65535, and an empty URI is refused too. Each shows a
        // message and puts the saved value back.
        tcp.Text = "65536";
        Leave(tcp);
        http.Text = "-1";
        Leave(http);
        uri.Text = "";
        Leave(uri);

        // PORT_MESSAGE is formatted with the range bounds 0 and 65535.
        string portMessage = string.Format(Text("PORT_MESSAGE"), 0, 65535);
        Assert.Equal(new[] { portMessage, portMessage, Text("URI_MESSAGE") }, shown);
        Assert.Equal(server.TcpPort.ToString(), tcp.Text);
        Assert.Equal(server.HttpPort.ToString(), http.Text);
        Assert.Equal(TestServer.ServiceName, uri.Text);

        // saved by its mnemonic while the focus stays in the emptied box
        form.ActiveControl = http;
        http.Text = "";
        Field<Button>("save_btn").PerformClick();
        Assert.Equal(portMessage, shown.Last());
        // The refused port is not written; the saved HTTP port stays unchanged.
        Assert.Equal(server.HttpPort, Settings().ServerSettings[0].HttpPort);
    }

    [Fact]
    public void ARootedFolderThatDoesNotExistIsOfferedForCreation()
    {
        Show(LaunchMode.Config);
        TextBox location = Field<TextBox>("location_txt_box");
        // A relative path is not checked for existence, so no prompt appears.
        location.Text = "Relative";
        Leave(location);
        Assert.Empty(shown);

        string missing = Path.Combine(server.Root, "Created");
        location.Text = missing;
        // Answering No leaves the folder uncreated; answering Yes creates it. The same prompt,
        // naming the path, appears both times.
        answer = DialogResult.No;
        Leave(location);
        Assert.False(Directory.Exists(missing));
        answer = DialogResult.Yes;
        Leave(location);
        Assert.True(Directory.Exists(missing));
        Assert.Equal(Enumerable.Repeat(string.Format(Text("WORKING_DIRECTORY_MESSAGE"), missing), 2), shown);
    }

    [Fact]
    public void AFolderThatCannotBeCreatedIsReportedAndLeftAsTyped()
    {
        Show(LaunchMode.Config);
        string file = Path.Combine(server.Root, "File");
        // A file stands where the parent folder should be, so the subfolder cannot be created.
        File.WriteAllText(file, "");
        TextBox location = Field<TextBox>("location_txt_box");
        location.Text = Path.Combine(file, "Sub");
        answer = DialogResult.Yes;
        Leave(location);
        Assert.Equal(Text("WORKING_DIRECTORY_ERROR_MESSAGE"), shown.Last());
        Assert.Equal(Path.Combine(file, "Sub"), location.Text);
    }

    [Fact]
    public void TheServiceStatusAndItsButtonsFollowTheService()
    {
        Show(LaunchMode.Config);
        Label status = Field<Label>("remoting_status");
        Button start = Field<Button>("start_btn"), stop = Field<Button>("stop_btn"), restart = Field<Button>("restart_btn");
        Func<bool[]> enabled = () => new[] { start.Enabled, stop.Enabled, restart.Enabled };
        // The status label updates asynchronously, so the test waits for it. While stopped, only
        // start is enabled.
        Pump(() => status.Text == Text("TITLE_STATUS_STOPPED_LABEL"));
        Assert.Equal(new[] { true, false, false }, enabled());

        start.PerformClick();
        // Right after the start click, all three buttons stay disabled until the status changes.
        Assert.Equal(new[] { false, false, false }, enabled());
        Pump(() => status.Text == Text("TITLE_STATUS_RUNNING_LABEL"));
        Assert.Equal(new[] { false, true, true }, enabled());
        restart.PerformClick();
        Pump(() => restart.Enabled);
        Assert.Equal(Text("TITLE_STATUS_RUNNING_LABEL"), status.Text);

        stop.PerformClick();
        Pump(() => status.Text == Text("TITLE_STATUS_STOPPED_LABEL"));
        Assert.Equal(new[] { true, false, false }, enabled());
        Assert.Empty(shown);
    }

    [Fact]
    public void RestartStartsAServiceThatIsStopped()
    {
        Show(LaunchMode.Config);
        // The handler is invoked directly because the restart button is disabled while the service
        // is stopped, and PerformClick does nothing on a disabled button.
        typeof(MainForm).GetMethod("RestartButton_Click", Private).Invoke(form, new object[] { form, EventArgs.Empty });
        Label status = Field<Label>("remoting_status");
        Pump(() => status.Text == Text("TITLE_STATUS_RUNNING_LABEL"));
        Assert.Equal(Text("TITLE_STATUS_RUNNING_LABEL"), status.Text);
        // Stops the service the restart started.
        Field<Button>("stop_btn").PerformClick();
        Assert.Empty(shown);
    }

    [Fact]
    public void TheHiddenBroadcastSignsInOverIpcAndReachesAConnectedClient()
    {
        Show(LaunchMode.Config);
        // TestServer's own service is started so ann can sign in to it.
        server.Start();
        RemotingClient ann = server.Connect("ann", "ann-pw");
        string received = null;
        ManualResetEvent arrived = new ManualResetEvent(false);
        // The callback arrives on another thread and signals arrived for the wait below.
        ann.ServerMessageReceived += delegate(object sender, EventArgs e) { received = ((NotifySinkEventArg)e).Message; arrived.Set(); };

        // The broadcast button is hidden, so its handler is invoked through reflection.
        Assert.False(Field<Button>("broadcast_btn").Visible);
        Field<TextBox>("broadcast_txt_box").Text = "maintenance at noon";
        typeof(MainForm).GetMethod("BroadcastButton_Click", Private).Invoke(form, new object[] { form, EventArgs.Empty });
        Assert.True(arrived.WaitOne(10000));
        Assert.Equal("maintenance at noon", received);
    }

    [Fact]
    public void AnExceptionInThePanelGoesToTheExceptionPolicyAndClosesThePanel()
    {
        Show(LaunchMode.Config);
        StringWriter errors = new StringWriter();
        TextWriter standardError = Console.Error;
        // Console.Error is redirected to capture what the exception policy writes.
        Console.SetError(errors);
        try
        {
            form.Paint += delegate { throw new InvalidOperationException("boom"); };
            // Invalidate queues a paint, which throws once Pump runs the message loop.
            form.Invalidate();
            Pump(() => form.IsDisposed);
        }
        finally
        {
            // The standard error stream is put back even if the pump fails.
            Console.SetError(standardError);
        }
        Assert.True(form.IsDisposed);
        // The captured text shows the unhandled-exception label followed by the exception's type
        // and message.
        Assert.Contains("[" + Text("ERROR_STRING_UNHANDLED_EXCEPTION") + "] System.InvalidOperationException: boom", errors.ToString());
    }
}
