/*
 * Small topmost tool window that mirrors two controls of the main form. Start clicks go to
 * pForm1.SACStart_Click, and each trackbar move is copied to pForm1.ThrottleBar, so pForm1 must be
 * set before the window is shown. Closing the window only hides it and clears
 * pForm1.ShowTBSACToolbar, so the instance can be shown again.
 */
using System;
using System.Windows.Forms;

namespace WELNOLIO
{
	public class TBSACTB : Form
	{
		public Form1 pForm1;
		public Button SACStart1;
		public TrackBar	ThrottleBar1;

		private System.ComponentModel.IContainer components = null;

		[System.Diagnostics.Conditional("DEBUG")]
		public static void DebugPrintTrace()
		{
			var stackTrace = new System.Diagnostics.StackTrace(true);
			var frame = stackTrace.GetFrame(1);
			Console.WriteLine("Trace " + frame.GetMethod().Name + " " + frame.GetFileName() + ":" + frame.GetFileLineNumber() + "\n");
		}

		public TBSACTB()
		{
			InitializeComponent();
		}

		private void SACStart1_Click(object sender, EventArgs e)
		{
			pForm1.SACStart_Click(sender,e);
		}

		private void ThrottleBar1_ValueChanged(object sender, EventArgs e)
		{
			// This bar runs from 0 to 100, and TrackBar.Value throws if the copied value lies
			// outside the target bar's range.
			pForm1.ThrottleBar.Value = ThrottleBar1.Value;
		}

		private void TBSACTB_FormClosing(object sender, FormClosingEventArgs e)
		{
			e.Cancel = true;
			pForm1.ShowTBSACToolbar = false;
			this.Visible = false;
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
			this.SACStart1 = new Button();
			this.ThrottleBar1 = new TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.ThrottleBar1)).BeginInit();
			this.SuspendLayout();
			// 
			// SACStart1
			// 
			this.SACStart1.BackColor = System.Drawing.Color.Transparent;
			this.SACStart1.Location = new System.Drawing.Point(3, 12);
			this.SACStart1.Name = "SACStart1";
			this.SACStart1.Size = new System.Drawing.Size(71, 22);
			this.SACStart1.TabIndex = 30;
			this.SACStart1.Text = "Start";
			this.SACStart1.UseVisualStyleBackColor = false;
			this.SACStart1.Click += new System.EventHandler(this.SACStart1_Click);
			// 
			// ThrottleBar1
			// 
			this.ThrottleBar1.AutoSize = false;
			this.ThrottleBar1.BackColor = System.Drawing.SystemColors.Control;
			this.ThrottleBar1.LargeChange = 10;
			this.ThrottleBar1.Location = new System.Drawing.Point(80, 3);
			this.ThrottleBar1.Maximum = 100;
			this.ThrottleBar1.Name = "ThrottleBar1";
			this.ThrottleBar1.Size = new System.Drawing.Size(196, 39);
			this.ThrottleBar1.TabIndex = 29;
			this.ThrottleBar1.TickFrequency = 10;
			this.ThrottleBar1.TickStyle = TickStyle.Both;
			this.ThrottleBar1.ValueChanged += new EventHandler(this.ThrottleBar1_ValueChanged);
			// 
			// TBSACTB
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(274, 54);;
			this.Controls.Add(this.SACStart1);
			this.Controls.Add(this.ThrottleBar1);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TBSACTB";
			this.ShowIcon = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "TB SAC toolbar";
			this.TopMost = true;
			this.FormClosing += new FormClosingEventHandler(this.TBSACTB_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.ThrottleBar1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
