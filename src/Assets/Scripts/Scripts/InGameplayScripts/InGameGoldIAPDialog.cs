using UnityEngine;

// In-mission gold spending: pays for refills, health packs and revives when the player has the gold,
// otherwise opens this dialog (game paused) telling them they need more gold.
class InGameGoldIAPDialog : MonoBehaviour
{
	private static InGameGoldIAPDialog g_instance = null;
	public static InGameGoldIAPDialog Instance()
	{
		return g_instance;
	}

	UILabel m_messageLabel;
	float m_timeScaleWhenOpened = 1.0f;

	void Awake()
	{
		g_instance = this;
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "MessageLabel" );
		gameObject.SetActiveRecursively( false );
	}

	public bool SpendZomberries( int zombs, string itemDescription )
	{
		if ( zombs <= PlayerData15.Instance().GetNumZomberries() )
		{
			PlayerData15.Instance().SpendZomberries( zombs, itemDescription );
			return true;
		}

		if ( !IsShowing() )
		{
			m_timeScaleWhenOpened = Time.timeScale;
		}

		gameObject.SetActiveRecursively( true );

		if ( m_messageLabel != null )
		{
			if ( BuildSettings.UseLocalisedStrings() )
			{
				m_messageLabel.text = Localization.instance.Get( "TEXT_Purchase_More_Gold" );
			}
			else
			{
				m_messageLabel.text = "You don't have enough Gold, do you want to buy some more?";
			}
		}

		Time.timeScale = 0.0f;
		return false;
	}

	public bool IsShowing()
	{
		return gameObject.active;
	}

	public void OnCloseClicked()
	{
		gameObject.SetActiveRecursively( false );
		Time.timeScale = m_timeScaleWhenOpened;
	}
}
