/*
 * Holds the player's profile: money, XP and level, reputation, adaptive difficulty, mission
 * counters and a play timer. Awake turns per-level XP increments into cumulative thresholds plus
 * one sentinel entry. AddXP, CalculateLevel, IsPlayerElite and the progression getters all index
 * that array. Mission outcomes arrive through OnMissionFinished and OnMissionRestarted, which move
 * reputation, difficulty and the mode-change prompt counter. The restart count feeds GetDifficulty
 * until the next finish resets it. OnSaveProfile and OnLoadProfile use matching keys and pass the
 * same SerializationInfo on to child objects.
 */
using System.Runtime.Serialization;
using UnityEngine;


public class PlayerData : MonoBehaviour
{
	/// <summary>
	/// Entry i is the XP needed to go from level i-1 to level i. Entry 0 is never read, because
	/// Awake forces the first threshold to 0.
	/// </summary>
	public int[] m_levelXPIncrements = new int[20];

	public const int m_maxReputationLevel = 5;

	/// <summary>
	/// Indexed by m_reputationLevel, which the code keeps between 0 and 5, so six entries are
	/// needed.
	/// </summary>
	public float[] m_reputationMultiplier = new float[6];

	private const float MISSIONS_PER_ZONE = 2f;

	/// <summary>
	/// Cumulative XP needed for each level, followed by one sentinel entry one above the maximum.
	/// The sentinel lets loops that read index level+1 stop at the top level.
	/// </summary>
	public int[] m_levelThresholds;

	private int m_xp;

	private int m_money = 2000;

	private int m_level;

	private int m_maxXP;

	private int m_reputationLevel;

	private float m_difficulty;

	private bool m_hardcoreMode;

	private int m_askForModeChangeCount;

	private float m_xpMultiplier = 1f;

	private float m_moneyMultiplier = 1f;

	private int m_numMissionsStarted;

	private int m_numMissionsFailed;

	private int m_numMissionsSucceeded;

	private int m_missionRestartTimes;

	private float m_gameTimer;

	private bool m_progressionLevelledUp;

	public PlayerData()
	{
	}

	private void Awake()
	{
		// For example, increments [0,100,150,200] give thresholds [0,100,250,450] and a maximum XP
		// of 450. The copy below then appends 451.
		this.m_levelThresholds = new int[this.m_levelXPIncrements.Length];
		this.m_levelThresholds[0] = 0;
		for (int i = 1; i < this.m_levelThresholds.Length; i++)
		{
			this.m_levelThresholds[i] = this.m_levelThresholds[i - 1] + this.m_levelXPIncrements[i];
		}
		this.m_maxXP = this.m_levelThresholds[this.m_levelThresholds.Length - 1];
		int[] thresholds = new int[this.m_levelThresholds.Length + 1];
		for (int j = 0; j < this.m_levelThresholds.Length; j++)
		{
			thresholds[j] = this.m_levelThresholds[j];
		}
		// XP is capped at m_maxXP, so it never reaches this sentinel through AddXP.
		// CalculateLevel's loop therefore always stops by the last real level.
		thresholds[this.m_levelThresholds.Length] = thresholds[this.m_levelThresholds.Length - 1] + 1;
		this.m_levelThresholds = thresholds;
		this.CalculateLevel();
	}

	/// <summary>
	/// The prompt fires after more than 3 net hardcore failures. In normal mode it fires after more
	/// than 5 net complete successes, and only past progression level 4.
	/// </summary>
	public bool AskForDifficultyChange()
	{
		if (this.IsHardcoreMode())
		{
			return this.m_askForModeChangeCount > 3;
		}
		return this.GetProgressionLevel() > 4f && this.m_askForModeChangeCount > 5;
	}

	public void ResetAskForDifficultyChange()
	{
		this.m_askForModeChangeCount = 0;
	}

	public int GetNumMissionsStarted()
	{
		return this.m_numMissionsStarted;
	}

	public int GetNumMissionsSucceeded()
	{
		return this.m_numMissionsSucceeded;
	}

	public void SetXPMultiplier(float multiplier)
	{
		this.m_xpMultiplier = multiplier;
	}

	public float GetXPMultipler()
	{
		return this.m_xpMultiplier;
	}

	public void SetMoneyMultiplier(float multiplier)
	{
		this.m_moneyMultiplier = multiplier;
	}

	public float GetMoneyMultiplier()
	{
		return this.m_moneyMultiplier;
	}

