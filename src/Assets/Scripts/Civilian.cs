/*
 * Tracks every Civilian in the scene, pairs each with its nearest RescueFlare, and runs a
 * coroutine that visits one civilian at a time to detect when soldiers find them and to show the
 * matching camera pan or hint text. Start builds the lists and, only when at least one civilian
 * exists, starts WaitForPlayers, which waits until LocalPlayer exists before starting the
 * round-robin loop. The count and query methods read the same m_civilians list, so they need Start
 * to have run first. Civilians whose game object is inactive are skipped by the loop and by most
 * of the counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
public class CivilianController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can call Instance() from their own Start; it holds the most
    /// recently awakened controller.
    /// </summary>
    private static CivilianController g_instance = null;

    public static CivilianController Instance()
    {
        return(g_instance);
    }

	void Awake()
	{
        g_instance = this;
	}

    private List<Civilian> m_civilians;
    /// <summary>
    /// Parallel to m_civilians: entry i is the flare nearest civilian i, or null when no flare is
    /// close enough.
    /// </summary>
    private RescueFlare[] m_rescueFlares;
	// Use this for initialization
	void Start ()
	{
        m_civilians = new List<Civilian>((Civilian[])GameObject.FindObjectsOfType(typeof(Civilian)));
        RescueFlare[] rescueFlares = (RescueFlare[])FindObjectsOfType(typeof(RescueFlare));
        m_rescueFlares = new RescueFlare[m_civilians.Count];
        
        for(int i = 0; i < m_civilians.Count; ++i)
        {
            RescueFlare bestFlare = null;
            // Only flares closer than about 316 units (the square root of 100000) can be chosen,
            // and several civilians may end up sharing one flare.
            float bestDistSq = 100000;
            foreach(RescueFlare r in rescueFlares)
            {
                float distSq = (m_civilians[i].transform.position - r.transform.position).sqrMagnitude;
                if(distSq < bestDistSq)
                {
                    bestFlare = r;
                    bestDistSq = distSq;
                }
            }
            
            m_rescueFlares[i] = bestFlare;
        }
        
        // With no civilians the coroutine never starts.
        if(m_civilians.Count > 0)
        {
        	StartCoroutine(WaitForPlayers());
        }
	}
	
	IEnumerator WaitForPlayers()
	{
        // Checks once per frame until the local player exists, because the round-robin loop reads
        // its position.
        while(LocalPlayer.Instance() == null)
        {
            yield return(0);
        }
        
    	StartCoroutine(UpdateRoundRobin());
	}
    
    /// <summary>
    /// Endless loop that spreads its work over frames: it yields after each civilian and after each
    /// soldier that fails the visibility test, so one pass over 4 civilians takes at least 4
    /// frames.
    /// </summary>
    IEnumerator UpdateRoundRobin()
    {
        while(true)
        {
            for(int i = 0; i < m_civilians.Count; ++i)
            {
                Civilian currentCivilian = m_civilians[i];
                if(currentCivilian.gameObject.active == true)
                {
                    if(currentCivilian.IsFollowing() == false)
                    {
                        // Stops at the first soldier this civilian can see; a frame passes between
                        // failed checks.
                        for(int j = 0; j < LocalSoldierController.Instance().GetNumSoldiers(); ++j)
                        {
                            if(currentCivilian.CheckForVisiblePlayer(LocalSoldierController.Instance().GetSoldier(j).transform))
                            {
                                break;
                            }
                            yield return(0);
                        }
                        
                        // Still not following: try a camera pan, using the first-find message when
                        // nobody follows yet and a follow-up message otherwise.
                        if(currentCivilian.IsFollowing() == false)
                        {
                            if(GetNumFollowingCivilians() == 0)
                            {
                                if(BuildSettings.UseLocalisedStrings() == true)
                                {
                                    currentCivilian.TestForCameraPan(LocalPlayer.Instance().transform.position,Localization.instance.Get("TEXT_Found_Scientist_1"));
                                }
                                else
                                {
                                    currentCivilian.TestForCameraPan(LocalPlayer.Instance().transform.position,"Well done, you've located a Scientist! Collect him from the room!");
                                }
                            }
                            else
                            {
                                if(BuildSettings.UseLocalisedStrings() == true)
                                {
                                    currentCivilian.TestForCameraPan(LocalPlayer.Instance().transform.position,Localization.instance.Get("TEXT_Found_Scientist_2"));
                                }
                                else
                                {
                                    currentCivilian.TestForCameraPan(LocalPlayer.Instance().transform.position,"There's another one!");
                                }
                            }
                        }
                        else
                        {
                            // Following after the checks means it started following on this pass;
                            // on later passes it takes the OptimiseFollowPath branch instead, so
                            // these hints show on the pass where it starts following.
                            int numFoundCivilians = GetNumFollowingCivilians();
                            // Every active civilian is following: the final hint differs for a
                            // single civilian versus several.
                            if(numFoundCivilians ==  m_civilians.Count)
                            {
                                if(m_civilians.Count > 1)
                                {
                                    if(BuildSettings.UseLocalisedStrings() == true)
                                    {
                                        HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Found_Scientist_All"),5.0f);
                                    }
                                    else
                                    {
                                        HintBar.Instance().ShowHelp("That's all of them! Get to the extraction point!",5.0f);
                                    }
                                }
                                else
                                {
                                    if(BuildSettings.UseLocalisedStrings() == true)
                                    {
                                        HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Extract_Scientist"),5.0f);
                                    }
                                    else
                                    {
                                        HintBar.Instance().ShowHelp("Excellent! Lets get him to the extraction point!",5.0f);
                                    }
                                }
                            }
                            else
                            {
                                if(BuildSettings.UseLocalisedStrings() == true)
                                {
                                    // Example: with 3 civilians and 1 following, the hint reports
                                    // 2 left to find.
                                    HintBar.Instance().ShowHelp(string.Format(Localization.instance.Get("TEXT_Find_More_Scientist"),m_civilians.Count - numFoundCivilians),5.0f);
                                }
                                else
                                {
                                    HintBar.Instance().ShowHelp("There's still " + (m_civilians.Count - numFoundCivilians) + " Scientist to find",5.0f);
                                }
                            }
                            
                            // Stops the particles of the flare paired with this civilian, which
                            // another civilian may share.
                            if(m_rescueFlares[i] != null)
                            {
                                GameObjectUtils.StopAllParticles(m_rescueFlares[i].transform,true);
                            }
                        }
                    }
                    else
                    {
                        // Already following: its path is refreshed on each visit.
                        currentCivilian.OptimiseFollowPath();
                    }
                }
                yield return(0);
            }
        }
    }
    
    /// <summary>
    /// Counts only active civilians that follow; GetNumCiviliansNotFound counts the active rest, so
    /// the two add up to the number of active civilians.
    /// </summary>
    public int GetNumFollowingCivilians()
    {
        int count = 0;
        for(int i = 0; i < m_civilians.Count; ++i)
        {
            if(m_civilians[i].gameObject.active == true && m_civilians[i].IsFollowing())
            {
                ++count;
            }
        }
        return count;
    }
    
    public int GetNumCiviliansNotFound()
    {
        int count = 0;
        for(int i = 0; i < m_civilians.Count; ++i)
        {
            if(m_civilians[i].gameObject.active == true && m_civilians[i].IsFollowing() == false)
            {
                ++count;
            }
        }
        return count;
    }
    
    /// <summary>
    /// Unlike the other counts, inactive civilians are included here, judged only by IsDead.
    /// </summary>
    public int GetNumCiviliansAlive()
    {
        int count = 0;
        for(int i = 0; i < m_civilians.Count; ++i)
        {
            if(m_civilians[i].IsDead() == false)
            {
                ++count;
            }
        }
        return count;
    }
    
    public int GetNumCivilians()
    {
        return m_civilians.Count;
    }
    
    public Civilian GetCivilian(int i)
    {
        return m_civilians[i];
    }
    
    /// <summary>
    /// True when some active civilian follows any local soldier and stands within 25 units of the
    /// local player, compared squared against 625.
    /// </summary>
    public bool IsACivilianFollowing(Transform transformToCheck)
    {
        Vector3 playerPosition = LocalPlayer.Instance().transform.position;
        LocalSoldierController soldierController = LocalSoldierController.Instance();
        
        for(int i = 0; i < m_civilians.Count; ++i)
        {
            for(int j = 0; j < soldierController.GetNumSoldiers(); ++j)
            {
                if(m_civilians[i].gameObject.active == true && m_civilians[i].IsFollowingObject(soldierController.GetSoldier(j).transform))
                {
                    if((m_civilians[i].transform.position - playerPosition).sqrMagnitude < 25.0f*25.0f)
                    {
                        return(true);
                    }
                }
            }
        }
        return(false);
    }
    
    /// <summary>
    /// Heals only active, following civilians whose Health is not dead; each of them must carry a
    /// Health component.
    /// </summary>
    public void AwardHealthToCivilians(float amount)
    {
        for(int i = 0; i < m_civilians.Count; ++i)
        {
            if(m_civilians[i].gameObject.active == true && m_civilians[i].IsFollowing())
            {
                Health civilianHealth = m_civilians[i].GetComponent<Health>();
                if(civilianHealth.IsDead() == false)
                {
                    civilianHealth.AwardHealth(amount);
                }
            }
        }
    }
}
