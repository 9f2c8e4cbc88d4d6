/*
 * Keeps the player's one-off help and hint flags, a tip counter and the last globe view
 * (longitude, latitude, zoom) in one component, reached through the static Instance accessor once
 * Awake has run. When a profile is saved, the globe fields are first refreshed from
 * GlobeController's current view, then each field is written under a key equal to its own field
 * name. Loading reads the same keys back into the fields, and resetting the profile clears the
 * hint flags and the tip number.
 */
using UnityEngine;

public class PettyData : MonoBehaviour
{
	/// <summary>
	/// Set by Awake. Instance returns null before any PettyData has woken, and if several exist,
	/// the last one to wake is the one returned.
	/// </summary>
	static PettyData g_instance = null;
	public static PettyData Instance()
		{
			return g_instance;
		}

	/// <summary>
	/// The globe view fields are refreshed from GlobeController only when saving, so between saves
	/// they hold the value last loaded or saved.
	/// </summary>
	public float m_globeZoomScale;

	public float m_globeLong;

	public float m_globeLat;

	public bool m_playerHasSeenResearchHelp;

	public bool m_shownHeathPackHint;

	public bool m_playedThroughTutorial;

	public bool m_playerHasSeenLittlebirdHelp;

	public bool m_shownEliteSolderIAPReminder;

	public bool m_shownMeleeHint;

	public bool m_shownGrenadesHint;

	public bool m_shownResearchReminder;

	public bool m_shownUseAccelerationBarReminder;

	/// <summary>
	/// This is a counter rather than a flag. It is saved and loaded like the hints, but
	/// OnResetProfile leaves it unchanged.
	/// </summary>
	public int m_timesShownAccelerationBarTimeout;

	public bool m_shownRubEnemiesHint;

	public bool m_shownBreakDownInfectionsHint;

	public bool m_shownUseAccelerationBarWillRefillHint;

	public int m_tipNumber;

	// Methods
	private void Awake()
	{
		g_instance = this;
		return;
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		// Each globe value is copied only when it is nonzero, so a zero reading keeps the stored
		// one. For example, if GetLat returns 0f while m_globeLat holds 12.5, then 12.5 is saved.
		// The whole step is skipped when there is no GlobeController instance.
		if(GlobeController.Instance() != null)
		{
			if(GlobeController.Instance().GetLong() != 0f)
			{
				this.m_globeLong = GlobeController.Instance().GetLong();
			}
			
			if(GlobeController.Instance().GetLat() != 0f)
			{
				this.m_globeLat = GlobeController.Instance().GetLat();
			}
			
			if(GlobeController.Instance().GetZoomScale() != 0f)
			{
				this.m_globeZoomScale = GlobeController.Instance().GetZoomScale();
			}
		}
		
		// These keys must match those in OnLoadProfile exactly, because each value is found again
		// by its string name.
		profile.SerialiseValue<float>("m_globeZoomScale", ref this.m_globeZoomScale);
		profile.SerialiseValue<float>("m_globeLong", ref this.m_globeLong);
		profile.SerialiseValue<float>("m_globeLat", ref this.m_globeLat);
		profile.SerialiseValue<bool>("m_playerHasSeenResearchHelp", ref this.m_playerHasSeenResearchHelp);
		profile.SerialiseValue<bool>("m_shownHeathPackHint", ref this.m_shownHeathPackHint);
		profile.SerialiseValue<bool>("m_playedThroughTutorial", ref this.m_playedThroughTutorial);
		profile.SerialiseValue<bool>("m_playerHasSeenLittlebirdHelp", ref this.m_playerHasSeenLittlebirdHelp);
		profile.SerialiseValue<bool>("m_shownEliteSolderIAPReminder", ref this.m_shownEliteSolderIAPReminder);
		profile.SerialiseValue<bool>("m_shownMeleeHint", ref this.m_shownMeleeHint);
		profile.SerialiseValue<bool>("m_shownGrenadesHint", ref this.m_shownGrenadesHint);
		profile.SerialiseValue<bool>("m_shownResearchReminder", ref this.m_shownResearchReminder);
		profile.SerialiseValue<bool>("m_shownRubEnemiesHint", ref this.m_shownRubEnemiesHint);
		profile.SerialiseValue<bool>("m_shownUseAccelerationBarReminder", ref this.m_shownUseAccelerationBarReminder);
		profile.SerialiseValue<int>("m_timesShownAccelerationBarTimeout", ref this.m_timesShownAccelerationBarTimeout);
		profile.SerialiseValue<bool>("m_shownBreakDownInfectionsHint", ref this.m_shownBreakDownInfectionsHint);
		profile.SerialiseValue<int>("m_tipNumber", ref this.m_tipNumber);
		profile.SerialiseValue<bool>("m_shownUseAccelerationBarWillRefillHint", ref this.m_shownUseAccelerationBarWillRefillHint);
		return;
	}

