/*
 * Drives the calibration tab of the main form. CalibrationPageInit builds a fixed five-row grid,
 * loads the two calibration configurations (DataCVars and DataLJVars) for the controller's rounded
 * version class, and creates one averaging buffer per row. It then initialises LJ and reads the
 * controller's bridge and operation mode into the CCMode combo. When the combo changes, the
 * handler switches the bridge off, writes the matching operation mode from 210 to 215, and checks
 * it by reading it back. It then calls CalSetPoint() and switches the bridge back on with a slow
 * write. requestState is reset to 0 after each controller exchange, and calibrationState gates the
 * offset compensation button.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Media;
using System.Collections.Generic;
using ZedGraph;
using Label = System.Windows.Forms.Label;

namespace WELNOLIO
{// WELNOLIO
    public partial class Form1 : Form
    {
        /// <summary>
        /// Win32 millisecond counter measured from system start; as a 32-bit value it wraps after
        /// about 49.7 days, so differences must be taken as unsigned uint arithmetic.
        /// </summary>
        [DllImport ("Kernel32.dll")] public static extern uint GetTickCount();

        /// <summary>
        /// Row count of the CalibVars grid and number of entries in CVarsAvg; rows 0 to 4 are
        /// filled by name in CalibrationPageInit, so raising this needs matching name assignments.
        /// </summary>
        const int CVARSMAX = 5;
        /// <summary>
        /// Number of averaging buffers created in CVarsLJAvg.
        /// </summary>
        const int CVARSLJMAX = 5;
        /// <summary>
        /// Capacity passed to every TAvg buffer, and also the sample count buffer 0 of CVarsLJAvg
        /// must reach before offset compensation can be enabled.
        /// </summary>
        const int AVG_NUM = 10;
        /// <summary>
        /// 0 while no auto calibration runs: offset compensation and the auto calibration button
        /// are enabled only then.
        /// </summary>
        int calibrationState = 0;
        const int CALIBRATION_END_STATE = 10;

        /// <summary>
        /// Written 0 to switch the bridge off and 1 (through the slow write) to switch it on; a
        /// read of 0 is taken to mean off.
        /// </summary>
        const int VAR_BRIDGE = 496;
        /// <summary>
        /// Controller variable holding the operation mode; the calibration combo maps its values
        /// 210 to 215.
        /// </summary>
        const int VAR_OPERATION_MODE = 42;
        const int VAR_SYSTEM_STATUS = 12;
        const int VAR_ISDQREF_RE = 24;
        const int VAR_ISDQREF_IM = 25;
        const int VAR_ISDQ_IM = 7;
        const int VAR_USDQ_RE = 9;
        const int VAR_USDQ_IM = 10;
        const int VAR_USDQ_DUTY_RE = 43;
        const int VAR_USDQ_DUTY_IM = 44;
        const int VAR_THETA = 26;
        const int EE_SERIAL_NUMBER = 510;
        const int VAR_KEY_DETECT = 495;
        const int VAR_ENABLE_FAN = 480;
        const int VAR_OPERATING_MODE = 42;
        const int VAR_WE = 30;
        const int VAR_SET_PARAMETER_CRC = 497;
        const int LJ_SAMPLES = 5;
        const int NUMBER_OF_ERROR_EVENT_RECORDS = 16;
        const int ERROR_VALUE_BASE = 8128;
        const int PAR_SYS_USER_NO = 16;
        const int VAR_SOFTWARE_REVISION = 509;
        const int VAR_ID_REQ = 493;

        List<string> oldPortNames = null;

        private TLog CalibLog;

        /// <summary>
        /// One averaging buffer per CalibVars row, created in CalibrationPageInit; null until that
        /// runs, which LJOffsetCompensationEnableCheck allows for on the LJ list.
        /// </summary>
        private List<Average.TAvg> CVarsAvg;
        private List<Average.TAvg> CVarsLJAvg;
        private TBLJ LJ;
        private Sequencer Seq;
        //------------------------------------------------------------
        //------------------------------------------------------------
        private TBSACTB TBSACToolbar;	// toolbar
        private ProgressBarForm PBarTimer = new ProgressBarForm();
        //------------------------------------------------------------
        private TData DPage = new TData();
        private StreamWriter autoSaveStream = null;
        string sAutoSaveFileName;
        string sExportFileName;
        //------------------------------------------------------------
        ulong timeStart = 0;
        PointPairList list1;
        PointPairList list2;
        GraphPane myPane;
        //------------------------------------------------------------
        string sDefaultDocDir;
        string sDefaultDirectory;
        string sMirrorLogDirectory;
        string LicenceDir;
        string sLogDefaultDirectory;
        //------------------------------------------------------------
        DataGridView cDataGridView;

        private OpenFileDialog LoadBlock;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel TS1;
        private SaveFileDialog SaveConfig;
        private ToolStripStatusLabel SB2;
        private ToolStripStatusLabel StatusText;
        private TabControl TC;
        private TabPage Main;
        private TabPage Parameters;
        private ToolStrip toolStrip1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem exitToolStripMenuItem;
        private TabPage Variables;
        private OpenFileDialog OpenConfig;
        private BindingSource tMVarsDBS;
        private ToolStripMenuItem contentsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem readDataToolStripMenuItem;
        private ToolStripMenuItem writeToolStripMenuItem;
        private ToolStripMenuItem LoadDataMenu;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem SaveDataMenu;
        private OpenFileDialog LoadDataDialog;
        private SaveFileDialog SaveDataDialog;
        private ToolStripButton LoadDataButton;
        private ToolStripStatusLabel TS2;
        private ToolStripSeparator toolStripMenuItem5;
        private TabPage CalibrationPage;
        private ToolStripButton SaveDataButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton LoadConfigButton;
        private ToolStripButton SaveConfigButton;
        private BindingSource tVarsDBS;
        private ToolStripMenuItem readBlockToolStripMenuItem;
        private ToolStripMenuItem writeBlockToolStripMenuItem;
        private SaveFileDialog SaveBlock;
        private BindingSource tParsDBS;
        private DataGridView MVars;
        private Label MsgLabel;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton ReadDataButton;
        private ToolStripMenuItem copyAllToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton DataUp;
        private ToolStripButton DataDown;
        private ToolStripButton DataInsert;
        private ToolStripButton DataDelete;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TabPage DiagnosticsTab;
        private SplitContainer DiagnosticsMainSplitContainer;
        private DataGridView DiagnosticsMainSet;
        private SplitContainer DiagnosticsErrorSplitContainer;
        private GroupBox DiagnosticsErrorCounters;
        private GroupBox DiagnosticsErrorLogGroup;
        private DataGridView DiagErrorCountersGrid;
        private DataGridView DiagErrorLogGrid;
        private ToolStripButton WriteDataButton;
        private GroupBox AutoCalibrationGroup;
        private Button BAutoCalibration;
        private GroupBox ManualCalibrationGroup;
        private Label LNumSam;
        private TextBox CTB2;
        private TextBox CTB1;
        private ComboBox CCMode;
        private Label LCalMode;
        private Label CL1;
        private Label CL2;
        private DataGridViewTextBoxColumn DiagErrorCountersName;
        private DataGridViewTextBoxColumn DiagErrorCountersValue;
        private DataGridView CalibVars;
        public ToolStripMenuItem settingsToolStripMenuItem;
        private Label CalibrationAutoCalibrationLabel;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem clearErrorCountersToolStripMenuItem;
        private DataGridViewTextBoxColumn MainSetName;
        private DataGridViewTextBoxColumn MainSetValue;
        private DataGridViewTextBoxColumn NumberGridViewTextBox;
        private DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn valueDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn unitDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn minDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn maxDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn levelDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn addressDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn typeDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn scalingFactorDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn offsetDataGridViewTextBoxColumn;
        private ContextMenuStrip contextMenuStripPars;
        private ToolStripMenuItem contextMenuStripCopyAll;
        private ToolStripMenuItem contextMenuStripSaveSelectedParameters;
        private ToolStripStatusLabel SB3;
        private ToolStripMenuItem clearEntireEEPROMToolStripMenuItem;
        private ToolStripMenuItem decodeFileToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem ImportEntireBlockStripMenuItem;
        private ToolStripMenuItem EncodeFiletoolStripMenuItem;
        private Button LJOffsetCompensation;
        private Label CAL1;
        private TextBox CATB1;
        private RichTextBox CRTB;
        private CheckBox EnableAutoCalibration;
        private TabPage Tester;
        private GroupBox TesterCommandGroup;
        private Label TesterMessage;
        private Button TesterStart;
        private GroupBox TesterLogGroup;
        private GroupBox TesterResults;
        private RichTextBox TesterLogRTB;
        private DataGridView SequencerDataGrid;
        private DataGridViewTextBoxColumn SeqNumber1;
        private DataGridViewTextBoxColumn SeqName1;
        private DataGridViewTextBoxColumn SeqValue1;
        private DataGridViewTextBoxColumn SeqNumber2;
        private DataGridViewTextBoxColumn SeqName2;
        private DataGridViewTextBoxColumn SeqValue2;
        private Button SACStart;
        public TrackBar ThrottleBar;
        ToolStripSeparator toolStripMenuItem7;
        ToolStripMenuItem resetToolStripMenuItem;
        ToolStripMenuItem programmToolStripMenuItem;
        private SplitContainer VariablesSplitContainer;
        private DataGridView VVars;
        private DataGridViewTextBoxColumn NumberDataGridViewTextBox;
        private DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn valueDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn unitDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn minDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn maxDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn typeDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn levelDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn scalingFactorDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn offsetDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn addressDataGridViewTextBoxColumn2;
        private Panel SamplerPanel;
        private TextBox TBAddress2;
        private TextBox TBAddress1;
        private ComboBox CBMultiplier;
        private RadioButton RBTriggerNone;
        private RadioButton RBTriggerStop;
        private ZedGraph.ZedGraphControl zg1;
        private Button BAutoTuning;
        private GroupBox DigIn;
        private CheckBox cIN2;
        private CheckBox cIN1;
        private CheckBox cEnableFan;
        private CheckBox cIN5;
        private CheckBox cIN4;
        private CheckBox cIN3;
        private TextBox TTemp;
        private CheckBox grafGrid;
        private CheckBox grafPause;
        private Button ExportSamples;
        private TextBox zg1Ymax;
        private TextBox zg1Ymin;
        private Panel detailsPanel;
        private TableLayoutPanel tableLayoutPanel1;
        private Label DescVal;
        private Label MaxVal;
        private Label MinVal;
        private Label NameVal;
        private Label DescDesc;
        private Label MaxDesc;
        private Label MinDesc;
        private Label NameDesc;
        private DataGridView Pars;
        private CheckBox AutoSave;
        private ToolStripMenuItem ConvertParametersStripMenuItem8;
        private DataGridViewTextBoxColumn NumberDataGridVewTextBoxColumn;
        private DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn valueDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn unitDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn levelDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn minDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn maxDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn typeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn scalingFactorDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn offsetDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn addressDataGridViewTextBoxColumn;
        private ToolStripMenuItem contextMenuStripCopy;
        private DataGridViewTextBoxColumn CVarName;
        private DataGridViewTextBoxColumn CValue;
        private DataGridViewTextBoxColumn CMeasured;
        private DataGridViewTextBoxColumn Average;
        private DataGridViewTextBoxColumn StdDev;
        private DataGridViewTextBoxColumn CScalingFactor;
        private DataGridViewButtonColumn CCalibrate;
        private DataGridViewButtonColumn CCalibrate1;
        private TextBox TBScalingFactor2;
        private TextBox TBScalingFactor1;
        private ToolStripMenuItem storeToLogFileToolStripMenuItem;
        private Button ClearGraph;
        private GroupBox ParameterLogGroup;
        private DataGridView parameterGrid;
        private ToolStripMenuItem readParLog;
        private TabPage parLogPage;
        private RichTextBox parLogRTB;
        private ToolStripMenuItem menuUnlockParameters;
        private ToolStripMenuItem loadLogFileToolStripMenuItem;
        private ProgressBar pbGraph;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn ErrorLogGridName;
        private DataGridViewTextBoxColumn ErrorLogGridNumber;
        private DataGridViewTextBoxColumn ErrorGridOperatingTime;
        private DataGridViewTextBoxColumn ErrorGridLogStart;
        private DataGridViewTextBoxColumn Value;
        private Button button1;
        private ToolStripMenuItem fn5;
        private ToolStripMenuItem fn4;
        private ToolStripMenuItem fn3;
        private ToolStripMenuItem fn2;
        private ToolStripMenuItem fn1;
        private ToolStripSeparator toolStripSeparator6;

        //------------------------------------------------------------
        //------------------------------------------------------------
        //------------------------------------------------------------
        //------------------------------------------------------------
        //------------------------------------------------------------
        private void CalibrationPageInit()
        {

            // Clearing and then adding CVARSMAX rows gives exactly five empty rows, indexed 0 to
            // 4, before any cell is written; calling the init again does not stack extra rows.
            CalibVars.Rows.Clear();
            CalibVars.Rows.Add(CVARSMAX);
            //----------
            ManualCalibrationGroup.Text = Msg.S("Manual_calibration");
            AutoCalibrationGroup.Text = Msg.S("Auto_calibration");
            EnableAutoCalibration.Text = Msg.S("Enable_autocalibration");

            LCalMode.Text = Msg.S("Calibration_mode");
            CAL1.Text = Msg.S("Autocalibration_current");
            // Header order fixes the column meaning used elsewhere: 0 variable name, 1 value, 2
            // measured, 3 average, 4 standard error, 5 scaling, 6 calibrate button.
            CalibVars.Columns[0].HeaderText = Msg.S("Variable");
            CalibVars.Columns[1].HeaderText = Msg.S("Value");
            CalibVars.Columns[2].HeaderText = Msg.S("Measured");
            CalibVars.Columns[3].HeaderText = Msg.S("Average");
            CalibVars.Columns[4].HeaderText = Msg.S("StdError");
            CalibVars.Columns[5].HeaderText = Msg.S("Scaling");
            CalibVars.Columns[6].HeaderText = Msg.S("CalibrateDesc");
            try
            {
                // Rounds the version class to the nearest hundred with Math.Round's default
                // round-half-to-even: 1249 gives 12.49, then 12, then 1200. 1350 gives 13.5, then
                // 14, then 1400. 1250 gives 12.5, which rounds to even 12, so 1200.
                int commVersionClass = (int)Math.Round(Comm.versionClass / 100d) * 100;
                // The folder string and "Calib" are joined with no separator, so sDefaultDirectory
                // has to end with one for the name to fall inside that folder.
                DataCVars.LoadNewConfig(sDefaultDirectory + "Calib", 1, commVersionClass, Comm.version, Msg.Lang);
            }
            catch
            {
                // Any exception during loading is folded into ConfigLoaded = false, so the single
                // check below reports both thrown and silent load failures the same way.
                DataCVars.ConfigLoaded = false;
            }
            if (!DataCVars.ConfigLoaded)
            {
                Err(Msg.S("Configuration_for_calibration_not_loaded"));
            }
            try
            {
                int commVersionClass = (int)Math.Round(Comm.versionClass / 100d) * 100;
                // Same version-class rounding as above, repeated for the second configuration; its
                // failure is reported with an ":LJ" suffix to tell the two apart.
                DataLJVars.LoadNewConfig(sTestConfig, 1, commVersionClass, Comm.version, Msg.Lang);
            }
            catch
            {
                DataLJVars.ConfigLoaded = false;
            }
            if (!DataLJVars.ConfigLoaded)
            {
                Err(Msg.S("Configuration_for_calibration_not_loaded") + ":LJ");
            }

            // The lists are rebuilt on every init, discarding earlier samples; buffer 0 of
            // CVarsLJAvg then holds fewer than AVG_NUM items, so offset compensation stays
            // disabled until it refills.
            CVarsAvg = new List<Average.TAvg>();
            CVarsLJAvg = new List<Average.TAvg>();
            for (int i = 0; i < CVARSMAX; i++) CVarsAvg.Add(new Average.TAvg(AVG_NUM));
            for (int i = 0; i < CVARSLJMAX; i++) CVarsLJAvg.Add(new Average.TAvg(AVG_NUM));

            try
            {
                // Rows are bound to the configuration entries "i1", "i2", "i3", "Udc" and "Ubat"
                // in that order. If any lookup throws, the rows after it keep no name, and the
                // error is reported while init carries on.
                CalibVars[0, 0].Value = DataCVars[DataCVars.IndexFromName("i1")].Name;
                CalibVars[0, 1].Value = DataCVars[DataCVars.IndexFromName("i2")].Name;
                CalibVars[0, 2].Value = DataCVars[DataCVars.IndexFromName("i3")].Name;
                CalibVars[0, 3].Value = DataCVars[DataCVars.IndexFromName("Udc")].Name;
                CalibVars[0, 4].Value = DataCVars[DataCVars.IndexFromName("Ubat")].Name;
            }
            catch
            {
                Err(Msg.S("Calibration_configuration_error"));
            }

            
            // Right-aligns the value column so numbers line up.
            CalibVars.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // The grid must keep exactly CVARSMAX rows because row indices are tied to the named
            // variables above.
            CalibVars.AllowUserToAddRows = false;
            CalibVars.AllowUserToDeleteRows = false;

            try
            {
                // If LJ initialisation throws, init ends here. EnableAutoCalibration_Click,
                // GetCalCount and the read of the controller mode are then all skipped.
                LJ.Init();
            }
            catch
            {
                CalibrationAutoCalibrationLabel.Text = "LJ Init failed";
                return;
            }
            try
            {
                // Substring(0, 7) throws when Message is shorter than seven characters or null,
                // and the catch below then ends init. A message starting with "LabJack" is shown
                // verbatim; any other is passed to Msg.S as a key.
                if (LJ.Message.Substring(0, 7) != "LabJack")
                    CalibrationAutoCalibrationLabel.Text = Msg.S(LJ.Message);
                else
                    CalibrationAutoCalibrationLabel.Text = LJ.Message;
            }
            catch
            {
                CalibrationAutoCalibrationLabel.Text = "LJ Substring ";
                return;
            }

            try
            {
                // The click handler is called directly with null sender and arguments, so it must
                // not depend on them. Only after it runs are CalibrationSteps taken from
                // GetCalCount and the current mode read from the controller.
                EnableAutoCalibration_Click(null, null);
                CalibrationSteps = GetCalCount();
                CCMode_GetSelectedIndex();
            }
            catch
            {
                CalibrationAutoCalibrationLabel.Text = "LJ Driver 3 ";
                return;
            }
        }
        //------------------------------------------------------------
        private void LJOffsetCompensationEnableCheck()
        {
            // Starts enabled, and each check below can only clear it. All of these must hold: mode
            // index 0 (bridge off), an existing LJ buffer list whose first buffer holds AVG_NUM
            // samples, and calibrationState 0. For example, 9 samples keep the button disabled and
            // the tenth enables it.
            bool Compensation = true;
            if (CCMode.SelectedIndex != 0) Compensation = false;
            // The else-if means buffer 0 is only indexed when the list exists; only the first LJ
            // buffer is consulted.
            if (CVarsLJAvg == null) Compensation = false;
            else if (CVarsLJAvg[0].Items.Count < AVG_NUM) Compensation = false;
            if (calibrationState != 0) Compensation = false;
            LJOffsetCompensation.Enabled = Compensation;
        }
        //------------------------------------------------------------
        private void CCMode_GetSelectedIndex()
        {
            // While offline the combo just shows "?", and no controller call, measured-value
            // clearing or calibration read takes place.
            if (!Comm.Online)
            {
                CCMode.Text = "?";
                return;
            }
            try
            {
                // Waits for the link to be free before reading, and clears requestState both
                // before the exchange and again after it below.
                Comm.WaitUntilFree();
                requestState = 0;

                // A bridge value of 0 selects index 0 whatever the operation mode is; the mode is
                // only read when the bridge is on.
                uint Br = Comm.eReadVariable(VAR_BRIDGE);
                if (Br == 0)
                {
                    CCMode.SelectedIndex = 0;
                }
                else
                {
                    // If CCMode_SelectedIndexChanged is attached to this combo, setting
                    // SelectedIndex here raises it whenever the index actually changes. In that
                    // case the mode is written back to the controller when the calibration tab is
                    // shown or the sequencer is running.
                    uint op = Comm.eReadVariable(VAR_OPERATION_MODE);
                    if ((op >= 210) && (op <= 215))
                    {
                        // Maps controller modes 210 to 215 onto combo indices 1 to 6, so 212
                        // selects index 3. Any other mode value leaves the text as "?".
                        CCMode.SelectedIndex = (int)op - 210 + 1;
                    }
                    else
                    {
                        CCMode.Text = "?";
                    }
                }
            }
            catch
            {
                // A failed read is reported, but execution still continues to the clearing and
                // calibration read below.
                Err(Msg.S("Error_setting_operation_mode"));
            }

            // Runs after both success and a caught failure. Measured values are cleared and
            // averages invalidated before ReadCalibrationValues, so stale samples from the
            // previous mode are not mixed into the new readings.
            Comm.WaitUntilFree();
            requestState = 0;
            CalibClearMeasuredValues();
            InvalidateAverageValues();
            ReadCalibrationValues();
        }
        //------------------------------------------------------------
        private void CCMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Events arriving before Seq exists are ignored.
            if (Seq == null) return;
            // Precedence makes this return when the link is offline, or when the calibration tab
            // is not selected and the sequencer is not running; a running sequencer can therefore
            // change the mode from any tab.
            if (((TC.SelectedTab != CalibrationPage) && (!Seq.running)) || !Comm.Online) return;
            // The set-point boxes are emptied before any mode write, so the CalSetPoint() call in
            // each branch runs with blank boxes; the two-argument overload below fills them before
            // calling it.
            CTB1.Text = "";
            CTB2.Text = "";

            // Index 0 only switches the bridge off and confirms it by reading it back; a thrown
            // exception is treated as "still on" by forcing br to 1, so the error path is taken.
            if (CCMode.SelectedIndex == 0)
            {
                uint br = 0;/*Br*/
                try
                {
                    Comm.eWriteVariable(VAR_BRIDGE, 0 /*Br_Off*/);
                    br = Comm.eReadVariable(VAR_BRIDGE);
                }
                catch
                {
                    br = 1;/*Br*/
                }
                if (br != 0)
                {
                    Err(Msg.S("Error_disabling_bridge"));
                    requestState = 0;
                    return;
                }
                else
                {
                    // Success is also reported through Err, as a message rather than a failure.
                    Err(Msg.S("Bridge_disabled"));
                }
            }

            // Indices 1 to 6 follow the same sequence: bridge off first, write the mode, read it
            // back, then CalSetPoint() and bridge on. On a mismatch the bridge is left off and the
            // labels keep their previous text, because the return comes before they are set.
            if (CCMode.SelectedIndex == 1) //210=f,i_setpoint, i_angle_freeze=false
            {
                uint op = 0;/*opM*/
                try
                {
                    Comm.eWriteVariable(VAR_BRIDGE, 0 /*bridge_Off*/);  //to prevent runaway error
                    Comm.eWriteVariable(VAR_OPERATION_MODE, 210/*opM*/);
                    op = Comm.eReadVariable(VAR_OPERATION_MODE);
                    if (op != 210/*opM*/)
                    {
                        Err(Msg.S("Operation_mode_not_set"));
                        requestState = 0;
                        return;
                    }
                    CalSetPoint();  //Calibrate everything with 0 to prevent runaway of the controller
                    //asynchrones Schreiben, Bridge bestätigt verzögert nach Status-Check
                    Comm.eWriteVariableSlow(VAR_BRIDGE, 1 /*Br*/);
                    requestState = 0;
                }
                catch (Exception err)
                {
                    // An exception's message is shown, and the return skips the label update, so
                    // CL1 and CL2 still describe the previous mode.
                    Err(err.Message);
                    requestState = 0;
                    return;
                }
                // The two captions name the set-point quantities for this mode.
                CL1.Text = "id (A)";
                CL2.Text = "Angle (deg)";
                Err(Msg.S("Calibration_mode") + " I, angle");
            }

            if (CCMode.SelectedIndex == 2) //211=f,i_setpoint, i_angle_freeze=true
            {
                uint op = 0;/*opM*/
                try
                {
                    Comm.eWriteVariable(VAR_BRIDGE, 0 /*bridge_Off*/);  //to prevent runaway error
                    Comm.eWriteVariable(VAR_OPERATION_MODE, 211/*opM*/);
                    // Only modes 211 to 213 wait 50 ms before the read-back; modes 210, 214 and
                    // 215 read immediately after the write.
                    Thread.Sleep(50);
                    op = Comm.eReadVariable(VAR_OPERATION_MODE);
                    if (op != 211/*opM*/)
                    {
                        Err(Msg.S("Operation_mode_not_set"));
                        requestState = 0;
                        return;
                    }
                    CalSetPoint();  //Calibrate everything with 0 to prevent runaway of the controller
                    //asynchrones Schreiben, Bridge bestätigt verzögert nach Status-Check
                    Comm.eWriteVariableSlow(VAR_BRIDGE, 1 /*Br*/);
                    requestState = 0;
                }
                catch (Exception err)
                {
                    Err(err.Message);
                    requestState = 0;
                    return;
                }
                // Same sequence as index 1, but for mode 211; here the status message is shown
                // before the captions change.
                Err(Msg.S("Calibration_mode") + " I, f");
                CL1.Text = "id (A)";
                CL2.Text = "f (Hz)";
            }

            // Mode 212 switches the captions to a voltage and an angle.
            if (CCMode.SelectedIndex == 3) //212=Ud, u_angle, angle_freeze=false
            {
                uint op = 0;/*opM*/
                try
                {
                    Comm.eWriteVariable(VAR_BRIDGE, 0 /*bridge_Off*/);  //to prevent runaway error
                    Comm.eWriteVariable(VAR_OPERATION_MODE, 212/*opM*/);
                    Thread.Sleep(50);
                    op = Comm.eReadVariable(VAR_OPERATION_MODE);
                    if (op != 212/*opM*/)
                    {
                        Err(Msg.S("Operation_mode_not_set"));
                        requestState = 0;
                        return;
                    }
                    CalSetPoint();  //Calibrate everything with 0 to prevent runaway of the controller
                    //asynchrones Schreiben, Bridge bestätigt verzögert nach Status-Check
                    Comm.eWriteVariableSlow(VAR_BRIDGE, 1 /*Br*/);
                    requestState = 0;
                }
                catch (Exception err)
                {
                    Err(err.Message);
                    requestState = 0;
                    return;
                }
                Err(Msg.S("Calibration_mode") + " U, angle");
                CL1.Text = "Ud (V)";
                CL2.Text = "Angle (deg)";
            }

            // Mode 213 pairs a voltage with a frequency, matching index 2's frequency caption.
            if (CCMode.SelectedIndex == 4) //213=Ud, u_angle, angle_freeze=true
            {
                uint op = 0;/*opM*/
                try
                {
                    Comm.eWriteVariable(VAR_BRIDGE, 0 /*bridge_Off*/);  //to prevent runaway error
                    Comm.eWriteVariable(VAR_OPERATION_MODE, 213/*opM*/);
                    Thread.Sleep(50);
                    op = Comm.eReadVariable(VAR_OPERATION_MODE);
                    if (op != 213/*opM*/)
                    {
                        Err(Msg.S("Operation_mode_not_set"));
                        requestState = 0;
                        return;
                    }
                    CalSetPoint();  //Calibrate everything with 0 to prevent runaway of the controller
                    //asynchrones Schreiben, Bridge bestätigt verzögert nach Status-Check
                    Comm.eWriteVariableSlow(VAR_BRIDGE, 1 /*Br*/);
                    requestState = 0;
                }
                catch (Exception err)
                {
                    Err(err.Message);
                    requestState = 0;
                    return;
                }
                Err(Msg.S("Calibration_mode") + " U, f");
                CL1.Text = "Ud (V)";
                CL2.Text = "f (Hz)";
            }

            // Mode 214 uses the same captions as index 1; only its status text adds "f=66Hz".
            if (CCMode.SelectedIndex == 5)//214=f,i_setpoint, i_angle_freeze=false f=66Hz
            {
                uint op = 0;/*opM*/
                try
                {
                    Comm.eWriteVariable(VAR_BRIDGE, 0 /*bridge_Off*/);  //to prevent runaway error
                    Comm.eWriteVariable(VAR_OPERATION_MODE, 214/*opM*/);
                    op = Comm.eReadVariable(VAR_OPERATION_MODE);
                    if (op != 214/*opM*/)
                    {
                        Err(Msg.S("Operation_mode_not_set"));
                        requestState = 0;
                        return;
                    }
                    CalSetPoint();  //Calibrate everything with 0 to prevent runaway of the controller
                    //asynchrones Schreiben, Bridge bestätigt verzögert nach Status-Check
                    Comm.eWriteVariableSlow(VAR_BRIDGE, 1 /*Br*/);
                    requestState = 0;
                }
                catch (Exception err)
                {
                    Err(err.Message);
                    requestState = 0;
                    return;
                }
                CL1.Text = "id (A)";
                CL2.Text = "Angle (deg)";
                Err(Msg.S("Calibration_mode") + " I, angle, f=66Hz");
            }

            // Mode 215 pairs a voltage with a pulse count in the captions.
            if (CCMode.SelectedIndex == 6) //215 Ud, pulses error = u_angle and angle_control
            {
            uint op = 0;
            try
            {
                Comm.eWriteVariable(VAR_BRIDGE, 0 /*bridge_Off*/);  //to prevent runaway error
                Comm.eWriteVariable(VAR_OPERATION_MODE, 215/*opM*/);
                op = Comm.eReadVariable(VAR_OPERATION_MODE);
                if (op != 215/*opM*/)
                {
                    Err(Msg.S("Operation_mode_not_set"));
                    requestState = 0;
                    return;
                }
                CalSetPoint();  //Calibrate everything with 0 to prevent runaway of the controller
                //asynchrones Schreiben, Bridge bestätigt verzögert nach Status-Check
                Comm.eWriteVariableSlow(VAR_BRIDGE, 1 /*Br*/);
                requestState = 0;
            }
            catch (Exception err)
            {
                Err(err.Message);
                requestState = 0;
                return;
            }
            CL1.Text = "U (V)";
            CL2.Text = "Pulses (num)";
            Err(Msg.S("Calibration_mode") + " U, Pulses");
            }

            // Reached after index 0 succeeds, after any branch from 1 to 6 succeeds, or when no
            // branch matches (for example index -1); the early returns at the top leave
            // requestState untouched.
            requestState = 0;
        }
        //------------------------------------------------------------
        //------------------------------------------------------------
        public bool CalSetPoint(double var1, double var2)
        {
            // The values are written with the current culture, so 1.5 appears as "1,5" under a
            // comma-decimal culture. The method returns false only if setting a text box throws;
            // otherwise it returns true after calling CalSetPoint(), whose own outcome is not
            // reflected in the result.
            try
            {
                CTB1.Text = var1.ToString();
                CTB2.Text = var2.ToString();
            }
            catch
            {
                return false;
            }

            CalSetPoint();
            return true;
        }
    }
}
