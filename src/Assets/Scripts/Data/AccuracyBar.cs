// HUD bar showing how well the current shot is timed (0.5 is the skill shot zone) and, for a while after each shot, its result.
using UnityEngine;

public class AccuracyBar : MonoBehaviour
{
	/// <summary>
	/// Seconds a shot result stays up; meanwhile UpdateBar is ignored and the bar keeps the shot's
	/// value.
	/// </summary>
	public float	m_resultDisplayTime	= 0.75f;
	public string	m_tooFastText		= "TOO FAST";
	public string	m_tooSlowText		= "TOO SLOW";
	public string	m_skillShotText		= "SKILL SHOT!";
	public string	m_outOfSightText	= "OUT OF SIGHT";
	public Color	m_missColor			= Color.red;
	public Color	m_skillShotColor	= Color.green;

	private FrontEndSlider	m_bar;
	private SpriteText		m_resultText;
	/// <summary>
	/// Above zero while a result shows. It counts down in scaled time, so while Time.timeScale is 0
	/// the result stays up.
	/// </summary>
	private float			m_resultTimer;

	void Awake()
	{
		m_bar = gameObject.GetComponentInChildren<FrontEndSlider>();
		m_resultText = gameObject.GetComponentInChildren<SpriteText>();
		SetText( string.Empty, Color.white );
	}

	void Update()
	{
		if ( m_resultTimer > 0.0f )
		{
			m_resultTimer -= Time.deltaTime;
			if ( m_resultTimer <= 0.0f )
			{
				// Only the text is cleared; the bar keeps the shot's value until the next
				// UpdateBar.
				SetText( string.Empty, Color.white );
			}
		}
	}

	// The live bar; held still while a shot result is showing.
	public void UpdateBar( float accuracy )
	{
		if ( m_resultTimer <= 0.0f )
		{
			SetBar( accuracy );
		}
	}

	public void ShowTooFastResult( float accuracy )
	{
		ShowResult( accuracy, m_tooFastText, m_missColor );
	}

	public void ShowTooSlowResult( float accuracy )
	{
		ShowResult( accuracy, m_tooSlowText, m_missColor );
	}

	public void ShowSkillShotResult( float accuracy )
	{
		ShowResult( accuracy, m_skillShotText, m_skillShotColor );
	}

	public void ShowOutOfSightResult( float accuracy )
	{
		ShowResult( accuracy, m_outOfSightText, m_missColor );
	}

	private void ShowResult( float accuracy, string text, Color color )
	{
		SetBar( accuracy );
		SetText( text, color );
		// A new result restarts the full display time, even over one that is still showing.
		m_resultTimer = m_resultDisplayTime;
	}

	private void SetBar( float accuracy )
	{
		if ( m_bar != null )
		{
			// Out-of-range values are pinned, so 1.3 shows as full and -0.2 as empty.
			m_bar.SetValue( Mathf.Clamp01( accuracy ) );
		}
	}

	private void SetText( string text, Color color )
	{
		if ( m_resultText != null )
		{
			m_resultText.Text = text;
			m_resultText.SetColor( color );
			m_resultText.UpdateMesh();
		}
	}
}
