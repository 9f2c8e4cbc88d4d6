// A door whose panel (the part with the collider) slides open while a soldier is near and closes again; an enemy chasing
// the player can force it open for a while. A disabled door stays as it is (BossMode keeps the office door shut).
using UnityEngine;

public class SlidingDoor : MonoBehaviour
{
	public Transform	m_panel;
	public Vector3		m_openOffset	= new Vector3( 2.5f, 0.0f, 0.0f );
	public float		m_openDistance	= 4.0f;
	public float		m_speed			= 4.0f;
	public float		m_forceOpenTime	= 3.0f;

	private Vector3		m_closedPosition;
	private float		m_forcedTimer;

	void Awake()
	{
		if ( m_panel == null )
		{
			Collider panelCollider = gameObject.GetComponentInChildren<Collider>();
			m_panel = panelCollider != null ? panelCollider.transform : transform;
		}
		m_closedPosition = m_panel.localPosition;
	}

	public void ForceOpen()
	{
		m_forcedTimer = m_forceOpenTime;
	}

	void Update()
	{
		bool open = m_forcedTimer > 0.0f;
		m_forcedTimer -= Time.deltaTime;

		if ( !open && LocalSoldierController.Instance() != null )
		{
			float distanceSq = LocalSoldierController.Instance().GetClosestSoldierDistanceSq( transform.position );
			open = distanceSq < m_openDistance * m_openDistance;
		}

		Vector3 target = open ? m_closedPosition + m_openOffset : m_closedPosition;
		m_panel.localPosition = Vector3.MoveTowards( m_panel.localPosition, target, m_speed * Time.deltaTime );
	}
}
