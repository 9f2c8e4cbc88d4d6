/*
 * Asks whether to spend zomberries refilling the selected helicopter's fuel; Init stores the
 * callback and location, and a yes click spends the configured cost, fills the fuel and reports
 * the location back through the callback.
 */
using UnityEngine;

class FillHelicopterFuelDialog : MonoBehaviour 
{
	public delegate void HelicopterRefueledCallback( GlobeLocationData locationData );

	private UILabel m_zomberriesLabel;
	private HelicopterRefueledCallback m_callback;
	private GlobeLocationData m_locationData;

	void Awake () 
	{
		m_zomberriesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "ZomberriesLabel");	
		m_zomberriesLabel.text = "" + CalbemexParams.Instance().m_fillHeloicopterFuelCost;	
	}

	public void Init( HelicopterRefueledCallback callback, GlobeLocationData locationData )
	{
		m_callback = callback;
		m_locationData = locationData;
		m_zomberriesLabel.text = "" + CalbemexParams.Instance().m_fillHeloicopterFuelCost;	
	}

	void OnYesClicked()
	{
		HelicopterData helicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
		if (helicopter != null)
		{
			// If no helicopter is selected or the spend fails, the callback is skipped but the
			// dialog still closes.
			if (GameCurrencyController.Instance().SpendZomberries(CalbemexParams.Instance().m_fillHeloicopterFuelCost, "Fill Helicopter Fuel"))
			{
				helicopter.FillFuel();
				m_callback(m_locationData);
			}
		}

		gameObject.SetActiveRecursively(false);	
	}

	void OnNoClicked()
	{
		gameObject.SetActiveRecursively(false);	
	}
}