	public void DebugSetProgressionLevel(float progression, float difficulty)
	{
		this.m_level = Mathf.FloorToInt(progression);
		this.m_level = Mathf.Min(this.m_level, this.m_levelThresholds.Length - 2);
		int levelStartXP = this.m_levelThresholds[this.m_level];
		int levelEndXP = this.m_levelThresholds[this.m_level + 1];
		// Places XP partway into the level by the fractional progression. For example, progression
		// 2.5 gives level 2 and XP halfway between thresholds 2 and 3, and sets 5 missions as
		// succeeded.
		this.m_xp = (int)Mathf.Lerp(levelStartXP, levelEndXP, progression - this.m_level);
		this.m_difficulty = difficulty;
		this.m_numMissionsSucceeded = Mathf.CeilToInt(2f * progression);
	}

	public float GetProgressionLevel()
	{
		// Two successful missions make one progression level, capped at the maximum. For example,
		// 3 successes give 1.5.
		return Mathf.Min((float)this.m_numMissionsSucceeded / 2f, this.GetMaxProgressionLevel());
	}

	public float GetNormalisedProgressionLevel()
	{
		// Scales progression to 0..1 by dividing by the maximum progression level.
		return this.GetProgressionLevel() / this.GetMaxProgressionLevel();
	}

	public int GetMoney()
	{
		return this.m_money;
	}

	public void PurchaseMoney(int money)
	{
		this.m_money += money;
	}

	public void AddEarntMoney(int amount)
	{
		// Only positive amounts are reported to stats. PurchaseMoney changes the balance without
		// reporting anything.
		this.m_money += amount;
		if (amount > 0)
		{
			StatsData.Instance().OnMoneyEarned(amount);
		}
	}

	public int GetReputationLevel()
	{
		return this.m_reputationLevel;
	}

	public float GetReputationMultiplier()
	{
		return this.m_reputationMultiplier[this.m_reputationLevel];
	}

	public void SpendMoney(int amount)
	{
		this.m_money -= amount;
	}

	public int GetXP()
	{
		return this.m_xp;
	}

	/// <summary>
	/// At the top level the next entry is the unreachable sentinel, which would show 1 XP
	/// remaining. Returning 0 avoids that.
	/// </summary>
	public int GetRemainingXPForLevelUp()
	{
		if (this.IsPlayerElite())
		{
			return 0;
		}
		return this.m_levelThresholds[this.m_level + 1] - this.m_xp;
	}

	public void AddXPWithNoBonus(int amount)
	{
		this.AddXP(amount, 0f);
	}

	public int AddXP(int amount)
	{
		return this.AddXP(amount, 0f);
	}

