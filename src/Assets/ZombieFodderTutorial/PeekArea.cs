/*
 * Shows the first child object while at least one collider carrying a CanPeek component is inside
 * this trigger; a counter keeps it visible until the last one leaves.
 */
using UnityEngine;

class PeekArea : MonoBehaviour
{
	public float m_maxDistance = 5.0f;

	Transform m_eye;
	int m_peekablesInside = 0;

	void Awake()
	{
		m_eye = transform.GetChild(0);
		m_eye.gameObject.active = false;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.GetComponent<CanPeek>() == null)
		{
			return;
		}

		m_peekablesInside++;
		m_eye.gameObject.active = true;
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.GetComponent<CanPeek>() == null)
		{
			return;
		}

		m_peekablesInside--;
		if (m_peekablesInside == 0)
		{
			m_eye.gameObject.active = false;
		}
	}
}
