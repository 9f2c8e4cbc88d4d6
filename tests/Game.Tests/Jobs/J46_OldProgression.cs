using UnityEngine;
using Xunit;

namespace GameTests;

public class J46_OldProgression : GameTest
{
	// The old game's data object: GameData with PlayerData and StatsData below it, and the level's spec.
	private static PlayerData CreateOldGameData()
	{
		GameObject root = new GameObject("GameData");
		root.active = false;
		root.AddComponent<GameData>();
		PlayerData player = Child(root, "PlayerData").AddComponent<PlayerData>();
		player.m_reputationMultiplier = new[] { 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f };
		Child(root, "StatsData").AddComponent<StatsData>();
		root.active = true;
		Create<LevelSpec>("LevelSpec", s => s.m_ModeType = eMode.RESCUE);
		return player;
	}

	[Fact]
	public void FinishedMissionPaysItsResultsAndMovesReputation()
	{
		PlayerData player = CreateOldGameData();
		int money = player.GetMoney();

		// all civilians saved and extracted: 2 x 3000 + 5000 complete success bonus, one reputation star up
		MissionResults results = new MissionResults(2, 2, 0, 0, 0f, 0f, true, true);
		Assert.Equal(11000, results.m_moneyEarnt);
		GameData.Instance().MissionFinished(results);
		Assert.Equal(money + 11000, player.GetMoney());
		Assert.Equal(1, player.GetReputationLevel());

		// the next complete success pays the reputation bonus (10% of the primary money at one star)
		results = new MissionResults(1, 2, 0, 0, 0f, 0f, true, true);
		Assert.Equal(300, results.m_reputationBonus);
		Assert.Equal(3300, results.m_moneyEarnt);

		// not extracted: a failure, no complete success bonus, and reputation drops back
		results = new MissionResults(1, 2, 0, 0, 0f, 0f, false, true);
		Assert.False(results.IsSuccess());
		GameData.Instance().MissionFinished(results);
		Assert.Equal(0, player.GetReputationLevel());
		Assert.Equal(money + 11000 + 3300, player.GetMoney());
	}
}
