using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Average;
using Xunit;

namespace WELNOLIO.Tests
{
    /// <summary>
    /// The Calibration and Tester tabs with the controller stand-in (device.txt) and the LabJack
    /// stand-in, whose voltage file the tests rewrite to set what the LabJack measures.
    /// </summary>
    public class CalibrationTesterTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;
        public CalibrationTesterTests(AppFixture f) { app = f; }

        TThreadingDevice Comm { get { return app.Get<TThreadingDevice>("Comm"); } }

        // AIN3 (Udcm) and AIN4 (Ubatm) at 50 V/V, AIN0..2 (currents) at 100 A/V; written on the
        // program's own thread, which reads the file, so no read sees half of it
        void Volts(double udc, double ubat, double i = 0)
        {
            File.WriteAllText(app.Voltages, string.Format(CultureInfo.InvariantCulture, "0={2}\n1={2}\n2={2}\n3={0}\n4={1}\n", udc, ubat, i));
        }

        // volts as the program reads them: counts of 2.44 V / 32767, divided by the CalibLJ scaling
        static double Measured(double volts, double scaling)
        {
            return Math.Round(volts * 32767 / 2.44) / scaling;
        }

        DataGridView ShowCalibration()
        {
            app.Get<TabControl>("TC").SelectedTab = app.Get<TabPage>("CalibrationPage");
            CheckBox auto = app.Get<CheckBox>("EnableAutoCalibration");
            if (!auto.Checked) AppFixture.Raise(auto, "OnClick", EventArgs.Empty);   // the LabJack is read while checked
            return app.Get<DataGridView>("CalibVars");
        }

        void TenSamples()
        {
            List<TAvg> avg = app.Get<List<TAvg>>("CVarsAvg"), lj = app.Get<List<TAvg>>("CVarsLJAvg");
            app.Pump(() => avg[4].Items.Count >= 10 && lj[4].Items.Count >= 10, 20000);
        }

        string Status { get { return app.Get<ToolStripStatusLabel>("StatusText").Text; } }

        // the LabJack stand-in's outputs (LJ_STATE)
        internal static string LabJackOf(AppFixture app)
        {
            string f = Path.Combine(app.Dir, "lj-state.txt");
            return File.Exists(f) ? File.ReadAllText(f) : "";
        }

        string LabJack { get { return LabJackOf(app); } }

