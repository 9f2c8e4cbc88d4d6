/*
 * Tracks a character's tier index and four stat counters, turns them into gameplay values on a
 * player object, and saves them in a profile. Each Upgrade*Stat call raises one counter and moves
 * up one tier once all four counters equal the caps of the current CharacterStats entry, unless
 * that entry is the last. Stats are not reset when the tier rises, so the next tier's remaining
 * upgrades are measured from the values already reached. SetupLocalPlayer reads the current tier's
 * prefab and the curves, so it shows whatever state the upgrade, debug or load calls left.
 */
using UnityEngine;
using System.Runtime.Serialization;

public class CharacterData : MonoBehaviour {
	public CharacterStats[] m_characterStats;
	public int m_characterLevel;

	public int m_armorStat;
	public int m_speedStat;
	public int m_meleeStat;
	public int m_gunSkillStat;

	
	public FloatLinearProgression m_damageScaleCurve = new FloatLinearProgression ();
	public FloatLinearProgression m_meleeScaleCurve = new FloatLinearProgression ();
	public FloatLinearProgression m_speedScaleCurve = new FloatLinearProgression ();

	/// <summary>
	/// Disables the existing children, instantiates the current tier's prefab under playerGO turned
	/// 180 degrees about Y, and writes curve values into components found on playerGO or its
	/// children. It returns the new model.
	/// </summary>
	public GameObject SetupLocalPlayer( GameObject playerGO  ){
		// deactivate any model attached
		for ( int i = playerGO.transform.childCount-1 ; i >=0 ; --i ){
			GameObject child = playerGO.transform.GetChild( i ).gameObject;
			child.SetActiveRecursively( false );
		}

		// attach model to player root
		GameObject modelGO = Instantiate( m_characterStats[m_characterLevel].m_characterPrefab ) as GameObject;
		modelGO.transform.parent = playerGO.transform;
		modelGO.transform.localPosition = Vector3.zero;
		modelGO.transform.localRotation = Quaternion.Euler( 0, 180, 0 );

		
		Player player = playerGO.GetComponent<Player>();
		player.m_playerName = "Local Player";
		
		// Apply armour
		float myDamageScale = m_damageScaleCurve.Evaluate( m_armorStat );
		CanBeAttackedByEnemy damage = playerGO.GetComponentInChildren<CanBeAttackedByEnemy>();
		damage.m_damageScale = myDamageScale;
		CanBeDamagedByExplosion damageExplosion = playerGO.GetComponentInChildren<CanBeDamagedByExplosion>();
		// These are multiplied into the existing explosion scales rather than assigned, so the
		// result depends on their current values.
		damageExplosion.m_damagedByEnemyScale *= myDamageScale;
		damageExplosion.m_damagedByPlayerScale *= myDamageScale;
		
		// apply speed
		LocalPlayerMovement movement = playerGO.GetComponentInChildren<LocalPlayerMovement>();
		movement.m_runSpeed = m_speedScaleCurve.Evaluate( m_speedStat );
		
		// apply melee
		LocalPlayerMelee melee = playerGO.GetComponentInChildren<LocalPlayerMelee>();
		melee.m_damage = m_meleeScaleCurve.Evaluate( m_meleeStat );
		

		// remap animation
		PlayerAnimator playerAnim = playerGO.GetComponent<PlayerAnimator>();
		playerAnim.SetAnimatedChild( modelGO.GetComponentInChildren< Animation >() );

		return modelGO;
	}

	/// <summary>
	/// Remaining equals the current tier's cap minus the stat, e.g. cap 5 and stat 3 give 2. The
	/// result goes negative if a stat is above the cap.
	/// </summary>
	public int GetRemainingArmourUpgrades(){
		return m_characterStats[m_characterLevel].m_maxArmorStat - m_armorStat ;
	}
	
	public int GetRemainingSpeedUpgrades(){
		return m_characterStats[m_characterLevel].m_maxSpeedStat - m_speedStat;
	}
	
	public int GetRemainingMeleeUpgrades(){
		return m_characterStats[m_characterLevel].m_maxMeleeStat - m_meleeStat;
	}
	
	public int GetRemainingGunSkillUpgrades(){
		return m_characterStats[m_characterLevel].m_maxGunSkillStat - m_gunSkillStat;
	}
	
	public void UpgradeArmourStat(){

		m_armorStat++;
		// The bound keeps m_characterLevel a valid index. On the last tier the counters can still
		// rise past their caps.
		if ( IsCharacterLevelComplete() && m_characterLevel < m_characterStats.Length - 1 )
			UpgradeCharacter();
	}
	
	public void UpgradeSpeedStat(){
		m_speedStat++;
		if ( IsCharacterLevelComplete() && m_characterLevel < m_characterStats.Length - 1 )
			UpgradeCharacter();
	}
	
