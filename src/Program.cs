/*
 * Runs the main window on a single-threaded apartment thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace AiAircraftTweaker
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainDialog());
        }
    }
}
