using System.IO;
using Xunit;

namespace Monitor_Off.Tests
{
    /// <summary>
    /// Job 3: where Settings reads and writes monoff.cfg.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void CorruptFile_GivesTheDefaults()
        {
            using (Run run = new Run())
            {
                Settings settings = Run.Settings();
                File.WriteAllText(Path.Combine(run.Home, "data", "Alsalio", "Monitor Off Utility", "monoff.cfg"),
                    "<Alsalio>\n<PosX>5</PosX>\n<DelayToOff>soon</DelayToOff>\n</Alsalio>");
                Assert.Equal(Settings.IO_ERROR.CORRUPT, settings.Load());
                Assert.Equal(50, settings.iPosX);
                Assert.Equal(10, settings.iDelayToOff);
            }
        }
    }
}
