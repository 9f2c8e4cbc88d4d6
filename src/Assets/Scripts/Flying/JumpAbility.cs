/*
 * Holding the right button pushes the body up, scaled per frame to match a physics-step force.
 */
using UnityEngine;

internal class JumpAbility : MonoBehaviour 
{
	public	float	m_thrustForce	= 20f;
	
	
	void 	Update () 
	{
		if (Input.GetMouseButton(1))
		{
			rigidbody.AddForce(Vector3.up * m_thrustForce * (Time.deltaTime / Time.fixedDeltaTime));
		}
	}
}
