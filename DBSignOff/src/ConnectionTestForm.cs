/*
 * A hosted dialog takes a login and a password and tests the connection values it was built with,
 * then shows the outcome in its result label. The click handler signs in through the session's
 * remoting client and asks the server for its test result. It then closes that client in every
 * case, so a test leaves no channel open.
 */
using System;
using System.Windows.Forms;
using ObdeTra.DBSignOff.RemotingLibrary;

/// <summary>
/// Tests the server connection settings shown in ServerConnectionSettingsForm before they are saved:
/// signs in with them through the session's remoting client, asks the server whether it runs,
/// and closes the connection again.
/// </summary>
public sealed class ConnectionTestForm : ScriptBrowserControl
{
    private System.ComponentModel.IContainer components;
    private string ipcPortName;
    private string ipcCallBackPortName;
    private ConnectionSettings.Protocol protocol;
    private ushort port;
    private string serverName;
    private string serviceName;
    private bool isEncrypted;
    private Label loginIdLabel;
    private TextBox loginIdTextBox;
    private Label passwordLabel;
    private TextBox passwordTextBox;
    private Label resultLabel;
    private Button testButton;
    private Button closeButton;

    /// <summary>
    /// The connection values are copied in at construction, so edits made afterwards are not tested
    /// until a new form is built with them.
    /// </summary>
    public ConnectionTestForm(AppSession session, string ipcPortName, string ipcCallBackPortName, ConnectionSettings.Protocol protocol, ushort port, string serverName, string serviceName, bool isEncrypted)
    {
        InitializeComponent();
        this.session = session;
        this.ipcPortName = ipcPortName;
        this.ipcCallBackPortName = ipcCallBackPortName;
        this.protocol = protocol;
        this.port = port;
        this.serverName = serverName;
        this.serviceName = serviceName;
        this.isEncrypted = isEncrypted;
    }

    private void testButton_Click(object sender, EventArgs e)
    {
        Cursor previousCursor = Cursor;
        Cursor = Cursors.WaitCursor;
        RemotingClient client = session.GetRemotingClient();
        try
        {
            // Sign-in and the test call share one try block. A failure in either, such as rejected
            // credentials, lands in the catch and is shown with the exception's message.
            client.RegisterClientChannel(ipcPortName, ipcCallBackPortName, protocol, port, serverName, serviceName, isEncrypted, loginIdTextBox.Text, passwordTextBox.Text);
            resultLabel.Text = client.RemoteDataProxy.TestConnection() ? "The server answered: the connection works." : "The server did not answer.";
        }
        catch (Exception ex)
        {
            resultLabel.Text = "The connection failed: " + ex.Message;
        }
        finally
        {
            // This runs after success and failure alike. It closes the same client that the rest
            // of the application gets from the session, and restores the cursor saved at the
            // start.
            client.CloseConnection();
            Cursor = previousCursor;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The Close button closes ParentForm, so the control must sit on a form before that button is
    /// clicked.
    /// </summary>
    private void InitializeComponent()
    {
        loginIdLabel = new Label();
        loginIdTextBox = new TextBox();
        passwordLabel = new Label();
        passwordTextBox = new TextBox();
        resultLabel = new Label();
        testButton = new Button();
        closeButton = new Button();
        SuspendLayout();
        loginIdLabel.AutoSize = true;
        loginIdLabel.Location = new System.Drawing.Point(8, 24);
        loginIdLabel.Name = "loginIdLabel";
        loginIdLabel.Text = "User name";
        loginIdTextBox.Location = new System.Drawing.Point(77, 21);
        loginIdTextBox.MaxLength = 20;
        loginIdTextBox.Name = "loginIdTextBox";
        loginIdTextBox.Size = new System.Drawing.Size(151, 20);
        loginIdTextBox.TabIndex = 0;
        passwordLabel.AutoSize = true;
        passwordLabel.Location = new System.Drawing.Point(8, 53);
        passwordLabel.Name = "passwordLabel";
        passwordLabel.Text = "Password";
        passwordTextBox.Location = new System.Drawing.Point(77, 50);
        passwordTextBox.MaxLength = 15;
        passwordTextBox.Name = "passwordTextBox";
        passwordTextBox.PasswordChar = '*';
        passwordTextBox.Size = new System.Drawing.Size(151, 20);
        passwordTextBox.TabIndex = 1;
        resultLabel.Location = new System.Drawing.Point(8, 80);
        resultLabel.Name = "resultLabel";
        resultLabel.Size = new System.Drawing.Size(220, 40);
        testButton.Location = new System.Drawing.Point(153, 125);
        testButton.Name = "testButton";
        testButton.Size = new System.Drawing.Size(75, 23);
        testButton.TabIndex = 2;
        testButton.Text = "&Test";
        testButton.UseVisualStyleBackColor = true;
        testButton.Click += new EventHandler(testButton_Click);
        closeButton.Location = new System.Drawing.Point(8, 125);
        closeButton.Name = "closeButton";
        closeButton.Size = new System.Drawing.Size(75, 23);
        closeButton.TabIndex = 3;
        closeButton.Text = "&Close";
        closeButton.UseVisualStyleBackColor = true;
        closeButton.Click += new EventHandler(delegate(object sender, EventArgs e) { ParentForm.Close(); });
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(loginIdLabel);
        Controls.Add(loginIdTextBox);
        Controls.Add(passwordLabel);
        Controls.Add(passwordTextBox);
        Controls.Add(resultLabel);
        Controls.Add(testButton);
        Controls.Add(closeButton);
        Name = "ConnectionTestForm";
        Size = new System.Drawing.Size(236, 160);
        Text = "Test Server Connection";
        ResumeLayout(false);
        PerformLayout();
    }
}