	public void UpgradeMeleeStat(){
		m_meleeStat++;
		if ( IsCharacterLevelComplete() && m_characterLevel < m_characterStats.Length - 1 )
			UpgradeCharacter();
	}
	public void UpgradeGunSkillStat(){
		m_gunSkillStat++;
		if ( IsCharacterLevelComplete() && m_characterLevel < m_characterStats.Length - 1 )
			UpgradeCharacter();
	}

	/// <summary>
	/// True only when every counter exactly equals its cap. A counter above its cap makes this
	/// false.
	/// </summary>
	public bool IsCharacterLevelComplete( ){
		return GetRemainingArmourUpgrades() == 0 && 
			GetRemainingSpeedUpgrades() == 0 && 
			GetRemainingMeleeUpgrades() == 0 && 
			GetRemainingGunSkillUpgrades() == 0;
	}

	
	public void UpgradeCharacter( ){
		++m_characterLevel;
	}

	
	/// <summary>
	/// With tier totals 4, 10, 18 and numUpgradeLevels 12, the loop stops at tier 2 because it is
	/// the last. The stats take tier 1's caps, and 12 - 10 leaves 2 points to share out.
	/// </summary>
	public void DebugUpgradeCharacter( int numUpgradeLevels ){
		m_characterLevel = 0;
		while( numUpgradeLevels >= m_characterStats[m_characterLevel].GetTotalNumberOfUpgrades() && m_characterLevel < m_characterStats.Length - 1 )
			++m_characterLevel;

		int remainingUpgrades;
		if ( m_characterLevel > 0 ){
			m_armorStat = m_characterStats[m_characterLevel-1].m_maxArmorStat;
			m_speedStat = m_characterStats[m_characterLevel-1].m_maxSpeedStat;
			m_meleeStat = m_characterStats[m_characterLevel-1].m_maxMeleeStat;
			m_gunSkillStat = m_characterStats[m_characterLevel-1].m_maxGunSkillStat;
			remainingUpgrades = numUpgradeLevels - m_characterStats[m_characterLevel-1].GetTotalNumberOfUpgrades();
		}else{
			m_armorStat = 0;
			m_speedStat = 0;
			m_meleeStat = 0;
			m_gunSkillStat = 0;
			remainingUpgrades = numUpgradeLevels;
		}
		// Each pass gives at most one point to each stat, in the order armour, speed, melee, gun
		// skill, and skips stats that are capped. Budget left once every stat is capped is
		// dropped. A negative budget skips the loop.
		while( remainingUpgrades > 0 && ( GetRemainingArmourUpgrades() > 0 || GetRemainingSpeedUpgrades() > 0 || GetRemainingMeleeUpgrades() > 0 || GetRemainingGunSkillUpgrades() > 0 ) ){
			if ( GetRemainingArmourUpgrades() > 0 ){
				++m_armorStat;
				--remainingUpgrades;
			}
			if ( remainingUpgrades > 0 &&GetRemainingSpeedUpgrades() > 0 ){
				++m_speedStat;
				--remainingUpgrades;
			}
			if ( remainingUpgrades > 0 && GetRemainingMeleeUpgrades() > 0 ){
				++m_meleeStat;
				--remainingUpgrades;
			}
			if ( remainingUpgrades > 0 && GetRemainingGunSkillUpgrades() > 0 ){
				++m_gunSkillStat;
				--remainingUpgrades;
			}
		}
	}
	
	///////Profile Saving/Loading//////
	
	public void OnLoadProfile(SerializationInfo info)
	{
		// Only the tier is clamped to a valid index. The stats are loaded as stored, and a missing
		// key makes GetValue throw.
		m_characterLevel = Mathf.Clamp( (int)info.GetValue("CharacterLevel",typeof(int)), 0, m_characterStats.Length - 1 );
		m_armorStat = (int)info.GetValue("ArmorStat",typeof(int));
		m_speedStat = (int)info.GetValue("SpeedStat",typeof(int));
		m_meleeStat = (int)info.GetValue("MeleeStat",typeof(int));
		m_gunSkillStat = (int)info.GetValue("GunSkillStat",typeof(int));
	}
	
	public void OnSaveProfile(SerializationInfo info)
	{
		// These keys must match the ones OnLoadProfile reads.
		info.AddValue("CharacterLevel",m_characterLevel);
		info.AddValue("ArmorStat",m_armorStat);
		info.AddValue("SpeedStat",m_speedStat);
		info.AddValue("MeleeStat",m_meleeStat);
		info.AddValue("GunSkillStat",m_gunSkillStat);
	}
	
	public void OnResetProfile()
	{
		m_characterLevel = 0;
		m_armorStat = 0;
		m_speedStat = 0;
		m_meleeStat = 0;
		m_gunSkillStat = 0;
	}
}
