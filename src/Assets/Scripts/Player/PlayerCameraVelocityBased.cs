/*
 * Follows the local player's rigidbody. It shifts both the camera position and the look target by
 * a smoothed velocity so the view leads the movement, and caps the camera height at m_maxY.
 */
using UnityEngine;

class PlayerCameraVelocityBased : MonoBehaviour
{
	Transform m_player;
	public Vector3 m_lookAtOffset = Vector3.zero;
	public Vector3 m_positionOffset = Vector3.zero;

	public float m_maxY = 70.0f;

	Vector3 m_velocityOffset = Vector3.zero;
	Vector3 m_targetPosition = Vector3.zero;

	void Awake()
	{
		LocalPlayer player = FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer;
		m_player = player.transform;
		
		Update();
	}

	void Update()
	{
		Vector3 targetVelocity = Vector3.zero;

		if(m_player.rigidbody.velocity.sqrMagnitude > 0.0f)
		{
			targetVelocity = m_player.rigidbody.velocity;
		}

		// Moves 5% of the way toward the current velocity each frame, so the smoothing depends on
		// the frame rate.
		m_velocityOffset = Vector3.Lerp(m_velocityOffset, targetVelocity, 0.05f);

		m_targetPosition = m_player.position + m_positionOffset + m_velocityOffset;
		m_targetPosition.y = Mathf.Min(m_maxY, m_targetPosition.y);
		transform.position = m_targetPosition;
		transform.LookAt(m_player.position + m_lookAtOffset + m_velocityOffset);
	}
}
