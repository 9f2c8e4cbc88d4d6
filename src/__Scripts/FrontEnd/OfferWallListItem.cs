/*
 * Fills one offer-wall row. Awake finds the title, reward, cost, description, icon and
 * cost-background children by name, and Init writes one offer's data into them. AcceptOffer opens
 * the URL stored by Init.
 */
using UnityEngine;

class OfferWallListItem : MonoBehaviour
{
	private UILabel  	m_titleLabel;
	private UILabel 	m_earnLabel;
	private UILabel 	m_costLabel;
	private UILabel 	m_descriptionLabel;
	
	private UISprite	m_costLabelBackground;
	
	private MeshRenderer m_offerIcon;
	
	private string		m_offerURL = string.Empty;
	
	private void Awake()
	{
		m_titleLabel 			= GameObjectUtils.GetChildComponent<UILabel>( transform, "TitleLabel" );
		m_earnLabel 			= GameObjectUtils.GetChildComponent<UILabel>( transform, "EarnLabel" );
		m_costLabel 			= GameObjectUtils.GetChildComponent<UILabel>( transform, "CostLabel" );
		m_descriptionLabel 		= GameObjectUtils.GetChildComponent<UILabel>( transform, "Description" );
		m_offerIcon 			= GameObjectUtils.GetChildComponent<MeshRenderer>( transform, "GameImage" );
		m_costLabelBackground	= GameObjectUtils.GetChildComponent<UISprite>( transform, "SmallBackground" );
	}
	
	public void Init( string offer_name, string publisher, string url, string description, int price, int payout, Texture offer_icon )
	{		
		m_titleLabel.text = offer_name;
		m_offerURL = url;
		
		// Price only chooses between the free and paid labels; the amount itself is not displayed.
		if( price == 0 )
		{
			m_costLabel.text = Localization.instance.Get( "TEXT_OfferWall_Free" );
		}
		else
		{
			m_costLabel.text = Localization.instance.Get( "TEXT_OfferWall_Paid" );
		}
		
		// The cost label and its background are shown or hidden together by the global offer-wall
		// price setting.
		m_costLabel.gameObject.SetActiveRecursively( InAppPurchaseParams.Instance().m_enableOfferWallPrices );
		m_costLabelBackground.gameObject.SetActiveRecursively( InAppPurchaseParams.Instance().m_enableOfferWallPrices );
		
		// The payout is wrapped in bracketed colour markup and placed into the {0} slot of the
		// localised reward string. For example, a payout of 50 shows that string with a
		// highlighted 50.
		string highlight_gold 			= string.Format( "[ff9c00]{0}[-]", payout );
		m_earnLabel.text 				= string.Format( Localization.instance.Get( "TEXT_OfferWall_GoldReward" ), highlight_gold );;
		
		m_descriptionLabel.text			= description;
		m_offerIcon.material.mainTexture= offer_icon;
	}
	
	private void AcceptOffer()
	{
		Application.OpenURL( m_offerURL );
	}
}
