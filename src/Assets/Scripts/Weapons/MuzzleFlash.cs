/*
 * Plays a one-shot muzzle-flash animation on demand. Enabling or disabling the component rewinds
 * and stops the animation and scales the flash to zero, hiding it.
 */
using UnityEngine;

class Muzzle : MonoBehaviour
{
	private Animation	m_animation;

	void Awake()
	{
		m_animation = gameObject.GetComponent<Animation>();
		m_animation.wrapMode = WrapMode.Once;
	}
	
	public void PlayAnimation()
	{
		m_animation.Play();
	}
	
	void OnDisable()
	{
		m_animation.Rewind();
		m_animation.Stop();
		transform.localScale = Vector3.zero;
	}
	
	void OnEnable()
	{
		m_animation.Rewind();
		m_animation.Stop();
		transform.localScale = Vector3.zero;
	}
}
