using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Button behaviour to switch which soldier is the local leader
/// </summary>
internal class ChangeSoldierWidget : MonoBehaviour
{
	private LocalPlayer m_soldier;
	private UILabel m_nameLabel;
	private int m_numSoldiers = 0;
	/// <summary>
	/// Only four health bars exist, so every per-soldier array here is sized four.
	/// </summary>
	private Health[] m_soldiersHealth = new Health[4];
	private List<LocalPlayer> m_soldierLoop = new List<LocalPlayer>(4);
	private UISlider[] m_soldiersHealthBars = new UISlider[4];

	/// <summary>
	/// Find graphical representations.
	/// </summary>
	void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		// Bars are zeroed in Awake so they start empty and fill up once Start reads the soldiers'
		// health.
		m_soldiersHealthBars[0] = GameObjectUtils.GetChildComponent<UISlider>(transform, "01HealthBar");
		m_soldiersHealthBars[1] = GameObjectUtils.GetChildComponent<UISlider>(transform, "02HealthBar");
		m_soldiersHealthBars[2] = GameObjectUtils.GetChildComponent<UISlider>(transform, "03HealthBar");
		m_soldiersHealthBars[3] = GameObjectUtils.GetChildComponent<UISlider>(transform, "04HealthBar");
		foreach (UISlider bar in m_soldiersHealthBars)
		{
			bar.sliderValue = 0;
		}
	}

	void Start()
	{
		m_numSoldiers = LocalSoldierController.Instance().GetNumSoldiers();

		for (int i = 0; i < m_numSoldiers; ++i)
		{
			m_soldierLoop.Add(LocalSoldierController.Instance().GetSoldier(i));

			// Soldiers beyond the fourth get no bar.
			if (i < m_soldiersHealthBars.Length)
			{
				m_soldiersHealthBars[i].sliderValue = LocalSoldierController.Instance().
					GetSoldierHealth(i).GetHealth();
					
			}
		}
	}
	
	private void Update()
	{
		// The health order is rebuilt only when the local leader instance changes, not every
		// frame.
		if (m_soldier != LocalPlayer.Instance())
		{
			m_soldier = LocalPlayer.Instance();

			// Detect current leader index.
			int currIndex = GetCurrentLeaderIndex();

			// Order the soldiers' health starting from the current leader
			int index = 0;
			// The leader comes first, then the list wraps around. With three soldiers and the
			// leader at 1, the order is 1, 2, 0 and slot 3 is null.
			for (int i = currIndex; i < m_soldierLoop.Count; ++i)
			{
				m_soldiersHealth[index] = m_soldierLoop[i].GetComponent<Health>();
				index++;
			}
			for (int i = 0; i < currIndex; ++i)
			{
				m_soldiersHealth[index] = m_soldierLoop[i].GetComponent<Health>();
				index++;
			}
			// Slots left over after pruning are cleared, so their bars drain to zero.
			for (; index < m_soldiersHealth.Length; ++index)
			{
				m_soldiersHealth[index] = null;
			}

			UpdateView();
		}

		// Animate health bars towards their correct positions
		for (int i = 0; i < m_numSoldiers; ++i)
		{
			float targetHealth = m_soldiersHealth[i] != null ? m_soldiersHealth[i].GetHealth() : 0;
			// A bar moves at most one unit per second towards its target.
			m_soldiersHealthBars[i].sliderValue = Mathf.MoveTowards(m_soldiersHealthBars[i].sliderValue, targetHealth, Time.deltaTime);
		}
	}

	// Update the view with the current soldier data
	private void UpdateView()
	{
		m_nameLabel.text = m_soldier.GetSoldierData().GetName();		
	}

	// Switch to the next soldier
	private void OnChangeSoldierClicked()
	{
		// First, prune all non-active soldiers from the loop
		for (int i = m_soldierLoop.Count - 1; i >= 0; --i)
		{
			// Walking from the end means RemoveAt never shifts entries that are still to be
			// checked.
			if (!m_soldierLoop[i].gameObject.active)
			{
				m_soldierLoop.RemoveAt(i);
			}
		}

		// Don't do anything if 0 active soldiers
		if (m_soldierLoop.Count == 0)
		{
			return;
		}

		int currIndex = GetCurrentLeaderIndex();
		currIndex++;
		// This wraps around to the first soldier: with three soldiers and the leader at 2, the
		// next leader is 0.
		if (currIndex >= m_soldierLoop.Count)
		{
			currIndex = 0;
		}

		// Loop around the soldiers to set the next soldier
		LocalSoldierController.Instance().SetLeader(m_soldierLoop[currIndex].GetSoldierIndex());
	}

	/// <summary>
	/// Helper to find the current leader in the available soldier list.
	/// </summary>
	private int GetCurrentLeaderIndex()
	{
		for (int i = 0; i < m_soldierLoop.Count; ++i)
		{
			if (m_soldierLoop[i] == m_soldier)
			{
				return i;
			}
		}

		// If the leader is not in the list, index 0 is used, so the next click selects the second
		// soldier.
		return 0;
	}
}
