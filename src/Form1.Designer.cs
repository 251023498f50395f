using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELNOLIO
{
    partial class Form1
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new MenuStrip();
            this.toolStripMenuItem1 = new ToolStripMenuItem();
            this.openToolStripMenuItem = new ToolStripMenuItem();
            this.saveToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.LoadDataMenu = new ToolStripMenuItem();
            this.SaveDataMenu = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.fn1 = new ToolStripMenuItem();
            this.fn2 = new ToolStripMenuItem();
            this.fn3 = new ToolStripMenuItem();
            this.fn4 = new ToolStripMenuItem();
            this.fn5 = new ToolStripMenuItem();
            this.toolStripSeparator6 = new ToolStripSeparator();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.editToolStripMenuItem = new ToolStripMenuItem();
            this.copyAllToolStripMenuItem = new ToolStripMenuItem();
            this.storeToLogFileToolStripMenuItem = new ToolStripMenuItem();
            this.toolsToolStripMenuItem = new ToolStripMenuItem();
            this.readDataToolStripMenuItem = new ToolStripMenuItem();
            this.writeToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem4 = new ToolStripSeparator();
            this.readBlockToolStripMenuItem = new ToolStripMenuItem();
            this.writeBlockToolStripMenuItem = new ToolStripMenuItem();
            this.ImportEntireBlockStripMenuItem = new ToolStripMenuItem();
            this.ConvertParametersStripMenuItem8 = new ToolStripMenuItem();
            this.toolStripMenuItem6 = new ToolStripSeparator();
            this.clearErrorCountersToolStripMenuItem = new ToolStripMenuItem();
            this.clearEntireEEPROMToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.decodeFileToolStripMenuItem = new ToolStripMenuItem();
            this.EncodeFiletoolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem7 = new ToolStripSeparator();
            this.resetToolStripMenuItem = new ToolStripMenuItem();
            this.programmToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem5 = new ToolStripSeparator();
            this.menuUnlockParameters = new ToolStripMenuItem();
            this.readParLog = new ToolStripMenuItem();
            this.loadLogFileToolStripMenuItem = new ToolStripMenuItem();
            this.optionsToolStripMenuItem = new ToolStripMenuItem();
            this.settingsToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.contentsToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem3 = new ToolStripSeparator();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.toolStrip1 = new ToolStrip();
            this.LoadConfigButton = new ToolStripButton();
            this.SaveConfigButton = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.LoadDataButton = new ToolStripButton();
            this.SaveDataButton = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.ReadDataButton = new ToolStripButton();
            this.WriteDataButton = new ToolStripButton();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.DataUp = new ToolStripButton();
            this.DataDown = new ToolStripButton();
            this.DataInsert = new ToolStripButton();
            this.DataDelete = new ToolStripButton();
            this.statusStrip1 = new StatusStrip();
            this.TS1 = new ToolStripStatusLabel();
            this.SB2 = new ToolStripStatusLabel();
            this.StatusText = new ToolStripStatusLabel();
            this.TS2 = new ToolStripStatusLabel();
            this.SB3 = new ToolStripStatusLabel();
            this.contextMenuStripPars = new ContextMenuStrip(this.components);
            this.contextMenuStripCopy = new ToolStripMenuItem();
            this.contextMenuStripCopyAll = new ToolStripMenuItem();
            this.contextMenuStripSaveSelectedParameters = new ToolStripMenuItem();
            this.tMVarsDBS = new BindingSource(this.components);
            this.tParsDBS = new BindingSource(this.components);
            this.tVarsDBS = new BindingSource(this.components);
            this.timer1 = new Timer(this.components);
            this.OpenConfig = new OpenFileDialog();
            this.SaveConfig = new SaveFileDialog();
            this.LoadDataDialog = new OpenFileDialog();
            this.SaveDataDialog = new SaveFileDialog();
            this.LoadBlock = new OpenFileDialog();
            this.SaveBlock = new SaveFileDialog();
            this.TC = new TabControl();
            this.Main = new TabPage();
            this.MVars = new DataGridView();
            this.NumberGridViewTextBox = new DataGridViewTextBoxColumn();
            this.nameDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.valueDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.unitDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.descriptionDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.minDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.maxDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.levelDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.addressDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.typeDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.scalingFactorDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.offsetDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.MsgLabel = new Label();
            this.Parameters = new TabPage();
            this.Pars = new DataGridView();
            this.NumberDataGridVewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.nameDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.valueDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.unitDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.descriptionDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.levelDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.minDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.maxDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.typeDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.scalingFactorDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.offsetDataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.addressDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.detailsPanel = new Panel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.NameDesc = new Label();
            this.NameVal = new Label();
            this.MinDesc = new Label();
            this.MinVal = new Label();
            this.MaxDesc = new Label();
            this.MaxVal = new Label();
            this.DescDesc = new Label();
            this.DescVal = new Label();
            this.Variables = new TabPage();
            this.VariablesSplitContainer = new SplitContainer();
            this.VVars = new DataGridView();
            this.NumberDataGridViewTextBox = new DataGridViewTextBoxColumn();
            this.nameDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.valueDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.unitDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.descriptionDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.minDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.maxDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.typeDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.levelDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.scalingFactorDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.offsetDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.addressDataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.SamplerPanel = new Panel();
            this.TBAddress1 = new TextBox();
            this.TBScalingFactor1 = new TextBox();
            this.TBAddress2 = new TextBox();
            this.TBScalingFactor2 = new TextBox();
            this.CBMultiplier = new ComboBox();
            this.RBTriggerNone = new RadioButton();
            this.RBTriggerStop = new RadioButton();
            this.grafGrid = new CheckBox();
            this.grafPause = new CheckBox();
            this.zg1Ymax = new TextBox();
            this.zg1Ymin = new TextBox();
            this.ClearGraph = new Button();
            this.ExportSamples = new Button();
            this.AutoSave = new CheckBox();
            this.TTemp = new TextBox();
            this.pbGraph = new ProgressBar();
            this.zg1 = new ZedGraph.ZedGraphControl();
            this.CalibrationPage = new TabPage();
            this.CalibVars = new DataGridView();
            this.CVarName = new DataGridViewTextBoxColumn();
            this.CValue = new DataGridViewTextBoxColumn();
            this.CMeasured = new DataGridViewTextBoxColumn();
            this.Average = new DataGridViewTextBoxColumn();
            this.StdDev = new DataGridViewTextBoxColumn();
            this.CScalingFactor = new DataGridViewTextBoxColumn();
            this.CCalibrate = new DataGridViewButtonColumn();
            this.CCalibrate1 = new DataGridViewButtonColumn();
            this.ManualCalibrationGroup = new GroupBox();
            this.LCalMode = new Label();
            this.CCMode = new ComboBox();
            this.CL1 = new Label();
            this.CTB1 = new TextBox();
            this.CL2 = new Label();
            this.CTB2 = new TextBox();
            this.LNumSam = new Label();
            this.AutoCalibrationGroup = new GroupBox();
            this.EnableAutoCalibration = new CheckBox();
            this.CAL1 = new Label();
            this.CATB1 = new TextBox();
            this.BAutoCalibration = new Button();
            this.LJOffsetCompensation = new Button();
            this.BAutoTuning = new Button();
            this.CalibrationAutoCalibrationLabel = new Label();
            this.DigIn = new GroupBox();
            this.cIN1 = new CheckBox();
            this.cIN2 = new CheckBox();
            this.cIN3 = new CheckBox();
            this.cIN4 = new CheckBox();
            this.cIN5 = new CheckBox();
            this.cEnableFan = new CheckBox();
            this.CRTB = new RichTextBox();
            this.DiagnosticsTab = new TabPage();
            this.DiagnosticsMainSplitContainer = new SplitContainer();
            this.DiagnosticsMainSet = new DataGridView();
            this.MainSetName = new DataGridViewTextBoxColumn();
            this.MainSetValue = new DataGridViewTextBoxColumn();
            this.DiagnosticsErrorSplitContainer = new SplitContainer();
            this.DiagnosticsErrorCounters = new GroupBox();
            this.DiagErrorCountersGrid = new DataGridView();
            this.DiagErrorCountersName = new DataGridViewTextBoxColumn();
            this.DiagErrorCountersValue = new DataGridViewTextBoxColumn();
            this.DiagnosticsErrorLogGroup = new GroupBox();
            this.DiagErrorLogGrid = new DataGridView();
            this.ErrorLogGridName = new DataGridViewTextBoxColumn();
            this.ErrorLogGridNumber = new DataGridViewTextBoxColumn();
            this.ErrorGridOperatingTime = new DataGridViewTextBoxColumn();
            this.ErrorGridLogStart = new DataGridViewTextBoxColumn();
            this.Value = new DataGridViewTextBoxColumn();
            this.ParameterLogGroup = new GroupBox();
            this.parameterGrid = new DataGridView();
            this.Tester = new TabPage();
            this.TesterCommandGroup = new GroupBox();
            this.TesterStart = new Button();
            this.SACStart = new Button();
            this.ThrottleBar = new TrackBar();
            this.TesterMessage = new Label();
            this.TesterResults = new GroupBox();
            this.SequencerDataGrid = new DataGridView();
            this.SeqNumber1 = new DataGridViewTextBoxColumn();
            this.SeqName1 = new DataGridViewTextBoxColumn();
            this.SeqValue1 = new DataGridViewTextBoxColumn();
            this.SeqNumber2 = new DataGridViewTextBoxColumn();
            this.SeqName2 = new DataGridViewTextBoxColumn();
            this.SeqValue2 = new DataGridViewTextBoxColumn();
            this.TesterLogGroup = new GroupBox();
            this.TesterLogRTB = new RichTextBox();
            this.parLogPage = new TabPage();
            this.parLogRTB = new RichTextBox();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.contextMenuStripPars.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tMVarsDBS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tParsDBS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tVarsDBS)).BeginInit();
            this.TC.SuspendLayout();
            this.Main.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MVars)).BeginInit();
            this.Parameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pars)).BeginInit();
            this.detailsPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.Variables.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.VariablesSplitContainer)).BeginInit();
            this.VariablesSplitContainer.Panel1.SuspendLayout();
            this.VariablesSplitContainer.Panel2.SuspendLayout();
            this.VariablesSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.VVars)).BeginInit();
            this.SamplerPanel.SuspendLayout();
            this.CalibrationPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CalibVars)).BeginInit();
            this.ManualCalibrationGroup.SuspendLayout();
            this.AutoCalibrationGroup.SuspendLayout();
            this.DigIn.SuspendLayout();
            this.DiagnosticsTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DiagnosticsMainSplitContainer)).BeginInit();
            this.DiagnosticsMainSplitContainer.Panel1.SuspendLayout();
            this.DiagnosticsMainSplitContainer.Panel2.SuspendLayout();
            this.DiagnosticsMainSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DiagnosticsMainSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DiagnosticsErrorSplitContainer)).BeginInit();
            this.DiagnosticsErrorSplitContainer.Panel1.SuspendLayout();
            this.DiagnosticsErrorSplitContainer.Panel2.SuspendLayout();
            this.DiagnosticsErrorSplitContainer.SuspendLayout();
            this.DiagnosticsErrorCounters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DiagErrorCountersGrid)).BeginInit();
            this.DiagnosticsErrorLogGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DiagErrorLogGrid)).BeginInit();
            this.ParameterLogGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.parameterGrid)).BeginInit();
            this.Tester.SuspendLayout();
            this.TesterCommandGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ThrottleBar)).BeginInit();
            this.TesterResults.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SequencerDataGrid)).BeginInit();
            this.TesterLogGroup.SuspendLayout();
            this.parLogPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripMenuItem1,
            this.editToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.toolStripSeparator1,
            this.LoadDataMenu,
            this.SaveDataMenu,
            this.toolStripMenuItem2,
            this.fn1,
            this.fn2,
            this.fn3,
            this.fn4,
            this.fn5,
            this.toolStripSeparator6,
            this.exitToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Text = "&File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "Load configuration...";
            this.openToolStripMenuItem.Click += new EventHandler(this.openToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Text = "Save configuration...";
            this.saveToolStripMenuItem.Click += new EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // LoadDataMenu
            // 
            this.LoadDataMenu.Name = "LoadDataMenu";
            this.LoadDataMenu.Text = "Load parameters...";
            this.LoadDataMenu.Click += new EventHandler(this.LoadDataMenu_Click);
            // 
            // SaveDataMenu
            // 
            this.SaveDataMenu.Name = "SaveDataMenu";
            this.SaveDataMenu.Text = "Save parameters...";
            this.SaveDataMenu.Click += new EventHandler(this.SaveDataMenu_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
            // fn1
            // 
            this.fn1.Name = "fn1";
            this.fn1.Visible = false;
            this.fn1.Click += new EventHandler(this.fn_Click);
            // 
            // fn2
            // 
            this.fn2.Name = "fn2";
            this.fn2.Visible = false;
            this.fn2.Click += new EventHandler(this.fn_Click);
            // 
            // fn3
            // 
            this.fn3.Name = "fn3";
            this.fn3.Visible = false;
            this.fn3.Click += new EventHandler(this.fn_Click);
            // 
            // fn4
            // 
            this.fn4.Name = "fn4";
            this.fn4.Visible = false;
            this.fn4.Click += new EventHandler(this.fn_Click);
            // 
            // fn5
            // 
            this.fn5.Name = "fn5";
            this.fn5.Visible = false;
            this.fn5.Click += new EventHandler(this.fn_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.copyAllToolStripMenuItem,
            this.storeToLogFileToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Text = "&Edit";
            // 
            // copyAllToolStripMenuItem
            // 
            this.copyAllToolStripMenuItem.Name = "copyAllToolStripMenuItem";
            this.copyAllToolStripMenuItem.Text = "Copy all";
            this.copyAllToolStripMenuItem.Click += new EventHandler(this.copyAllToolStripMenuItem_Click);
            // 
            // storeToLogFileToolStripMenuItem
            // 
            this.storeToLogFileToolStripMenuItem.Name = "storeToLogFileToolStripMenuItem";
            this.storeToLogFileToolStripMenuItem.Text = "Store to log file";
            this.storeToLogFileToolStripMenuItem.Click += new EventHandler(this.storeToLogFileToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.readDataToolStripMenuItem,
            this.writeToolStripMenuItem,
            this.toolStripMenuItem4,
            this.readBlockToolStripMenuItem,
            this.writeBlockToolStripMenuItem,
            this.ImportEntireBlockStripMenuItem,
            this.ConvertParametersStripMenuItem8,
            this.toolStripMenuItem6,
            this.clearErrorCountersToolStripMenuItem,
            this.clearEntireEEPROMToolStripMenuItem,
            this.toolStripSeparator5,
            this.decodeFileToolStripMenuItem,
            this.EncodeFiletoolStripMenuItem,
            this.toolStripMenuItem7,
            this.resetToolStripMenuItem,
            this.programmToolStripMenuItem,
            this.toolStripMenuItem5,
            this.menuUnlockParameters,
            this.readParLog,
            this.loadLogFileToolStripMenuItem,
            this.optionsToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Text = "&Tools";
            // 
            // readDataToolStripMenuItem
            // 
            this.readDataToolStripMenuItem.Name = "readDataToolStripMenuItem";
            this.readDataToolStripMenuItem.Text = "Read data";
            this.readDataToolStripMenuItem.Click += new EventHandler(this.readDataToolStripMenuItem_Click);
            // 
            // writeToolStripMenuItem
            // 
            this.writeToolStripMenuItem.Name = "writeToolStripMenuItem";
            this.writeToolStripMenuItem.Text = "Write data";
            this.writeToolStripMenuItem.Click += new EventHandler(this.writeToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            // 
            // readBlockToolStripMenuItem
            // 
            this.readBlockToolStripMenuItem.Name = "readBlockToolStripMenuItem";
            this.readBlockToolStripMenuItem.Text = "Read block...";
            this.readBlockToolStripMenuItem.Click += new EventHandler(this.readBlockToolStripMenuItem_Click);
            // 
            // writeBlockToolStripMenuItem
            // 
            this.writeBlockToolStripMenuItem.Name = "writeBlockToolStripMenuItem";
            this.writeBlockToolStripMenuItem.Text = "Write block...";
            this.writeBlockToolStripMenuItem.Click += new EventHandler(this.writeBlockToolStripMenuItem_Click);
            // 
            // ImportEntireBlockStripMenuItem
            // 
            this.ImportEntireBlockStripMenuItem.Name = "ImportEntireBlockStripMenuItem";
            this.ImportEntireBlockStripMenuItem.Text = "Import entire block...";
            this.ImportEntireBlockStripMenuItem.Click += new EventHandler(this.ImportEntireBlockStripMenuItem_Click);
            // 
            // ConvertParametersStripMenuItem8
            // 
            this.ConvertParametersStripMenuItem8.Name = "ConvertParametersStripMenuItem8";
            this.ConvertParametersStripMenuItem8.Text = "Convert parameters...";
            this.ConvertParametersStripMenuItem8.Click += new EventHandler(this.ConvertParametersStripMenuItem8_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            // 
            // clearErrorCountersToolStripMenuItem
            // 
            this.clearErrorCountersToolStripMenuItem.Name = "clearErrorCountersToolStripMenuItem";
            this.clearErrorCountersToolStripMenuItem.Text = "Clear error counters";
            this.clearErrorCountersToolStripMenuItem.Click += new EventHandler(this.clearErrorCountersToolStripMenuItem_Click);
            // 
            // clearEntireEEPROMToolStripMenuItem
            // 
            this.clearEntireEEPROMToolStripMenuItem.Name = "clearEntireEEPROMToolStripMenuItem";
            this.clearEntireEEPROMToolStripMenuItem.Text = "Clear entire EEPROM";
            this.clearEntireEEPROMToolStripMenuItem.Click += new EventHandler(this.clearEntireEEPROMToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // decodeFileToolStripMenuItem
            // 
            this.decodeFileToolStripMenuItem.Name = "decodeFileToolStripMenuItem";
            this.decodeFileToolStripMenuItem.Text = "Decode file...";
            this.decodeFileToolStripMenuItem.Click += new EventHandler(this.decodeFileToolStripMenuItem_Click);
            // 
            // EncodeFiletoolStripMenuItem
            // 
            this.EncodeFiletoolStripMenuItem.Name = "EncodeFiletoolStripMenuItem";
            this.EncodeFiletoolStripMenuItem.Text = "Encode file...";
            this.EncodeFiletoolStripMenuItem.Click += new EventHandler(this.EncodeFiletoolStripMenuItem_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            // 
            // resetToolStripMenuItem
            // 
            this.resetToolStripMenuItem.Name = "resetToolStripMenuItem";
            this.resetToolStripMenuItem.Text = "Reset";
            this.resetToolStripMenuItem.Click += new EventHandler(this.resetToolStripMenuItem_Click);
            // 
            // programmToolStripMenuItem
            // 
            this.programmToolStripMenuItem.Name = "programmToolStripMenuItem";
            this.programmToolStripMenuItem.Text = "Program";
            this.programmToolStripMenuItem.Click += new EventHandler(this.programmToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            // 
            // menuUnlockParameters
            // 
            this.menuUnlockParameters.Name = "menuUnlockParameters";
            this.menuUnlockParameters.Text = "Lock/unlock parameters...";
            this.menuUnlockParameters.Click += new EventHandler(this.menuUnlockParameters_Click);
            // 
            // readParLog
            // 
            this.readParLog.Name = "readParLog";
            this.readParLog.Text = "Parameter log";
            this.readParLog.Click += new EventHandler(this.readParLog_Click);
            // 
            // loadLogFileToolStripMenuItem
            // 
            this.loadLogFileToolStripMenuItem.Name = "loadLogFileToolStripMenuItem";
            this.loadLogFileToolStripMenuItem.Text = "Open log file";
            this.loadLogFileToolStripMenuItem.Click += new EventHandler(this.loadLogFileToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Text = "Options...";
            this.optionsToolStripMenuItem.Click += new EventHandler(this.optionsToolStripMenuItem_Click_1);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Text = "&Settings";
            this.settingsToolStripMenuItem.Click += new EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.contentsToolStripMenuItem,
            this.toolStripMenuItem3,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "&Help";
            this.helpToolStripMenuItem.Click += new EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // contentsToolStripMenuItem
            // 
            this.contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
            this.contentsToolStripMenuItem.Text = "Contents";
            this.contentsToolStripMenuItem.Click += new EventHandler(this.contentsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Click += new EventHandler(this.toolStripMenuItem3_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "About...";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.LoadConfigButton,
            this.SaveConfigButton,
            this.toolStripSeparator2,
            this.LoadDataButton,
            this.SaveDataButton,
            this.toolStripSeparator3,
            this.ReadDataButton,
            this.WriteDataButton,
            this.toolStripSeparator4,
            this.DataUp,
            this.DataDown,
            this.DataInsert,
            this.DataDelete});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // LoadConfigButton
            // 
            this.LoadConfigButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.LoadConfigButton.Image = global::WELNOLIO.Properties.Resources.loadConfig;
            this.LoadConfigButton.Name = "LoadConfigButton";
            this.LoadConfigButton.Text = "Load configuration";
            this.LoadConfigButton.Click += new EventHandler(this.openToolStripMenuItem_Click);
            // 
            // SaveConfigButton
            // 
            this.SaveConfigButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.SaveConfigButton.Image = global::WELNOLIO.Properties.Resources.saveIcon1;
            this.SaveConfigButton.Name = "SaveConfigButton";
            this.SaveConfigButton.Text = "Save configuration";
            this.SaveConfigButton.Click += new EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // LoadDataButton
            // 
            this.LoadDataButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.LoadDataButton.Image = global::WELNOLIO.Properties.Resources.winexplorer;
            this.LoadDataButton.Name = "LoadDataButton";
            this.LoadDataButton.Text = "Load parameters";
            this.LoadDataButton.Click += new EventHandler(this.LoadDataMenu_Click);
            // 
            // SaveDataButton
            // 
            this.SaveDataButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.SaveDataButton.Image = global::WELNOLIO.Properties.Resources.saveIcon;
            this.SaveDataButton.Name = "SaveDataButton";
            this.SaveDataButton.Text = "Save parameters";
            this.SaveDataButton.Click += new EventHandler(this.SaveDataMenu_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // ReadDataButton
            // 
            this.ReadDataButton.Name = "ReadDataButton";
            this.ReadDataButton.Text = "Read data";
            this.ReadDataButton.Click += new EventHandler(this.readDataToolStripMenuItem_Click);
            // 
            // WriteDataButton
            // 
            this.WriteDataButton.Name = "WriteDataButton";
            this.WriteDataButton.Text = "Write data";
            this.WriteDataButton.Click += new EventHandler(this.writeToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // DataUp
            // 
            this.DataUp.Name = "DataUp";
            this.DataUp.Text = "Up";
            this.DataUp.Click += new EventHandler(this.DataUp_Click);
            // 
            // DataDown
            // 
            this.DataDown.Name = "DataDown";
            this.DataDown.Text = "Down";
            this.DataDown.Click += new EventHandler(this.DataDown_Click);
            // 
            // DataInsert
            // 
            this.DataInsert.Name = "DataInsert";
            this.DataInsert.Text = "Insert";
            this.DataInsert.Click += new EventHandler(this.DataInsert_Click);
            // 
            // DataDelete
            // 
            this.DataDelete.Name = "DataDelete";
            this.DataDelete.Text = "Delete";
            this.DataDelete.Click += new EventHandler(this.DataDelete_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.TS1,
            this.SB2,
            this.StatusText,
            this.TS2,
            this.SB3});
            this.statusStrip1.Name = "statusStrip1";
            // 
            // TS1
            // 
            this.TS1.Name = "TS1";
            // 
            // SB2
            // 
            this.SB2.Name = "SB2";
            // 
            // StatusText
            // 
            this.StatusText.DoubleClickEnabled = true;
            this.StatusText.Name = "StatusText";
            this.StatusText.Spring = true;
            this.StatusText.TextAlign = ContentAlignment.MiddleLeft;
            this.StatusText.DoubleClick += new EventHandler(this.StatusText_DoubleClick);
            // 
            // TS2
            // 
            this.TS2.Name = "TS2";
            this.TS2.Text = "Offline";
            this.TS2.Click += new EventHandler(this.TS2_Click);
            // 
            // SB3
            // 
            this.SB3.Name = "SB3";
            // 
            // contextMenuStripPars
            // 
            this.contextMenuStripPars.Items.AddRange(new ToolStripItem[] {
            this.contextMenuStripCopy,
            this.contextMenuStripCopyAll,
            this.contextMenuStripSaveSelectedParameters});
            this.contextMenuStripPars.Name = "contextMenuStripPars";
            this.contextMenuStripPars.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripPars_Opening);
            // 
            // contextMenuStripCopy
            // 
            this.contextMenuStripCopy.Name = "contextMenuStripCopy";
            this.contextMenuStripCopy.Text = "Copy";
            this.contextMenuStripCopy.Click += new EventHandler(this.contextMenuStripCopy_Click);
            // 
            // contextMenuStripCopyAll
            // 
            this.contextMenuStripCopyAll.Name = "contextMenuStripCopyAll";
            this.contextMenuStripCopyAll.Text = "Copy all";
            this.contextMenuStripCopyAll.Click += new EventHandler(this.contextMenuStripCopyAll_Click);
            // 
            // contextMenuStripSaveSelectedParameters
            // 
            this.contextMenuStripSaveSelectedParameters.Name = "contextMenuStripSaveSelectedParameters";
            this.contextMenuStripSaveSelectedParameters.Text = "Save selected parameters...";
            this.contextMenuStripSaveSelectedParameters.Click += new EventHandler(this.SaveDataMenu_Click);
            // 
            // tMVarsDBS
            // 
            this.tMVarsDBS.DataSource = typeof(WELNOLIO.TVariable);
            this.tMVarsDBS.AllowNew = false;
            // 
            // tParsDBS
            // 
            this.tParsDBS.DataSource = typeof(WELNOLIO.TVariable);
            this.tParsDBS.AllowNew = false;
            // 
            // tVarsDBS
            // 
            this.tVarsDBS.DataSource = typeof(WELNOLIO.TVariable);
            this.tVarsDBS.AllowNew = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 100;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // LoadDataDialog
            // 
            this.LoadDataDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.LoadDataDialog_FileOk);
            // 
            // TC
            // 
            this.TC.Controls.Add(this.Main);
            this.TC.Controls.Add(this.Parameters);
            this.TC.Controls.Add(this.Variables);
            this.TC.Controls.Add(this.CalibrationPage);
            this.TC.Controls.Add(this.DiagnosticsTab);
            this.TC.Controls.Add(this.Tester);
            this.TC.Controls.Add(this.parLogPage);
            this.TC.Dock = DockStyle.Fill;
            this.TC.Name = "TC";
            this.TC.SelectedIndex = 0;
            this.TC.SelectedIndexChanged += new EventHandler(this.TC_SelectedIndexChanged);
            // 
            // Main
            // 
            this.Main.Controls.Add(this.MVars);
            this.Main.Controls.Add(this.MsgLabel);
            this.Main.Name = "Main";
            this.Main.Text = "Main";
            this.Main.UseVisualStyleBackColor = true;
            // 
            // MVars
            // 
            this.MVars.AutoGenerateColumns = false;
            this.MVars.Columns.AddRange(new DataGridViewColumn[] {
            this.NumberGridViewTextBox,
            this.nameDataGridViewTextBoxColumn1,
            this.valueDataGridViewTextBoxColumn1,
            this.unitDataGridViewTextBoxColumn1,
            this.descriptionDataGridViewTextBoxColumn1,
            this.minDataGridViewTextBoxColumn1,
            this.maxDataGridViewTextBoxColumn1,
            this.levelDataGridViewTextBoxColumn1,
            this.addressDataGridViewTextBoxColumn1,
            this.typeDataGridViewTextBoxColumn1,
            this.scalingFactorDataGridViewTextBoxColumn,
            this.offsetDataGridViewTextBoxColumn});
            this.MVars.DataSource = this.tMVarsDBS;
            this.MVars.Dock = DockStyle.Fill;
            this.MVars.Name = "MVars";
            this.MVars.ReadOnly = true;
            this.MVars.CellEndEdit += new DataGridViewCellEventHandler(this.MVars_CellValidated);
            this.MVars.UserAddedRow += new DataGridViewRowEventHandler(this.Grid_UserAddedRow);
            this.MVars.UserDeletingRow += new DataGridViewRowCancelEventHandler(this.Grid_UserDeletingRow);
            this.MVars.Paint += new PaintEventHandler(this.MVars_Paint);
            // 
            // NumberGridViewTextBox
            // 
            this.NumberGridViewTextBox.DataPropertyName = "Number";
            this.NumberGridViewTextBox.HeaderText = "Number";
            this.NumberGridViewTextBox.Name = "NumberGridViewTextBox";
            this.NumberGridViewTextBox.Width = 60;
            // 
            // nameDataGridViewTextBoxColumn1
            // 
            this.nameDataGridViewTextBoxColumn1.DataPropertyName = "Name";
            this.nameDataGridViewTextBoxColumn1.HeaderText = "Name";
            this.nameDataGridViewTextBoxColumn1.Name = "nameDataGridViewTextBoxColumn1";
            this.nameDataGridViewTextBoxColumn1.Width = 150;
            // 
            // valueDataGridViewTextBoxColumn1
            // 
            this.valueDataGridViewTextBoxColumn1.DataPropertyName = "Value";
            this.valueDataGridViewTextBoxColumn1.HeaderText = "Value";
            this.valueDataGridViewTextBoxColumn1.Name = "valueDataGridViewTextBoxColumn1";
            // 
            // unitDataGridViewTextBoxColumn1
            // 
            this.unitDataGridViewTextBoxColumn1.DataPropertyName = "Unit";
            this.unitDataGridViewTextBoxColumn1.HeaderText = "Unit";
            this.unitDataGridViewTextBoxColumn1.Name = "unitDataGridViewTextBoxColumn1";
            this.unitDataGridViewTextBoxColumn1.Width = 60;
            // 
            // descriptionDataGridViewTextBoxColumn1
            // 
            this.descriptionDataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionDataGridViewTextBoxColumn1.DataPropertyName = "Description";
            this.descriptionDataGridViewTextBoxColumn1.HeaderText = "Description";
            this.descriptionDataGridViewTextBoxColumn1.MinimumWidth = 150;
            this.descriptionDataGridViewTextBoxColumn1.Name = "descriptionDataGridViewTextBoxColumn1";
            // 
            // minDataGridViewTextBoxColumn1
            // 
            this.minDataGridViewTextBoxColumn1.DataPropertyName = "Min";
            this.minDataGridViewTextBoxColumn1.HeaderText = "Min";
            this.minDataGridViewTextBoxColumn1.Name = "minDataGridViewTextBoxColumn1";
            // 
            // maxDataGridViewTextBoxColumn1
            // 
            this.maxDataGridViewTextBoxColumn1.DataPropertyName = "Max";
            this.maxDataGridViewTextBoxColumn1.HeaderText = "Max";
            this.maxDataGridViewTextBoxColumn1.Name = "maxDataGridViewTextBoxColumn1";
            // 
            // levelDataGridViewTextBoxColumn1
            // 
            this.levelDataGridViewTextBoxColumn1.DataPropertyName = "Level";
            this.levelDataGridViewTextBoxColumn1.HeaderText = "Level";
            this.levelDataGridViewTextBoxColumn1.Name = "levelDataGridViewTextBoxColumn1";
            // 
            // addressDataGridViewTextBoxColumn1
            // 
            this.addressDataGridViewTextBoxColumn1.DataPropertyName = "Address";
            this.addressDataGridViewTextBoxColumn1.HeaderText = "Address";
            this.addressDataGridViewTextBoxColumn1.Name = "addressDataGridViewTextBoxColumn1";
            // 
            // typeDataGridViewTextBoxColumn1
            // 
            this.typeDataGridViewTextBoxColumn1.DataPropertyName = "Type";
            this.typeDataGridViewTextBoxColumn1.HeaderText = "Type";
            this.typeDataGridViewTextBoxColumn1.Name = "typeDataGridViewTextBoxColumn1";
            // 
            // scalingFactorDataGridViewTextBoxColumn
            // 
            this.scalingFactorDataGridViewTextBoxColumn.DataPropertyName = "ScalingFactor";
            this.scalingFactorDataGridViewTextBoxColumn.HeaderText = "ScalingFactor";
            this.scalingFactorDataGridViewTextBoxColumn.Name = "scalingFactorDataGridViewTextBoxColumn";
            // 
            // offsetDataGridViewTextBoxColumn
            // 
            this.offsetDataGridViewTextBoxColumn.DataPropertyName = "Offset";
            this.offsetDataGridViewTextBoxColumn.HeaderText = "Offset";
            this.offsetDataGridViewTextBoxColumn.Name = "offsetDataGridViewTextBoxColumn";
            // 
            // MsgLabel
            // 
            this.MsgLabel.Dock = DockStyle.Bottom;
            this.MsgLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
            this.MsgLabel.Name = "MsgLabel";
            this.MsgLabel.Size = new Size(100, 30);
            this.MsgLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // Parameters
            // 
            this.Parameters.Controls.Add(this.Pars);
            this.Parameters.Controls.Add(this.detailsPanel);
            this.Parameters.Name = "Parameters";
            this.Parameters.Text = "Parameters";
            this.Parameters.UseVisualStyleBackColor = true;
            // 
            // Pars
            // 
            this.Pars.AutoGenerateColumns = false;
            this.Pars.Columns.AddRange(new DataGridViewColumn[] {
            this.NumberDataGridVewTextBoxColumn,
            this.nameDataGridViewTextBoxColumn,
            this.valueDataGridViewTextBoxColumn,
            this.unitDataGridViewTextBoxColumn,
            this.descriptionDataGridViewTextBoxColumn,
            this.levelDataGridViewTextBoxColumn,
            this.minDataGridViewTextBoxColumn,
            this.maxDataGridViewTextBoxColumn,
            this.typeDataGridViewTextBoxColumn,
            this.scalingFactorDataGridViewTextBoxColumn1,
            this.offsetDataGridViewTextBoxColumn1,
            this.addressDataGridViewTextBoxColumn});
            this.Pars.ContextMenuStrip = this.contextMenuStripPars;
            this.Pars.DataSource = this.tParsDBS;
            this.Pars.Dock = DockStyle.Fill;
            this.Pars.Name = "Pars";
            this.Pars.CellEnter += new DataGridViewCellEventHandler(this.Pars_CellEnter);
            this.Pars.CellMouseEnter += new DataGridViewCellEventHandler(this.Pars_CellMouseEnter);
            this.Pars.CellEndEdit += new DataGridViewCellEventHandler(this.Pars_CellValidated);
            this.Pars.SelectionChanged += new EventHandler(this.Pars_SelectionChanged);
            this.Pars.UserAddedRow += new DataGridViewRowEventHandler(this.Grid_UserAddedRow);
            this.Pars.UserDeletingRow += new DataGridViewRowCancelEventHandler(this.Grid_UserDeletingRow);
            this.Pars.Paint += new PaintEventHandler(this.Pars_Paint);
            // 
            // NumberDataGridVewTextBoxColumn
            // 
            this.NumberDataGridVewTextBoxColumn.DataPropertyName = "Number";
            this.NumberDataGridVewTextBoxColumn.HeaderText = "Number";
            this.NumberDataGridVewTextBoxColumn.Name = "NumberDataGridVewTextBoxColumn";
            this.NumberDataGridVewTextBoxColumn.Width = 60;
            // 
            // nameDataGridViewTextBoxColumn
            // 
            this.nameDataGridViewTextBoxColumn.DataPropertyName = "Name";
            this.nameDataGridViewTextBoxColumn.HeaderText = "Name";
            this.nameDataGridViewTextBoxColumn.Name = "nameDataGridViewTextBoxColumn";
            this.nameDataGridViewTextBoxColumn.Width = 150;
            // 
            // valueDataGridViewTextBoxColumn
            // 
            this.valueDataGridViewTextBoxColumn.DataPropertyName = "Value";
            this.valueDataGridViewTextBoxColumn.HeaderText = "Value";
            this.valueDataGridViewTextBoxColumn.Name = "valueDataGridViewTextBoxColumn";
            // 
            // unitDataGridViewTextBoxColumn
            // 
            this.unitDataGridViewTextBoxColumn.DataPropertyName = "Unit";
            this.unitDataGridViewTextBoxColumn.HeaderText = "Unit";
            this.unitDataGridViewTextBoxColumn.Name = "unitDataGridViewTextBoxColumn";
            this.unitDataGridViewTextBoxColumn.Width = 60;
            // 
            // descriptionDataGridViewTextBoxColumn
            // 
            this.descriptionDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionDataGridViewTextBoxColumn.DataPropertyName = "Description";
            this.descriptionDataGridViewTextBoxColumn.HeaderText = "Description";
            this.descriptionDataGridViewTextBoxColumn.MinimumWidth = 150;
            this.descriptionDataGridViewTextBoxColumn.Name = "descriptionDataGridViewTextBoxColumn";
            // 
            // levelDataGridViewTextBoxColumn
            // 
            this.levelDataGridViewTextBoxColumn.DataPropertyName = "Level";
            this.levelDataGridViewTextBoxColumn.HeaderText = "Level";
            this.levelDataGridViewTextBoxColumn.Name = "levelDataGridViewTextBoxColumn";
            // 
            // minDataGridViewTextBoxColumn
            // 
            this.minDataGridViewTextBoxColumn.DataPropertyName = "Min";
            this.minDataGridViewTextBoxColumn.HeaderText = "Min";
            this.minDataGridViewTextBoxColumn.Name = "minDataGridViewTextBoxColumn";
            // 
            // maxDataGridViewTextBoxColumn
            // 
            this.maxDataGridViewTextBoxColumn.DataPropertyName = "Max";
            this.maxDataGridViewTextBoxColumn.HeaderText = "Max";
            this.maxDataGridViewTextBoxColumn.Name = "maxDataGridViewTextBoxColumn";
            // 
            // typeDataGridViewTextBoxColumn
            // 
            this.typeDataGridViewTextBoxColumn.DataPropertyName = "Type";
            this.typeDataGridViewTextBoxColumn.HeaderText = "Type";
            this.typeDataGridViewTextBoxColumn.Name = "typeDataGridViewTextBoxColumn";
            // 
            // scalingFactorDataGridViewTextBoxColumn1
            // 
            this.scalingFactorDataGridViewTextBoxColumn1.DataPropertyName = "ScalingFactor";
            this.scalingFactorDataGridViewTextBoxColumn1.HeaderText = "ScalingFactor";
            this.scalingFactorDataGridViewTextBoxColumn1.Name = "scalingFactorDataGridViewTextBoxColumn1";
            // 
            // offsetDataGridViewTextBoxColumn1
            // 
            this.offsetDataGridViewTextBoxColumn1.DataPropertyName = "Offset";
            this.offsetDataGridViewTextBoxColumn1.HeaderText = "Offset";
            this.offsetDataGridViewTextBoxColumn1.Name = "offsetDataGridViewTextBoxColumn1";
            // 
            // addressDataGridViewTextBoxColumn
            // 
            this.addressDataGridViewTextBoxColumn.DataPropertyName = "Address";
            this.addressDataGridViewTextBoxColumn.HeaderText = "Address";
            this.addressDataGridViewTextBoxColumn.Name = "addressDataGridViewTextBoxColumn";
            // 
            // detailsPanel
            // 
            this.detailsPanel.Controls.Add(this.tableLayoutPanel1);
            this.detailsPanel.Dock = DockStyle.Bottom;
            this.detailsPanel.Name = "detailsPanel";
            this.detailsPanel.Size = new Size(100, 100);
            this.detailsPanel.Visible = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.NameDesc, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.NameVal, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.MinDesc, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.MinVal, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.MaxDesc, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.MaxVal, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.DescDesc, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.DescVal, 1, 3);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // 
            // NameDesc
            // 
            this.NameDesc.Dock = DockStyle.Fill;
            this.NameDesc.Name = "NameDesc";
            this.NameDesc.Text = "Name";
            // 
            // NameVal
            // 
            this.NameVal.Dock = DockStyle.Fill;
            this.NameVal.Name = "NameVal";
            // 
            // MinDesc
            // 
            this.MinDesc.Dock = DockStyle.Fill;
            this.MinDesc.Name = "MinDesc";
            this.MinDesc.Text = "Min";
            // 
            // MinVal
            // 
            this.MinVal.Dock = DockStyle.Fill;
            this.MinVal.Name = "MinVal";
            // 
            // MaxDesc
            // 
            this.MaxDesc.Dock = DockStyle.Fill;
            this.MaxDesc.Name = "MaxDesc";
            this.MaxDesc.Text = "Max";
            // 
            // MaxVal
            // 
            this.MaxVal.Dock = DockStyle.Fill;
            this.MaxVal.Name = "MaxVal";
            // 
            // DescDesc
            // 
            this.DescDesc.Dock = DockStyle.Fill;
            this.DescDesc.Name = "DescDesc";
            this.DescDesc.Text = "Description";
            // 
            // DescVal
            // 
            this.DescVal.Dock = DockStyle.Fill;
            this.DescVal.Name = "DescVal";
            // 
            // Variables
            // 
            this.Variables.Controls.Add(this.VariablesSplitContainer);
            this.Variables.Name = "Variables";
            this.Variables.Text = "Variables";
            this.Variables.UseVisualStyleBackColor = true;
            // 
            // VariablesSplitContainer
            // 
            this.VariablesSplitContainer.Dock = DockStyle.Fill;
            this.VariablesSplitContainer.Name = "VariablesSplitContainer";
            this.VariablesSplitContainer.Orientation = Orientation.Horizontal;
            this.VariablesSplitContainer.Panel1.Controls.Add(this.VVars);
            this.VariablesSplitContainer.Panel2.Controls.Add(this.zg1);
            this.VariablesSplitContainer.Panel2.Controls.Add(this.SamplerPanel);
            this.VariablesSplitContainer.Size = new Size(900, 560);
            this.VariablesSplitContainer.SplitterDistance = 260;
            // 
            // VVars
            // 
            this.VVars.AutoGenerateColumns = false;
            this.VVars.Columns.AddRange(new DataGridViewColumn[] {
            this.NumberDataGridViewTextBox,
            this.nameDataGridViewTextBoxColumn2,
            this.valueDataGridViewTextBoxColumn2,
            this.unitDataGridViewTextBoxColumn2,
            this.descriptionDataGridViewTextBoxColumn2,
            this.minDataGridViewTextBoxColumn2,
            this.maxDataGridViewTextBoxColumn2,
            this.typeDataGridViewTextBoxColumn2,
            this.levelDataGridViewTextBoxColumn2,
            this.scalingFactorDataGridViewTextBoxColumn2,
            this.offsetDataGridViewTextBoxColumn2,
            this.addressDataGridViewTextBoxColumn2});
            this.VVars.DataSource = this.tVarsDBS;
            this.VVars.Dock = DockStyle.Fill;
            this.VVars.Name = "VVars";
            this.VVars.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.VVars.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.VVars_CellBeginEdit);
            this.VVars.CellDoubleClick += new DataGridViewCellEventHandler(this.VVars_CellDoubleClick);
            this.VVars.CellEndEdit += new DataGridViewCellEventHandler(this.VVars_CellValidated_1);
            this.VVars.UserAddedRow += new DataGridViewRowEventHandler(this.Grid_UserAddedRow);
            this.VVars.UserDeletingRow += new DataGridViewRowCancelEventHandler(this.Grid_UserDeletingRow);
            this.VVars.KeyPress += new KeyPressEventHandler(this.VVars_KeyPress);
            // 
            // NumberDataGridViewTextBox
            // 
            this.NumberDataGridViewTextBox.DataPropertyName = "Number";
            this.NumberDataGridViewTextBox.HeaderText = "Number";
            this.NumberDataGridViewTextBox.Name = "NumberDataGridViewTextBox";
            this.NumberDataGridViewTextBox.Width = 60;
            // 
            // nameDataGridViewTextBoxColumn2
            // 
            this.nameDataGridViewTextBoxColumn2.DataPropertyName = "Name";
            this.nameDataGridViewTextBoxColumn2.HeaderText = "Name";
            this.nameDataGridViewTextBoxColumn2.Name = "nameDataGridViewTextBoxColumn2";
            this.nameDataGridViewTextBoxColumn2.Width = 150;
            // 
            // valueDataGridViewTextBoxColumn2
            // 
            this.valueDataGridViewTextBoxColumn2.DataPropertyName = "Value";
            this.valueDataGridViewTextBoxColumn2.HeaderText = "Value";
            this.valueDataGridViewTextBoxColumn2.Name = "valueDataGridViewTextBoxColumn2";
            // 
            // unitDataGridViewTextBoxColumn2
            // 
            this.unitDataGridViewTextBoxColumn2.DataPropertyName = "Unit";
            this.unitDataGridViewTextBoxColumn2.HeaderText = "Unit";
            this.unitDataGridViewTextBoxColumn2.Name = "unitDataGridViewTextBoxColumn2";
            this.unitDataGridViewTextBoxColumn2.Width = 60;
            // 
            // descriptionDataGridViewTextBoxColumn2
            // 
            this.descriptionDataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionDataGridViewTextBoxColumn2.DataPropertyName = "Description";
            this.descriptionDataGridViewTextBoxColumn2.HeaderText = "Description";
            this.descriptionDataGridViewTextBoxColumn2.MinimumWidth = 150;
            this.descriptionDataGridViewTextBoxColumn2.Name = "descriptionDataGridViewTextBoxColumn2";
            // 
            // minDataGridViewTextBoxColumn2
            // 
            this.minDataGridViewTextBoxColumn2.DataPropertyName = "Min";
            this.minDataGridViewTextBoxColumn2.HeaderText = "Min";
            this.minDataGridViewTextBoxColumn2.Name = "minDataGridViewTextBoxColumn2";
            // 
            // maxDataGridViewTextBoxColumn2
            // 
            this.maxDataGridViewTextBoxColumn2.DataPropertyName = "Max";
            this.maxDataGridViewTextBoxColumn2.HeaderText = "Max";
            this.maxDataGridViewTextBoxColumn2.Name = "maxDataGridViewTextBoxColumn2";
            // 
            // typeDataGridViewTextBoxColumn2
            // 
            this.typeDataGridViewTextBoxColumn2.DataPropertyName = "Type";
            this.typeDataGridViewTextBoxColumn2.HeaderText = "Type";
            this.typeDataGridViewTextBoxColumn2.Name = "typeDataGridViewTextBoxColumn2";
            // 
            // levelDataGridViewTextBoxColumn2
            // 
            this.levelDataGridViewTextBoxColumn2.DataPropertyName = "Level";
            this.levelDataGridViewTextBoxColumn2.HeaderText = "Level";
            this.levelDataGridViewTextBoxColumn2.Name = "levelDataGridViewTextBoxColumn2";
            // 
            // scalingFactorDataGridViewTextBoxColumn2
            // 
            this.scalingFactorDataGridViewTextBoxColumn2.DataPropertyName = "ScalingFactor";
            this.scalingFactorDataGridViewTextBoxColumn2.HeaderText = "ScalingFactor";
            this.scalingFactorDataGridViewTextBoxColumn2.Name = "scalingFactorDataGridViewTextBoxColumn2";
            // 
            // offsetDataGridViewTextBoxColumn2
            // 
            this.offsetDataGridViewTextBoxColumn2.DataPropertyName = "Offset";
            this.offsetDataGridViewTextBoxColumn2.HeaderText = "Offset";
            this.offsetDataGridViewTextBoxColumn2.Name = "offsetDataGridViewTextBoxColumn2";
            // 
            // addressDataGridViewTextBoxColumn2
            // 
            this.addressDataGridViewTextBoxColumn2.DataPropertyName = "Address";
            this.addressDataGridViewTextBoxColumn2.HeaderText = "Address";
            this.addressDataGridViewTextBoxColumn2.Name = "addressDataGridViewTextBoxColumn2";
            // 
            // SamplerPanel
            // 
            this.SamplerPanel.Controls.Add(this.TBAddress1);
            this.SamplerPanel.Controls.Add(this.TBScalingFactor1);
            this.SamplerPanel.Controls.Add(this.TBAddress2);
            this.SamplerPanel.Controls.Add(this.TBScalingFactor2);
            this.SamplerPanel.Controls.Add(this.CBMultiplier);
            this.SamplerPanel.Controls.Add(this.RBTriggerNone);
            this.SamplerPanel.Controls.Add(this.RBTriggerStop);
            this.SamplerPanel.Controls.Add(this.grafGrid);
            this.SamplerPanel.Controls.Add(this.grafPause);
            this.SamplerPanel.Controls.Add(this.zg1Ymax);
            this.SamplerPanel.Controls.Add(this.zg1Ymin);
            this.SamplerPanel.Controls.Add(this.ClearGraph);
            this.SamplerPanel.Controls.Add(this.ExportSamples);
            this.SamplerPanel.Controls.Add(this.AutoSave);
            this.SamplerPanel.Controls.Add(this.TTemp);
            this.SamplerPanel.Controls.Add(this.pbGraph);
            this.SamplerPanel.Dock = DockStyle.Left;
            this.SamplerPanel.Name = "SamplerPanel";
            this.SamplerPanel.Size = new Size(180, 296);
            // 
            // TBAddress1
            // 
            this.TBAddress1.Location = new Point(3, 3);
            this.TBAddress1.Name = "TBAddress1";
            this.TBAddress1.Size = new Size(80, 20);
            this.TBAddress1.Text = "0";
            // 
            // TBScalingFactor1
            // 
            this.TBScalingFactor1.Location = new Point(90, 3);
            this.TBScalingFactor1.Name = "TBScalingFactor1";
            this.TBScalingFactor1.Size = new Size(80, 20);
            this.TBScalingFactor1.Text = "1";
            // 
            // TBAddress2
            // 
            this.TBAddress2.Location = new Point(3, 29);
            this.TBAddress2.Name = "TBAddress2";
            this.TBAddress2.Size = new Size(80, 20);
            this.TBAddress2.Text = "0";
            // 
            // TBScalingFactor2
            // 
            this.TBScalingFactor2.Location = new Point(90, 29);
            this.TBScalingFactor2.Name = "TBScalingFactor2";
            this.TBScalingFactor2.Size = new Size(80, 20);
            this.TBScalingFactor2.Text = "1";
            // 
            // CBMultiplier
            // 
            this.CBMultiplier.Items.AddRange(new object[] {
            "1",
            "2",
            "5",
            "10",
            "20",
            "50",
            "100"});
            this.CBMultiplier.Location = new Point(3, 55);
            this.CBMultiplier.Name = "CBMultiplier";
            this.CBMultiplier.Size = new Size(80, 21);
            this.CBMultiplier.Text = "1";
            this.CBMultiplier.TextChanged += new EventHandler(this.CBMultiplier_TextChanged);
            // 
            // RBTriggerNone
            // 
            this.RBTriggerNone.Location = new Point(3, 82);
            this.RBTriggerNone.Name = "RBTriggerNone";
            this.RBTriggerNone.Size = new Size(80, 20);
            this.RBTriggerNone.Text = "Run";
            this.RBTriggerNone.CheckedChanged += new EventHandler(this.RBTriggerNone_CheckedChanged);
            // 
            // RBTriggerStop
            // 
            this.RBTriggerStop.Checked = true;
            this.RBTriggerStop.Location = new Point(90, 82);
            this.RBTriggerStop.Name = "RBTriggerStop";
            this.RBTriggerStop.Size = new Size(80, 20);
            this.RBTriggerStop.TabStop = true;
            this.RBTriggerStop.Text = "Stop";
            this.RBTriggerStop.CheckedChanged += new EventHandler(this.RBTriggerStop_CheckedChanged);
            // 
            // grafGrid
            // 
            this.grafGrid.Location = new Point(3, 106);
            this.grafGrid.Name = "grafGrid";
            this.grafGrid.Size = new Size(80, 20);
            this.grafGrid.Text = "Grid";
            this.grafGrid.CheckedChanged += new EventHandler(this.grafGrid_CheckedChanged);
            // 
            // grafPause
            // 
            this.grafPause.Location = new Point(90, 106);
            this.grafPause.Name = "grafPause";
            this.grafPause.Size = new Size(80, 20);
            this.grafPause.Text = "Pause";
            // 
            // zg1Ymax
            // 
            this.zg1Ymax.Location = new Point(3, 131);
            this.zg1Ymax.Name = "zg1Ymax";
            this.zg1Ymax.Size = new Size(80, 20);
            // 
            // zg1Ymin
            // 
            this.zg1Ymin.Location = new Point(90, 131);
            this.zg1Ymin.Name = "zg1Ymin";
            this.zg1Ymin.Size = new Size(80, 20);
            // 
            // ClearGraph
            // 
            this.ClearGraph.Location = new Point(3, 157);
            this.ClearGraph.Name = "ClearGraph";
            this.ClearGraph.Size = new Size(80, 23);
            this.ClearGraph.Text = "Clear";
            this.ClearGraph.Click += new EventHandler(this.ClearGraph_Click);
            // 
            // ExportSamples
            // 
            this.ExportSamples.Location = new Point(90, 157);
            this.ExportSamples.Name = "ExportSamples";
            this.ExportSamples.Size = new Size(80, 23);
            this.ExportSamples.Text = "Export";
            this.ExportSamples.Click += new EventHandler(this.ExportSamples_Click);
            // 
            // AutoSave
            // 
            this.AutoSave.Location = new Point(3, 186);
            this.AutoSave.Name = "AutoSave";
            this.AutoSave.Size = new Size(80, 20);
            this.AutoSave.Text = "Auto save";
            this.AutoSave.CheckedChanged += new EventHandler(this.AutoSave_CheckedChanged);
            // 
            // TTemp
            // 
            this.TTemp.Location = new Point(3, 210);
            this.TTemp.Name = "TTemp";
            this.TTemp.ReadOnly = true;
            this.TTemp.Size = new Size(167, 20);
            // 
            // pbGraph
            // 
            this.pbGraph.Location = new Point(3, 236);
            this.pbGraph.Name = "pbGraph";
            this.pbGraph.Size = new Size(167, 12);
            // 
            // zg1
            // 
            this.zg1.Dock = DockStyle.Fill;
            this.zg1.Name = "zg1";
            // 
            // CalibrationPage
            // 
            this.CalibrationPage.Controls.Add(this.CRTB);
            this.CalibrationPage.Controls.Add(this.DigIn);
            this.CalibrationPage.Controls.Add(this.AutoCalibrationGroup);
            this.CalibrationPage.Controls.Add(this.ManualCalibrationGroup);
            this.CalibrationPage.Controls.Add(this.CalibVars);
            this.CalibrationPage.Name = "CalibrationPage";
            this.CalibrationPage.Text = "Calibration";
            this.CalibrationPage.UseVisualStyleBackColor = true;
            this.CalibrationPage.Paint += new PaintEventHandler(this.CalibrationPage_Paint);
            // 
            // CalibVars
            // 
            this.CalibVars.AllowUserToAddRows = false;
            this.CalibVars.AllowUserToDeleteRows = false;
            this.CalibVars.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.CalibVars.Columns.AddRange(new DataGridViewColumn[] {
            this.CVarName,
            this.CValue,
            this.CMeasured,
            this.Average,
            this.StdDev,
            this.CScalingFactor,
            this.CCalibrate,
            this.CCalibrate1});
            this.CalibVars.Dock = DockStyle.Top;
            this.CalibVars.Name = "CalibVars";
            this.CalibVars.RowHeadersVisible = false;
            this.CalibVars.Size = new Size(900, 160);
            this.CalibVars.CellClick += new DataGridViewCellEventHandler(this.CalibVars_CellClick);
            this.CalibVars.CellContentClick += new DataGridViewCellEventHandler(this.CalibVars_CellContentClick);
            this.CalibVars.CellEndEdit += new DataGridViewCellEventHandler(this.CalibVars_CellValidated);
            this.CalibVars.Paint += new PaintEventHandler(this.CalibVars_Paint);
            // 
            // CVarName
            // 
            this.CVarName.HeaderText = "Variable";
            this.CVarName.Name = "CVarName";
            this.CVarName.ReadOnly = true;
            // 
            // CValue
            // 
            this.CValue.CellTemplate = new CalibTextBoxCell();
            this.CValue.HeaderText = "Value";
            this.CValue.Name = "CValue";
            this.CValue.ReadOnly = true;
            // 
            // CMeasured
            // 
            this.CMeasured.HeaderText = "Measured";
            this.CMeasured.Name = "CMeasured";
            // 
            // Average
            // 
            this.Average.CellTemplate = new CalibTextBoxCell();
            this.Average.HeaderText = "Average";
            this.Average.Name = "Average";
            this.Average.ReadOnly = true;
            // 
            // StdDev
            // 
            this.StdDev.CellTemplate = new CalibTextBoxCell();
            this.StdDev.HeaderText = "Std. error";
            this.StdDev.Name = "StdDev";
            this.StdDev.ReadOnly = true;
            // 
            // CScalingFactor
            // 
            this.CScalingFactor.CellTemplate = new CalibTextBoxCell();
            this.CScalingFactor.HeaderText = "Scaling";
            this.CScalingFactor.Name = "CScalingFactor";
            // 
            // CCalibrate
            // 
            this.CCalibrate.CellTemplate = new CalibButtonCell();
            this.CCalibrate.HeaderText = "Calibrate";
            this.CCalibrate.Name = "CCalibrate";
            // 
            // CCalibrate1
            // 
            this.CCalibrate1.CellTemplate = new CalibButtonCell();
            this.CCalibrate1.HeaderText = "Calibrate 50%";
            this.CCalibrate1.Name = "CCalibrate1";
            // 
            // ManualCalibrationGroup
            // 
            this.ManualCalibrationGroup.Controls.Add(this.LCalMode);
            this.ManualCalibrationGroup.Controls.Add(this.CCMode);
            this.ManualCalibrationGroup.Controls.Add(this.CL1);
            this.ManualCalibrationGroup.Controls.Add(this.CTB1);
            this.ManualCalibrationGroup.Controls.Add(this.CL2);
            this.ManualCalibrationGroup.Controls.Add(this.CTB2);
            this.ManualCalibrationGroup.Controls.Add(this.LNumSam);
            this.ManualCalibrationGroup.Dock = DockStyle.Left;
            this.ManualCalibrationGroup.Name = "ManualCalibrationGroup";
            this.ManualCalibrationGroup.Size = new Size(250, 100);
            this.ManualCalibrationGroup.Text = "Manual calibration";
            // 
            // LCalMode
            // 
            this.LCalMode.AutoSize = true;
            this.LCalMode.Location = new Point(6, 22);
            this.LCalMode.Name = "LCalMode";
            this.LCalMode.Text = "Calibration mode";
            // 
            // CCMode
            // 
            this.CCMode.Items.AddRange(new object[] {
            "Bridge off",
            "210 I, angle",
            "211 I, f",
            "212 U, angle",
            "213 U, f",
            "214 I, angle, f=66Hz",
            "215 U, pulses"});
            this.CCMode.Location = new Point(110, 19);
            this.CCMode.Name = "CCMode";
            this.CCMode.Size = new Size(130, 21);
            this.CCMode.SelectedIndexChanged += new EventHandler(this.CCMode_SelectedIndexChanged);
            // 
            // CL1
            // 
            this.CL1.AutoSize = true;
            this.CL1.Location = new Point(6, 49);
            this.CL1.Name = "CL1";
            this.CL1.Text = "id (A)";
            // 
            // CTB1
            // 
            this.CTB1.Location = new Point(110, 46);
            this.CTB1.Name = "CTB1";
            this.CTB1.Size = new Size(130, 20);
            this.CTB1.KeyPress += new KeyPressEventHandler(this.CTB1_KeyPress);
            // 
            // CL2
            // 
            this.CL2.AutoSize = true;
            this.CL2.Location = new Point(6, 75);
            this.CL2.Name = "CL2";
            this.CL2.Text = "Angle (deg)";
            // 
            // CTB2
            // 
            this.CTB2.Location = new Point(110, 72);
            this.CTB2.Name = "CTB2";
            this.CTB2.Size = new Size(130, 20);
            this.CTB2.KeyPress += new KeyPressEventHandler(this.CTB1_KeyPress);
            // 
            // LNumSam
            // 
            this.LNumSam.AutoSize = true;
            this.LNumSam.Location = new Point(6, 101);
            this.LNumSam.Name = "LNumSam";
            // 
            // AutoCalibrationGroup
            // 
            this.AutoCalibrationGroup.Controls.Add(this.EnableAutoCalibration);
            this.AutoCalibrationGroup.Controls.Add(this.CAL1);
            this.AutoCalibrationGroup.Controls.Add(this.CATB1);
            this.AutoCalibrationGroup.Controls.Add(this.BAutoCalibration);
            this.AutoCalibrationGroup.Controls.Add(this.LJOffsetCompensation);
            this.AutoCalibrationGroup.Controls.Add(this.BAutoTuning);
            this.AutoCalibrationGroup.Controls.Add(this.CalibrationAutoCalibrationLabel);
            this.AutoCalibrationGroup.Dock = DockStyle.Left;
            this.AutoCalibrationGroup.Name = "AutoCalibrationGroup";
            this.AutoCalibrationGroup.Size = new Size(280, 100);
            this.AutoCalibrationGroup.Text = "Auto calibration";
            // 
            // EnableAutoCalibration
            // 
            this.EnableAutoCalibration.AutoSize = true;
            this.EnableAutoCalibration.Location = new Point(6, 20);
            this.EnableAutoCalibration.Name = "EnableAutoCalibration";
            this.EnableAutoCalibration.Text = "Enable autocalibration";
            this.EnableAutoCalibration.Click += new EventHandler(this.EnableAutoCalibration_Click);
            // 
            // CAL1
            // 
            this.CAL1.AutoSize = true;
            this.CAL1.Location = new Point(6, 49);
            this.CAL1.Name = "CAL1";
            this.CAL1.Text = "Autocalibration current";
            // 
            // CATB1
            // 
            this.CATB1.Location = new Point(173, 46);
            this.CATB1.Name = "CATB1";
            this.CATB1.Size = new Size(100, 20);
            // 
            // BAutoCalibration
            // 
            this.BAutoCalibration.Enabled = false;
            this.BAutoCalibration.Location = new Point(6, 72);
            this.BAutoCalibration.Name = "BAutoCalibration";
            this.BAutoCalibration.Size = new Size(130, 23);
            this.BAutoCalibration.Text = "Auto calibration";
            this.BAutoCalibration.Click += new EventHandler(this.BAutoCalibration_Click);
            // 
            // LJOffsetCompensation
            // 
            this.LJOffsetCompensation.Enabled = false;
            this.LJOffsetCompensation.Location = new Point(143, 72);
            this.LJOffsetCompensation.Name = "LJOffsetCompensation";
            this.LJOffsetCompensation.Size = new Size(130, 23);
            this.LJOffsetCompensation.Text = "Offset compensation";
            this.LJOffsetCompensation.Click += new EventHandler(this.LJOffsetCompensation_Click);
            // 
            // BAutoTuning
            // 
            this.BAutoTuning.Location = new Point(6, 101);
            this.BAutoTuning.Name = "BAutoTuning";
            this.BAutoTuning.Size = new Size(130, 23);
            this.BAutoTuning.Text = "Auto tuning";
            this.BAutoTuning.Click += new EventHandler(this.BAutoTuning_Click);
            // 
            // CalibrationAutoCalibrationLabel
            // 
            this.CalibrationAutoCalibrationLabel.AutoSize = true;
            this.CalibrationAutoCalibrationLabel.Location = new Point(6, 132);
            this.CalibrationAutoCalibrationLabel.Name = "CalibrationAutoCalibrationLabel";
            // 
            // DigIn
            // 
            this.DigIn.Controls.Add(this.cIN1);
            this.DigIn.Controls.Add(this.cIN2);
            this.DigIn.Controls.Add(this.cIN3);
            this.DigIn.Controls.Add(this.cIN4);
            this.DigIn.Controls.Add(this.cIN5);
            this.DigIn.Controls.Add(this.cEnableFan);
            this.DigIn.Dock = DockStyle.Left;
            this.DigIn.Name = "DigIn";
            this.DigIn.Size = new Size(110, 100);
            this.DigIn.Text = "Digital inputs";
            // 
            // cIN1
            // 
            this.cIN1.AutoCheck = false;
            this.cIN1.AutoSize = true;
            this.cIN1.Location = new Point(6, 20);
            this.cIN1.Name = "cIN1";
            this.cIN1.Text = "IN1";
            // 
            // cIN2
            // 
            this.cIN2.AutoCheck = false;
            this.cIN2.AutoSize = true;
            this.cIN2.Location = new Point(6, 43);
            this.cIN2.Name = "cIN2";
            this.cIN2.Text = "IN2";
            // 
            // cIN3
            // 
            this.cIN3.AutoCheck = false;
            this.cIN3.AutoSize = true;
            this.cIN3.Location = new Point(6, 66);
            this.cIN3.Name = "cIN3";
            this.cIN3.Text = "IN3";
            // 
            // cIN4
            // 
            this.cIN4.AutoCheck = false;
            this.cIN4.AutoSize = true;
            this.cIN4.Location = new Point(6, 89);
            this.cIN4.Name = "cIN4";
            this.cIN4.Text = "IN4";
            // 
            // cIN5
            // 
            this.cIN5.AutoCheck = false;
            this.cIN5.AutoSize = true;
            this.cIN5.Location = new Point(6, 112);
            this.cIN5.Name = "cIN5";
            this.cIN5.Text = "IN5";
            // 
            // cEnableFan
            // 
            this.cEnableFan.AutoSize = true;
            this.cEnableFan.Location = new Point(6, 140);
            this.cEnableFan.Name = "cEnableFan";
            this.cEnableFan.Text = "Fan";
            this.cEnableFan.CheckedChanged += new EventHandler(this.cEnableFan_CheckedChanged);
            // 
            // CRTB
            // 
            this.CRTB.Dock = DockStyle.Fill;
            this.CRTB.Name = "CRTB";
            this.CRTB.ReadOnly = true;
            // 
            // DiagnosticsTab
            // 
            this.DiagnosticsTab.Controls.Add(this.DiagnosticsMainSplitContainer);
            this.DiagnosticsTab.Controls.Add(this.ParameterLogGroup);
            this.DiagnosticsTab.Name = "DiagnosticsTab";
            this.DiagnosticsTab.Text = "Diagnostics";
            this.DiagnosticsTab.UseVisualStyleBackColor = true;
            this.DiagnosticsTab.Paint += new PaintEventHandler(this.DiagnosticsTab_Paint);
            // 
            // DiagnosticsMainSplitContainer
            // 
            this.DiagnosticsMainSplitContainer.Dock = DockStyle.Fill;
            this.DiagnosticsMainSplitContainer.Name = "DiagnosticsMainSplitContainer";
            this.DiagnosticsMainSplitContainer.Orientation = Orientation.Horizontal;
            this.DiagnosticsMainSplitContainer.Panel1.Controls.Add(this.DiagnosticsMainSet);
            this.DiagnosticsMainSplitContainer.Panel2.Controls.Add(this.DiagnosticsErrorSplitContainer);
            this.DiagnosticsMainSplitContainer.Size = new Size(900, 560);
            this.DiagnosticsMainSplitContainer.Panel1MinSize = 115;
            this.DiagnosticsMainSplitContainer.SplitterDistance = 115;
            // 
            // DiagnosticsMainSet
            // 
            this.DiagnosticsMainSet.AllowUserToAddRows = false;
            this.DiagnosticsMainSet.AllowUserToDeleteRows = false;
            this.DiagnosticsMainSet.Columns.AddRange(new DataGridViewColumn[] {
            this.MainSetName,
            this.MainSetValue});
            this.DiagnosticsMainSet.Dock = DockStyle.Fill;
            this.DiagnosticsMainSet.Name = "DiagnosticsMainSet";
            this.DiagnosticsMainSet.RowHeadersVisible = false;
            this.DiagnosticsMainSet.CellEndEdit += new DataGridViewCellEventHandler(this.DiagnosticsMainSet_CellEndEdit);
            // 
            // MainSetName
            // 
            this.MainSetName.HeaderText = "Name";
            this.MainSetName.Name = "MainSetName";
            this.MainSetName.ReadOnly = true;
            this.MainSetName.Width = 200;
            // 
            // MainSetValue
            // 
            this.MainSetValue.HeaderText = "Value";
            this.MainSetValue.Name = "MainSetValue";
            this.MainSetValue.Width = 200;
            // 
            // DiagnosticsErrorSplitContainer
            // 
            this.DiagnosticsErrorSplitContainer.Dock = DockStyle.Fill;
            this.DiagnosticsErrorSplitContainer.Name = "DiagnosticsErrorSplitContainer";
            this.DiagnosticsErrorSplitContainer.Panel1.Controls.Add(this.DiagnosticsErrorCounters);
            this.DiagnosticsErrorSplitContainer.Panel2.Controls.Add(this.DiagnosticsErrorLogGroup);
            this.DiagnosticsErrorSplitContainer.Size = new Size(900, 440);
            this.DiagnosticsErrorSplitContainer.SplitterDistance = 300;
            // 
            // DiagnosticsErrorCounters
            // 
            this.DiagnosticsErrorCounters.Controls.Add(this.DiagErrorCountersGrid);
            this.DiagnosticsErrorCounters.Dock = DockStyle.Fill;
            this.DiagnosticsErrorCounters.Name = "DiagnosticsErrorCounters";
            this.DiagnosticsErrorCounters.Text = "Error counters";
            // 
            // DiagErrorCountersGrid
            // 
            this.DiagErrorCountersGrid.AllowUserToAddRows = false;
            this.DiagErrorCountersGrid.AllowUserToDeleteRows = false;
            this.DiagErrorCountersGrid.Columns.AddRange(new DataGridViewColumn[] {
            this.DiagErrorCountersName,
            this.DiagErrorCountersValue});
            this.DiagErrorCountersGrid.Dock = DockStyle.Fill;
            this.DiagErrorCountersGrid.Name = "DiagErrorCountersGrid";
            this.DiagErrorCountersGrid.ReadOnly = true;
            this.DiagErrorCountersGrid.RowHeadersVisible = false;
            // 
            // DiagErrorCountersName
            // 
            this.DiagErrorCountersName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.DiagErrorCountersName.HeaderText = "Error";
            this.DiagErrorCountersName.Name = "DiagErrorCountersName";
            // 
            // DiagErrorCountersValue
            // 
            this.DiagErrorCountersValue.HeaderText = "Count";
            this.DiagErrorCountersValue.Name = "DiagErrorCountersValue";
            this.DiagErrorCountersValue.Width = 80;
            // 
            // DiagnosticsErrorLogGroup
            // 
            this.DiagnosticsErrorLogGroup.Controls.Add(this.DiagErrorLogGrid);
            this.DiagnosticsErrorLogGroup.Dock = DockStyle.Fill;
            this.DiagnosticsErrorLogGroup.Name = "DiagnosticsErrorLogGroup";
            this.DiagnosticsErrorLogGroup.Text = "Error log";
            // 
            // DiagErrorLogGrid
            // 
            this.DiagErrorLogGrid.AllowUserToAddRows = false;
            this.DiagErrorLogGrid.AllowUserToDeleteRows = false;
            this.DiagErrorLogGrid.Columns.AddRange(new DataGridViewColumn[] {
            this.ErrorLogGridName,
            this.ErrorLogGridNumber,
            this.ErrorGridOperatingTime,
            this.ErrorGridLogStart,
            this.Value});
            this.DiagErrorLogGrid.Dock = DockStyle.Fill;
            this.DiagErrorLogGrid.Name = "DiagErrorLogGrid";
            this.DiagErrorLogGrid.ReadOnly = true;
            this.DiagErrorLogGrid.RowHeadersVisible = false;
            // 
            // ErrorLogGridName
            // 
            this.ErrorLogGridName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.ErrorLogGridName.HeaderText = "Error";
            this.ErrorLogGridName.Name = "ErrorLogGridName";
            // 
            // ErrorLogGridNumber
            // 
            this.ErrorLogGridNumber.HeaderText = "Number";
            this.ErrorLogGridNumber.Name = "ErrorLogGridNumber";
            this.ErrorLogGridNumber.Width = 70;
            // 
            // ErrorGridOperatingTime
            // 
            this.ErrorGridOperatingTime.HeaderText = "Operating time";
            this.ErrorGridOperatingTime.Name = "ErrorGridOperatingTime";
            // 
            // ErrorGridLogStart
            // 
            this.ErrorGridLogStart.HeaderText = "Starts";
            this.ErrorGridLogStart.Name = "ErrorGridLogStart";
            this.ErrorGridLogStart.Width = 70;
            // 
            // Value
            // 
            this.Value.HeaderText = "Value";
            this.Value.Name = "Value";
            this.Value.Width = 80;
            // 
            // ParameterLogGroup
            // 
            this.ParameterLogGroup.Controls.Add(this.parameterGrid);
            this.ParameterLogGroup.Dock = DockStyle.Bottom;
            this.ParameterLogGroup.Name = "ParameterLogGroup";
            this.ParameterLogGroup.Text = "Parameter log";
            this.ParameterLogGroup.Visible = false;
            // 
            // parameterGrid
            // 
            this.parameterGrid.Dock = DockStyle.Fill;
            this.parameterGrid.Name = "parameterGrid";
            this.parameterGrid.ReadOnly = true;
            // 
            // Tester
            // 
            this.Tester.Controls.Add(this.TesterResults);
            this.Tester.Controls.Add(this.TesterLogGroup);
            this.Tester.Controls.Add(this.TesterCommandGroup);
            this.Tester.Name = "Tester";
            this.Tester.Text = "Tester";
            this.Tester.UseVisualStyleBackColor = true;
            // 
            // TesterCommandGroup
            // 
            this.TesterCommandGroup.Controls.Add(this.TesterStart);
            this.TesterCommandGroup.Controls.Add(this.SACStart);
            this.TesterCommandGroup.Controls.Add(this.ThrottleBar);
            this.TesterCommandGroup.Controls.Add(this.TesterMessage);
            this.TesterCommandGroup.Dock = DockStyle.Top;
            this.TesterCommandGroup.Name = "TesterCommandGroup";
            this.TesterCommandGroup.Size = new Size(900, 64);
            this.TesterCommandGroup.Text = "Command";
            // 
            // TesterStart
            // 
            this.TesterStart.Location = new Point(6, 22);
            this.TesterStart.Name = "TesterStart";
            this.TesterStart.Size = new Size(75, 23);
            this.TesterStart.Text = "Start";
            this.TesterStart.Click += new EventHandler(this.TesterStart_Click);
            // 
            // SACStart
            // 
            this.SACStart.Location = new Point(90, 22);
            this.SACStart.Name = "SACStart";
            this.SACStart.Size = new Size(75, 23);
            this.SACStart.Text = "On";
            this.SACStart.Click += new EventHandler(this.SACStart_Click);
            // 
            // ThrottleBar
            // 
            this.ThrottleBar.LargeChange = 10;
            this.ThrottleBar.Location = new Point(175, 14);
            this.ThrottleBar.Maximum = 100;
            this.ThrottleBar.Name = "ThrottleBar";
            this.ThrottleBar.Size = new Size(200, 45);
            this.ThrottleBar.TickFrequency = 10;
            this.ThrottleBar.ValueChanged += new EventHandler(this.ThrottleBar_ValueChanged);
            // 
            // TesterMessage
            // 
            this.TesterMessage.AutoSize = true;
            this.TesterMessage.Location = new Point(385, 27);
            this.TesterMessage.Name = "TesterMessage";
            // 
            // TesterResults
            // 
            this.TesterResults.Controls.Add(this.SequencerDataGrid);
            this.TesterResults.Dock = DockStyle.Fill;
            this.TesterResults.Name = "TesterResults";
            this.TesterResults.Text = "Results";
            // 
            // SequencerDataGrid
            // 
            this.SequencerDataGrid.AllowUserToAddRows = false;
            this.SequencerDataGrid.AllowUserToDeleteRows = false;
            this.SequencerDataGrid.Columns.AddRange(new DataGridViewColumn[] {
            this.SeqNumber1,
            this.SeqName1,
            this.SeqValue1,
            this.SeqNumber2,
            this.SeqName2,
            this.SeqValue2});
            this.SequencerDataGrid.Dock = DockStyle.Fill;
            this.SequencerDataGrid.Name = "SequencerDataGrid";
            this.SequencerDataGrid.ReadOnly = true;
            this.SequencerDataGrid.RowHeadersVisible = false;
            // 
            // SeqNumber1
            // 
            this.SeqNumber1.HeaderText = "Number";
            this.SeqNumber1.Name = "SeqNumber1";
            this.SeqNumber1.Width = 60;
            // 
            // SeqName1
            // 
            this.SeqName1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.SeqName1.HeaderText = "Name";
            this.SeqName1.Name = "SeqName1";
            // 
            // SeqValue1
            // 
            this.SeqValue1.HeaderText = "Value";
            this.SeqValue1.Name = "SeqValue1";
            this.SeqValue1.Width = 80;
            // 
            // SeqNumber2
            // 
            this.SeqNumber2.HeaderText = "Number";
            this.SeqNumber2.Name = "SeqNumber2";
            this.SeqNumber2.Width = 60;
            // 
            // SeqName2
            // 
            this.SeqName2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.SeqName2.HeaderText = "Name";
            this.SeqName2.Name = "SeqName2";
            // 
            // SeqValue2
            // 
            this.SeqValue2.HeaderText = "Value";
            this.SeqValue2.Name = "SeqValue2";
            this.SeqValue2.Width = 80;
            // 
            // TesterLogGroup
            // 
            this.TesterLogGroup.Controls.Add(this.TesterLogRTB);
            this.TesterLogGroup.Dock = DockStyle.Bottom;
            this.TesterLogGroup.Name = "TesterLogGroup";
            this.TesterLogGroup.Size = new Size(900, 180);
            this.TesterLogGroup.Text = "Log";
            // 
            // TesterLogRTB
            // 
            this.TesterLogRTB.Dock = DockStyle.Fill;
            this.TesterLogRTB.Name = "TesterLogRTB";
            this.TesterLogRTB.ReadOnly = true;
            // 
            // parLogPage
            // 
            this.parLogPage.Controls.Add(this.parLogRTB);
            this.parLogPage.Name = "parLogPage";
            this.parLogPage.Text = "Parameter log";
            this.parLogPage.UseVisualStyleBackColor = true;
            // 
            // parLogRTB
            // 
            this.parLogRTB.ContextMenuStrip = this.contextMenuStripPars;
            this.parLogRTB.Dock = DockStyle.Fill;
            this.parLogRTB.Name = "parLogRTB";
            this.parLogRTB.ReadOnly = true;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(984, 661);
            this.Controls.Add(this.TC);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "WELNOLIO";
            this.Load += new EventHandler(this.Form1_Load);
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.contextMenuStripPars.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tMVarsDBS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tParsDBS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tVarsDBS)).EndInit();
            this.TC.ResumeLayout(false);
            this.Main.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MVars)).EndInit();
            this.Parameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Pars)).EndInit();
            this.detailsPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.Variables.ResumeLayout(false);
            this.VariablesSplitContainer.Panel1.ResumeLayout(false);
            this.VariablesSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.VariablesSplitContainer)).EndInit();
            this.VariablesSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.VVars)).EndInit();
            this.SamplerPanel.ResumeLayout(false);
            this.SamplerPanel.PerformLayout();
            this.CalibrationPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.CalibVars)).EndInit();
            this.ManualCalibrationGroup.ResumeLayout(false);
            this.ManualCalibrationGroup.PerformLayout();
            this.AutoCalibrationGroup.ResumeLayout(false);
            this.AutoCalibrationGroup.PerformLayout();
            this.DigIn.ResumeLayout(false);
            this.DigIn.PerformLayout();
            this.DiagnosticsTab.ResumeLayout(false);
            this.DiagnosticsMainSplitContainer.Panel1.ResumeLayout(false);
            this.DiagnosticsMainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DiagnosticsMainSplitContainer)).EndInit();
            this.DiagnosticsMainSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DiagnosticsMainSet)).EndInit();
            this.DiagnosticsErrorSplitContainer.Panel1.ResumeLayout(false);
            this.DiagnosticsErrorSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DiagnosticsErrorSplitContainer)).EndInit();
            this.DiagnosticsErrorSplitContainer.ResumeLayout(false);
            this.DiagnosticsErrorCounters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DiagErrorCountersGrid)).EndInit();
            this.DiagnosticsErrorLogGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DiagErrorLogGrid)).EndInit();
            this.ParameterLogGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.parameterGrid)).EndInit();
            this.Tester.ResumeLayout(false);
            this.TesterCommandGroup.ResumeLayout(false);
            this.TesterCommandGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ThrottleBar)).EndInit();
            this.TesterResults.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.SequencerDataGrid)).EndInit();
            this.TesterLogGroup.ResumeLayout(false);
            this.parLogPage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