        [Fact]
        public void CalibrationMeasuresSwitchesModesSetsPointsAndCalibrates()
        {
            Volts(0.98, 0.98);
            DataGridView g = ShowCalibration();
            ComboBox mode = app.Get<ComboBox>("CCMode");
            string[] labels = { "id (A)/Angle (deg)", "id (A)/f (Hz)", "Ud (V)/Angle (deg)", "Ud (V)/f (Hz)", "id (A)/Angle (deg)", "U (V)/Pulses (num)" };
            for (int i = 6; i >= 0; i--)
            {
                mode.SelectedIndex = i;
                string shown = app.Get<Label>("CL1").Text + "/" + app.Get<Label>("CL2").Text;
                Assert.Equal(i == 0 ? "0 " + shown : (209 + i) + " 1 " + labels[i - 1], i == 0 ? Comm.eReadVariable(496) + " " + shown : Comm.eReadVariable(42) + " " + Comm.eReadVariable(496) + " " + shown);
            }
            Assert.Equal("Bridge disabled", Status);

            // mode 210, then Enter in a set point box: what the controller holds comes back
            mode.SelectedIndex = 1;
            TextBox i1 = app.Get<TextBox>("CTB1"), angle = app.Get<TextBox>("CTB2");
            i1.Text = "12.5";
            angle.Text = "90";
            AppFixture.Raise(angle, "OnKeyPress", new KeyPressEventArgs('\r'));
            Assert.Equal(new[] { 125u, 16384u }, new[] { Comm.eReadVariable(24), Comm.eReadVariable(26) });
            Assert.Equal("12.50/90", i1.Text.Trim() + "/" + angle.Text.Trim());

            // ten samples of the controller and the LabJack, the inputs and the fan
            TenSamples();
            g.Refresh();
            Assert.Equal(new[] { "Udc", "48.00", "49.00", "48.00/49.00", "-2.05% /-1.00" }, Enumerable.Range(0, 5).Select(c => g[c, 3].Value.ToString().Trim()));
            Assert.Equal(new[] { true, false, true, false, false }, new[] { "cIN1", "cIN2", "cIN3", "cIN4", "cIN5" }.Select(n => app.Get<CheckBox>(n).Checked));
            app.Get<CheckBox>("cEnableFan").Checked = true;
            Assert.Equal(1u, Comm.eReadVariable(480));

            // Calibrate Udc, then Calibrate 50% Ubat: the new factor from the two averages in RAM and EEPROM
            uint[] old = { Comm.eReadVariable(0x63), Comm.eReadVariable(0x64), Comm.eReadVariable(0x60) };
            AppFixture.Raise(g, "OnCellClick", new DataGridViewCellEventArgs(6, 3));
            TenSamples();
            AppFixture.Raise(g, "OnCellClick", new DataGridViewCellEventArgs(7, 4));
            int udc = (int)Math.Round(Measured(0.98, 268.58) / 48 * old[0]), ubat = (int)Math.Round((Measured(0.98, 268.58) / 48.2 * 0.5 + 0.5) * old[1]);
            Assert.Equal(new uint[] { (uint)udc, (uint)udc, (uint)ubat, (uint)ubat }, new[] { Comm.eReadVariable(0x63), Comm.eReadEEPROM(0x3a), Comm.eReadVariable(0x64), Comm.eReadEEPROM(0x3c) });
            Assert.Equal("Scaling factor Ubat=" + ubat, Status);

            // a factor typed in column 5: within 20 % written, beyond refused
            mode.SelectedIndex = 0;
            Volts(0.98, 0.98, 0.05);
            uint typed = old[2] + 300;
            AppFixture.Raise(app.Get<CheckBox>("EnableAutoCalibration"), "OnClick", EventArgs.Empty);   // off: the column takes typing
            foreach (uint k in new[] { typed, typed * 5 / 4 })
                app.Edit(g, 5, 0, k.ToString());
            Assert.Equal(new[] { typed, typed }, new[] { Comm.eReadVariable(0x60), Comm.eReadEEPROM(0x34) });
            Assert.Equal("Deviation larger than 20", Status);

            // the device stored the parameters' new CRC: the Parameters tab reads them and finds it matching
            TData pars = app.Get<TData>("DataPars");
            app.Get<TabControl>("TC").SelectedTab = app.Get<TabPage>("Parameters");
            app.Pump(() => pars.DataLoaded, 20000);
            Assert.Equal(pars.CalcCRC(), Comm.eReadEEPROM(0x3e));
            ShowCalibration();

            // offset compensation (bridge off): the LabJack's current averages become the offsets
            TenSamples();
            g.Refresh();
            Button offset = app.Get<Button>("LJOffsetCompensation");
            Assert.True(offset.Enabled);
            offset.PerformClick();
            Assert.Equal(Math.Round(Measured(0.05, 134.29), 2), app.Get<TData>("DataLJVars")[0].OffsetDouble, 2);
            Assert.Contains("Current offsets i1off=5.00A", app.Get<RichTextBox>("CRTB").Text);

            // Calibrate while the controller does not answer: the read fails, polling goes on
            app.Silent(() => Assert.ThrowsAny<Exception>(() => AppFixture.Raise(g, "OnCellClick", new DataGridViewCellEventArgs(6, 3))));
            Assert.True(app.Polling);
            app.Pump(() => Comm.Online, 20000);
        }

