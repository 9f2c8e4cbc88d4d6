/*
 * Holds one soldier stat's upgrade level and derives its cap, cost and eligibility from an XP
 * curve and from the SoldierData found among the parents at Start. The level is saved and loaded
 * under a single key and goes up by one on each StatUpgraded call.
 */
using UnityEngine;

public
enum eSoldierStat
{
	SOLDIER_STAT_ArmorStat,
	SOLDIER_STAT_SpeedStat,
	SOLDIER_STAT_MeleeStat,
	SOLDIER_STAT_GunSkillStat,
	SOLDIER_STAT_StrengthStat,
	INVALID
}

public class SoldierStat: MonoBehaviour
{
	public eSoldierStat		m_type;
	
	private SoldierData		m_parent;
	private SecureInt		m_level = 0;

	public float[]			m_hoursToUpgrade = new float[]{0.25f, 0.25f, 0.25f, 0.25f};
	
	public NormalisedAnimationCurve		m_xpToUpgrade = new NormalisedAnimationCurve();

	void
	Awake()
	{
	}

	void
	Start ()
	{
		// m_parent stays null until Start has run, so IsUpgradable and CanAfford must not be
		// called before then.
		m_parent = GameObjectUtils.FindComponentInParents(transform, typeof(SoldierData)) as SoldierData;
	}

	public
	void
	SaveToProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue("m_level", ref m_level);
	}
	
	public
	void
	LoadFromProfile( LoadProfileUtil profile )
	{
		profile.SerialiseValue("m_level", ref m_level);
	}
	
	public
	void
	SetLevel( int level )
	{
		m_level = level;
	}
	
	public
	int
	GetLevel()
	{
		return (int)m_level;
	}
	
	public
	float
	GetNormalisedLevel()
	{
		// Uses float division, so level 3 on a curve whose maxX is 5 gives 0.6.
		return (float)(int)m_level / (float)GetMaxLevel();
	}
	
	public
	int
	GetMaxLevel()
	{
		return (int)m_xpToUpgrade.m_maxX;	
	}
	
	public
	bool
	IsMaxedOut()
	{
		return GetLevel() == GetMaxLevel();
	}
	
	public
	bool
	IsUpgradable()
	{
		if (IsMaxedOut()) return false;
		
		// can only upgrade if the character has reached this level in its move
		var	characterLevel = m_parent.GetLevel();
		
		// make sure player can always go one level higher (e.g. level <=2 upgradable if char level = 2)
		var		maxLevel = Mathf.Max(characterLevel / 3, 2);
		// Integer division floors the character level. A character level of 9 gives 3, so stat
		// levels 0 to 2 can still be raised. Any character level below 6 gives a cap of 2.
		return m_level < maxLevel;
	}
	
	public
	int
	GetUpgradeCost()
	{
		// Samples the curve at the current level, then the divide and multiply round it down to a
		// multiple of 500. For example, 1740 becomes 1500 and anything under 500 becomes 0.
		var	xpCost = (int)m_xpToUpgrade.Evaluate(m_level);
		xpCost /= 500;
		xpCost *= 500;
		return xpCost;
	}
	
	public
	bool
	CanAfford()
	{
		return m_parent.GetAvailableXP() >= GetUpgradeCost();
	}
	
	public
	float
	GetTimeToTrain()
	{
		return -1.0f;
	}
	
	public
	void
	StatUpgraded()
	{
		m_level++;
	}
}
