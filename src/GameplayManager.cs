/*
 * Drives one match: it holds the game mode, difficulty, camera view, match state and day count,
 * and reacts to UI and world events from the event manager. Button events spawn units through
 * SpawnEntity, which applies population and cost checks unless told to skip them. Day, death and
 * final-ship events can end the match through EndGame, which reports analytics and posts GameOver.
 * Starting a match asks SaveGameManager to load, which calls Load here. Save and Load must handle
 * the same fields and entity groups in the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameplayManager : ManagerBase, ISaveable
{
	GameDifficulty gameDifficulty;
	GameMode gameMode;
	GameViewType gameViewType;
	GameState gameState;

	bool hasWarriorSpawned;

	public int Days { get; private set; }

	/// <summary>
	/// Resets every field to its menu defaults. With the debug skip flag set, it switches to
	/// infinite mode and posts the new-game click itself, so play starts without the main menu.
	/// </summary>
	public override void Initialize()
	{
		gameDifficulty = GameDifficulty.Normal;
		gameMode = GameMode.FixedDays;
		gameViewType = GameViewType.TopDownView;
		gameState = GameState.MainMenu;

		Days = 0;
		hasWarriorSpawned = false;

		SFXEngine.Instance.PlayMusic (true);

		if (DebugEngine.Instance.skipStartMenu)
		{
			SetGameMode (GameMode.Infinite);
			Context.Me.EventManager.SendEvent(EventId.UIStartNewGameClicked);
		}
	}

	public override void RegisterEvents ()
	{
		Context.Me.EventManager.RegisterObserver(EventId.UIStartNewGameClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.UIResumeGameClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.UIViewToggleButtonClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.WorkerVillagerNeeded, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.WarriorNeeded, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.EntityInitialized, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.AllEnemySpawnPointsDestroyed, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.VillagerButtonClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.WarriorButtonClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.ArcherButtonClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.BuildingButtonClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.DayStarted, OnEvent);

		ObserveEvent(EventId.UIResetClicked);
		ObserveEvent(EventId.UIGameExitClicked);
		ObserveEvent(EventId.UIPauseHomeButtonClicked);
		ObserveEvent(EventId.FinalShipBuilt);
		ObserveEvent(EventId.SaveGameLoadWorkerNeeded);
		ObserveEvent(EventId.SelectedEntitySet);
		ObserveEvent(EventId.ButtonUnityInputCancelPressed);
	}

	public override void OnEvent (EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			default: break;

			case EventId.UIResumeGameClicked:
				StartGame ();
				break;

			// Deleting the save first makes the Load inside StartGame find no file and return
			// false, so a new match starts fresh. Resume keeps the file and loads it.
			case EventId.UIStartNewGameClicked:
				Context.Me.SaveGameManager.DeleteSaveFile ();
				StartGame ();
				break;

			// The pause-menu home button saves the match, while reset and exit further down delete
			// the save.
			case EventId.UIPauseHomeButtonClicked:
				ExitToHome (true);
				break;

			case EventId.UIViewToggleButtonClicked:
				ToggleGameView (false);
				break;

			case EventId.VillagerButtonClicked:
			{
				// Spawn buttons do nothing outside an active game. Returning here ends OnEvent
				// just as break would, because nothing follows the switch.
				if(!Context.Me.IsGameActive)
					return;

				// Each click picks one of two villager types with equal odds and places it at a
				// random x and z in [-3, 3], with y at 0.
				string villagerUid = (UnityEngine.Random.value > 0.5f ? "charVillager" : "charVillagerFemale");
				SpawnEntity (villagerUid, new Vector3 (UnityEngine.Random.Range (-3f, 3f), 0, UnityEngine.Random.Range (-3f, 3f)));
				break;
			}

			case EventId.WarriorButtonClicked:
			{
				if(!Context.Me.IsGameActive)
					return;

				Entity spawnedEntity = SpawnEntity ("charWarrior", new Vector3 (UnityEngine.Random.Range (-3f, 3f), 0, UnityEngine.Random.Range (-3f, 3f)));
				// The flag is set only when the spawn produced a valid entity, so a spawn blocked
				// by population or cost leaves it unchanged. The flag is saved and feeds the
				// end-of-game analytics.
				if (spawnedEntity.IsValid()) 
				{
					hasWarriorSpawned = true;
				}
				break;
			}

			case EventId.ArcherButtonClicked:
			{
				if(!Context.Me.IsGameActive)
					return;

				// Archers pass false explicitly, the same as the default, so population and cost
				// checks apply.
				SpawnEntity ("charArcherWoman", new Vector3 (UnityEngine.Random.Range (-3f, 3f), 0, UnityEngine.Random.Range (-3f, 3f)), false);
				break;
			}

			case EventId.ButtonUnityInputCancelPressed:
			{
				// During active gameplay, cancel first leaves third-person view. In every other
				// case it toggles the pause popup.
				if (Context.Me.IsGameplayActive () && IsThirdPersonView ())
					ToggleGameView (true);
				else
					Context.Me.EventManager.SendEvent (EventId.UIPausePopupToggled);

				break;
			}

			case EventId.BuildingButtonClicked:
			{
				if(!Context.Me.IsGameActive)
					return;

				Context.Me.BuildingManager.SelectNearestVisibleEmptySite ();
				break;
			}

			case EventId.SaveGameLoadWorkerNeeded:
			{
				// Restores a saved worker. The worker type comes in the string value and the
				// building in the entity. The worker is spawned free of population and cost checks
				// and then bound to that building. Unlike the spawn buttons, this case has no
				// active-game check.
				string workerUid = args.StringValue;
				Entity spawnedWorker = SpawnEntity (workerUid, new Vector3 (UnityEngine.Random.Range (-3f, 3f), 0, UnityEngine.Random.Range (-3f, 3f)), true);
				OnWorkerNeeded (args.Entity, spawnedWorker);
				break;
			}

			case EventId.WorkerVillagerNeeded:
			{
				if(!Context.Me.IsGameActive)
					return;

				OnWorkerNeeded (args.Entity);
				break;
			}

			case EventId.WarriorNeeded:
			{
				break;
			}

			case EventId.FinalShipBuilt:
			{
				if (!Context.Me.IsGameActive)
					return;

				EndGame (true);
				break;
			}

			case EventId.DayStarted:
			{
				if (!Context.Me.IsGameActive)
					return;
				
				// Each DayStarted adds one day and broadcasts the new total.
				Days++;
				Context.Me.EventManager.SendEvent (EventId.DaysSurvivedChanged, Days);

				UnityEngine.Analytics.Analytics.CustomEvent ("dayStarted-" + Days);

				Dictionary<string, object> eventParams = new Dictionary<string, object> ();
				eventParams.Add ("dayNumber", Days);
				UnityEngine.Analytics.Analytics.CustomEvent ("dayStarted", eventParams);

				// In fixed-days mode the match is won on the day the count reaches the debug
				// target: with a target of 10, the tenth DayStarted ends it. Infinite and peaceful
				// modes never end here.
				if (Days >= DebugEngine.Instance.GetDaysLeftToWin() && IsGameModeFixedDays ()) 
				{
					EndGame (true);
				}
				break;
			}

			case EventId.SelectedEntitySet:
			{
				// Clearing the selection while in third-person view falls back to top-down, since
				// ToggleGameView enters that view only with a valid selection.
				if (args.Entity == null && IsThirdPersonView ()) 
				{
					ToggleGameView (true);
				}
				break;
			}

			case EventId.EntityDied:
			{
				if (!Context.Me.IsGameActive)
					return;
				
				HandleEntityDeath (args.Entity);
				break;
			}
			case EventId.UIResetClicked:
			// Reset and exit both leave to the home screen and discard the save.
			case EventId.UIGameExitClicked:
			{
				ExitToHome (false);
				break;
			}
		}
	}

	public bool IsGameModeFixedDays()
	{
		return (gameMode == GameMode.FixedDays);
	}

	public bool IsGameModeInfiniteDays()
	{
		return (gameMode == GameMode.Infinite);
	}

	public bool IsGameModePeaceful()
	{
		return (gameMode == GameMode.Zen);
	}

	public bool IsTopDownView()
	{
		return gameViewType == GameViewType.TopDownView;
	}

	/// <summary>
	/// Third-person view is stored as GameViewType.FirstPersonView throughout this class.
	/// </summary>
	public bool IsThirdPersonView()
	{
		return gameViewType == GameViewType.FirstPersonView;
	}

	/// <summary>
	/// With reset true, the view is forced to top-down, even if it is already there, and the change
	/// is still broadcast. Otherwise the view flips, but entering third-person from top-down needs
	/// a valid selected entity. Without one, the method returns before analytics and before the
	/// GameViewToggled event.
	/// </summary>
	void ToggleGameView(bool reset)
	{
		if (reset) 
		{
			gameViewType = GameViewType.TopDownView;
		}
		else 
		{
			if (gameViewType == GameViewType.TopDownView 
				&& !Context.Me.SelectionManager.SelectedEntity.IsValid ()) 
			{
				return;
			}

			gameViewType = (gameViewType == GameViewType.TopDownView 
				? GameViewType.FirstPersonView 
				: GameViewType.TopDownView);
		}

		UnityEngine.Analytics.Analytics.CustomEvent("gameViewToggled");

		Context.Me.EventManager.SendEvent (EventId.GameViewToggled, gameViewType);
	}

	/// <summary>
	/// Losing the friendly town center ends the match as a loss. An enemy spawn point only raises
	/// its own event, and all other deaths are ignored.
	/// </summary>
	void HandleEntityDeath (Entity entity)
	{
		if (entity.IsBuildingType(BuildingType.TownCenter, TeamID.Friendly)) 
		{
			Context.Me.EventManager.SendEvent (EventId.BuildingTownCenterDestroyed, entity);
			EndGame (false);
		} 
		else if (entity.IsBuildingType(BuildingType.SpawnPoint, TeamID.Enemy)) 
		{
			Context.Me.EventManager.SendEvent (EventId.BuildingEnemySpawnPointDestroyed, entity);
		}
	}

	void OnWarriorNeeded (Entity argsEntity)
	{

	}

	/// <summary>
	/// Returns null when the population has no space or the cost is not affordable. skipCostChecks
	/// bypasses both tests and also skips the cost deduction. The cost is charged after spawning,
	/// with the new entity passed to TryConsumingCost.
	/// </summary>
	Entity SpawnEntity (string uid, Vector3 pos, bool skipCostChecks = false)
	{
		Entity spawnedEntity = null;

		if (Context.Me.PopulationManager.HasSpace(true) || skipCostChecks) 
		{
			EntityVO entityVO = BaseVO.GetVO<EntityVO> (uid);

			if (Context.Me.ResourceManager.IsCostAffordable (entityVO.CostId) || skipCostChecks) 
			{
				spawnedEntity = Context.Me.SpawnManager.SpawnCharacter (uid, pos);

				if (!skipCostChecks) 
				{
					Context.Me.ResourceManager.TryConsumingCost (entityVO.CostId, spawnedEntity);
				}
			}
		}

		return spawnedEntity;
	}

	void OnWorkerNeeded(Entity workerBuilding, Entity worker = null)
	{
		// Only a resource-site building without a worker gets one. A supplied worker is used as
		// is; otherwise the first idle villager is looked up. If none exists, the building stays
		// without a worker.
		if(workerBuilding != null && workerBuilding.Has<BuildingResourceComponent>() 
			&& !workerBuilding.Get<BuildingResourceComponent>().HasWorker())
		{
			BuildingResourceComponent buildingResourceComponent = workerBuilding.Get<BuildingResourceComponent>();

			if (buildingResourceComponent.IsResourceSiteBuilding()) 
			{
				if (worker == null) 
				{
					worker =  TryFindingIdleVillager ();
				} 

				if (worker != null) 
				{
					buildingResourceComponent.SetWorker (worker);
				}
			}
		}
	}

	/// <summary>
	/// Idle means a living friendly entity whose resource type is Nothing; the first match in list
	/// order wins, else null.
	/// </summary>
	Entity TryFindingIdleVillager()
	{
		Entity foundEntity = null;

		List<Entity> friendlyEntityList = Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList;
		for (int i = 0; i < friendlyEntityList.Count; i++) 
		{
			Entity entity = friendlyEntityList [i];

			if (entity.IsValidAndAlive()) 
			{
				if (entity.Has<CharacterResourceComponent>() && entity.Get<CharacterResourceComponent> ().ResourceType == ResourceType.Nothing) 
				{
					foundEntity = entity;
					break;
				}
			}
		}

		return foundEntity;
	}

	void StartGame ()
	{
		DebugEngine.Instance.ShouldPlayAppIntro = false;
		// Load returns false when there is no save file or its version does not match. GameStarted
		// carries that result, so listeners can tell a resumed match from a new one.
		bool loadSuccessful = Context.Me.SaveGameManager.Load ();

		gameState = GameState.GameStarted;
		Context.Me.EventManager.SendEvent (EventId.GameStarted, loadSuccessful);


		UnityEngine.Analytics.Analytics.CustomEvent("gameStarted", new Dictionary<string, object>
			{
				{ "numAllTimeGamesStarted", Context.Me.StatsManager.GetAllTimeStat("stat_gamesStarted") },
				{ "numAllTimeGamesEnded", Context.Me.StatsManager.GetAllTimeStat("stat_gamesEnded") },
				{ "numCurrentSessionGamesStarted", Context.Me.StatsManager.GetCurrentStat("stat_gamesStarted") },
				{ "numCurrentSessionGamesEnded", Context.Me.StatsManager.GetCurrentStat("stat_gamesEnded") },
			});

		SFXEngine.Instance.PlayMusic (false);
		// The view is reset to top-down at every match start.
		ToggleGameView (true);

		// The info popup opens while the all-time games-started stat read here is 0, 1 or 2.
		if (Context.Me.StatsManager.GetAllTimeStat ("stat_gamesStarted") < 3) 
		{
			Context.Me.EventManager.SendEvent (EventId.UIInfoClicked);
		}
	}

	void EndGame(bool friendlyTeamWon)
	{
		gameState = GameState.GameEnded;

		UnityEngine.Analytics.Analytics.CustomEvent("gameEndedOnDay-" + Days);
		if(!hasWarriorSpawned)
		{
			UnityEngine.Analytics.Analytics.CustomEvent ("gameEndedWithoutSpawningWarriorOnDay-" + Days);
		}
	
		UnityEngine.Analytics.Analytics.CustomEvent ("gameEnded", new Dictionary<string, object> 
		{
			{ "victory", friendlyTeamWon },
			{ "daysSurvived", Days },
			{ "gameMode", gameMode.ToString() },
			{ "gameDifficulty", gameDifficulty.ToString() }
		});

		// Only infinite mode submits the survived days as a score. The leaderboard id depends on
		// difficulty and gets a suffix in the free version. Submission exceptions are logged, so
		// GameOver is still sent.
		if(IsGameModeInfiniteDays())
		{
			try
			{
				string leaderboardId = (IsDifficultyHard() ? "vikingvillage.leaderboard.infinite.days.hard" : "vikingvillage.leaderboard.infinite.days");
				if (DebugEngine.Instance.IsFreeVersion) 
				{
					leaderboardId += ".free";
				}
				Engine.Instance.ManageriOS.SubmitScoreToLeaderboard(Days, leaderboardId);
			}
			catch(System.Exception e)
			{
				Debug.LogErrorFormat (e.Message);
			}
		}

		// SaveGameManager deletes the save file on GameOver, so a finished match cannot be
		// resumed.
		Context.Me.EventManager.SendEvent (EventId.GameOver, friendlyTeamWon);
	}

	void ExitToHome (bool save)
	{
		// Saving or deleting finishes before ExitToHomeRequested is posted.
		if (save) 
		{
			Context.Me.SaveGameManager.Save ();
		} 
		else 
		{
			Context.Me.SaveGameManager.DeleteSaveFile ();
		}

		Context.Me.EventManager.SendEvent (EventId.ExitToHomeRequested);
	}

	public void SetGameDifficulty(GameDifficulty difficulty)
	{
		gameDifficulty = difficulty;
	}

	public void SetGameMode(GameMode gameMode)
	{
		this.gameMode = gameMode;
	}

	public bool IsDifficultyHard()
	{
		return gameDifficulty == GameDifficulty.Hard;
	}

	public bool HasGameEnded ()
	{
		return gameState == GameState.GameEnded;
	}

	public bool HasGameStarted ()
	{
		return gameState == GameState.GameStarted;
	}
		
	public bool IsGameInMainMenu ()
	{
		return gameState == GameState.MainMenu;
	}

	int GetCharacterCount(List<Entity> entityList, Func<Entity, bool> predicate)
	{
		// Uses the same valid-and-alive plus predicate filter as IterateThroughEntityList. That
		// way the count written before each group equals the number of records written after it,
		// and Load relies on that count.
		int count = 0;

		for (int i = 0; i < entityList.Count; i++) 
		{
			Entity entity = entityList [i];

			if (entity.IsValidAndAlive() && predicate(entity))
			{
				count++;
			}
		}
			
		return count;
	}
		
	void IterateThroughEntityList(List<Entity> entityList, Func<Entity, bool> predicate, Action<ES2Writer, Entity> processFunction, ES2Writer writer)
	{
		for (int i = 0; i < entityList.Count; i++) 
		{
			Entity entity = entityList [i];

			if (entity.IsValidAndAlive() && predicate(entity))
			{
				processFunction (writer, entity);
			}
		}
	}

	/// <summary>
	/// Writes four fields per entity: type id, current health, position and stance as an int.
	/// LoadEntities and the enemy loop in Load read them back in this order.
	/// </summary>
	void SaveEntity(ES2Writer writer, Entity entity)
	{
		writer.Write(entity.TypeId);
		writer.Write(entity.Get<HealthComponent>().CurHealth);
		writer.Write (entity.Position);
		writer.Write ((int)entity.Get<StanceComponent> ().StanceType);
	}

	public void Load (ES2Reader reader)
	{
		// Fields are read in exactly the order Save writes them. A change on one side must be
		// mirrored on the other, or every later read in the file shifts.
		gameMode = (GameMode)reader.Read<int> ();
		gameDifficulty = (GameDifficulty)reader.Read<int> ();

		Days = reader.Read<int> ();
		hasWarriorSpawned = reader.Read<bool> ();

		// Three friendly groups follow: players, idle villagers and warriors. Each is a count and
		// then that many entity records, respawned free of population and cost checks.
		int friendlyPlayerCount = reader.Read<int> ();
		LoadEntities (friendlyPlayerCount, reader);

		int friendlyVillagerCount = reader.Read<int> ();
		LoadEntities (friendlyVillagerCount, reader);

		int friendlyWarriorCount = reader.Read<int> ();
		LoadEntities (friendlyWarriorCount, reader);

		int enemyCount = reader.Read<int> ();
		for (int i = 0; i < enemyCount; i++) 
		{
			string uid = reader.Read<string>();
			float curHealth = reader.Read<float>();
			Vector3 position = reader.Read<Vector3>();
			int stance = reader.Read<int>();

			// Enemies go through the spawn manager's enemy path rather than SpawnEntity, then get
			// their saved health and stance.
			Entity spawnedEntity = Context.Me.SpawnManager.SpawnEnemy (uid, position);
			spawnedEntity.Get<HealthComponent>().SetCurHealth(curHealth);
			spawnedEntity.Get<StanceComponent>().SetStance((StanceType)stance);
		}
	}

	/// <summary>
	/// Reads count records and respawns each one with skipCostChecks set, so loading needs no
	/// population space and spends no resources. Health and stance are then restored from the
	/// record.
	/// </summary>
	void LoadEntities(int count, ES2Reader reader)
	{
		for (int i = 0; i < count; i++) 
		{
			string uid = reader.Read<string>();
			float curHealth = reader.Read<float>();
			Vector3 position = reader.Read<Vector3>();
			int stance = reader.Read<int>();

			Entity spawnedEntity = SpawnEntity (uid, position, true);
			spawnedEntity.Get<HealthComponent>().SetCurHealth(curHealth);
			spawnedEntity.Get<StanceComponent>().SetStance((StanceType)stance);
		}
	}

	public void Save (ES2Writer writer)
	{
		List<Entity> friendlyEntityList = Context.Me.TeamManager.GetTeam (TeamID.Friendly).EntityList;
		List<Entity> enemyEntityList = Context.Me.TeamManager.GetTeam (TeamID.Enemy).EntityList;

		// Header fields come first: mode and difficulty as ints, then days and the warrior flag.
		writer.Write ((int)gameMode);
		writer.Write ((int)gameDifficulty);
		writer.Write (Days);
		writer.Write (hasWarriorSpawned);

		//Friendly=Player
		writer.Write (GetCharacterCount (friendlyEntityList, EntityUtils.IsPlayer));
		// Each group is written as its count followed by its records, in the group order Load
		// reads.
		IterateThroughEntityList (friendlyEntityList, EntityUtils.IsPlayer, SaveEntity, writer);

		//Friendly=Idle Worker
		writer.Write (GetCharacterCount (friendlyEntityList, EntityUtils.IsIdleVillager));
		IterateThroughEntityList (friendlyEntityList, EntityUtils.IsIdleVillager, SaveEntity, writer);

		//Friendly=Warrior
		writer.Write (GetCharacterCount (friendlyEntityList, EntityUtils.IsWarrior));
		IterateThroughEntityList (friendlyEntityList, EntityUtils.IsWarrior, SaveEntity, writer);

		//Enemies
		writer.Write (GetCharacterCount (enemyEntityList, EntityUtils.IsEnemy));
		IterateThroughEntityList (enemyEntityList, EntityUtils.IsEnemy, SaveEntity, writer);
	}
}
