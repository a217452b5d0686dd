/*
 * Integration tests that each open a Play session in a using block, drive it with scripted "wait"
 * and "click" commands, taps and spawns, and then check the world through entity lookups by name,
 * the managers under Context.Me, the host's shown text and logged output. Tuning values are
 * written to the shared DebugEngine.Instance singleton, mostly before NewGame, though some tests
 * change them mid-game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Writes both lengths to the shared DebugEngine singleton; the first test calls it before
    /// NewGame.
    /// </summary>
    static void ShortDays(float day, float night)
    {
        DebugEngine.Instance.dayLength = day;
        DebugEngine.Instance.nightLength = night;
    }

    [Fact]
    public void NightsBringWavesAndTheLastDayWinsAFixedDaysGame()
    {
        using (var play = new Play())
        {
            ShortDays(2, 4);
            DebugEngine.Instance.daysToWin = 3;
            play.NewGame();
            Assert.Contains("\"第1天\"", play.Host.Show());
            // With 2-second days and 4-second nights, 5.5 seconds falls 3.5 seconds into the first
            // night, and exactly one enemy is expected by then.
            play.Run("wait 5.5");
            Entity enemy = play.Entities("charEnemy").Single();
            Assert.Equal(TeamID.Enemy, enemy.TeamId);
            // Y is zeroed so only the ground distance from the origin is checked.
            Assert.InRange(new Vector3(enemy.Position.x, 0, enemy.Position.z).magnitude, 20f, 35.01f);
            // At 6.5 seconds the first 6-second cycle is over, so the second day's label is
            // expected.
            play.Run("wait 1");
            Assert.Contains("\"第2天\"", play.Host.Show());
            Assert.True(Context.Me.GameplayManager.HasGameStarted());
            // The total is now 12.5 seconds, past the start of day three at 2+4+2+4 = 12, which
            // matches daysToWin of 3.
            play.Run("wait 6");
            Assert.True(Context.Me.GameplayManager.HasGameEnded());
            Assert.Contains("\"胜利!\"", play.Host.Show());
        }
    }

    [Fact]
    public void SpawnPointsComeEveryMinuteUpToFourAndEachLossHalvesTheWaves()
    {
        using (var play = new Play())
        {
            DebugEngine.Instance.spawnEnemies = false;
            play.NewGame();
            Assert.Single(play.Entities("bldEnemySpawnPoint"));
            // Expected counts are 1 at start, 2 after 60 seconds, 4 after 240 seconds and still 4
            // after 300, so four is the cap.
            play.Run("wait 60");
            Assert.Equal(2, play.Entities("bldEnemySpawnPoint").Count);
            play.Run("wait 180");
            Assert.Equal(4, play.Entities("bldEnemySpawnPoint").Count);
            play.Run("wait 60");
            Assert.Equal(4, play.Entities("bldEnemySpawnPoint").Count);
            Assert.All(play.Entities("bldEnemySpawnPoint"), p => Assert.InRange(p.Position.magnitude, 34.9f, 35.1f));

            int wave = Context.Me.EnemyWaveManager.WaveNumEnemies;
            Assert.True(wave >= 4);
            play.Entities("bldEnemySpawnPoint").First().Get<HealthComponent>().TakeDamage(1000, null);
            // Integer division is used, so a wave of 5 is expected to become 2.
            Assert.Equal(wave / 2, Context.Me.EnemyWaveManager.WaveNumEnemies);
        }
    }

    [Fact]
    public void EnemiesFightTheVillageAndTakingTheTownCenterLosesTheGame()
    {
        using (var play = new Play())
        {
            play.NewGame();
            play.Run("click Archer");
            Entity archer = play.Entities("charArcherWoman").Single();
            Entity enemy = play.Spawn("charEnemy", 20, 0, TeamID.Enemy);
            // The result is discarded, so the Output read after the wait holds only what the 15
            // seconds of combat produced.
            play.Output();
            play.Run("wait 15");
            string output = play.Output();
            Assert.Contains("[audio] play archerArrow on prjArrow", output);
            Assert.Contains("[animator] Turret trigger Attack", output);
            Assert.False(enemy.IsValidAndAlive());
            Assert.Null(archer.Get<TargetComponent>().Target);

            int population = Context.Me.PopulationManager.Population;
            archer.Get<HealthComponent>().TakeDamage(1000, null);
            Assert.Equal(population - 1, Context.Me.PopulationManager.Population);

            play.Entities("bldArcherTower").Single().Get<HealthComponent>().TakeDamage(1000, null);
            play.Run("wait 0.1");
            // Once the tower is destroyed, a building site is expected at (0, 0, -6).
            Assert.Contains(play.Entities("bldBuildingSite"), s => s.Position.Equals(new Vector3(0, 0, -6)));

            // These attack values are set after NewGame, before spawning the raider at (0, 0, 10),
            // which is expected to end the game within 6 seconds.
            DebugEngine.Instance.enemyAttack = 500;
            DebugEngine.Instance.enemyMaxAttack = 0;
            Entity raider = play.Spawn("charEnemy", 0, 10, TeamID.Enemy);
            play.Run("wait 6");
            Assert.True(Context.Me.GameplayManager.HasGameEnded());
            Assert.Contains("\"失败!\"", play.Host.Show());
        }
    }

    [Fact]
    public void MobPointsHoldTheirCreepsAndRefillThem()
    {
        using (var play = new Play())
        {
            play.NewGame();
            play.Run("wait 65");
            Assert.Single(play.Entities("crpBountyHunter"));
            Assert.Equal(2, play.Entities("crpMonster").Count);
            Assert.Contains(play.Entities("crpBountyHunter"), c => c.Position.Equals(new Vector3(25, 0, 10)));

            // No bounty hunter is expected at this second position.
            Assert.DoesNotContain(play.Entities("crpBountyHunter"), c => c.Position.Equals(new Vector3(-20, 0, -24)));
            // A respawn window of 1 to 2 seconds means the 4-second wait below leaves room for the
            // refill.
            DebugEngine.Instance.creepRespawnTimeMin = 1;
            DebugEngine.Instance.creepRespawnTimeMax = 2;
            Entity monster = play.Entities("crpMonster").First();
            monster.Get<HealthComponent>().Die();
            // The count is expected to fall as soon as Die returns, before any waiting.
            Assert.Single(play.Entities("crpMonster"));
            play.Run("wait 4");
            Assert.Equal(2, play.Entities("crpMonster").Count);
        }
    }

    [Fact]
    public void AKilledCapturableCreepJoinsTheVillageStronger()
    {
        using (var play = new Play())
        {
            play.NewGame();
            play.Run("click Warrior");
            Entity warrior = play.Entities("charWarrior").Single();
            // The monster is spawned FriendlyNeutral, and its attack and max health are read
            // before the fight so the 1.5x bonus can be checked against them.
            Entity monster = play.Spawn("crpMonster", 6, 6, TeamID.FriendlyNeutral);
            float attack = monster.Get<WeaponComponent>().AttackPower;
            float health = monster.Get<HealthComponent>().MaxHealth;
            // The warrior is tapped first and the monster second, so the order matters.
            play.Tap(warrior);
            play.Tap(monster);
            play.Run("wait 10");
            Assert.True(monster.IsValidAndAlive());
            Assert.Equal(TeamID.Friendly, monster.TeamId);
            Assert.Equal(attack * 1.5f, monster.Get<WeaponComponent>().AttackPower);
            Assert.Equal(health * 1.5f, monster.Get<HealthComponent>().CurHealth);
        }
    }

    [Fact]
    public void AnIdleVillagerWorksAFarmUntilItIsSpent()
    {
        using (var play = new Play())
        {
            DebugEngine.Instance.spawnEnemies = false;
            play.NewGame();
            play.Run("click Villager", "click Building", "click bldFarm", "wait 1");
            // The villager may spawn under either entity name, so both lists are joined and
            // exactly one is required.
            Entity villager = play.Entities("charVillager").Concat(play.Entities("charVillagerFemale")).Single();
            Entity farm = play.Entities("bldFarm").Single();
            Assert.Same(villager, farm.Get<BuildingResourceComponent>().Worker);
            Assert.Equal(ResourceType.Food, villager.Get<CharacterResourceComponent>().ResourceType);
            int food = Context.Me.ResourceManager.Food;
            play.Run("wait 5");
            // At least 9 food is expected from 5 seconds of work, and the villager should stand
            // within 0.5 units of the farm.
            Assert.True(Context.Me.ResourceManager.Food >= food + 9);
            Assert.True((villager.Position - farm.Position).magnitude < 0.5f);

            play.Run("wait 100");
            // After 100 more seconds the total gain is expected to be exactly 200, and the
            // villager is idle again, so the farm is spent.
            Assert.Equal(food + 200, Context.Me.ResourceManager.Food);
            Assert.True(EntityUtils.IsIdleVillager(villager));
        }
    }

    [Fact]
    public void BuildingTheFinalShipWinsTheGame()
    {
        using (var play = new Play())
        {
            play.NewGame();
            // A purchase event is sent before the build clicks.
            Context.Me.EventManager.SendEvent(EventId.IAPConsumablePurchased, "com.dralenia.vikingvillage.tip.4");
            play.Run("click Building", "click bldFinalShip", "wait 0.1");
            Assert.True(SceneObjectContainer.Instance.FinalShip.activeSelf);
            Assert.Contains("\"胜利!\"", play.Host.Show());
            // Each stat is expected to be exactly 1 after this single game.
            Assert.Equal(1, Context.Me.StatsManager.GetAllTimeStat("stat_gamesEnded"));
            Assert.Equal(1, Context.Me.StatsManager.GetCurrentStat("stat_gamesStarted"));
        }
    }
}
