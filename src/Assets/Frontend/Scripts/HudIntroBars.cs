/*
 * Animates two letterbox bars around play. Awake records their starting heights, and Start waits
 * for a GameState. When play starts, a one-second intro moves the bars apart and then hides them.
 * When play finishes, the bars are reactivated and a one-second outro brings them back, after
 * which the hint bar message is cleared. Update does the movement from the two timers, and
 * ShowingBars reports whether either timer is running.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

class HudIntroBars : MonoBehaviour
{
    public Transform m_topBar;
    public Transform m_bottomBar;
    public float m_moveDistance = 2f;

    private float m_introTimer = 0f;
    private float m_outroTimer = 0f;

    private float m_topOffset;
    private float m_bottomOffset;
	
	void Awake() 
	{
		// Make sure the black lines are enabled in Awake or else it will get the wrong size
		m_topBar.GetComponent<MeshRenderer>().enabled = true;
		m_bottomBar.GetComponent<MeshRenderer>().enabled = true;

        // The outro snaps the bars back to these heights.
        m_topOffset = m_topBar.position.y;
        m_bottomOffset = m_bottomBar.position.y;
	}

	IEnumerator Start()
	{
        m_topBar.gameObject.SetActiveRecursively(true);
        m_bottomBar.gameObject.SetActiveRecursively(true);
        
        GameState gameState = FindObjectOfType(typeof(GameState)) as GameState;
        while (gameState == null)
        {
            yield return 0;
            gameState = FindObjectOfType(typeof(GameState)) as GameState;
        }

        while (!gameState.HasStarted())
        {
            yield return 0;
        }

        m_introTimer = 1f;

        while (!gameState.HasFinished())
        {
            yield return 0;
        }

        m_topBar.gameObject.SetActiveRecursively(true);
        m_bottomBar.gameObject.SetActiveRecursively(true);

        m_outroTimer = 1f;

        // Waits for Update to count the outro down before the hint message is killed.
        while (m_outroTimer > 0f)
        {
            yield return 0;
        }
        
        HintBar.Instance().KillMessage();
    }

	void Update() 
	{
        // The intro takes priority. At the default m_moveDistance of 2 over one second, the top
        // bar rises about 2 units and the bottom bar falls about 2.
        if (m_introTimer > 0f)
        {
            m_introTimer -= Time.deltaTime;

            Vector3 pos = m_topBar.position;
            pos.y += Time.deltaTime * m_moveDistance;
            m_topBar.position = pos;

            pos = m_bottomBar.position;
            pos.y -= Time.deltaTime * m_moveDistance;
            m_bottomBar.position = pos;

            if (m_introTimer <= 0f)
            {
                m_topBar.gameObject.SetActiveRecursively(false);
                m_bottomBar.gameObject.SetActiveRecursively(false);
            }
        }
        else if (m_outroTimer > 0f)
        {
            m_outroTimer -= Time.deltaTime;

            Vector3 pos = m_topBar.position;
            pos.y -= Time.deltaTime * m_moveDistance;
            m_topBar.position = pos;

            pos = m_bottomBar.position;
            pos.y += Time.deltaTime * m_moveDistance;
            m_bottomBar.position = pos;

            // The timer can drop below zero partway through a frame. Snapping to the recorded
            // heights removes that last frame's overshoot.
            if (m_outroTimer <= 0f)
            {
                pos = m_topBar.position;
                pos.y = m_topOffset;
                m_topBar.position = pos;

                pos = m_bottomBar.position;
                pos.y = m_bottomOffset;
                m_bottomBar.position = pos;
            }
        }
	}
    
    public bool ShowingBars()
    {
        return (m_introTimer > 0f || m_outroTimer > 0f);
    }
}
