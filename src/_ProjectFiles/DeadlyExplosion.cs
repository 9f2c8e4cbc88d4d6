/*
 * Creates an explosion on Start, crediting kills to the missile drone stat when the parent has a
 * Missile and otherwise to the explosion stat.
 */
using UnityEngine;

class DeadlyExplosion : MonoBehaviour {
	public float m_damage = 0.5f;
	public float m_exlosionRadius = 5.0f;
	public float m_knockBackImpulse = 1.0f;

	private void SetRadius(float radius) {
		m_exlosionRadius = radius;
	}
	private void SetDamage(float damage) {
		m_damage = damage;
	}
	
	/// <summary>
	/// Explodes again when killed, passing on who caused it, and shows no message.
	/// </summary>
	void OnKilled(bool causedByPlayer) {
		int killCount = ExplosionUtils.CreateExplosion(transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, causedByPlayer);
		if (transform.parent.GetComponent<Missile>() != null) {
			StatsData.Instance().OnMissileDroneKill(killCount);
		} else {
			StatsData.Instance().OnExplosionKill(killCount);	
		}
	}

	/// <summary>
	/// Explodes as soon as the component starts and counts as player-caused. The on-screen kill
	/// message appears only for non-missile kills.
	/// </summary>
	void Start() {
		int killCount = ExplosionUtils.CreateExplosion(transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, true);
		
		if (killCount > 0) {
			if (transform.parent.GetComponent<Missile>() != null) {
				StatsData.Instance().OnMissileDroneKill(killCount);
			} else {
				if ( BuildSettings.UseLocalisedStrings() ) 
				{
					MessageManager2d.Instance().AddSecondaryMessage( string.Format( Localization.instance.Get("TEXT_Hud_Msg_Explosive_Kill"), killCount), 3.0f );
				}
				else
				{
					MessageManager2d.Instance().AddSecondaryMessage("EXPLOSIVE KILL x" + killCount, 3.0f);
				}
				StatsData.Instance().OnExplosionKill(killCount);	
			}
		}
	}
}
