/*
 * Keeps a script row and one of its version rows, and shows that version's text in a read-only
 * text box. Activating changes only the in-memory script row.
 */
using System;
using System.Windows.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;

/// <summary>
/// Shows the text of one version of a script, read-only, below a toolbar whose Activate button
/// makes that version the script's active one (saved with the script row).
/// </summary>
public sealed class ScriptVersionView : UserControl
{
    private System.ComponentModel.IContainer components;
    private ScriptItemsDS.ScriptItemsRow scriptRow;
    private ScriptItemsDS.ScriptVersionsRow versionRow;
    private TextBox scriptTextBox;
    public ToolStrip toolStrip;
    public ToolStripButton activateButton;

    public ScriptVersionView(ScriptItemsDS.ScriptItemsRow scriptRow, ScriptItemsDS.ScriptVersionsRow versionRow)
    {
        InitializeComponent();
        this.scriptRow = scriptRow;
        this.versionRow = versionRow;
        // versionRow must not be null, since its text is read here.
        scriptTextBox.Text = versionRow.ScriptText;
    }

    /// <summary>
    /// The script text shown.
    /// </summary>
    public override string Text
    {
        // Text maps onto the text box, so setting it changes what is shown but not the version
        // row's ScriptText.
        get { return scriptTextBox.Text; }
        set { scriptTextBox.Text = value; }
    }

    public ScriptItemsDS.ScriptVersionsRow GetCurrentVersionRow()
    {
        return versionRow;
    }

    private void activateButton_Click(object sender, EventArgs e)
    {
        // Only the row's ActiveVersionID changes here, and nothing in this control writes it back.
        scriptRow.ActiveVersionID = versionRow.ScriptVersionID;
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
    /// The fill text box is added before the tool strip, which docks at the top by default. Docking
    /// therefore gives the strip its band first, and the text box fills the rest.
    /// </summary>
    private void InitializeComponent()
    {
        toolStrip = new ToolStrip();
        activateButton = new ToolStripButton();
        scriptTextBox = new TextBox();
        toolStrip.SuspendLayout();
        SuspendLayout();
        toolStrip.GripStyle = ToolStripGripStyle.Hidden;
        toolStrip.Items.Add(activateButton);
        toolStrip.Name = "toolStrip";
        activateButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
        activateButton.Name = "activateButton";
        activateButton.Text = "Activate";
        activateButton.ToolTipText = "Make this version the script's active version";
        activateButton.Click += new EventHandler(activateButton_Click);
        scriptTextBox.Dock = DockStyle.Fill;
        scriptTextBox.Multiline = true;
        scriptTextBox.Name = "scriptTextBox";
        scriptTextBox.ReadOnly = true;
        scriptTextBox.ScrollBars = ScrollBars.Both;
        scriptTextBox.WordWrap = false;
        AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(scriptTextBox);
        Controls.Add(toolStrip);
        Name = "ScriptVersionView";
        Size = new System.Drawing.Size(470, 306);
        toolStrip.ResumeLayout(false);
        toolStrip.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