        [Fact]
        public void AutoCalibrationRunsItsStatesOverTheCalibEntries()
        {
            Volts(0.98, 0.98);
            foreach (int a in new[] { 0x20, 0x21, 0x22 }) Comm.eWriteVariable(a, 100);   // 10 A in each phase
            ShowCalibration();
            Button button = app.Get<Button>("BAutoCalibration");
            Assert.True(button.Enabled);
            app.Get<TextBox>("CATB1").Text = "10";
            uint[] k = new[] { 0x60, 0x61, 0x63, 0x64 }.Select(a => Comm.eReadVariable(a)).ToArray();
            button.PerformClick();
            Func<int> state = () => app.Get<int>("calibrationState");
            app.Pump(() => state() == 4, 30000);
            Assert.True(app.Get<ProgressBarForm>("PBarTimer").Visible);
            Volts(0.98, 0.98, 0.102);             // the LabJack sees 10.2 A once the offsets are taken
            app.Pump(() => state() == 0, 60000);
            double u = Measured(0.98, 268.58), r = Measured(0.102, 134.29) / 10;
            int k1 = (int)k[0], k2 = (int)k[1];
            foreach (double impact in new[] { 1, 0.5, 0.5 })
            {
                k1 = (int)Math.Round(r * impact * k1 + k1 * (1 - impact));
                k2 = (int)Math.Round(r * impact * k2 + k2 * (1 - impact));
            }
            k1 = (int)Math.Round(r * 0.25 * k1 + k1 * 0.75);   // 1010.3: i1 only
            uint[] expected = { (uint)k1, (uint)k2, (uint)Math.Round(u / 48 * k[2]), (uint)Math.Round(u / 48.2 * k[3]) };
            Assert.Equal(expected, new[] { 0x60, 0x61, 0x63, 0x64 }.Select(a => Comm.eReadVariable(a)));
            Assert.Equal(expected, new[] { 0x34, 0x36, 0x3a, 0x3c }.Select(a => Comm.eReadEEPROM(a)));
            string log = File.ReadAllText(app.Get<TLog>("CalibLog").LogFileName);
            Assert.Contains("Autocalibration started", log);
            Assert.Contains("Autocalibration finished", log);
            Assert.True(app.Get<ProgressBarForm>("PBarTimer").IsDisposed);

            // a deviation over 20 % is refused, and the error resumes the auto calibration at state 10;
            // its final check, failing on a RAM factor that differs from the EEPROM, still finishes
            Volts(1.5, 0.98, 0.05);
            Comm.eWriteVariable(0x60, expected[0] + 1);
            app.Get<ComboBox>("CCMode").SelectedIndex = 1;
            TenSamples();
            AppFixture.Raise(app.Get<DataGridView>("CalibVars"), "OnCellClick", new DataGridViewCellEventArgs(6, 3));
            Assert.Equal(expected[2] + " Deviation larger than 20 10", Comm.eReadVariable(0x63) + " " + Status + " " + state());
            app.Pump(() => state() == 0, 30000);
            Comm.eWriteVariable(0x60, expected[0]);
        }

