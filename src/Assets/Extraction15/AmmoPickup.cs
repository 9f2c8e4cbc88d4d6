// An ammo box: the first soldier to come within reach of it gives the whole squad spare ammo, and the box is switched off
// (BossMode switches its boxes on again when they have all been taken).
using UnityEngine;

public class AmmoPickup : MonoBehaviour
{
	public float m_pickupRadius = 1.5f;

	void Update()
	{
		LocalSoldierController soldiers = LocalSoldierController.Instance();
		if ( soldiers == null )
		{
			return;
		}

		if ( soldiers.GetClosestSoldierDistanceSq( transform.position ) < m_pickupRadius * m_pickupRadius )
		{
			soldiers.PickupAmmo();
			gameObject.SetActiveRecursively( false );
		}
	}
}
