/*
 * Checks store and platform actions from the menu: declined and approved purchases, the locks they
 * control, leaderboard reports, phone-only buttons, rating, links, quitting, and remote settings
 * read from the data folder. Play turns purchase approval off, so tests that buy set it on before
 * their first click, and the approved tests restart on the same folder to check that the unlock is
 * kept.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
    [Fact]
    public void TheFreeVersionStaysLockedWhenPurchasesFail()
    {
        using (var play = new Play())
        {
            play.Run("click SupportButton", "click Tip1", "click SupportClose", "click HeroesButton", "click Player_King", "click HeroesClose", "click UnlockFullVersion");
            string output = play.Output();
            Assert.Contains("[store] purchase com.dralenia.vikingvillage.tip.1: declined", output);
            Assert.Contains("[store] purchase unlock.full.game: declined", output);
            Assert.Contains("UnlockFullVersion (0.0, 0.0, 0.0) [button]", play.Host.Show());
            Assert.False(DebugEngine.Instance.IsUnlockedVersion());
            Assert.False(DebugEngine.Instance.IsIAPNonConsumableUnlocked("Player_King"));
            // Declined purchases grant nothing: food stays at 0, as no game has started.
            Assert.Equal(0, Context.Me.ResourceManager.Food);

            play.Run("click Start", "click Peaceful", "click ToggleHard");
            // Without the unlock Peaceful stays covered and ToggleHard stays locked.
            Assert.Contains("Peaceful is covered by BuyFullVersionText", play.Output());
            Assert.Contains("ToggleHard (0.0, 0.0, 0.0) [toggle off locked]", play.Host.Show());
        }
    }

    [Fact]
    public void ApprovedPurchasesUnlockTheGameAndRewardTips()
    {
        using (var play = new Play())
        {
            // Set before the clicks, so each purchase goes through.
            UnityPurchasing.ApprovePurchases = true;
            play.Run("click SupportButton", "click Tip1", "click SupportClose", "click UnlockFullVersion", "click HeroesButton", "click Player_Wizard");
            // The approved tip gives 100 food.
            Assert.Equal(100, Context.Me.ResourceManager.Food);
            Assert.Contains("Purchased com.dralenia.vikingvillage.tip.1", play.Host.Show());
            Assert.Contains("\"已解锁\"", play.Host.Show());

            // A restart on the same data folder must still find the full version unlocked, so
            // Infinite and Hard can be chosen.
            using (var again = new Play(play.DataPath))
            {
                Assert.True(DebugEngine.Instance.IsUnlockedVersion());
                again.Run("click Start", "click ToggleHard", "click Infinite", "wait 0.2");
                Assert.True(Context.Me.GameplayManager.IsGameModeInfiniteDays());
                Assert.True(Context.Me.GameplayManager.IsDifficultyHard());
            }
        }
    }

    [Fact]
    public void ALostInfiniteGameReportsItsDays()
    {
        using (var play = new Play())
        {
            UnityPurchasing.ApprovePurchases = true;
            play.Run("click UnlockFullVersion", "click Start", "click ToggleNormal", "click Infinite", "wait 0.2");
            // Losing the infinite game on its first day reports a score of 1 to the leaderboard
            // for infinite days.
            play.Entities("bldTownCenter")[0].Get<HealthComponent>().TakeDamage(1000, null);
            Assert.Contains("[gamecenter] report score 1 to vikingvillage.leaderboard.infinite.days.free", play.Output());
        }
    }

    [Fact]
    public void OnAPhoneTheLeaderboardOpensAfterSignIn()
    {
        // On the phone platform the leaderboard and achievement buttons work after sign-in, and
        // there is no Quit button.
        using (var play = new Play(platform: RuntimePlatform.IPhonePlayer))
        {
            play.Run("click LeaderBoard", "click Achievements");
            string output = play.Output();
            Assert.Contains("[gamecenter] leaderboards shown", output);
            Assert.Contains("[gamecenter] achievements shown", output);
            Assert.DoesNotContain("QuitGame", play.Host.Show());
        }
    }

    [Fact]
    public void RateTwitterAndQuitDoWhatTheySay()
    {
        using (var play = new Play())
        {
            play.Run("click RateGame", "click TwitterButton");
            // Execute returns false here, as the quit click ends the run.
            Assert.False(play.Host.Execute("click QuitGame"));
            string output = play.Output();
            Assert.Contains("[ratebox] rate this game?", output);
            Assert.Contains("[application] open url https://twitter.com/example_studio", output);
            Assert.Contains("[application] quit", output);
        }
    }

    [Fact]
    public void RemoteSettingsChangeTheDaysToWin()
    {
        string data = Directory.CreateTempSubdirectory("game-test").FullName;
        // A remote settings file in the data folder is read at start and sets the days to win to
        // 5, shown in the menu texts.
        File.WriteAllText(Path.Combine(data, "remote_settings.json"), "{\"daysToWin\": 5}");
        using (var play = new Play(data))
        {
            play.Run("click Start");
            string screen = play.Host.Show();
            Assert.Contains("\"5 天\"", screen);
            Assert.Contains("\"在游戏中生存了5 天\"", screen);
            Assert.Equal(5, DebugEngine.Instance.GetDaysLeftToWin());
        }
    }
}
