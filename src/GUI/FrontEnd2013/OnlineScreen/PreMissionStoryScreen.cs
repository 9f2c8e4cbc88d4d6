/*
 * Starts the tutorial mission when the story finishes, is skipped, or Escape is pressed, and every
 * route goes through StartMission. StartMission builds two level-40 soldiers with fixed weapon
 * pairs. It sets up a night city tutorial using the exterminate spec, clears that spec's pickups,
 * and asks the flow controller to load the mission.
 */
using UnityEngine;

public class PreMissionStoryScreen : MonoBehaviour {
	private bool m_starting;
	
	public void Finished() {
		StartMission();
	}
	
	private void OnSkipClicked() {
		StartMission();
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			StartMission();
		}
	}
	
	private void StartMission() {
		// m_starting blocks a second start while loading is under way. It is reset only when
		// LoadMission reports failure, so a later press can try again.
		if (m_starting) {
			return;
		}
		m_starting = true;
		
		SoldierData soldier1 = CreateSoldier(40, "M60", "SPAS12");
		SoldierData soldier2 = CreateSoldier(40, "M4A1", "MiniUzi");
		
		// Double check that this is actually what they have : P
		Debug.Log(""+soldier1.name + " " + soldier1.GetLevel());
		Debug.Log(""+soldier2.name + " " + soldier2.GetLevel());
		
		CurrentMissionSetup.Instance().AddSoldier(soldier1);
		CurrentMissionSetup.Instance().AddSoldier(soldier2);
		
		CurrentMissionSetup.Instance().Init(0, 0, eLocale.CITY, eMode.TUTORIAL, eTimeOfDay.NIGHT, MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE), 1f, null, null);
		CurrentMissionSetup.Instance().GetLevelSpec().m_pickups.Clear();

		if (!FlowController.Instance().LoadMission()) {
			m_starting = false;
		}
	}
	
	private SoldierData CreateSoldier(int level, string primary, string secondary) {
		SoldierRoster roster = SoldierRoster.Instance();
		SoldierData soldier = roster.CreateNewSoldier(level, -1);
		
		// so it is equipped
		soldier.BuyWeapon(primary);
		soldier.BuyWeapon(secondary);
		// Each weapon is bought before it is set, with the primary flagged true and the secondary
		// flagged false.
		soldier.SetWeapon(primary, true);
		soldier.SetWeapon(secondary, false);


		return soldier;
	}
}
