/*
 * Checks aircraft edits end to end on fresh copies. Each tweak, value change, toggle or restore is
 * made on the in-memory objects and saved through MainDialog.Save. The result is then checked both
 * in the written file and in the objects the dialog read back. Clean saves, backup files and edits
 * that change nothing are covered too.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace AiAircraftTweaker.Tests
{
    public class TweakTests
    {
        /// <summary>
        /// Escaping makes the brackets in part count as literal characters rather than as a
        /// character class.
        /// </summary>
        private static int Count(string text, string part)
        {
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        [Fact]
        public void TweaksAreSavedWithBackups()
        {
            StandIn sim = new StandIn();
            string original = File.ReadAllText(sim.Trainer());
            AircraftCfg trainer = sim.Aircraft("Trainer");

            // Toe brakes go in above min_throttle_limit and [exits]: their line numbers must follow.
            trainer.AddToeBrakes();
            trainer.RemoveExits();
            sim.Dialog.Save(false);

            string[] lines = File.ReadAllLines(sim.Trainer());
            int brakes = System.Array.IndexOf(lines, "[brakes]");
            // The new section gets 0.500, written with three decimals. The existing engine and
            // throttle lines are each kept once, and the exit lines are commented out rather than
            // deleted.
            Assert.Equal("toe_brakes_scale=0.500", lines[brakes + 1]);
            Assert.Contains("engine_type=0", lines);
            Assert.Single(lines, l => l.StartsWith("min_throttle_limit"));
            Assert.Contains("[exits]", lines);
            Assert.Contains("// number_of_exits=1", lines);
            Assert.Contains("// exit_rate.0=0.4", lines);
            // The first save keeps the untouched file as aircraft.cfg_orig and also writes
            // aircraft.cfg_AITWXBAK.
            Assert.Equal(original, File.ReadAllText(sim.Trainer("aircraft.cfg_orig")));
            Assert.True(File.Exists(sim.Trainer("aircraft.cfg_AITWXBAK")));

            // The window reads the saved file again.
            trainer = sim.Aircraft("Trainer");
            Assert.False(trainer.HasExits);
            Assert.Equal(0.5, trainer.GetCustomProperty("toe_brakes_scale").DoubleValue);
        }

        [Fact]
        public void ValueIsSetAndSaved()
        {
            StandIn sim = new StandIn();
            AircraftCfg trainer = sim.Aircraft("Trainer");
            sim.Dialog.SetValue(trainer, trainer.GetCustomProperty("min_throttle_limit"), "-0.5");
            // This second call fails to parse and leaves -0.5 in place, which is saved as -0.500.
            sim.Dialog.SetValue(trainer, trainer.GetCustomProperty("min_throttle_limit"), "not a number");
            sim.Dialog.Save(false);

            Assert.Contains("min_throttle_limit=-0.500", File.ReadAllLines(sim.Trainer()));
        }

        [Fact]
        public void CleanSaveWritesEachSectionOnceAndKeepsTheTweaks()
        {
            StandIn sim = new StandIn();
            sim.Aircraft("Trainer").AddRadios();
            sim.Dialog.Save(true);

            string text = File.ReadAllText(sim.Trainer());
            // A clean save writes each section header once, drops all // comments and still holds
            // the radios added before it.
            Assert.Equal(1, Count(text, "[General]"));
            Assert.Equal(1, Count(text, "[fltsim.1]"));
            Assert.Equal(1, Count(text, "[Radios]"));
            Assert.DoesNotContain("//", text);
            Assert.True(sim.Aircraft("Trainer").HasRadios);
        }

        [Fact]
        public void RestoreBringsBackTheOriginal()
        {
            StandIn sim = new StandIn();
            string original = File.ReadAllText(sim.Trainer());
            sim.Aircraft("Trainer").AddRadios();
            sim.Dialog.Save(false);
            // A restore after a saved change brings back the exact original text, and the object
            // read back has no radios.
            sim.Dialog.Restore(sim.Aircraft("Trainer"));

            Assert.Equal(original, File.ReadAllText(sim.Trainer()));
            Assert.False(sim.Aircraft("Trainer").HasRadios);
        }

        [Fact]
        public void AircraftIsDisabledAndEnabled()
        {
            StandIn sim = new StandIn();
            sim.Dialog.Toggle(sim.Aircraft("Trainer"));
            sim.Dialog.Save(false);
            Assert.False(File.Exists(sim.Trainer()));
            Assert.True(sim.Aircraft("Trainer").IsDisabled);
            // Three liveries are disabled: the airliner's, which is disabled in the stub files,
            // and both of the trainer's.
            Assert.Equal(3, sim.Dialog.liveries.Count(l => sim.Dialog.AircraftOf(l).IsDisabled));

            sim.Dialog.Toggle(sim.Aircraft("Trainer"));
            sim.Dialog.Save(false);
            Assert.True(File.Exists(sim.Trainer()));
            // Enabling renames the file back, so no .disabled file remains.
            Assert.False(File.Exists(sim.Trainer("aircraft.cfg.disabled")));
            Assert.False(sim.Aircraft("Trainer").IsDisabled);
        }

        [Fact]
        public void AiSoundIsDisabledAndEnabled()
        {
            StandIn sim = new StandIn();
            string sound = Path.Combine(sim.Trainer("sound"), "sound.cfg");
            sim.Dialog.Toggle(sim.Dialog.SoundOf(sim.Aircraft("Trainer")));
            sim.Dialog.Save(false);
            Assert.True(File.Exists(sound + ".disabled"));
            Assert.False(File.Exists(sound));
            // Row 2 is Trainer Red in sorted order, and column 11 is the AI sound column.
            Assert.Equal("disabled", sim.Dialog.liveryList.Items[2].SubItems[11].Text);

            sim.Dialog.Toggle(sim.Dialog.SoundOf(sim.Aircraft("Trainer")));
            sim.Dialog.Save(false);
            Assert.True(File.Exists(sound));
            // The airliner's folder has no sound file, so it has no entry.
            Assert.Null(sim.Dialog.SoundOf(sim.Aircraft("Airliner")));
        }

        [Fact]
        public void AppendedSectionsTakeValuesSetBeforeSaving()
        {
            StandIn sim = new StandIn();
            AircraftCfg airliner = sim.Aircraft("Airliner");
            airliner.AddToeBrakes();
            airliner.AddMinThrottle();
            sim.Dialog.SetValue(airliner, airliner.GetCustomProperty("toe_brakes_scale"), "0.8");
            sim.Dialog.SetValue(airliner, airliner.GetCustomProperty("min_throttle_limit"), "-0.4");
            sim.Dialog.Save(false);

            string[] lines = File.ReadAllLines(airliner.FileName);
            // The airliner has neither section, so both are appended at the end with lower-case
            // names and a blank line between them. They carry the values set before saving.
            Assert.Equal(new[] { "[brakes]", "toe_brakes_scale=0.800", "", "[generalenginedata]", "min_throttle_limit=-0.400" },
                lines.Skip(lines.Length - 5));
        }

        [Fact]
        public void TweakWithNothingToDoLeavesTheFileAlone()
        {
            StandIn sim = new StandIn();
            AircraftCfg airliner = sim.Aircraft("Airliner");
            AircraftCfg trainer = sim.Aircraft("Trainer");
            airliner.AddRadios();
            trainer.Enable();
            trainer.AddMinThrottle();
            // The airliner already has radios, and the trainer is already enabled and has a
            // min_throttle_limit line, so none of these calls marks a file changed and Save writes
            // no backup.
            Assert.False(airliner.changed || trainer.changed);

            sim.Dialog.Save(false);
            Assert.False(File.Exists(sim.Trainer("aircraft.cfg_orig")));
            Assert.False(File.Exists(airliner.FileName + "_orig"));
        }

        [Fact]
        public void ReactivatedExitsComeBack()
        {
            StandIn sim = new StandIn();
            AircraftCfg trainer = sim.Aircraft("Trainer");
            trainer.RemoveExits();
            trainer.ReactivateExits();
            // Reactivating right after removing restores HasExits before any save, and the saved
            // file holds the plain exit count line.
            Assert.True(trainer.HasExits);
            sim.Dialog.Save(false);

            Assert.Contains("number_of_exits=1", File.ReadAllLines(sim.Trainer()));
            Assert.True(sim.Aircraft("Trainer").HasExits);
        }
    }
}
