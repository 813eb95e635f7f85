/*
 * Lays out a font-scaled script panel with a grip-less toolstrip holding one image-only button,
 * above a multiline text box that scrolls both ways.
 */
using System.Data;
using System.Runtime.CompilerServices;

namespace ObdeTra.DBSignOff
{
	namespace Client
	{
		/// <summary>
		/// Script text panel: a multiline text box filling the area below a one-button toolstrip, whose
		/// button loads a file. The button image uses black as its transparent colour.
		/// </summary>
		public sealed class ScriptContentEditor : System.Windows.Forms.UserControl
		{
			private System.ComponentModel.IContainer components;
			private System.Windows.Forms.ToolStrip toolStrip;
			public System.Windows.Forms.TextBox ContentBox;
			private System.Windows.Forms.OpenFileDialog openFileDialog;
			/// <summary>
			/// ContentBox and LoadFileButton are public so the host can read the text and handle
			/// the button's click, since no click handler is attached here.
			/// </summary>
			public System.Windows.Forms.ToolStripButton LoadFileButton;

			public ScriptContentEditor()
			{
				InitializeComponent();
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}

			private void InitializeComponent()
			{
				toolStrip = new System.Windows.Forms.ToolStrip();
				ContentBox = new System.Windows.Forms.TextBox();
				openFileDialog = new System.Windows.Forms.OpenFileDialog();
				LoadFileButton = new System.Windows.Forms.ToolStripButton();
				toolStrip.SuspendLayout();
				SuspendLayout();
				toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
				toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {LoadFileButton});
				toolStrip.Location = new System.Drawing.Point(0, 0);
				toolStrip.Name = StringResources.GetString(-1782773790);
				toolStrip.Size = new System.Drawing.Size(470, 25);
				toolStrip.TabIndex = 2;
				toolStrip.Text = StringResources.GetString(-1782773790);
				ContentBox.Dock = System.Windows.Forms.DockStyle.Fill;
				ContentBox.Location = new System.Drawing.Point(0, 25);
				ContentBox.Multiline = true;
				ContentBox.Name = StringResources.GetString(-1782763878);
				ContentBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
				ContentBox.Size = new System.Drawing.Size(470, 281);
				ContentBox.TabIndex = 3;
				openFileDialog.FileName = StringResources.GetString(-1782773671);
				LoadFileButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
				LoadFileButton.Image = ImageResources.GetLoadFileBitmap();
				LoadFileButton.ImageTransparentColor = System.Drawing.Color.Black;
				LoadFileButton.Name = StringResources.GetString(-1782763860);
				LoadFileButton.Size = new System.Drawing.Size(23, 22);
				LoadFileButton.Text = StringResources.GetString(-1782763965);
				AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
				AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				Controls.Add(ContentBox);
				Controls.Add(toolStrip);
				Name = StringResources.GetString(-1782763947);
				Size = new System.Drawing.Size(470, 306);
				toolStrip.ResumeLayout(false);
				toolStrip.PerformLayout();
				ResumeLayout(false);
				PerformLayout();
			}
		}
	}
}
