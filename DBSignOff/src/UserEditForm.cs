/*
 * Lets a user be created or edited in a panel. The constructor fetches the users table, Load picks
 * or creates the row and fills the fields, and Apply writes the fields back to the row and saves
 * the changes through the session's remote proxy. The row, the table, the session and the change
 * flags live in fields this class sets but does not declare. Load disables Apply and attaches the
 * change handlers, and a successful save disables Apply again.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.Utilities;

/// <summary>
/// Adds a user (opened on the Users folder) or edits one (opened on a user node): name, password,
/// role and whether the user is disabled, saved through the users table.
/// </summary>
public sealed class UserEditForm : ScriptBrowserControl
{
    private System.ComponentModel.IContainer components;
    private Label userNameLabel;
    private TextBox userNameTextBox;
    private Label passwordLabel;
    private TextBox passwordTextBox;
    private Label roleLabel;
    private ComboBox roleComboBox;
    private CheckBox disabledCheckBox;
    private Button closeButton;
    private Button applyButton;

    /// <summary>
    /// Fetches the users table once; edits apply to that copy until they are saved.
    /// </summary>
    public UserEditForm(AppSession appSession, TreeNode node)
    {
        InitializeComponent();
        session = appSession;
        currentNode = node;
        users = appSession.GetRemotingClient().RemoteDataProxy.GetUsers();
    }

    private void UserEditForm_Load(object sender, EventArgs e)
    {
        // A folder tag means the panel opened on the Users folder. NewUsersRow makes a detached
        // row that is not in the table yet. UserID -1 only holds a place until Apply asks the
        // server for an ID.
        if (currentNode.Tag is PlaceHolderDS.FolderRow)
        {
            user = users.NewUsersRow();
            user.UserID = -1;
            user.UserName = string.Empty;
            user.RoleID = (int)AuthenticationDS.UserRoles.Developer;
        }
        else if (ValidateNodeSelection(currentNode) == false)
        {
            // Returning here skips filling the fields and attaching the change handlers.
            return;
        }
        userNameTextBox.Text = user.UserName;
        // RoleID is stored as an int, but the combo box holds UserRoles values, so it is converted
        // to the enum for SelectedItem to match one of the items.
        roleComboBox.SelectedItem = EnumConverter.Int32ToEnum<AuthenticationDS.UserRoles>(user.RoleID);
        disabledCheckBox.Checked = user.IsDisabled;
        isEditable = true;
        saveButton = applyButton;
        applyButton.Enabled = false;
        hasChanges = false;
        // The handlers are attached only after the fields are filled, so filling them does not
        // count as a change.
        userNameTextBox.TextChanged += OnFieldChanged;
        passwordTextBox.TextChanged += OnFieldChanged;
        roleComboBox.SelectedIndexChanged += OnFieldChanged;
        disabledCheckBox.CheckedChanged += OnFieldChanged;
    }

    /// <summary>
    /// A name is required, and a password for a new user; an empty password box keeps the
    /// password an existing user has. A new user gets a server-issued ID at its first save.
    /// </summary>
    private void applyButton_Click(object sender, EventArgs e)
    {
        // A row stays Detached until AddUsersRow, which runs only on the first successful save, so
        // this tells a new user from a stored one.
        bool isNew = user.RowState == DataRowState.Detached;
        if (userNameTextBox.Text.Trim().Length == 0 || (isNew && passwordTextBox.Text.Length == 0))
        {
            MessageBox.Show("Please enter a user name and a password.", String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        user.UserName = userNameTextBox.Text.Trim();
        // The cast works because the items are UserRoles values, and the list style lets only
        // those be chosen.
        user.RoleID = (int)roleComboBox.SelectedItem;
        user.IsDisabled = disabledCheckBox.Checked;
        if (passwordTextBox.Text.Length > 0)
        {
            user.Password = Credentials.Encrypt(passwordTextBox.Text);
        }
        try
        {
            if (isNew)
            {
                // The row gets its real ID before it is added to the table, replacing the -1 set
                // in Load.
                user.UserID = session.GetRemotingClient().RemoteDataProxy.GetNextUniqueID();
                users.AddUsersRow(user);
            }
            // Only the changed rows are sent. The server's returned table replaces the local copy.
            users = session.GetRemotingClient().RemoteDataProxy.SaveUsersDataChanges((AuthenticationDS.UsersDataTable)users.GetChanges());
            // The row is looked up again in the returned table so that later edits change that
            // table's row and not the old one.
            user = users.FindByUserID(user.UserID);
        }
        catch (Exception ex)
        {
            MessageBox.Show(String.Format("The user could not be saved: {0}", ex.Message), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }
        // Clearing the box means a later Apply without a new password keeps the one just saved.
        passwordTextBox.Text = string.Empty;
        applyButton.Enabled = false;
        hasChanges = false;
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
    /// Besides layout, this shows each role by its enum description through the Format event,
    /// closes the parent form on Close, and hooks Load.
    /// </summary>
    private void InitializeComponent()
    {
        userNameLabel = new Label();
        userNameTextBox = new TextBox();
        passwordLabel = new Label();
        passwordTextBox = new TextBox();
        roleLabel = new Label();
        roleComboBox = new ComboBox();
        disabledCheckBox = new CheckBox();
        closeButton = new Button();
        applyButton = new Button();
        SuspendLayout();
        userNameLabel.AutoSize = true;
        userNameLabel.Location = new System.Drawing.Point(8, 24);
        userNameLabel.Name = "userNameLabel";
        userNameLabel.Text = "User name";
        userNameTextBox.Location = new System.Drawing.Point(77, 21);
        userNameTextBox.MaxLength = 20;
        userNameTextBox.Name = "userNameTextBox";
        userNameTextBox.Size = new System.Drawing.Size(151, 20);
        userNameTextBox.TabIndex = 0;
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
        roleLabel.AutoSize = true;
        roleLabel.Location = new System.Drawing.Point(8, 82);
        roleLabel.Name = "roleLabel";
        roleLabel.Text = "Role";
        roleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        roleComboBox.FormattingEnabled = true;
        roleComboBox.Items.AddRange(new object[] { AuthenticationDS.UserRoles.Admin, AuthenticationDS.UserRoles.DBA, AuthenticationDS.UserRoles.Developer });
        roleComboBox.Format += delegate(object sender, ListControlConvertEventArgs e) { e.Value = EnumConverter.GetEnumDescription((Enum)e.ListItem); };
        roleComboBox.Location = new System.Drawing.Point(77, 79);
        roleComboBox.Name = "roleComboBox";
        roleComboBox.Size = new System.Drawing.Size(151, 21);
        roleComboBox.TabIndex = 2;
        disabledCheckBox.AutoSize = true;
        disabledCheckBox.Location = new System.Drawing.Point(77, 106);
        disabledCheckBox.Name = "disabledCheckBox";
        disabledCheckBox.TabIndex = 3;
        disabledCheckBox.Text = "Disabled";
        disabledCheckBox.UseVisualStyleBackColor = true;
        closeButton.Location = new System.Drawing.Point(8, 135);
        closeButton.Name = "closeButton";
        closeButton.Size = new System.Drawing.Size(75, 23);
        closeButton.TabIndex = 5;
        closeButton.Text = "&Close";
        closeButton.UseVisualStyleBackColor = true;
        closeButton.Click += new EventHandler(delegate(object sender, EventArgs e) { ParentForm.Close(); });
        applyButton.Location = new System.Drawing.Point(153, 135);
        applyButton.Name = "applyButton";
        applyButton.Size = new System.Drawing.Size(75, 23);
        applyButton.TabIndex = 4;
        applyButton.Text = "&Apply";
        applyButton.UseVisualStyleBackColor = true;
        applyButton.Click += new EventHandler(applyButton_Click);
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(userNameLabel);
        Controls.Add(userNameTextBox);
        Controls.Add(passwordLabel);
        Controls.Add(passwordTextBox);
        Controls.Add(roleLabel);
        Controls.Add(roleComboBox);
        Controls.Add(disabledCheckBox);
        Controls.Add(closeButton);
        Controls.Add(applyButton);
        Name = "UserEditForm";
        Size = new System.Drawing.Size(236, 170);
        Text = "User";
        Load += new EventHandler(UserEditForm_Load);
        ResumeLayout(false);
        PerformLayout();
    }
}
