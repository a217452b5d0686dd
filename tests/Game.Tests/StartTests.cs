/*
 * Checks the first screen after launch: every menu button is shown at its depth in the Show dump,
 * no Continue without a save, menu music plays and the player signs in.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheMenuPlaysMusicAndSignsIn()
    {
        using (var play = new Play())
        {
            string screen = play.Host.Show();
            foreach (string button in new[] { "Start", "Options", "RateGame", "SupportButton", "HeroesButton", "TwitterButton", "QuitGame" })
            {
                // The six leading spaces fix the depth of each button in the Show dump.
                Assert.Contains("      " + button + " (0.0, 0.0, 0.0) [button]", screen);
            }
            Assert.DoesNotContain("ContinueGame", screen);
            string output = play.Output();
            Assert.Contains("[audio] play menuMusic", output);
            Assert.Contains("[gamecenter] signed in", output);
        }
    }
}
