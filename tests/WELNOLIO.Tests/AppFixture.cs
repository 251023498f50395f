using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// The program's tests share the test user's registry, the user table and the display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELNOLIO.Tests
{
    /// <summary>An Xvfb display for the test process when none is set.</summary>
    static class Display
    {
        static bool started;

        public static void Ensure()
        {
            if (started || Environment.GetEnvironmentVariable("DISPLAY") != null) return;
            // WinForms keeps its connection for the rest of the process; a shell ends Xvfb once
            // this process is gone.
            int pid = Process.GetCurrentProcess().Id, n = 100 + pid % 800;
            while (File.Exists("/tmp/.X" + n + "-lock")) n++;
            Process.Start(new ProcessStartInfo("sh", "-c \"Xvfb :" + n + " -nolisten tcp & while kill -0 " + pid + " 2>/dev/null; do sleep 1; done; kill $!\"") { UseShellExecute = false });
            for (int i = 0; i < 200 && !File.Exists("/tmp/.X11-unix/X" + n); i++) Thread.Sleep(25);
            Environment.SetEnvironmentVariable("DISPLAY", ":" + n);
            started = true;
        }
    }

    /// <summary>
    /// The program as its start command runs it: the controller stand-in on a pty with the shipped
    /// start file (stubs/controller/device.txt), the LabJack stand-in's voltage file, a user of
    /// level 1000 in the user table, the port in the registry; then Form1, shown and on line.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "welnolio-app-" + Guid.NewGuid().ToString("N"));
        public readonly string Port;
        public readonly string Voltages;
        public Form1 Form;
        Process controller;

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs/controller/run.sh"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public AppFixture()
        {
            Display.Ensure();
            Directory.CreateDirectory(Dir);
            Port = Path.Combine(Dir, "port");
            Voltages = Path.Combine(Dir, "voltages.txt");
            File.Copy(Path.Combine(Root, "stubs/LabJack/voltages.txt"), Voltages);
            Environment.SetEnvironmentVariable("LJ_VOLTAGES", Voltages);
            Environment.SetEnvironmentVariable("LJ_STATE", Path.Combine(Dir, "lj-state.txt"));
            controller = Process.Start(new ProcessStartInfo("sh", "\"" + Root + "/stubs/controller/run.sh\" \"" + Root + "/stubs/controller/device.txt\" " + Port) { UseShellExecute = false });
            for (int i = 0; i < 200 && !File.Exists(Port); i++) Thread.Sleep(25);
            Assert.True(File.Exists(Port));

            // Form1.pwd reads the user table once, when Form1 is first used.
            string users = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Users.txt");
            string shipped = File.ReadAllText(users);
            File.WriteAllText(users, Environment.UserName + ";7;12345678;1000\n");
            try { Assert.Equal(1000, UserLevel()); }
            finally { File.WriteAllText(users, shipped); }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\WELNOLIO\\INISettings"))
            {
                key.SetValue("ComPort", Port);
                key.SetValue("ComAutoDetect", "False");
                key.SetValue("ComAutoScan", "False");
                key.SetValue("LogPath", Path.Combine(Dir, "log"));
                key.SetValue("MirrorLogPath", Path.Combine(Dir, "mirror"));
            }
            Form = new Form1();
            Form.Show();
            Pump(() => Get<ToolStripStatusLabel>("TS2").Text == Form1.Msg.S("M_ONLINE") && Get<TData>("DataMVars").DataLoaded, 20000);
        }

        // A method of its own: Mono runs Form1's static initializers when it compiles a method that
        // uses them.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static int UserLevel()
        {
            return Form1.pwd.GetLevel(Environment.UserName);
        }

        /// <summary>Runs the program's message loop until the condition holds.</summary>
        public void Pump(Func<bool> until, int ms = 10000)
        {
            Stopwatch w = Stopwatch.StartNew();
            while (!until())
            {
                Assert.True(w.ElapsedMilliseconds < ms, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Pump(int ms)
        {
            Stopwatch w = Stopwatch.StartNew();
            Pump(() => w.ElapsedMilliseconds >= ms, ms + 1000);
        }

        /// <summary>Raises a control's event the way the user's action does (its On... method).</summary>
        public static void Raise(object control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>A control or field of Form1 by its name.</summary>
        public T Get<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        }

        /// <summary>Types into a cell of a grid and leaves it for the next column, as the user does.</summary>
        public void Edit(DataGridView grid, int col, int row, string text)
        {
            grid.CurrentCell = grid[col, row];
            Assert.True(grid.BeginEdit(true));
            grid.EditingControl.Text = text;
            grid.NotifyCurrentCellDirty(true);
            grid.CurrentCell = grid[col == 1 ? 0 : 1, row];
            Pump(200);
        }

        public void Click(string item)
        {
            object o = Get<object>(item);
            if (o is ToolStripItem) ((ToolStripItem)o).PerformClick();
            else ((Button)o).PerformClick();
        }

        /// <summary>
        /// Answers the next modal windows in turn (a dialog, message box or file dialog) while the
        /// program's code waits in them: each action gets its window and closes it. Disposing the
        /// result stops answering windows that did not come.
        /// </summary>
        public static IDisposable Answer(params Action<Form>[] acts)
        {
            int n = 0;
            Form last = null;
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 50;
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.Modal && f.Visible && f != last)
                    {
                        last = f;
                        if (++n == acts.Length) t.Dispose();
                        acts[n - 1](f);
                        return;
                    }
            };
            t.Start();
            return t;
        }

        /// <summary>Answers a file dialog with this file name (Mono's dialog).</summary>
        public static Action<Form> FileName(string fileName)
        {
            return f =>
            {
                object dialog = f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                Field<ComboBox>(dialog, "fileNameComboBox").Text = fileName;
                Field<Button>(dialog, "openSaveButton").PerformClick();
            };
        }

        /// <summary>Answers the next file dialog with this file name.</summary>
        public static void AnswerFile(string fileName)
        {
            Answer(FileName(fileName));
        }

        public static T Field<T>(object o, string name)
        {
            return (T)typeof(FileDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>Runs act while the controller stand-in is stopped and answers nothing.</summary>
        public void Silent(Action act)
        {
            Process.Start("kill", "-STOP " + controller.Id).WaitForExit();
            try { act(); }
            finally { Process.Start("kill", "-CONT " + controller.Id).WaitForExit(); }
            Thread.Sleep(300);   // its late answers come in, and the program's next exchange drops them
        }

        public bool Polling { get { return Get<System.Windows.Forms.Timer>("timer1").Enabled; } }

        public void Dispose()
        {
            try { Form.Dispose(); } catch { }
            if (!controller.HasExited) { Process.Start("kill", controller.Id.ToString()).WaitForExit(); controller.WaitForExit(); }
        }
    }

    public class StartTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;
        public StartTests(AppFixture f) { app = f; }

        [Fact]
        public void GoesOnLineWithTheDeviceAndShowsItsMainValues()
        {
            Assert.Equal("WELNOLIO SAC51 1.42", app.Form.Text);
            TData main = app.Get<TData>("DataMVars");
            Assert.Equal("48.00", main[main.IndexFromNumber(1.01)].Value.Trim());
            DataGridView grid = app.Get<DataGridView>("MVars");
            Assert.Equal(main.Count, grid.RowCount);
            TabControl tc = app.Get<TabControl>("TC");
            foreach (string page in new[] { "Main", "Parameters", "Variables", "CalibrationPage", "DiagnosticsTab", "Tester" })
                Assert.True(tc.TabPages.ContainsKey(page), page);   // level 1000 sees every page
            Assert.Equal(1234, app.Form.SerialNumber);
        }
    }
}
