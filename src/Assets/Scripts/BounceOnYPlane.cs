using UnityEngine;

// Class to handle a very simple bouncing surface on the Y=0 plane
class BounceOnYPlane : MonoBehaviour
{
	Collider m_collider;
	Rigidbody m_rigidBody;
	public float m_restitution = 0.35f; // How bouncy the surface is (1.0 means an object will bounce backwards with the same speed it hit with)
	public float m_dampeningFriction = 0.98f; // How much speed is preserved on x and z (which are otherwise impervious to forces)
	
	void Start ()
	{
		m_rigidBody = rigidbody;
		m_collider = collider;
	}
	
	void FixedUpdate ()
	{
		// Only check the minimum y point
		float minY = m_collider.bounds.min.y;

		if ( minY < 0f )
		{			
			// we are moving down
			if ( m_rigidBody.velocity.y < 0.0f )
			{
				Vector3 velocity = m_rigidBody.velocity;
				velocity.y *= -m_restitution;
				velocity.x *= m_dampeningFriction;
				velocity.z *= m_dampeningFriction;
				m_rigidBody.velocity = velocity;

                Vector3 newPosition = m_rigidBody.position;
                newPosition.y -= minY; // have to make it physically move to not hit it again next frame as that will bounce it downwards
                m_rigidBody.MovePosition(newPosition); 
			}
		}
	}
}
