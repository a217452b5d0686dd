/*
 * Drives the game through its screens by host clicks, taps, waits and key presses, and checks both
 * the text screen dump from Show and the game state. The tests cover mode locks, saving and
 * continuing, unit prices and the population cap, building sites, unit movement and hiring, pause
 * and options, camera views, the tutorial sequence and game over. Each test owns a Play with a
 * fresh temporary data folder, and option tests open a second Play on the same folder to see what
 * was written to disk.
 */
using System.Linq;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void NewGameShowsTheHudAndBuildsTheVillageCenter()
    {
        using (var play = new Play())
        {
            // In the free version Infinite is covered by the buy text and ToggleHard is locked, so
            // both clicks only print why they did nothing.
            play.Run("click Start", "click Infinite", "click ToggleHard");
            string output = play.Output();
            Assert.Contains("Infinite is covered by BuyFullVersionText", output);
            Assert.Contains("ToggleHard is locked", output);
            Assert.Contains("ToggleHard (0.0, 0.0, 0.0) [toggle off locked]", play.Host.Show());

            // Peaceful is also locked in the free version, so this click does nothing and
            // FixedDays starts the game; the half-second wait lets the village appear.
            play.Run("click Peaceful", "click FixedDays", "wait 0.5");
            Assert.True(Context.Me.GameplayManager.IsGameModeFixedDays());
            string screen = play.Host.Show();
            // No units yet against a starting cap of 2.
            Assert.Contains("PopulationText (0.0, 0.0, 0.0) \"0 / 2\"", screen);
            // The leading newline anchors each name at the start of a line, so the match is the
            // entity line and not a substring of another name; the positions place the tower 6
            // south and the first site 6 east of the town center.
            Assert.Contains("\nbldTownCenter (0.0, 0.0, 0.0)", screen);
            Assert.Contains("\nbldArcherTower (0.0, 0.0, -6.0)", screen);
            Assert.Contains("\nbldBuildingSite (6.0, 0.0, 0.0)", screen);
            Assert.DoesNotContain("ScreenStartMenu", screen);
        }
    }

    [Fact]
    public void HomeSavesAndContinueBringsTheGameBack()
    {
        using (var play = new Play())
        {
            play.NewGame();
            // The three second wait lets the house finish so its position and the resource totals
            // are final before saving.
            play.Run("click Warrior", "click Building", "click bldHouse", "wait 3");
            Entity warrior = play.Entities("charWarrior").Single();
            int food = Context.Me.ResourceManager.Food, wood = Context.Me.ResourceManager.Wood;
            Vector3 house = play.Entities("bldHouse").Single().Position;

            // Home saves and leaves to the menu, which removes the game's units, so the warrior
            // list is empty until the save is loaded.
            play.Run("click Pause", "click Home", "wait 0.5");
            string menu = play.Host.Show();
            Assert.Contains("ContinueGame (0.0, 0.0, 0.0) [button]", menu);
            Assert.Empty(play.Entities("charWarrior"));

            play.Run("click ContinueGame", "wait 0.2");
            Assert.Equal(house, play.Entities("bldHouse").Single().Position);
            Assert.Single(play.Entities("bldTownCenter"));
            Assert.Single(play.Entities("bldArcherTower"));
            // The restored warrior is a new entity, so its position is compared within a unit of
            // the old one rather than by identity.
            Assert.True((play.Entities("charWarrior").Single().Position - warrior.Position).magnitude < 1f);
            Assert.Equal(1, Context.Me.GameplayManager.Days);
            Assert.Equal(food, Context.Me.ResourceManager.Food);
            Assert.Equal(wood, Context.Me.ResourceManager.Wood);
            // One warrior against a cap of 7: the base 2 plus the house built before saving.
            Assert.Contains("PopulationText (0.0, 0.0, 0.0) \"1 / 7\"", play.Host.Show());
            Assert.Contains("DayText (0.0, 0.0, 0.0) \"第1天\"", play.Host.Show());
        }
    }

    [Fact]
    public void UnitsCostTheirPriceUpToThePopulationCap()
    {
        using (var play = new Play())
        {
            play.NewGame();
            // A villager costs 20 food and a warrior 30 food and 10 gold, so food goes 150 to 100
            // and gold 50 to 40, and the two units fill the cap of 2.
            play.Run("click Villager", "click Warrior");
            Assert.Contains("[audio] play spawnedWarrior on charWarrior", play.Output());
            Entity warrior = play.Entities("charWarrior").Single();
            Assert.True(warrior.Position.magnitude < 5f);
            Assert.Equal(150 - 20 - 30, Context.Me.ResourceManager.Food);
            Assert.Equal(50 - 10, Context.Me.ResourceManager.Gold);
            Assert.Contains("\"2 / 2\"", play.Host.Show());

            // At the cap the archer is refused, no food is taken and the full-population hint is
            // shown.
            play.Run("click Archer");
            Assert.Empty(play.Entities("charArcherWoman"));
            Assert.Equal(100, Context.Me.ResourceManager.Food);
            Assert.Contains("PopulationLimitText (0.0, 0.0, 0.0) \"人口已满，建造房屋\"", play.Host.Show());

            // Eleven houses are spawned directly, and one is killed to show that only living
            // houses count; the cap still reads 50, so it tops out there however many houses
            // stand.
            Entity[] houses = Enumerable.Range(0, 11).Select(i => Context.Me.SpawnManager.SpawnBuilding("bldHouse", new Vector3(i, 0, 30), 0, false)).ToArray();
            houses[0].Get<HealthComponent>().Die();
            Assert.Contains("\"2 / 50\"", play.Host.Show());
        }
    }

    [Fact]
    public void BuildingFillsTheSelectedSiteAndOpensItsNeighbours()
    {
        using (var play = new Play())
        {
            play.NewGame();
            // Opening the build menu selects an empty site, whose position is kept to check where
            // the building goes.
            play.Run("click Building");
            Assert.Contains("BuildMenu", play.Host.Show());
            Entity site = Context.Me.SelectionManager.SelectedEntity;
            Assert.True(site.IsBuildingType(BuildingType.EmptySite, TeamID.Friendly));
            Vector3 cell = site.Position;
            int sites = play.Entities("bldBuildingSite").Count;

            play.Run("click bldLumberMill");
            Assert.Equal(cell, play.Entities("bldLumberMill").Single().Position);
            Assert.Equal(150 - 20, Context.Me.ResourceManager.Food);
            Assert.Equal(150 - 10, Context.Me.ResourceManager.Wood);
            // Building on the only site leaves none until the build menu is opened again, which
            // then offers more sites than before.
            Assert.Empty(play.Entities("bldBuildingSite"));
            play.Run("click Building");
            Assert.True(play.Entities("bldBuildingSite").Count > sites);

            play.Tap(play.Entities("bldBuildingSite").First());
            // The final ship is too expensive at this point, so nothing is built and food stays at
            // 130.
            play.Run("click bldFinalShip");
            Assert.Empty(play.Entities("bldFinalShip"));
            Assert.Equal(130, Context.Me.ResourceManager.Food);
        }
    }

    [Fact]
    public void UnitsWalkWhereTappedAndCreepsCanBeHired()
    {
        using (var play = new Play())
        {
            play.NewGame();
            play.Run("click Warrior");
            Entity warrior = play.Entities("charWarrior").Single();
            // Tapping a unit selects it, so the next ground tap becomes its move order; eight
            // seconds is enough to arrive within half a unit.
            play.Tap(warrior);
            Assert.Same(warrior, Context.Me.SelectionManager.SelectedEntity);
            play.Run("tap 10 20", "wait 8");
            Assert.True((warrior.Position - new Vector3(10, 0, 20)).magnitude < 0.5f);

            Entity hunter = play.Spawn("crpBountyHunter", 14, 20, TeamID.FriendlyNeutral);
            // With the warrior selected, tapping a neutral creep makes it the warrior's target and
            // brings up the Hire button.
            play.Tap(hunter);
            Assert.Same(hunter, warrior.Get<TargetComponent>().Target);
            Assert.Contains("Hire (0.0, 0.0, 0.0) [button]", play.Host.Show());
            play.Run("click Hire");
            Assert.Equal(TeamID.Friendly, hunter.TeamId);
            // Gold was 50, minus 10 for the warrior, minus 30 for the hire.
            Assert.Equal(40 - 30, Context.Me.ResourceManager.Gold);
            // The leading space keeps this from matching another name ending in Hire.
            Assert.DoesNotContain(" Hire (", play.Host.Show());
        }
    }

    [Fact]
    public void PauseStopsTheWorldAndOptionsLastAcrossRestarts()
    {
        using (var play = new Play())
        {
            play.NewGame();
            play.Run("click Warrior");
            Entity warrior = play.Entities("charWarrior").Single();
            play.Tap(warrior);
            // The ground tap starts a walk, so the unchanged position during the paused second
            // shows the world is stopped.
            play.Run("tap 20 20", "click Pause");
            Assert.Contains("PausePopup", play.Host.Show());
            Vector3 pos = warrior.Position;
            play.Run("wait 1");
            Assert.Equal(pos, warrior.Position);
            play.Run("click Resume", "wait 1");
            Assert.NotEqual(pos, warrior.Position);
            // Cancel opens the pause popup, and a second cancel after the toggles closes it.
            play.Run("key cancel");
            Assert.Contains("PausePopup", play.Host.Show());
            play.Run("click Music", "click SFX", "click Tips", "key cancel");
            Assert.DoesNotContain("PausePopup", play.Host.Show());
            play.Output();
            play.Run("click Warrior");
            // With SFX off the new warrior plays no spawn sound, and with Music off the loop
            // object is inactive; Output was read just before so only this click's lines are
            // checked.
            Assert.DoesNotContain("[audio]", play.Output());
            Assert.False(SceneObjectContainer.Instance.EverLoopController.activeSelf);

            // A second Play on the same data folder starts the program again and must read back
            // the three switches turned off above.
            using (var again = new Play(play.DataPath))
            {
                Assert.DoesNotContain("[audio] play menuMusic", again.Output());
                again.Run("click Options");
                string screen = again.Host.Show();
                Assert.Contains("Music (0.0, 0.0, 0.0) [toggle off]", screen);
                Assert.Contains("SFX (0.0, 0.0, 0.0) [toggle off]", screen);
                Assert.Contains("Tips (0.0, 0.0, 0.0) [toggle off]", screen);
            }
        }
    }

    [Fact]
    public void ViewToggleFollowsTheSelectedUnitUntilCancel()
    {
        using (var play = new Play())
        {
            play.NewGame();
            // With nothing selected the toggle leaves the camera top-down.
            play.Run("click ViewToggle");
            Assert.True(Context.Me.GameplayManager.IsTopDownView());

            play.Run("click Warrior");
            play.Tap(play.Entities("charWarrior").Single());
            play.Run("click ViewToggle");
            Assert.True(Context.Me.GameplayManager.IsThirdPersonView());
            // Third-person view follows the selected warrior low to the ground; cancel returns it
            // to the top-down height of 40.
            Assert.True(Camera.main.transform.position.y < 10f);
            play.Run("key cancel");
            Assert.True(Context.Me.GameplayManager.IsTopDownView());
            Assert.Equal(40f, Camera.main.transform.position.y);
        }
    }

    [Fact]
    public void TutorialTipsComeInOrderAndCloseOnTheirAction()
    {
        using (var play = new Play())
        {
            play.NewGame();
            // Each wait gives the next tip its delay; a tip is replaced only after its action is
            // done, so the steps must follow this order.
            play.Run("wait 3.5");
            Assert.Contains("战士按钮", play.Host.Show());
            play.Run("click Warrior", "wait 2.5");
            Assert.Contains("在一个空地上", play.Host.Show());
            // The site tip also turns on the selector that marks the site to build on.
            Assert.True(Utils.FindGameObject(SceneObjectContainer.Instance.Selectors, "TutorialSiteSelector").activeSelf);
            play.Run("click Building", "click bldHouse", "wait 2.5");
            Assert.Contains("村民按钮", play.Host.Show());
            play.Run("click Villager", "wait 2.5");
            Assert.Contains("地面上的任何地方", play.Host.Show());
            play.Tap(play.Entities("charWarrior").Single());
            play.Run("tap 15 15", "wait 2.5");
            Assert.Contains("切换视图", play.Host.Show());
            play.Run("click ViewToggle", "wait 4.5");
            Assert.Contains("回到俯视视图", play.Host.Show());
            play.Run("key cancel", "wait 1.5");
            Assert.Contains("收集资源", play.Host.Show());
        }
    }

    [Fact]
    public void WithoutAViewButtonTheTutorialEndsAfterItsOwnDelay()
    {
        using (var play = new Play())
        {
            // With the view button hidden off mobile, the view steps of the tutorial are skipped
            // and the last tip comes after a short delay of its own.
            DebugEngine.Instance.showToggleViewButtonOnNonMobilePlatform = false;
            play.NewGame();
            play.Run("click Warrior", "wait 2.5", "click Building", "click bldHouse", "wait 2.5", "click Villager", "wait 2.5");
            play.Tap(play.Entities("charWarrior").Single());
            play.Run("tap 15 15", "wait 1.1");
            Assert.Contains("收集资源", play.Host.Show());
        }
    }

    [Fact]
    public void GameOverShowsTheResultAndExitForgetsTheGame()
    {
        using (var play = new Play())
        {
            play.NewGame();
            // 1000 damage destroys the town center, which ends the game on its first day.
            play.Entities("bldTownCenter").Single().Get<HealthComponent>().TakeDamage(1000, null);
            play.Run("wait 0.2");
            string screen = play.Host.Show();
            Assert.Contains("GameOverText (0.0, 0.0, 0.0) \"失败!\"", screen);
            Assert.Contains("DaysSurvivedText (0.0, 0.0, 0.0) \"生存了1天\"", screen);
            // The leading space keeps this from matching other names that end in Pause; the button
            // is hidden on the result screen.
            Assert.DoesNotContain(" Pause (", screen);
            play.Run("click Exit", "wait 0.2");
            screen = play.Host.Show();
            Assert.Contains("Start (0.0, 0.0, 0.0) [button]", screen);
            // Exit drops the save, so the menu has no Continue button.
            Assert.DoesNotContain("ContinueGame", screen);
        }
    }
}
