/*
 * Lets the signed-in user set a new password: the two masked boxes must match, and OK encrypts the
 * text with Credentials.Encrypt and sends it to the remote data proxy. The constructor that takes
 * an AppSession fetches the users table. Load then finds the signed-in user's row, unless the user
 * name equals the special resource name, whose password goes through ChangeAdminPassword instead.
 * Load reads session, so the AppSession constructor is the one to use at run time.
 */
using System;
using System.Windows.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.Utilities;

public sealed class ChangePasswordForm : ScriptBrowserControl
{
  #region Private State

  private System.ComponentModel.IContainer components;
  private System.Windows.Forms.Button btnCancel;
  private System.Windows.Forms.Button btnOK;
  private System.Windows.Forms.Label lblConfirm;
  private System.Windows.Forms.TextBox txtConfirm;
  private System.Windows.Forms.TextBox txtNewPassword;
  private System.Windows.Forms.Label lblNewPassword;

  #endregion

  #region Constructor/Cleanup

  public ChangePasswordForm(AppSession appSession)
    : this()
  {
    session = appSession;
    // Fetched once here; each successful save replaces it with the table the server returns.
    users = appSession.GetRemotingClient().RemoteDataProxy.GetUsers();
  }

  public ChangePasswordForm()
  {
    InitializeComponent();
  }

  #endregion

  #region Private Functions

  /// <summary>
  /// An empty new password sends nothing and returns false, and so does a confirmation that does
  /// not match, after telling the user. For the special user name, the admin call is used and the
  /// users table is left untouched. Every other user relies on the user row found in Load.
  /// </summary>
  private bool UpdateChanges()
  {
    if (txtNewPassword.Text.Length > 0)
    {
      // Any nonzero CompareTo result counts as a mismatch. Both boxes keep their text so the user
      // can retype.
      if (txtConfirm.Text.CompareTo(txtNewPassword.Text) != 0)
      {
        MessageBox.Show(StringResources.GetString(-1782765798));
        return false;
      }
      if (session.GetRemotingClient().UserName == StringResources.GetString(-1782765810))
      {
        session.GetRemotingClient().RemoteDataProxy.ChangeAdminPassword(
          Credentials.Encrypt(txtNewPassword.Text));
        return true;
      }
      // Setting Password marks the row Modified, so GetChanges in SaveUsersDataSetChanges picks it
      // up.
      user.Password = Credentials.Encrypt(txtNewPassword.Text);
      return SaveUsersDataSetChanges();
    }
    return false;
  }

  /// <summary>
  /// Sends only the changed rows, then takes the table the server returns and finds the user again
  /// by UserID, because the old row belongs to the replaced table. Any exception is shown and
  /// reported as false, and the local table is left as it was.
  /// </summary>
  private bool SaveUsersDataSetChanges()
  {
    AuthenticationDS.UsersDataTable delta = (AuthenticationDS.UsersDataTable) users.GetChanges();
    try
    {
      users = session.GetRemotingClient().RemoteDataProxy.SaveUsersDataChanges(delta);
      user = users.FindByUserID(user.UserID);
    }
    catch (Exception ex)
    {
      MessageBox.Show(String.Format("ERROR: Error Saving User Profile - {0}.",ex.Message));
      return false;
    }
    
    return true;
  }

  #endregion

  #region Protected Functions

  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  #endregion

  #region Private Implementation

  /// <summary>
  /// Only a save that succeeds clears both boxes, disables OK and marks the control unchanged. On
  /// false the typed text stays.
  /// </summary>
  private void OKButton_Click(object sender, EventArgs e)
  {
    if (UpdateChanges())
    {
      txtNewPassword.Text = string.Empty; 
      txtConfirm.Text = string.Empty;
      btnOK.Enabled = false;
      hasChanges = false;
    }
  }

