/*
 * Models one location on the globe as a node in a graph of links, and tracks its infection level,
 * population, outbreak and zompod status, and mission state. Each location keeps two link lists:
 * links where it is end A (the neighbour is at B) and links where it is end B (the neighbour is at
 * A). Most queries walk both lists and read the far end. An owner drives each CITY location
 * through ApplyFixedTimeLapse, which moves infection nodes and runs zompod behaviour, and through
 * ApplyTimeLapse, which kills population, spreads or decays infection and evacuates people. Any
 * state change only sets a dirty flag, and ApplyTimeLapse turns that flag into one signal for this
 * location and its neighbours. Tuning parameters and two scratch lists are static and shared by
 * every instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeLocationData : MonoBehaviour 
{ 
	/// <summary>
	/// Tuning shared by every location. These start null and must be assigned before any update,
	/// outbreak or evacuation method that reads them runs.
	/// </summary>
	public static InfectionParams g_infectionParams = null;
	public static PopulationParams g_populationParams = null;
	public static OutbreakParams g_outbreakParams = null;

    /// <summary>
    /// Marks a location that no zompod reaches. SetZomPodDistance only ever lowers the distance, so
    /// this large value lets the first real distance replace it, and IsAttachedToZomPod compares
    /// against it.
    /// </summary>
    private const int NOT_ATTACHED = 10000;

    /// <summary>
    /// Spread value passed to StartInfectionA/B on every link when an outbreak starts at this
    /// location.
    /// </summary>
    private const float m_minInfectionNodeSize = 0.25f;
    private const float m_maxInfectionNodeSize = 1f;

	private string m_locationName = string.Empty;
	private Quaternion m_coords = Quaternion.identity;
	private int m_id = -1;
    private eLocale m_locale;

	private float m_infectionLevel = 0f;
    /// <summary>
    /// True while this location's own infection level is above zero or any of its outgoing link
    /// spreads is above 0.01. It keeps IsInfected true after the level itself reaches zero.
    /// UpdateInfectionNodes and UpdateInfectionSpread recompute it, and Infect, the mission
    /// reductions and LoadFromProfile also set it.
    /// </summary>
    private bool m_isALinkInfected = false;
    /// <summary>
    /// Number of feeding locations, evaluated on the outbreak curve in UpdateZomPod to give the
    /// target infection level while this location is a zompod.
    /// </summary>
    private int m_locationsFeeding = 0;

	/// <summary>
	/// Links where this location is end A. For these the neighbour is GetLocationB(), per-end calls
	/// use index 0, and the A-suffixed link methods describe this side.
	/// </summary>
	private List<GlobeLocationLinkData> m_linksA = new List<GlobeLocationLinkData>(4);
	/// <summary>
	/// Links where this location is end B. For these the neighbour is GetLocationA(), per-end calls
	/// use index 1, and the B-suffixed link methods describe this side.
	/// </summary>
	private List<GlobeLocationLinkData> m_linksB = new List<GlobeLocationLinkData>(4);

	/// <summary>
	/// Hop distance to the nearest zompod, or NOT_ATTACHED when none reaches this location.
	/// </summary>
	private int m_zompodDistance = NOT_ATTACHED;

    private float m_nextInfectionNodeTime = 0f;
	/// <summary>
	/// Countdown reduced by dt in UpdateZomPod. When it falls below zero one node is fired and the
	/// countdown is refilled.
	/// </summary>
	private float m_timeForOutbreakRandomNode = 0f;
	private bool m_isOutbreaking = false;
	private bool m_isZompod = false;
	private bool m_isPotentialOutbreak = false;

    private bool m_nuked = false;

    private float m_maxPopulation = 1f;
    private float m_startPopulation = 0.7f;
    private float m_currentPopulation = 0.7f;

	private int m_numSideMissionsStarted = 0;

    private int m_sideMissionID = -1;
	private bool m_repairMissionAvailable = false;

	private bool m_isDoomsdayProtected = false;

	private int m_protectionMissionSpecIndex = -1;
    private int m_helicopterIndex = -1;
    /// <summary>
    /// Counts down only while the location is signed up and clean. A value below zero means the
    /// payday is ready, and StopProtectionMission sets it to -1.
    /// </summary>
    private float m_secondsTillProtectionPayday = 0.0f;
	private float m_hoursBetweenPaydays = 0.1f;
	/// <summary>
	/// Cached reciprocal of the full payday interval in seconds, used by
	/// GetProtectionMissionPercentage. It is zero until SignUpForProtectionMission or
	/// LoadFromProfile sets it.
	/// </summary>
	private float m_recipSecondsForProtectionPayday = 0.0f;

    /// <summary>
    /// Score written by outside code and read by SortByScore.
    /// </summary>
    private float m_sortScore = -1f;

    public enum eLocationType 
    {
        CITY,
        TOWER,
		SIDE_MISSION
    }

	/// <summary>
	/// Only CITY locations do anything in ApplyTimeLapse and ApplyFixedTimeLapse.
	/// </summary>
	private eLocationType m_type;

    /// <summary>
    /// Starts true, so the first update that finds the location cut off from every zompod kills its
    /// infection nodes exactly once, then the flag clears until it is attached again.
    /// </summary>
    private bool m_wasAttachedToZompod = true;

    // Population
    enum ePopulationState
    {
        OK,
        OVERCROWDED,
        EVACUATING
    }

    /// <summary>
    /// Set each ApplyTimeLapse by UpdatePopulationState. UpdatePopulation does nothing while the
    /// state is OK.
    /// </summary>
    private ePopulationState m_populationState = ePopulationState.OK;
    /// <summary>
    /// Countdown to the next evacuation or overcrowding move. It keeps counting down only while the
    /// state is not OK.
    /// </summary>
    private float m_timeToNextEvacuation = 0f;

    /// <summary>
    /// Set through NotifyStateUpdated. ApplyTimeLapse clears it after it sends the update signals.
    /// </summary>
    private bool m_stateDirty = false;

    /// <summary>
    /// Always sets the type to CITY. SetLocationType must be called afterwards for a tower or
    /// side-mission location.
    /// </summary>
    public void Init(int id, string locationName, eLocale locale, Quaternion coords, Vector3 position)
    {
		m_locationName = locationName;
		m_id = id;
        m_locale = locale;
		m_coords = coords;
		m_type = eLocationType.CITY;
		transform.position = position;
    }

    /// <summary>
    /// Sets the current population to the start value. Reset later restores the current population
    /// to that same start value.
    /// </summary>
    public void SetPopulation(float maxPopulation, float startPopulation)
    {
        m_maxPopulation = maxPopulation;
        m_startPopulation = startPopulation;
        m_currentPopulation = m_startPopulation;
    }

    public void SetCurrentPopulation(float population)
    {
        m_currentPopulation = population;
    }

    public float GetCurrentPopulation()
    {
        return m_currentPopulation;
    }

    public float GetStartPopulation()
    {
        return m_startPopulation;
    }

    public float GetMaxPopulation()
    {
        return m_maxPopulation;
    }

    public void SetLocationType(eLocationType type)
    {
        m_type = type;
    }

    public eLocationType GetLocationType()
    {
        return m_type;
    }

	public int GetID()
	{
		return m_id;
	}

    public eLocale GetLocale()
    {
        return m_locale;
    }

    /// <summary>
    /// Clears per-game infection, mission and outbreak state. It leaves the name, id, links, zompod
    /// distance, population limits, type, feeding count, population state and outbreak node timer
    /// as they are. Because the payday reciprocal becomes zero, GetProtectionMissionPercentage
    /// returns 1 until a new sign-up.
    /// </summary>
    public void Reset()
    {
        m_infectionLevel = 0f;
        m_isALinkInfected = false;
        m_protectionMissionSpecIndex = -1;
        m_isDoomsdayProtected = false;
        m_helicopterIndex = -1;

        m_isPotentialOutbreak = false;
		m_isOutbreaking = false;
		m_isZompod = false;
        m_nextInfectionNodeTime = 0f;
        m_currentPopulation = m_startPopulation;
        m_nuked = false;

        m_sideMissionID = -1;
		m_numSideMissionsStarted = 0;
		m_repairMissionAvailable = false;

		m_hoursBetweenPaydays = 0.1f;
		m_secondsTillProtectionPayday = 0f;
		m_recipSecondsForProtectionPayday = 0f;
	}


   /// <summary>
   /// Writes the fields under string keys that LoadFromProfile reads back one by one. Two keys
   /// differ from their field names ("m_signedUpMissionSpecIndex" and "m_secondsTillPayday"), and
   /// renaming a key would stop existing saves from loading that value. Derived values such as
   /// m_isALinkInfected and the payday reciprocal are not written.
   /// </summary>
   public void SaveToProfile(SaveProfileUtil profile)
   {
		profile.SerialiseValue("m_locationName", ref m_locationName);
		profile.SerialiseValue("m_id", ref m_id);
		profile.SerialiseValue("m_infectionLevel", ref m_infectionLevel);
		profile.SerialiseValue("m_isZompod", ref m_isZompod);
        profile.SerialiseValue("m_isPotentialOutbreak", ref m_isPotentialOutbreak);
		profile.SerialiseValue("m_nextInfectionNodeTime", ref m_nextInfectionNodeTime);
        profile.SerialiseValue("m_timeForOutbreakRandomNode", ref m_timeForOutbreakRandomNode);
        profile.SerialiseValue("m_signedUpMissionSpecIndex", ref m_protectionMissionSpecIndex);
		profile.SerialiseValue("m_isDoomsdayProtected", ref m_isDoomsdayProtected);
        profile.SerialiseValue("m_helicopterIndex", ref m_helicopterIndex);
        profile.SerialiseValue("m_currentPopulation", ref m_currentPopulation);
		profile.SerialiseValue("m_nuked", ref m_nuked);
        profile.SerialiseValue("m_secondsTillPayday", ref m_secondsTillProtectionPayday);
		profile.SerialiseValue("m_hoursBetweenPaydays", ref m_hoursBetweenPaydays);
        profile.SerialiseValue("m_sideMissionID", ref m_sideMissionID);
		profile.SerialiseValue("m_numSideMissionsStarted", ref m_numSideMissionsStarted);
		profile.SerialiseValue("m_repairMissionAvailable", ref m_repairMissionAvailable);
        profile.SerialiseValue("m_isOutbreaking", ref m_isOutbreaking);
	}

	/// <summary>
	/// Reads the same keys that SaveToProfile writes, then rebuilds the two derived values that are
	/// not stored.
	/// </summary>
	public void LoadFromProfile(LoadProfileUtil profile)
    {
		profile.SerialiseValue("m_locationName", ref m_locationName);
		profile.SerialiseValue("m_id", ref m_id);
		profile.SerialiseValue("m_infectionLevel", ref m_infectionLevel);
		profile.SerialiseValue("m_isZompod", ref m_isZompod);
        profile.SerialiseValue("m_isPotentialOutbreak", ref m_isPotentialOutbreak);
		profile.SerialiseValue("m_nextInfectionNodeTime", ref m_nextInfectionNodeTime);
        profile.SerialiseValue("m_timeForOutbreakRandomNode", ref m_timeForOutbreakRandomNode);
		profile.SerialiseValue("m_signedUpMissionSpecIndex", ref m_protectionMissionSpecIndex);
		profile.SerialiseValue("m_isDoomsdayProtected", ref m_isDoomsdayProtected);
        profile.SerialiseValue("m_helicopterIndex", ref m_helicopterIndex);
        profile.SerialiseValue("m_currentPopulation", ref m_currentPopulation);
		profile.SerialiseValue("m_nuked", ref m_nuked);
        profile.SerialiseValue("m_secondsTillPayday", ref m_secondsTillProtectionPayday);
		profile.SerialiseValue("m_hoursBetweenPaydays", ref m_hoursBetweenPaydays);
        profile.SerialiseValue("m_sideMissionID", ref m_sideMissionID);
		profile.SerialiseValue("m_numSideMissionsStarted", ref m_numSideMissionsStarted);
        profile.SerialiseValue("m_repairMissionAvailable", ref m_repairMissionAvailable);
        profile.SerialiseValue("m_isOutbreaking", ref m_isOutbreaking);

		// Derived from the spread values the links hold when this runs, not from a saved flag.
		m_isALinkInfected = GetTotalLinkInfection() > 0f;
		// Restores the reciprocal from the loaded interval so the protection percentage is correct
		// after a load.
		m_recipSecondsForProtectionPayday = 1f/MathUtils.HoursToSeconds(m_hoursBetweenPaydays);
	}

    /// <summary>
    /// Keeps the smallest distance offered. For example, with a stored 3, an offer of 5 is ignored
    /// and an offer of 2 is kept. ClearZomPodDistance must come first for the distance to grow
    /// again.
    /// </summary>
    public void SetZomPodDistance(int distance)
    {
        if (distance < m_zompodDistance)
        {
            m_zompodDistance = distance;
        }
    }

	public void SetNumLocationsFeeding(int num)
	{
        m_locationsFeeding = num;
	}

    public int GetZomPodDistance()
    {
        return m_zompodDistance;
    }

    /// <summary>
    /// Adds up every neighbour's zompod distance with each capped at 5, so an unattached neighbour
    /// (10000) counts as 5. For example, neighbours at 1, unattached and 3 give 1 + 5 + 3 = 9.
    /// </summary>
    public int GetTotalSurroundingZomPodDistance()
    {
        int total = 0;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            total += Mathf.Min(link.GetLocationB().GetZomPodDistance(), 5);
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            total += Mathf.Min(link.GetLocationA().GetZomPodDistance(), 5);
        }
        return total;
    }

    public void ClearZomPodDistance()
    {
        m_zompodDistance = NOT_ATTACHED;
    }

    public bool IsAttachedToZomPod()
    {
        return m_zompodDistance != NOT_ATTACHED;
    }

    public bool IsSideMissionLocation()
    {
        return m_type == eLocationType.SIDE_MISSION;
    }

    public int GetNumLinks()
    {
        return m_linksA.Count + m_linksB.Count;
    }

    /// <summary>
    /// Counts links in both lists whose target spread is full, whichever end the spread came from.
    /// </summary>
    public int GetNumFullyInfectedLinks()
    {
		int num = 0;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsTargetSpreadFullyInfected())
            {
                ++num;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsTargetSpreadFullyInfected())
            {
                ++num;
            }
        }
        return num;
    }

    /// <summary>
    /// Counts neighbours that report IsInfected, which includes neighbours whose own level is zero
    /// but whose outgoing links still carry spread.
    /// </summary>
    public int GetNumInfectedNeighbours()
    {
        int count = 0;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetLocationB().IsInfected())
            {
                ++count;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetLocationA().IsInfected())
            {
                ++count;
            }
        }
        return count;
    }

    public int GetNumLinksA()
    {
        return m_linksA.Count;
    }

    /// <summary>
    /// Finds the link to otherLocation and reports whether its target spread is full. If the two
    /// locations are not linked, it logs an error and returns false.
    /// </summary>
    private bool IsLinkToLocationFullyInfected(GlobeLocationData otherLocation)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetLocationB() == otherLocation)
            {
                return link.IsTargetSpreadFullyInfected();
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetLocationA() == otherLocation)
            {
                return link.IsTargetSpreadFullyInfected();
            }
        }
        Debug.LogError("Couldn't find link from " + this.name + " to " + otherLocation.name);
        return false;
    }

    /// <summary>
    /// Scratch list shared by every instance to avoid allocations. Each user clears it before
    /// filling it, so one method must finish with it before another method that uses it runs.
    /// </summary>
    static List<GlobeLocationLinkData> g_linksScratch = new List<GlobeLocationLinkData>(8);

    /// <summary>
    /// Searches the A list first, then the B list. The end indices use 0 for end A and 1 for end B,
    /// so a match in the A list gives (0, 1) and a match in the B list gives (1, 0). It returns
    /// null and -1 for both indices when the locations are not linked.
    /// </summary>
    public GlobeLocationLinkData GetLinkToLocation(GlobeLocationData otherLocation, out int myEndIndex, out int otherEndIndex)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetLocationB() == otherLocation)
            {
                myEndIndex = 0;
                otherEndIndex = 1;
                return link;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetLocationA() == otherLocation)
            {
                myEndIndex = 1;
                otherEndIndex = 0;
                return link;
            }
        }
        myEndIndex = -1;
        otherEndIndex = -1;
        return null;
    }

    public GlobeLocationData GetLinkedLocationA(int i)
    {
        return m_linksA[i].GetLocationB();
    }

    public GlobeLocationLinkData GetLinkA(int i)
    {
        return m_linksA[i];
    }

    /// <summary>
    /// Appends every link from both lists without checking for duplicates.
    /// </summary>
    public void AddLinksToList(ref List<GlobeLocationLinkData> listToAddTo)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            listToAddTo.Add(link);
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            listToAddTo.Add(link);
        }
    }

    /// <summary>
    /// Adds each neighbour at most once, using Contains on the target list, so a list built across
    /// several calls holds no repeats.
    /// </summary>
    public void AddLinkedCitiesToList(ref List<GlobeLocationData> listToAddTo)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (!listToAddTo.Contains(link.GetLocationB()))
            {
                listToAddTo.Add(link.GetLocationB());
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!listToAddTo.Contains(link.GetLocationA()))
            {
                listToAddTo.Add(link.GetLocationA());
            }
        }
    }

    /// <summary>
    /// Same as the single-list overload, but also skips any neighbour already in listToExclude.
    /// </summary>
    public void AddLinkedCitiesToList(ref List<GlobeLocationData> listToAddTo, ref List<GlobeLocationData> listToExclude)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (!listToAddTo.Contains(link.GetLocationB()) && !listToExclude.Contains(link.GetLocationB()))
            {
                listToAddTo.Add(link.GetLocationB());
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!listToAddTo.Contains(link.GetLocationA()) && !listToExclude.Contains(link.GetLocationA()))
            {
                listToAddTo.Add(link.GetLocationA());
            }
        }
    }

    /// <summary>
    /// A neighbour qualifies only when the link between them has full target spread and the
    /// neighbour itself reports IsInfected. The list is deduplicated the same way as
    /// AddLinkedCitiesToList.
    /// </summary>
    public void AddFullyInfectedLinkedCitiesToList(ref List<GlobeLocationData> listToAddTo)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsTargetSpreadFullyInfected() && link.GetLocationB().IsInfected() && !listToAddTo.Contains(link.GetLocationB()))
            {
                listToAddTo.Add(link.GetLocationB());
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsTargetSpreadFullyInfected() && link.GetLocationA().IsInfected() && !listToAddTo.Contains(link.GetLocationA()))
            {
                listToAddTo.Add(link.GetLocationA());
            }
        }
    }

    public int GetNumLinksB()
    {
        return m_linksB.Count;
    }

    public GlobeLocationData GetLinkedLocationB(int i)
    {
        return m_linksB[i].GetLocationA();
    }

    public GlobeLocationLinkData GetLinkB(int i)
    {
        return m_linksB[i];
    }

    public void SetNextZompodNodeTime(float time)
    {
        m_timeForOutbreakRandomNode = time;
    }

    /// <summary>
    /// Moves the infection level toward the outbreak curve's value for the current feeding count,
    /// then fires a node whenever the countdown runs out.
    /// </summary>
    private void UpdateZomPod(float dt)
    {
        float infectionTarget = g_outbreakParams.m_numFeedingLocationsToMaxInfection.Evaluate(m_locationsFeeding);
        MoveInfectionLevelTowardsTarget(infectionTarget, dt);

        m_timeForOutbreakRandomNode -= dt;
        if (m_timeForOutbreakRandomNode < 0f)
        {
            CreateRandomOutbreakInfectionNode(g_outbreakParams.m_zompodNodeSize);

            if (m_isOutbreaking)
            {
                // While outbreaking, the interval comes from the outbreak params.
                m_timeForOutbreakRandomNode = g_outbreakParams.GetTimeForNextOutbreakRandomNode();
            }
            else
            {
                // Otherwise the interval is random between the release time and 1.2 times it. For
                // example, a release time of 10 gives a value between 10 and 12.
                m_timeForOutbreakRandomNode = UnityEngine.Random.Range(g_outbreakParams.m_zombodToReleaseNodeTime, g_outbreakParams.m_zombodToReleaseNodeTime * 1.2f);
            }

        }
    }

    /// <summary>
    /// During an outbreak it picks a random link that still has outbreak nodes queued on this
    /// location's end. When no such link is left, the outbreak stops. Outside an outbreak it picks
    /// any link at random and sends an ordinary infection node. This branch indexes the scratch
    /// list directly, so it relies on the location having at least one link.
    /// </summary>
    private void CreateRandomOutbreakInfectionNode(float infectionLevel)
    {
        g_linksScratch.Clear();
        if (m_isOutbreaking)
        {
            foreach (GlobeLocationLinkData link in m_linksA)
            {
                if (link.HasOutbreakNodesToFire(0))
                {
                    g_linksScratch.Add(link);
                }
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                if (link.HasOutbreakNodesToFire(1))
                {
                    g_linksScratch.Add(link);
                }
            }
            if (g_linksScratch.Count > 0)
            {
                int randomLinkIndex = UnityEngine.Random.Range(0, g_linksScratch.Count);
                GlobeLocationLinkData randomLink = g_linksScratch[randomLinkIndex];
                // The start end is whichever end this location occupies, so the node always
                // travels from here to the neighbour.
                if (randomLink.GetLocationA() == this)
                {
                    randomLink.CreateOutbreakInfectionNode(0, 1, 1f, g_outbreakParams.m_nodeSpeed);
                }
                else
                {
                    randomLink.CreateOutbreakInfectionNode(1, 0, 1f, g_outbreakParams.m_nodeSpeed);
                }

            } else
            {
                StopOutbreak();
            }
            
        } else
        {
            AddLinksToList(ref g_linksScratch);
            int randomLinkIndex = UnityEngine.Random.Range(0, g_linksScratch.Count);
            GlobeLocationLinkData randomLink = g_linksScratch[randomLinkIndex];
            if (randomLink.GetLocationA() == this)
            {
                randomLink.CreateInfectionNode(0, 1, 1f, g_outbreakParams.m_nodeSpeed, true);
            } else
            {
                randomLink.CreateInfectionNode(1, 0, 1f, g_outbreakParams.m_nodeSpeed, true);
            }
        }
    } 

    /// <summary>
    /// Sums the infection travelling on this location's side of each link.
    /// </summary>
    private float GetTotalInfectionTravelling()
	{
		float total = 0f;
		foreach (GlobeLocationLinkData link in m_linksA)
		{
			total += link.GetInfectionTravellingA();
		}
		foreach (GlobeLocationLinkData link in m_linksB)
		{
			total += link.GetInfectionTravellingB();
		}
		return total;
	}

    /// <summary>
    /// Sums the infection levels of neighbours reached through links that are fully infected.
    /// </summary>
    private float GetSurroundingLinkedInfection()
    {
        float total = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsFullyInfected())
            {
                total += link.GetLocationB().GetInfectionLevel();
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsFullyInfected())
            {
                total += link.GetLocationA().GetInfectionLevel();
            }
        }
        return total;
    }

    /// <summary>
    /// Sums every neighbour's current population. It reads the private field directly, which is
    /// allowed because the neighbour is the same class.
    /// </summary>
    private float GetSurroundingPopulation()
    {
        float total = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            total += link.GetLocationB().m_currentPopulation;
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            total += link.GetLocationA().m_currentPopulation;
        }
        return total;
    }

    /// <summary>
    /// Called on the candidate destination with the link that leads to it. The score starts from
    /// this location's population. If the link is not fully infected, it adds twice the squared
    /// link spread plus random jitter up to randomness. It then adds 15% of the neighbours'
    /// population and 2.5% of each neighbour's surrounding population. For example, population 0.7,
    /// spread 0.5 and randomness 0 give 0.7 + 0.5 = 1.2 before the neighbour terms.
    /// </summary>
    private float ScoreForInfectionSpreadDestination(GlobeLocationLinkData targetLink, float randomness)
    {
        float score = m_currentPopulation;
        if (!targetLink.IsFullyInfected())
        {
            score += (targetLink.GetTotalSpread() * targetLink.GetTotalSpread()) * 2f;
            score += UnityEngine.Random.Range(0f, randomness);
        }
        score += GetSurroundingPopulation() * 0.15f;

        foreach (GlobeLocationLinkData link in m_linksA)
        {
            GlobeLocationData location = link.GetLocationB();
            score += location.GetSurroundingPopulation() * 0.025f;
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            GlobeLocationData location = link.GetLocationA();
            score += location.GetSurroundingPopulation() * 0.025f;
        }
        return score;
    }

    public GlobeLocationLinkData GetBestLinkForSendingInfectionNodeBack(out int startEndIndex, out int otherEndIndex)
    {
        // g_possibleLocations is the second shared scratch list, declared further down, and it
        // follows the same clear-before-use rule.
        g_possibleLocations.Clear();
        AddFullyInfectedLinkedCitiesToList(ref g_possibleLocations);
        // When there are no candidates, it logs every link for debugging and returns null with
        // both indices set to -1.
        if (g_possibleLocations.Count == 0)
        {
            foreach (GlobeLocationLinkData link in m_linksA)
            {
                Debug.Log(link.name + " fullyinfected=" + link.IsTargetSpreadFullyInfected() + " otherinfected= " + link.GetLocationB().name);
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                Debug.Log(link.name + " fullyinfected=" + link.IsTargetSpreadFullyInfected() + " otherinfected= " + link.GetLocationA().name);
            }
            Debug.LogError("No links for infection node", this);
            startEndIndex = otherEndIndex = -1;
            return null;
        }
        // Picks the candidate with the smallest zompod distance. The strict comparison keeps the
        // first candidate on a tie. Because the starting minimum is int.MaxValue, any smaller
        // distance, including the 10000 sentinel, is taken, so the random fallback below applies
        // only if every distance equals int.MaxValue.
        GlobeLocationData bestZomPodLocation = null;
        int min = int.MaxValue;
        foreach (GlobeLocationData location in g_possibleLocations)
        {
            int distance = location.GetZomPodDistance();
            if (distance < min)
            {
                min = distance;
                bestZomPodLocation = location;
            }
        }
        if (bestZomPodLocation == null)
        {
            int randomIndex = UnityEngine.Random.Range(0, g_possibleLocations.Count);
            bestZomPodLocation = g_possibleLocations[randomIndex];
        }
        return GetLinkToLocation(bestZomPodLocation, out startEndIndex, out otherEndIndex);
    }

    /// <summary>
    /// Scores every neighbour except ignoreLocation in three tiers. An infected neighbour with no
    /// zompod attached scores 10,000,000, the highest. An uninfected neighbour with population
    /// above 0.9 scores 1,000,000 plus its surrounding population. Any other neighbour scores its
    /// own zompod distance plus its capped surrounding distances, for example 2 + (1 + 5) = 8.
    /// </summary>
    public GlobeLocationLinkData GetBestLinkForSendingInfectionNodeOut(out int startEndIndex, out int otherEndIndex, GlobeLocationData ignoreLocation)
    {
        g_possibleLocations.Clear();
        AddLinkedCitiesToList(ref g_possibleLocations);
        g_possibleLocations.Remove(ignoreLocation);
        GlobeLocationData bestUninfectedLocation = null;
        float maxScore = 0f;
        foreach (GlobeLocationData location in g_possibleLocations)
        {
            float score = 0f;
            if (!location.IsInfected() && location.GetCurrentPopulation() > 0.9f)
            {
                score = 1000000f + location.GetSurroundingPopulation();
            }
            else if (location.IsInfected() && !location.IsAttachedToZomPod())
            {
                score = 10000000f;
            }
            else
            {
                score = location.GetTotalSurroundingZomPodDistance() + location.GetZomPodDistance();
            }

            // Only scores strictly above zero and above the best so far are taken. When nothing
            // scores above zero, the code picks a random remaining candidate, and it returns null
            // only when no candidate is left at all.
            if (score > maxScore)
            {
                maxScore = score;
                bestUninfectedLocation = location;
            }
        }

        if (bestUninfectedLocation == null)
        {
            if (g_possibleLocations.Count == 0)
            {
                startEndIndex = -1;
                otherEndIndex = -1;
                return null;
            }
            int randomIndex = UnityEngine.Random.Range(0, g_possibleLocations.Count);
            bestUninfectedLocation = g_possibleLocations[randomIndex];
        }
        return GetLinkToLocation(bestUninfectedLocation, out startEndIndex, out otherEndIndex);
    }

    public void SetSortScore(float score)
    {
        m_sortScore = score;
    }

    public float GetSortScore()
    {
        return m_sortScore;
    }

    /// <summary>
    /// Comparison for List.Sort that orders locations by sort score from highest to lowest, with
    /// equal scores returning 0.
    /// </summary>
    public static int SortByScore(GlobeLocationData a, GlobeLocationData b)
    {
        if (a.GetSortScore() > b.GetSortScore())
        {
            return -1;
        }
        if (b.GetSortScore() > a.GetSortScore())
        {
            return 1;
        }
        return 0;
    }

    static List<GlobeLocationData> g_possibleLocations = new List<GlobeLocationData>(8);

    /// <summary>
    /// The kill rate moves from the minimum to the maximum by the square of the infection level.
    /// For example, a level of 0.5 gives t = 0.25. The amount killed is capped at the current
    /// population, so the population never goes negative.
    /// </summary>
    private void KillSomePeople(float dt)
    {
        if (m_currentPopulation > 0f)
        {
            float killRate = Mathf.Lerp(g_infectionParams.MIN_INFECTION_KILL_RATE, g_infectionParams.MAX_INFECTION_KILL_RATE, m_infectionLevel * m_infectionLevel);
            float killAmount = Mathf.Min(killRate * dt, m_currentPopulation);
            m_currentPopulation -= killAmount;
        }
    }

    /// <summary>
    /// Runs only for non-zompod locations. A location cut off from every zompod loses 0.1 of
    /// infection per unit of dt while above 0.1, but the decay floors at 0.09, so decay alone never
    /// clears it. For example, a level of 0.15 with dt 1 becomes 0.09. A location still attached to
    /// a zompod instead moves toward the level its infected links imply.
    /// </summary>
    private void UpdateInfection(float dt)
    {
        if (m_infectionLevel > 0f || IsAttachedToZomPod())
        {
            if (!IsAttachedToZomPod())
            {
                if (m_infectionLevel > 0.1f)
                {
                    float newInfectionLevel = m_infectionLevel - (0.1f * dt);
                    newInfectionLevel = Mathf.Max(newInfectionLevel, 0.09f);
                    ReduceInfectionLevel(newInfectionLevel);
                    NotifyStateUpdated();
                }

                // Kills nodes only on the first update after detaching, not every frame.
                if (m_wasAttachedToZompod)
                {
                    m_wasAttachedToZompod = false;
                    KillAllInfectionNodes();
                }
            }
            else
            {
                m_wasAttachedToZompod = true;
                float infectionTarget = GetNonPodTargetInfectionLevel();
                MoveInfectionLevelTowardsTarget(infectionTarget, dt);
            }
        }
		// The payday clock ticks only while the location is signed up, completely clean and not
		// yet paid. The signal fires once, on the step that takes the countdown below zero,
		// because after that IsPaydayReady stops the ticking.
		if (m_infectionLevel <= 0 && !m_isALinkInfected && IsProtectionMission() && !IsPaydayReady())
		{
			m_secondsTillProtectionPayday -= dt;
			if (IsPaydayReady())
			{
				SigslotController.SendSignal("OnLocationPaydayReady", this);
			}
		}
    }

    /// <summary>
    /// Moves at 0.2 per unit of dt. The epsilon check stops a location already at its target from
    /// setting the dirty flag every frame.
    /// </summary>
    private void MoveInfectionLevelTowardsTarget(float targetInfectionLevel, float dt)
    {
        if (Mathf.Abs(targetInfectionLevel - m_infectionLevel) > float.Epsilon)
        {
            m_infectionLevel = Mathf.MoveTowards(m_infectionLevel, targetInfectionLevel, 0.2f * dt);
            NotifyStateUpdated();
        }        
    }

    /// <summary>
    /// Adds each link's contribution and caps the total at 1.
    /// </summary>
    public float GetNonPodTargetInfectionLevel()
    {
        float total = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            total += GetInfectionFromLink(link, link.GetLocationB());
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            total += GetInfectionFromLink(link, link.GetLocationA());
        }
		total = Mathf.Min(total, 1f);
        return total;
    }

    /// <summary>
    /// A link with full target spread gives 0.1, plus 0.0125 for each further fully infected link
    /// of the neighbour, plus 0.1 if the neighbour is a zompod. For example, a zompod neighbour
    /// with 3 such links gives 0.1 + 2 × 0.0125 + 0.1 = 0.225.
    /// </summary>
    private float GetInfectionFromLink(GlobeLocationLinkData link, GlobeLocationData otherLocation)
    {
        if (link.IsTargetSpreadFullyInfected())
        {
            float linkInfection = 0.1f;
            linkInfection += (otherLocation.GetNumFullyInfectedLinks() - 1) * 0.0125f;
            if (otherLocation.IsZompod())
            {
                linkInfection += 0.1f;
            }
            return linkInfection;
        }
        return 0f;
    }

    /// <summary>
    /// Runs while the location is infected. It advances the infection nodes on this location's side
    /// of each link and rebuilds m_isALinkInfected from its own level and the outgoing spreads.
    /// This rebuild is where the flag can become false, which makes IsInfected false.
    /// </summary>
    private void UpdateInfectionNodes(float dt)
    {
        if (m_infectionLevel > 0f || m_isALinkInfected)
        {
            m_isALinkInfected = (m_infectionLevel > 0f);
            foreach (GlobeLocationLinkData link in m_linksA)
            {
                link.UpdateInfectionA(dt);
                m_isALinkInfected |= link.GetSpreadFromA() > 0.01f;
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                link.UpdateInfectionB(dt);
                m_isALinkInfected |= link.GetSpreadFromB() > 0.01f;
            }
            NotifyStateUpdated();
        }
    }

    /// <summary>
    /// Same pattern as UpdateInfectionNodes, but it advances link spread. It is called from
    /// ApplyTimeLapse, while node movement runs from the fixed-step update.
    /// </summary>
    private void UpdateInfectionSpread(float dt)
    {
        if (m_infectionLevel > 0f || m_isALinkInfected)
        {
            m_isALinkInfected = (m_infectionLevel > 0f);
            foreach (GlobeLocationLinkData link in m_linksA)
            {
                link.UpdateInfectionSpreadA(dt);
                m_isALinkInfected |= link.GetSpreadFromA() > 0.01f;
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                link.UpdateInfectionSpreadB(dt);
                m_isALinkInfected |= link.GetSpreadFromB() > 0.01f;
            }
            NotifyStateUpdated();
        }
    }

    public bool IsEvacuating()
    {
        return m_populationState == ePopulationState.EVACUATING;
    }

    /// <summary>
    /// Evacuation starts when the location is infected or any incoming spread exceeds 0.9. The
    /// timer is pulled down to one interval, so the first evacuation waits no longer than that. A
    /// location is overcrowded when its population exceeds its start population, and an empty
    /// location is always OK.
    /// </summary>
    private void UpdatePopulationState()
    {
        if (m_currentPopulation > 0f)
        {
            if (IsInfected() || GetMaxIncomingLinkInfection() > 0.9f)
            {
                m_populationState = ePopulationState.EVACUATING;
                m_timeToNextEvacuation = Mathf.Min(m_timeToNextEvacuation, g_populationParams.TIME_BETWEEN_EVACUATIONS);
            }
            else if (m_currentPopulation > m_startPopulation)
            {
                m_populationState = ePopulationState.OVERCROWDED;
            }
            else
            {                
				m_populationState = ePopulationState.OK;
            }
        }
		else
		{
			m_populationState = ePopulationState.OK;
		}
    }

    public void DebugPrintEvacuationScores()
    {
        float score = ScoreForEvacuationDestination();
        Debug.Log("THIS " + name + "=" + score);
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (!link.IsFullyInfected())
            {
                GlobeLocationData otherLocation = link.GetLocationB();
                float otherScore = otherLocation.ScoreForEvacuationDestination();
                Debug.Log(otherLocation.name + "=" + otherScore);
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!link.IsFullyInfected())
            {
                GlobeLocationData otherLocation = link.GetLocationA();
                float otherScore = otherLocation.ScoreForEvacuationDestination();
                Debug.Log(otherLocation.name + "=" + otherScore);
            }
        }
    }

    public void DebugPrintInfectionScores()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            {
                GlobeLocationData otherLocation = link.GetLocationB();
                float otherScore = otherLocation.ScoreForInfectionSpreadDestination(link, 0f);
                Debug.Log(otherLocation.name + "=" + otherScore);
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            {
                GlobeLocationData otherLocation = link.GetLocationA();
                float otherScore = otherLocation.ScoreForInfectionSpreadDestination(link, 0f);
                Debug.Log(otherLocation.name + "=" + otherScore);
            }
        }
    }

    /// <summary>
    /// Adds 2 if the location is not evacuating, plus 1 minus its highest incoming spread, plus its
    /// free population space. For example, not evacuating with incoming 0.3 and free space 0.4
    /// gives 2 + 0.7 + 0.4 = 3.1.
    /// </summary>
    private float ScoreForEvacuationDestination()
    {
        float score = 0f;
        if (!IsEvacuating())
        {
            score += 2f;
        }
        float incomingInfectionMax = GetMaxIncomingLinkInfection();
        score += (1f - incomingInfectionMax);

        float freePopulation = GetFreePopulationSpace();
        score += freePopulation;

        return score;
    }

    /// <summary>
    /// Uses this location's own destination score as the baseline, so people move only to a
    /// neighbour that scores strictly higher. Infected neighbours and neighbours waiting for an
    /// outbreak are skipped, and the first best neighbour wins a tie. The amount is capped by this
    /// location's population and the destination's free space. Amounts of 0.001 or less are
    /// dropped.
    /// </summary>
    private void Evacuate(float population)
    {
        population = Mathf.Min(population, m_currentPopulation);
        GlobeLocationLinkData bestLink = null;

        GlobeLocationData bestLocation = null;
        float bestScore = ScoreForEvacuationDestination();
        foreach (GlobeLocationLinkData link in m_linksA)
        {
			GlobeLocationData otherLocation = link.GetLocationB();
			if(!otherLocation.IsInfected() && !otherLocation.IsOutbreakWaiting())
			{
				float score = otherLocation.ScoreForEvacuationDestination();
				if (score > bestScore)
				{
					bestScore = score;
					bestLink = link;
					bestLocation = otherLocation;
				}
			}
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
			GlobeLocationData otherLocation = link.GetLocationA();
			if(!otherLocation.IsInfected() && !otherLocation.IsOutbreakWaiting())
			{
				float score = otherLocation.ScoreForEvacuationDestination();
				if (score > bestScore)
				{
					bestScore = score;
					bestLink = link;
					bestLocation = otherLocation;
				}
			}
        }

        if (bestLink != null)
        {
            population = Mathf.Min(population, bestLocation.GetFreePopulationSpace());
            if (population > 0.001f)
            {
                bool nodeCreated = PopulationNodeDataController.Instance().CreateNode(bestLink.GetID(), g_populationParams.POPULATION_NODE_SPEED, population, m_id, transform.position, bestLocation.m_id, bestLocation.transform.position);
                // Population is removed only after the controller confirms it created the
                // travelling node, so a refused node costs nothing.
                if (nodeCreated)
                {
                    m_currentPopulation -= population;
                }
            }
        }
    }

    /// <summary>
    /// Fires at most one evacuation or overcrowding move per elapsed countdown, then draws the next
    /// delay at random between 70% and 100% of the relevant interval.
    /// </summary>
    private void UpdatePopulation(float dt)
    {
        if (m_populationState == ePopulationState.OK)
        {
            return;
        }
        m_timeToNextEvacuation -= dt;
        if (m_timeToNextEvacuation < 0f)
        {
            if (m_populationState == ePopulationState.EVACUATING)
            {
                Evacuate(g_populationParams.EVACUATION_PER_NODE);
                m_timeToNextEvacuation = UnityEngine.Random.Range(g_populationParams.TIME_BETWEEN_EVACUATIONS * 0.7f, g_populationParams.TIME_BETWEEN_EVACUATIONS);
            }
            else
            {
                Evacuate(g_populationParams.OVERCROWDED_SPREAD_PER_NODE);
                m_timeToNextEvacuation = UnityEngine.Random.Range(g_populationParams.TIME_BETWEEN_OVERCROWDED_MOVE * 0.7f, g_populationParams.TIME_BETWEEN_OVERCROWDED_MOVE);
            }
        }
    }

    /// <summary>
    /// Negative when the current population exceeds the maximum.
    /// </summary>
    public float GetFreePopulationSpace()
    {
        return m_maxPopulation - m_currentPopulation;
    }

    public void AddPopulation(float population)
    {
        m_currentPopulation += population;
    }

    /// <summary>
    /// Caps the level at 1.
    /// </summary>
    public void IncreaseInfectionLevel(float infection)
    {
        m_infectionLevel += infection;
        m_infectionLevel = Mathf.Min(m_infectionLevel, 1f);
        NotifyStateUpdated();
    }

    public bool IsAnyLinkedLocationUnInfected()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (!link.GetLocationB().IsInfected())
            {
                return true;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!link.GetLocationA().IsInfected())
            {
                return true;
            }
        }
        return false;
    }

	public bool IsAnyLinkedLocationPotentialOrZomPod()
	{
		foreach (GlobeLocationLinkData link in m_linksA)
		{
			GlobeLocationData location = link.GetLocationB();
			if(location.IsOutbreakWaiting() || location.IsZompod())
			{
				return true;
			}
		}
		foreach (GlobeLocationLinkData link in m_linksB)
		{
			GlobeLocationData location = link.GetLocationA();
			if(location.IsOutbreakWaiting() || location.IsZompod())
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Returns true when every link is fully infected, and also when the location has no links at
    /// all.
    /// </summary>
    public bool IsFullyInfected()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (!link.IsFullyInfected())
            {
                return false;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!link.IsFullyInfected())
            {
                return false;
            }
        }
        return true;
    }
    
    public void Infect()
    {
        Infect(0.1f);
    }

	/// <summary>
	/// Skips a location that is already infected and attached to a zompod, which keeps its
	/// zompod-driven level. Otherwise it raises the level to the larger of the two values, restarts
	/// the payday countdown, starts spread on every link and notifies the outbreak controller. A
	/// potential outbreak location also reports that it has been infected.
	/// </summary>
	public void Infect(float infectionLevel)
	{
		// Keep this so we don't destroy Zom Pod infection level
        if (!IsInfected() || !IsAttachedToZomPod())
        {
            m_infectionLevel = Mathf.Max(infectionLevel, m_infectionLevel);
            m_isALinkInfected = true;

			m_secondsTillProtectionPayday = MathUtils.HoursToSeconds(m_hoursBetweenPaydays);

            foreach (GlobeLocationLinkData link in m_linksA)
            {
                link.StartInfectionA(0.1f, 0.2f);
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                link.StartInfectionB(0.1f, 0.2f);
            }

			if(IsOutbreakWaiting())
			{
				OutbreakDataController.Instance().PotentialOutbreakLocationInfected(this);
			}
			OutbreakDataController.Instance().OnLocationInfected();

            NotifyStateUpdated();
        }
	}

    /// <summary>
    /// Fully infects the first link found that joins this location to the given one, and does
    /// nothing if they are not linked.
    /// </summary>
    public void InfectLinkToLocation(GlobeLocationData location)
	{
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetLocationB() == location)
            {
                link.FullyInfect();
                return;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetLocationA() == location)
            {
                link.FullyInfect();
                return;
            }
        }
	}

    public void KillAllInfectionNodes()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            link.KillAllInfectionNodes(0);
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            link.KillAllInfectionNodes(1);
        }
    }

    public void MakeDoomsdayProtected()
    {
        m_isDoomsdayProtected = true;
        NotifyStateUpdated();
        SigslotController.SendSignal("OnLocationDoomsdayProtected", this);
    }

    /// <summary>
    /// Becoming a potential outbreak cancels any protection mission at this location before the
    /// controller registers it.
    /// </summary>
    public void CreatePotentialOutbreak()
    {
        Debug.Log("Created Potential Outbreak at " + this.name, this);
        m_isPotentialOutbreak = true;
		StopProtectionMission();
		OutbreakDataController.Instance().AddPotentialOutbreakLocation(this);
		SigslotController.SendSignal("OnOutbreakCreated", this);
        NotifyStateUpdated();
    }

    /// <summary>
    /// Queues maxNodeNum = ceil(1 / m_maxLinkSpreadOnHit) nodes on numLinksToInfect randomly chosen
    /// links, and the same link can be picked again. For example, 0.3 gives ceil(3.33) = 4. Every
    /// other link gets Random.Range(2, floor(0.6 × maxNodeNum)) nodes, and the integer upper bound
    /// is exclusive, so 4 gives floor(2.4) = 2 and Range(2, 2) returns 2. Any positive
    /// numLinksToInfect needs at least one link.
    /// </summary>
    public void StartOutbreak(int numLinksToInfect)
    {
        m_isOutbreaking = true;
        m_isPotentialOutbreak = false;
        m_timeForOutbreakRandomNode = 1f;
        // Registers this location with the controller as a zompod before the links start
        // spreading.
        SetZomPod(true);
        m_infectionLevel = 0.1f;

        g_linksScratch.Clear();
        AddLinksToList(ref g_linksScratch);

        int maxNodeNum = Mathf.CeilToInt(1f / g_infectionParams.m_maxLinkSpreadOnHit);

        for (int i = 0; i < numLinksToInfect; ++i)
        {
            int randomIndex = UnityEngine.Random.Range(0, g_linksScratch.Count);
            GlobeLocationLinkData link = g_linksScratch[randomIndex];
            // Infection moves A to B
            if (link.GetLocationA() == this)
            {
                link.AddOutbreakNodesToFire(0, maxNodeNum);
            } else
            {
                link.AddOutbreakNodesToFire(1, maxNodeNum);
            }
        }
        
        int maxInitialNodeNum = Mathf.FloorToInt(maxNodeNum * 0.6f);

        foreach (GlobeLocationLinkData link in m_linksA)
        {
            link.StartInfectionA(m_minInfectionNodeSize, 0.5f);
            if (!link.HasOutbreakNodesToFire(0))
            {
                link.AddOutbreakNodesToFire(0, UnityEngine.Random.Range(2, maxInitialNodeNum));                
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            link.StartInfectionB(m_minInfectionNodeSize, 0.5f);
            if (!link.HasOutbreakNodesToFire(1))
            {
                link.AddOutbreakNodesToFire(1, UnityEngine.Random.Range(2, maxInitialNodeNum));
            }
        }

        OutbreakDataController.Instance().AddOutbreakingLocation(this);
        SigslotController.SendSignal("OnOutbreakStarted", this);

        NotifyStateUpdated();
    }

    /// <summary>
    /// Leaves m_isZompod set, so UpdateZomPod keeps firing ordinary nodes on the release-time
    /// interval.
    /// </summary>
    public void StopOutbreak()
    {
        m_isOutbreaking = false;
        OutbreakDataController.Instance().RemoveOutbreakingLocation(this);
        SigslotController.SendSignal("OnOutbreakStopped", this);
    }

	/// <summary>
	/// The first sign-up sends a signal. A repeat sign-up only updates the interval and marks the
	/// state dirty. Both cases restart the countdown and its reciprocal.
	/// </summary>
	public void SignUpForProtectionMission(int specIndex, float hoursBetweenPaydays)
	{
		bool notSignedUp = !IsProtectionMission();

		m_hoursBetweenPaydays = hoursBetweenPaydays;
		m_protectionMissionSpecIndex = specIndex;
		m_secondsTillProtectionPayday = MathUtils.HoursToSeconds(m_hoursBetweenPaydays);
        m_recipSecondsForProtectionPayday = 1f / m_secondsTillProtectionPayday;

		if(notSignedUp)
		{
			SigslotController.SendSignal("OnLocationSignedUp", this);
		}
		else
		{
        	NotifyStateUpdated();
		}
	}

    /// <summary>
    /// A countdown of -1 makes IsPaydayReady true, but with no spec index IsProtectionMission is
    /// false, so UpdateInfection neither ticks nor signals.
    /// </summary>
    public void StopProtectionMission()
    {
		m_secondsTillProtectionPayday = -1f;
		m_protectionMissionSpecIndex = -1;
		GlobeProtectionMissionDataController.Instance().OnMissionFinished(this);

        NotifyStateUpdated();
    }

    /// <summary>
    /// Gives the fraction of the interval that has elapsed. For example, a 360-second interval with
    /// 90 seconds left gives 0.75.
    /// </summary>
    public float GetProtectionMissionPercentage()
    {
        return 1f - (m_secondsTillProtectionPayday * m_recipSecondsForProtectionPayday);
    }

	public float GetProtectionMissionTime()
	{
		return m_secondsTillProtectionPayday;
	}

    public bool IsSaved()
    {
        return !IsInfected() && !m_nuked;
    }

    public bool IsInfected()
    {
        return m_infectionLevel > 0f || m_isALinkInfected;
    }

    public bool IsOutbreakWaitingOrInProgress()
    {
        return IsOutbreakInProgress() || IsOutbreakWaiting();
    }

    public bool IsOutbreakWaiting()
    {
        return m_isPotentialOutbreak;
    }

    public bool IsOutbreakInProgress()
    {
        return m_isZompod && m_isOutbreaking;
    }

    public bool IsZompod()
    {
        return m_isZompod;
    }

    public bool IsProtectionMission()
    {
        return m_protectionMissionSpecIndex >= 0;
    }

	public bool IsPaydayReady()
	{
		return m_secondsTillProtectionPayday < 0f;
	}

    public bool IsLinked()
    {
        return GetNumLinksA() > 0 || GetNumLinksB() > 0;
    }

    public bool IsAvailableForOutbreak()
    {
        // A location is available for an outbreak only when it has no protection mission, no
        // outbreak waiting or running, and at least one link.
        return !IsProtectionMission() && !IsOutbreakWaitingOrInProgress() && IsLinked();
    }

	public bool IsAvailableForProtectionMission()
	{
		return !IsProtectionMission() && !m_isZompod && !IsOutbreakWaiting();
	}

    public bool IsActive()
    {
        return IsAnyLinkInfected() || IsProtectionMission() || m_isDoomsdayProtected || IsOutbreakWaitingOrInProgress();
    }

    public bool IsDoomsdayProtected()
    {
        return m_isDoomsdayProtected;
    }

    /// <summary>
    /// Returns false for a location with no links, even when its own level is above zero. Otherwise
    /// it checks its own infection, then the far end's side of each link.
    /// </summary>
    public bool IsAnyLinkInfected()
    {
        if (m_linksA.Count == 0 && m_linksB.Count == 0)
        {
            return false;
        }
        if (IsInfected())
        {
            return true;
        }
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsInfectedB())
            {
                return true;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsInfectedA())
            {
                return true;
            }
        }
        return false;
    }

    public int GetNumInfectionNodes()
    {
        int total = 0;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            total += link.GetNumInfectionNodesA();
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            total += link.GetNumInfectionNodesB();
        }
        return total;
    }

    /// <summary>
    /// Incoming spread is spread from the neighbour's end, so this reads B for A-links and A for
    /// B-links.
    /// </summary>
    public float GetMaxIncomingLinkInfection()
    {
        float max = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            max = Mathf.Max(max, link.GetSpreadFromB());
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            max = Mathf.Max(max, link.GetSpreadFromA());
        }
        return max;
    }

    public float GetMaxLinkInfection()
    {
        float max = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            max = Mathf.Max(max, link.GetSpreadFromA());
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            max = Mathf.Max(max, link.GetSpreadFromB());
        }
        return max;
    }

    /// <summary>
    /// Ignores links with no spread. The value 100 marks that nothing was found, and in that case
    /// the method returns 0.
    /// </summary>
    public float GetMinLinkInfection()
    {
        float min = 100f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetSpreadFromA() > 0f)
            {
                min = Mathf.Min(min, link.GetSpreadFromA());
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetSpreadFromB() > 0f)
            {
                min = Mathf.Min(min, link.GetSpreadFromB());
            }
        }
        if (min != 100f)
        {
            return min;
        }
        return 0f;
    }

    public float GetInfectionLevel()
    {
        return m_infectionLevel;
    }

    private float GetTotalLinkInfection()
    {
        float total = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            total += link.GetSpreadFromA();
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            total += link.GetSpreadFromB();
        }
        return total;
    }

    /// <summary>
    /// Never sets a tower level below 0.1.
    /// </summary>
    public void SetTowerInfectionLevel(float infectionLevel)
    {
        m_infectionLevel = Mathf.Max(0.1f, infectionLevel);
    }

    /// <summary>
    /// A new level of zero or less passes 2 to ReduceA/B on every outgoing link, kills all nodes
    /// and tells the controller. A positive level shrinks each outgoing link that is not fully
    /// infected by the same ratio as the level. For example, going from 0.5 to 0.4 is a ratio of
    /// 0.2, so a target spread of 0.6 is reduced by 0.12.
    /// </summary>
    public void ReduceInfectionLevel(float newLevel)
    {
        if (newLevel <= 0f)
        {
            ReduceLinkInfection(2f);
            m_infectionLevel = 0f;
            KillAllInfectionNodes();
			OutbreakDataController.Instance().InfectionStateChanged();
        }
        else
        {
            float reductionRatio = (m_infectionLevel - newLevel) / m_infectionLevel;

			foreach(GlobeLocationLinkData link in m_linksA)
			{
				if(!link.IsFullyInfected())
				{
					link.ReduceA(link.GetTargetSpreadFromA() * reductionRatio);
				}
			}
			foreach(GlobeLocationLinkData link in m_linksB)
			{
				if(!link.IsFullyInfected())
				{
					link.ReduceB(link.GetTargetSpreadFromB() * reductionRatio);
				}
			}
            m_infectionLevel = newLevel;
        }        
        NotifyStateUpdated();
    }

	/// <summary>
	/// Ignores any value above the current level. Clearing to zero also trims incoming target
	/// spread down to 0.4, keeps m_isALinkInfected true until the next recomputation, and removes
	/// zompod status. A partial reduction shrinks outgoing spread by the full ratio and incoming
	/// spread by the ratio capped at 0.4.
	/// </summary>
	public void SetInfectionLevelFromMission(float newLevel)
	{
        if(newLevel > m_infectionLevel)
        {
            return;
        }
		if (newLevel <= 0f)
		{
			ReduceLinkInfection(2f);
            foreach(GlobeLocationLinkData link in m_linksA)
            {
                if(link.GetTargetSpreadFromB() > 0.4f)
                {
                    link.ReduceB(link.GetTargetSpreadFromB() - 0.4f);
                }
            }
            foreach(GlobeLocationLinkData link in m_linksB)
            {
                if(link.GetTargetSpreadFromA() > 0.4f)
                {
                    link.ReduceA(link.GetTargetSpreadFromA() - 0.4f);
                }
            }
			m_infectionLevel = 0f;
			m_isALinkInfected = true;
			if(m_isZompod)
			{
				// SetZomPod(false) also stops the outbreak and unregisters the location as a
				// zompod.
				SetZomPod(false);
			}
			KillAllInfectionNodes();
			OutbreakDataController.Instance().InfectionStateChanged();
		}
		else
		{
			float reductionRatio = (m_infectionLevel - newLevel) / m_infectionLevel;
			float reductionByRatio = Mathf.Min(reductionRatio, 0.4f);

			foreach(GlobeLocationLinkData link in m_linksA)
			{
				if(!link.IsFullyInfected())
				{
					link.ReduceA(link.GetTargetSpreadFromA() * reductionRatio);
                    link.ReduceB(link.GetTargetSpreadFromB() * reductionByRatio);
				}
			}
			foreach(GlobeLocationLinkData link in m_linksB)
			{
				if(!link.IsFullyInfected())
				{
                    link.ReduceB(link.GetTargetSpreadFromB() * reductionRatio);
					link.ReduceA(link.GetTargetSpreadFromA() * reductionByRatio);
				}
			}
			m_infectionLevel = newLevel;
			m_isALinkInfected = true;
		}
        NotifyStateUpdated();
	}

    public bool CanBeAttacked()
    {
        return IsInfected() && !IsAttachedToZomPod();
    }

    public bool IsHelicopterOnRoute()
    {
        return m_helicopterIndex != -1;
    }

    public void OnHelicopterOnRoute(int helicopterIndex)
    {
        m_helicopterIndex = helicopterIndex;
        NotifyStateUpdated();
    }

    public void OnHelicopterCancelled(int helicopterIndex)
    {
        m_helicopterIndex = -1;
        NotifyStateUpdated();
    }

    public void MissionFinished()
    {
        SigslotController.SendSignal("OnMissionFinished", this);
        if (m_sideMissionID != -1)
        {
            m_sideMissionID = -1;
        }
    }

    private void ReduceLinkInfection(float amount)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            link.ReduceA(amount);
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            link.ReduceB(amount);
        }
        NotifyStateUpdated();
    }

    /// <summary>
    /// Damage is scaled by 1 minus the larger of the squared level and 0.1. For example, a level of
    /// 0.5 keeps 75% of the damage, and a level of 0.2 keeps 90%.
    /// </summary>
    public void AttackInfection(float damage, float dt)
	{
        damage *= 1f - Mathf.Max(m_infectionLevel * m_infectionLevel, 0.1f);
        ReduceInfectionLevel(m_infectionLevel - damage);
        NotifyStateUpdated();
    }

	/// <summary>
	/// Each call adds to the started count, which Reset clears and profiles save.
	/// </summary>
	public void CreateSideMission(int missionID)
	{
        UnityEngine.Debug.Log("Side Mission Created At " + this.GetLocationName());
		m_sideMissionID = missionID;
		++m_numSideMissionsStarted;
		SigslotController.SendSignal("OnMissionCreated", this);
	}

	public void CancelSideMission()
	{
        SigslotController.SendSignal("OnMissionCancelled", this);
        m_sideMissionID = -1;
	}

    /// <summary>
    /// A ground mission is available at an infected location attached to a zompod, at an active
    /// side mission, or at a pending repair.
    /// </summary>
    public bool IsMissionAvailable()
    {
        return (m_infectionLevel > 0f && IsAttachedToZomPod()) || IsSideMissionActive() || m_repairMissionAvailable;
    }

	public bool CanAGroundTeamGoIn()
	{
        return IsMissionAvailable();
	}

    /// <summary>
    /// Node movement and zompod timing run on the fixed step, only for cities.
    /// </summary>
    public void ApplyFixedTimeLapse(float dt)
    {
        if (m_type == eLocationType.CITY)
        {
            UpdateInfectionNodes(dt);
            if (m_isZompod)
            {
                UpdateZomPod(dt);
            }
        }
    }

    /// <summary>
    /// The order matters: it kills population using this step's level, advances spread and rebuilds
    /// the link flag, updates the level, then sets the population state that UpdatePopulation acts
    /// on. Zompods skip UpdateInfection because UpdateZomPod sets their level.
    /// </summary>
    public void ApplyTimeLapse(float dt)
    {
        if (m_type == eLocationType.CITY)
        {
            if (m_infectionLevel > 0f)
            {
                KillSomePeople(dt);
            }
            UpdateInfectionSpread(dt);

            if (!m_isZompod)
            {
                UpdateInfection(dt);
            }

            UpdatePopulationState();
            UpdatePopulation(dt);

            // Neighbours are signalled too, because their incoming spread and scores depend on
            // this location.
            if (m_stateDirty)
            {
                SigslotController.SendSignal("OnLocationInfectionUpdated", this);
                foreach (GlobeLocationLinkData link in m_linksA)
                {
                    SigslotController.SendSignal("OnLocationInfectionUpdated", link.GetLocationB());
                }
                foreach (GlobeLocationLinkData link in m_linksB)
                {
                    SigslotController.SendSignal("OnLocationInfectionUpdated", link.GetLocationA());
                }
                m_stateDirty = false;
            }
        }
    }

    public string GetLocationName()
    {
        return m_locationName;
    }

    public Quaternion GetCoords()
    {
        return m_coords;
    }

    /// <summary>
    /// Called with links where this location is end A. Getting this side wrong swaps every A/B and
    /// 0/1 choice above.
    /// </summary>
    public void AddLinkA(GlobeLocationLinkData link)
    {
        m_linksA.Add(link);
    }

    public void AddLinkB(GlobeLocationLinkData link)
    {
        m_linksB.Add(link);
    }

    public int GetSideMissionID()
    {
        return m_sideMissionID;
    }

    public bool IsSideMissionActive()
    {
        return m_sideMissionID != -1;
    }

	public int GetNumSideMissionsStarted()
	{
		return m_numSideMissionsStarted;
	}

    public void CreateRepairMission()
    {
        m_repairMissionAvailable = true;
        SigslotController.SendSignal("OnMissionCreated", this);
    }

    public void CancelRepairMission()
    {
        if (m_repairMissionAvailable)
        {
            SigslotController.SendSignal("OnMissionCancelled", this);
            m_repairMissionAvailable = false;
        }
    }

    public bool IsRepairMissionAvailable()
    {
        return m_repairMissionAvailable;
    }

	public void ProtectionMissionFinished()
	{
		m_protectionMissionSpecIndex = -1;
        NotifyStateUpdated();
	}

    public int GetProtectionMissionSpecIndex()
    {
        return m_protectionMissionSpecIndex;
    }

    public int GetHelicopterID()
    {
        return m_helicopterIndex;
    }
	
	/// <summary>
	/// Stops a running outbreak first, then clears infection (which also drops zompod status),
	/// empties the population and marks the location nuked, so IsSaved stays false until Reset.
	/// </summary>
	public void Nuke()
	{
		if(IsOutbreakInProgress())
		{
			StopOutbreak();
		}
		SetInfectionLevelFromMission(0f);
		SetCurrentPopulation(0f);
		m_nuked = true;
	}

    /// <summary>
    /// Clearing the flag always calls StopOutbreak, so it sends OnOutbreakStopped even when no
    /// outbreak was running.
    /// </summary>
    private void SetZomPod(bool toggle)
    {
        m_isZompod = toggle;
        if (m_isZompod)
        {
            OutbreakDataController.Instance().AddZompodLocation(this);
        }
        else
        {
            StopOutbreak();
            OutbreakDataController.Instance().RemoveZompodLocation(this);
        }
    }

    /// <summary>
    /// Only sets the flag. The signals go out at the end of the next ApplyTimeLapse.
    /// </summary>
    private void NotifyStateUpdated()
    {
        m_stateDirty = true;
    }
}
