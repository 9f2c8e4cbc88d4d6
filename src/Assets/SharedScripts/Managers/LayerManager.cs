/*
 * Looks up named physics layers once in Awake and publishes them as static fields, together with
 * bitmasks built from them, for raycasts and collision filtering elsewhere. It also turns off
 * collisions between several layer pairs in Unity's global physics settings. Readers must run
 * after this Awake, since until then the indices hold -1 and the masks are empty.
 */
using UnityEngine;

public class LayerManager : MonoBehaviour
{
	// masks
	public static LayerMask		m_aiWayPointSightLayers;
	public static LayerMask		m_solidWorldLayers;
	
	public static LayerMask		m_civilianSightLayers;
	public static LayerMask		m_playerAttackableLayers;
	public static LayerMask		m_missileDroneAttackableLayers;
	public static LayerMask		m_defectedAttackableLayers;
	public static LayerMask		m_enemyAttackableLayers;
	public static LayerMask 	m_playerBulletCollisionLayers;
	public static LayerMask 	m_enemyBulletCollisionLayers;
	public static LayerMask		m_playerMovementLayers;
	
	public static LayerMask		m_doorHelperTriggerLayers;
	
	public static LayerMask		m_explosionEffectedLayers;
	public static LayerMask		m_explosionWorldLayers;
	
	public static LayerMask		m_spawnLayers;

	// layers
	public static int			m_playerLayerBit 				= -1;
	public static int			m_defectedEnemyLayerBit 		= -1;
	public static int			m_enemyLayerBit 				= -1;
	public static int			m_sceneryLayerBit 				= -1;
	public static int			m_worldLayerBit					= -1;
	public static int			m_playerTriggerLayerBit 		= -1;
	public static int			m_shootableWorldLayerBit		= -1;
	/// <summary>
	/// Holds the Door layer index; the WorldNoBullets and DoorHelperTrigger indices stay local to
	/// Awake and are reachable only through the masks.
	/// </summary>
	public static int			m_doorLayer						= -1;

	void Awake()
	{
		// NameToLayer returns -1 for a name not defined in the project's layer settings.
		m_worldLayerBit =            LayerMask.NameToLayer("World");
		int worldNoBulletsLayerBit = LayerMask.NameToLayer("WorldNoBullets");
		m_enemyLayerBit =            LayerMask.NameToLayer("Enemy");
		m_playerLayerBit =           LayerMask.NameToLayer("Player");
		m_defectedEnemyLayerBit =    LayerMask.NameToLayer("DefectedEnemy");
		m_playerTriggerLayerBit =    LayerMask.NameToLayer("PlayerTrigger");
		int doorHelperTriggerBit =   LayerMask.NameToLayer("DoorHelperTrigger");
		int doorLayerBit =           LayerMask.NameToLayer("Door");
		m_sceneryLayerBit =          LayerMask.NameToLayer("Scenery");
		m_shootableWorldLayerBit =   LayerMask.NameToLayer( "ShootableWorld" );
		m_doorLayer = doorLayerBit;
		
		// masks
		m_aiWayPointSightLayers = 		( 1 << m_worldLayerBit | 1 << worldNoBulletsLayerBit | 1 << m_shootableWorldLayerBit);
		// Adds Door to the sight set, so queries using the solid-world mask also hit doors.
		m_solidWorldLayers = 			( 1 << m_worldLayerBit | 1 << worldNoBulletsLayerBit | 1 << doorLayerBit | 1 << m_shootableWorldLayerBit);
		m_civilianSightLayers = 		( 1 << m_worldLayerBit | 1 << worldNoBulletsLayerBit | 1 << doorLayerBit | 1 << m_shootableWorldLayerBit | 1 << m_playerLayerBit );
		m_explosionWorldLayers = 		( 1 << m_worldLayerBit | 1 << doorLayerBit);

		m_playerMovementLayers = 		( 1 << m_worldLayerBit | 1 << worldNoBulletsLayerBit | 1 << m_shootableWorldLayerBit);
		// Player attacks can hit ShootableWorld as well as enemy and defected-enemy layers, while
		// enemy attacks target the player and defected-enemy layers.
		m_playerAttackableLayers = 		( 1 << m_enemyLayerBit | 1 << m_defectedEnemyLayerBit | 1 << m_shootableWorldLayerBit);
		m_missileDroneAttackableLayers = ( 1 << m_enemyLayerBit);
		m_defectedAttackableLayers =	( 1 << m_enemyLayerBit);
		m_enemyAttackableLayers = 		( 1 << m_playerLayerBit | 1 << m_defectedEnemyLayerBit);
		m_playerBulletCollisionLayers = ( 1 << m_worldLayerBit | 1 << m_enemyLayerBit | 1 << doorLayerBit | 1 << m_defectedEnemyLayerBit | 1 << m_shootableWorldLayerBit);
		m_enemyBulletCollisionLayers =	( 1 << m_worldLayerBit | 1 << m_playerLayerBit | 1 << doorLayerBit | 1 << m_defectedEnemyLayerBit | 1 << m_shootableWorldLayerBit);
		m_doorHelperTriggerLayers = 	( 1 << doorHelperTriggerBit);
		m_explosionEffectedLayers = 	( 1 << m_enemyLayerBit | 1 << m_defectedEnemyLayerBit | 1 << m_playerLayerBit | 1 << m_shootableWorldLayerBit);
		
		// spawning
		m_spawnLayers =					( m_solidWorldLayers | 1 << m_playerLayerBit | 1 << m_enemyLayerBit);
		
		// set the ones we dont want to collide
		Physics.IgnoreLayerCollision( m_worldLayerBit, m_shootableWorldLayerBit);
		// Each pair ignored here applies to every collider on those layers in the whole game, not
		// only to this object, and stays in effect after it is gone.
		Physics.IgnoreLayerCollision( m_worldLayerBit, m_playerTriggerLayerBit);
		Physics.IgnoreLayerCollision( m_worldLayerBit, doorLayerBit);
		Physics.IgnoreLayerCollision( m_shootableWorldLayerBit, m_playerTriggerLayerBit);
		Physics.IgnoreLayerCollision( m_shootableWorldLayerBit, doorLayerBit);
		Physics.IgnoreLayerCollision( m_enemyLayerBit, m_playerTriggerLayerBit);
		Physics.IgnoreLayerCollision( m_enemyLayerBit, doorHelperTriggerBit);
		Physics.IgnoreLayerCollision( m_defectedEnemyLayerBit, m_playerTriggerLayerBit);
		Physics.IgnoreLayerCollision( m_defectedEnemyLayerBit, doorHelperTriggerBit);
		Physics.IgnoreLayerCollision( m_playerTriggerLayerBit, doorHelperTriggerBit);
		Physics.IgnoreLayerCollision( m_playerTriggerLayerBit, doorLayerBit);
	}
}
