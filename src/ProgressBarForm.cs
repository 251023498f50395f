/*
 * Small top-most tool window without a control box, showing a message above a progress bar. The
 * caller creates it with a message and a maximum, positions it, and reports progress through
 * SetValue.
 */
using System;
using System.Windows.Forms;

namespace WELNOLIO
{
	/// <summary>
	/// Small window with a message and a progress bar for the long transfers.
	/// </summary>
	public class ProgressBarForm : Form
	{
		private Label PBarLabel;
		private ProgressBar PBar;

		private System.ComponentModel.IContainer components = null;

		public ProgressBarForm()
		{
			InitializeComponent();
		}

		public ProgressBarForm(string msg, int maximum) : this()
		{
			PBarLabel.Text = msg;
			// Raised to at least 1, so a zero or negative count still gives a valid bar range.
			PBar.Maximum = Math.Max(maximum, 1);
		}

		public void SetValue(int value)
		{
			// Clamps to the bar's range before assigning, because ProgressBar.Value throws outside
			// Minimum..Maximum. With Maximum 50, a value of 80 shows 50 and -3 shows 0.
			PBar.Value = Math.Max(PBar.Minimum, Math.Min(value, PBar.Maximum));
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
			this.PBarLabel = new Label();
			this.PBar = new ProgressBar();
			this.SuspendLayout();
			// 
			// PBarLabel
			// 
			this.PBarLabel.Dock = DockStyle.Top;
			this.PBarLabel.Name = "PBarLabel";
			this.PBarLabel.Size = new System.Drawing.Size(274, 24);
			this.PBarLabel.TabIndex = 0;
			this.PBarLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// PBar
			// 
			this.PBar.Dock = DockStyle.Top;
			this.PBar.Name = "PBar";
			this.PBar.Size = new System.Drawing.Size(274, 23);
			this.PBar.TabIndex = 1;
			// 
			// ProgressBarForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(274, 54);
			this.Controls.Add(this.PBar);
			this.Controls.Add(this.PBarLabel);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "ProgressBarForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
		}
	}
}
