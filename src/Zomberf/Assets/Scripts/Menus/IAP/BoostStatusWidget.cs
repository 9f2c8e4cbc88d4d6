/*
 * Awake records the instance and finds the Amount label and the ActiveState child. Refresh reads
 * the XP boost from PlayerData15 and shows both only while it is above zero. Refresh runs on
 * enable and whenever Update sees the amount differ from the one last shown.
 */
using UnityEngine;

// Shows the player's active XP boost ("+50%") on the front end; hidden while no boost is running.
internal class BoostStatusWidget : MonoBehaviour
{
	private static BoostStatusWidget g_instance = null;

	public static BoostStatusWidget Instance()
	{
		return g_instance;
	}

	private UILabel		m_amountLabel;
	private GameObject	m_activeState;
	/// <summary>
	/// Starting at -1 means a first reading of zero still counts as a change and triggers a
	/// refresh.
	/// </summary>
	private float		m_showingAmount = -1.0f;

	private void Awake()
	{
		g_instance = this;
		m_amountLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "Amount" );
		m_activeState = GameObjectUtils.FindChildGameObject( transform, "ActiveState" );
	}

	private void OnEnable()
	{
		Refresh();
	}

	private void Update()
	{
		// boosts run out with time
		if ( PlayerData15.Instance() && PlayerData15.Instance().GetBoostAmount( PlayerData15.eBoostType.XP ) != m_showingAmount )
		{
			Refresh();
		}
	}

	public void Refresh()
	{
		if ( !PlayerData15.Instance() )
		{
			return;
		}

		m_showingAmount = PlayerData15.Instance().GetBoostAmount( PlayerData15.eBoostType.XP );
		bool active = m_showingAmount > 0.0f;

		if ( m_activeState != null )
		{
			m_activeState.SetActiveRecursively( active );
		}

		if ( m_amountLabel != null )
		{
			m_amountLabel.enabled = active;
			// The amount is a fraction: 0.5 shows as +50%, rounded to a whole percent.
			m_amountLabel.text = active ? "+" + Mathf.RoundToInt( m_showingAmount * 100.0f ) + "%" : string.Empty;
		}
	}
}
