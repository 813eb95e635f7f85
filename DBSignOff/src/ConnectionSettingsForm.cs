/*
 * Edits a list of saved database connections, each with a name, description, provider kind and
 * encrypted connection string. The list box is bound to the session's connection table. Selecting
 * an entry decrypts its string and splits it into key/value rows in the grid. Saving rebuilds the
 * string from those rows, encrypts it and asks the session to persist settings. The isEditable
 * flag is cleared while controls are filled from code, so change events don't enable Save, and set
 * again afterwards. EncryptString and DecryptString share one fixed key and IV from GetKeyAndIV,
 * so a string stored by one can be read back by the other.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;


/// <summary>
/// Hosted inside a parent form: the Close button closes ParentForm rather than this control.
/// </summary>
public sealed class ConnectionSettingsForm : ScriptBrowserControl
{
    /// <summary>
    /// The session's connection table, which the list box is bound to and which SaveSettings
    /// persists.
    /// </summary>
    private ClientSettingsDataSet.DbConnectionsDataTable ConfigurationCollection;
    /// <summary>
    /// The row being edited; after cmdNew it is a detached row that is not yet in
    /// ConfigurationCollection.
    /// </summary>
    private ClientSettingsDataSet.DbConnectionsRow SelectedConfiguration;

    private System.ComponentModel.IContainer components;
    private ListBox lstConfigurations;
    private Label lblConfigurations;
    private Button btnNew;
    private Panel pnlConfigGroup;
    private Button btnDelete;
    private Label lblName;
    private TextBox tbName;
    private DataGridView gridDetails;
    private DataGridViewTextBoxColumn colKey;
    private DataGridViewTextBoxColumn colValue;
    private Button btnSave;
    private Label lblDetails;
    private Button btnBuildConnectionString;
    private GroupBox grpProvider;
    private RadioButton rdoOleDB;
    private RadioButton rdoOracle;
    private RadioButton rdoSqlNative10;
    private RadioButton rdoSqlNative;
    private Label lblDescription;
    private TextBox tbDescription;
    private Button btnCancel;
    private Button btnClose;

    public ConnectionSettingsForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to the designer constructor first, then stores the session that OnLoad reads.
    /// </summary>
    public ConnectionSettingsForm(AppSession appSession): this( )
    {
        session = appSession;
    }


    /// <summary>
    /// Runs on Load: binds the list, caps the text boxes at the schema column lengths, and keeps
    /// the editing panel disabled until a row is chosen or created. Each change event enables Save
    /// only while isEditable is true, so refills done by the Load methods don't mark the record
    /// dirty.
    /// </summary>
    private void OnLoad(object sender, EventArgs e)
    {
        ConfigurationCollection = session.GetConnectionTable();
        LoadConfigurations();
                    
        this.tbName.MaxLength = session.GetConnectionTable().GetNameColumn().MaxLength;
        this.tbDescription.MaxLength = session.GetConnectionTable().GetDescriptionColumn().MaxLength;

        this.pnlConfigGroup.Enabled = false;
        this.isEditable = true;


        this.saveButton = btnSave;
        this.tbName.TextChanged += OnFieldChanged;
        this.tbDescription.TextChanged += OnFieldChanged;
        this.rdoSqlNative.CheckedChanged += OnFieldChanged;
        this.rdoSqlNative10.CheckedChanged += OnFieldChanged;
        this.rdoOracle.CheckedChanged += OnFieldChanged;
        this.rdoOleDB.CheckedChanged += OnFieldChanged;
        this.gridDetails.CellValueChanged += delegate(Object sender1, DataGridViewCellEventArgs e1) { if (isEditable) btnSave.Enabled = true; };
        this.gridDetails.RowsAdded += gridDetails_RowsAdded;
        this.gridDetails.RowsRemoved += delegate(Object sender1, DataGridViewRowsRemovedEventArgs e1) { if (isEditable) btnSave.Enabled = true; };
        this.gridDetails.CellFormatting += gridDetails_CellFormatting;

        gridDetails.RowHeadersWidth=30;
    }


    /// <summary>
    /// Setting SelectedIndex to -1 after binding leaves nothing selected, so the panel starts
    /// empty.
    /// </summary>
    private void LoadConfigurations()
    {
        this.lstConfigurations.DataSource = ConfigurationCollection;
        this.lstConfigurations.ValueMember = StringResources.GetString(-1782774136);
        this.lstConfigurations.DisplayMember = StringResources.GetString(-1782774115);
        this.lstConfigurations.SelectedIndex = -1;
    }

    private void gridDetails_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
        if (!isEditable) return;
        btnSave.Enabled = true;
    }

    /// <summary>
    /// Casts the selected value to int and looks up the row by that ConnectionID; with no selection
    /// it clears and locks the panel. Save is disabled either way because the shown data now
    /// matches the stored row.
    /// </summary>
    private void lstConfigurations_SelectedValueChanged(object sender, EventArgs e)
    {
        if (!isEditable) return;
        if (((ListBox)sender).SelectedIndex > -1)
        {
            SelectedConfiguration = ConfigurationCollection.FindByConnectionID((int)((ListBox)sender).SelectedValue);
            LoadConfigurationData(SelectedConfiguration);
        }
        else
        {
            ClearConfigurationData();
            pnlConfigGroup.Enabled = false;
        }
        btnSave.Enabled = false;

    }

    /// <summary>
    /// Masks the value column for display only, when the key is password or pwd in any letter case;
    /// the cell value stays plain, so GetConnectionString still reads the real text. For example a
    /// value of abc shows as three asterisks. The key cell of such a row is also made read-only and
    /// grayed.
    /// </summary>
    private void gridDetails_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
        if (e.ColumnIndex == 1 && e.Value != null)
        {
            if (gridDetails.Rows[e.RowIndex].Cells[0].Value != null && (gridDetails.Rows[e.RowIndex].Cells[0].Value.ToString().ToLower()=="password"||gridDetails.Rows[e.RowIndex].Cells[0].Value.ToString().ToLower()=="pwd" ))
            {
                e.Value = new String('*', e.Value.ToString().Length);
                gridDetails.Rows[e.RowIndex].Cells[0].ReadOnly = true;
                gridDetails.Rows[e.RowIndex].Cells[0].Style.BackColor = Color.LightGray;
            }
        }
    }

    #region Actions

    /// <summary>
    /// Creates a detached row with a unique default name, the SqlNative provider and an encrypted
    /// empty string, then shows it. Clearing the list selection first marks it as new, so cmdSave
    /// adds it to the table. Save starts enabled so the defaults can be stored unchanged.
    /// </summary>
    private void cmdNew_Click(object sender, EventArgs e)
    {
        lstConfigurations.SelectedIndex = -1;
        SelectedConfiguration = ConfigurationCollection.NewDbConnectionsRow();
        SelectedConfiguration.ConnectionName = GetNewName();
        SelectedConfiguration.ConnectionDescription = String.Empty;
        SelectedConfiguration.Provider = (int)ClientSettingsDataSet.ProviderKind.SqlNative;
        SelectedConfiguration.ConnectionString = ConnectionSettingsForm.EncryptString(string.Empty);


        LoadConfigurationData(SelectedConfiguration);

        btnSave.Enabled = true;
    }

    /// <summary>
    /// Copies the shown fields into SelectedConfiguration. A name already used by another row is
    /// either taken over by deleting that row, or rejected so the user can rename. The connection
    /// string comes from the grid, which GetConnectionString also rewrites in normalized form.
    /// </summary>
    private void cmdSave_Click(object sender, EventArgs e)
    {
        this.isEditable = false;

        // Single quotes are doubled because the name sits inside a quoted DataTable filter
        // literal; O'Brien becomes 'O''Brien'.
        ClientSettingsDataSet.DbConnectionsRow[] rs= (ClientSettingsDataSet.DbConnectionsRow[])ConfigurationCollection.Select(String.Format("ConnectionName='{0}'",tbName.Text.Replace("'", "''")));
        if (rs.Length > 0 && rs[0].ConnectionID != SelectedConfiguration.ConnectionID)
        {
            DialogResult result = MessageBox.Show("Another connection with the same name already exists. Override?", String.Empty, MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                // Marks the clashing row deleted so the current row can take its name.
                rs[0].Delete();
            }
            else
            {
                lstConfigurations.SelectedValueChanged -= this.lstConfigurations_SelectedValueChanged;
                lstConfigurations.SelectedValueChanged += this.lstConfigurations_SelectedValueChanged;
                MessageBox.Show("Please save with a unique name.");
                this.isEditable = true;
                return;
            }
        }
        SelectedConfiguration.ConnectionName = tbName.Text;
        SelectedConfiguration.ConnectionDescription = tbDescription.Text;
        SelectedConfiguration.Provider = (int)GetProvider();
        string constr = GetConnectionString();
        SelectedConfiguration.ConnectionString = ConnectionSettingsForm.EncryptString(constr);
        LoadConfigurationDetail(constr);
        
        // An empty selection means the row came from cmdNew and is still detached, so it is added
        // here; an existing row is already in the table.
        if (lstConfigurations.SelectedIndex == -1)
        {
            ConfigurationCollection.AddDbConnectionsRow(SelectedConfiguration);
        }

        // Selects the saved row by its ID so the list follows a new or renamed entry.
        lstConfigurations.SelectedValue = SelectedConfiguration.ConnectionID;
        isEditable = true;
        this.session.SaveSettings();
        btnSave.Enabled = false;
    }

    
    /// <summary>
    /// Asks before deleting the selected row and saves at once; a selected value that matches no
    /// row only shows a warning. Clearing the selection afterwards empties and locks the panel.
    /// </summary>
    private void cmdDelete_Click(object sender, EventArgs e)
    {
        ClientSettingsDataSet.DbConnectionsRow rToDelete = ConfigurationCollection.FindByConnectionID(Convert.ToInt32(lstConfigurations.SelectedValue));
        if (rToDelete == null)
        {
            MessageBox.Show("Unable to find a matching record.", String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        else
        {
            DialogResult result = MessageBox.Show(String.Format("Delete {0} record?", rToDelete.ConnectionName), String.Empty, MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                rToDelete.Delete();
                this.session.SaveSettings();
                lstConfigurations.SelectedIndex = -1;
            }
        }


    }
    /// <summary>
    /// Maps the checked radio button to a provider kind, falling back to SqlNative when none is
    /// checked, as after ClearConfigurationData. The OleDB button maps to ProviderKind.MySql, and
    /// SetProvider uses the same pairing in reverse.
    /// </summary>
    private ClientSettingsDataSet.ProviderKind GetProvider()
    {
        if (rdoSqlNative.Checked)
        {
            return ClientSettingsDataSet.ProviderKind.SqlNative;
        }
        else if (this.rdoSqlNative10.Checked)
        {
            return ClientSettingsDataSet.ProviderKind.SqlNative10;
        }
        else if (this.rdoOracle.Checked)
        {
            return ClientSettingsDataSet.ProviderKind.Oracle;
        }
        else if (this.rdoOleDB.Checked)
        {
            return ClientSettingsDataSet.ProviderKind.MySql;
        }
        else
        {
            return ClientSettingsDataSet.ProviderKind.SqlNative;
        }
    }

    /// <summary>
    /// Unchecks every button first; a kind outside the four cases leaves all of them unchecked,
    /// which GetProvider then reads back as SqlNative.
    /// </summary>
    private void SetProvider(ClientSettingsDataSet.ProviderKind value)
    {
        this.rdoSqlNative.Checked = false;
        this.rdoSqlNative10.Checked = false;
        this.rdoOracle.Checked = false;
        this.rdoOleDB.Checked = false;
        switch (value)
        {
            case ClientSettingsDataSet.ProviderKind.SqlNative:
                this.rdoSqlNative.Checked = true;
                break;
            case ClientSettingsDataSet.ProviderKind.SqlNative10:
                this.rdoSqlNative10.Checked = true;
                break;
            case ClientSettingsDataSet.ProviderKind.Oracle:
                this.rdoOracle.Checked = true;
                break;
            case ClientSettingsDataSet.ProviderKind.MySql:
                this.rdoOleDB.Checked = true;
                break;
        }
    }

    /// <summary>
    /// Only the SqlNative provider opens the Data Link dialog; for other kinds the grid text is
    /// just reparsed. The grid is reloaded and Save enabled only when the result differs from what
    /// the grid holds, so an unchanged result leaves both alone.
    /// </summary>
    private void cmdBuildConnectionString_Click(object sender, EventArgs e)
    {
        string connectionString = this.GetConnectionString();
        ClientSettingsDataSet.ProviderKind provider = this.GetProvider();
        if (provider == ClientSettingsDataSet.ProviderKind.SqlNative)
        {
            this.EditWithDataLinks(ref connectionString);
        }
        // Round-tripping through DbConnectionStringBuilder gives the same formatting
        // GetConnectionString uses, so the comparison below compares like with like.
        DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
        builder.ConnectionString = connectionString;
        if (!builder.ConnectionString.Equals(this.GetConnectionString()))
        {
            this.LoadConfigurationDetail(builder.ConnectionString);
            this.btnSave.Enabled = true;
        }
    }

    /// <summary>
    /// Shows the OLE DB Data Link dialog through COM and returns the edited string through the ref
    /// parameter. An empty string opens a blank dialog via PromptNew, whose result replaces the
    /// connection only when non-null; otherwise PromptEdit edits the existing connection object.
    /// </summary>
    private void EditWithDataLinks(ref string connectionString)
    {
        MSDASC.DataLinks dataLinks = new MSDASC.DataLinks();
        ADODB.Connection connection = new ADODB.Connection();

        try
        {
            object prompted = connection;
            connection.ConnectionString = connectionString;
            if (connection.ConnectionString.Length == 0)
            {
                prompted = dataLinks.PromptNew();
                if (prompted != null)
                {
                    connection = (ADODB.Connection)prompted;
                }
            }
            else
            {
                dataLinks.PromptEdit(ref prompted);
            }
        }
        catch (COMException ex)
        {
            // Only this COM error code leads to a prompt that can clear the string; any other COM
            // error is rethrown to the caller.
            if (ex.ErrorCode == -2147221164)
            {
                DialogResult result = MessageBox.Show("There are no OLE OB Providers installed.\n\nYou must type the connection information manually.\n\nClick OK to clear the Connection String.",
                    String.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    connection.ConnectionString = String.Empty;
                }
            }
            else
            {
                throw;
            }
        }

        // Read after the try block so the value reflects the dialog, the cleared string, or the
        // unchanged input.
        connectionString = connection.ConnectionString;
    }

    /// <summary>
    /// Discards edits by reloading SelectedConfiguration from its row, or, for an unsaved new row,
    /// by clearing and locking the panel.
    /// </summary>
    private void cmdCancel_Click(object sender, EventArgs e)
    {
        if (lstConfigurations.SelectedIndex == -1)
        {
            pnlConfigGroup.Enabled = false;
            ClearConfigurationData();
        }
        else
        {
            LoadConfigurationData(SelectedConfiguration);
        }
        btnSave.Enabled = false;
    }

    private void cmdClose_Click(object sender, EventArgs e)
    {
        this.ParentForm.Close();
    }
    #endregion

    /// <summary>
    /// Splits a connection string into one grid row per key; an empty string leaves the grid empty.
    /// For example, Data Source=x;User ID=y gives two rows. isEditable is cleared so RowsAdded
    /// doesn't enable Save.
    /// </summary>
    private void LoadConfigurationDetail(string connectionString)
    {
        isEditable = false;
        gridDetails.Rows.Clear();
        DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
        builder.ConnectionString = connectionString;
        foreach (string key in builder.Keys)
        {
            gridDetails.Rows.Add(key, builder[key].ToString());
        }
        isEditable = true;
    }

    /// <summary>
    /// Rebuilds the string from the rows that have a key; an empty value cell becomes an empty
    /// string. A key the builder rejects shows its error and is skipped, so the other rows still
    /// count. A key given twice keeps its later value. The grid is then reloaded from the result.
    /// </summary>
    private string GetConnectionString()
    {
        DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
        foreach (DataGridViewRow row in gridDetails.Rows)
        {
            if (row.Cells[0].Value != null)
            {
                try
                {
                    builder.Add(row.Cells[0].Value.ToString(), row.Cells[1].Value == null ? string.Empty : row.Cells[1].Value.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
        LoadConfigurationDetail(builder.ConnectionString);
        return builder.ConnectionString;
    }

    /// <summary>
    /// Blanks every field with isEditable cleared, so the TextChanged and CheckedChanged handlers
    /// don't enable Save.
    /// </summary>
    private void ClearConfigurationData()
    {
        isEditable = false;
        tbName.Text = string.Empty;
        tbDescription.Text = string.Empty;
        rdoSqlNative.Checked = false;
        rdoSqlNative10.Checked = false;
        rdoOracle.Checked = false;
        rdoOleDB.Checked = false;
        gridDetails.Rows.Clear();
        isEditable = true;
    }

    /// <summary>
    /// Shows a row: enables the panel, then decrypts the stored string and splits it into the grid.
    /// The nested LoadConfigurationDetail already sets isEditable back to true before the last line
    /// runs.
    /// </summary>
    private void LoadConfigurationData(ClientSettingsDataSet.DbConnectionsRow configuration)
    {
        isEditable = false;
        pnlConfigGroup.Enabled = true;
        tbName.Text = configuration.ConnectionName;
        tbDescription.Text = configuration.ConnectionDescription;
        SetProvider((ClientSettingsDataSet.ProviderKind)configuration.Provider);
        LoadConfigurationDetail(DecryptString(configuration.ConnectionString));
        isEditable = true;
    }

    /// <summary>
    /// Tries the resource name pattern with an empty suffix, then 1, 2 and so on, until no row has
    /// that name. For example, if the plain name and suffix 1 are both taken, the third try with 2
    /// is returned.
    /// </summary>
    private string GetNewName()
    {
        DataRow[] matches;
        string name;
        int counter = 0;
        do
        {
            name = String.Format(StringResources.GetString(-1782764250), counter > 0 ? counter.ToString() : string.Empty);
            matches = ConfigurationCollection.Select(String.Format("ConnectionName='{0}'", name));
            counter++;
        } while (matches.Length > 0);
        return name;
    }

    /// <summary>
    /// Read-only title text taken from the string resources.
    /// </summary>
    public override string Text
    {
        get
        {
            return StringResources.GetString(-1782768795);
        }
    }

    /// <summary>
    /// Encrypts UTF-8 text with Rijndael using the fixed 32-byte key and 16-byte IV, and returns
    /// Base64. FlushFinalBlock writes the padded last block, so even an empty string gives one
    /// 16-byte block, which is 24 Base64 characters.
    /// </summary>
    internal static string EncryptString(string plainText)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        RijndaelManaged rijndael = new RijndaelManaged();
        byte[] key, iv;
        GetKeyAndIV(out key, out iv);
        ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
        MemoryStream memoryStream = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
        byte[] plainBytes = encoding.GetBytes(plainText);
        cryptoStream.Write(plainBytes, 0, plainBytes.Length);
        cryptoStream.FlushFinalBlock();
        byte[] cipherBytes = memoryStream.ToArray();
        return Convert.ToBase64String(cipherBytes);
    }

    /// <summary>
    /// Reverses EncryptString. Null or empty input returns an empty string without decrypting; text
    /// that isn't Base64, or wasn't made by EncryptString, throws.
    /// </summary>
    internal static string DecryptString(string cipherText)
    {
        if (cipherText == null || cipherText.Length == 0)
        {
            return string.Empty;
        }
        UTF8Encoding encoding = new UTF8Encoding();
        RijndaelManaged rijndael = new RijndaelManaged();
        byte[] key, iv;
        GetKeyAndIV(out key, out iv);
        ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);
        MemoryStream memoryStream = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write);
        byte[] cipherBytes = Convert.FromBase64String(cipherText);
        cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
        cryptoStream.FlushFinalBlock();
        byte[] plainBytes = memoryStream.ToArray();
        return encoding.GetString(plainBytes);
    }

    /// <summary>
    /// Derives the key and IV from a fixed starting seed, so every call returns the same bytes.
    /// Each of the 32 steps scales the seed, stores one key byte, then folds the seed around 1000.
    /// Only even steps also store an IV byte, which fills all 16 IV slots.
    /// </summary>
    private static void GetKeyAndIV(out byte[] key, out byte[] iv)
    {
        byte[] keyBytes = new byte[32];
        byte[] ivBytes = new byte[16];
        int seed = 259;
        for (int i = 0; i < 32; i++)
        {
            seed = (int)(seed * 1.4);
            keyBytes[i] = (byte)(seed % 255);
            seed = Math.Abs(1000 - seed);
            if (i % 2 == 0)
            {
                ivBytes[i / 2] = (byte)(seed % 255);
            }
        }
        key = keyBytes;
        iv = ivBytes;
    }

    /// <summary>
    /// Disposes the designer components before the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. Only the SqlNative radio button is enabled; the other three are created
    /// disabled, so users can't pick them, though SetProvider can still check them.
    /// </summary>
    private void InitializeComponent()
    {
        this.lstConfigurations = new ListBox();
        this.lblConfigurations = new Label();
        this.btnNew = new Button();
        this.pnlConfigGroup = new Panel();
        this.btnCancel = new Button();
        this.lblDescription = new Label();
        this.tbDescription = new TextBox();
        this.lblName = new Label();
        this.tbName = new TextBox();
        this.gridDetails = new DataGridView();
        this.colKey = new DataGridViewTextBoxColumn();
        this.colValue = new DataGridViewTextBoxColumn();
        this.btnSave = new Button();
        this.lblDetails = new Label();
        this.btnBuildConnectionString = new Button();
        this.grpProvider = new GroupBox();
        this.rdoOleDB = new RadioButton();
        this.rdoOracle = new RadioButton();
        this.rdoSqlNative10 = new RadioButton();
        this.rdoSqlNative = new RadioButton();
        this.btnDelete = new Button();
        this.btnClose = new Button();
        this.pnlConfigGroup.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)this.gridDetails).BeginInit();
        this.grpProvider.SuspendLayout();
        this.SuspendLayout();
        // 
        // lstConfigurations
        // 
        this.lstConfigurations.FormattingEnabled = true;
        this.lstConfigurations.Location = new Point(26, 48);
        this.lstConfigurations.Name = StringResources.GetString(-1782764226);
        this.lstConfigurations.Size = new Size(178, 160);
        this.lstConfigurations.TabIndex = 0;
        this.lstConfigurations.SelectedValueChanged += new EventHandler(this.lstConfigurations_SelectedValueChanged);
        // 
        // lblConfigurations
        // 
        this.lblConfigurations.AutoSize = true;
        this.lblConfigurations.Location = new Point(23, 32);
        this.lblConfigurations.Name = StringResources.GetString(-1782772586);
        this.lblConfigurations.Size = new Size(66, 13);
        this.lblConfigurations.TabIndex = 1;
        this.lblConfigurations.Text = StringResources.GetString(-1782764331);
        // 
        // btnNew
        // 
        this.btnNew.Location = new Point(210, 48);
        this.btnNew.Name = StringResources.GetString(-1782764313);
        this.btnNew.Size = new Size(75, 23);
        this.btnNew.TabIndex = 3;
        this.btnNew.Text = StringResources.GetString(-1782764302);
        this.btnNew.UseVisualStyleBackColor = true;
        this.btnNew.Click += new EventHandler(this.cmdNew_Click);
        // 
        // pnlConfigGroup
        // 
        this.pnlConfigGroup.BorderStyle = BorderStyle.FixedSingle;
        this.pnlConfigGroup.Controls.Add(this.btnCancel);
        this.pnlConfigGroup.Controls.Add(this.lblDescription);
        this.pnlConfigGroup.Controls.Add(this.tbDescription);
        this.pnlConfigGroup.Controls.Add(this.lblName);
        this.pnlConfigGroup.Controls.Add(this.tbName);
        this.pnlConfigGroup.Controls.Add(this.gridDetails);
        this.pnlConfigGroup.Controls.Add(this.btnSave);
        this.pnlConfigGroup.Controls.Add(this.lblDetails);
        this.pnlConfigGroup.Controls.Add(this.btnBuildConnectionString);
        this.pnlConfigGroup.Controls.Add(this.grpProvider);
        this.pnlConfigGroup.Location = new Point(308, 12);
        this.pnlConfigGroup.Name = StringResources.GetString(-1782764292);
        this.pnlConfigGroup.Size = new Size(454, 428);
        this.pnlConfigGroup.TabIndex = 7;
        // 
        // btnCancel
        // 
        this.btnCancel.Location = new Point(270, 381);
        this.btnCancel.Name = StringResources.GetString(-1782770968);
        this.btnCancel.Size = new Size(75, 23);
        this.btnCancel.TabIndex = 21;
        this.btnCancel.Text = StringResources.GetString(-1782770952);
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new EventHandler(this.cmdCancel_Click);
        // 
        // lblDescription
        // 
        this.lblDescription.AutoSize = true;
        this.lblDescription.Location = new Point(16, 65);
        this.lblDescription.Name = StringResources.GetString(-1782770804);
        this.lblDescription.Size = new Size(63, 13);
        this.lblDescription.TabIndex = 20;
        this.lblDescription.Text = StringResources.GetString(-1782773446);
        // 
        // tbDescription
        // 
        this.tbDescription.Location = new Point(85, 62);
        this.tbDescription.Multiline = true;
        this.tbDescription.Name = StringResources.GetString(-1782764401);
        this.tbDescription.Size = new Size(341, 87);
        this.tbDescription.TabIndex = 19;
        // 
        // lblName
        // 
        this.lblName.AutoSize = true;
        this.lblName.Location = new Point(41, 25);
        this.lblName.Name = StringResources.GetString(-1782770255);
        this.lblName.Size = new Size(38, 13);
        this.lblName.TabIndex = 17;
        this.lblName.Text = StringResources.GetString(-1782764382);
        // 
        // tbName
        // 
        this.tbName.Location = new Point(85, 22);
        this.tbName.Name = StringResources.GetString(-1782764370);
        this.tbName.Size = new Size(172, 20);
        this.tbName.TabIndex = 16;
        // 
        // gridDetails
        // 
        this.gridDetails.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.gridDetails.Columns.AddRange(new DataGridViewColumn[] {
            this.colKey,
            this.colValue});
        this.gridDetails.Location = new Point(186, 187);
        this.gridDetails.Name = StringResources.GetString(-1782764356);
        this.gridDetails.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        this.gridDetails.Size = new Size(240, 150);
        this.gridDetails.TabIndex = 18;
        // 
        // colKey
        // 
        this.colKey.HeaderText = StringResources.GetString(-1782764461);
        this.colKey.Name = StringResources.GetString(-1782764448);
        // 
        // colValue
        // 
        this.colValue.HeaderText = StringResources.GetString(-1782764430);
        this.colValue.Name = StringResources.GetString(-1782764418);
        // 
        // btnSave
        // 
        this.btnSave.Location = new Point(351, 381);
        this.btnSave.Name = StringResources.GetString(-1782773491);
        this.btnSave.Size = new Size(75, 23);
        this.btnSave.TabIndex = 15;
        this.btnSave.Text = StringResources.GetString(-1782772341);
        this.btnSave.UseVisualStyleBackColor = true;
        this.btnSave.Click += new EventHandler(this.cmdSave_Click);
        // 
        // lblDetails
        // 
        this.lblDetails.AutoSize = true;
        this.lblDetails.Location = new Point(183, 171);
        this.lblDetails.Name = StringResources.GetString(-1782770346);
        this.lblDetails.Size = new Size(91, 13);
        this.lblDetails.TabIndex = 14;
        this.lblDetails.Text = StringResources.GetString(-1782764529);
        // 
        // btnBuildConnectionString
        // 
        this.btnBuildConnectionString.Location = new Point(21, 298);
        this.btnBuildConnectionString.Name = StringResources.GetString(-1782764505);
        this.btnBuildConnectionString.Size = new Size(76, 23);
        this.btnBuildConnectionString.TabIndex = 13;
        this.btnBuildConnectionString.Text = StringResources.GetString(-1782767029);
        this.btnBuildConnectionString.UseVisualStyleBackColor = true;
        this.btnBuildConnectionString.Click += new EventHandler(this.cmdBuildConnectionString_Click);
        // 
        // grpProvider
        // 
        this.grpProvider.Controls.Add(this.rdoOleDB);
        this.grpProvider.Controls.Add(this.rdoOracle);
        this.grpProvider.Controls.Add(this.rdoSqlNative10);
        this.grpProvider.Controls.Add(this.rdoSqlNative);
        this.grpProvider.Location = new Point(21, 171);
        this.grpProvider.Name = StringResources.GetString(-1782764485);
        this.grpProvider.Size = new Size(142, 121);
        this.grpProvider.TabIndex = 12;
        this.grpProvider.TabStop = false;
        this.grpProvider.Text = StringResources.GetString(-1782774196);
        // 
        // rdoOleDB
        // 
        this.rdoOleDB.AutoSize = true;
        this.rdoOleDB.Enabled = false;
        this.rdoOleDB.Location = new Point(8, 88);
        this.rdoOleDB.Name = StringResources.GetString(-1782764593);
        this.rdoOleDB.Size = new Size(55, 17);
        this.rdoOleDB.TabIndex = 3;
        this.rdoOleDB.TabStop = true;
        this.rdoOleDB.Text = StringResources.GetString(-1782764582);
        this.rdoOleDB.UseVisualStyleBackColor = true;
        // 
        // rdoOracle
        // 
        this.rdoOracle.AutoSize = true;
        this.rdoOracle.Enabled = false;
        this.rdoOracle.Location = new Point(8, 65);
        this.rdoOracle.Name = StringResources.GetString(-1782764569);
        this.rdoOracle.Size = new Size(56, 17);
        this.rdoOracle.TabIndex = 3;
        this.rdoOracle.TabStop = true;
        this.rdoOracle.Text = StringResources.GetString(-1782764556);
        this.rdoOracle.UseVisualStyleBackColor = true;
        // 
        // rdoSqlNative10
        // 
        this.rdoSqlNative10.AutoSize = true;
        this.rdoSqlNative10.Enabled = false;
        this.rdoSqlNative10.Location = new Point(8, 42);
        this.rdoSqlNative10.Name = StringResources.GetString(-1782764669);
        this.rdoSqlNative10.Size = new Size(80, 17);
        this.rdoSqlNative10.TabIndex = 2;
        this.rdoSqlNative10.TabStop = true;
        this.rdoSqlNative10.Text = StringResources.GetString(-1782764651);
        this.rdoSqlNative10.UseVisualStyleBackColor = true;
        // 
        // rdoSqlNative
        // 
        this.rdoSqlNative.AutoSize = true;
        this.rdoSqlNative.Location = new Point(8, 19);
        this.rdoSqlNative.Name = StringResources.GetString(-1782764636);
        this.rdoSqlNative.Size = new Size(61, 17);
        this.rdoSqlNative.TabIndex = 1;
        this.rdoSqlNative.TabStop = true;
        this.rdoSqlNative.Text = StringResources.GetString(-1782764622);
        this.rdoSqlNative.UseVisualStyleBackColor = true;
        // 
        // btnDelete
        // 
        this.btnDelete.Location = new Point(210, 86);
        this.btnDelete.Name = StringResources.GetString(-1782773394);
        this.btnDelete.Size = new Size(75, 23);
        this.btnDelete.TabIndex = 8;
        this.btnDelete.Text = StringResources.GetString(-1782773378);
        this.btnDelete.UseVisualStyleBackColor = true;
        this.btnDelete.Click += new EventHandler(this.cmdDelete_Click);
        // 
        // btnClose
        // 
        this.btnClose.Location = new Point(108, 327);
        this.btnClose.Name = StringResources.GetString(-1782772662);
        this.btnClose.Size = new Size(75, 23);
        this.btnClose.TabIndex = 9;
        this.btnClose.Text = StringResources.GetString(-1782772645);
        this.btnClose.UseVisualStyleBackColor = true;
        this.btnClose.Click += new EventHandler(this.cmdClose_Click);
        // 
        // ConnectionSettingsForm
        // 
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.btnClose);
        this.Controls.Add(this.btnDelete);
        this.Controls.Add(this.pnlConfigGroup);
        this.Controls.Add(this.btnNew);
        this.Controls.Add(this.lblConfigurations);
        this.Controls.Add(this.lstConfigurations);
        this.Name = StringResources.GetString(-1782774028);
        this.Size = new Size(786, 456);
        this.Tag = string.Empty;
        this.Load += new EventHandler(this.OnLoad);
        this.pnlConfigGroup.ResumeLayout(false);
        this.pnlConfigGroup.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)this.gridDetails).EndInit();
        this.grpProvider.ResumeLayout(false);
        this.grpProvider.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

}
