/*
 * Checks game rules outside the screens: event dispatch while observers change, save version
 * checks, peaceful nights and hiring prices. Each game test builds its own Play on a fresh
 * temporary data folder and reads results from the shared game state after running host commands.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class RuleTests
{
    [Fact]
    public void ObserversMayComeAndGoWhileAnEventIsSent()
    {
        // A bare EventManager is used here, with no game started, so only its own dispatch order
        // is tested.
        var events = new EventManager();
        var calls = new List<string>();
        EventObserver late = (id, args) => calls.Add("late");
        EventObserver second = (id, args) => calls.Add("second");
        EventObserver first = null;
        // Declared first and assigned after so the lambda can pass itself to UnregisterObserver.
        first = (id, args) =>
        {
            calls.Add("first");
            events.UnregisterObserver(EventId.DayStarted, first);
            events.RegisterObserver(EventId.DayStarted, late);
        };
        events.RegisterObserver(EventId.DayStarted, first);
        events.RegisterObserver(EventId.DayStarted, second);

        // Changes made during a send take effect only on the next send: the first send calls first
        // and then second, even though first removed itself and added late in between; the second
        // send calls second and then late.
        events.SendEvent(EventId.DayStarted);
        events.SendEvent(EventId.DayStarted);
        Assert.Equal(new[] { "first", "second", "second", "late" }, calls);
    }

    [Fact]
    public void ASaveOfAnotherVersionStartsANewVillage()
    {
        using (var play = new Play())
        {
            play.Run("click Start", "click FixedDays", "click Warrior", "click Pause", "click Home");
            Assert.Contains("ContinueGame", play.Host.Show());
            // Overwrites the save just made by Home with only a version string, so loading it must
            // fail the version check.
            using (ES2Writer writer = ES2Writer.Create("vikingvillage.sav"))
            {
                writer.Write("beta1.0");
                writer.Save(false);
            }
            play.Run("click ContinueGame", "wait 0.2");
            Assert.Contains("[error] 保存游戏版本不匹配", play.Output());
            // A fresh village: food back to its starting 150, one archer tower, and the warrior
            // from the overwritten save is gone.
            Assert.Equal(150, Context.Me.ResourceManager.Food);
            Assert.Single(play.Entities("bldArcherTower"));
            Assert.Empty(play.Entities("charWarrior"));
        }
    }

    [Fact]
    public void PeacefulNightsBringNoEnemies()
    {
        using (var play = new Play())
        {
            // Approval must be set before UnlockFullVersion is clicked, since the Peaceful mode
            // stays locked in the free version.
            UnityPurchasing.ApprovePurchases = true;
            DebugEngine.Instance.dayLength = 1;
            DebugEngine.Instance.nightLength = 3;
            play.Run("click UnlockFullVersion", "click Start", "click Peaceful", "wait 8");
            Assert.True(Context.Me.GameplayManager.IsGameModePeaceful());
            // With days of 1 second and nights of 3, the 8 second wait covers two full cycles, so
            // at least two days and the nights between them have passed.
            Assert.True(Context.Me.GameplayManager.Days >= 2);
            Assert.Empty(play.Entities("charEnemy"));
        }
    }

    [Fact]
    public void AHireNeedsItsPriceAndACaptureHappensOnce()
    {
        using (var play = new Play())
        {
            play.NewGame();
            play.Run("click Warrior", "click Villager");
            Entity hunter = play.Spawn("crpBountyHunter", 10, 10, TeamID.FriendlyNeutral);
            // The same hire request is sent twice; the second send must neither charge again nor
            // change the team.
            Context.Me.EventManager.SendEvent(EventId.EntityHireRequested, hunter);
            Context.Me.EventManager.SendEvent(EventId.EntityHireRequested, hunter);
            Assert.Equal(TeamID.Friendly, hunter.TeamId);
            // Gold starts at 50, the warrior costs 10, leaving 40; one hire costs 30, leaving 10.
            Assert.Equal(40 - 30, Context.Me.ResourceManager.Gold);

            Entity second = play.Spawn("crpBountyHunter", 12, 10, TeamID.FriendlyNeutral);
            // With only 10 gold left the 30 gold price cannot be paid, so this hunter stays
            // neutral and the gold is unchanged.
            Context.Me.EventManager.SendEvent(EventId.EntityHireRequested, second);
            Assert.Equal(TeamID.FriendlyNeutral, second.TeamId);
            Assert.Equal(10, Context.Me.ResourceManager.Gold);
            Context.Me.EventManager.SendEvent(EventId.TriggerZoneActionPerformed, hunter, "bountyHunter");
            Assert.Equal(TeamID.FriendlyNeutral, second.TeamId);
        }
    }
}
