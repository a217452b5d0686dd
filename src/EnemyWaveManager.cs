/*
 * Runs night-time enemy waves and the enemy spawn points they come from. Event handlers switch the
 * manager on at night, and off by day or when the town center falls; they also add or remove spawn
 * points. DoUpdate adds spawn points on a timer, counts down to each wave and then releases its
 * enemies one by one. The enemy count carries over between nights in lastWaveNumEnemies: it grows
 * when a wave is queued and halves when a spawn point dies. Save and Load persist the counters and
 * the shared enemy health and attack values in one fixed order.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyWaveManager : ManagerBase, ISaveable {
    private const int MAX_ENEMIES_PER_WAVE = 7;
    private const int MIN_SECONDS_UNTIL_NEXT_WAVE = 2;
    private const int MAX_SECONDS_UNTIL_NEXT_WAVE = 10;
    private const int SECONDS_TO_DECREASE_EVERY_WAVE = 1;
    private const int NUM_SECONDS_TILL_NEXT_SPAWN_POINT = 60;
    private const int NUM_SPAWN_POINTS = 4;
    /// <summary>
    /// Radius of the circle that spawn points stand on and waves come from.
    /// </summary>
    private const int WAVE_RADIUS = 35;

    /// <summary>
    /// Gate for actual enemy spawning (see CanSpawnEnemy). It is cleared by day, by End, and when a
    /// wave runs out.
    /// </summary>
    [SerializeField] private bool isWaveManagerActive;
    [SerializeField] private int secondsBeforeNextWaveStart;
    [SerializeField] private int secondsElapsed;
    [SerializeField] private float waveTimer;
    /// <summary>
    /// Running enemy count that carries across waves. It is kept as a float so fractional per-wave
    /// increments add up, and it is floored whenever it is read as a count.
    /// </summary>
    [SerializeField] private float lastWaveNumEnemies;
    [SerializeField] private float currentWaveNumEnemies;
    [SerializeField] private float secondsBeforeNextEnemySpawn;
    [SerializeField] private bool isWaveActive;
    [SerializeField] private int numSpawnPointsCreated;
    [SerializeField] private int numSpawnPointsDestroyed;
    [SerializeField] private float numSecondsBeforeNextSpawnPoint;

    private List<Entity> enemySpawnPoints;

    public int WaveNumEnemies {
        get { return Mathf.FloorToInt(lastWaveNumEnemies); }
    }

    public EnemyWaveManager() { }

    #region MonoBehaviour
    public override void Initialize() {
        enemySpawnPoints = new List<Entity>();
        // Reset runs only after the list exists, because it walks enemySpawnPoints.
        Reset();
    }
    #endregion

    #region Events
    public override void RegisterEvents() {
        Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.BuildingTownCenterDestroyed, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.BuildingEnemySpawnPointDestroyed, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.DayStarted, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.NightStarted, OnEvent);
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        switch (eventId) {
            case EventId.NightStarted:
                isWaveManagerActive = true;
                // Each night starts the countdown with the minimum delay. QueueNextWave also fixes
                // this wave's size and grows the next one.
                QueueNextWave(MIN_SECONDS_UNTIL_NEXT_WAVE);
                break;
            case EventId.DayStarted:
                isWaveManagerActive = false;
                break;
            case EventId.GameStarted:
                CreateNextEnemySpawnPoint();
                break;
            case EventId.BuildingTownCenterDestroyed:
                End();
                break;
            case EventId.BuildingEnemySpawnPointDestroyed:
                SpawnPointDestroyed(args.Entity);
                break;
        }
    }

    private void Reset() {
        if (enemySpawnPoints.Count > 0) {
            for (int i = 0; i < enemySpawnPoints.Count; i++) {
                Entity entity = enemySpawnPoints[i];
                // DestroyImmediate removes the spawn point objects at once rather than at the end
                // of the frame; the list is then replaced.
                GameObject.DestroyImmediate(entity.GO);
                enemySpawnPoints[i] = null;
            }
            enemySpawnPoints = new List<Entity>();
        }
        End();
        waveTimer = 0;
        ResetWaveEnemyCount();
        currentWaveNumEnemies = 0;
        secondsBeforeNextEnemySpawn = 0;
        isWaveActive = false;
        numSpawnPointsCreated = 0;
        numSpawnPointsDestroyed = 0;

        // Overrides the 0 written by ResetWaveEnemyCount above, so the first night wave has one
        // enemy.
        lastWaveNumEnemies = 1;
        numSecondsBeforeNextSpawnPoint = NUM_SECONDS_TILL_NEXT_SPAWN_POINT;
    }

    private void End() {
        isWaveManagerActive = false;
    }

    /// <summary>
    /// Each new spawn point takes the next of NUM_SPAWN_POINTS places spread evenly on the wave
    /// circle.
    /// </summary>
    private void CreateNextEnemySpawnPoint() {
        if (numSpawnPointsCreated >= NUM_SPAWN_POINTS) return;

        // Angles step by a quarter turn: indices 0 to 3 give 0, 90, 180 and 270 degrees. With
        // radius 35 the points land at (35,0,0), (0,0,35), (-35,0,0) and (0,0,-35).
        float angle = numSpawnPointsCreated * 2 * Mathf.PI / NUM_SPAWN_POINTS;
        Vector3 pos = new Vector3(WAVE_RADIUS * Mathf.Cos(angle), 0, WAVE_RADIUS * Mathf.Sin(angle));
        enemySpawnPoints.Add(Context.Me.SpawnManager.SpawnBuilding("bldEnemySpawnPoint", pos, 0, false, TeamID.Enemy));
        numSpawnPointsCreated++;
    }

    private void SpawnPointDestroyed(Entity entity) {
        enemySpawnPoints.Remove(entity);
        // Each lost spawn point halves the carried enemy count. For example, 3.0 becomes 1.5, so
        // the next queued wave has floor(1.5) = 1 enemy.
        ReduceWaveEnemyCount();
        numSpawnPointsDestroyed++;
        // After NUM_SPAWN_POINTS destructions the manager announces it and turns spawning off.
        // This counter is separate from how many points were created.
        if (numSpawnPointsDestroyed >= NUM_SPAWN_POINTS) {
            Context.Me.EventManager.SendEvent(EventId.AllEnemySpawnPointsDestroyed);
            End();
        }
    }

    #endregion

    public bool CanSpawnEnemy() {
        return isWaveManagerActive;
    }

    public Entity GetSpawnPoint() {
        // Random.Range with int arguments excludes the upper bound. The first spawn point is made
        // when the game starts; once all are destroyed the list is empty and this indexes out of
        // range.
        int index = Random.Range(0, enemySpawnPoints.Count);
        return enemySpawnPoints[index];
    }

    public override void DoUpdate(float dt) {
        // Runs regardless of day or night. Every 60 seconds one more spawn point is added until
        // NUM_SPAWN_POINTS exist; after that, CreateNextEnemySpawnPoint returns at once.
        numSecondsBeforeNextSpawnPoint -= dt;
        if (numSecondsBeforeNextSpawnPoint <= 0) {
            CreateNextEnemySpawnPoint();
            numSecondsBeforeNextSpawnPoint = NUM_SECONDS_TILL_NEXT_SPAWN_POINT;
        }

        if (isWaveActive) {
            secondsBeforeNextEnemySpawn -= dt;
            if (secondsBeforeNextEnemySpawn <= 0) {
                // The next release comes 0.5 to 1 seconds later. The count below drops even when
                // CanSpawnEnemy is false or the debug and peaceful settings block the spawn, so a
                // wave still ends on schedule.
                secondsBeforeNextEnemySpawn = Random.Range(0.5f, 1f);

                if (CanSpawnEnemy()) {
                    float randomAngle = Random.Range(0, 2 * Mathf.PI);
                    int randomDistance = Random.Range(WAVE_RADIUS, WAVE_RADIUS);
                    Vector3 enemyPos = new Vector3(randomDistance * Mathf.Cos(randomAngle), 0, randomDistance * Mathf.Sin(randomAngle));

                    if (DebugEngine.Instance.spawnEnemies && !Context.Me.GameplayManager.IsGameModePeaceful()) Context.Me.SpawnManager.SpawnEnemy("charEnemy", enemyPos);
                }
                currentWaveNumEnemies--;
                // Ending a wave turns spawning off until the next NightStarted and restarts the
                // countdown timer at 0.
                if (currentWaveNumEnemies <= 0) {
                    isWaveManagerActive = false;
                    isWaveActive = false;
                    waveTimer = 0;
                }
            }
        } else {
            waveTimer += dt;
            // Whole seconds left: 2 - (int)0.7 = 2, then 1 once waveTimer reaches 1.0. An event
            // fires only when this number changes, and secondsElapsed stores the last value sent.
            int secondsRemaining = secondsBeforeNextWaveStart - (int)waveTimer;
            if (secondsRemaining != secondsElapsed) {
                secondsElapsed = secondsRemaining;
                Context.Me.EventManager.SendEvent(EventId.NextWaveSecondsChanged, secondsElapsed);
            }
            // The comparison is strictly greater, so with a 2-second delay the wave starts on the
            // first frame after waveTimer passes 2.
            if (waveTimer > secondsBeforeNextWaveStart) {
                isWaveActive = true;
            }
        }
    }

    private void QueueNextWave(int seconds) {
        secondsBeforeNextWaveStart = Mathf.Clamp(seconds, MIN_SECONDS_UNTIL_NEXT_WAVE, MAX_SECONDS_UNTIL_NEXT_WAVE);
        // This wave uses the count as it stood before IncreaseWaveEnemyCount below, so growth
        // applies from the next wave onward.
        currentWaveNumEnemies = Mathf.Floor(lastWaveNumEnemies);

        IncreaseEnemyHealthAndAttack();
        IncreaseWaveEnemyCount();
    }

    private void IncreaseEnemyHealthAndAttack() {
        // Enemy stats grow only in infinite-days mode, unless the debug flag forces it. A stat at
        // 0 or below is left unchanged.
        if (Context.Me.GameplayManager.IsGameModeInfiniteDays() || DebugEngine.Instance.incrementEnemyDifficultyInAllModes) {
            if (DebugEngine.Instance.enemyHealth > 0) {
                float increaseFactor = Context.Me.GameplayManager.IsDifficultyHard() ? DebugEngine.Instance.enemyHealthIncreaseInInfiniteModeHard : DebugEngine.Instance.enemyHealthIncreaseInInfiniteMode;
                DebugEngine.Instance.enemyHealth += increaseFactor;
            }
            
            if (DebugEngine.Instance.enemyAttack > 0) {
                float increaseFactor = Context.Me.GameplayManager.IsDifficultyHard() ? DebugEngine.Instance.enemyAttackIncreaseInInfiniteModeHard : DebugEngine.Instance.enemyAttackIncreaseInInfiniteMode;
                DebugEngine.Instance.enemyAttack += increaseFactor;
            }
        }
    }

    private void IncreaseWaveEnemyCount() {
        float incrementValue = Context.Me.GameplayManager.IsDifficultyHard() ? DebugEngine.Instance.enemyNumIncrementPerDayHard : DebugEngine.Instance.enemyNumIncrementPerDay;
        lastWaveNumEnemies += incrementValue;

        int maxNumEnemies = Context.Me.GameplayManager.IsDifficultyHard() ? DebugEngine.Instance.maxEnemiesHard : DebugEngine.Instance.maxEnemies;
        // Capped by the difficulty's maximum. With an increment of 0.5 and a cap of 5, a count
        // starting at 1 reaches 5 after 8 waves are queued and stays there.
        lastWaveNumEnemies = Mathf.Min(lastWaveNumEnemies, maxNumEnemies);
    }

    private void ResetWaveEnemyCount() {
        lastWaveNumEnemies = 0;
    }

    private void ReduceWaveEnemyCount() {
        lastWaveNumEnemies /= 2f;
    }


    #region Save/Load

    /// <summary>
    /// Reads values in exactly the order Save writes them. Adding, removing or reordering a field
    /// must be done in both methods, or later values land in the wrong fields.
    /// </summary>
    public void Load(ES2Reader reader) {
        DebugEngine.Instance.enemyHealth = reader.Read<float>();
        DebugEngine.Instance.enemyAttack = reader.Read<float>();

        isWaveManagerActive = reader.Read<bool>();
        secondsBeforeNextWaveStart = reader.Read<int>();
        secondsElapsed = reader.Read<int>();
        waveTimer = reader.Read<float>();
        lastWaveNumEnemies = reader.Read<float>();
        currentWaveNumEnemies = reader.Read<float>();
        secondsBeforeNextEnemySpawn = reader.Read<float>();
        isWaveActive = reader.Read<bool>();
        numSpawnPointsCreated = reader.Read<int>();
        numSpawnPointsDestroyed = reader.Read<int>();
        numSecondsBeforeNextSpawnPoint = reader.Read<float>();
    }

    public void Save(ES2Writer writer) {
        writer.Write<float>(DebugEngine.Instance.enemyHealth);
        writer.Write<float>(DebugEngine.Instance.enemyAttack);
        
        writer.Write<bool>(isWaveManagerActive);
        writer.Write<int>(secondsBeforeNextWaveStart);
        writer.Write<int>(secondsElapsed);
        writer.Write<float>(waveTimer);
        writer.Write<float>(lastWaveNumEnemies);
        writer.Write<float>(currentWaveNumEnemies);
        writer.Write<float>(secondsBeforeNextEnemySpawn);
        writer.Write<bool>(isWaveActive);
        writer.Write<int>(numSpawnPointsCreated);
        writer.Write<int>(numSpawnPointsDestroyed);
        writer.Write<float>(numSecondsBeforeNextSpawnPoint);
    }

    #endregion
}
