/*
 * Gives each test its own copy of stubs/sim under a new temp folder and a MainDialog already
 * scanned on it. It adds helpers that build paths inside the trainer's folder and that find an
 * aircraft by its folder name.
 */
using System;
using System.IO;
using Xunit;

// The window and XDG_CONFIG_HOME are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AiAircraftTweaker.Tests
{
    /// <summary>
    /// A temp copy of stubs/sim, and a window scanned on it.
    /// </summary>
    public class StandIn
    {
        /// <summary>
        /// Found once, by walking up from the test binaries' folder to the first folder that
        /// contains stubs.
        /// </summary>
        public static readonly string Stubs = FindStubs();
        /// <summary>
        /// A new GUID for each instance keeps tests from sharing files.
        /// </summary>
        public string Root = Path.Combine(Path.GetTempPath(), "aitweak-" + Guid.NewGuid().ToString("N"));
        public string Sim;
        public MainDialog Dialog = new MainDialog();

        /// <summary>
        /// The type is FSW unless a test asks for another; the config file passed is sim.cfg inside
        /// the copy.
        /// </summary>
        public StandIn(SIMULATOR type = SIMULATOR.FSW)
        {
            Sim = Path.Combine(Root, "sim");
            CopyFolder(Path.Combine(Stubs, "sim"), Sim);
            Dialog.Scan(type, Sim, Path.Combine(Sim, "sim.cfg"));
        }

        public string Trainer(string file = "aircraft.cfg")
        {
            return Path.Combine(Sim, "SimObjects", "Airplanes", "Trainer", file);
        }

        public AircraftCfg Aircraft(string folder)
        {
            // Searches the dialog's current list, so after Save it returns the object that was
            // read back, not the one held before.
            return Dialog.aircraft.Find(a => a.aircraftdir.Name == folder);
        }

        private static string FindStubs()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "stubs");
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }
    }
}