        [Fact]
        public void TesterRunsTheCalibLJSequenceIntoGridAndReport()
        {
            app.Get<TabControl>("TC").SelectedTab = app.Get<TabPage>("Tester");
            Button start = app.Get<Button>("TesterStart");
            DataGridView grid = app.Get<DataGridView>("SequencerDataGrid");
            object seq = app.Get<object>("Seq");
            Func<bool> running = () => (bool)seq.GetType().GetField("running").GetValue(seq);
            string report = ((TLog)seq.GetType().GetField("SeqLog").GetValue(seq)).LogFileName;
            long from = File.Exists(report) ? new FileInfo(report).Length : 0;
            app.Form.SerialNumber = 0;
            start.PerformClick();
            Assert.False(running());
            app.Form.SerialNumber = 1234;

            start.PerformClick();
            Assert.Equal("Stop", start.Text);
            app.Pump(() => LabJack.Contains("DAC0=1.5"), 10000);        // power on (line 2 with 4 and 7), throttle 50 %
            Assert.Contains("DO2=1\nDO4=1\nDO7=1\n", LabJack);
            app.Pump(() => start.Text == "Start", 20000);               // END
            Assert.Equal("DO2=0\nDO4=0\nDO7=0\nDAC0=0\n", LabJack);
            Assert.Equal(new object[] { "1.42", "0.00", "48.00" }, new[] { grid[2, 0].Value, grid[5, 0].Value, grid[2, 1].Value });
            string text = File.ReadAllText(report).Substring((int)from);
            foreach (string line in new[] { "Passed Software version=1.42", "Passed Error code=0.00  (-1,1)", "Passed DC link voltage=48.00 V (40,56)", "Test finished" })
                Assert.Contains(line, text);
            Assert.True(text.Split(new[] { "DC link voltage" }, StringSplitOptions.None).Length > 2);   // repeated by the timed jump

            // a failed check is red and ends the run at step 2000
            Comm.eWriteVariable(13, 5);
            start.PerformClick();
            app.Pump(() => start.Text == "Start", 20000);
            Comm.eWriteVariable(13, 0);
            Assert.Equal(new object[] { "5.00", System.Drawing.Color.Red, "" }, new[] { grid[5, 0].Value, grid[5, 0].Style.BackColor, grid[2, 1].Value });
            Assert.Contains("Failed Error code=5.00", File.ReadAllText(report).Substring((int)from));

            // Stop ends a run through step 2000 (power off)
            start.PerformClick();
            app.Pump(() => LabJack.Contains("DO2=1"), 10000);
            start.PerformClick();
            Assert.Equal("Start", start.Text);
            app.Pump(() => !running(), 10000);
            Assert.Contains("DO2=0", LabJack);

            // a failed bitmask check (step 1000.03 as mask 15 of variable 13) jumps to step 2000 itself
            TData conf = app.Get<TData>("DataLJVars");
            TVariable step = conf[conf.IndexFromNumber(1000.03)];
            step.type = TVariable.par_type.BITMASK;
            step.offset_fixedpoint = 13;
            step.lower_limit = 15;
            step.upper_limit = 0;
            Comm.eWriteVariable(13, 5);
            start.PerformClick();
            app.Pump(() => start.Text == "Start", 20000);
            Comm.eWriteVariable(13, 0);
            step.type = TVariable.par_type.COMMENT;
            step.offset_fixedpoint = 0;
            step.lower_limit = -1;
            step.upper_limit = 1;
            Assert.Contains("DO2=0\nDO4=0\nDO7=0\n", LabJack);

            // the LabJack refuses the power-on write: the run stops there
            Environment.SetEnvironmentVariable("LJ_STATE", app.Dir);
            start.PerformClick();
            app.Pump(() => start.Text == "Start", 20000);
            Environment.SetEnvironmentVariable("LJ_STATE", Path.Combine(app.Dir, "lj-state.txt"));
            app.Get<TBLJ>("LJ").Error = false;
            Assert.Equal(new object[] { "", "" }, new[] { grid[2, 0].Value, grid[5, 0].Value });
        }
    }

    /// <summary>The SAC toolbar of a program just started: On/Off and throttle with the Tester tab's.</summary>
    public class SacToolbarTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;
        public SacToolbarTests(AppFixture f) { app = f; }

        string LabJack { get { return CalibrationTesterTests.LabJackOf(app); } }

        [Fact]
        public void SacOnOffAndThrottleDriveTheLabJackFromTheTesterTabAndTheToolbar()
        {
            Button sac = app.Get<Button>("SACStart");
            TrackBar bar = app.Get<TrackBar>("ThrottleBar");
            TBSACTB toolbar = app.Get<TBSACTB>("TBSACToolbar");
            AppFixture.Answer(f => { ((Options)f).ShowTBSACToolbar.Checked = true; f.Close(); });
            app.Click("optionsToolStripMenuItem");
            Assert.True(toolbar.Visible);                               // from the Main tab, before any LabJack page

            toolbar.SACStart1.PerformClick();
            Assert.Equal("Off Off", sac.Text + " " + toolbar.SACStart1.Text);
            Assert.Contains("DO2=1\nDO4=1\nDO7=1\n", LabJack);
            app.Get<TabControl>("TC").SelectedTab = app.Get<TabPage>("Tester");
            bar.Value = 40;
            Assert.Equal(40, toolbar.ThrottleBar1.Value);
            Assert.Contains("DAC0=1.2", LabJack);
            toolbar.ThrottleBar1.Value = 50;
            Assert.Equal(50, bar.Value);
            Assert.Contains("DAC0=1.5\n", LabJack);
            sac.PerformClick();
            Assert.Equal("On On", sac.Text + " " + toolbar.SACStart1.Text);
            Assert.Contains("DO2=0\nDO4=0\nDO7=0\n", LabJack);
            bar.Value = 0;
            toolbar.Close();
        }
    }
}
