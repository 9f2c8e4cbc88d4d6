using UnityEngine;

/// <summary>
/// Handles the HealthPack menu item visibilyt, and interactions.
/// </summary>
internal class HealthPackWidget : MonoBehaviour
{
	private UILabel m_primaryObjectiveLabel; // Number of HealthPacks carried by the user
	private GameObject m_activeState; // Gameobject that row should display in the normal, active state
	private GameObject m_inactiveState; // Gameobject that row should display in the greyed-out, inactive state
	private GameObject m_goldButton; // Gameobject that holds the gold buttons

	/// <summary>
	/// Finds the relevant components for the row.
	/// </summary>
	private void Awake()
	{
		m_primaryObjectiveLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NumLabel");
		m_activeState = GameObjectUtils.FindChildGameObject(transform, "FirstAid_Available");
		m_inactiveState = GameObjectUtils.FindChildGameObject(transform, "FirstAid_Inactive");

		m_goldButton = GameObjectUtils.FindChildGameObject(transform, "GoldButton");

		// Cost
		UILabel label = m_goldButton.GetComponentInChildren<UILabel>();
		label.text = "" + InAppPurchaseParams.Instance().GetGoldCost(Purchases.eProduct.HEALTH_PACK_1);
	}

	/// <summary>
	/// Called on Creation. Forces an update of the text.
	/// </summary>
	private void OnEnable()
	{
		UpdateView();
	}

	/// <summary>
	/// Ensures that the row is showing the correct State based upon whether the soldiers and
	/// number of healthpacks.
	/// </summary>
	private void Update()
	{
		if (LocalSoldierController.Instance() == null)
		{
			return;
		}
		bool noHealthPacks = (PlayerData15.Instance().GetNumHealthPacks() <= 0);
		bool shouldBeActive = !noHealthPacks && LocalSoldierController.Instance().CanApplyHealthPack();

		// Toggle active state
		if (m_activeState.active != shouldBeActive)
		{
			m_activeState.SetActiveRecursively(shouldBeActive);
		}

		// Toggle inactive state
		if (m_inactiveState.active == shouldBeActive)
		{
			m_inactiveState.SetActiveRecursively(!shouldBeActive);
		}

		// Set state of Buy buttons
		if (m_goldButton.active != noHealthPacks)
		{
			m_goldButton.SetActiveRecursively(noHealthPacks);
		}
	}

	/// <summary>
	/// Forces a view update with the correct number of health packs.
	/// </summary>
	private void UpdateView()
	{
		m_primaryObjectiveLabel.text = "" + PlayerData15.Instance().GetNumHealthPacks();
	}

	/// <summary>
	/// Called when the Healthpack button clicked
	/// </summary>
	private void OnClick()
	{
		// If we have any packs, and we can apply them, do so.
		if (PlayerData15.Instance().GetNumHealthPacks() > 0 && LocalSoldierController.Instance().CanApplyHealthPack())
		{
			PlayerData15.Instance().SpendHealthPack();
			LocalSoldierController.Instance().ApplyHealthPack();
			UpdateView();
		}
	}

	/// <summary>
	/// When the buy button is pressed, use the in-game gold dilaog to
	/// spend zomberries for healthpacks
	/// </summary>
	private void OnGoldClicked()
	{
		int cost = InAppPurchaseParams.Instance().GetGoldCost(Purchases.eProduct.HEALTH_PACK_1);	
		if (InGameGoldIAPDialog.Instance().SpendZomberries(cost, "InGame Health Packs"))
		{	
			int numPacks = InAppPurchaseParams.Instance().GetNumHealthPacks(Purchases.eProduct.HEALTH_PACK_1);
			PlayerData15.Instance().AddHealthPacks(numPacks);
			UpdateView();
		}
	}
}
