using UnityEngine;

public class ExplosionUtils : MonoBehaviour {

	public 			ExplosionUtils()
	{
	}
	
	public			static int		CreateExplosion(Vector3 position, float radius, float maxDamage, float knockBackImpulse, bool createdByPlayer)
	{
		int numKilled = 0;
		Collider[] colliders = Physics.OverlapSphere(position, radius, LayerManager.m_explosionEffectedLayers);
		
		foreach(Collider collider in colliders)
		{
			CanBeDamagedByExplosion damagableObject = collider.GetComponent<CanBeDamagedByExplosion>();
			if (damagableObject != null && !damagableObject.IsDead())
			{
				if (!Physics.Linecast(position, damagableObject.transform.position, LayerManager.m_explosionWorldLayers))
				{
					Vector3 delta = damagableObject.transform.position - position;
					float magnitude = delta.magnitude;
	
					// Realistically should be percentageDamage = (radius - magnitude) / radius.  Spec wants a bigger effective radius, hence using trimmedMagnitude.
					// magnitude can't be greater than radius, since that would mean this object is outside of our array
					float trimmedMagnitude  = Mathf.Min(1.0f, magnitude / radius);
					float percentageDamage = 1.0f - trimmedMagnitude * trimmedMagnitude;
				
					Vector3 horizontalDelta = delta;
					horizontalDelta.y = 0;
					horizontalDelta.Normalize();
					horizontalDelta = horizontalDelta * knockBackImpulse * percentageDamage;
					
					damagableObject.DamageAndKick(maxDamage * percentageDamage, horizontalDelta, createdByPlayer);
					if (damagableObject.IsDead() && damagableObject.GetComponent<ExplodingObject>() == null)
					{
						++numKilled;
					}
				}
			}
		}
		return numKilled;
	}
}
