/*
 * Fetches offers through an R2Offerwall component and shows their icons in inactive slot objects.
 * Refresh stops pending icon downloads, hides every slot and requests offers. Each offer passed to
 * AddNewOffer is stored and its icon downloaded by a coroutine. Each finished download takes the
 * first inactive slot and gives it a new unlit material showing that icon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OfferManager : MonoBehaviour
{
	private class Offer
	{
		public string name 			= string.Empty;
		public string publisher		= string.Empty;
		public string url 			= string.Empty;
		public string icon_url	 	= string.Empty;
		public string description	= string.Empty;
		public int price;
		
		public Texture icon;
	}
	
	private List<Offer> m_offers = new List<Offer>( 8 );
	
	private R2Offerwall m_offerwall;
	
	public GameObject[] m_offerSlots;
	
	public void Refresh()
	{
        StopAllCoroutines();

        foreach( GameObject slot in m_offerSlots )
        {
            slot.SetActiveRecursively(false);
        }

        m_offerwall = gameObject.AddComponent<R2Offerwall>();
		m_offerwall.GetOffers( 1, AddNewOffer, NoOffers );
	}
	
	private void NoOffers()
	{
		Debug.Log( "There are no offers available" );
	}
	
	private void AddNewOffer( string offer_name, string publisher, string url, string icon_url, string description, int price, int payout )
	{
		Offer new_offer = new Offer();
		new_offer.name = offer_name;
		new_offer.publisher = publisher;
		new_offer.url = url;
		new_offer.icon_url = icon_url;
		new_offer.description = description;
		new_offer.price = price;
		
		m_offers.Add( new_offer );
		
		StartCoroutine( DownloadIcon( new_offer ) );
	}

	private IEnumerator DownloadIcon( Offer offer )
	{
		WWW www = new WWW( offer.icon_url );
		// Polls once per frame until the request completes. On error the offer stays in m_offers
		// but gets no slot.
		while( www.isDone == false )
		{
			yield return 0;
		}
		
		if( www.error != null )
		{
			Debug.Log( "Error downloading offer icon: " + www.error );
		}
		else
		{
			offer.icon = www.texture;
			AddOfferToPanel( offer );
		}		
	}
	
	/// <summary>
	/// Slots fill in the order downloads finish, not the order offers arrive. When every slot is
	/// active, the offer is not shown.
	/// </summary>
	private void AddOfferToPanel( Offer offer )
	{
		foreach( GameObject panel in m_offerSlots )
		{
			if( panel.active == false )
			{
				panel.SetActiveRecursively(true);
				
				Material offer_material = new Material( Shader.Find( "Unlit/Texture" ) );
				offer_material.mainTexture = offer.icon;
				
				MeshRenderer panel_mesh = panel.GetComponent<MeshRenderer>();
				panel_mesh.material = offer_material;
				return;
			}
		}
	}
	
	private void AcceptOffer( Offer offer )
	{
		Application.OpenURL( offer.url );
	}
}
