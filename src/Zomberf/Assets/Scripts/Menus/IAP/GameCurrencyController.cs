/*
 * Controls the in-game purchase panels: a confirmation prompt, the purchase dialog, a shared
 * background, a short success message and an offer wall, all children of this object and all
 * hidden in Awake. SpendCredits and SpendZomberries deduct currency when the player has enough;
 * otherwise they open the prompt with a message and the purchase category to show. Confirming the
 * prompt opens the purchase dialog filtered to that category. The private handlers such as
 * OnConfirmGotoIAPClicked and ShowOfferwall have no callers in this class and are reached by
 * message name.
 */
using UnityEngine;
using System.Collections;

internal class GameCurrencyController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance returns null until then, and the last instance to wake wins.
	/// </summary>
	private static GameCurrencyController	g_instance = null;

	public static GameCurrencyController	Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;

		// GetComponentInChildren without the include-inactive flag finds only active components,
		// so both dialogs must be active when Awake runs.
		m_confirmIAP = gameObject.GetComponentInChildren<ConfirmIAPDialog>();
		m_confirmIAP.gameObject.SetActiveRecursively( false );

		m_IAPDialog = gameObject.GetComponentInChildren<IAPDialog>();
		m_IAPDialog.gameObject.SetActiveRecursively( false );

		m_shared = GameObjectUtils.FindChildTransform( transform, "Shared" );
		m_shared.gameObject.SetActiveRecursively( false );

		m_successDialog = GameObjectUtils.FindChildGameObject( transform, "GoldSuccess" );
		m_successDialog.SetActiveRecursively( false );

		m_offerWall = GameObjectUtils.FindChildGameObject( transform, "OfferWall" );
		m_offerWall.SetActiveRecursively( false );
	}

	public bool IsShowing()
	{
		// Returns true if any one of the five panels is visible.
		return m_confirmIAP.gameObject.active || m_IAPDialog.gameObject.active || m_successDialog.gameObject.active || m_shared.gameObject.active || m_offerWall.gameObject.active;
	}
	
	public void CloseAll()
	{
		m_confirmIAP.gameObject.SetActiveRecursively( false );
		m_IAPDialog.gameObject.SetActiveRecursively( false );
		m_shared.gameObject.SetActiveRecursively( false );
		m_successDialog.SetActiveRecursively( false );
		m_offerWall.SetActiveRecursively( false );
	}

	/// <summary>
	/// The category chosen by the last prompt, passed to the purchase dialog when the prompt is
	/// confirmed.
	/// </summary>
	private IAPDialog.ePurchaseType		m_purchaseFilter = IAPDialog.ePurchaseType.ALL;
	
	private ConfirmIAPDialog			m_confirmIAP;
	private IAPDialog					m_IAPDialog;
	private Transform					m_shared;
	private GameObject					m_successDialog;
	private GameObject					m_offerWall;

	public void ShowOfferDialog()
	{
	}

	public void ShowConfirmCreditsPurchase()
	{
		// Uses the localized text key when the build enables localized strings, otherwise the
		// built-in English text. The other prompt methods follow the same pattern.
		if ( BuildSettings.UseLocalisedStrings() )
		{
			ShowConfirmPurchase( Localization.instance.Get( "TEXT_Purchase_More_Credits" ), IAPDialog.ePurchaseType.CREDITS );
		}
		else
		{
			ShowConfirmPurchase( "You don't have enough credits, do you want to buy some more?", IAPDialog.ePurchaseType.CREDITS );
		}
	}

	public void ShowConfirmXPBoostPurchase()
	{
		if ( BuildSettings.UseLocalisedStrings() )
		{
			ShowConfirmPurchase( Localization.instance.Get( "TEXT_Purchase_More_XP" ), IAPDialog.ePurchaseType.SPECIALS );
		}
		else
		{
			ShowConfirmPurchase( "The Soldier hasn't collected enough XP, get him into the field to earn more.\nDo you want to buy a boost to help?", IAPDialog.ePurchaseType.SPECIALS );
		}
	}

	public void ShowConfirmResearchPointPurchase()
	{
		if ( BuildSettings.UseLocalisedStrings() )
		{
			ShowConfirmPurchase( Localization.instance.Get( "TEXT_Purchase_More_ResearchPoints" ), IAPDialog.ePurchaseType.RESEARCH_POINTS );
		}
		else
		{
			ShowConfirmPurchase( "You need some more Research Points.\nWould you like to buy a pack?", IAPDialog.ePurchaseType.RESEARCH_POINTS );
		}
	}

	public void ShowConfirmAircraftPurchase()
	{
		if ( BuildSettings.UseLocalisedStrings() )
		{
			ShowConfirmPurchase( Localization.instance.Get( "TEXT_Aircraft_Available_To_Buy" ), IAPDialog.ePurchaseType.SPECIALS );
		}
		else
		{
			ShowConfirmPurchase( "This aircraft is available to buy in the Purchase screen.\nWould you like to buy it?", IAPDialog.ePurchaseType.SPECIALS );
		}
	}

	private void ShowConfirmPurchase( string message, IAPDialog.ePurchaseType purchaseType )
	{
		m_shared.gameObject.SetActiveRecursively( true );
		m_confirmIAP.gameObject.SetActiveRecursively( true );

		// The filter is stored here because it is read later, when the prompt is confirmed.
		m_purchaseFilter = purchaseType;
		m_confirmIAP.Init( message );
	}

	void ShowOfferwall()
	{
		m_offerWall.SetActiveRecursively( true );
		// The offer wall replaces the purchase dialog and its background rather than sitting over
		// them.
		m_shared.gameObject.SetActiveRecursively( false );
		m_IAPDialog.gameObject.SetActiveRecursively( false );

		OfferWallList	offerWall = m_offerWall.GetComponentInChildren<OfferWallList>();

		if ( offerWall )
		{
			offerWall.GetOffers();
		}
	}

	void CloseOfferwall()
	{
		m_offerWall.SetActiveRecursively( false );
		// Closing the offer wall returns to the purchase screen, which resets the filter to gold.
		ShowIAPScreen();
	}

	public bool	SpendCredits( int credits, string description )
	{
		int numCredits = PlayerData15.Instance().GetNumCredits();
		// Equal amounts are allowed: a cost of 100 with 100 owned spends everything and returns
		// true. A cost of 101 opens the prompt, spends nothing and returns false.
		if( credits <= numCredits )
		{
			PlayerData15.Instance().SpendCredits( credits, description );
			return true;
		}
		else
		{
			ShowConfirmCreditsPurchase();
		}
		return false;
	}

	public bool	SpendZomberries( int zombs, string itemDescription )
	{
		int numZombs = PlayerData15.Instance().GetNumZomberries();
		if( zombs <= numZombs )
		{
			PlayerData15.Instance().SpendZomberries( zombs, itemDescription );
			return true;
		}
		else
		{
			if ( BuildSettings.UseLocalisedStrings() )
			{
				ShowConfirmPurchase( Localization.instance.Get( "TEXT_Purchase_More_Gold" ), IAPDialog.ePurchaseType.ZOMBERRIES );
			}
			else
			{
				ShowConfirmPurchase( "You don't have enough Gold, do you want to buy some more?", IAPDialog.ePurchaseType.ZOMBERRIES );
			}
		}
		return false;
	}

	void OnConfirmGotoIAPClicked()
	{
		m_confirmIAP.gameObject.SetActiveRecursively( false );
		m_shared.gameObject.SetActiveRecursively( true );
		m_IAPDialog.gameObject.SetActiveRecursively( true );
		m_IAPDialog.Init( m_purchaseFilter );
	}

	void OnRejectGotoIAPClicked()
	{
		// The background is kept if the purchase dialog is already showing, because the dialog
		// still needs it.
		if ( !m_IAPDialog.active )
		{
			m_shared.gameObject.SetActiveRecursively( false );
		}
		m_confirmIAP.gameObject.SetActiveRecursively( false );
	}

	public void CloseBackground()
	{
		m_shared.gameObject.SetActiveRecursively( false );
	}

	public void ShowIAPScreen()
	{
		m_shared.gameObject.SetActiveRecursively( true );
		m_confirmIAP.gameObject.SetActiveRecursively( false );
		m_IAPDialog.gameObject.SetActiveRecursively( true );
		// This always opens on the gold category and overwrites any filter left by a prompt.
		m_purchaseFilter = IAPDialog.ePurchaseType.ZOMBERRIES;
		m_IAPDialog.Init( m_purchaseFilter );
	}

	public void ShowSuccessDialog()
	{
		StartCoroutine( ShowSuccessCoroutine() );
	}

	System.Collections.IEnumerator ShowSuccessCoroutine()
	{
		m_successDialog.SetActiveRecursively( true );

		// The success message stays up for two seconds and then hides itself.
		yield return new WaitForSeconds( 2.0f );

		m_successDialog.SetActiveRecursively( false );
	}
}
