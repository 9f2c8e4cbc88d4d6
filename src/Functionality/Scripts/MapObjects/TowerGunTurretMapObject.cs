/*
 * Presents a gun-turret tower on the globe from its GlobeGunTurretTowerData. OnInit, delivered by
 * TowerMapObject.Init through SendMessage, stores the data and applies the damaged or repaired
 * visuals. Update reads m_turretData every frame, so OnInit must run first. Each frame the turret
 * faces the node it is attacking, runs attack objects, fire sound and animations while attacking,
 * and poses the ammo counter whenever the ammo scale changes. On the build screen outside the
 * tutorial, a click asks for confirmation and then removes the tower.
 */
using UnityEngine;

public class TowerGunTurretMapObject : MonoBehaviour 
{
	public GameObject m_damageState;

	public GameObject[] m_attackingGOs;
	public Animation[] m_attackingAnimations;

	public Animation m_ammoAnimation;
	AnimationState m_ammoAnimationState;

	GlobeAudioClipWithRandomisedParams m_fireAudio = null;

	GlobeTowerData m_towerData;
	GlobeGunTurretTowerData m_turretData;

	Transform m_turretTransform;

	/// <summary>
	/// The value -1 never equals a real scale, which forces the first Update to pose the counter.
	/// </summary>
	float m_ammoScale = -1.0f;

	void Awake()
	{
		m_turretTransform = GameObjectUtils.FindChildTransform( transform, "Turret" );
		// Gives each turret a random starting yaw.
		m_turretTransform.localRotation = Quaternion.Euler( 0, UnityEngine.Random.Range( 0.0f, 360.0f ), 0 );

		m_ammoAnimationState = m_ammoAnimation["AmmoCountdown"];

		m_fireAudio = gameObject.GetComponent<GlobeAudioClipWithRandomisedParams>();
	}

	void OnEnable()
	{
		foreach( Animation turretAnimation in m_attackingAnimations )
		{
			// Attack clips play once per start. Update restarts them while the turret is
			// attacking, and enabling the object resets them to stopped with their objects hidden.
			turretAnimation.wrapMode = WrapMode.Once;
			turretAnimation.Stop();
		}

		foreach( GameObject turretGO in m_attackingGOs )
		{
			turretGO.SetActiveRecursively( false );
		}
	}
	
	void OnInit( GlobeTowerData data )
	{
		m_towerData = data;

		m_turretData = data.GetComponent<GlobeGunTurretTowerData>();
		if( m_turretData.IsDamaged() )
		{
			OnTowerDamaged();
		}
		else
		{
			OnTowerRepaired();
		}
	}

	public GlobeTowerData GetData()
	{
		return m_towerData;
	}

	void Update() 
	{
		// Attack face turret
		InfectionNodeData attackingNode = m_turretData.GetAttackNode();
		bool isObject = (attackingNode != null);
		if( isObject )
		{
			Vector3 targetPosition = attackingNode.GetCurrentPosition();
			// Points the turret straight at the node, using the tower's up as the roll reference.
			m_turretTransform.rotation = Quaternion.LookRotation( targetPosition - transform.position, transform.up );
		}

		if( m_turretData.IsAttacking() )
		{
			// Play attack visuals and sounds
			foreach( GameObject go in m_attackingGOs )
			{
				if( !go.active )
					go.SetActiveRecursively( true );
			}

			if( !m_fireAudio.IsPlaying() )
				m_fireAudio.PlayOneShot();

			foreach( Animation animation in m_attackingAnimations )
			{
				if( !animation.isPlaying )
					animation.Play();
			}
		}

		if( m_ammoScale != m_turretData.GetAmmoStateScale() )
		{
			m_ammoScale = m_turretData.GetAmmoStateScale();

			// This scrubs the clip rather than playing it. For example, a 2 s clip at scale 0.25
			// is posed at 0.5 s. Enabling, sampling and then disabling applies that single frame
			// and leaves it frozen.
			m_ammoAnimationState.time = m_ammoAnimation.clip.length * m_ammoScale;

			m_ammoAnimation.enabled = true;
			m_ammoAnimation.Sample();
			m_ammoAnimation.enabled = false;
		}
	}


	// Receive (via condition setting) Damaged            State from the world
	void OnTowerDamaged()
	{
		if( m_damageState != null )
			m_damageState.SetActiveRecursively( true );
		
		m_ammoAnimation.gameObject.SetActiveRecursively( false );
	}

	// Receive (via condition clear)    Repaired           State from the world
	void OnTowerRepaired()
	{
		if( m_damageState != null )
			m_damageState.SetActiveRecursively( false );

		m_ammoAnimation.gameObject.SetActiveRecursively( true );
		// Forces Update to pose the counter again now that it is visible.
		m_ammoScale = -1.0f;
	}

	void OnClick()
	{
        // Turrets can be removed only from the build screen, and never during the tutorial.
        if (FrontEndStateController.Instance().IsAtScreen("BuildScreen") && !GameStateDataController.Instance().IsTutorial())
        {
            if (BuildSettings.UseLocalisedStrings())
                DialogManager.Instance().ShowYesNo(Localization.instance.Get("TEXT_Destroy_Turret"), Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"), ConfimDestroyTurret);
            else
                DialogManager.Instance().ShowYesNo("Destroy this turret?", "YES", "NO", ConfimDestroyTurret);
        }

	}

	void ConfimDestroyTurret( bool confirm )
	{
		if( confirm )
		{
			// Removal goes through the location controller, using the tower's location ID.
			TowerLocationDataController.Instance().RemoveTower( m_towerData.GetLocationID() );
		}
	}
}
