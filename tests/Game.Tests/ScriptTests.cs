/*
 * Checks in-game behaviour driven by components and behaviour tasks: tower shots, damage rewards,
 * enemy spawns, task results, effect pooling, and sound and music switches. Each test starts a
 * game through Play, acts on entities directly or through host commands, and reads the printed
 * lines and component values; tests of stored options reopen a second Play on the same data
 * folder.
 */
using System.Linq;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

public class ScriptTests
{
    [Fact]
    public void TheArcherTowerShootsArrowsThatHitWithBlood()
    {
        using (var play = new Play())
        {
            play.NewGame();
            // The enemy is placed south of the tower at (0, 0, -6), so its arrows must fly toward
            // lower z.
            Entity enemy = play.Spawn("charEnemy", 0, -14, TeamID.Enemy);
            // Reading Output here empties it so the next check sees only the attack started by the
            // wait.
            play.Output();
            play.Run("wait 0.2");
            Assert.Contains("[animator] Turret trigger Attack", play.Output());
            Entity arrow = Player.Find("prjArrow").GetComponent<EntityRef>().Entity;
            Vector3 start = arrow.Position;
            play.Run("wait 0.1");
            Assert.True(arrow.Position.z < start.z);
            play.Run("wait 0.5");
            // The arrow is inactive once it hits, and the hit leaves damage and a blood effect.
            Assert.False(arrow.IsActive);
            Assert.True(enemy.Get<HealthComponent>().CurHealth < enemy.Get<HealthComponent>().MaxHealth);
            Assert.Contains("vfxBloodSplatter", play.Host.Show());
        }
    }

    [Fact]
    public void EnemiesThudWhenHitAndRewardWhenKilled()
    {
        using (var play = new Play())
        {
            play.NewGame();
            Entity enemy = play.Spawn("charEnemy", 30, 30, TeamID.Enemy);
            Entity tower = play.Entities("bldArcherTower").Single();
            int food = Context.Me.ResourceManager.Food;
            // A non-lethal hit plays the thud sound; the second hit of 100 kills and pays 5 food
            // and 2 gold, with gold still at its starting 50 since nothing was bought.
            enemy.Get<HealthComponent>().TakeDamage(10, tower);
            Assert.Contains("[audio] play thuds on charEnemy", play.Output());
            enemy.Get<HealthComponent>().TakeDamage(100, tower);
            Assert.Equal(food + 5, Context.Me.ResourceManager.Food);
            Assert.Equal(50 + 2, Context.Me.ResourceManager.Gold);
        }
    }

    [Fact]
    public void ADamagedSpawnPointSpawnsAnEnemyNearIt()
    {
        using (var play = new Play())
        {
            play.NewGame();
            Entity spawnPoint = play.Entities("bldEnemySpawnPoint").Single();
            // Any damage to the spawn point releases one enemy, placed between 2 and 5 units from
            // it.
            spawnPoint.Get<HealthComponent>().TakeDamage(10, null);
            Entity enemy = play.Entities("charEnemy").Single();
            Assert.Equal(TeamID.Enemy, enemy.TeamId);
            Assert.InRange((enemy.Position - spawnPoint.Position).magnitude, 2f, 5f);
            play.Run("wait 0.1");
            // After a frame the new enemy stands on the ground at height 0.
            Assert.Equal(0f, enemy.Position.y);
        }
    }

