/*
 * Turns on visual styles and the default text rendering, then runs MainForm's message loop until
 * its window closes, which ends the program.
 */
using System;
using System.Windows.Forms;

namespace BelriVik
{
    static class Program
    {
        /// <summary>
        /// Starts the tracker's main window.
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
