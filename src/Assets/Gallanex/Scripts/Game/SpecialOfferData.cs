/*
 * Decides when to show a special offer and grants its contents when the player accepts. Offer
 * definitions and the current offer id are tweak data, saved and loaded under the SpecialOfferData
 * path. The player's progress, meaning the last offer id seen and whether the starter pack has
 * been handled, goes in the profile. The starter pack is offered first; after it is accepted or
 * rejected, a new offer shows once per session whenever m_offerId changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpecialOfferData : MonoBehaviour
{
	[Serializable]
	public class OfferDetails
	{
		public Purchases.eProduct	m_productID = Purchases.eProduct.OFFER_PACK_1;
		public int					m_gold = 1;
		public int					m_credits = 2;
		public int					m_rp = 1;
	}
	
	/// <summary>
	/// Both packs start with the same defaults until tweak data or the inspector sets them.
	/// </summary>
	public OfferDetails m_starterPack = new OfferDetails();
	public OfferDetails m_offerPack = new OfferDetails();
	
	public int			m_offerId;
	public int			m_missionsToShowStarterPack = 10;
	
	private int		m_lastSeenId;
	private bool 	m_givenStarterPack = false;
	/// <summary>
	/// Not saved, so it resets every session and limits each new offer to one showing per run.
	/// </summary>
	private bool	m_shownOfferThisSession = false;
	
	private static SpecialOfferData g_instance = null;
	public static SpecialOfferData Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
	}
	
	//-------------------------------------------------------------
	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("SpecialOfferData");
		
		profile.SerialiseValue<OfferDetails>("m_starterPack", ref m_starterPack);
		profile.SerialiseValue<OfferDetails>("m_offerPack", ref m_offerPack);
		profile.SerialiseValue<int>("m_offerId", ref m_offerId);
		profile.SerialiseValue<int>("m_missionsToShowStarterPack", ref m_missionsToShowStarterPack);
		
		profile.PopPath();
	}
	//-------------------------------------------------------------
	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("SpecialOfferData");
		
		profile.SerialiseValue<OfferDetails>("m_starterPack", ref m_starterPack);
		profile.SerialiseValue<OfferDetails>("m_offerPack", ref m_offerPack);
		profile.SerialiseValue<int>("m_offerId", ref m_offerId);
		profile.SerialiseValue<int>("m_missionsToShowStarterPack", ref m_missionsToShowStarterPack);
		
		profile.PopPath();
	}
	//-------------------------------------------------------------
	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue<int>("m_lastSeenId", ref m_lastSeenId);
		profile.SerialiseValue<bool>("m_givenStarterPack", ref m_givenStarterPack);
	}
	
	//-------------------------------------------------------------
	private void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue<int>("m_lastSeenId", ref m_lastSeenId);
		profile.SerialiseValue<bool>("m_givenStarterPack", ref m_givenStarterPack);
	}
	
	private void OnResetProfile()
	{
	}
	
	//------------------------------------- API
	
	public void DisableStarterPack()
	{
		m_givenStarterPack = true;
	}
	
	public bool IsOfferWaiting()
	{
		// The starter pack alone makes this true; otherwise an id of 0 or less means no offer.
		// Example: id 3, last seen 2, not yet shown this session → true.
		return (m_lastSeenId != m_offerId && m_offerId > 0 && !m_shownOfferThisSession) || !m_givenStarterPack;
	}
	
	public void OfferRejected()
	{
		// The first response is used up by the starter pack, so m_lastSeenId only advances for
		// later offers.
		if (!m_givenStarterPack)
		{
			m_givenStarterPack = true;
		}
		else
		{
			m_lastSeenId = m_offerId;
		}
		m_shownOfferThisSession = true;

		Dictionary<string, string> eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
		eventParams.Add("ID", "" + m_offerId);

		AnalyticsTracker.Instance().LogEvent("Special Offer Rejected");
	}
	
	public OfferDetails GetOfferDetails()
	{
		if (IsStarterPack())
		{
			return m_starterPack;
		}
		return m_offerPack;
	}
	
	public bool IsStarterPack()
	{
		return !m_givenStarterPack;
	}
	
	public void OfferAccepted()
	{
		OfferDetails details = GetOfferDetails();
		// Each part is granted only if it is positive, tagged with the pack's product ID, and the
		// pack is chosen before the flags below change it.
		if (details.m_gold > 0)
		{
			PlayerData15.Instance().AwardIAPZomberries(details.m_gold, details.m_productID);
		}
		if (details.m_credits > 0)
		{
			PlayerData15.Instance().AwardIAPCredits(details.m_credits, details.m_productID);
		}
		if (details.m_rp > 0)
		{
			PlayerData15.Instance().AwardIAPResearchPoints(details.m_rp, details.m_productID);
		}
		
		m_shownOfferThisSession = true;
		if (!m_givenStarterPack)
		{
			m_givenStarterPack = true;
		}
		else
		{
			m_lastSeenId = m_offerId;
		}
		
		Dictionary<string, string> eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
		eventParams.Add("ID", "" + m_offerId);

		AnalyticsTracker.Instance().LogEvent("Special Offer Accepted");
	}
}
