using UnityEngine;

// Class for making a label appear letter by letter, for snarky text boxes and such.
// The text to display should be set in the label.
// Call AddText to add a new line to the end, or SetText to completely clear the text box.
// Call FastForward to change the speed at which the text is displayed.
public class UILabelTicker : MonoBehaviour
{
	int m_offset;
	float m_waitTime;
	float m_timeAtLastFrame;
	float m_timeAtCurrentFrame;
	float m_realDeltaTime;
	string m_text = string.Empty;
	float m_speed = 1.0f;
	UILabel m_label;

	public int m_charsPerSecond = 20;
	public float m_newLinePauseSeconds = 3.0f;
	public float m_disableAfterSeconds = 4.0f;
	public bool m_animateWhenPaused = false;

	void Awake()
	{ 
		m_charsPerSecond = Mathf.Max( 1, m_charsPerSecond );
		Setup( GetComponent<UILabel>() );
	}

	public void Setup( UILabel label )
	{		
		m_label = label;

		if( m_label != null && m_label.text.Length > 0 )
		{
			if( Localization.instance != null )
			{
				UILocalize loc = GetComponent<UILocalize>();
				if( loc != null )
					loc.Localize();
			}

			SetText( m_label.text );
		}
		else
			enabled = false;
	}

	public void AddText( string text )
	{
		if( !enabled || text.Length == 0 )
			SetText( text );
		else
			m_text = m_text + '\n' + text;
	}

	public void SetText( string text )
	{
		m_label.text = string.Empty;
		m_text = text;
		m_offset = 0;
		m_waitTime = 0;
		this.enabled = true;
		m_label.enabled = true;
		m_speed = 1;
	}

	public string GetText()
	{
		return m_text;
	}

	public bool AllTextDisplayed()
	{
		return m_offset >= m_text.Length;
	}

	public void FastForward( float speed ) 
	{ 
		m_speed = speed; 
	}

    void OnEnable()
    {
        m_timeAtLastFrame = Time.realtimeSinceStartup; // if the object was disabled and enabled we might have a huge delta here
    }

	void UpdateRealDeltaTime()
	{
		m_timeAtCurrentFrame = Time.realtimeSinceStartup;
		m_realDeltaTime = m_timeAtCurrentFrame - m_timeAtLastFrame;
		m_timeAtLastFrame = m_timeAtCurrentFrame;
	}

	void Update()
	{
		UpdateRealDeltaTime();
		if( Time.deltaTime == 0 && m_animateWhenPaused )
			UpdateTicker(m_realDeltaTime);
	}

	void FixedUpdate()
	{
        UpdateTicker(Time.fixedDeltaTime);
	}

	void UpdateTicker(float dt)
	{
        if (!m_label.enabled)
            return;

        m_waitTime -= dt * m_speed;
		while( m_waitTime <= 0 && enabled )
		{
			if( m_offset < m_text.Length ) 
			{
				float timeForNewChar = 1f / m_charsPerSecond;

				// special check to handle a pause for sentence ends
				char c = m_text[m_offset];
				if (c == '.' || c == '!' || c == '?')
					timeForNewChar *= 4.0f;

				// regular behaviour
				m_label.text = m_text.Substring(0, ++m_offset);

				if( c == '\n' )
				{
					m_text = m_text.Substring(m_offset);
					m_offset = 0;
					timeForNewChar = m_newLinePauseSeconds;
					m_speed = 1;
				}

				if( m_offset >= m_text.Length )
					timeForNewChar = m_disableAfterSeconds;

				m_waitTime += timeForNewChar;
			}
			else
			{
				if( m_disableAfterSeconds > 0 )
					m_label.enabled = false;
				enabled = false;
				break;
			}
		}
	}
}
