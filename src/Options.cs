/*
 * Options dialog whose controls are public fields, so the caller can fill them before ShowDialog
 * and read them afterwards. The constructor puts translated captions from Form1.Msg onto most
 * controls. Labels and checkboxes it does not touch keep the fixed text set in
 * InitializeComponent.
 */
using System;
using System.Windows.Forms;

namespace WELNOLIO
{
	/// <summary>
	/// The options dialog. Form1 fills the controls before ShowDialog and reads them back after
	/// it; it removes ConfOptions and PasswordOptions below level 1000.
	/// </summary>
	public class Options : Form
	{
		public TabControl OptionsTabControl;
		private TabPage GeneralOptions;
		public CheckBox ShowAllParameters;
		public CheckBox StoreMainCheckBox;
		public CheckBox StoreMainContCheckBox;
		private Label LLanguage;
		public ComboBox LanguageComboBox;
		private Label LLogPath;
		public TextBox TLogPath;
		private Label LMirrorLogPath;
		public TextBox tMirrorLogPath;
		private Label LTestConfig;
		public TextBox TTestConfig;
		private Label LPgmCmdLine;
		public TextBox PgmCmdLine;
		public GroupBox ToolBarOption;
		public CheckBox ShowTBSACToolbar;
		private TabPage CommOptions;
		public CheckBox CommAutoDetect;
		public CheckBox CommAutoScan;
		public CheckBox DoubleCheckParameters;
		/// <summary>
		/// Public so the caller can remove this page from OptionsTabControl.
		/// </summary>
		public TabPage ConfOptions;
		private Label LT1;
		public TextBox T1;
		private Label LT2;
		public TextBox T2;
		private Label LT3;
		public TextBox T3;
		/// <summary>
		/// Public, and AutoSize with a 390-pixel maximum width, so a long file name wraps inside
		/// the page instead of widening it.
		/// </summary>
		public Label LFileName;
		/// <summary>
		/// Public for the same reason as ConfOptions. InitializeComponent adds no controls to it.
		/// </summary>
		public TabPage PasswordOptions;
		private Button OKButton;

		private System.ComponentModel.IContainer components = null;

		public Options()
		{
			InitializeComponent();
			// These captions are set after InitializeComponent, so they replace any designer text.
			// Translation depends on Form1.Msg having been initialised before the dialog is
			// created.
			Text = Form1.Msg.S("Options");
			GeneralOptions.Text = Form1.Msg.S("General_options");
			CommOptions.Text = Form1.Msg.S("Comunication_options");
			CommAutoDetect.Text = Form1.Msg.S("Comm_auto_detect");
			CommAutoScan.Text = Form1.Msg.S("Auto_scan");
			ToolBarOption.Text = Form1.Msg.S("Toolbar_option");
			ShowTBSACToolbar.Text = Form1.Msg.S("Show_TB_SAC_toolbar");
			ShowAllParameters.Text = Form1.Msg.S("Show_all_parameters");
			DoubleCheckParameters.Text = Form1.Msg.S("Double_check_parameters");
			LLogPath.Text = Form1.Msg.S("Log_path");
			LTestConfig.Text = Form1.Msg.S("Test_config");
			LLanguage.Text = Form1.Msg.S("Language");
		}

