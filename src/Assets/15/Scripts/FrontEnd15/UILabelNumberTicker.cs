using UnityEngine;

// Counts the number shown on this object's UILabel from one value up (or down) to another over m_time seconds.
public class UILabelNumberTicker : MonoBehaviour
{
	public float	m_time = 1.0f;

	UILabel			m_label;
	int				m_from;
	int				m_to;
	float			m_elapsed;
	bool			m_updating;

	void Awake()
	{
		m_label = GetComponent<UILabel>();
	}

	// Shows the value at once
	public void Set( int value )
	{
		m_updating = false;
		m_from = value;
		m_to = value;
		Show( value );
	}

	public void Go( int from, int to )
	{
		m_from = from;
		m_to = to;
		m_elapsed = 0.0f;
		m_updating = true;
		Show( from );
	}

	public bool IsUpdating()
	{
		return m_updating;
	}

	void Update()
	{
		if ( !m_updating )
		{
			return;
		}

		m_elapsed += Time.deltaTime;
		float t = m_time > 0.0f ? Mathf.Clamp01( m_elapsed / m_time ) : 1.0f;
		if ( t >= 1.0f )
		{
			m_updating = false;
			Show( m_to );
		}
		else
		{
			Show( m_from + Mathf.RoundToInt( ( m_to - m_from ) * t ) );
		}
	}

	void Show( int value )
	{
		if ( m_label == null )
		{
			m_label = GetComponent<UILabel>();
		}
		m_label.text = NGUIUtils.GetNiceNumber( value );
	}
}
