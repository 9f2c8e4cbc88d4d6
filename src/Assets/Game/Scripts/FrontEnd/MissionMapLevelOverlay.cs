/*
 * Shows or hides the overlay mesh on one mission-map level marker, based on the player's
 * progression level. Initialise makes the choice once. Update later hides an overlay that was
 * given the flashing material.
 */
using UnityEngine;

public class MissionMapLevelOverlay : MonoBehaviour
{
	MeshRenderer m_mesh;
	
	bool m_didUnlock = false;
	float m_timer = 3.0f;
	
    public void Initialise(int level, Material flashingMaterial)
    {
		if(GameData.IsMarketingBuild())
		{
			m_mesh = transform.GetComponent<MeshRenderer>();
			m_mesh.enabled = false;
			return;
		}
		
		// Levels above the player's progression return before m_mesh is fetched. Their mesh keeps
		// its current state, and Update never touches it because m_didUnlock stays false.
		if(level > GameData.GetPlayerData().GetProgressionLevel())
			return;
		
		m_mesh = transform.GetComponent<MeshRenderer>();
		
		if(level < GameData.GetPlayerData().GetProgressionLevel())
		{
        	m_mesh.enabled = false;
			return;
		}
		
		if(GameData.GetPlayerData().DidProgressionLevelUp() && flashingMaterial != null)
		{
			m_mesh.material = flashingMaterial;
			m_didUnlock = true;
		}
		else
		{
			m_mesh.enabled = false;
		}
    }
	
	void Update()
	{
		// m_timer starts at 3. The first second passes for every overlay. For an unlocked overlay,
		// the remaining 2 seconds then count down before it is hidden, so the flash is visible for
		// about 3 seconds in all.
		if(m_timer > 2.0f)
		{
			m_timer -= Time.deltaTime;
			return;
		}
		
		if(m_didUnlock && m_timer > 0)
		{
			m_timer -= Time.deltaTime;
			if(m_timer <= 0)
				m_mesh.enabled = false;
		}
	}
}