	private int AddXP(int amount, float bonus)
	{
		// Both public overloads pass a bonus of 0. The multiplier then scales the amount and
		// truncates it: 105 × 1.5 = 157.5 gives 157.
		amount += (int)((float)amount * bonus);
		amount = (int)((float)amount * this.m_xpMultiplier);
		this.m_xp += amount;
		this.m_xp = Mathf.Min(this.m_xp, this.m_maxXP);
		// The level is rechecked only when XP reaches the next threshold. CalculateLevel rescans
		// from level 0, so one large gain can cross several levels, while a negative amount lowers
		// XP without lowering the level.
		if (this.m_xp >= this.m_levelThresholds[this.m_level + 1])
		{
			this.CalculateLevel();
			MusicManager.Instance().OnLevelUp();
			MessageManager2d.Instance().AddPrimaryMessage("Level Up!", 3f);
			if (this.IsPlayerElite())
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.ELITE_SOLDIER, true);
			}
		}
		return amount;
	}

	public int GetLevel()
	{
		return this.m_level;
	}

	public float GetMaxProgressionLevel()
	{
		return (float)(this.m_levelThresholds.Length - 1);
	}

	public float GetDifficulty()
	{
		// Each restart of the current mission divides difficulty further. For example, 0.6 with 2
		// restarts gives 0.2.
		return this.m_difficulty / (float)(1 + this.m_missionRestartTimes);
	}

	public bool IsHardcoreMode()
	{
		return this.m_hardcoreMode;
	}

	public void SetHardcoreMode(bool state)
	{
		this.m_hardcoreMode = state;
	}

	private void CalculateLevel()
	{
		// This branch is reached only if XP is at or above the sentinel, for example from loaded
		// or debug-set values. Otherwise the loop stops at the first threshold above XP.
		if (this.m_xp >= this.m_levelThresholds[this.m_levelThresholds.Length - 1])
		{
			this.m_level = this.m_levelThresholds.Length - 1;
		}
		else
		{
			this.m_level = 0;
			while (this.m_xp >= this.m_levelThresholds[this.m_level + 1])
			{
				this.m_level++;
			}
		}
	}

	public bool IsPlayerElite()
	{
		// The top real level. With the sentinel appended, it is the level reached at maximum XP.
		return this.m_level == this.m_levelThresholds.Length - 2;
	}

	private void OnMissionStarted()
	{
		this.m_numMissionsStarted++;
		this.m_progressionLevelledUp = false;
	}

	public int GetFailedMissionCost()
	{
		// Ten percent of current money, truncated, capped at 40000. For example, 25000 gives 2500
		// and 500000 gives 40000.
		return Mathf.Min(40000, (int)(GameData.GetPlayerData().GetMoney() * 0.1f));
	}

	private void OnMissionFinished(MissionResults results)
	{
		if (results.IsSuccess())
		{
			if (results.IsCompleteSuccess())
			{
				// The achievement triggers on the step from 4 to the reputation cap of 5.
				if (this.m_reputationLevel == 4)
				{
					Achievements.UnlockAchievement(Achievements.eAcheivement.MAJESTIC, false);
				}
				this.m_reputationLevel = Mathf.Min(this.m_reputationLevel + 1, 5);
			}
			float progressionLevel = this.GetProgressionLevel();
			this.m_numMissionsSucceeded++;
			// Compares whole progression levels before and after this success. For example, going
			// from 3 to 4 successes moves 1.5 to 2.0, so the flag is set.
			this.m_progressionLevelledUp = (Mathf.FloorToInt(this.GetProgressionLevel()) > Mathf.FloorToInt(progressionLevel));
			this.AddEarntMoney(results.m_moneyEarnt);
			Leaderboards.Post(Leaderboards.eLeaderboard.SUCCESSFUL_MISSIONS, this.m_numMissionsSucceeded);
		}
		else
		{
			// A restart already lowered reputation in OnMissionRestarted, so failing a restarted
			// mission does not lower it again.
			if (this.m_missionRestartTimes == 0)
			{
				this.m_reputationLevel = Mathf.Max(this.m_reputationLevel - 1, 0);
			}
			this.AddEarntMoney(results.m_moneyEarnt);
			this.m_numMissionsFailed++;
			this.m_difficulty -= 0.05f;
		}
		// This check runs after the success counter was incremented, so the mission just won
		// counts. Below 1.5, which is fewer than 3 successes, difficulty is held at 0.
		if (this.GetProgressionLevel() >= 1.5f)
		{
			float totalDamageTaken = LocalPlayer.Instance().GetTotalDamageTaken();
			if (totalDamageTaken < 1f)
			{
				// No damage adds 0.25 and half damage adds 0.125.
				this.m_difficulty += Mathf.InverseLerp(1f, 0f, totalDamageTaken) * 0.25f;
			}
			else
			{
				// This branch runs only for damage of 1 or more, where InverseLerp clamps to 1.
				// The reduction is therefore always exactly 0.1.
				this.m_difficulty -= Mathf.InverseLerp(0.5f, 1f, totalDamageTaken) * 0.1f;
			}
		}
		else
		{
			this.m_difficulty = 0f;
		}
		this.m_difficulty = Mathf.Clamp01(this.m_difficulty);
		// Clearing restarts here makes GetDifficulty undivided again for the next mission.
		this.m_missionRestartTimes = 0;
		if (this.IsHardcoreMode())
		{
			if (!results.IsSuccess())
			{
				this.m_askForModeChangeCount++;
			}
			else
			{
				this.m_askForModeChangeCount--;
				this.m_askForModeChangeCount = Mathf.Max(0, this.m_askForModeChangeCount);
			}
		}
		else if (results.IsCompleteSuccess())
		{
			this.m_askForModeChangeCount++;
		}
		else
		{
			this.m_askForModeChangeCount--;
			this.m_askForModeChangeCount = Mathf.Max(0, this.m_askForModeChangeCount);
		}
	}

	public void OnMissionRestarted()
	{
		// Reputation drops even in hardcore mode. There, the failed-mission cost is also charged,
		// with money floored at 0.
		this.m_reputationLevel = Mathf.Max(this.m_reputationLevel - 1, 0);
		this.m_missionRestartTimes++;
		if (this.m_hardcoreMode)
		{
			this.m_money -= this.GetFailedMissionCost();
			this.m_money = Mathf.Max(0, this.m_money);
			this.m_difficulty -= 0.1f;
		}
		else
		{
			this.m_difficulty -= 0.2f;
		}
		this.m_difficulty = Mathf.Max(this.m_difficulty, 0f);
	}

	public bool WasMissionRestarted()
	{
		return this.m_missionRestartTimes > 0;
	}

	public void OnLoadProfile(SerializationInfo info)
	{
		// SerializationInfo.GetValue throws if a key is absent. The last two keys go through
		// GetValueSafe with defaults instead: false for hardcore and 5 for the prompt counter.
		this.m_money = (int)info.GetValue("Money", typeof(int));
		this.m_xp = (int)info.GetValue("XP", typeof(int));
		// The level is taken as saved and is not recomputed from XP.
		this.m_level = (int)info.GetValue("PlayerLevel", typeof(int));
		this.m_reputationLevel = (int)info.GetValue("ReputationLevel", typeof(int));
		this.m_difficulty = (float)info.GetValue("Difficulty", typeof(float));
		this.m_xpMultiplier = (float)info.GetValue("XPMultiplier", typeof(float));
		this.m_moneyMultiplier = (float)info.GetValue("MoneyMultiplier", typeof(float));
		this.m_gameTimer = (float)info.GetValue("GameTimer", typeof(float));
		this.m_numMissionsStarted = (int)info.GetValue("MissionsStarted", typeof(int));
		this.m_numMissionsFailed = (int)info.GetValue("MissionsFailed", typeof(int));
		this.m_numMissionsSucceeded = (int)info.GetValue("MissionsSucceeded", typeof(int));
		this.m_hardcoreMode = (bool)SerialisationUtils.GetValueSafe(info, "HardcoreMode", typeof(bool), false);
		this.m_askForModeChangeCount = (int)SerialisationUtils.GetValueSafe(info, "ModeChangeCount", typeof(int), 5);
		GameObjectUtils.SendMessageToChildren(base.transform, "OnLoadProfile", info, true);
		if (this.IsPlayerElite())
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.ELITE_SOLDIER, false);
		}
	}

	public void OnSaveProfile(SerializationInfo info)
	{
		info.AddValue("Money", this.m_money);
		info.AddValue("XP", this.m_xp);
		info.AddValue("PlayerLevel", this.m_level);
		info.AddValue("ReputationLevel", this.m_reputationLevel);
		info.AddValue("Difficulty", this.m_difficulty);
		info.AddValue("XPMultiplier", this.m_xpMultiplier);
		info.AddValue("MoneyMultiplier", this.m_moneyMultiplier);
		info.AddValue("GameTimer", this.m_gameTimer);
		info.AddValue("MissionsStarted", this.m_numMissionsStarted);
		info.AddValue("MissionsFailed", this.m_numMissionsFailed);
		info.AddValue("MissionsSucceeded", this.m_numMissionsSucceeded);
		info.AddValue("HardcoreMode", this.m_hardcoreMode);
		info.AddValue("ModeChangeCount", this.m_askForModeChangeCount);
		GameObjectUtils.SendMessageToChildren(base.transform, "OnSaveProfile", info, true);
	}

	/// <summary>
	/// The XP and money multipliers and the hardcore flag are left as they are. Child objects reset
	/// through the same message.
	/// </summary>
	public void OnResetProfile()
	{
		this.m_money = 2000;
		this.m_xp = 0;
		this.m_level = 0;
		this.m_reputationLevel = 0;
		this.m_difficulty = 0f;
		this.m_numMissionsStarted = 0;
		this.m_numMissionsFailed = 0;
		this.m_numMissionsSucceeded = 0;
		this.m_missionRestartTimes = 0;
		this.m_gameTimer = 0f;
		this.m_askForModeChangeCount = 0;
		GameObjectUtils.SendMessageToChildren(base.transform, "OnResetProfile", null, true);
	}

	private void Update()
	{
		this.m_gameTimer += Time.deltaTime;
	}

	public StoryData GetStoryData(int level)
	{
		// Two-digit child names: level 3 looks for "Level03_Story".
		string n = string.Format("Level{0:00}_Story", level);
		Transform transform = base.transform.FindChild(n);
		if (transform)
		{
			return transform.GetComponent<StoryData>();
		}
		return null;
	}

	public StoryData GetPendingStoryData()
	{
		// Checks story levels 1 through the whole progression level plus one and returns the first
		// one not yet played. For example, progression 2.5 checks Level01 to Level03.
		int lastLevel = (int)this.GetProgressionLevel();
		for (int i = 0; i <= lastLevel; i++)
		{
			StoryData storyData = this.GetStoryData(i + 1);
			if (storyData && !storyData.m_storyPlayed)
			{
				return storyData;
			}
		}
		return null;
	}

	public bool DidProgressionLevelUp()
	{
		return this.m_progressionLevelledUp;
	}

	public void DebugAddCompletedMission()
	{
		this.m_numMissionsSucceeded++;
		Debug.Log("Progression Level " + this.GetProgressionLevel());
	}
}
