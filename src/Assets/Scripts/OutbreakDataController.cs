/*
 * Tracks outbreak state across the globe's locations: those waiting to outbreak, those
 * outbreaking, zompods and epicentres, plus a running infection count. Start pushes the tuning
 * parameters into static fields shared by every GlobeLocationData, and the tweak and profile hooks
 * save and load them. After a profile update, the lists are rebuilt from each location's own
 * state. Each infection change clears every location's zompod distance and recomputes it with a
 * layer-by-layer walk outward from each zompod. Time lapse hooks pass dt on to every location.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OutbreakDataController : MonoBehaviour
{

	/// <summary>
	/// Set in Awake, so Instance returns null until some controller has woken, and the last one to
	/// wake replaces any earlier one.
	/// </summary>
	private static OutbreakDataController g_instance = null;

	public static OutbreakDataController Instance ()
	{
		return g_instance;
	}

	public OutbreakParams m_outbreakParamsNew;

	public PopulationParams m_populationParams = new PopulationParams ();

	public InfectionParams m_infectionParams = new InfectionParams ();

	public NormalisedAnimationCurve m_zompodLevelToExtraEnemyCoverage = new NormalisedAnimationCurve ();

	public NormalisedAnimationCurve m_zompodLevelToEnemyRespawnFactor = new NormalisedAnimationCurve ();

	public NormalisedAnimationCurve m_zompodLevelToExtraNumPods = new NormalisedAnimationCurve ();

	/// <summary>
	/// Only the counters and epicentres are written to the profile; these lists are rebuilt from
	/// location state in OnProfileUpdated.
	/// </summary>
	private List<GlobeLocationData> m_zompods = new List<GlobeLocationData> (32);

	private List<GlobeLocationData> m_potentialOutbreaks = new List<GlobeLocationData> (32);

	private List<GlobeLocationData> m_outbreakingLocations = new List<GlobeLocationData> (8);

	private List<GlobeLocationData> m_epicentreLocations = new List<GlobeLocationData> (16);

	/// <summary>
	/// Link count handed to StartOutbreak when a waiting location becomes infected; OnResetScenario
	/// sets it to 1.
	/// </summary>
	private int m_linkSpreadByInfectedPotentialOutbreak;

	private int m_totalNumInfections;

	/// <summary>
	/// Reused frontier for the zompod walk, so no list is allocated per walk; entries are appended
	/// in order of increasing distance.
	/// </summary>
	private List<GlobeLocationData> m_locationsScratch = new List<GlobeLocationData> (256);

	private GlobeDataController m_globeData;
	
	private int m_lastTargetNumLinksToInfect;



	void Awake ()
	{
		g_instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// Every GlobeLocationData reads these shared statics, so replacing the parameter objects
		// later would not reach locations until Start runs again.
		GlobeLocationData.g_outbreakParams = m_outbreakParamsNew;
		GlobeLocationData.g_infectionParams = m_infectionParams;
		GlobeLocationData.g_populationParams = m_populationParams;

		// Looked up on this same GameObject; the profile save and load hooks skip the epicentre
		// list when it is absent.
		m_globeData = gameObject.GetComponent<GlobeDataController> ();
	}

	void OnSaveTweaks (SaveProfileUtil profile)
	{
		profile.PushPath ("OutbreakDataController");

		profile.SerialiseValue ("m_populationParams", ref m_populationParams);
		profile.SerialiseValue ("m_infectionParams", ref m_infectionParams);

		m_outbreakParamsNew.SaveToProfile ("m_outbreakParamsNew", profile);
		m_populationParams.SaveToProfile ("m_populationParams", profile);
		m_infectionParams.SaveToProfile ("m_populationParams", profile);

		m_zompodLevelToExtraEnemyCoverage.SaveToProfile ("m_zompodLevelToExtraEnemyCoverage", profile);
		m_zompodLevelToEnemyRespawnFactor.SaveToProfile ("m_zompodLevelToEnemyRespawnFactor", profile);
		m_zompodLevelToExtraNumPods.SaveToProfile ("m_zompodLevelToExtraNumPods", profile);

		profile.PopPath ();
	}

	void OnLoadTweaks (LoadProfileUtil profile)
	{
		profile.PushPath ("OutbreakDataController");

		profile.SerialiseValue ("m_populationParams", ref m_populationParams);
		profile.SerialiseValue ("m_infectionParams", ref m_infectionParams);

		m_outbreakParamsNew.LoadFromProfile ("m_outbreakParamsNew", profile);
		m_populationParams.LoadFromProfile ("m_populationParams", profile);
		m_infectionParams.LoadFromProfile ("m_populationParams", profile);

		m_zompodLevelToExtraEnemyCoverage.LoadFromProfile ("m_zompodLevelToExtraEnemyCoverage", profile);
		m_zompodLevelToEnemyRespawnFactor.LoadFromProfile ("m_zompodLevelToEnemyRespawnFactor", profile);
		m_zompodLevelToExtraNumPods.LoadFromProfile ("m_zompodLevelToExtraNumPods", profile);

		profile.PopPath ();
	}

	void OnSaveProfile (SaveProfileUtil profile)
	{
		// Only these counters and the epicentre list are persisted; the other lists are derived
		// again from the locations after loading.
		profile.SerialiseValue ("m_totalNumInfections", ref m_totalNumInfections);
		profile.SerialiseValue ("m_linkSpreadByInfectedPotentialOutbreak", ref m_linkSpreadByInfectedPotentialOutbreak);
		if (m_globeData != null) {
			m_globeData.SaveLocationListToProfile (profile, "m_epicentreLocations", ref m_epicentreLocations);
		}
	}

	void OnLoadProfile (LoadProfileUtil profile)
	{
		profile.SerialiseValue ("m_totalNumInfections", ref m_totalNumInfections);
		profile.SerialiseValue ("m_linkSpreadByInfectedPotentialOutbreak", ref m_linkSpreadByInfectedPotentialOutbreak);
		// Cleared first so that, when there is no globe data, no stale epicentres from the
		// previous scenario remain; when there is, the out parameter replaces the list entirely.
		m_epicentreLocations.Clear ();
		if (m_globeData != null) {
			m_globeData.LoadLocationListFromProfile (profile, "m_epicentreLocations", out m_epicentreLocations);
		}
	}

	void OnProfileUpdated ()
	{
		m_outbreakingLocations.Clear ();
		m_potentialOutbreaks.Clear ();
		m_zompods.Clear ();

		var locations = m_globeData.GetLocations ();

		// Waiting takes priority over in-progress for a location, but the zompod check is
		// independent, so one location can sit in both an outbreak list and the zompod list.
		foreach (var location in locations) {
			if (location.IsOutbreakWaiting ()) {
				m_potentialOutbreaks.Add (location);
			} else if (location.IsOutbreakInProgress ()) {
				m_outbreakingLocations.Add (location);
			}
            if (location.IsZompod())
            {
                m_zompods.Add(location);
            }
		}

		// Distances depend on the rebuilt zompod list, so they are recomputed only after the loop.
		InfectionStateChanged ();
	}

	void OnResetScenario ()
	{
		m_linkSpreadByInfectedPotentialOutbreak = 1;
		m_totalNumInfections = 0;

		m_potentialOutbreaks.Clear ();
		m_outbreakingLocations.Clear ();
        m_zompods.Clear();

		m_epicentreLocations.Clear ();
	}

	void OnStartScenario ()
	{
		// OnResetScenario has cleared the list, so after a reset the epicentre list starts with
		// just the city closest to the base.
		m_epicentreLocations.Add (GlobeDataController.Instance ().GetClosestLinkedCityToBase ());
	}

	public bool IsOutbreakInProgress ()
	{
		return m_outbreakingLocations.Count > 0;
	}

	public int GetNumOutbreakingLocations ()
	{
		return m_outbreakingLocations.Count;
	}

	public GlobeLocationData GetOutbreakingLocation (int i)
	{
		return m_outbreakingLocations [i];
	}

	public int GetNumEpicentreLocations ()
	{
		return m_epicentreLocations.Count;
	}

	public GlobeLocationData GetEpicentreLocation (int i)
	{
		return m_epicentreLocations [i];
	}

	public void AddEpicentreLocation (GlobeLocationData location)
	{
		m_epicentreLocations.Add (location);
	}

	public bool IsEpicentre (GlobeLocationData location)
	{
		return m_epicentreLocations.Contains (location);
	}

	public int GetNumPotentialOutbreakLocations ()
	{
		return m_potentialOutbreaks.Count;
	}

	public GlobeLocationData GetPotentialOutbreakLocation (int i)
	{
		return m_potentialOutbreaks [i];
	}

	public void AddPotentialOutbreakLocation (GlobeLocationData location)
	{
		m_potentialOutbreaks.Add (location);
	}

	public void AddOutbreakingLocation (GlobeLocationData location)
	{
		m_outbreakingLocations.Add (location);
		InfectionStateChanged ();
	}

	public void RemoveOutbreakingLocation (GlobeLocationData location)
	{
		// Unlike adding, removal does not trigger InfectionStateChanged, so zompod distances stay
		// as they were until the next change.
		m_outbreakingLocations.Remove (location);
	}

	public void PotentialOutbreakLocationInfected (GlobeLocationData location)
	{
		// Uses the stored spread count rather than a caller-supplied one, then drops the location
		// from the waiting list.
		location.StartOutbreak (m_linkSpreadByInfectedPotentialOutbreak);
		m_potentialOutbreaks.Remove (location);
	}
	
    public void AddZompodLocation(GlobeLocationData location)
    {
        m_zompods.Add(location);
        InfectionStateChanged();
    }
    
    public void RemoveZompodLocation(GlobeLocationData location)
    {
        m_zompods.Remove(location);
        InfectionStateChanged();
    }

	public int GetNumZomPods ()
	{
		return m_zompods.Count;
	}

	public void OnLocationInfected ()
	{
		m_totalNumInfections++;
		InfectionStateChanged ();
	}

	public int GetTotalNumInfections ()
	{
		return m_totalNumInfections;
	}

	public void SetLinkSpreadByInfectedPotentialOutbreak (int num)
	{
		m_linkSpreadByInfectedPotentialOutbreak = num;
	}

	void OnApplyTimeLapse (float dt)
	{
		var locations = m_globeData.GetLocations ();
		// Walks the globe's full location list, not just outbreaking ones.
		for(int i=0; i < locations.Count; ++i)
		{
			var locationData = locations[i];
			locationData.ApplyTimeLapse (dt);
		}
	}

	void OnApplyFixedTimeLapse (float dt)
	{
		var locations = m_globeData.GetLocations ();
		for(int i=0; i < locations.Count; ++i)
		{
			var locationData = locations [i];
			locationData.ApplyFixedTimeLapse (dt);
		}
	}

	/// <summary>
	/// Takes the entry at index 0 of the waiting list. When the list is empty it returns false and
	/// leaves the last target count unchanged.
	/// </summary>
	public bool StartRandomOutbreak (int numLinksToInfect)
	{
		if (m_potentialOutbreaks.Count > 0) {
			m_lastTargetNumLinksToInfect = numLinksToInfect;
			m_potentialOutbreaks [0].StartOutbreak (numLinksToInfect);
			m_potentialOutbreaks.RemoveAt (0);
			return true;
		}
		return false;
	}
	
	public int GetLastTargetNumLinksToInfect()
	{
		return m_lastTargetNumLinksToInfect;
	}

	public void InfectionStateChanged ()
	{
		m_locationsScratch.Clear ();

		var locations = m_globeData.GetLocations ();

		foreach (var location in locations) {
			location.ClearZomPodDistance ();
		}

		// The scratch list is reset for each zompod, so each walk starts from that zompod alone.
		// The feeding count excludes the zompod itself: if the walk reaches three more locations,
		// the scratch list holds four entries and the count is 3.
		foreach (var location in m_zompods) {
			m_locationsScratch.Clear ();
			m_locationsScratch.Add (location);
			RecurseSetAttachedToZomPod (0, 0);
			location.SetNumLocationsFeeding (m_locationsScratch.Count - 1);
		}
	}
	
	// startIndex is the first index of the nodes you'd like to set at this distance...
	void RecurseSetAttachedToZomPod(int startIndex, int nodeDistance)
	{
		// first set all the ones we have
		for(int i = startIndex; i < m_locationsScratch.Count; ++i)
		{
			// Every entry from startIndex to the end belongs to the current layer, so all of them
			// get the same distance.
			m_locationsScratch[i].SetZomPodDistance(nodeDistance);
		}
		
		// next, find all the ones that are in this list - these are the ones of the next nodeDistance
		var count = m_locationsScratch.Count;
		// count is captured before appending, so cities added in this pass form the next layer.
		// For example, with [Z] at call (0,0), Z appends A and B, and the recursion (1,1) sets A
		// and B to 1.
		for(int i = startIndex; i < count; ++i)
		{
			m_locationsScratch[i].AddFullyInfectedLinkedCitiesToList(ref m_locationsScratch);
		}
		
		// When a layer appends nothing, the next call finds startIndex equal to count, which ends
		// the recursion.
		if(startIndex != count)
		{
			RecurseSetAttachedToZomPod(count, nodeDistance+1);
		}
	}
}
