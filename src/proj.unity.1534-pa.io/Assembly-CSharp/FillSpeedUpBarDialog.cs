/*
 * Offers to fill the acceleration bar for the configured zomberry cost; the cost label is set once
 * in Awake, and either button closes the dialog, filling the bar only if the spend succeeds.
 */
using UnityEngine;

class FillSpeedUpBarDialog : MonoBehaviour 
{
	private UILabel m_zomberriesLabel;

	void Awake () 
	{
		m_zomberriesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "ZomberriesLabel");	
		m_zomberriesLabel.text = "" + CalbemexParams.Instance().m_fillAccelerationBarCost;	
	}

	public void Init()
	{
	}

	void OnYesClicked()
	{
		if (GameCurrencyController.Instance().SpendZomberries(CalbemexParams.Instance().m_fillAccelerationBarCost, "Fill Acceleration Bar"))
		{
			TimeData.Instance().FillAccelerationBar();
		}
		gameObject.SetActiveRecursively(false);	
	}

	void OnNoClicked()
	{
		gameObject.SetActiveRecursively(false);	
	}
}
