using Microsoft.Win32;
using Xunit;

namespace BelriVik.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsSurviveARestart()
        {
            var tracker = new Tracker();
            tracker.PilotName = "Anna";
            tracker.PilotID = "A1";
            tracker.httpPort = 55123;
            tracker.IsSpeedImperial = false;
            tracker.SaveConfig();
            var restarted = new Tracker();
            Assert.Equal("Anna", restarted.PilotName);
            Assert.Equal(55123, restarted.httpPort);
            Assert.False(restarted.IsSpeedImperial);
        }
    }
}