  /// <summary>
  /// With unsaved changes, Yes closes only if the save succeeds, Cancel keeps the control open, and
  /// No falls to the default branch and closes without saving.
  /// </summary>
  private void CancelButton_Click(object sender, EventArgs e)
  {
    if (hasChanges)
    {
      DialogResult dialogResult = MessageBox.Show("The password has changed." +
          "\nDo you want to save the contents before closing?", 
          String.Empty, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
      switch (dialogResult)
      {
        case DialogResult.Yes:
          if (UpdateChanges())
          {
            ParentForm.Close();
          }
          break;
        case DialogResult.Cancel:
          break;
        default:
          ParentForm.Close();
          break;
      }
    }
    else
      ParentForm.Close();
  }

  #endregion

  #region Component Designer generated code

  /// <summary>
  /// The Load handler wires the mismatch check to the confirm box's Leave and takes element 0 of
  /// FindByUserName's result, so a user name with no row throws there. It starts with OK disabled
  /// and hasChanges false, and hooks TextChanged only on the new-password box.
  /// </summary>
  private void InitializeComponent()
  {
    this.btnCancel = new System.Windows.Forms.Button();
    this.btnOK = new System.Windows.Forms.Button();
    this.lblConfirm = new System.Windows.Forms.Label();
    this.txtConfirm = new System.Windows.Forms.TextBox();
    this.txtNewPassword = new System.Windows.Forms.TextBox();
    this.lblNewPassword = new System.Windows.Forms.Label();
    this.SuspendLayout();
    // 
    // btnCancel
    // 
    this.btnCancel.Location = new System.Drawing.Point(47, 91);
    this.btnCancel.Name = "btnCancel";
    this.btnCancel.Size = new System.Drawing.Size(75, 23);
    this.btnCancel.TabIndex = 22;
    this.btnCancel.Text = "Cancel";
    this.btnCancel.UseVisualStyleBackColor = true;
    this.btnCancel.Click += new System.EventHandler(this.CancelButton_Click);
    // 
    // btnOK
    // 
    this.btnOK.Location = new System.Drawing.Point(128, 91);
    this.btnOK.Name = StringResources.GetString(-1782773491);
    this.btnOK.Size = new System.Drawing.Size(75, 23);
    this.btnOK.TabIndex = 21;
    this.btnOK.Text = StringResources.GetString(-1782772341);
    this.btnOK.UseVisualStyleBackColor = true;
    this.btnOK.Click += new System.EventHandler(this.OKButton_Click);
    // 
    // lblConfirm
    // 
    this.lblConfirm.AutoSize = true;
    this.lblConfirm.Location = new System.Drawing.Point(11, 52);
    this.lblConfirm.Name = StringResources.GetString(-1782771065);
    this.lblConfirm.Size = new System.Drawing.Size(93, 13);
    this.lblConfirm.TabIndex = 20;
    this.lblConfirm.Text = StringResources.GetString(-1782765868);
    // 
    // txtConfirm
    // 
    this.txtConfirm.Location = new System.Drawing.Point(105, 49);
    this.txtConfirm.Name = StringResources.GetString(-1782765843);
    this.txtConfirm.PasswordChar = '*';
    this.txtConfirm.Size = new System.Drawing.Size(121, 20);
    this.txtConfirm.TabIndex = 19;
    // 
    // txtNewPassword
    // 
    this.txtNewPassword.Location = new System.Drawing.Point(105, 23);
    this.txtNewPassword.Name = StringResources.GetString(-1782765825);
    this.txtNewPassword.PasswordChar = '*';
    this.txtNewPassword.Size = new System.Drawing.Size(121, 20);
    this.txtNewPassword.TabIndex = 18;
    // 
    // lblNewPassword
    // 
    this.lblNewPassword.AutoSize = true;
    this.lblNewPassword.Location = new System.Drawing.Point(48, 26);
    this.lblNewPassword.Name = StringResources.GetString(-1782773457);
    this.lblNewPassword.Size = new System.Drawing.Size(56, 13);
    this.lblNewPassword.TabIndex = 17;
    this.lblNewPassword.Text = StringResources.GetString(-1782765938);
    // 
    // ChangePasswordForm
    // 
    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.Controls.Add(this.btnCancel);
    this.Controls.Add(this.btnOK);
    this.Controls.Add(this.lblConfirm);
    this.Controls.Add(this.txtConfirm);
    this.Controls.Add(this.txtNewPassword);
    this.Controls.Add(this.lblNewPassword);
    this.Name = StringResources.GetString(-1782765922);
    this.Size = new System.Drawing.Size(248, 135);
    this.Load += new System.EventHandler(delegate(object sender, System.EventArgs e)
    {
      txtConfirm.Leave += new System.EventHandler(delegate(object leaveSender, System.EventArgs leaveArgs)
      {
        if (txtConfirm.Text.CompareTo(txtNewPassword.Text) != 0)
        {
          MessageBox.Show(StringResources.GetString(-1782765798));
          txtNewPassword.Text = string.Empty;
          txtConfirm.Text = string.Empty;
          hasChanges = false;
          btnOK.Enabled = false;
        }
      });

      if (session.GetRemotingClient().UserName != StringResources.GetString(-1782765810))
      {
        user = users.FindByUserName(session.GetRemotingClient().UserName, false, false)[0];
      }

      btnOK.Enabled = false;
      isEditable = true;
      saveButton = btnOK;
      hasChanges = false;
      txtNewPassword.TextChanged += new System.EventHandler(OnFieldChanged);
    });
    this.ResumeLayout(false);
    this.PerformLayout();
  }

  #endregion
}
