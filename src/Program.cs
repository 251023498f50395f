using System;
using System.Threading;
using System.Windows.Forms;

namespace WELNOLIO
{
    static class Program
    {
        static Form1 form;

        /// <summary>
        /// Main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // An exception that leaves an event handler is shown and the program goes on, as
                // under the .NET Framework. Mono raises ThreadException for some (a mouse click) and
                // throws the others (keys, timers) out of Application.Run, which then runs again.
                Application.ThreadException += new ThreadExceptionEventHandler(ShowException);
                form = new Form1();
                while (!form.IsDisposed)
                {
                    try
                    {
                        Application.Run(form);
                    }
                    catch (Exception ex)
                    {
                        ShowException(null, new ThreadExceptionEventArgs(ex));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception escaping the form ends the application after this message.
                MessageBox.Show("Exception " + ex.Message, "WELNOLIO Error");
            }
        }

        static void ShowException(object sender, ThreadExceptionEventArgs e)
        {
            // Once the form has closed (Options closes it for a new language) a message box has no
            // window to stand on and keeps Application.Run from returning: the program just ends.
            if (!form.IsDisposed)
                MessageBox.Show("Exception " + e.Exception.Message, "WELNOLIO Error");
        }
    }
}
