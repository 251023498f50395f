/*
 * Lets the user choose a lock ID from a user list and closes with OK for LOCK, Abort for UNLOCK or
 * Cancel. The caller sets the public fields and calls addToList before showing the form.
 * Unlock_Load then turns those fields into the displayed text, the preselected entry and the
 * button states. Afterwards the caller reads newID and newUSN back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WELNOLIO
{
	/// <summary>
	/// Locks the device's parameters to a user ID or unlocks them. It shows the current lock ID and
	/// its user and offers the users of the table by ID; newID starts as the login user's own ID.
	/// LOCK closes with OK, UNLOCK with Abort. Only levels from 80 up, which may act for others,
	/// can choose another ID, and LOCK needs a valid ID.
	/// </summary>
	public class Unlock : Form
	{
		/// <summary>
		/// Chosen lock ID. It is input on Load, where it selects the matching list entry, and
		/// output after a selection. LockButton is enabled on Load only when newID is 0 or more.
		/// </summary>
		public int newID;
		public bool parLocked;
		public int currentID;
		public string newUSN = "";
		public string currentIDUserName = "";
		public int Level;

		/// <summary>
		/// ids and names run parallel to UserList.Items, so a combo index picks from both lists.
		/// </summary>
		List<int> ids = new List<int>();
		List<string> names = new List<string>();

		private Label LCurrentID;
		private TextBox TCurrentID;
		private Label LNewLockID;
		private ComboBox UserList;
		private Label LNewUser;
		private TextBox TNewUser;
		private Button LockButton;
		private Button UnlockButton;
		private Button CancelBtn;

		private System.ComponentModel.IContainer components = null;

		public Unlock(LanguageMsg msg)
		{
			InitializeComponent();
			LCurrentID.Text = msg.S("Current_ID");
			LNewLockID.Text = msg.S("New_lock_ID");
			LNewUser.Text = msg.S("New_User");
			LockButton.Text = msg.S("LOCK");
			UnlockButton.Text = msg.S("UNLOCK");
			CancelBtn.Text = msg.S("Cancel");
		}

		/// <summary>
		/// Adds the users to the list of IDs; userNames and userIDs are parallel lists.
		/// </summary>
		public void addToList(List<string> userNames, List<int> userIDs)
		{
			// Loops over userIDs.Count, so userNames must have at least that many entries. A
			// second call appends to what is already listed.
			for (int i = 0; i < userIDs.Count; i++)
			{
				ids.Add(userIDs[i]);
				names.Add(userNames[i]);
				UserList.Items.Add(userIDs[i].ToString() + "  " + userNames[i]);
			}
		}

		private void Unlock_Load(object sender, EventArgs e)
		{
			TCurrentID.Text = currentID.ToString() + "  " + currentIDUserName;
			UserList.SelectedIndex = ids.IndexOf(newID);
			TNewUser.Text = newUSN;
			// Only levels of 80 and above can change the selection. Below that, the preselected ID
			// is the only choice.
			UserList.Enabled = Level >= 80;
			LockButton.Enabled = newID >= 0;
			UnlockButton.Enabled = parLocked;
		}

		private void UserList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips the -1 index that a cleared selection reports, which would otherwise index
			// outside ids.
			if (UserList.SelectedIndex < 0) return;
			newID = ids[UserList.SelectedIndex];
			newUSN = names[UserList.SelectedIndex];
			TNewUser.Text = newUSN;
			LockButton.Enabled = true;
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
			this.LCurrentID = new Label();
			this.TCurrentID = new TextBox();
			this.LNewLockID = new Label();
			this.UserList = new ComboBox();
			this.LNewUser = new Label();
			this.TNewUser = new TextBox();
			this.LockButton = new Button();
			this.UnlockButton = new Button();
			this.CancelBtn = new Button();
			this.SuspendLayout();
			// 
			// LCurrentID
			// 
			this.LCurrentID.AutoSize = true;
			this.LCurrentID.Location = new System.Drawing.Point(12, 15);
			this.LCurrentID.Name = "LCurrentID";
			this.LCurrentID.TabIndex = 0;
			// 
			// TCurrentID
			// 
			this.TCurrentID.Location = new System.Drawing.Point(110, 12);
			this.TCurrentID.Name = "TCurrentID";
			this.TCurrentID.ReadOnly = true;
			this.TCurrentID.Size = new System.Drawing.Size(175, 20);
			this.TCurrentID.TabIndex = 1;
			this.TCurrentID.TabStop = false;
			// 
			// LNewLockID
			// 
			this.LNewLockID.AutoSize = true;
			this.LNewLockID.Location = new System.Drawing.Point(12, 45);
			this.LNewLockID.Name = "LNewLockID";
			this.LNewLockID.TabIndex = 2;
			// 
			// UserList
			// 
			this.UserList.DropDownStyle = ComboBoxStyle.DropDownList;
			this.UserList.Location = new System.Drawing.Point(110, 42);
			this.UserList.Name = "UserList";
			this.UserList.Size = new System.Drawing.Size(175, 21);
			this.UserList.TabIndex = 3;
			this.UserList.SelectedIndexChanged += new EventHandler(this.UserList_SelectedIndexChanged);
			// 
			// LNewUser
			// 
			this.LNewUser.AutoSize = true;
			this.LNewUser.Location = new System.Drawing.Point(12, 75);
			this.LNewUser.Name = "LNewUser";
			this.LNewUser.TabIndex = 4;
			// 
			// TNewUser
			// 
			this.TNewUser.Location = new System.Drawing.Point(110, 72);
			this.TNewUser.Name = "TNewUser";
			this.TNewUser.ReadOnly = true;
			this.TNewUser.Size = new System.Drawing.Size(175, 20);
			this.TNewUser.TabIndex = 5;
			this.TNewUser.TabStop = false;
			// 
			// LockButton
			// 
			this.LockButton.DialogResult = DialogResult.OK;
			this.LockButton.Location = new System.Drawing.Point(12, 108);
			this.LockButton.Name = "LockButton";
			this.LockButton.Size = new System.Drawing.Size(85, 23);
			this.LockButton.TabIndex = 6;
			// 
			// UnlockButton
			// 
			this.UnlockButton.DialogResult = DialogResult.Abort;
			this.UnlockButton.Location = new System.Drawing.Point(106, 108);
			this.UnlockButton.Name = "UnlockButton";
			this.UnlockButton.Size = new System.Drawing.Size(85, 23);
			this.UnlockButton.TabIndex = 7;
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(200, 108);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(85, 23);
			this.CancelBtn.TabIndex = 8;
			// 
			// Unlock
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(297, 143);
			this.Controls.Add(this.LCurrentID);
			this.Controls.Add(this.TCurrentID);
			this.Controls.Add(this.LNewLockID);
			this.Controls.Add(this.UserList);
			this.Controls.Add(this.LNewUser);
			this.Controls.Add(this.TNewUser);
			this.Controls.Add(this.LockButton);
			this.Controls.Add(this.UnlockButton);
			this.Controls.Add(this.CancelBtn);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Unlock";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Parameter lock";
			this.Load += new EventHandler(this.Unlock_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
