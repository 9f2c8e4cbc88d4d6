/*
 * Persists player progress and settings for up to three profile slots. ProfileData and
 * SettingsData are ISerializable wrappers: each writes a version number and, when read back with a
 * matching version, passes the SerializationInfo either to every object in a transform hierarchy
 * through SendMessage or to GlobalSettings. ProfileManager is a MonoBehaviour kept alive across
 * scene loads. It reads settings from PlayerPrefs in Start, using a legacy .sav-file path or the
 * PlayerPrefs path depending on a stored version. It saves through an AsyncGameSaver component
 * that it attaches in Awake. Loading either reads PersistantGameObject children or deserialises a
 * slot file with a .bak fallback and then saves again; a static lock and the m_accessingFile flag
 * keep saves and loads from overlapping.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Timers;

[Serializable]
public class ProfileData : ISerializable
{
	/// <summary>
	/// Root of the hierarchy that is walked on save and load. It is static because the
	/// deserialisation constructor has no other way to reach it, so the two-argument constructor
	/// must run before any ProfileData is deserialised.
	/// </summary>
	private static GameObject g_gameObject;
	/// <summary>
	/// Shared by all instances and overwritten by each call to the two-argument constructor, so the
	/// version passed most recently is both the one written and the one expected.
	/// </summary>
	private static int g_profileVersion = 1;
	
	private bool m_dataCorrupt = false;

	public ProfileData(int profileVersion, GameObject gameObject)
	{
		g_profileVersion = profileVersion;
		g_gameObject = gameObject;
	}

	/// <summary>
	/// Called by the formatter. A missing or mistyped version leaves -1, which never matches, so
	/// the data is flagged corrupt and no object in the hierarchy is touched.
	/// </summary>
	public ProfileData(SerializationInfo info, StreamingContext ctxt)
	{
		int profileVersion = -1;
		try
		{
			profileVersion = (int)info.GetValue("ProfileVersion", typeof(int));
		}
		catch (Exception e)
		{
			e.GetHashCode();
		}
		if (profileVersion == g_profileVersion)
		{
			Debug.Log("Loading " + g_gameObject.name);
			LoadProfileUtil profile = new LoadProfileUtil(info);
			LoadProfileDataRecursive(g_gameObject.transform, profile);
		}
		else
		{
			m_dataCorrupt = true;
		}
	}

	/// <summary>
	/// The version is written before the hierarchy is walked, and each component that handles
	/// OnSaveProfile adds its own values to the same SerializationInfo.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("ProfileVersion", g_profileVersion);

		Debug.Log("Saving " + g_gameObject.name);
		SaveProfileUtil profile = new SaveProfileUtil(info);
		SaveProfileDataRecursive(g_gameObject.transform, profile);
	}

	public bool IsDataCorrupt()
	{
		return m_dataCorrupt;
	}

	/// <summary>
	/// Depth-first walk that visits a parent before its children. The path is pushed on entry and
	/// popped on exit, so while a node is visited the stack holds the names from the root down to
	/// that node. Save and load walk in the same order, so the hierarchy must be the same in both
	/// for each receiver to see the same path.
	/// </summary>
	private void SaveProfileDataRecursive(Transform root, SaveProfileUtil profile)
	{
		profile.PushPath(root.name);

		// DontRequireReceiver lets objects without an OnSaveProfile handler be skipped without an
		// error.
		root.gameObject.SendMessage("OnSaveProfile", profile, SendMessageOptions.DontRequireReceiver);

		for (int child = 0; child < root.GetChildCount(); ++child)
		{
			SaveProfileDataRecursive(root.GetChild(child), profile);
		}
		profile.PopPath();
	}

	private void LoadProfileDataRecursive(Transform root, LoadProfileUtil profile)
	{
		profile.PushPath(root.name);

		root.gameObject.SendMessage("OnLoadProfile", profile, SendMessageOptions.DontRequireReceiver);

		for (int child = 0; child < root.GetChildCount(); ++child)
		{
			LoadProfileDataRecursive(root.GetChild(child), profile);
		}

		profile.PopPath();
	}
}

[Serializable]
public class SettingsData : ISerializable
{
	private bool m_dataCorrupt = false;
	/// <summary>
	/// Compared against the stored value on load; it is always 1 here, so only data written with
	/// version 1 is accepted.
	/// </summary>
	private int m_settingsVersion = 1;

	public SettingsData()
	{
	}

	/// <summary>
	/// Follows the same -1 fallback as ProfileData: an unreadable version flags the data corrupt,
	/// and GlobalSettings is not called.
	/// </summary>
	public SettingsData(SerializationInfo info, StreamingContext ctxt)
	{
		int settingsVersion = -1;
		try
		{
			settingsVersion = (int)info.GetValue("SettingsVersion", typeof(int));
		}
		catch (Exception e)
		{
			e.GetHashCode();
		}
		if (settingsVersion == m_settingsVersion)
		{
			GlobalSettings.Instance().OnLoadProfile(info);
		}
		else
		{
			m_dataCorrupt = true;
		}
	}

	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("SettingsVersion", m_settingsVersion);
		GlobalSettings.Instance().OnSaveProfile(info);
	}

	public bool IsDataCorrupt()
	{
		return m_dataCorrupt;
	}
}

/// <summary>
/// Binds every type name to the executing assembly, whatever assembly name was recorded, so a
/// stored type still resolves when the assembly's full name has changed between builds.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		// If either name is null or empty, the binder returns null and the choice of type is left
		// to the formatter.
		if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
		{
			Type typeToDeserialize = null;

			assemblyName = Assembly.GetExecutingAssembly().FullName;
			// The following line of code returns the type.
			typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
			return typeToDeserialize;
		}

		return null;
	}
}

public class ProfileManager : MonoBehaviour
{
	private static ProfileManager g_instance = null;
	/// <summary>
	/// Short file names at first; LoadSettings0 and LoadSettings1 replace entries in place with
	/// full paths under persistentDataPath.
	/// </summary>
	private static string[] m_profileFilenames = {"Profile1.sav", "Profile2.sav", "Profile3.sav"};
	public const int m_maxProfileSlots = 3;
	/// <summary>
	/// Per-slot cache of file existence; ProfileExists uses it only when no positive
	/// SaveGameVersion pref exists.
	/// </summary>
	private	bool [] m_profileExists = new bool[m_maxProfileSlots];
	/// <summary>
	/// -1 means no slot is selected: Save returns early and GetPlayerName returns a placeholder.
	/// </summary>
	private	int m_currentSlot = -1;
	private int m_backupIndex = 0;
	private	string [] m_playerNames = new string[m_maxProfileSlots];
	private	string m_language = string.Empty;
	private bool m_notificationsEnabled = true;
	private bool m_hasCrashed = false;
	
	private double m_lastBackupTime = 0.0;
	
	/// <summary>
	/// Set true in Awake and stored as "running" in settings; LoadProfileSettings reads a stored
	/// true as a sign of a crash.
	/// </summary>
	private bool m_appRunning = false;

	private AsyncGameSaver m_asyncSaver;
	/// <summary>
	/// Re-entrancy flag for file access, checked by Save, LoadVersion0 and LoadVersion1.
	/// </summary>
	private bool m_accessingFile = false;
	
	private static readonly object static_lock = new object();

	/// <summary>
	/// Returns the instance from the most recent Awake, or null if no Awake has run yet.
	/// </summary>
	public static ProfileManager Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		// DontDestroyOnLoad keeps the manager, its children and the saver across scene loads.
		DontDestroyOnLoad(gameObject);
		m_appRunning = true;
		m_asyncSaver = gameObject.AddComponent<AsyncGameSaver>();
	}

	/// <summary>
	/// Web players skip settings loading entirely.
	/// </summary>
	private IEnumerator Start()
	{
		if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
		    Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			yield break;
		}

		// A DeletePrefs.txt marker wipes all PlayerPrefs once; the marker is then deleted. Because
		// this happens before LoadSettings, SettingsVersion reads as 0 and the legacy path runs.
		if (File.Exists(Path.Combine(Application.persistentDataPath, "DeletePrefs.txt")))
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
			File.Delete(Path.Combine(Application.persistentDataPath, "DeletePrefs.txt"));
		}

		LoadSettings();
	}

	/// <summary>
	/// Returns 0 when the key is absent, which Load treats as the legacy format.
	/// </summary>
	private int GetSaveVersion()
	{
		int saveVersion = 0;
		if (PlayerPrefs.HasKey("SaveGameVersion"))
		{
			saveVersion = PlayerPrefs.GetInt("SaveGameVersion");
		}
		return saveVersion;
	}
	
	/// <summary>
	/// An absent key or a value of 0 selects the legacy loader, and any other value selects the
	/// PlayerPrefs loader. SaveSettings1 always writes 1, so after one save, later launches take
	/// LoadSettings1.
	/// </summary>
	private void LoadSettings()
	{
		int settingsVersion = 0;
		if (PlayerPrefs.HasKey("SettingsVersion"))
		{
			settingsVersion = PlayerPrefs.GetInt("SettingsVersion");
		}
		Debug.Log("Loading settings " + settingsVersion);
		if (settingsVersion == 0)
		{
			LoadSettings0();
		}
		else
		{
			LoadSettings1();
		}
	}

	// Legacy because we saved as .sav file, not exactly a good idea, but there
	// is no harm in properly using PlayerPrefs
	private void LoadSettings0()
	{
		if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
		    Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			return;
		}

		// Starts true so that, when the settings file loads, slots that have files keep the names
		// that were read.
		bool profileSettingsExist = true;
		string profileSettingsPath = Path.Combine(Application.persistentDataPath, "ProfileSettings.sav");
		if (File.Exists(profileSettingsPath))
		{
			// If the callback fails, the names are reset to "Empty" and stored again.
			profileSettingsExist = DataSerialisationTool.Load(profileSettingsPath, LoadProfileSettings);
			if (!profileSettingsExist)
			{
				m_playerNames[0] = "Empty";
				m_playerNames[1] = "Empty";
				m_playerNames[2] = "Empty";
				SaveSettings();
			}
		}
		else
		{
			m_playerNames[0] = "Empty";
			m_playerNames[1] = "Empty";
			m_playerNames[2] = "Empty";

			SaveSettings();
		}

		// Slots without a file are named "Empty". A slot with a file but no readable settings gets
		// a random soldier name, or "Panic" when no SoldierRoster exists.
		for (int i = 0; i < m_profileFilenames.Length; ++i)
		{
			m_profileFilenames[i] = Path.Combine(Application.persistentDataPath, m_profileFilenames[i]);
			m_profileExists[i] = File.Exists(m_profileFilenames[i]);
			if (m_profileExists[i] == false)
			{
				m_playerNames[i] = "Empty";
			}
			else if (!profileSettingsExist)
			{
				//make sure it has some name, for v1.0.5 and below;
				if(SoldierRoster.Instance() != null)
				{
					m_playerNames[i] = SoldierRoster.Instance().GetRandomSoldierName();
				}
				else
				{
					m_playerNames[i] = "Panic";
				}
				SaveSettings();
			}
		}
		
		// Writes through SaveSettings1, so this also stores SettingsVersion 1 and moves the player
		// to the PlayerPrefs format.
		SaveSettings();
	}

	/// <summary>
	/// Each value is applied only if its key exists; otherwise the field keeps its current value,
	/// for example notifications stay enabled and the language stays empty.
	/// </summary>
	private void LoadSettings1()
	{
		for (int i = 0; i < m_playerNames.Length; ++i)
		{
			if (PlayerPrefs.HasKey("name" + i))
			{
				m_playerNames[i] = PlayerPrefs.GetString("name" + i);
			}
		}

		if (PlayerPrefs.HasKey("language"))
		{
			m_language = PlayerPrefs.GetString("language");
		}

		if (PlayerPrefs.HasKey("notifications"))
		{
			m_notificationsEnabled = PlayerPrefs.GetInt("notifications") == 1;
		}

		if (PlayerPrefs.HasKey("crashed"))
		{
			m_hasCrashed = PlayerPrefs.GetInt("crashed") == 1;
		}

		if (PlayerPrefs.HasKey("running"))
		{
			m_appRunning = PlayerPrefs.GetInt("running") == 1;
		}

		// The stored token is restored only when R2Settings has an empty token, so a token already
		// in memory is kept.
		if (PlayerPrefs.HasKey("PlayerToken") && 
		    R2Settings.Instance().PlayerToken() == string.Empty)
		{
			R2Settings.Instance().SetPlayerToken(PlayerPrefs.GetString("PlayerToken"));
		}
		// Only slot 0's path and existence are refreshed here.
		m_profileFilenames[0] = Path.Combine(Application.persistentDataPath, "Profile1.sav");
		m_profileExists[0] = File.Exists(m_profileFilenames[0]);
	}

	/// <summary>
	/// Always writes to PlayerPrefs; the legacy file writer is not used.
	/// </summary>
	public void SaveSettings()
	{
		SaveSettings1();
	}
	
	private void SaveSettings0()
	{
		if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
		    Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			return;
		}

		// Skips the write unless the game state allows saving.
		if(!IsSafeToSave(false))
			return;

		string profileSettingsPath = Path.Combine(Application.persistentDataPath, "ProfileSettings.sav");
		bool saveResult = DataSerialisationTool.Save(profileSettingsPath, SaveProfileSettings);
	}

	/// <summary>
	/// Writes each setting under the same key that LoadSettings1 reads. "ProfileExists" is set to 1
	/// on every call, whichever slots have data.
	/// </summary>
	private void SaveSettings1()
	{
		for (int i = 0; i < m_playerNames.Length; ++i)
		{
			PlayerPrefs.SetString("name" + i, m_playerNames[i]);
		}
		PlayerPrefs.SetString("language", m_language);
		PlayerPrefs.SetInt("notifications", Convert.ToInt32(m_notificationsEnabled));
		PlayerPrefs.SetInt("crashed", Convert.ToInt32(m_hasCrashed));
		PlayerPrefs.SetInt("running", Convert.ToInt32(m_appRunning));
		PlayerPrefs.SetInt("SettingsVersion", 1);
		PlayerPrefs.SetInt("ProfileExists", 1);
		if (R2Settings.Instance().PlayerToken() != string.Empty)
		{
			PlayerPrefs.SetString("PlayerToken", R2Settings.Instance().PlayerToken());
		}
	}
	
	// callback for loading profiles
	private bool LoadProfileSettings(SerializationInfo info)
	{
		try
		{
			for (int i = 0; i < m_playerNames.Length; ++i)
			{
				m_playerNames[i] = (string)info.GetValue("name" + i, typeof(string));
				if (m_playerNames[i] == null)
				{
					return false;
				}
			}

			m_language = (string)info.GetValue("language", typeof(string));
			m_notificationsEnabled = (bool)info.GetValue("notifications", typeof(bool));
			m_hasCrashed = (bool)info.GetValue("crashed", typeof(bool));

			bool running = (bool)info.GetValue("running", typeof(bool));
			// If the app was still marked as running in the last stored settings, the previous
			// session is counted as a crash.
			if (running)
			{
			 	m_hasCrashed = true;
			}
			return true;
		}
		catch(Exception)
		{
			Debug.LogWarning("Sorry, your setting are corrupt!");

			return false;
		}
	}

	// callback for saving profiles
	private bool SaveProfileSettings(SerializationInfo info)
	{
		for (int i = 0; i < m_playerNames.Length; ++i)
		{
			info.AddValue("name" + i,m_playerNames[i]);
		}
		info.AddValue("language", m_language);
		info.AddValue("notifications", m_notificationsEnabled);
		info.AddValue("crashed", m_hasCrashed);
		info.AddValue("running", m_appRunning);
		
		return true;
	}
	/// <summary>
	/// Selects the slot before saving, so later Save and GetPlayerName calls use it; a slot outside
	/// 0 to 2 throws an index exception.
	/// </summary>
	public void CreateProfile(int slot, string userName)
	{
		m_currentSlot = slot;
		m_playerNames[slot] = userName;
		SaveSettings();
		LeaderboardData.Instance().Initialise(userName);
	}

	/// <summary>
	/// Saving requires an ExtractionData instance whose object is active, and no level load in
	/// progress.
	/// </summary>
	public bool IsSafeToSave(bool ignoreErrors)
	{
		if(ExtractionData.Instance() == null)
			return false;
		
		if(!ExtractionData.Instance().gameObject.active)
			return false;

		 if (Application.isLoadingLevel)
             return false;
		 
		return true;
	}

	public bool IsSaving()
	{
		return m_asyncSaver.IsBusy();
	}
	/// <summary>
	/// Checks run in order: platform, selected slot, game state, then re-entrancy. Settings are
	/// written before the game save is requested.
	/// </summary>
	public void Save(bool async = true)
	{
		if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
		    Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			return;
		}

		if (m_currentSlot < 0)
		{
			return;
		}

		if(!IsSafeToSave(false))
			return;
		
		if ( m_accessingFile == true)
		{
			return;
		}
		// The flag covers only the synchronous part; an asynchronous save may still be running
		// after it is cleared, which IsSaving reports.
		m_accessingFile = true;
		
		SaveSettings1();
		SaveVersion1(async);
		
		m_accessingFile = false;
	}

	/// <summary>
	/// Under the lock, an existing slot file is first copied over its backup (for example
	/// Profile1.sav to Profile1.bak), then the new data is written.
	/// </summary>
	private void SaveVersion0()
	{
		lock( static_lock )
		{
			if (!IsSafeToSave(false))
				return;

			if (m_currentSlot >= 0)
			{
				if (File.Exists(m_profileFilenames[m_currentSlot]))
				{
					string backupFilename = m_profileFilenames[m_currentSlot].Replace(".sav", ".bak");
					File.Copy(m_profileFilenames[m_currentSlot], backupFilename, true);
				}

				bool saveResult = DataSerialisationTool.Save(m_profileFilenames[m_currentSlot], SaveProfileCallback);
				m_profileExists[m_currentSlot] = true;
			}
		}
	}

	private void SaveVersion1(bool async)
	{
		lock( static_lock )
		{
			if (!IsSafeToSave(false))
				return;

			// AsyncGameSaver returns false while an earlier save is busy, so this request is
			// dropped.
			bool saveResult = m_asyncSaver.Save(async);
			if (saveResult == false)
			{
				Debug.Log("Save request ignored as save already in progress");
			}
		}
	}

	/// <summary>
	/// Requires a selected slot, because -1 is used as an array index.
	/// </summary>
	public bool Load()
	{
		return Load(m_currentSlot);		
	}

	/// <summary>
	/// The leaderboard is initialised on every platform, but web players return true without
	/// reading any data. A SaveGameVersion of 1 selects the PersistantGameObject loader; any other
	/// value, including an absent key, selects the legacy file loader, which then saves again.
	/// </summary>
	public bool Load(int slot)
	{
		if (m_playerNames[slot] == null)
		{
			Debug.LogError("Player name == null in ProfileManager.Load");
			m_playerNames[slot] = "Unknown";
		}
		LeaderboardData.Instance().Initialise(m_playerNames[slot]);

		if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
		    Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			return true;
		}

		m_currentSlot = slot;

		Debug.Log("Loading save version" + GetSaveVersion());
		if (GetSaveVersion() == 1)
		{
			return LoadVersion1();
		}
		return LoadVersion0(true);
	}

	/// <summary>
	/// Returns false without reading if another file access is in progress.
	/// </summary>
	private bool LoadVersion1()
	{
		lock (static_lock)
		{
			if (m_accessingFile == true)
			{
				return false;
			}
			m_accessingFile = true;
			Debug.Log("Loading Version 1");
			
			ReadPersistantData();
			m_accessingFile = false;
			// Without an options argument, SendMessage expects at least one receiver of
			// OnProfileUpdated.
			gameObject.SendMessage("OnProfileUpdated");
			// Here the sanity result only drives the analytics event; the method still returns
			// true.
			SanityCheckGameData();
			
			if (!BuildSettings.IsRelease() && TimeData.Instance() != null && 
				PlayerPrefs.GetFloat("SaveTime") > TimeData.Instance().GetTotalStageTimePlayed())
			{
			}
			return true;
		}
	}

	/// <summary>
	/// GetComponentsInChildren returns only active PersistantGameObjects. An exception stops the
	/// remaining reads and is recorded as an analytics event instead of being rethrown.
	/// </summary>
	private void ReadPersistantData()
	{
		try
		{
			PersistantGameObject[] persistantObjects = gameObject.GetComponentsInChildren<PersistantGameObject>();

			foreach(PersistantGameObject persistantObject in persistantObjects)
			{
				persistantObject.Read();
			}
		}
		catch(Exception)
		{			
			AnalyticsTracker.Instance().LogEvent("SaveGameV1_Corrupted", null);
		}
	}
	
	/// <summary>
	/// If the primary file fails to load, the .bak file is tried; if that also fails, every
	/// receiver is reset to defaults. Whether or not a file exists, updateSaveVersion triggers a
	/// synchronous save through the current format, and the method returns true.
	/// </summary>
	private bool LoadVersion0(bool updateSaveVersion)
	{
		if (File.Exists(m_profileFilenames[m_currentSlot]))
		{
			int numGold = PlayerData15.Instance().GetNumZomberries();
			int numCredits = PlayerData15.Instance().GetNumCredits();

			if (m_accessingFile == true)
			{
				return false;
			}
			m_accessingFile = true;

			bool loadResult = DataSerialisationTool.Load(m_profileFilenames[m_currentSlot], LoadProfileCallback);
			// The slot is marked as existing whether or not the read succeeded.
			m_profileExists[m_currentSlot] = true;

			m_accessingFile = false;

			if (!loadResult)
			{
				// load backup
				string backupFilename = m_profileFilenames[m_currentSlot].Replace(".sav", ".bak");
				if (File.Exists(backupFilename))
				{
					loadResult = DataSerialisationTool.Load(backupFilename, LoadProfileCallback);
				}
				if (!loadResult)
				{
					Reset();
				}
			}
			else if (!SanityCheckGameData())
			{
				Debug.Log("Corrupted game data detected");
			}			
		}
		if (updateSaveVersion)
		{
			Save(false);
		}
		return true;
	}

	/// <summary>
	/// Besides removing the slot file, this wipes every PlayerPrefs key and writes back only the
	/// two version keys. The ProfileExists key is then gone, so ProfileExists returns false for
	/// every slot until SaveSettings1 runs again.
	/// </summary>
	public void Delete(int slot)
	{
		if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
		    Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			return;
		}

		if (ProfileExists(slot))
		{
			File.Delete(m_profileFilenames[slot]);
			m_profileExists[slot] = false;
			m_playerNames[slot] = "Empty";
			if (m_currentSlot == slot)
			{
				m_currentSlot = -1;
			}
		}

		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("SettingsVersion", 1);
		PlayerPrefs.SetInt("SaveGameVersion", 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Sends OnResetProfile to the manager object and to its children, then OnProfileUpdated so
	/// that listeners refresh.
	/// </summary>
	public void Reset()
	{
		gameObject.SendMessage("OnResetProfile", SendMessageOptions.DontRequireReceiver);		
		GameObjectUtils.SendMessageToChildren(transform, "OnResetProfile", true);
		gameObject.SendMessage("OnProfileUpdated");
	}

	#region V0 saving
	/// <summary>
	/// The two manager fields are written before the hierarchy, in the same order that
	/// LoadProfileCallback reads them.
	/// </summary>
	private bool SaveProfileCallback(SerializationInfo info)
	{
		SaveProfileUtil profile = new SaveProfileUtil(info);

		profile.SerialiseValue<int>("BackupIndex", ref m_backupIndex);
		profile.SerialiseValue<double>("m_lastBackupTime", ref m_lastBackupTime);
		SaveProfileRecursive( transform, profile );
		return true;
	}

	private void SaveProfileRecursive(Transform root, SaveProfileUtil profile)
	{
		if (root != null)
		{
			profile.PushPath( root.name );

			if (root.gameObject != null)
			{
				root.gameObject.SendMessage("OnSaveProfile", profile, SendMessageOptions.DontRequireReceiver);
			}

			for (int child = 0; child < root.GetChildCount(); ++child)
			{
				SaveProfileRecursive(root.GetChild(child), profile);
			}
			profile.PopPath();

		}
	}
	
	// callback for loading profiles
	private bool LoadProfileCallback(SerializationInfo info)
	{
		Debug.Log("Load profile");
		LoadProfileUtil profile = new LoadProfileUtil(info);
		
		try
		{
			profile.SerialiseValue<int>("BackupIndex", ref m_backupIndex);
			profile.SerialiseValue<double>("m_lastBackupTime", ref m_lastBackupTime);
			LoadProfileRecursive(transform, profile);
			
			gameObject.SendMessage("OnProfileUpdated");
			return true;
		}
		catch(Exception)
		{
			Debug.LogWarning("Sorry, your savegame is corrupt :(");
			return false;
		}
	}
	
	private void LoadProfileRecursive(Transform root, LoadProfileUtil profile)
	{
		profile.PushPath(root.name);
	
		root.gameObject.SendMessage("OnLoadProfile", profile, SendMessageOptions.DontRequireReceiver);
		
		for (int child = 0; child < root.GetChildCount(); ++child)
		{
			LoadProfileRecursive(root.GetChild(child), profile);
		}

		profile.PopPath();
	}
	#endregion

	/// <summary>
	/// When SaveGameVersion is positive, the answer is the single shared ProfileExists key and is
	/// the same for every slot. Only otherwise is the per-slot file cache used.
	/// </summary>
	public bool ProfileExists(int slot)
	{
		if (PlayerPrefs.HasKey("SaveGameVersion"))
		{
			int saveVersion = PlayerPrefs.GetInt("SaveGameVersion");
			if (saveVersion > 0)
			{
				return PlayerPrefs.HasKey("ProfileExists");
			}
		}
		return m_profileExists[slot];
	}

	public string GetPlayerName()
	{
		if (m_currentSlot >= 0)
		{
			return m_playerNames[m_currentSlot];
		}
		return "Not Signed In";
	}

	public string GetPlayerName(int slot)
	{
		return m_playerNames[slot];
	}

	public void SetLanguage(string language)
	{
		m_language = language;
	}
	public string GetLanguage()
	{
		return m_language;
	}
	
	public void SetNotificationsEnabled(bool state)
	{
		m_notificationsEnabled = state;
	}
	public bool GetNotificationsEnabled()
	{
		return m_notificationsEnabled;
	}

	// Returns false if the game data is corrupt
	private bool SanityCheckGameData()
	{
		bool dataOk = true;
		
		Dictionary<string, string> analyticsParams = AnalyticsTracker.Instance().GetParamsDictionary();

		// check the helicopter count
		List<Equipment> unlockedHeliList = new List<Equipment>(32);
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.HELICOPTER, ref unlockedHeliList);
		bool hasHelicopterUnlocked = unlockedHeliList.Count > 0;
		dataOk &= hasHelicopterUnlocked;
		analyticsParams.Add("HasUnlockedHelicopters", hasHelicopterUnlocked.ToString());

		// check the tower count
		unlockedHeliList.Clear();
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.TOWER, ref unlockedHeliList);
		bool hasTowerUnlocked = unlockedHeliList.Count > 0;
		dataOk &= hasTowerUnlocked;
		analyticsParams.Add("HasUnlockedTowers", hasTowerUnlocked.ToString());

		// check the primary weapon count
		unlockedHeliList.Clear();
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.PRIMARY, ref unlockedHeliList);
		bool hasPrimaryUnlocked = unlockedHeliList.Count > 0;
		dataOk &= hasPrimaryUnlocked;
		analyticsParams.Add("HasUnlockedPrimary", hasPrimaryUnlocked.ToString());

		// check the secondary weapon count
		unlockedHeliList.Clear();
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.SECONDARY, ref unlockedHeliList);
		bool hasSecondaryUnlocked = unlockedHeliList.Count > 0;
		dataOk &= hasSecondaryUnlocked;
		analyticsParams.Add("HasUnlockedSecondary", hasSecondaryUnlocked.ToString());

		// check the number of helicopters unlocked
		HelicopterDataController helicopterController = HelicopterDataController.Instance();

		for (int i = 0; i < helicopterController.GetNumHelicopters(); i++)
		{
			HelicopterData helicopterData = helicopterController.GetHelicopterByIndex(i);
			if (helicopterData == null)
			{
				analyticsParams.Add("HasNullHelicopter" + i, "true");
				dataOk = false;
				continue;
			}

			GlobeTowerLocationData towerLocationData = TowerLocationDataController.Instance().GetTowerLocation(helicopterData.GetOutpostLocationID());
			// A missing location or tower is recorded, and the ID comparison is skipped for that
			// helicopter.
			if (towerLocationData == null ||
			    towerLocationData.GetTower() == null)
			{
				analyticsParams.Add("HasHeliWithNullTower" + i, helicopterData.GetOutpostLocationID().ToString());
				dataOk = false;
			}

			// finally check that the outpost has a matching help 
			else if (helicopterData.GetOutpostLocationID() != towerLocationData.GetLocationID())
			{
				analyticsParams.Add("HasHeliTowerMismatch" + i, helicopterData.GetOutpostLocationID().ToString() + " & " + towerLocationData.GetLocationID().ToString());
				dataOk = false;
			}
		}
		
		if (!dataOk)
		{
			AnalyticsTracker.Instance().LogEvent("InvalidGameData", analyticsParams);
		}
		
		return dataOk;
	}

	/// <summary>
	/// The new state is stored at the next SaveSettings1 call.
	/// </summary>
	public void SetAppRunning(bool state)
	{
		m_appRunning = state;
	}

	public bool HasAppCrashed()
	{
		return m_hasCrashed;
	}

	// utility function which wipies save game data and awards player a stage 2 doomsday
	// to ensure they always get towers
	private void RecoverBadGameData(int oldGold, int oldCredits)
	{
		Reset();
		
		PlayerData15.Instance().AdjustZomberries(oldGold);
		PlayerData15.Instance().AdjustCredits(oldCredits);
		ExtractionData.Instance().LoadNewStage(1);
		TimeData.Instance().SetDoomsdayTime(2.3333333f);
		
		// SANITY CHECK - not enough money to perform the upgrade - give it to them
		int totalGold = PlayerData15.Instance().GetNumZomberries();
		if (totalGold <  CalbemexParams.Instance().m_goldAtStart)
		{
			PlayerData15.Instance().AwardZomberries(CalbemexParams.Instance().m_goldAtStart - totalGold, "Start Stage 1 bonus");
		}
		
		TimeData.Instance().FillAccelerationBar();

		// super simple, populate the outbreak site with a tower and helicopter
		// and insert some soldiers
		if (OutbreakDataController.Instance().GetNumPotentialOutbreakLocations() > 0)
		{	
			TowerLocationDataController towerController = TowerLocationDataController.Instance();
			GlobeLocationData globeLocation = OutbreakDataController.Instance().GetPotentialOutbreakLocation(0);
			GlobeTowerLocationData towerLocation = towerController.FindClosestFreeTower(globeLocation);
	
			List<Equipment> towerList = new List<Equipment>(32);
			EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.TOWER, ref towerList);		
	
			GlobeTowerData tower = towerController.InstantBuildTower(towerLocation.GetLocationID(), towerList[0]);
			GlobeOutPostTowerData outpostTower = tower.GetComponent<GlobeOutPostTowerData>();
	
			List<Equipment> helicopterList = new List<Equipment>(32);
			EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.HELICOPTER, ref helicopterList);		//- there's always one unlocked at this point, so take the first one
	
			HelicopterData helicopterData = outpostTower.CreateHelicopter(helicopterList[0]);
			
			SoldierRoster roster = SoldierRoster.Instance();
			// Only level-0 soldiers are assigned, and assignment stops once the helicopter holds
			// two soldiers.
			foreach (SoldierData soldierData in roster.m_soldiers)
			{
				if (helicopterData.GetNumSoldiers() < 2)
				{
					if (soldierData.GetLevel() == 0)
					{
						soldierData.SetOutpost(helicopterData.GetOutpostLocationID());
						soldierData.AssignToHelicopter(helicopterData.GetID());
					}
				}
			}
		}
		Save(false);
	}
}
