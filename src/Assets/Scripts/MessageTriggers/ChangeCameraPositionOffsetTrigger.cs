/*
 * While the local player stays inside this trigger, it sets the player camera's position scale to
 * m_scale on every physics step. Start keeps looking each frame until a PlayerCamera exists.
 */
using UnityEngine;
using System.Collections;

class ChangeCameraPositionOffsetTrigger : MonoBehaviour
{
	PlayerCamera m_camera;
	public float m_scale = 1.0f;

	IEnumerator Start()
	{
		m_camera = FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera;
		while(m_camera == null)
		{
			yield return null;
			m_camera = FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera;
		}
	}

	void OnTriggerStay(Collider other)
	{
		if(other.GetComponent<LocalPlayer>() != null)
		{
			m_camera.SetPositionScale(m_scale);
		}
	}
}
