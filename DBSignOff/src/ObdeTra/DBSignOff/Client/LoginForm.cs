/*
 * Signs the user in with the server settings held by the session, then closes its hosting dialog
 * with OK on success or Cancel on exit. Login takes the first server connection row and registers
 * the remoting client's channel with it and the typed credentials. Only after that succeeds does
 * it store the role-based access rights. Any exception becomes a message box and leaves the dialog
 * open.
 */
using System;
using System.Windows.Forms;


namespace ObdeTra.DBSignOff {
	namespace Client {
		public sealed class LoginForm : ScriptBrowserControl
		{
			public LoginForm()
			{
				InitializeComponent();
			}

			/// <summary>
			/// Only this constructor sets the session that Login reads, while the parameterless one
			/// just builds the controls.
			/// </summary>
			public LoginForm(AppSession session) : this()
			{
				appSession = session;
			}

			private AppSession appSession;
			private System.ComponentModel.IContainer components;
			private TextBox loginIdTextBox;
			private TextBox passwordTextBox;
			private Button okButton;
			private Button exitButton;
			private Label loginIdLabel;
			private Label passwordLabel;

			private void OnPasswordKeyPress(object sender, KeyPressEventArgs e)
			{
				if (e.KeyChar == '\r')
				{
					Login(sender, e);
				}
			}

			private void Login(object sender, EventArgs e)
			{
				System.Windows.Forms.Cursor previousCursor = Cursor;
				Cursor = System.Windows.Forms.Cursors.WaitCursor;
				String errorMessage = String.Empty;
				try
				{
					// The stored int protocol is cast back to the Protocol enum. If this call
					// throws, the access rights below are not set and the dialog stays open.
					appSession.GetRemotingClient().RegisterClientChannel(Properties.Settings.Default.IpcPortName, Properties.Settings.Default.IpcCallBackPortName, (ObdeTra.DBSignOff.RemotingLibrary.ConnectionSettings.Protocol)appSession.GetServerConnectionRow().ConnProtocol, appSession.GetServerConnectionRow().CommPort, appSession.GetServerConnectionRow().ServerName, appSession.GetServerConnectionRow().ServiceName, appSession.GetServerConnectionRow().IsEncryptedConn, loginIdTextBox.Text, passwordTextBox.Text);
					appSession.SetAccessRights(new RoleChecker(appSession.GetRemotingClient().UserRole));
					ParentForm.DialogResult = DialogResult.OK;
				}
				catch (Exception ex)
				{
					errorMessage = ex.Message;
				}
				finally
				{
					if (errorMessage.Length > 0)
					{
						// The exception's text is passed as the argument of the resource format
						// string.
						MessageBox.Show(this, String.Format(StringResources.GetString(-1782763801), errorMessage), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
				}
				// The saved cursor comes back only after the message box has been closed.
				Cursor = previousCursor;
			}

			protected override void Dispose(Boolean disposing)
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}

			/// <summary>
			/// The Enter handlers are attached when the control loads, so pressing Enter in either
			/// box calls Login just as the OK button does.
			/// </summary>
			private void InitializeComponent()
			{
				loginIdTextBox = new TextBox();
				passwordTextBox = new TextBox();
				okButton = new Button();
				exitButton = new Button();
				loginIdLabel = new Label();
				passwordLabel = new Label();
				SuspendLayout();
				loginIdTextBox.Location = new System.Drawing.Point(77, 21);
				loginIdTextBox.MaxLength = 20;
				loginIdTextBox.Name = StringResources.GetString(-1782766312);
				loginIdTextBox.Size = new System.Drawing.Size(151, 20);
				loginIdTextBox.TabIndex = 0;
				passwordTextBox.Location = new System.Drawing.Point(77, 60);
				passwordTextBox.MaxLength = 15;
				passwordTextBox.Name = StringResources.GetString(-1782765825);
				passwordTextBox.PasswordChar = '*';
				passwordTextBox.Size = new System.Drawing.Size(151, 20);
				passwordTextBox.TabIndex = 1;
				okButton.Location = new System.Drawing.Point(153, 110);
				okButton.Name = StringResources.GetString(-1782763777);
				okButton.Size = new System.Drawing.Size(75, 23);
				okButton.TabIndex = 2;
				okButton.Text = StringResources.GetString(-1782773857);
				okButton.UseVisualStyleBackColor = true;
				okButton.Click += Login;
				exitButton.Location = new System.Drawing.Point(8, 110);
				exitButton.Name = StringResources.GetString(-1782770968);
				exitButton.Size = new System.Drawing.Size(75, 23);
				exitButton.TabIndex = 3;
				exitButton.Text = StringResources.GetString(-1782770952);
				exitButton.UseVisualStyleBackColor = true;
				exitButton.Click += (sender, e) =>
				{
					ParentForm.DialogResult = DialogResult.Cancel;
				};
				loginIdLabel.AutoSize = true;
				loginIdLabel.Location = new System.Drawing.Point(8, 24);
				loginIdLabel.Name = StringResources.GetString(-1782772586);
				loginIdLabel.Size = new System.Drawing.Size(63, 13);
				loginIdLabel.TabIndex = 4;
				loginIdLabel.Text = StringResources.GetString(-1782766648);
				passwordLabel.AutoSize = true;
				passwordLabel.Location = new System.Drawing.Point(15, 63);
				passwordLabel.Name = StringResources.GetString(-1782770255);
				passwordLabel.Size = new System.Drawing.Size(56, 13);
				passwordLabel.TabIndex = 5;
				passwordLabel.Text = StringResources.GetString(-1782765938);
				AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
				AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				Controls.Add(passwordLabel);
				Controls.Add(loginIdLabel);
				Controls.Add(exitButton);
				Controls.Add(okButton);
				Controls.Add(passwordTextBox);
				Controls.Add(loginIdTextBox);
				Name = StringResources.GetString(-1782763890);
				Size = new System.Drawing.Size(236, 150);
				Load += (sender, e) =>
				{
					loginIdTextBox.KeyPress += (keySender, keyArgs) =>
					{
						if (keyArgs.KeyChar == '\r')
						{
							Login(keySender, keyArgs);
						}
					};
					passwordTextBox.KeyPress += OnPasswordKeyPress;
				};
				ResumeLayout(false);
				PerformLayout();
			}
		}
	}
}
