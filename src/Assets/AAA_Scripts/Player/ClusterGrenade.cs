/*
 * When sent OnExplode, spawns four copies of the grenade prefab at this object's position and
 * throws each in a random direction turned about the vertical axis from the line running from the
 * local player through this object. A throw is shortened where a ray hits the bullet collision
 * layers.
 */
using UnityEngine;
using System.Collections.Generic;

internal class ClusterGrenade : MonoBehaviour
{
    public GameObject m_grenadePrefab;

    private List<Vector3> m_directions = new List<Vector3>(4);

    private void Awake()
    {
        m_directions.Add( Vector3.forward );
        m_directions.Add(-Vector3.forward);
        m_directions.Add( Vector3.right );
        m_directions.Add(-Vector3.right );
        AddDirection( 1f, 1f );
        AddDirection( 1f,-1f );
        AddDirection(-1f, 1f );
        AddDirection(-1f,-1f );
        AddDirection( 0.7f, 0.3f );
        AddDirection( 0.6f,-0.3f );
        AddDirection(-0.4f, 0.3f );
        AddDirection(-0.2f,-0.7f );
    }

    /// <summary>
    /// Keeps only x and z and normalizes them, so (1, 1) is stored as about (0.707, 0, 0.707).
    /// </summary>
    void AddDirection( float x, float z)
    {
        Vector3 direction = Vector3.zero;
        direction.x = x;
        direction.z = z;
        direction.Normalize();
        m_directions.Add(direction);
    }
    
    void OnExplode()
    {
        // Points from the local player to this object, so the spread below is centred away from
        // the player.
        Vector3 toPlayer = transform.position - LocalPlayer.Instance().transform.position;
        toPlayer.Normalize();

        for( int i = 0; i < 4; ++i )
        {
	        GameObject grenade = (GameObject) Object.Instantiate(m_grenadePrefab, transform.position, Quaternion.identity);
	        grenade.name = grenade.name + " Cluster " + i;
	        
	        Grenade grenadeScript = grenade.GetComponent<Grenade>();
	        // A random yaw within ±140 degrees leaves an 80-degree gap facing the player where no
	        // cluster is aimed.
	        Vector3 direction = Quaternion.Euler(0f, Random.Range(-140f, 140f), 0f) * toPlayer;
	
	        float targetHeight = Random.Range(0f, 1f);
	        // Ranges from 1 to 5. Since direction is unit length, it is also the ray length and
	        // throw distance: a height of 0.5 gives 3 units.
	        float flightTime = 1f + 4f * targetHeight;
	        float impactT = 1f;
	
	        RaycastHit hitInfo;
	        if (Physics.Raycast(transform.position, direction, out hitInfo, flightTime, LayerManager.m_playerBulletCollisionLayers))
	        {
	            // Fraction of the path reached before the hit, e.g. a hit 1.5 units along a 3-unit
	            // throw gives 0.5.
	            impactT = hitInfo.distance / flightTime;
	        }
	
	        grenadeScript.Shoot(transform.position, transform.position + direction * flightTime, targetHeight, impactT);
        }
    }
}
