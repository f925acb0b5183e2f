/*
 * Checks which monoff.cfg a Settings instance reads and writes, the program folder's or the one in
 * the run's local data, and how Load treats files written by hand.
 */
using System.IO;
using Xunit;

namespace Monitor_Off.Tests
{
    /// <summary>
    /// Where Settings reads and writes monoff.cfg.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void ProgramFolderFile_IsUsedWhileItPointsToItself_ThenHandsOverToTheLocalFile()
        {
            using (Run run = new Run())
            {
                string folder = Path.Combine(run.Home, "program");
                Directory.CreateDirectory(folder);
                Settings settings = new Settings(Settings.LOCATION.FORCE_APPFOLDER, folder);
                settings.iDelayToOff = 42;
                settings.Save();
                // A file in the folder that records saving there is read back by AUTO from that
                // folder.
                Assert.Equal(42, new Settings(Settings.LOCATION.AUTO, folder).iDelayToOff);
                Assert.Contains("<DelayToOff>42</DelayToOff>", File.ReadAllText(Path.Combine(folder, "monoff.cfg")));

                // After the move the folder's file only records False, so AUTO from the folder
                // follows it to the local file, where the new value 7 is found.
                Assert.True(settings.ChangeSaveLocation(false));
                settings.iDelayToOff = 7;
                settings.Save();
                Assert.Contains("<SaveSettingsInProgramFolder>False</SaveSettingsInProgramFolder>", File.ReadAllText(Path.Combine(folder, "monoff.cfg")));
                Assert.Equal(7, new Settings(Settings.LOCATION.AUTO, folder).iDelayToOff);
                Assert.Contains("<DelayToOff>7</DelayToOff>", run.Config());
            }
        }

        [Fact]
        public void FileWithoutWhitespaceBetweenElements_IsReadWhole()
        {
            using (Run run = new Run())
            {
                Settings settings = Run.Settings();
                File.WriteAllText(run.ConfigFile(),
                    "<Alsalio><Monitor_Off_Utility_Settings><PosX>5</PosX><DelayToOff>25</DelayToOff></Monitor_Off_Utility_Settings></Alsalio>");
                // Elements with no whitespace between them are still read, both PosX 5 and
                // DelayToOff 25.
                Assert.Equal(Settings.IO_ERROR.OK, settings.Load());
                Assert.Equal(5, settings.iPosX);
                Assert.Equal(25, settings.iDelayToOff);
            }
        }

        [Fact]
        public void CorruptFile_GivesTheDefaults()
        {
            using (Run run = new Run())
            {
                Settings settings = Run.Settings();
                File.WriteAllText(run.ConfigFile(),
                    "<Alsalio>\n<PosX>5</PosX>\n<DelayToOff>soon</DelayToOff>\n</Alsalio>");
                // One bad value spoils the whole file: PosX, though 5 is valid, falls back to the
                // default 50 along with DelayToOff's 10.
                Assert.Equal(Settings.IO_ERROR.CORRUPT, settings.Load());
                Assert.Equal(50, settings.iPosX);
                Assert.Equal(10, settings.iDelayToOff);
            }
        }
    }
}
