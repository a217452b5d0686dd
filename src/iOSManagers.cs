/*
 * Wraps iOS services: a rating prompt, iCloud key-value and saved-game storage, and Game Center
 * leaderboards and achievements. Construction starts only the iCloud setup. Readiness flags set
 * from asynchronous callbacks gate most later calls, which return without effect until the
 * callback reports success. Game Center starts lazily through LoginToGameCenter, ShowLeaderBoard
 * or ShowAchievements, and a show request made before authentication is replayed when
 * OnAuthFinished succeeds. Most plugin calls sit in try blocks that log a warning instead of
 * letting the exception escape.
 */
using UnityEngine;
using System;
using PaperPlaneTools;

using SA.Common.Models;
using SA.Common.Pattern;

public class iOSManagers
{
	public iOSManagers()
	{
		InitiCloud();
	}

	public void OpenRatingPage()
	{
		// The rate box is always shown; the store rating page opens only when the DebugEngine flag
		// is set.
		RateBox.Instance.Show();

		//Opening AppStore rating page
		
		if (DebugEngine.Instance.rateButtonRedirectToAppStorePage)
			IOSNativeUtility.RedirectToAppStoreRatingPage();
	}

	//Use to test before sell an APP on iOS 
	//TestFlight link --> https://developer.apple.com/testflight/
	public bool IsATestflightBuild()
	{
		return false;
	}

	#region iCloud

	private bool IsiCloudReady { get; set; }

	private void InitiCloud()
	{
		//iCloud must be enabled in iSN Settings.
		//You should have a valid application id and iCloud container to work with our plugin.

		IsiCloudReady = false;
		// Only the init callback is subscribed here; readiness stays false until OnCloudInitAction
		// reports success.
		try
		{
			iCloudManager.OnCloudInitAction += OnCloudInitAction;
		}
		catch (Exception e)
		{
			Debug.LogWarningFormat("初始化iCloud时出错: {0}", e.Message);
		}
	}

	private void OnCloudInitAction(SA.Common.Models.Result result)
	{
		if (result.IsSucceeded)
		{
			// The saved-game result handlers are attached only on success. After a failure
			// IsiCloudReady stays false, and the iCloud methods that check it return early.
			IsiCloudReady = true;
			ISN_GameSaves.ActionGameSaved += HandleActionGameSaved;
			ISN_GameSaves.ActionSavesFetched += HandleActionSavesFetched;
			Debug.LogFormat("iCloud初始化成功!");
		}
		else
		{
			Debug.LogWarningFormat("iCloud初始化失败!");
		}
	}

	public void SyncHighScoreiCloud()
	{
		if (!IsiCloudReady)
		{
			return;
		}

		try
		{
			// The handler is subscribed per request and removes itself on the first reply it gets.
			iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
			iCloudManager.Instance.requestDataForKey("hop_HighScore");
		}
		catch (Exception e)
		{
			Debug.LogWarningFormat("将分数保存到iCloud失败: {0}", e.Message);
		}
	}

