using System;
using System.Text;
using System.Windows.Forms;

public sealed class DialogHost : Form
{
    System.ComponentModel.IContainer components; public bool IsFaulted;
    public DialogHost() { InitializeComponent(); }
    public DialogHost(UserControl content) : this() 
    { 
        // Minimum and maximum are both pinned to the current size, so the user cannot resize the
        // dialog.
        this.Controls.Add(content); this.AutoSize = true; this.MinimumSize = Size; this.MaximumSize = Size; this.Text = content.Text; content.Dock = DockStyle.Fill; content.Location = new System.Drawing.Point(0, 0); content.Name = StringResources.GetString(-1782766011); content.TabIndex = 0; content.AutoSize = true; 
    }
    protected override void Dispose(bool disposing) { if (disposing && components != null) { components.Dispose(); } base.Dispose(disposing); }
    private void InitializeComponent()
    {
        this.SuspendLayout(); this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F); this.AutoScaleMode = AutoScaleMode.Font; ClientSize = new System.Drawing.Size(157, 90); FormBorderStyle = FormBorderStyle.FixedSingle; this.Name = StringResources.GetString(-1782765899); this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 20); this.Text = StringResources.GetString(-1782765899); Load += new System.EventHandler(DialogHost_Load); this.ResumeLayout(false);
    }
    /// <summary>
    /// Class style 512 is CS_NOCLOSE, which disables the window's close button.
    /// </summary>
    protected override CreateParams CreateParams { get { CreateParams createParams = base.CreateParams; createParams.ClassStyle = createParams.ClassStyle | 512; return createParams; } }
    /// <summary>
    /// These handlers are attached on Load, so only errors raised after the dialog loads reach the
    /// policy. The domain's handler, which every dialog would add to, is detached when the dialog
    /// closes; the UI thread's handler stays, as the window's one handler until another replaces it.
    /// A non-Exception error object arrives as null.
    /// </summary>
    private void DialogHost_Load(object sender, EventArgs e) { Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException); AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException); }
    protected override void OnFormClosed(FormClosedEventArgs e) { AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(OnUnhandledException); base.OnFormClosed(e); }
    private void OnUnhandledException(object source, UnhandledExceptionEventArgs args) { HandleException(args.ExceptionObject as Exception); }
    private void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e) { HandleException(e.Exception); }
    private void HandleException(Exception exception) { bool rethrow = false; try { rethrow = Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionPolicy.HandleException(exception, StringResources.GetString(-1782765716)); } catch (Exception) { if (rethrow) { throw; } } }
}
