/*
 * Maps a weapon or upgrade number to its research-point price and its unlock time in minutes, by
 * evaluating one of four curves and truncating the result to int. The component is reached through
 * the static Instance set in Awake. OnSaveTweaks and OnLoadTweaks store the four curves and the
 * real-time flag under the ResearchParams path in the same order, and WriteValues exports the
 * curves to a CSV log.
 */
using UnityEngine;

public class ResearchParams : MonoBehaviour
{
	public NormalisedAnimationCurve m_researchPointsPerWeaponUnlock = new NormalisedAnimationCurve();

	public NormalisedAnimationCurve m_minutesToWeaponUnlock = new NormalisedAnimationCurve();

	public NormalisedAnimationCurve m_researchPointsPerUpgrade = new NormalisedAnimationCurve();

	public NormalisedAnimationCurve m_minutesToUpgrade = new NormalisedAnimationCurve();

	public bool m_useRealTimeResearch = true;

	private static ResearchParams g_instance = null;

	public static ResearchParams Instance()
	{
		return ResearchParams.g_instance;
	}

	private void Awake()
	{
		ResearchParams.g_instance = this;
	}

	/// <summary>
	/// Key names match the field names, and the load side uses the same names in the same order so
	/// the two stay paired.
	/// </summary>
	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("ResearchParams");
		this.m_researchPointsPerWeaponUnlock.SaveToProfile("m_researchPointsPerWeaponUnlock", profile);
		this.m_minutesToWeaponUnlock.SaveToProfile("m_minutesToWeaponUnlock", profile);
		this.m_researchPointsPerUpgrade.SaveToProfile("m_researchPointsPerUpgrade", profile);
		this.m_minutesToUpgrade.SaveToProfile("m_minutesToUpgrade", profile);
		profile.SerialiseValue<bool>("m_useRealTimeResearch", ref this.m_useRealTimeResearch);
		profile.PopPath();
	}

	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("ResearchParams");
		this.m_researchPointsPerWeaponUnlock.LoadFromProfile("m_researchPointsPerWeaponUnlock", profile);
		this.m_minutesToWeaponUnlock.LoadFromProfile("m_minutesToWeaponUnlock", profile);
		this.m_researchPointsPerUpgrade.LoadFromProfile("m_researchPointsPerUpgrade", profile);
		this.m_minutesToUpgrade.LoadFromProfile("m_minutesToUpgrade", profile);
		profile.SerialiseValue<bool>("m_useRealTimeResearch", ref this.m_useRealTimeResearch);
		profile.PopPath();
	}

	/// <summary>
	/// The cast truncates toward zero, so a curve value of 12.9 becomes 12 points. The same holds
	/// for the other three getters.
	/// </summary>
	public int GetResearchPointsForWeaponUnlock(int weaponNumber)
	{
		return (int)this.m_researchPointsPerWeaponUnlock.Evaluate((float)weaponNumber);
	}

	public int GetMinutesForWeaponUnlock(int weaponNumber)
	{
		return (int)this.m_minutesToWeaponUnlock.Evaluate((float)weaponNumber);
	}

	public int GetResearchPointsForUpgrade(int upgradeNumber)
	{
		return (int)this.m_researchPointsPerUpgrade.Evaluate((float)upgradeNumber);
	}

	public int GetMinutesForUpgrade(int upgradeNumber)
	{
		return (int)this.m_minutesToUpgrade.Evaluate((float)upgradeNumber);
	}

	/// <summary>
	/// Labels pair each curve with its x axis (weapon or upgrade number) and its unit (RP or
	/// minutes).
	/// </summary>
	public void WriteValues(CSVLogger logger)
	{
		this.m_researchPointsPerWeaponUnlock.WriteValues(logger, "Research Points Per Weapon Unlock", "Weapon Number", "RP", 1f);
		this.m_minutesToWeaponUnlock.WriteValues(logger, "Minutes To Unlock Weapon", "Weapon Number", "Minutes", 1f);
		this.m_researchPointsPerUpgrade.WriteValues(logger, "Research Points Per Weapon Upgrade", "Upgrade Number", "RP", 1f);
		this.m_minutesToUpgrade.WriteValues(logger, "Minutes To Upgrade", "Upgrade Number", "Minutes", 1f);
	}
}