    [Fact]
    public void TasksTurnToTheTargetAndWalkBackToTheStandGroundPlace()
    {
        using (var play = new Play())
        {
            play.NewGame();
            play.Run("click Warrior");
            Entity warrior = play.Entities("charWarrior").Single();
            play.Tap(warrior);
            // The selected warrior has no target yet, so the turning task fails.
            Assert.Equal(Status.Failure, play.Host.RunTask("RotateTowardsTargetAction"));

            // The monster is put 1.5 units south of the warrior and made its target by the tap, so
            // the task must turn the warrior to face it.
            Entity monster = play.Spawn("crpMonster", warrior.Position.x, warrior.Position.z - 1.5f, TeamID.FriendlyNeutral);
            play.Tap(monster);
            play.Run("task RotateTowardsTargetAction");
            Assert.Contains("[host] task RotateTowardsTargetAction: Success", play.Output());
            Assert.True(EntityUtils.IsTargetInFront(warrior, monster.Position));

            play.Run("tap 12 -12", "wait 4");
            // The stand-ground place is taken after the move to (12, 0, -12) ends; the warrior is
            // then moved away so the task has a distance to walk back.
            Vector3 standGround = warrior.Get<StanceComponent>().StandGroundPosition;
            warrior.Get<MoveComponent>().StartMovingTo(new Vector3(12, 0, 0));
            play.Run("wait 5", "task RunTowardsStandGroundPos", "wait 5");
            Assert.Contains("[host] task RunTowardsStandGroundPos: Success", play.Output());
            Assert.True((warrior.Position - standGround).magnitude < 0.1f);
        }
    }

    [Fact]
    public void AnEffectGoesAfterItsDurationAndIsReused()
    {
        using (var play = new Play())
        {
            play.NewGame();
            // The effect stays active at 0.9 seconds and is gone by 1.1, so its duration falls
            // between the two.
            Entity first = Context.Me.SpawnManager.SpawnVFX("vfxBloodSplatter", new Vector3(1, 1, 1), Quaternion.identity);
            play.Run("wait 0.9");
            Assert.True(first.IsActive);
            play.Run("wait 0.2");
            Assert.False(first.IsActive);
            Entity second = Context.Me.SpawnManager.SpawnVFX("vfxBloodSplatter", new Vector3(2, 1, 2), Quaternion.identity);
            // The freed effect is reused for the next request and moved to the new position.
            Assert.Same(first, second);
            Assert.Equal(new Vector3(2, 1, 2), second.Get<VFXComponent>().ViewGO.transform.position);
        }
    }

    [Fact]
    public void SoundAndMusicSwitchesHoldAcrossRestarts()
    {
        using (var play = new Play())
        {
            // Both switches are turned off from the menu before any game, so the following game
            // must print no sound.
            play.Run("click Options", "click SFX", "click Music");
            Assert.False(SceneObjectContainer.Instance.EverLoopController.activeSelf);
            play.Output();
            play.Run("click OptionsClose", "click Start", "click FixedDays", "click Warrior");
            Assert.DoesNotContain("[audio]", play.Output());

            // A restart on the same folder keeps both off: no menu music at start and no loop
            // after a frame; turning them back on brings the music back.
            using (var again = new Play(play.DataPath))
            {
                Assert.DoesNotContain("[audio]", again.Output());
                again.Run("wait 0.1");
                Assert.False(SceneObjectContainer.Instance.EverLoopController.activeSelf);
                again.Run("click Options", "click SFX", "click Music");
                Assert.True(SceneObjectContainer.Instance.EverLoopController.activeSelf);
                Assert.Contains("[audio] play menuMusic", again.Output());
            }
        }
    }

    [Fact]
    public void MenuMusicFadesInAndOutInAGame()
    {
        using (var play = new Play())
        {
            // The music source is private, so it is read by reflection to check the volume
            // directly.
            AudioSource music = (AudioSource)typeof(SFXEngine).GetField("musicAudioSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(SFXEngine.Instance);
            // At start the menu music is nearly silent and fades to full volume within 2.1
            // seconds.
            Assert.True(music.volume < 0.1f);
            play.Run("wait 2.1");
            Assert.Equal(1f, music.volume);
            play.NewGame();
            // NewGame includes a half-second wait, so the fade out is partway when checked, and
            // silent 1.6 seconds later.
            Assert.InRange(music.volume, 0.5f, 0.9f);
            play.Run("wait 1.6");
            Assert.Equal(0f, music.volume);
        }
    }
}
