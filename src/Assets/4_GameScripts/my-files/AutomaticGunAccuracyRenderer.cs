/*
 * Drives the HUD accuracy bar from the skill-shot state of the SelectedTargetRotaryList found in
 * this object's parents. Start waits until a Hud instance exists. It then collects the bar, the
 * list and the GunAmmo on this object, and stores the list's current skill-shot ID as a baseline.
 * Each Update compares that baseline with the list's current ID. A new ID shows the latest shot
 * result once; an unchanged ID makes the bar follow the live accuracy scale; running out of ammo
 * holds the bar at zero.
 */
using UnityEngine;
using System.Collections;

class AutomaticGunAccuracyRenderer : MonoBehaviour 
{
	private SelectedTargetRotaryList		m_targetList;
	private AccuracyBar						m_accuracyBar;
	private GunAmmo							m_gunAmmo;
	
	private int								m_lastAccuracyID;
	
	void Awake()
	{
		
	}
	
	// Use this for initialization
	IEnumerator Start () 
	{
		while (Hud.Instance() == null)
			yield return 0;
		
		m_accuracyBar	= Hud.Instance().gameObject.GetComponentInChildren<AccuracyBar>();
		m_targetList	= GameObjectUtils.FindComponentInParents(transform, typeof(SelectedTargetRotaryList)) as SelectedTargetRotaryList;
		m_gunAmmo		= gameObject.GetComponent<GunAmmo>();

		// Taking the ID here means a result recorded before this component started is not shown as
		// a new one.
		m_lastAccuracyID = m_targetList.GetSkillShotID();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Both references stay null until the Start coroutine finishes, so Update does nothing
		// while it waits.
		if ( m_accuracyBar && m_targetList )
		{
			if ( m_gunAmmo.IsOutOfAmmo() == false )
			{
				if ( m_lastAccuracyID != m_targetList.GetSkillShotID() )
				{
					m_lastAccuracyID						= m_targetList.GetSkillShotID();
					SelectedTargetRotaryList.eSkillShotResult	shotResult		= m_targetList.GetLastSetAccuracyResult();
					float									shotAccuracy	= m_targetList.GetLastSetAccuracy();
					
					// A result value not matched by any branch leaves the bar unchanged for that
					// frame, though the new ID is still stored.
					if ( shotResult == SelectedTargetRotaryList.eSkillShotResult.TOO_FAST )
					{
						m_accuracyBar.ShowTooFastResult(shotAccuracy);
					}
					else if ( shotResult == SelectedTargetRotaryList.eSkillShotResult.TOO_SLOW )
					{
						m_accuracyBar.ShowTooSlowResult(shotAccuracy);
					}
					else if ( shotResult == SelectedTargetRotaryList.eSkillShotResult.SKILL_SHOT ||
							  shotResult == SelectedTargetRotaryList.eSkillShotResult.SKILL_SHOT_TAKEN)
					{
						m_accuracyBar.ShowSkillShotResult(shotAccuracy);
					}
					else if ( shotResult == SelectedTargetRotaryList.eSkillShotResult.OUT_OF_SIGHT )
					{
						m_accuracyBar.ShowOutOfSightResult(shotAccuracy);
					}
				
				}
				else
				{
					m_accuracyBar.UpdateBar(m_targetList.GetCurrentAccuracyScale());
				}
			}
			else
			{
				m_accuracyBar.UpdateBar(0.0f);
			}
			
		}
		
	}

	public AccuracyBar GetAccuracyBar() { return m_accuracyBar;}
}