		/// <summary>
		/// A user ID as it is shown to the user: the decimal number, as in the user file.
		/// </summary>
		public static string IDToString(int id)
		{
			// Uses the current culture's integer format, with no padding or prefix; 42 gives "42".
			return id.ToString();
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
			this.OptionsTabControl = new TabControl();
			this.GeneralOptions = new TabPage();
			this.ShowAllParameters = new CheckBox();
			this.StoreMainCheckBox = new CheckBox();
			this.StoreMainContCheckBox = new CheckBox();
			this.LLanguage = new Label();
			this.LanguageComboBox = new ComboBox();
			this.LLogPath = new Label();
			this.TLogPath = new TextBox();
			this.LMirrorLogPath = new Label();
			this.tMirrorLogPath = new TextBox();
			this.LTestConfig = new Label();
			this.TTestConfig = new TextBox();
			this.LPgmCmdLine = new Label();
			this.PgmCmdLine = new TextBox();
			this.ToolBarOption = new GroupBox();
			this.ShowTBSACToolbar = new CheckBox();
			this.CommOptions = new TabPage();
			this.CommAutoDetect = new CheckBox();
			this.CommAutoScan = new CheckBox();
			this.DoubleCheckParameters = new CheckBox();
			this.ConfOptions = new TabPage();
			this.LT1 = new Label();
			this.T1 = new TextBox();
			this.LT2 = new Label();
			this.T2 = new TextBox();
			this.LT3 = new Label();
			this.T3 = new TextBox();
			this.LFileName = new Label();
			this.PasswordOptions = new TabPage();
			this.OKButton = new Button();
			this.OptionsTabControl.SuspendLayout();
			this.GeneralOptions.SuspendLayout();
			this.ToolBarOption.SuspendLayout();
			this.CommOptions.SuspendLayout();
			this.ConfOptions.SuspendLayout();
			this.PasswordOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// OptionsTabControl
			// 
			this.OptionsTabControl.Controls.Add(this.GeneralOptions);
			this.OptionsTabControl.Controls.Add(this.CommOptions);
			this.OptionsTabControl.Controls.Add(this.ConfOptions);
			this.OptionsTabControl.Controls.Add(this.PasswordOptions);
			this.OptionsTabControl.Location = new System.Drawing.Point(0, 0);
			this.OptionsTabControl.Name = "OptionsTabControl";
			this.OptionsTabControl.SelectedIndex = 0;
			this.OptionsTabControl.Size = new System.Drawing.Size(424, 306);
			this.OptionsTabControl.TabIndex = 0;
			// 
			// GeneralOptions
			// 
			this.GeneralOptions.Controls.Add(this.ShowAllParameters);
			this.GeneralOptions.Controls.Add(this.StoreMainCheckBox);
			this.GeneralOptions.Controls.Add(this.StoreMainContCheckBox);
			this.GeneralOptions.Controls.Add(this.LLanguage);
			this.GeneralOptions.Controls.Add(this.LanguageComboBox);
			this.GeneralOptions.Controls.Add(this.LLogPath);
			this.GeneralOptions.Controls.Add(this.TLogPath);
			this.GeneralOptions.Controls.Add(this.LMirrorLogPath);
			this.GeneralOptions.Controls.Add(this.tMirrorLogPath);
			this.GeneralOptions.Controls.Add(this.LTestConfig);
			this.GeneralOptions.Controls.Add(this.TTestConfig);
			this.GeneralOptions.Controls.Add(this.LPgmCmdLine);
			this.GeneralOptions.Controls.Add(this.PgmCmdLine);
			this.GeneralOptions.Controls.Add(this.ToolBarOption);
			this.GeneralOptions.Name = "GeneralOptions";
			this.GeneralOptions.TabIndex = 0;
			// 
			// ShowAllParameters
			// 
			this.ShowAllParameters.Location = new System.Drawing.Point(12, 12);
			this.ShowAllParameters.Name = "ShowAllParameters";
			this.ShowAllParameters.Size = new System.Drawing.Size(380, 17);
			this.ShowAllParameters.TabIndex = 0;
			// 
			// StoreMainCheckBox
			// 
			this.StoreMainCheckBox.Location = new System.Drawing.Point(12, 35);
			this.StoreMainCheckBox.Name = "StoreMainCheckBox";
			this.StoreMainCheckBox.Size = new System.Drawing.Size(380, 17);
			this.StoreMainCheckBox.TabIndex = 1;
			this.StoreMainCheckBox.Text = "Store main values once (log path, WelnolioMain.csv)";
			// 
			// StoreMainContCheckBox
			// 
			this.StoreMainContCheckBox.Location = new System.Drawing.Point(12, 58);
			this.StoreMainContCheckBox.Name = "StoreMainContCheckBox";
			this.StoreMainContCheckBox.Size = new System.Drawing.Size(380, 17);
			this.StoreMainContCheckBox.TabIndex = 2;
			this.StoreMainContCheckBox.Text = "Store main values continuously";
			// 
			// LLanguage
			// 
			this.LLanguage.AutoSize = true;
			this.LLanguage.Location = new System.Drawing.Point(12, 88);
			this.LLanguage.Name = "LLanguage";
			this.LLanguage.TabIndex = 3;
			// 
			// LanguageComboBox
			// 
			this.LanguageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.LanguageComboBox.Items.AddRange(new object[] { "Default", "de-DE" });
			this.LanguageComboBox.Location = new System.Drawing.Point(130, 85);
			this.LanguageComboBox.Name = "LanguageComboBox";
			this.LanguageComboBox.Size = new System.Drawing.Size(120, 21);
			this.LanguageComboBox.TabIndex = 4;
			// 
			// LLogPath
			// 
			this.LLogPath.AutoSize = true;
			this.LLogPath.Location = new System.Drawing.Point(12, 118);
			this.LLogPath.Name = "LLogPath";
			this.LLogPath.TabIndex = 5;
			// 
			// TLogPath
			// 
			this.TLogPath.Location = new System.Drawing.Point(130, 115);
			this.TLogPath.Name = "TLogPath";
			this.TLogPath.Size = new System.Drawing.Size(270, 20);
			this.TLogPath.TabIndex = 6;
			// 
			// LMirrorLogPath
			// 
			this.LMirrorLogPath.AutoSize = true;
			this.LMirrorLogPath.Location = new System.Drawing.Point(12, 144);
			this.LMirrorLogPath.Name = "LMirrorLogPath";
			this.LMirrorLogPath.TabIndex = 7;
			this.LMirrorLogPath.Text = "Mirror log path";
			// 
			// tMirrorLogPath
			// 
			this.tMirrorLogPath.Location = new System.Drawing.Point(130, 141);
			this.tMirrorLogPath.Name = "tMirrorLogPath";
			this.tMirrorLogPath.Size = new System.Drawing.Size(270, 20);
			this.tMirrorLogPath.TabIndex = 8;
			// 
			// LTestConfig
			// 
			this.LTestConfig.AutoSize = true;
			this.LTestConfig.Location = new System.Drawing.Point(12, 170);
			this.LTestConfig.Name = "LTestConfig";
			this.LTestConfig.TabIndex = 9;
			// 
			// TTestConfig
			// 
			this.TTestConfig.Location = new System.Drawing.Point(130, 167);
			this.TTestConfig.Name = "TTestConfig";
			this.TTestConfig.Size = new System.Drawing.Size(270, 20);
			this.TTestConfig.TabIndex = 10;
			// 
			// LPgmCmdLine
			// 
			this.LPgmCmdLine.AutoSize = true;
			this.LPgmCmdLine.Location = new System.Drawing.Point(12, 196);
			this.LPgmCmdLine.Name = "LPgmCmdLine";
			this.LPgmCmdLine.TabIndex = 11;
			this.LPgmCmdLine.Text = "Program command";
			// 
			// PgmCmdLine
			// 
			this.PgmCmdLine.Location = new System.Drawing.Point(130, 193);
			this.PgmCmdLine.Name = "PgmCmdLine";
			this.PgmCmdLine.Size = new System.Drawing.Size(270, 20);
			this.PgmCmdLine.TabIndex = 12;
			// 
			// ToolBarOption
			// 
			this.ToolBarOption.Controls.Add(this.ShowTBSACToolbar);
			this.ToolBarOption.Location = new System.Drawing.Point(12, 222);
			this.ToolBarOption.Name = "ToolBarOption";
			this.ToolBarOption.Size = new System.Drawing.Size(388, 45);
			this.ToolBarOption.TabIndex = 13;
			this.ToolBarOption.TabStop = false;
			// 
			// ShowTBSACToolbar
			// 
			this.ShowTBSACToolbar.Location = new System.Drawing.Point(10, 18);
			this.ShowTBSACToolbar.Name = "ShowTBSACToolbar";
			this.ShowTBSACToolbar.Size = new System.Drawing.Size(360, 17);
			this.ShowTBSACToolbar.TabIndex = 0;
			// 
			// CommOptions
			// 
			this.CommOptions.Controls.Add(this.CommAutoDetect);
			this.CommOptions.Controls.Add(this.CommAutoScan);
			this.CommOptions.Controls.Add(this.DoubleCheckParameters);
			this.CommOptions.Name = "CommOptions";
			this.CommOptions.TabIndex = 1;
			// 
			// CommAutoDetect
			// 
			this.CommAutoDetect.Location = new System.Drawing.Point(12, 12);
			this.CommAutoDetect.Name = "CommAutoDetect";
			this.CommAutoDetect.Size = new System.Drawing.Size(380, 17);
			this.CommAutoDetect.TabIndex = 0;
			// 
			// CommAutoScan
			// 
			this.CommAutoScan.Location = new System.Drawing.Point(12, 35);
			this.CommAutoScan.Name = "CommAutoScan";
			this.CommAutoScan.Size = new System.Drawing.Size(380, 17);
			this.CommAutoScan.TabIndex = 1;
			// 
			// DoubleCheckParameters
			// 
			this.DoubleCheckParameters.Location = new System.Drawing.Point(12, 58);
			this.DoubleCheckParameters.Name = "DoubleCheckParameters";
			this.DoubleCheckParameters.Size = new System.Drawing.Size(380, 17);
			this.DoubleCheckParameters.TabIndex = 2;
			// 
			// ConfOptions
			// 
			this.ConfOptions.Controls.Add(this.LT1);
			this.ConfOptions.Controls.Add(this.T1);
			this.ConfOptions.Controls.Add(this.LT2);
			this.ConfOptions.Controls.Add(this.T2);
			this.ConfOptions.Controls.Add(this.LT3);
			this.ConfOptions.Controls.Add(this.T3);
			this.ConfOptions.Controls.Add(this.LFileName);
			this.ConfOptions.Name = "ConfOptions";
			this.ConfOptions.TabIndex = 2;
			this.ConfOptions.Text = "Configuration";
			// 
			// LT1
			// 
			this.LT1.AutoSize = true;
			this.LT1.Location = new System.Drawing.Point(12, 15);
			this.LT1.Name = "LT1";
			this.LT1.TabIndex = 0;
			this.LT1.Text = "Data type";
			// 
			// T1
			// 
			this.T1.Location = new System.Drawing.Point(130, 12);
			this.T1.Name = "T1";
			this.T1.Size = new System.Drawing.Size(80, 20);
			this.T1.TabIndex = 1;
			// 
			// LT2
			// 
			this.LT2.AutoSize = true;
			this.LT2.Location = new System.Drawing.Point(12, 41);
			this.LT2.Name = "LT2";
			this.LT2.TabIndex = 2;
			this.LT2.Text = "Version";
			// 
			// T2
			// 
			this.T2.Location = new System.Drawing.Point(130, 38);
			this.T2.Name = "T2";
			this.T2.Size = new System.Drawing.Size(80, 20);
			this.T2.TabIndex = 3;
			// 
			// LT3
			// 
			this.LT3.AutoSize = true;
			this.LT3.Location = new System.Drawing.Point(12, 67);
			this.LT3.Name = "LT3";
			this.LT3.TabIndex = 4;
			this.LT3.Text = "Version class";
			// 
			// T3
			// 
			this.T3.Location = new System.Drawing.Point(130, 64);
			this.T3.Name = "T3";
			this.T3.Size = new System.Drawing.Size(80, 20);
			this.T3.TabIndex = 5;
			// 
			// LFileName
			// 
			this.LFileName.AutoSize = true;
			this.LFileName.Location = new System.Drawing.Point(12, 95);
			this.LFileName.MaximumSize = new System.Drawing.Size(390, 0);
			this.LFileName.Name = "LFileName";
			this.LFileName.TabIndex = 6;
			// 
			// PasswordOptions
			// 
			this.PasswordOptions.Name = "PasswordOptions";
			this.PasswordOptions.TabIndex = 3;
			this.PasswordOptions.Text = "Users";
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(337, 312);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 1;
			this.OKButton.Text = "OK";
			// 
			// Options
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(424, 347);
			this.Controls.Add(this.OptionsTabControl);
			this.Controls.Add(this.OKButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Options";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.OptionsTabControl.ResumeLayout(false);
			this.GeneralOptions.ResumeLayout(false);
			this.GeneralOptions.PerformLayout();
			this.ToolBarOption.ResumeLayout(false);
			this.CommOptions.ResumeLayout(false);
			this.ConfOptions.ResumeLayout(false);
			this.ConfOptions.PerformLayout();
			this.PasswordOptions.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
