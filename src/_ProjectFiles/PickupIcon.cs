// A marker drawn over an object that carries a pickup (an enemy with intel): an icon on top of a short line, shown while the
// object is on screen. Sizes are fractions of the screen width, offsets are pixels from the object's screen point.
// PickupIconController draws the icons.
using UnityEngine;

public class PickupIcon : MonoBehaviour
{
	public Vector2	m_bottomLeftUV		= Vector2.zero;
	public Vector2	m_topRightUV		= Vector2.one;
	public Vector2	m_lineBottomLeftUV	= Vector2.zero;
	public Vector2	m_lineTopRightUV	= Vector2.one;
	public float	m_size				= 0.035f;
	public Vector2	m_iconOffset		= Vector2.zero;
	public Vector2	m_lineTopOffset		= Vector2.zero;

	private bool	m_isVisible = false;

	void OnEnable()
	{
		PickupIconController.AddIcon( this );
	}

	void OnDisable()
	{
		PickupIconController.RemoveIcon( this );
	}

	public void OnBecameVisible()
	{
		m_isVisible = true;
	}

	public void OnBecameInvisible()
	{
		m_isVisible = false;
	}

	public bool IsShowing()
	{
		return m_isVisible && enabled && gameObject.active;
	}
}
