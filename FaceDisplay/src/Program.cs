using System;
using System.Windows.Forms;

namespace FaceDisplay
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. The first argument, if any, is a VRML face
        /// model to open.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }
}
