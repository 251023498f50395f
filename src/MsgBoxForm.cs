/*
 * Shows a message and an OK button in a fixed dialog. After InitializeComponent has placed the
 * controls, the constructor measures the message and resizes the label and the window to fit it.
 */
using System;
using System.Windows.Forms;

namespace WELNOLIO
{
	/// <summary>
	/// Message box with an OK button; the window grows with the message.
	/// </summary>
	public class MsgBoxForm : Form
	{
		private Label MsgText;
		private Button OKButton;

		private System.ComponentModel.IContainer components = null;

		public MsgBoxForm(string msg, string title)
		{
			InitializeComponent();
			MsgText.Text = msg;
			Text = title;
			// Long messages wrap at 460 pixels.
			MsgText.Size = TextRenderer.MeasureText(msg, MsgText.Font, new System.Drawing.Size(460, int.MaxValue), TextFormatFlags.WordBreak);
			// Width is the text width plus 24 pixels, but at least 200; height is the text height
			// plus 64 for the button row. A 300x26 text gives 324x90. The OK button is anchored to
			// the bottom, so it follows the new height.
			ClientSize = new System.Drawing.Size(Math.Max(MsgText.Width + 24, 200), MsgText.Height + 64);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.MsgText = new Label();
			this.OKButton = new Button();
			this.SuspendLayout();
			// 
			// MsgText
			// 
			this.MsgText.Location = new System.Drawing.Point(12, 12);
			this.MsgText.Name = "MsgText";
			this.MsgText.TabIndex = 0;
			// 
			// OKButton
			// 
			this.OKButton.Anchor = AnchorStyles.Bottom;
			this.OKButton.DialogResult = DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(62, 65);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 1;
			this.OKButton.Text = "OK";
			// 
			// MsgBoxForm
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(200, 100);
			this.Controls.Add(this.MsgText);
			this.Controls.Add(this.OKButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MsgBoxForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
