/*
 * Turns the object every frame so that its forward axis points along the line from the globe
 * camera through it.
 */
using UnityEngine;

public class FaceGlobeCamera : MonoBehaviour
{	
	Transform m_cameraTransform;
	
	void Start()
	{
		m_cameraTransform = GlobeController.Instance().GetCamera().transform;
	}
	
	// Update is called once per frame
	void Update()
	{
		Vector3 direction = transform.position - m_cameraTransform.position;
		transform.rotation = Quaternion.LookRotation(direction);		
	}
}
