/*
 * Keeps one save file in the persistent data folder. Save writes a version string, the UTC time as
 * ticks, then the state of nine managers in a fixed order. Load checks the version and replays the
 * same managers in the same order, so both lists must stay aligned. A GameOver event deletes the
 * file.
 */
using UnityEngine;
using System;
using System.IO;

public class SaveGameManager : ManagerBase
{
	const string fileName = "vikingvillage.sav";
	const string version = "prod2.0";

	/// <summary>
	/// Unscaled time of the last completed save, which Save uses to drop a repeat request made at
	/// the same moment.
	/// </summary>
	[SerializeField]
	float lastGameSaveTime;

	public override void Initialize()
	{
		lastGameSaveTime = 0f;
	}

	public override void RegisterEvents()
	{
		ObserveEvent (EventId.GameOver);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch(eventId)
		{
			case EventId.GameOver:
			{
				DeleteSaveFile ();
				break;
			}
		}
	}

	string GetFileNameWithFullPath()
	{
		string path = Application.persistentDataPath;
		// Joins persistentDataPath, the platform separator and the file name. DoesSaveFileExist
		// and DeleteSaveFile both use this path.
		string filePath = string.Format ("{0}{1}{2}", path, Path.DirectorySeparatorChar, fileName);

		return filePath;
	}

	public bool DoesSaveFileExist ()
	{
		string path = GetFileNameWithFullPath ();
		bool doesExist = File.Exists (path);
		return doesExist;
	}

	/// <summary>
	/// When no file exists, this does nothing.
	/// </summary>
	public void DeleteSaveFile()
	{
		string path = GetFileNameWithFullPath ();
		if (!string.IsNullOrEmpty (path)) 
		{
			if (DoesSaveFileExist ()) 
			{
				File.Delete (path);
			}
		}
	}

	/// <summary>
	/// Returns false when the file is missing or its version differs; in those cases no manager
	/// state is read. A time stamp that will not parse is only logged, and loading goes on.
	/// </summary>
	public bool Load ()
	{
		if (!DoesSaveFileExist ()) 
		{
			Debug.LogFormat ("SaveGameManager->Load: Save file doesn't exist.");
			return false;
		}

		ISaveable[] saveables = new ISaveable[]{ 
			Context.Me.BuildingManager,
			Context.Me.GameplayManager,
			Context.Me.DayNightManager,
			Context.Me.FinalShipManager,
			Context.Me.ResourceManager,
			Context.Me.EnemyWaveManager,
			Context.Me.CreepManager,
			Context.Me.StatsManager,
			Context.Me.TutorialManager
		};

		using(ES2Reader reader = ES2Reader.Create(fileName))
		{
			string versionStr = reader.Read<string>();

			// A mismatched version stops before any manager reads, so a file with another layout
			// is never fed to the current readers.
			if(versionStr != version)
			{
				Debug.LogErrorFormat ("保存游戏版本不匹配 - 保存的版本：{0}，实际版本: {1}", versionStr, version);
				return false;
			}

			string saveTimeStr = reader.Read<string>();
			long saveTime;
			if (long.TryParse (saveTimeStr, out saveTime)) 
			{
				// The stored string holds DateTime ticks, as written by Save, so the save moment
				// is rebuilt directly from it.
				DateTime saveDateTime = new DateTime (saveTime);
				Debug.LogFormat ("SaveGameManager->Load: Loaded save game time: {0}", saveDateTime.ToLongTimeString());
			}
			else
			{
				Debug.LogErrorFormat ("SaveGameManager->Load: Couldn't parse save time string: {0}", saveTimeStr);
			}

			// Each manager reads its own section in array order, and this order must match the
			// writes in Save.
			saveables[0].Load (reader);
			saveables[1].Load (reader);
			saveables[2].Load (reader);
			saveables[3].Load (reader);
			saveables[4].Load (reader);
			saveables[5].Load (reader);
			saveables[6].Load (reader);
			saveables[7].Load (reader);
			saveables[8].Load (reader);

			Debug.LogFormat ("SaveGameManager: Loaded data");
		}

		return true;
	}

	public void Save()
	{
		// Two saves within 0.001 seconds of unscaled time, such as a second call in the same
		// frame, write only once. Because lastGameSaveTime starts at 0, a save before 0.001
		// seconds would also be skipped.
		if (Utils.IsEqual (lastGameSaveTime, Time.unscaledTime, 0.001f)) 
		{
			Debug.LogFormat ("SaveGameManager->Save: Skipping save as the game was saved recently ({0})", lastGameSaveTime);
			return;
		}

		ISaveable[] saveables = new ISaveable[]{ 
			Context.Me.BuildingManager,
			Context.Me.GameplayManager,
			Context.Me.DayNightManager,
			Context.Me.FinalShipManager,
			Context.Me.ResourceManager,
			Context.Me.EnemyWaveManager,
			Context.Me.CreepManager,
			Context.Me.StatsManager,
			Context.Me.TutorialManager
		};

		using(ES2Writer writer = ES2Writer.Create(fileName))
		{
			writer.Write(version);
			writer.Write(DateTime.UtcNow.Ticks.ToString());

			saveables[0].Save (writer);
			saveables[1].Save (writer);
			saveables[2].Save (writer);
			saveables[3].Save (writer);
			saveables[4].Save (writer);
			saveables[5].Save (writer);
			saveables[6].Save (writer);
			saveables[7].Save (writer);
			saveables[8].Save (writer);

			//Save all this data to file
			writer.Save(false);
			// The data is saved and the underlying stream flushed before the using block disposes
			// the writer.
			writer.writer.Flush();

			Debug.LogFormat ("SaveGameManager: Saved game at: {0}. Last save at: {1}", Time.unscaledTime, lastGameSaveTime);
		}

		// The time is recorded only after the file is written, so a save that throws does not
		// block the next attempt.
		lastGameSaveTime = Time.unscaledTime;
	}
}
