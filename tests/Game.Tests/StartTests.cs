/*
 * Drives the game from its main list into the Sample pack, then restarts and checks that saved
 * options carry over and that the main list offers to continue.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void MainListThenSamplePackThenRestartFromSave()
        {
            Start();
            string screen = Game.Screen();
            foreach (string shown in new[] { "\"My Collection\"", "\"Daily Puzzle\"", "\"Sample\"", "\"Shop\"", "\"Your Photo\"", "\"Manage Packs\"" })
                Assert.Contains(shown, screen);
            Tap("Sample");
            screen = Game.Screen();
            Assert.Contains("Header \"Sample\"", screen);
            Assert.Contains("\"A quiet lake at sunrise\"", screen);
            Assert.Equal(12, Packs.CurrentPackDataGroup.ListChildren.Count);

            // Set before Restart so the checks below show that the value persisted rather than
            // being reset.
            Globals.TheOptions.InProgress = "sample-002|";
            Restart();
            // Expected to be 2: one count from Start and one from Restart.
            Assert.Equal(2, Globals.TheOptions.Launches);
            Assert.Equal("sample-002|", Globals.TheOptions.InProgress);
            Assert.Contains("\"Continue Playing\"", Game.Screen());
        }
    }
}
