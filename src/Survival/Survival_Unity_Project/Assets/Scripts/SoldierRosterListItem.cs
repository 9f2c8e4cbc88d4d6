/*
 * Init stores the soldier and a sort score given by the caller, caches the three labels, sends the
 * soldier to child widgets as OnSetSoldier and fills the labels. After that, Update redraws the
 * labels whenever the soldier's location differs from the one last shown.
 */
using UnityEngine;

// A soldier on the roster screen: name, level and state (the soldier's widgets below get OnSetSoldier);
// pressing it opens the soldier's training screen.
class SoldierRosterListItem : MonoBehaviour
{
	SoldierData m_soldier;
	/// <summary>
	/// This score comes from the caller and is only handed back by GetOrderScore.
	/// </summary>
	int m_orderScore;

	UILabel m_nameLabel;
	UILabel m_levelLabel;
	UILabel m_stateLabel;
	eSoldierLocation m_showingState;

	public void Init(SoldierData soldier, int orderScore)
	{
		m_soldier = soldier;
		m_orderScore = orderScore;

		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LevelLabel");
		m_stateLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "StateLabel");

		GameObjectUtils.SendMessageToChildren(transform, "OnSetSoldier", m_soldier, true);
		UpdateView();
	}

	public int GetOrderScore()
	{
		return m_orderScore;
	}

	void Update()
	{
		// Labels are redrawn only when the location changes. The null check also keeps Update idle
		// until Init has run.
		if (m_soldier != null && m_soldier.GetLocation() != m_showingState)
		{
			UpdateView();
		}
	}

	void UpdateView()
	{
		m_showingState = m_soldier.GetLocation();

		if (m_nameLabel != null)
		{
			m_nameLabel.text = m_soldier.GetName();
		}
		if (m_levelLabel != null)
		{
			m_levelLabel.text = m_soldier.GetLevel().ToString();
		}
		if (m_stateLabel != null)
		{
			m_stateLabel.text = m_soldier.GetDisplayState();
		}
	}

	void OnClick()
	{
		if (m_soldier == null)
		{
			return;
		}
		FrontEndStateController.Instance().SetSelectedSoldier(m_soldier);
		FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
	}
}
