using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WELNOLIO.Tests
{
    /// <summary>Main, Parameters and configuration jobs of the running program (Form1) against the stand-in.</summary>
    public class MainParametersTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;
        public MainParametersTests(AppFixture f) { app = f; }

        static string S(string key) { return Form1.Msg.S(key); }

        TThreadingDevice Comm { get { return app.Get<TThreadingDevice>("Comm"); } }
        TData Pars { get { return app.Get<TData>("DataPars"); } }

        // The controller changes a RAM variable on its own.
        void SetVariable(int address, uint value)
        {
            Comm.WaitUntilFree();
            Comm.eWriteVariable(address, value);
        }

        void Show(string page)
        {
            TabControl tc = app.Get<TabControl>("TC");
            tc.SelectedTab = tc.TabPages[page];
            if (page == "Parameters") app.Pump(() => Pars.DataLoaded && app.Get<int>("requestState") == 0, 20000);
        }

        int Row(string number)
        {
            DataGridView grid = app.Get<DataGridView>("Pars");
            for (int i = 0; i < grid.RowCount; i++) if ((string)grid[0, i].Value == number) return i;
            return -1;
        }

        // Job 1: the main values, the state line and Options > store main.
        [Fact]
        public void MainShowsStateWarningsWarningCodeAndStoresMain()
        {
            Show("Main");
            Label msg = app.Get<Label>("MsgLabel");
            app.Pump(() => msg.Text.StartsWith(S("STATUS_INVERTER_1")));
            SetVariable(0x0e, 0x05); // 2.1 warnings
            app.Pump(() => msg.Text == S("STATUS_INVERTER_1") + " " + S("Controller_temperature_high") + S("Battery_voltage_low"));
            SetVariable(0x0d, 5); // 2.01 warning code -> Diag 1.05
            app.Pump(() => msg.Text == "Controller overtemperature");
            SetVariable(0x0d, 99); // no such diagnostics entry
            app.Pump(() => msg.Text == S("Unknown_ERR_Code") + ":99");
            SetVariable(0x0d, 0);
            SetVariable(0x0e, 0);

            string csv = app.Get<string>("sLogDefaultDirectory") + "WelnolioMain.csv";
            StoreMain(false, false);
            File.Delete(csv);
            app.Pump(1500);
            Assert.False(File.Exists(csv));
            StoreMain(true, false); // once: a new file, header and one row
            app.Pump(() => File.Exists(csv) && File.ReadAllLines(csv).Length == 2);
            string[] lines = File.ReadAllLines(csv);
            Assert.StartsWith("time\tUdc\tUbat", lines[0]);
            Assert.Contains("\t 48.00\t 48.20\t", lines[1]);
            StoreMain(false, true); // continuously: rows are appended
            app.Pump(() => File.ReadAllLines(csv).Length > 2);
        }

        void StoreMain(bool once, bool continuously)
        {
            Options(app, o => { o.StoreMainCheckBox.Checked = once; o.StoreMainContCheckBox.Checked = continuously; });
        }

        // Tools > Options: set() changes the dialog's controls, then OK.
        internal static void Options(AppFixture app, Action<Options> set)
        {
            AppFixture.Answer(f => { set((Options)f); ((Button)f.AcceptButton).PerformClick(); });
            app.Click("optionsToolStripMenuItem");
        }

        // Job 2: the first visit reads the parameters; an edit writes the word and the new CRC.
        [Fact]
        public void ParametersAreReadAndAnEditIsWrittenWithItsCrc()
        {
            Show("Parameters");
            TData pars = Pars;
            Assert.Equal("48.00", pars[0].Value.Trim());
            DataGridView grid = app.Get<DataGridView>("Pars");
            app.Edit(grid, 2, Row("1.04"), "321");
            Comm.WaitUntilFree();
            Assert.Equal(321u, Comm.eReadEEPROM(0x26));
            Assert.Equal(pars.CalcCRC(), Comm.eReadEEPROM(0x3e));
            Assert.EndsWith("*", app.Form.Text);
            Assert.Equal("Max motor current", app.Get<Label>("NameVal").Text); // the details panel follows the cell
            app.Edit(grid, 2, Row("1.04"), "900"); // beyond 500: clamped
            Assert.Contains(S("Value_too_high") + "! 1.04:500", app.Get<List<string>>("ErrLog"));
            Comm.WaitUntilFree();
            Assert.Equal(500u, Comm.eReadEEPROM(0x26));
        }
    
        // Another tool writes a parameter word and, with crc, has the device store the new CRC (variable 497).
        void DeviceWrite(int address, uint value, bool crc)
        {
            Comm.WaitUntilFree();
            Comm.eWriteEEPROM(address, value);
            if (crc) Comm.eWriteVariable(497, 0);
        }

        // Job 2: a CRC changed on the device asks read / write / offline; Tools > Read data; Write data.
        [Fact]
        public void ChangedDeviceCrcAsksAndReadDataAndWriteDataFollowTheDevice()
        {
            Show("Parameters");
            TData pars = Pars;
            int i = pars.IndexFromNumber(1.08);
            DeviceWrite(0x2e, 5, true);
            AppFixture.Answer(f => ((CustomMsgBox)f).MBRead.PerformClick());
            app.Pump(() => pars[i].Value.Trim() == "5");

            DeviceWrite(0x2e, 6, false);
            app.Click("readDataToolStripMenuItem");
            Assert.Equal("6", pars[i].Value.Trim());
            DataGridView grid = app.Get<DataGridView>("Pars");
            AppFixture.Raise(grid, "OnCellMouseEnter", new DataGridViewCellEventArgs(2, Row("1.08")));
            Assert.Equal("5", grid[2, Row("1.08")].ToolTipText.Trim()); // the old value

            DeviceWrite(0x2e, 7, false);
            app.Click("WriteDataButton"); // writes the table and its CRC
            Comm.WaitUntilFree();
            Assert.Equal(6u, Comm.eReadEEPROM(0x2e));
            Assert.Equal(pars.GetCRC(), Comm.eReadEEPROM(0x3e));

            app.Silent(() => app.Click("WriteDataButton")); // no answer: nothing written, polling goes on
            Assert.True(app.Polling);
            app.Pump(() => Comm.Online, 20000);
        }

        // Job 2: a parameter above the user's level is shown (Options > show all) but read-only.
        [Fact]
        public void ParameterAboveTheUsersLevelIsReadOnly()
        {
            Show("Parameters");
            DataGridView grid = app.Get<DataGridView>("Pars");
            app.Edit(grid, 5, Row("9.01"), "2000"); // level 1000 edits the level column
            Options(app, o => o.ShowAllParameters.Checked = true);
            Assert.True(grid[2, Row("9.01")].ReadOnly);
            Assert.False(grid[2, Row("9.02")].ReadOnly);
            grid.ClearSelection();
            grid[2, Row("9.02")].Selected = true;          // Save selected: the row shown
            string file = Path.Combine(app.Dir, "shown.p51_142");
            AppFixture.AnswerFile(file);
            app.Click("contextMenuStripSaveSelectedParameters");
            Assert.StartsWith(":9.02;", TestFiles.ReadDecoded(file).Split('\n')[3]);
        }
    }

    /// <summary>Parameter files, Convert parameters and configuration, off line (status bar click) as with files alone.</summary>
    public class ParameterFileTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;
        readonly string dir;
        TData Pars { get { return app.Get<TData>("DataPars"); } }

        public ParameterFileTests(AppFixture f)
        {
            app = f;
            dir = Path.Combine(app.Dir, "files") + "/";
            Directory.CreateDirectory(dir);
            if (!app.Get<bool>("offlineMode")) app.Click("TS2");
        }

        static string S(string key) { return Form1.Msg.S(key); }
        string Value(string number) { return Pars[Pars.IndexFromNumber(number)].Value.Trim(); }
        List<string> Errs { get { return app.Get<List<string>>("ErrLog"); } }

        void Show(string page) { TabControl tc = app.Get<TabControl>("TC"); tc.SelectedTab = tc.TabPages[page]; }

        string WriteA()
        {
            TestFiles.WriteEncoded(dir + "a.p51_142", "[type]:=2\n[devver]:=5100\n[ver]:=142\n:1.01;50\n:1.08;7");
            return dir + "a.p51_142";
        }

        // Answers a file dialog with this name; then() first sets up the answer of the window that follows.
        static void AnswerFile(string file, Action then)
        {
            AppFixture.Answer(f => { then(); AppFixture.FileName(file)(f); });
        }

        void Load(string file) { AppFixture.AnswerFile(file); app.Click("LoadDataMenu"); }

        // Job 3: load (a file of another version fails), save, save the selected rows, recent files.
        [Fact]
        public void ParameterFilesLoadSaveAndReopen()
        {
            Show("Parameters");
            TestFiles.WriteEncoded(dir + "v150.p51_150", "[type]:=2\n[devver]:=5100\n[ver]:=150\n:1.01;50");
            Load(dir + "v150.p51_150");
            Assert.Contains(S("Error_loading_configuration_Offline_mode"), Errs);
            WriteA();
            TestFiles.WriteEncoded(dir + "b.p51_142", "[type]:=2\n[devver]:=5100\n[ver]:=142\n:1.08;3");
            Load(dir + "a.p51_142");
            Assert.Equal("50.00", Value("1.01"));
            Assert.Equal("7", Value("1.08"));
            TestFiles.WriteEncoded(dir + "bad.p51_142", "[type]:=2\n[devver]:=5100\n[ver]:=x");
            Load(dir + "bad.p51_142");                     // its version does not read: the values keep their limits
            app.Edit(app.Get<DataGridView>("Pars"), 2, 3, "900");
            Assert.Equal("500", Value("1.04"));
            Load(dir + "b.p51_142");
            Assert.Equal("3", Value("1.08"));
            Assert.Equal(dir + "a.p51_142", app.Get<ToolStripMenuItem>("fn4").Text); // the newest last
            Assert.Equal(dir + "b.p51_142", app.Get<ToolStripMenuItem>("fn5").Text);
            bool asked = false;
            AppFixture.Answer(f => { asked = true; f.DialogResult = DialogResult.No; }); // b counts as unsaved: do not save it
            app.Click("fn4");
            Assert.True(asked);
            Assert.Equal("7", Value("1.08"));

            AppFixture.AnswerFile(dir + "all.p51_142");
            app.Click("SaveDataMenu");
            Assert.Contains(":1.08;7", TestFiles.ReadDecoded(dir + "all.p51_142"));
            Assert.DoesNotContain("*", app.Form.Text);
            DataGridView grid = app.Get<DataGridView>("Pars");
            grid.ClearSelection();
            grid[2, 0].Selected = grid[2, 7].Selected = true;
            AppFixture.AnswerFile(dir + "sel.p51_142");
            app.Click("contextMenuStripSaveSelectedParameters");
            string[] sel = TestFiles.ReadDecoded(dir + "sel.p51_142").Split('\n');
            Assert.Equal(5, sel.Length);
            Assert.Contains(sel, l => l.Replace(" ", "") == ":1.08;7");
        }

        // Job 3: an .edf file asks for the controller class (its file carries none); SAC1 has no configuration here.
        [Fact]
        public void EdfFileAsksForTheControllerClass()
        {
            Show("Parameters");
            TestFiles.WriteEncoded(dir + "x.edf", "[type]:=2\n[ver]:=142\n#480");
            string b4000 = "SAC" + TData.GetDeviceName(4000, 0);
            AnswerFile(dir + "x.edf", () => AppFixture.Answer(f => { foreach (Control c in f.Controls) if (c.Text == b4000) ((Button)c).PerformClick(); }));
            app.Click("LoadDataMenu");
            Assert.Contains(Errs, m => m.StartsWith(S("Error_loading_default_configuration")) && m.Contains("Default.cp1_142"));
        }

        // Job 3: Edit > Copy all puts the page on the clipboard; Store to log file appends it to the log.
        [Fact]
        public void CopyAllAndStoreToLogFile()
        {
            Show("Parameters");
            Load(WriteA());
            app.Click("copyAllToolStripMenuItem");
            Assert.Contains("Nominal battery voltage", Clipboard.GetText());
            string log = app.Get<TLog>("CalibLog").LogFileName;
            app.Click("storeToLogFileToolStripMenuItem");
            Assert.Contains("Nominal battery voltage", File.ReadAllText(log));
        }

        // Job 4: Tools > Convert parameters takes a 1.42 set to 1.43 (values by number, 1.11 new), and any other back to 1.42.
        [Fact]
        public void ConvertParametersTo143AndBack()
        {
            Show("Parameters");
            Load(WriteA());
            AppFixture.Answer(f => f.Close()); // the "Converted" message
            app.Click("ConvertParametersStripMenuItem8");
            Assert.Equal(143, Pars.version);
            Assert.Equal("50.00", Value("1.01"));
            Assert.Equal("7", Value("1.08"));
            Assert.Equal(3000, Pars[Pars.IndexFromNumber(1.11)].ValueFixedPoint); // new in 1.43: its default
            AppFixture.Answer(f => f.Close());
            app.Click("ConvertParametersStripMenuItem8");
            Assert.Equal(142, Pars.version);
            Assert.Equal("7", Value("1.08"));
            Assert.Equal(-1, Pars.IndexFromNumber(1.11));

            MainParametersTests.Options(app, o => o.T2.Text = "140");   // a 1.40 set: this device has no conversion from it
            bool converted = false;
            using (AppFixture.Answer(f => { converted = true; f.Close(); }))
                app.Click("ConvertParametersStripMenuItem8");
            Assert.False(converted);
            Assert.Equal("Convert failed. SAC51", app.Get<ToolStripStatusLabel>("StatusText").Text);
            MainParametersTests.Options(app, o => o.T2.Text = "142");
        }

        // Job 5 (level 1000): row buttons, Save / Load configuration, Options > configuration fields, Decode / Encode file.
        [Fact]
        public void ConfigurationRowsSaveLoadFieldsAndFileCoding()
        {
            Show("Main");
            TData main = app.Get<TData>("DataMVars");
            DataGridView grid = app.Get<DataGridView>("MVars");
            grid.CurrentCell = grid[0, 0];
            app.Click("DataDown");
            Assert.Equal("1.02", main[0].Number);
            app.Click("DataUp");
            Assert.Equal("1.01", main[0].Number);
            app.Click("DataInsert");
            Assert.Equal(10, main.Count);
            app.Click("DataDelete");
            app.Click("DataDelete"); // and 1.01
            Assert.Equal(8, main.Count);
            AppFixture.AnswerFile(dir + "cfg.cm51_142");
            app.Click("SaveConfigButton");
            string shipped = Path.GetDirectoryName(typeof(Form1).Assembly.Location) + "/Default.c";
            AppFixture.AnswerFile(shipped + "m51_142");
            app.Click("openToolStripMenuItem");
            Assert.Equal(9, main.Count);
            AppFixture.AnswerFile(shipped + "p51_142");        // the parameters' configuration: refused on Main
            app.Click("openToolStripMenuItem");
            Assert.StartsWith(S("Configuration_not_loaded"), app.Get<ToolStripStatusLabel>("StatusText").Text);
            Assert.Equal(9, main.Count);
            AppFixture.AnswerFile(dir + "cfg.cm51_142");
            app.Click("LoadConfigButton");
            Assert.Equal(S("Configuration_loaded") + ":" + dir + "cfg.cm51_142", app.Get<ToolStripStatusLabel>("StatusText").Text);
            Assert.Equal(8, main.Count);
            Assert.Equal("Ubat", main[0].Name); // from cfg.cm51_142_Default
            grid.ClearSelection();
            grid.Rows[1].Selected = grid.Rows[3].Selected = true;
            app.Click("DataDelete");                                       // two rows: their own entries
            Assert.Equal("1.02 1.06 1.13 2.00 2.01 2.10", string.Join(" ", main.Select(v => v.Number)));
            TestFiles.WriteEncoded(dir + "hid.cm51_142", "[type]:=0\n[devver]:=5100\n[ver]:=142\n#1.01;0x01;0;150;V;5;10;0;2000\n#1.02;0x02;0;150;V;5;10;0;0");
            AppFixture.AnswerFile(dir + "hid.cm51_142");
            app.Click("LoadConfigButton");                                 // 1.01 is above the user's level: not shown
            grid.CurrentCell = grid[0, 0];
            app.Click("DataUp");
            Assert.Equal("1.02 1.01", main[0].Number + " " + main[1].Number);

            string fields = "";
            MainParametersTests.Options(app, o => { fields = o.T1.Text + " " + o.T2.Text + " " + o.T3.Text; o.T2.Text = "143"; });
            Assert.Equal("0 142 5100", fields);
            Assert.Equal(143, main.version);
            MainParametersTests.Options(app, o => { AppFixture.Answer(g => g.Close()); o.T2.Text = "x"; }); // no number: a message
            Assert.Equal(143, main.version);

            AnswerFile(dir + "cfg.cm51_142", () => AppFixture.AnswerFile(dir + "cfg.ucm51_142"));
            app.Click("decodeFileToolStripMenuItem");
            Assert.StartsWith("[type]:=0\n[devver]:=5100\n[ver]:=142\n#1.02;", File.ReadAllText(dir + "cfg.ucm51_142"));
            AnswerFile(dir + "cfg.ucm51_142", () => AppFixture.AnswerFile(dir + "enc.cm51_142"));
            app.Click("EncodeFiletoolStripMenuItem");
            Assert.Equal(File.ReadAllBytes(dir + "cfg.cm51_142"), File.ReadAllBytes(dir + "enc.cm51_142"));
        }
    }
}
