/*
 * Checks that switching add-ons off through SetActive and then saving writes the new states into
 * add-ons.cfg, add-on.xml and simobjects.cfg. It also checks that a later scan leaves out the
 * aircraft that the switched-off add-ons supplied.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

namespace AiAircraftTweaker.Tests
{
    public class AddonTests
    {
        /// <summary>
        /// Finds the only row with this title, checks that it starts ticked, and switches it off
        /// the way the row's checkbox handler does.
        /// </summary>
        private static void SwitchOff(MainDialog dialog, string title)
        {
            ListViewItem row = dialog.addonList.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == title);
            Assert.True(row.Checked);
            dialog.SetActive(row.Tag, false);
        }

        [Fact]
        public void PackageAndComponentSwitchedOffAreSavedAndDropTheirAircraft()
        {
            string root = Path.Combine(Path.GetTempPath(), "aitweak-" + Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(root, "Lockheed Martin", "Prepar3D v4");
            string addonsCfg = Path.Combine(folder, "add-ons.cfg");
            Directory.CreateDirectory(folder);
            // The config folder is made under the temp root and XDG_CONFIG_HOME is pointed there,
            // so the scan reads this add-ons.cfg; the finally block puts the old value back.
            string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
            try
            {
                StandIn sim = new StandIn(SIMULATOR.P3DV4);
                // "SIM" in the stub text becomes the copy's path, as the DiscoveryPath check below
                // confirms.
                File.WriteAllText(addonsCfg, File.ReadAllText(Path.Combine(StandIn.Stubs, "add-ons.cfg")).Replace("SIM", sim.Sim));
                MainDialog dialog = sim.Dialog;
                // The StandIn constructor scanned before add-ons.cfg existed, so the scan is
                // repeated now that the file is there.
                dialog.Scan(SIMULATOR.P3DV4, sim.Sim, Path.Combine(sim.Sim, "sim.cfg"));
                Assert.NotNull(sim.Aircraft("Glider"));
                Assert.NotNull(sim.Aircraft("Hopper"));
                Assert.Null(sim.Aircraft("Gyro"));

                SwitchOff(dialog, "Gliders");
                SwitchOff(dialog, "Utility aircraft");
                dialog.SaveAddons();

                string[] lines = File.ReadAllLines(addonsCfg);
                // Active is expected three lines below each package header, and the discovery path
                // is expected on the line right below its header.
                Assert.Equal("Active=FALSE", lines[Array.IndexOf(lines, "[Package.0]") + 3]);
                Assert.Equal("Active=TRUE", lines[Array.IndexOf(lines, "[Package.1]") + 3]);
                Assert.Equal("Path=" + sim.Sim + "/Addons", lines[Array.IndexOf(lines, "[DiscoveryPath.0]") + 1]);
                using (StreamReader reader = new StreamReader(Path.Combine(sim.Sim, "Addons", "Utility", "add-on.xml")))
                {
                    // The switched-off component has moved to disabledComponents, and the other
                    // component stays enabled.
                    AddOnXml xml = (AddOnXml)new XmlSerializer(typeof(AddOnXml)).Deserialize(reader);
                    Assert.Equal("Utility effects", xml.components.Single().Name);
                    Assert.Equal("Utility aircraft", xml.disabledComponents.Single().Name);
                }

                // After the rescan, the aircraft from both switched-off sources are gone and the
                // trainer remains; saving added no discovery path and no package.
                dialog.Scan(SIMULATOR.P3DV4, sim.Sim, Path.Combine(sim.Sim, "sim.cfg"));
                Assert.Null(sim.Aircraft("Glider"));
                Assert.Null(sim.Aircraft("Hopper"));
                Assert.NotNull(sim.Aircraft("Trainer"));
                Assert.Single(dialog.simulator.discoveredAddons.discoveryPaths);
                Assert.Equal(2, dialog.simulator.discoveredAddons.packages.Count);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
            }
        }

        [Fact]
        public void SimObjectsEntrySwitchedOffIsSaved()
        {
            // Works on a temp copy read with the encoding that Simulator detects. A new MainDialog
            // is enough here because SetActive needs no scan.
            string file = Path.GetTempFileName();
            File.Copy(Path.Combine(StandIn.Stubs, "simobjects.cfg"), file, true);
            AddOnConfig config = new AddOnConfig(file, Simulator.GetEncoding(file));
            config.ReadData();
            new MainDialog().SetActive(config.entries[1], false);
            config.Write();

            AddOnConfig again = new AddOnConfig(file, Simulator.GetEncoding(file));
            again.ReadData();
            // The packages carry the same states as the entries, the entry keeps its path, and no
            // discovery paths appear.
            Assert.Equal(new[] { true, false }, again.entries.Select(e => e.Active));
            Assert.Equal(new[] { true, false }, again.packages.Select(p => p.Active));
            Assert.Equal("SimObjects/Rotorcraft", again.entries[1].Path);
            Assert.Empty(again.discoveryPaths);
        }
    }
}
