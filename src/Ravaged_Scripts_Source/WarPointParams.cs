/*
 * Holds four war-point amounts (pickup, extermination, mission objective and protection mission)
 * on a single component, reached through the static Instance that Awake sets. OnSaveTweaks and
 * OnLoadTweaks store and read them in the same order under the WarPointParams path, with keys
 * matching the field names.
 */
using UnityEngine;

public class WarPointParams : MonoBehaviour
{
	public int m_warPointsPerPickup = 500;

	public int m_warPointsPerExtermination = 10000;

	public int m_warPointsPerMissionObjective = 2000;

	public int m_warpointsPerProtectionMission = 5000;

	/// <summary>
	/// Null until Awake runs, and replaced by whichever instance wakes last.
	/// </summary>
	private static WarPointParams g_instance = null;

	public static WarPointParams Instance()
	{
		return WarPointParams.g_instance;
	}

	private void Awake()
	{
		WarPointParams.g_instance = this;
	}

	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("WarPointParams");
		profile.SerialiseValue<int>("m_warPointsPerPickup", ref this.m_warPointsPerPickup);
		profile.SerialiseValue<int>("m_warPointsPerExtermination", ref this.m_warPointsPerExtermination);
		profile.SerialiseValue<int>("m_warPointsPerMissionObjective", ref this.m_warPointsPerMissionObjective);
		profile.SerialiseValue<int>("m_warpointsPerProtectionMission", ref this.m_warpointsPerProtectionMission);
		profile.PopPath();
	}

	/// <summary>
	/// Key names must stay identical to those in OnSaveTweaks for the saved values to pair up,
	/// including the lowercase p in m_warpointsPerProtectionMission.
	/// </summary>
	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("WarPointParams");
		profile.SerialiseValue<int>("m_warPointsPerPickup", ref this.m_warPointsPerPickup);
		profile.SerialiseValue<int>("m_warPointsPerExtermination", ref this.m_warPointsPerExtermination);
		profile.SerialiseValue<int>("m_warPointsPerMissionObjective", ref this.m_warPointsPerMissionObjective);
		profile.SerialiseValue<int>("m_warpointsPerProtectionMission", ref this.m_warpointsPerProtectionMission);
		profile.PopPath();
	}
}
