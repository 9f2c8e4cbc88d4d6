/*
 * Previews and throws the local player's grenades. UpdateTrajectory approximates the arc by two
 * straight segments through a raised midpoint and raycasts them to find the fraction of the flight
 * before impact. It then draws the arc up to that point as an 11-point line. ShootGrenade reuses
 * the same fraction and hands the throw to the GrenadeManager, which Start expects on this
 * GameObject. It then spends ammo, logs an analytics event and clears the line.
 */
using UnityEngine;
using System.Collections.Generic;

internal class LocalGrenadeLauncher : MonoBehaviour
{
	public float m_recoilTime = 3f;
	public float m_textureScale = 4f;
	public float m_lineWidth = 4f;
	public Material m_lineMaterial;

	private float m_currentRecoil = -1f;
	private SecureInt m_ammo = (SecureInt) 5;

    private GrenadeManager m_grenadeManger;
    private VectorLine m_line;
    private Ray m_ray = new Ray();


    void Start()
    {
        m_grenadeManger = gameObject.GetComponent<GrenadeManager>();
        m_line = new VectorLine( "Grenade", new Vector3[11], Color.white, m_lineMaterial, m_lineWidth, LineType.Discrete );
    }

    void Update()
    {
        if( m_currentRecoil > 0f )
        {
            m_currentRecoil -= Time.deltaTime;
        }
    }

    public bool HaveAllGrenadesExploded()
    {
        return ( m_grenadeManger.GetNumActiveGrenades() == 0 );
    }

    public void SetAmmo( int ammo )
    {
        m_ammo = (SecureInt) ammo;
    }

    public int GetAmmo()
    {
        return (int) m_ammo;
    }

    private float CalculateThrowHeight( Vector3 targetedPoint )
    {
        // Height grows by a third of a unit per unit of distance and is capped at 5 from 15 units
        // on; a target 6 units away gives 2.
        return Mathf.Min((targetedPoint - transform.position).magnitude / 15, 1) * 5f;
    }

    public void ShootGrenade(Vector3 targetedPoint)
    {
        if ( (int) m_ammo > 0 )
        {
            float targetHeight = CalculateThrowHeight(targetedPoint);
	        float flightTime = UpdateTrajectory(targetedPoint);
            Vector3 position = transform.position;
	        m_grenadeManger.Shoot(position, targetedPoint, targetHeight, flightTime);
	        m_currentRecoil = m_recoilTime;
	        // Ammo is spent only after the throw is passed on, so the event rebuilds the previous
	        // count as m_ammo + 1.
	        m_ammo--;

            Dictionary<string, string> eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
            eventParams.Add("OldAmmo", (m_ammo + 1).ToString());
            eventParams.Add("NewAmmo", m_ammo.ToString());
            AnalyticsTracker.Instance().LogEvent("GrenadeUsed", eventParams);
        }
        // Runs even with no ammo, so a failed throw still removes the preview.
        ClearTrajectory();
    }

	public float UpdateTrajectory(Vector3 targetedPoint)
	{
        float flightTime = 1f;
		float flightMidPointHeight = CalculateThrowHeight(targetedPoint);
        Vector3 flightMidPoint = (targetedPoint + transform.position) * 0.5f;
        flightMidPoint.y += flightMidPointHeight;
            
        Vector3 direction = flightMidPoint - transform.position;
        m_ray.origin = transform.position;
        m_ray.direction = direction;
        // Ray normalizes its direction, so this dot product is the segment's length.
        float length = Vector3.Dot( m_ray.direction, direction );
        RaycastHit hitInfo;

        if (Physics.Raycast(m_ray, out hitInfo, length, LayerManager.m_playerBulletCollisionLayers ))
        {
            // First-half hits map to 0 to 0.5, e.g. 4 units along a 10-unit segment gives 0.2.
            // With no hit on either segment, flightTime stays 1.
            flightTime = (hitInfo.distance / length) * 0.5f;
        }
        else
        {
            direction = targetedPoint - flightMidPoint;
            m_ray.origin = flightMidPoint;
            m_ray.direction = direction;
            length = Vector3.Dot( m_ray.direction, direction );

            if (Physics.Raycast(m_ray, out hitInfo, length, LayerManager.m_playerBulletCollisionLayers ))
            {
                // Second-half hits map to 0.5 to 1, e.g. 5 units along 10 gives 0.75.
                flightTime = 0.5f + (hitInfo.distance / length) * 0.5f;
            }
        }

	    UpdateTrajectoryMesh(targetedPoint, flightMidPointHeight, flightTime);
	    return flightTime;
	}

	private void UpdateTrajectoryMesh(Vector3 targetedPoint, float throwHeight, float maxT)
	{
        Vector3 startPosition = transform.position;

        for (int i = 0; i <= 10; ++i)
        {
            // Samples t from 0 to maxT in tenths, so the line stops at the predicted impact; with
            // maxT 0.75 the step is 0.075.
            Vector3 flightPos = Grenade.CalcFlightPosition(startPosition, targetedPoint, throwHeight, (float)i * 0.1f * maxT);
            m_line.points3[i] = flightPos;
        }

        Vector.DrawLine(m_line);
        // The offset repeats every half second, scrolling the texture along the line.
        Vector.SetTextureScale(m_line, m_textureScale, -Time.time*2f % 1f);
	}

	public void ClearTrajectory()
	{
        Vector.ZeroPointsInLine(m_line);				
        Vector.DrawLine(m_line);
	}

    public void SetVisible( bool state )
    {
        m_line.vectorObject.renderer.enabled = state;
    }
}
