/*
 * Checks that the window opens, and what a scan of the stubs/sim copy puts in the dialog: each
 * aircraft read once, the liveries in sorted order with their flags, the filter, and the thumbnail
 * path of a livery with no texture line.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AiAircraftTweaker.Tests
{
    public class ScanTests
    {
        [Fact]
        public void WindowOpens()
        {
            using (MainDialog dialog = new MainDialog())
            {
                dialog.Show();
                // DoEvents pumps the pending messages so the shown window is processed before
                // Visible is checked; the combo box holds one item per SIMULATOR value.
                Application.DoEvents();
                Assert.True(dialog.Visible);
                Assert.Equal(5, dialog.simulatorBox.Items.Count);
            }
        }

        [Fact]
        public void ScanListsSortedLiveriesWithTheirAircraft()
        {
            StandIn sim = new StandIn();
            MainDialog dialog = sim.Dialog;

            // SimObjects (FSW) and SimObjects/Airplanes (sim.cfg) both reach the airplanes: each is read once.
            Assert.Equal(3, dialog.aircraft.Count);
            // Three aircraft give four liveries because the trainer has two; this is the order the
            // Livery sort gives.
            Assert.Equal(new[] { "Stand-in Airliner", "Stand-in Trainer Plain", "Stand-in Trainer Red", "Stand-in Gyro" },
                dialog.liveries.Select(l => l.title));
            Assert.Equal(4, dialog.liveryList.Items.Count);

            Livery red = dialog.liveries[2];
            Assert.Equal("MDLX", red.modelType);
            Assert.True(red.hasThumbnailFile());
            Assert.True(dialog.AircraftOf(red).isPilotable);
            Assert.Equal(-0.1, dialog.AircraftOf(red).GetCustomProperty("min_throttle_limit").DoubleValue);

            Livery airliner = dialog.liveries[0];
            Assert.True(airliner.hasTextureDirectory());
            Assert.True(dialog.AircraftOf(airliner).IsDisabled);
            Assert.True(dialog.AircraftOf(airliner).HasRadios);
            // Column 10 is the Disabled column, and the first row is the airliner.
            Assert.Equal("yes", dialog.liveryList.Items[0].SubItems[10].Text);

            // Upper-case filter text still matches because ShowLiveries lowers it.
            dialog.filterBox.Text = "RED";
            Assert.Equal("Stand-in Trainer Red", dialog.liveryList.Items.Cast<ListViewItem>().Single().Text);
        }

        [Fact]
        public void LiveryWithoutTextureLineUsesThePlainTextureFolder()
        {
            StandIn sim = new StandIn();
            Livery plain = sim.Dialog.liveries[1];

            Assert.Null(plain.textureName);
            // With no texture line, the thumbnail is looked for in the trainer's plain texture
            // folder, which holds no thumbnail file.
            Assert.Equal(Path.Combine(sim.Trainer("texture"), "thumbnail.jpg"), plain.getThumbnailFile());
            Assert.False(plain.hasThumbnailFile());
        }
    }
}