	private void OnCloudDataReceivedAction(iCloudData data)
	{
		try
		{
			// Unsubscribing comes first, so an empty reply or one for another key still ends this
			// request.
			iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;
			if (!data.IsEmpty)
			{
				if (data.key == "hop_HighScore")
				{
					// The stored float is truncated to int, so 41.9 becomes 41; a result of zero
					// or less stops here.
					int iCloudHighScore = (int)data.floatValue;
					if (iCloudHighScore <= 0)
					{
						return;
					}

					int highScore = 0;
					if (iCloudHighScore > highScore)
					{
						Debug.LogFormat("Updating local pref with iCloud's high score: {0}", iCloudHighScore);
					}
					else if (iCloudHighScore < highScore)
					{
						SubmitScoreToiCloud(highScore);
						Debug.LogFormat("Submitting high score to iCloud: {0}", highScore);
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogWarningFormat("Error retrieving score from iCloud: {0}", e.Message);
		}
	}

	private void SubmitScoreToiCloud(int score)
	{
		// Writes the same key that SyncHighScoreiCloud requests, and only once iCloud is ready.
		if (!IsiCloudReady)
			return;
		try
		{
			Singleton<iCloudManager>.Instance.setFloat("hop_HighScore", score);
		}
		catch (Exception e)
		{
			Debug.LogWarningFormat("将分数保存到iCloud失败: {0}", e.Message);
		}
	}

	#endregion

	#region GameCenter

	private bool IsGameCenterReady { get; set; }
	/// <summary>
	/// Set on failed authentication and never cleared here, which stops LoginToGameCenter from
	/// retrying; the show methods still start init again.
	/// </summary>
	private bool HasGameCenterAuthFailed { get; set; }
	/// <summary>
	/// These flags hold a show request made before Game Center was ready, for OnAuthFinished to
	/// replay.
	/// </summary>
	private bool IsLeaderboardRequested { get; set; }
	private bool IsAchievementRequested { get; set; }

	private void InitGameCenter()
	{
		IsGameCenterReady = false;

		try
		{
			// Removing before adding keeps a single subscription however many times init runs.
			GameCenterManager.OnAuthFinished -= OnAuthFinished;
			GameCenterManager.OnAuthFinished += OnAuthFinished;
			GameCenterManager.Init();
		}
		catch(Exception e)
		{
			Debug.LogWarningFormat("初始化游戏中心失败: {0}", e.Message);
		}
	}

	void OnAuthFinished(SA.Common.Models.Result res)
	{
		Context.Log("Auth finished");
		if (res.IsSucceeded)
		{
			IsGameCenterReady = true;
			Context.Log("游戏中心做好准备");
			// Only one pending request is replayed: the leaderboard wins if both are set, and the
			// achievement flag then stays set.
			if (IsLeaderboardRequested)
			{
				ShowLeaderBoard();
			}
			else if (IsAchievementRequested)
			{
				ShowAchievements();
			}
			Debug.LogFormat("玩家验证. Id: {0}, 昵称: {1}", GameCenterManager.Player.Id, GameCenterManager.Player.Alias);
		}
		else
		{
			Debug.LogWarning("Game Center: Player authentication failed/canceled.");
			HasGameCenterAuthFailed = true;
		}
	}



	private int GetRemoteScore(string leaderBoardId)
	{
		GK_Score remoteScore = null;

		try
		{
			if (IsGameCenterReady)
			{
				remoteScore = GameCenterManager.GetLeaderboard(leaderBoardId).GetCurrentPlayerScore(GK_TimeSpan.ALL_TIME);
			}
		}
		catch(Exception e)
		{
			Debug.LogWarningFormat("Error getting leaderboard score from game center: {0}", e.Message);
		}
		// Gives -1 when Game Center is not ready, the lookup throws, or there is no score;
		// otherwise the all-time score is cast from long to int.
		return (remoteScore != null) ? (int)remoteScore.LongScore : -1;
	}

	public void LoginToGameCenter()
	{
		Context.Log("Login to Game center called");
		try
		{
			// Init runs only when no session is ready or authenticated and no earlier attempt has
			// failed.
			if (!IsGameCenterReady && !GameCenterManager.IsPlayerAuthenticated && !HasGameCenterAuthFailed)
			{
				InitGameCenter();
				Context.Log("LoginToGameCenter: Init game center");
			}
		}
		catch(Exception e)
		{
			Debug.LogWarningFormat("登录游戏中心错误: {0}", e.Message);
		}
	}

	public void ShowLeaderBoard()
	{
		if (!IsGameCenterReady)
		{
			// When not ready, the request is stored and init starts; the view opens later from
			// OnAuthFinished instead of now.
			IsLeaderboardRequested = true;
			InitGameCenter();

			return;
		}

		try
		{
			// Nothing opens during active gameplay, and the finally block clears the pending flag
			// anyway, so the request is dropped, not deferred.
			if (!Context.Me.IsGameplayActive())
			{
				GameCenterManager.ShowLeaderboards();
			}
		}
		catch(Exception e)
		{
			Debug.LogWarningFormat("显示游戏中心排行榜错误: {0}", e.Message);
		}
		finally
		{
			IsLeaderboardRequested = false;
		}
	}

	public void SubmitScoreToLeaderboard(int newScore, string leaderBoardId)
	{
		if (!IsGameCenterReady)
		{
			return;
		}

		try
		{
			GameCenterManager.ReportScore(newScore, leaderBoardId);
			Context.Log(string.Format("分数排行榜{0}): {1}", leaderBoardId, newScore));
		}
		catch(Exception e)
		{
			Debug.LogWarningFormat("Error reporting game center score: {0}, to leaderboard: {1}", e.Message, leaderBoardId);
		}
	}

	public void RegisterAchievement(string achievementId)
	{
		// Before Game Center is ready the achievement is skipped without any log.
		if(IsGameCenterReady)
		{
			GameCenterManager.RegisterAchievement(achievementId);
		}
	}

	public void ShowAchievements()
	{
		if (!IsGameCenterReady)
		{
			// Same deferral as the leaderboard: the request is stored and replayed after
			// authentication succeeds.
			IsAchievementRequested = true;
			InitGameCenter();

			return;
		}

		try
		{
			if (!Context.Me.IsGameplayActive())
			{
				GameCenterManager.ShowAchievements();
			}
		}
		catch(Exception e)
		{
			Debug.LogWarningFormat("Error showing game center achievements popup: {0}", e.Message);
		}
		finally
		{
			IsAchievementRequested = false;
		}
	}

	public void SubmitAchievement(float percent, string achievementId)
	{
		if(!IsGameCenterReady)
		{
			return;
		}

		try
		{
			GameCenterManager.SubmitAchievement(percent, achievementId, true);
		}
		catch (Exception e)
		{
			Debug.LogWarningFormat("Error reporting game center achievement percent: {0}, for achievement: {1}", e.Message, achievementId);
		}
	}


	public void SaveGameiCloud(byte[] data, string filename)
	{
		// Nothing is saved before iCloud is ready; the result arrives later through
		// HandleActionGameSaved.
		if(!IsiCloudReady)
		{
			return;
		}

		//Saving new ones
		ISN_GameSaves.Instance.SaveGame(data, filename);
	}

	/// <summary>
	/// This call does not check IsiCloudReady. Its results go to HandleActionSavesFetched, which is
	/// attached only after a successful init.
	/// </summary>
	public void Fetch()
	{
		//Loading all save games
		ISN_GameSaves.Instance.FetchSavedGames();
	}

	private void HandleActionSavesFetched(GK_FetchResult res)
	{
		if(res.IsSucceeded)
		{
			Debug.Log(res.SavedGames.Count + " saves loaded");
		}
		else
		{
			Debug.Log("Failed: " + res.Error.Message);
		}
	}

	public void LoadGameiCloud(GK_SavedGame save)
	{
		if(!IsiCloudReady)
		{
			return;
		}
		
		//Data is not loaded by default!
		//You need to manually load save data.
		//This should be done after ISN_GameSaves.FetchSavedGames completed
		//And you should load save data for each game save you want to use.
		//Not that data is store localy after first load.
		save.ActionDataLoaded -= HandleActionDataLoaded;
		// Removing before adding keeps a single handler per save, even if the same save is loaded
		// repeatedly.
		save.ActionDataLoaded += HandleActionDataLoaded;
		save.LoadData();
	}

	private void HandleActionDataLoaded(GK_SaveDataLoaded res)
	{
		if(res.IsSucceeded)
		{

			Debug.Log("Data loaded. data Length: " + res.SavedGame.Data.Length);
			// The loaded bytes and the save id are passed on as a GameLoadedFromiCloud event; this
			// class keeps none of the data.
			Context.Me.EventManager.SendEvent(EventId.GameLoadedFromiCloud, res.SavedGame.Data, res.SavedGame.Id);
		}
		else
		{
			Debug.Log("Failed: " + res.Error.Message);
		}
	}

	private void HandleActionGameSaved(GK_SaveResult res)
	{
		if(res.IsSucceeded)
		{
			Debug.Log("Saved");
		}
		else
		{
			Debug.Log("Failed: " + res.Error.Message);
		}
	}

	#endregion
}