	/// <summary>
	/// Reads into the fields by ref, using the same key strings as OnSaveProfile. The globe values
	/// loaded here are what the next save writes whenever GlobeController reports zero for them.
	/// </summary>
	private void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_globeZoomScale", ref this.m_globeZoomScale);
		profile.SerialiseValue("m_globeLong", ref this.m_globeLong);
		profile.SerialiseValue("m_globeLat", ref this.m_globeLat);
		profile.SerialiseValue("m_playerHasSeenResearchHelp", ref this.m_playerHasSeenResearchHelp);
		profile.SerialiseValue("m_shownHeathPackHint", ref this.m_shownHeathPackHint);
		profile.SerialiseValue("m_playedThroughTutorial", ref this.m_playedThroughTutorial);
		profile.SerialiseValue("m_playerHasSeenLittlebirdHelp", ref this.m_playerHasSeenLittlebirdHelp);
		profile.SerialiseValue("m_shownEliteSolderIAPReminder", ref this.m_shownEliteSolderIAPReminder);
		profile.SerialiseValue("m_shownMeleeHint", ref this.m_shownMeleeHint);
		profile.SerialiseValue("m_shownGrenadesHint", ref this.m_shownGrenadesHint);
		profile.SerialiseValue<bool>("m_shownResearchReminder", ref this.m_shownResearchReminder);
		profile.SerialiseValue<bool>("m_shownRubEnemiesHint", ref this.m_shownRubEnemiesHint);
		profile.SerialiseValue<bool>("m_shownUseAccelerationBarReminder", ref this.m_shownUseAccelerationBarReminder);
		profile.SerialiseValue<int>("m_timesShownAccelerationBarTimeout", ref this.m_timesShownAccelerationBarTimeout);
		profile.SerialiseValue<bool>("m_shownBreakDownInfectionsHint", ref this.m_shownBreakDownInfectionsHint);
		profile.SerialiseValue<int>("m_tipNumber", ref this.m_tipNumber);
		profile.SerialiseValue<bool>("m_shownUseAccelerationBarWillRefillHint", ref this.m_shownUseAccelerationBarWillRefillHint);
		
		return;
	}

	/// <summary>
	/// Clears the hint flags and the tip number only. The globe view, m_playedThroughTutorial and
	/// m_timesShownAccelerationBarTimeout keep their current values.
	/// </summary>
	private void OnResetProfile()
	{
		this.m_playerHasSeenResearchHelp = false;
		this.m_shownHeathPackHint = false;
		this.m_playerHasSeenLittlebirdHelp = false;
		this.m_shownEliteSolderIAPReminder = false;
		this.m_shownMeleeHint = false;
		this.m_shownGrenadesHint = false;
		this.m_shownResearchReminder = false;
		this.m_shownRubEnemiesHint = false;
		this.m_shownUseAccelerationBarReminder = false;
		this.m_shownBreakDownInfectionsHint = false;
		this.m_shownUseAccelerationBarWillRefillHint = false;
		this.m_tipNumber = 0;
		return;
	}

	
}
