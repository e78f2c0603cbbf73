/*
 * Checks the mission and flight list: the XML or text reader that Scan picks, the sort by category
 * and the list columns, and how the text reader treats comments and the last section of a file.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace AiAircraftTweaker.Tests
{
    public class ScenarioTests
    {
        [Fact]
        public void ScanListsMissionsAndSavedFlightsInOrder()
        {
            MainDialog dialog = new StandIn().Dialog;

            Assert.Equal(new[] { "Training", "Tutorial" }, dialog.scenarios.Select(s => s.Category));
            Assert.IsType<SavedSimXml>(dialog.scenarios[0]);
            Assert.Equal("Pattern Work", dialog.scenarios[0].Title);
            Assert.Equal("Stand-in Trainer Plain", dialog.scenarios[0].Aircraft);
            Assert.IsType<SavedSimText>(dialog.scenarios[1]);
            Assert.Equal("First Flight", dialog.scenarios[1].Title);
            Assert.Equal("Stand-in Trainer Red", dialog.scenarios[1].Aircraft);
            Assert.Equal("Stand-in Trainer Red", dialog.scenarioList.Items[1].SubItems[2].Text);
        }

        [Fact]
        public void TextReaderIgnoresCommentsAndReadsToTheEnd()
        {
            string file = Path.GetTempFileName();
            // Lines starting with // or ; are skipped, so the commented [Sim.0] opens no section
            // and Aircraft stays null; a trailing // comment is cut from the value.
            File.WriteAllLines(file, new[] { "// [Sim.0]", "[Main]", "Title=Kept", "// Title=Commented", "; Title=Commented",
                "Description=Kept // trailing comment" });
            SavedSimText flight = new SavedSimText(file);

            Assert.Null(flight.Aircraft);
            Assert.Equal("Kept", flight.Title);
            Assert.Equal("Kept", flight.Description);

            // A Sim key is still read when it sits in the file's last section.
            File.WriteAllLines(file, new[] { "[Sim.0]", "Sim=Last section" });
            Assert.Equal("Last section", new SavedSimText(file).Aircraft);
        }
    }
}
