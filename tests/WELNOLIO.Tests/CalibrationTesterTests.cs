using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Average;
using Xunit;
using Xunit.Abstractions;

namespace WELNOLIO.Tests
{
    /// <summary>
    /// The Calibration and Tester tabs with the controller stand-in (device.txt) and the LabJack
    /// stand-in, whose voltage file the tests rewrite to set what the LabJack measures.
    /// </summary>
    public class CalibrationTesterTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;
        readonly ITestOutputHelper o;
        public CalibrationTesterTests(AppFixture f, ITestOutputHelper o) { app = f; this.o = o; }

        TThreadingDevice Comm { get { return app.Get<TThreadingDevice>("Comm"); } }

        // AIN3 (Udcm) and AIN4 (Ubatm) at 50 V/V, AIN0..2 (currents) at 100 A/V
        void Volts(double udc, double ubat, double i = 0)
        {
            File.WriteAllText(app.Voltages, string.Format(CultureInfo.InvariantCulture, "0={2}\n1={2}\n2={2}\n3={0}\n4={1}\n", udc, ubat, i));
        }

        // volts as the program reads them: counts of 2.44 V / 32767, divided by the CalibLJ scaling
        static double Measured(double volts, double scaling)
        {
            return Math.Round(volts * 32767 / 2.44) / scaling;
        }

        static void Raise(object control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        DataGridView ShowCalibration()
        {
            app.Get<TabControl>("TC").SelectedTab = app.Get<TabPage>("CalibrationPage");
            CheckBox auto = app.Get<CheckBox>("EnableAutoCalibration");
            if (!auto.Checked) Raise(auto, "OnClick", EventArgs.Empty);   // the LabJack is read while checked
            return app.Get<DataGridView>("CalibVars");
        }

        void TenSamples()
        {
            List<TAvg> avg = app.Get<List<TAvg>>("CVarsAvg"), lj = app.Get<List<TAvg>>("CVarsLJAvg");
            app.Pump(() => avg[4].Items.Count >= 10 && lj[4].Items.Count >= 10, 20000);
        }

        string Status { get { return app.Get<ToolStripStatusLabel>("StatusText").Text; } }

        [Fact]
        public void CalibrationMeasuresSwitchesModesSetsPointsAndCalibrates()
        {
            Volts(0.98, 0.98);
            DataGridView g = ShowCalibration();
            TenSamples();
            g.Refresh();
            Assert.Equal(new[] { "Udc", "48.00", "49.00", "48.00/49.00", "-2.05% /-1.00", "20 000" }, Enumerable.Range(0, 6).Select(c => g[c, 3].Value.ToString().Trim()));
            Assert.Equal(new[] { true, false, true, false, false }, new[] { "cIN1", "cIN2", "cIN3", "cIN4", "cIN5" }.Select(n => app.Get<CheckBox>(n).Checked));
            app.Get<CheckBox>("cEnableFan").Checked = true;
            Assert.Equal(1u, Comm.eReadVariable(480));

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
            Raise(angle, "OnKeyPress", new KeyPressEventArgs('\r'));
            Assert.Equal(new[] { 125u, 16384u }, new[] { Comm.eReadVariable(24), Comm.eReadVariable(26) });
            Assert.Equal("12.50/90", i1.Text.Trim() + "/" + angle.Text.Trim());

            // Calibrate Udc, then Calibrate 50% Ubat: the new factor from the two averages in RAM and EEPROM
            TenSamples();
            Raise(g, "OnCellClick", new DataGridViewCellEventArgs(6, 3));
            TenSamples();
            Raise(g, "OnCellClick", new DataGridViewCellEventArgs(7, 4));
            int udc = (int)Math.Round(Measured(0.98, 268.58) / 48 * 20000), ubat = (int)Math.Round((Measured(0.98, 268.58) / 48.2 * 0.5 + 0.5) * 20000);
            Assert.Equal(new uint[] { (uint)udc, (uint)udc, (uint)ubat, (uint)ubat }, new[] { Comm.eReadVariable(0x63), Comm.eReadEEPROM(0x3a), Comm.eReadVariable(0x64), Comm.eReadEEPROM(0x3c) });
            Assert.Equal("Scaling factor Ubat=" + ubat, Status);

            // a factor typed in column 5: within 20 % written, beyond refused
            foreach (string typed in new[] { "20600", "25000" })
            {
                g.CurrentCell = g[5, 0];
                g[5, 0].Value = typed;
                Raise(g, "OnCellValidated", new DataGridViewCellEventArgs(5, 0));
            }
            Assert.Equal(new[] { 20600u, 20600u }, new[] { Comm.eReadVariable(0x60), Comm.eReadEEPROM(0x34) });
            Assert.Equal("Deviation larger than 20", Status);

            // offset compensation (bridge off): the LabJack's current averages become the offsets
            mode.SelectedIndex = 0;
            Volts(0.98, 0.98, 0.05);
            TenSamples();
            g.Refresh();
            Button offset = app.Get<Button>("LJOffsetCompensation");
            Assert.True(offset.Enabled);
            offset.PerformClick();
            Assert.Equal(Math.Round(Measured(0.05, 134.29), 2), app.Get<TData>("DataLJVars")[0].OffsetDouble, 2);
            Assert.Contains("Current offsets i1off=5.00A", app.Get<RichTextBox>("CRTB").Text);
        }
    }
}
