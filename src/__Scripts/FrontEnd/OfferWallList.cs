/*
 * Shows a paged list of offers: GetOffers picks the start page and calls Refresh, which clears the
 * grid, shows a loading message and asks the R2Offerwall component for that page with AddNewOffer
 * and NoOffers as callbacks. Each offer starts a DownloadIcon coroutine, and m_downloadBaton lets
 * only one icon download run at a time.
 */
using UnityEngine;
using System.Collections;

class OfferWallList : MonoBehaviour
{
	public GameObject   m_offerWallItem;
	public GameObject   m_moreOffersButton;
	public GameObject   m_supportButton;
	public UILabel      m_offerwallMessage;

	private SRUIGrid 	m_grid;

    private R2Offerwall m_offerwall;

    /// <summary>
    /// True while one DownloadIcon coroutine is fetching; the others wait a frame at a time until
    /// it clears.
    /// </summary>
    private bool        m_downloadBaton = false;

	private int         m_offerPage = 1;

	private void Awake ()
	{
		m_grid = gameObject.GetComponent<SRUIGrid>();
		m_offerwall = gameObject.AddComponent<R2Offerwall>();

        enabled = false;
    }
	
	public void GetOffers()
	{
		m_moreOffersButton.SetActiveRecursively( InAppPurchaseParams.Instance().m_enableOfferWallMoreButton );
		m_offerPage = InAppPurchaseParams.Instance().m_offerWallStartPage;
		Refresh();
	}
	
	private void GetMoreOffers()
	{
		if( InAppPurchaseParams.Instance().m_enableOfferWallMoreButton == true )
		{
			// Page 1 becomes 2, and any other page becomes 1.
			m_offerPage = ( m_offerPage == 1 ) ? 2 : 1;
			Refresh();
		}
	}
	
    private void Refresh()
    {
        // Stopping the coroutines drops pending downloads from the old page; a stopped coroutine
        // may still hold the baton and would never release it, so it is cleared here.
        StopAllCoroutines();
        m_downloadBaton = false;
        
		m_offerwallMessage.gameObject.active = true;
		m_offerwallMessage.text = Localization.instance.Get( "TEXT_Loading_Loading" );
		
		m_grid.DestroyItems();
        m_offerwall.GetOffers( m_offerPage, AddNewOffer, NoOffers );
		
		m_supportButton.SetActiveRecursively( m_offerPage == 2 );
    }

    void NoOffers( )
    {
		m_offerwallMessage.gameObject.active = true;
		m_offerwallMessage.text = Localization.instance.Get( "TEST_OfferWall_NoOffers" );
    }

    void AddNewOffer( string offer_name, string publisher, string url, string icon_url, string description, int price, int payout)
    {
        StartCoroutine( DownloadIcon( offer_name, publisher, url, icon_url, description, price, payout ) );
    }

	private void GetSupport()
	{
		string url = "http://api.sponsorpay.com/support?appid=YOUR_APP_ID" + "&feed=on" + "&uid=" + SystemInfo.deviceUniqueIdentifier;
		Application.OpenURL( url );
	}

    IEnumerator DownloadIcon( string offer_name, string publisher, string url, string icon_url, string description, int price, int payout)
    {
        while( m_downloadBaton == true )
        {
            yield return 0;
        }

        m_downloadBaton = true;

        WWW www = new WWW( icon_url );
        while( www.isDone == false )
        {
            yield return 0;
        }

        // Released before the error check, so a failed download does not block the queued ones.
        m_downloadBaton = false;

        if( www.error != null)
        {
            Debug.Log ("Error downloading offer icon: " + www.error );
        }
        else
        {
			m_offerwallMessage.gameObject.active = false;
			
			if( m_offerPage == 1 )
			{
				// Items on page 1 show no description.
				description = string.Empty;
			}
			
			GameObject offerItemGO = Instantiate( m_offerWallItem, transform.position, transform.rotation ) as GameObject;
			
			m_grid.AddItem( offerItemGO.transform );
			
			OfferWallListItem item = offerItemGO.GetComponent<OfferWallListItem>();
			item.Init( offer_name, publisher, url, description, price, payout, www.texture );
			
			// Asks the grid to lay out its items again now that one has been added.
			m_grid.repositionNow = true;
        }
    }
}
