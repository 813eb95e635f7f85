/*
 * Shows and edits the server connection settings kept in the session's connection row. The
 * constructor copies the row into the controls, attaches change handlers and disables OK. OK
 * checks the port through TryGetPort, copies every field back to the row and saves the settings.
 * Database Server opens a connection test dialog with the values currently on screen, even if they
 * are not saved. Every close of the host form closes the remoting connection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ObdeTra.DBSignOff.RemotingLibrary;

/// <summary>
/// This class creates the custom dialog where users edit the server connection settings
/// </summary>
public sealed class ServerConnectionSettingsForm : ScriptBrowserControl
{
	/// <summary>
	/// The session whose connection row is both read by the constructor and written by OK.
	/// </summary>
	private AppSession m_session;
	private System.ComponentModel.IContainer components = null;
	private System.Windows.Forms.TextBox textPort;
	private System.Windows.Forms.GroupBox groupBox1;
	private System.Windows.Forms.RadioButton radHTTP;
	private System.Windows.Forms.RadioButton radTCP;
	private System.Windows.Forms.RadioButton radIPC;
	private System.Windows.Forms.Label lblPort;
	private System.Windows.Forms.TextBox textServer;
	private System.Windows.Forms.Label lblServerName;
	private System.Windows.Forms.TextBox textServiceName;
	private System.Windows.Forms.Label lblServiceName;
	private System.Windows.Forms.Button btnDB;
	private System.Windows.Forms.Button btnCancel;
	private System.Windows.Forms.Button btnOk;
	private ClientSettingsDataSet m_dataSet;
	private System.Windows.Forms.CheckBox chkEncryptConn;

	/// <summary>
	/// Constructor
	/// </summary>
	public ServerConnectionSettingsForm(AppSession appSession) : this()
	{
		// keep a reference to the session
		m_session = appSession;

		// populate values
		textServer.Text = m_session.GetServerConnectionRow().ServerName;
		textPort.Text = m_session.GetServerConnectionRow().CommPort.ToString();
		textServiceName.Text= m_session.GetServerConnectionRow().ServiceName;
		chkEncryptConn.Checked = m_session.GetServerConnectionRow().IsEncryptedConn;
		// The radio handlers are attached before PopulateProtocolRadioButtons runs, so setting the
		// saved protocol goes through OnFieldChanged; the text handlers are attached only after
		// the text boxes are filled.
		radTCP.CheckedChanged +=new EventHandler(OnFieldChanged);
		radIPC.CheckedChanged +=new EventHandler(OnFieldChanged);
		radHTTP.CheckedChanged +=new EventHandler(OnFieldChanged);
		PopulateProtocolRadioButtons((ConnectionSettings.Protocol)m_session.GetServerConnectionRow().ConnProtocol);

		isEditable = true;
		saveButton = btnOk;

		textPort.TextChanged +=new EventHandler(OnFieldChanged);
		textServer.TextChanged +=new EventHandler(OnFieldChanged);
		textServiceName.TextChanged +=new EventHandler(OnFieldChanged);
		chkEncryptConn.CheckStateChanged +=new EventHandler(OnFieldChanged);
		// OK starts disabled while the controls still match the saved row.
		btnOk.Enabled = false;
	}

	public override string Text
	{
		get
		{
			return StringResources.GetString(-1782768858);
		}
	}

	/// <summary>
	/// The typed port; an empty or non-numeric one, or one over 65535 (MaxLength 5 still allows
	/// 99999), is refused with a message.
	/// </summary>
	private bool TryGetPort(out ushort port)
	{
		// ushort.TryParse rejects empty text, signs other than digits, and values above 65535:
		// "8080" gives 8080, while "70000" gives false and a message.
		if (ushort.TryParse(textPort.Text, out port))
			return true;
		MessageBox.Show("Please enter a port number from 0 to 65535.");
		return false;
	}

	/// <summary>
	/// OK button
	/// </summary>
	private void btnOk_Click(object sender, EventArgs e)
	{
		// A refused port is refused before any field is copied to the row.
		ushort port;
		if (!TryGetPort(out port))
			return;

		// first disable user from this page
		isEditable = false;

		// keep settings
		m_session.GetServerConnectionRow().ConnProtocol = (int)GetProtocol();
		// The protocol is stored as its int enum value, and the port is already checked.
		m_session.GetServerConnectionRow().CommPort = port;
		m_session.GetServerConnectionRow().ServerName = textServer.Text;
		m_session.GetServerConnectionRow().ServiceName = textServiceName.Text;
		m_session.GetServerConnectionRow().IsEncryptedConn = chkEncryptConn.Checked;
		isEditable = true;

		// Persists the settings only after every field of the row has been updated.
		m_session.SaveSettings();

		btnOk.Enabled = false;
	}

	/// <summary>
	/// Creates an instance of the page
	/// </summary>
	public ServerConnectionSettingsForm()
	{
		// This call is required by the Windows.Forms Designer.
		InitializeComponent();
	}

	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if( components != null )
				components.Dispose();
		}
		base.Dispose( disposing );
	}

	#region Component Designer generated code
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.radHTTP = new System.Windows.Forms.RadioButton();
		this.radTCP = new System.Windows.Forms.RadioButton();
		this.radIPC = new System.Windows.Forms.RadioButton();
		this.textPort = new System.Windows.Forms.TextBox();
		this.lblPort = new System.Windows.Forms.Label();
		this.lblServerName = new System.Windows.Forms.Label();
		this.textServer = new System.Windows.Forms.TextBox();
		this.lblServiceName = new System.Windows.Forms.Label();
		this.textServiceName = new System.Windows.Forms.TextBox();
		this.btnDB = new System.Windows.Forms.Button();
		this.btnCancel = new System.Windows.Forms.Button();
		this.btnOk = new System.Windows.Forms.Button();
		this.m_dataSet = new ClientSettingsDataSet();
		this.chkEncryptConn = new System.Windows.Forms.CheckBox();
		this.groupBox1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.m_dataSet)).BeginInit();
		this.SuspendLayout();
		// 
		// textPort
		// 
		this.textPort.Location = new System.Drawing.Point(234, 67);
		this.textPort.MaxLength = 5;
		this.textPort.Name = "textPort";
		this.textPort.Size = new System.Drawing.Size(124, 20);
		this.textPort.TabIndex = 2;
		// 
		// groupBox1
		// 
		this.groupBox1.Controls.Add(this.radHTTP);
		this.groupBox1.Controls.Add(this.radTCP);
		this.groupBox1.Controls.Add(this.radIPC);
		this.groupBox1.Location = new System.Drawing.Point(19, 23);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.Size = new System.Drawing.Size(127, 100);
		this.groupBox1.TabIndex = 0;
		this.groupBox1.TabStop = false;
		this.groupBox1.Text = "Connection";
		// 
		// radHTTP
		// 
		this.radHTTP.AutoSize = true;
		this.radHTTP.Location = new System.Drawing.Point(6, 65);
		this.radHTTP.Name = "radHTTP";
		this.radHTTP.Size = new System.Drawing.Size(79, 17);
		this.radHTTP.TabIndex = 2;
		this.radHTTP.TabStop = true;
		this.radHTTP.Text = "HTTP/SOAP";
		this.radHTTP.UseVisualStyleBackColor = true;
		// 
		// radTCP
		// 
		this.radTCP.AutoSize = true;
		this.radTCP.Location = new System.Drawing.Point(6, 42);
		this.radTCP.Name = "radTCP";
		this.radTCP.Size = new System.Drawing.Size(46, 17);
		this.radTCP.TabIndex = 2;
		this.radTCP.TabStop = true;
		this.radTCP.Text = "TCP";
		this.radTCP.UseVisualStyleBackColor = true;
		// 
		// radIPC
		// 
		this.radIPC.AutoSize = true;
		this.radIPC.Location = new System.Drawing.Point(6, 19);
		this.radIPC.Name = "radIPC";
		this.radIPC.Size = new System.Drawing.Size(54, 17);
		this.radIPC.TabIndex = 2;
		this.radIPC.TabStop = true;
		this.radIPC.Text = "IPC";
		this.radIPC.UseVisualStyleBackColor = true;
		// 
		// lblPort
		// 
		this.lblPort.AutoSize = true;
		this.lblPort.Location = new System.Drawing.Point(173, 70);
		this.lblPort.Name = "lblPort";
		this.lblPort.Size = new System.Drawing.Size(61, 13);
		this.lblPort.TabIndex = 2;
		this.lblPort.Text = "Port number";
		// 
		// textServer
		// 
		this.textServer.Location = new System.Drawing.Point(234, 41);
		this.textServer.MaxLength = 20;
		this.textServer.Name = "textServer";
		this.textServer.Size = new System.Drawing.Size(124, 20);
		this.textServer.TabIndex = 1;
		// 
		// lblServerName
		// 
		this.lblServerName.AutoSize = true;
		this.lblServerName.Location = new System.Drawing.Point(162, 44);
		this.lblServerName.Name = "lblServerName";
		this.lblServerName.Size = new System.Drawing.Size(72, 13);
		this.lblServerName.TabIndex = 4;
		this.lblServerName.Text = "Server name";
		// 
		// textServiceName
		// 
		this.textServiceName.Location = new System.Drawing.Point(234, 93);
		this.textServiceName.MaxLength = 20;
		this.textServiceName.Name = "textServiceName";
		this.textServiceName.Size = new System.Drawing.Size(124, 20);
		this.textServiceName.TabIndex = 3;
		// 
		// lblServiceName
		// 
		this.lblServiceName.AutoSize = true;
		this.lblServiceName.Location = new System.Drawing.Point(157, 96);
		this.lblServiceName.Name = "lblServiceName";
		this.lblServiceName.Size = new System.Drawing.Size(77, 13);
		this.lblServiceName.TabIndex = 6;
		this.lblServiceName.Text = "Service name";
		// 
		// btnDB
		// 
		this.btnDB.Location = new System.Drawing.Point(19, 139);
		this.btnDB.Name = "btnDB";
		this.btnDB.Size = new System.Drawing.Size(113, 23);
		this.btnDB.TabIndex = 7;
		this.btnDB.Text = "Database Server...";
		this.btnDB.UseVisualStyleBackColor = true;
		this.btnDB.Click += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			ushort port;
			if (!TryGetPort(out port))
				return;
			DialogHost dlg = new DialogHost(new ConnectionTestForm(m_session, ObdeTra.DBSignOff.Client.Properties.Settings.Default.IpcPortName,
				ObdeTra.DBSignOff.Client.Properties.Settings.Default.IpcCallBackPortName, GetProtocol(),
				port, textServer.Text, textServiceName.Text, chkEncryptConn.Checked));
			dlg.ShowDialog(this);
			dlg.Dispose();
		});
		// 
		// btnCancel
		// 
		this.btnCancel.Location = new System.Drawing.Point(202, 190);
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new System.Drawing.Size(75, 23);
		this.btnCancel.TabIndex = 8;
		this.btnCancel.Text = "&Cancel";
		this.btnCancel.UseVisualStyleBackColor = true;
		this.btnCancel.Click += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			ParentForm.Close();
		});
		// 
		// btnOk
		// 
		this.btnOk.Location = new System.Drawing.Point(283, 190);
		this.btnOk.Name = "btnOk";
		this.btnOk.Size = new System.Drawing.Size(75, 23);
		this.btnOk.TabIndex = 9;
		this.btnOk.Text = "&OK";
		this.btnOk.UseVisualStyleBackColor = true;
		this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
		// 
		// m_dataSet
		// 
		this.m_dataSet.DataSetName = "AppDataSet";
		this.m_dataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
		// 
		// chkEncryptConn
		// 
		this.chkEncryptConn.AutoSize = true;
		this.chkEncryptConn.Location = new System.Drawing.Point(176, 139);
		this.chkEncryptConn.Name = "chkEncryptConn";
		this.chkEncryptConn.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		this.chkEncryptConn.Size = new System.Drawing.Size(119, 17);
		this.chkEncryptConn.TabIndex = 10;
		this.chkEncryptConn.Text = "Encrypt connection";
		this.chkEncryptConn.UseVisualStyleBackColor = true;
		// 
		// ServerConnectionSettingsForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.chkEncryptConn);
		this.Controls.Add(this.btnOk);
		this.Controls.Add(this.btnCancel);
		this.Controls.Add(this.btnDB);
		this.Controls.Add(this.lblServiceName);
		this.Controls.Add(this.textServiceName);
		this.Controls.Add(this.lblServerName);
		this.Controls.Add(this.textServer);
		this.Controls.Add(this.lblPort);
		this.Controls.Add(this.groupBox1);
		this.Controls.Add(this.textPort);
		this.Name = "ProjConnectionWizardPage";
		this.Size = new System.Drawing.Size(381, 216);
		this.Load += new System.EventHandler(this.ServerConnectionSettingsForm_Load);
		this.groupBox1.ResumeLayout(false);
		this.groupBox1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.m_dataSet)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();

	}
	#endregion

	/// <summary>
	/// Subscribes here and not in the constructor, because ParentForm exists only once the control
	/// is hosted.
	/// </summary>
	private void ServerConnectionSettingsForm_Load(object sender, EventArgs e)
	{
		ParentForm.FormClosing +=new FormClosingEventHandler(OnParentForm_Closing);
	}

	private void OnParentForm_Closing(object sender, FormClosingEventArgs e)
	{
		// Closes the remoting connection whether the dialog ends through OK, Cancel or the window
		// frame.
		m_session.GetRemotingClient().CloseConnection();
	}

	/// <summary>
	/// Checked in the order IPC, HTTP, TCP; if no button is checked, Http is returned.
	/// </summary>
	private ConnectionSettings.Protocol GetProtocol()
	{
		if (radIPC.Checked)
		{
			return ConnectionSettings.Protocol.Ipc;
		}
		else if (radHTTP.Checked)
		{
			return ConnectionSettings.Protocol.Http;
		}
		else if (radTCP.Checked)
		{
			return ConnectionSettings.Protocol.Tcp;
		}
		else
		{
			// default is http
			return ConnectionSettings.Protocol.Http;
		}
	}

    /// <summary>
    /// Clears all three buttons and checks one. A value other than Ipc, Http or Tcp leaves none
    /// checked, which GetProtocol then reads as Http.
    /// </summary>
    private void PopulateProtocolRadioButtons(ConnectionSettings.Protocol prot)
	{
		// clear
		radIPC.Checked = false;
		radHTTP.Checked = false;
		radTCP.Checked = false;

		switch (prot)
		{
			case ConnectionSettings.Protocol.Ipc:
				radIPC.Checked = true;
				break;
			case ConnectionSettings.Protocol.Http:
				radHTTP.Checked = true;
				break;
			case ConnectionSettings.Protocol.Tcp:
				radTCP.Checked = true;
				break;
		}
	}
}
