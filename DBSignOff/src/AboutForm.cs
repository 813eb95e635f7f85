/*
 * A user control that shows the product version, a web link and the registration and
 * support-renewal details. InitializeComponent builds and places the controls, and the Load
 * handler then fills the labels from the session's registration status. The constructor that takes
 * a session chains to the parameterless one, so the controls exist before m_Session is set. Load
 * reads m_Session, so the form must be created through the session constructor.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ObdeTra.DBSignOff.Utilities;

/// <summary>
/// Dialog for about details
/// </summary>
public sealed class AboutForm : ScriptBrowserControl
{
	/// <summary>
	/// Read only in the Load handler, which calls GetRegistrationStatus for each field it shows.
	/// </summary>
	private AppSession m_Session;

	private IContainer components;
	private Label lb_Version;
	private PictureBox pb_Icon;
	private Label lb_Detail2;
	private Label lb_Detail1;
	private Button b_Close;
	private LinkLabel ll_Web;
	private PictureBox pb_Logo;
	private Label lb_Registration;
	private Label lb_Registered;
	private Label lb_Registered_Company;
	private Label lb_Support_Renewal;

	/// <summary>
	/// Default Class Constructor
	/// </summary>
	/// <param name="session"></param>
	public AboutForm(AppSession session)
		: this()
	{
		m_Session = session;
	}

	/// <summary>
	/// Class Constructor
	/// </summary>
	public AboutForm()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Close Button Click
	/// </summary>
	/// <param name="sender">Sending Form</param>
	/// <param name="e">Event Arguments</param>
	private void b_Close_Click(object sender, EventArgs e)
	{
		// Closes the hosting form rather than just removing this control, so the control must sit
		// inside a form.
		this.ParentForm.Close();
	}

	/// <summary>
	/// Load Event
	/// </summary>
	/// <param name="sender">Sending Form</param>
	/// <param name="e">Event Arguments</param>
	private void UC_About_Load(object sender, EventArgs e)
	{
		// create the URL link
		ll_Web.Links.Remove(ll_Web.Links[0]);
		// Replaces the default link with one that spans the whole label text. Its data is the same
		// resource string as the label's text, and ll_Web_LinkClicked passes that data to
		// Process.Start.
		ll_Web.Links.Add(0, ll_Web.Text.Length, StringResources.GetString(-1782770093));

		// build details
		lb_Version.Text = "Version: " + ProductInfo.GetFullVersionNumber();
		// The labels get their prefixes here; the branches below either append values to them or
		// blank them.
		lb_Registered.Text = "Registered to: ";
		lb_Registered_Company.Text = "Company: ";
		lb_Support_Renewal.Text = StringResources.GetString(-1782770135);

		// OK load in our registration info
		if (m_Session.GetRegistrationStatus().IsRegistered)
		{
			lb_Registered.Text += m_Session.GetRegistrationStatus().RegisteredName;
			lb_Registered_Company.Text += m_Session.GetRegistrationStatus().RegisteredCompany;
			// An expired day limit takes priority over the days-left suffix, and a DayLimit of 0
			// adds neither. For example, DayLimit 30 with DaysRemaining 12 appends " (12 days
			// left)".
			if (m_Session.GetRegistrationStatus().IsDayLimitExpired)
			{
				lb_Registered.Text += " (Expired)";
			}
			else if (m_Session.GetRegistrationStatus().DayLimit > 0)
			{
				lb_Registered.Text += string.Format(" ({0} days left)"
					, m_Session.GetRegistrationStatus().DaysRemaining);
			}

			// DateTime.MinValue means there is no renewal date, in which case the whole renewal
			// line is blanked.
			if (m_Session.GetRegistrationStatus().RenewalDate != DateTime.MinValue)
			{
				lb_Support_Renewal.Text += m_Session.GetRegistrationStatus().RenewalDate.ToShortDateString();
				if (m_Session.GetRegistrationStatus().IsRenewalDatePast)
				{
					lb_Support_Renewal.Text += " (Expired)";
				}
			}
			else
			{
				lb_Support_Renewal.Text = string.Empty;
			}
		}
		else
		{
			lb_Registration.Text = string.Empty;
			// An unregistered copy shows one centred message, and the heading and the other detail
			// lines are emptied.
			lb_Registered.Text = "Unregistered Software";
			lb_Registered.TextAlign = ContentAlignment.MiddleCenter;
			lb_Registered_Company.Text = string.Empty;
			lb_Support_Renewal.Text = string.Empty;
		}  
	}

	/// <summary>
	/// Link Clicked in LinkLable for Registration
	/// </summary>
	/// <param name="sender">Sending Form</param>
	/// <param name="e">Event Arguments</param>
	private void ll_Web_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		// Any exception from starting the process is caught and ignored, so a click never throws
		// out of the handler.
		try
		{
			// Browse to the Hyperlink
			ProcessStartInfo sInfo = new ProcessStartInfo(e.Link.LinkData.ToString());
			Process.Start(sInfo);
		}
		catch (Exception)
		{
		}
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
		// The base Dispose also releases the child controls that were added to Controls.
		base.Dispose(disposing);
	}

	/// <summary>
	/// Creates and positions every control and wires up Load and the click handlers.
	/// BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the setup so that layout runs once
	/// at the end.
	/// </summary>
	private void InitializeComponent()
	{
		lb_Version = new Label();
		lb_Detail2 = new Label();
		lb_Detail1 = new Label();
		b_Close = new Button();
		ll_Web = new LinkLabel();
		lb_Registration = new Label();
		lb_Registered = new Label();
		lb_Registered_Company = new Label();
		pb_Logo = new PictureBox();
		pb_Icon = new PictureBox();
		lb_Support_Renewal = new Label();
		((ISupportInitialize)pb_Logo).BeginInit();
		((ISupportInitialize)pb_Icon).BeginInit();
		this.SuspendLayout();
		// 
		// lb_Version
		// 
		lb_Version.AutoSize = true;
		lb_Version.Location = new Point(118, 76);
		lb_Version.Name = StringResources.GetString(-1782770288);
		lb_Version.Size = new Size(44, 13);
		lb_Version.TabIndex = 0;
		lb_Version.Text = StringResources.GetString(-1782770269);
		// 
		// lb_Detail2
		// 
		lb_Detail2.AutoSize = true;
		lb_Detail2.Location = new Point(118, 117);
		lb_Detail2.Name = StringResources.GetString(-1782770255);
		lb_Detail2.Size = new Size(95, 13);
		lb_Detail2.TabIndex = 2;
		lb_Detail2.Text = StringResources.GetString(-1782770244);
		// 
		// lb_Detail1
		// 
		lb_Detail1.AutoSize = true;
		lb_Detail1.Location = new Point(118, 101);
		lb_Detail1.Name = StringResources.GetString(-1782770346);
		lb_Detail1.Size = new Size(126, 13);
		lb_Detail1.TabIndex = 3;
		lb_Detail1.Text = StringResources.GetString(-1782770331);
		// 
		// b_Close
		// 
		b_Close.Location = new Point(112, 231);
		b_Close.Name = StringResources.GetString(-1782770427);
		b_Close.Size = new Size(75, 23);
		b_Close.TabIndex = 4;
		b_Close.Text = StringResources.GetString(-1782770413);
		b_Close.UseVisualStyleBackColor = true;
		b_Close.Click += new EventHandler(b_Close_Click);
		// 
		// ll_Web
		// 
		ll_Web.AutoSize = true;
		ll_Web.Location = new Point(118, 133);
		ll_Web.Name = StringResources.GetString(-1782770406);
		ll_Web.Size = new Size(143, 13);
		ll_Web.TabIndex = 5;
		ll_Web.TabStop = true;
		ll_Web.Text = StringResources.GetString(-1782770093);
		ll_Web.LinkClicked += new LinkLabelLinkClickedEventHandler(ll_Web_LinkClicked);
		// 
		// lb_Registration
		// 
		lb_Registration.AutoSize = true;
		lb_Registration.Location = new Point(19, 160);
		lb_Registration.Name = StringResources.GetString(-1782770387);
		lb_Registration.Size = new Size(108, 13);
		lb_Registration.TabIndex = 7;
		lb_Registration.Text = StringResources.GetString(-1782770493);
		// 
		// lb_Registered
		// 
		lb_Registered.Location = new Point(34, 177);
		lb_Registered.Name = StringResources.GetString(-1782770466);
		lb_Registered.Size = new Size(227, 13);
		lb_Registered.TabIndex = 8;
		lb_Registered.Text = StringResources.GetString(-1782770452);
		// 
		// lb_Registered_Company
		// 
		lb_Registered_Company.AutoSize = true;
		lb_Registered_Company.Location = new Point(34, 192);
		lb_Registered_Company.Name = StringResources.GetString(-1782770439);
		lb_Registered_Company.Size = new Size(51, 13);
		lb_Registered_Company.TabIndex = 9;
		lb_Registered_Company.Text = StringResources.GetString(-1782770552);
		// 
		// pb_Logo
		// 
		pb_Logo.Image = ImageResources.GetLogoBitmap();
		pb_Logo.Location = new Point(82, 12);
		pb_Logo.Name = StringResources.GetString(-1782770538);
		pb_Logo.Size = new Size(134, 50);
		pb_Logo.TabIndex = 6;
		pb_Logo.TabStop = false;
		// 
		// pb_Icon
		// 
		pb_Icon.Image = ImageResources.GetAboutIconBitmap();
		pb_Icon.Location = new Point(37, 76);
		pb_Icon.Name = StringResources.GetString(-1782770520);
		pb_Icon.Size = new Size(70, 70);
		pb_Icon.SizeMode = PictureBoxSizeMode.StretchImage;
		pb_Icon.TabIndex = 1;
		pb_Icon.TabStop = false;
		// 
		// lb_Support_Renewal
		// 
		lb_Support_Renewal.AutoSize = true;
		lb_Support_Renewal.Location = new Point(34, 208);
		lb_Support_Renewal.Name = StringResources.GetString(-1782770502);
		lb_Support_Renewal.Size = new Size(75, 13);
		lb_Support_Renewal.TabIndex = 10;
		lb_Support_Renewal.Text = StringResources.GetString(-1782770607);
		// 
		// AboutForm
		// 
		this.AutoScaleDimensions = new SizeF(6f, 13f);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(lb_Support_Renewal);
		this.Controls.Add(lb_Registered_Company);
		this.Controls.Add(lb_Registered);
		this.Controls.Add(lb_Registration);
		this.Controls.Add(pb_Logo);
		this.Controls.Add(ll_Web);
		this.Controls.Add(b_Close);
		this.Controls.Add(lb_Detail1);
		this.Controls.Add(lb_Detail2);
		this.Controls.Add(pb_Icon);
		this.Controls.Add(lb_Version);
		this.Name = StringResources.GetString(-1782770590);
		this.Size = new Size(298, 277);
		this.Load += new EventHandler(UC_About_Load);
		((ISupportInitialize)pb_Logo).EndInit();
		((ISupportInitialize)pb_Icon).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
