/*
 * Fills a drop-down with "SAC" device names and edits a serial number carried in Tag. Tag is
 * copied to the text box on Load and copied back only when OK is clicked. The caller reads cbSAC
 * directly, since it is public.
 */
using System;
using System.Windows.Forms;

namespace WELNOLIO
{
	/// <summary>
	/// Asks for a device and a serial number. Tag carries the serial number as a string: it is
	/// shown when the box opens and replaced by the entry on OK, so Cancel leaves it as it was.
	/// cbSAC lists "SAC" plus every device name that TData.GetDeviceName gives.
	/// </summary>
	public class MsgBoxSerial : Form
	{
		public ComboBox cbSAC;
		private Label LSerial;
		private TextBox TSerial;
		private Button OKButton;
		private Button CancelBtn;

		private System.ComponentModel.IContainer components = null;

		public MsgBoxSerial()
		{
			InitializeComponent();
			// Every class in hundreds, and for class 50 both serial-number ranges.
			for (int c = 0; c < 10000; c += 100)
			{
				foreach (int sn in new int[] { 0, 2000 })
				{
					string name = "SAC" + TData.GetDeviceName(c, sn);
					if (name != "SAC?" && !cbSAC.Items.Contains(name)) cbSAC.Items.Add(name);
				}
			}
		}

		private void MsgBoxSerial_Load(object sender, EventArgs e)
		{
			// Convert.ToString returns an empty string for a null Tag, so a box opened without a
			// serial number shows an empty field.
			TSerial.Text = Convert.ToString(Tag);
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			// Only OK writes Tag. Cancel and closing the window keep the value the caller passed
			// in.
			Tag = TSerial.Text;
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
			this.cbSAC = new ComboBox();
			this.LSerial = new Label();
			this.TSerial = new TextBox();
			this.OKButton = new Button();
			this.CancelBtn = new Button();
			this.SuspendLayout();
			// 
			// cbSAC
			// 
			this.cbSAC.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbSAC.Location = new System.Drawing.Point(12, 12);
			this.cbSAC.Name = "cbSAC";
			this.cbSAC.Size = new System.Drawing.Size(100, 21);
			this.cbSAC.TabIndex = 0;
			// 
			// LSerial
			// 
			this.LSerial.AutoSize = true;
			this.LSerial.Location = new System.Drawing.Point(12, 45);
			this.LSerial.Name = "LSerial";
			this.LSerial.TabIndex = 1;
			this.LSerial.Text = "Serial number";
			// 
			// TSerial
			// 
			this.TSerial.Location = new System.Drawing.Point(112, 42);
			this.TSerial.Name = "TSerial";
			this.TSerial.Size = new System.Drawing.Size(80, 20);
			this.TSerial.TabIndex = 2;
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(12, 75);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 3;
			this.OKButton.Text = "OK";
			this.OKButton.Click += new EventHandler(this.OKButton_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(117, 75);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(75, 23);
			this.CancelBtn.TabIndex = 4;
			this.CancelBtn.Text = "Cancel";
			// 
			// MsgBoxSerial
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(204, 110);
			this.Controls.Add(this.cbSAC);
			this.Controls.Add(this.LSerial);
			this.Controls.Add(this.TSerial);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.CancelBtn);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MsgBoxSerial";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Serial number";
			this.Load += new EventHandler(this.MsgBoxSerial_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
