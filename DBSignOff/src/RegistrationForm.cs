/*
 * A user control that collects a name, company, contact and a five-part key, checks the key's
 * format, and stores the values through ProductInfo.SaveRegValues. The Register handler joins the
 * five key boxes with commas and then strips the commas to test the digits alone. A rejected key
 * shows a warning and leaves the form open. An accepted key is saved, confirmed and the hosting
 * form is closed, and Cancel closes the form without saving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObdeTra.DBSignOff.Utilities;

/// <summary>
/// Dialog for Registration details
/// </summary>
public sealed class RegistrationForm : ScriptBrowserControl
{
	private AppSession m_Session;

	private IContainer components;
	private Button b_Register;
	private TextBox tb_RegKey;
	private Label lb_Key;
	private TextBox tb_RegCompany;
	private Label lb_Company;
	private TextBox tb_RegName;
	private Label lb_Name;
	private Label lb_Info;
	private TextBox tb_2;
	private TextBox tb_4;
	private TextBox tb_3;
	private TextBox tb_5;
	private Button b_Cancel;
	private Label lb_Sep1;
	private Label lb_Sep2;
	private Label lb_Sep3;
	private Label lb_Sep4;
	private TextBox tb_RegContact;
	private Label lb_Contact;

	/// <summary>
	/// Default Class Constructor
	/// </summary>
	/// <param name="session"></param>
	public RegistrationForm(AppSession session)
		: this()
	{
		m_Session = session;
	}

	/// <summary>
	/// Class Constructor
	/// </summary>
	public RegistrationForm()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Load Event
	/// </summary>
	/// <param name="sender">Sending Form</param>
	/// <param name="e">Event Arguments</param>
	private void UC_Register_Load(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Register button click
	/// </summary>
	/// <param name="sender">Sending Form</param>
	/// <param name="e">Event Arguments</param>
	private void b_Register_Click(object sender, EventArgs e)
	{
		// Validate the key
		string exchKey = string.Format("{0},{1},{2},{3},{4}",
			tb_RegKey.Text, tb_2.Text, tb_3.Text, tb_4.Text, tb_5.Text);

		// The commas are removed only for checking; the comma-joined exchKey is the value that
		// gets saved.
		string allTheDigits = exchKey.Replace(",", string.Empty);
		int sum = 0;

		for (int i = 0; i < allTheDigits.Length; i++)
		{
			int intDigit;
			if (!int.TryParse(allTheDigits.Substring(i, 1), out intDigit))
			{
				// Setting sum to 1 for a non-digit character guarantees that sum % 7 is not 0, so
				// the key is rejected.
				sum = 1;
				break;
			}
			sum += intDigit;
		}

		// Each key box has MaxLength 5, so 25 characters means all five boxes are full. For
		// example, 25 digits summing to 70 pass because 70 % 7 = 0, while a sum of 71 fails. Empty
		// input has length 0 and fails.
		if (allTheDigits.Length < 25 || sum % 7 != 0)
		{
			MessageBox.Show("Registration Failed: Invalid Registration Key Format. You must enter a valid Registration Key associated with the Registered Person (below) in order to make full use of this software.",
				string.Empty,
				MessageBoxButtons.OK,
				MessageBoxIcon.Warning);
			return;
		}

		// OK we have a key that might be viable
		ProductInfo.SaveRegValues(tb_RegName.Text, tb_RegCompany.Text, tb_RegContact.Text, exchKey);

		MessageBox.Show("Registration Succeeded: Thank you for registering",
			string.Empty,
			MessageBoxButtons.OK,
			MessageBoxIcon.Information);

		// Runs only after the save and confirmation, and closes the hosting form.
		this.ParentForm.Close();
	}

	/// <summary>
	/// Cancel Button click
	/// </summary>
	/// <param name="sender">Sending Form</param>
	/// <param name="e">Event Arguments</param>
	private void b_Cancel_Click(object sender, EventArgs e)
	{
		this.ParentForm.Close();
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The comma labels sit between the key boxes to mirror the separator that b_Register_Click
	/// joins the parts with.
	/// </summary>
	private void InitializeComponent()
	{
		b_Register = new Button();
		tb_RegKey = new TextBox();
		lb_Key = new Label();
		tb_RegCompany = new TextBox();
		lb_Company = new Label();
		tb_RegName = new TextBox();
		lb_Name = new Label();
		lb_Info = new Label();
		tb_2 = new TextBox();
		tb_4 = new TextBox();
		tb_3 = new TextBox();
		tb_5 = new TextBox();
		b_Cancel = new Button();
		lb_Sep1 = new Label();
		lb_Sep2 = new Label();
		lb_Sep3 = new Label();
		lb_Sep4 = new Label();
		tb_RegContact = new TextBox();
		lb_Contact = new Label();
		this.SuspendLayout();
		// 
		// b_Register
		// 
		b_Register.Location = new Point(180, 186);
		b_Register.Name = StringResources.GetString(-1782773491);
		b_Register.Size = new Size(75, 23);
		b_Register.TabIndex = 17;
		b_Register.Text = StringResources.GetString(-1782770413);
		b_Register.UseVisualStyleBackColor = true;
		b_Register.Click += new EventHandler(b_Register_Click);
		// 
		// tb_RegKey
		// 
		tb_RegKey.Location = new Point(89, 149);
		tb_RegKey.MaxLength = 5;
		tb_RegKey.Name = StringResources.GetString(-1782770692);
		tb_RegKey.Size = new Size(37, 20);
		tb_RegKey.TabIndex = 12;
		// 
		// lb_Key
		// 
		lb_Key.AutoSize = true;
		lb_Key.Location = new Point(51, 152);
		lb_Key.Name = StringResources.GetString(-1782770804);
		lb_Key.Size = new Size(33, 13);
		lb_Key.TabIndex = 12;
		lb_Key.Text = StringResources.GetString(-1782770789);
		// 
		// tb_RegCompany
		// 
		tb_RegCompany.Location = new Point(89, 97);
		tb_RegCompany.MaxLength = 100;
		tb_RegCompany.Name = StringResources.GetString(-1782770778);
		tb_RegCompany.Size = new Size(208, 20);
		tb_RegCompany.TabIndex = 10;
		// 
		// lb_Company
		// 
		lb_Company.AutoSize = true;
		lb_Company.Location = new Point(18, 100);
		lb_Company.Name = StringResources.GetString(-1782770255);
		lb_Company.Size = new Size(66, 13);
		lb_Company.TabIndex = 8;
		lb_Company.Text = StringResources.GetString(-1782770762);
		// 
		// tb_RegName
		// 
		tb_RegName.Location = new Point(89, 71);
		tb_RegName.MaxLength = 100;
		tb_RegName.Name = StringResources.GetString(-1782770869);
		tb_RegName.Size = new Size(208, 20);
		tb_RegName.TabIndex = 9;
		// 
		// lb_Name
		// 
		lb_Name.AutoSize = true;
		lb_Name.Location = new Point(49, 74);
		lb_Name.Name = StringResources.GetString(-1782772586);
		lb_Name.Size = new Size(35, 13);
		lb_Name.TabIndex = 7;
		lb_Name.Text = StringResources.GetString(-1782770452);
		// 
		// lb_Info
		// 
		lb_Info.Location = new Point(21, 16);
		lb_Info.Name = StringResources.GetString(-1782770346);
		lb_Info.Size = new Size(275, 36);
		lb_Info.TabIndex = 13;
		lb_Info.Text = StringResources.GetString(-1782770858);
		// 
		// tb_2
		// 
		tb_2.Location = new Point(132, 149);
		tb_2.MaxLength = 5;
		tb_2.Name = StringResources.GetString(-1782770904);
		tb_2.Size = new Size(37, 20);
		tb_2.TabIndex = 13;
		// 
		// tb_4
		// 
		tb_4.Location = new Point(217, 149);
		tb_4.MaxLength = 5;
		tb_4.Name = StringResources.GetString(-1782770888);
		tb_4.Size = new Size(37, 20);
		tb_4.TabIndex = 15;
		// 
		// tb_3
		// 
		tb_3.Location = new Point(174, 149);
		tb_3.MaxLength = 5;
		tb_3.Name = StringResources.GetString(-1782771000);
		tb_3.Size = new Size(37, 20);
		tb_3.TabIndex = 14;
		// 
		// tb_5
		// 
		tb_5.Location = new Point(260, 149);
		tb_5.MaxLength = 5;
		tb_5.Name = StringResources.GetString(-1782770984);
		tb_5.Size = new Size(37, 20);
		tb_5.TabIndex = 16;
		// 
		// b_Cancel
		// 
		b_Cancel.Location = new Point(61, 186);
		b_Cancel.Name = StringResources.GetString(-1782770968);
		b_Cancel.Size = new Size(75, 23);
		b_Cancel.TabIndex = 18;
		b_Cancel.Text = StringResources.GetString(-1782770952);
		b_Cancel.UseVisualStyleBackColor = true;
		b_Cancel.Click += new EventHandler(b_Cancel_Click);
		// 
		// lb_Sep1
		// 
		lb_Sep1.AutoSize = true;
		lb_Sep1.BackColor = Color.Transparent;
		lb_Sep1.Location = new Point(124, 152);
		lb_Sep1.Name = StringResources.GetString(-1782773457);
		lb_Sep1.Size = new Size(10, 13);
		lb_Sep1.TabIndex = 17;
		lb_Sep1.Text = ",";
		// 
		// lb_Sep2
		// 
		lb_Sep2.AutoSize = true;
		lb_Sep2.BackColor = Color.Transparent;
		lb_Sep2.Location = new Point(167, 152);
		lb_Sep2.Name = StringResources.GetString(-1782771065);
		lb_Sep2.Size = new Size(10, 13);
		lb_Sep2.TabIndex = 18;
		lb_Sep2.Text = ",";
		// 
		// lb_Sep3
		// 
		lb_Sep3.AutoSize = true;
		lb_Sep3.BackColor = Color.Transparent;
		lb_Sep3.Location = new Point(209, 152);
		lb_Sep3.Name = StringResources.GetString(-1782771054);
		lb_Sep3.Size = new Size(10, 13);
		lb_Sep3.TabIndex = 19;
		lb_Sep3.Text = ",";
		// 
		// lb_Sep4
		// 
		lb_Sep4.AutoSize = true;
		lb_Sep4.BackColor = Color.Transparent;
		lb_Sep4.Location = new Point(252, 152);
		lb_Sep4.Name = StringResources.GetString(-1782771039);
		lb_Sep4.Size = new Size(10, 13);
		lb_Sep4.TabIndex = 20;
		lb_Sep4.Text = ",";
		// 
		// tb_RegContact
		// 
		tb_RegContact.Location = new Point(89, 123);
		tb_RegContact.MaxLength = 100;
		tb_RegContact.Name = StringResources.GetString(-1782771028);
		tb_RegContact.Size = new Size(208, 20);
		tb_RegContact.TabIndex = 11;
		// 
		// lb_Contact
		// 
		lb_Contact.AutoSize = true;
		lb_Contact.Location = new Point(11, 126);
		lb_Contact.Name = StringResources.GetString(-1782771136);
		lb_Contact.Size = new Size(72, 13);
		lb_Contact.TabIndex = 21;
		lb_Contact.Text = StringResources.GetString(-1782771121);
		// 
		// RegistrationForm
		// 
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(tb_RegContact);
		this.Controls.Add(lb_Contact);
		this.Controls.Add(b_Cancel);
		this.Controls.Add(tb_5);
		this.Controls.Add(tb_4);
		this.Controls.Add(tb_3);
		this.Controls.Add(tb_2);
		this.Controls.Add(lb_Info);
		this.Controls.Add(tb_RegKey);
		this.Controls.Add(lb_Key);
		this.Controls.Add(tb_RegCompany);
		this.Controls.Add(lb_Company);
		this.Controls.Add(tb_RegName);
		this.Controls.Add(lb_Name);
		this.Controls.Add(b_Register);
		this.Controls.Add(lb_Sep1);
		this.Controls.Add(lb_Sep2);
		this.Controls.Add(lb_Sep3);
		this.Controls.Add(lb_Sep4);
		this.Name = StringResources.GetString(-1782771104);
		this.Size = new Size(317, 225);
		this.Load += new EventHandler(UC_Register_Load);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
