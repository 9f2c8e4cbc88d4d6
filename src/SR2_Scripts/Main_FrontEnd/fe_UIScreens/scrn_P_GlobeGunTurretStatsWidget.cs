/*
 * Shows a gun turret's firepower and clip size from equipment given by ID or by object, hiding
 * itself when the tower data prefab has no GlobeGunTurretTowerData.
 */
using UnityEngine;

class GunTurretStatsWidget : MonoBehaviour
{
	GlobeGunTurretTowerData m_towerData;
	TowerEquipment m_towerEquipment;

	UISlider m_firepower;
	UILabel m_ammo;

	void Awake()
	{
		m_firepower = GameObjectUtils.GetChildComponent<UISlider>(transform, "Firepower");
		m_ammo = GameObjectUtils.GetChildComponent<UILabel>(transform, "AmmoLabel");
	}

	public void OnSetEquipmentID(string id)
	{
		OnSetEquipment(EquipmentDatabase.Instance().FindEquipment(id));
	}

	public void OnSetEquipment(Equipment equipment)
	{
		m_towerEquipment = equipment.GetComponent<TowerEquipment>();

		m_towerData = m_towerEquipment.m_towerDataPrefab.GetComponent<GlobeGunTurretTowerData>();
		if (m_towerData == null)
		{
			gameObject.SetActiveRecursively(false);
			return;
		}

		UpdateView();
	}

	void UpdateView()
	{
		// Damage per second of recoil is mapped from the 0.04–0.6 range onto 0–1 and clamped; e.g.
		// damage 0.3 with recoil 1 gives 0.3, so the slider shows (0.3-0.04)/0.56 ≈ 0.46.
		m_firepower.sliderValue = Mathf.InverseLerp(0.04f, 0.6f, m_towerData.m_damage / m_towerData.m_recoilTime);
		m_ammo.text = "" + m_towerData.m_ammoClipSize;
	}
}
