/*
 * Shows the in-app purchase shop as a grid of offers filtered by purchase type. Awake collects the
 * purchase widgets under the parent and hides them so they serve as templates. Setup clones the
 * templates that match the filter into the grid, ordered by sort score, and selects the matching
 * tab. Init runs Setup at once when the dialog is active; otherwise it stores the type so OnEnable
 * can apply it. Init logs an analytics event in either case.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPDialog : MonoBehaviour
{
	public enum ePurchaseType
	{
		CREDITS,
		ZOMBERRIES,
		RESEARCH_POINTS,
		SPECIALS,
		ALL,
		NUM_TYPES
	};

	public UITab m_goldTab;
	public UITab m_creditsTab;
	public UITab m_researchPointsTab;
	public UITab m_specialsTab;
	
	private GameObject m_offerWallButton;
	private IAPPurchaseWidget[] m_purchases;
	private SRUIGrid m_grid;
	private UITabGroup m_tabGroup;
	/// <summary>
	/// ALL also means "nothing pending": OnEnable only calls Setup for other values, so an ALL
	/// request made while the dialog is inactive is not replayed.
	/// </summary>
	private ePurchaseType m_filter = ePurchaseType.ALL;
	private ePurchaseType m_pendingPurchaseType = ePurchaseType.ALL;
	
	/// <summary>
	/// Indexed by the ePurchaseType value passed to Init, so the order must follow the enum; for
	/// example CREDITS (0) logs "IAP Credits Tab".
	/// </summary>
	private string[] OPEN_DIALOG_EVENT_NAMES =
	{
		"IAP Credits Tab",
		"IAP Gold Tab",
		"IAP Boost Tab",
		"IAP Special Tab",
		"IAP All Tab"
	};

	/// <summary>
	/// Orders grid items by ascending GetSortScore, so a lower score is shown earlier; equal scores
	/// return 0.
	/// </summary>
	public static int SortPurchases(Transform a, Transform b)
	{
		IAPPurchaseWidget purchaseWidgetA = a.GetComponent<IAPPurchaseWidget>();
		IAPPurchaseWidget purchaseWidgetB = b.GetComponent<IAPPurchaseWidget>();
		
		if (purchaseWidgetA.GetSortScore() < purchaseWidgetB.GetSortScore())
		{
			return -1;
		}
		else if (purchaseWidgetA.GetSortScore() > purchaseWidgetB.GetSortScore())
		{
			return 1;
		}
		return 0;		
	}

	private void Awake()
	{
		m_grid = gameObject.GetComponentsInChildren<SRUIGrid>(true)[0];
		m_grid.SetSortFunction(SortPurchases);

		// Templates come from the parent's children, inactive ones included, and are hidden here;
		// Setup shows clones of them, never the templates themselves.
		m_purchases = transform.parent.gameObject.GetComponentsInChildren<IAPPurchaseWidget>(true);
		foreach (IAPPurchaseWidget p in m_purchases)
		{
			p.gameObject.SetActiveRecursively(false);
		}
		
		m_tabGroup = gameObject.GetComponentInChildren<UITabGroup>();

		m_offerWallButton = GameObjectUtils.FindChildGameObject(this.transform,"EarnButton");
	}
	
	private void OnEnable()
	{
		if (m_pendingPurchaseType != ePurchaseType.ALL)
		{
			Setup(m_pendingPurchaseType);
		}
		
		if (InAppPurchaseParams.Instance().m_enableOfferWall)
		{
			m_offerWallButton.SetActiveRecursively(true);
		}
		else
		{
			m_offerWallButton.SetActiveRecursively(false);
		}
	}
	
	public void Init(ePurchaseType purchaseType)
	{
		if (enabled && gameObject.active)
		{
			Setup(purchaseType);
		}	
		else
		{
			m_pendingPurchaseType = purchaseType;
		}

		// This event is logged on every Init, whether the grid was rebuilt now or deferred to
		// OnEnable.
		Dictionary<string, string> parameters = AnalyticsTracker.Instance ().GetParamsDictionary ();
		parameters.Add ("CurrentStage", GameStateDataController.Instance ().GetCurrentStageIndex ().ToString ());
		parameters.Add ("TimeInMinutes", "" + TimeData.Instance ().GetTotalMinutesPlayed ());
		AnalyticsTracker.Instance ().LogEvent (OPEN_DIALOG_EVENT_NAMES [(int)purchaseType], parameters);
	}
	
	private void Setup(ePurchaseType purchaseType)
	{
		// Fills in the cached grid, templates and tab group if Awake has not run yet.
		if (m_grid == null)
		{
			Awake();
		}
		
		m_filter = purchaseType;
		// Removes the clones from an earlier Setup so that switching filters doesn't stack items.
		m_grid.DestroyItems();

		foreach (IAPPurchaseWidget p in m_purchases)
		{
			if (p.GetPurchaseType() == m_filter || m_filter == ePurchaseType.ALL)
			{
				// Clones the template. The OnInit broadcast that fills its labels runs only when
				// the clone comes out active.
				GameObject go = Instantiate(p.gameObject) as GameObject;
				if (go.active)
					go.BroadcastMessage("OnInit");
				m_grid.AddItem(go.transform);
			}
		}

		m_grid.Refresh(true);

		switch(purchaseType)
		{
			case ePurchaseType.ZOMBERRIES:
				m_tabGroup.SelectTab(m_goldTab);
				break;
			case ePurchaseType.CREDITS:
				m_tabGroup.SelectTab(m_creditsTab);
				break;
			case ePurchaseType.RESEARCH_POINTS:
				m_tabGroup.SelectTab(m_researchPointsTab);
				break;
			case ePurchaseType.SPECIALS:
				m_tabGroup.SelectTab(m_specialsTab);
				break;
			// ALL selects no tab.
			default:
				break;
		}

		m_pendingPurchaseType = ePurchaseType.ALL;
	}
	
	private void OnCancelClicked()
	{
		gameObject.SetActiveRecursively(false);
		GameCurrencyController.Instance().CloseBackground();
	}

	private void SetFilterCredits() 
	{
		Init(ePurchaseType.CREDITS);
	}

	private void SetFilterZomberries() 
	{
		Init(ePurchaseType.ZOMBERRIES);
	}

	private void SetFilterResearchPoints() 
	{
		Init(ePurchaseType.RESEARCH_POINTS);
	}

	private void SetFilterSpecials() 
	{
		Init(ePurchaseType.SPECIALS);
	}

	private void SetFilterAll() 
	{
		Init(ePurchaseType.ALL);
	}
}
