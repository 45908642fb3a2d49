using System;
using System.Windows.Forms;
namespace ShowLenetOutput
{
    /// <summary>
    /// Starts the Windows Forms message loop with the main window.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
