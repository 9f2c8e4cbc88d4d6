/*
 * Two sets of data take separate paths. The designer tweaks (m_products, the starter pack product
 * and the offer wall fields) go through OnSaveTweaks and OnLoadTweaks under an InAppPurchaseParams
 * path. The player's used offers go through OnSaveProfile and OnLoadProfile, and OnResetProfile
 * clears them. Each per-product getter looks the product up in m_products through GetParams and
 * returns zero, false or an empty string when no entry matches. Only GetExtraPercentageFree, and
 * GetExtraFree through it, lets the used offers change a value; ItemPurchased and
 * DisableStarterPack add to them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Tweakable parameters of the in-app purchases: what each product gives and costs in gold, its display order and stickers,
// and the offer wall settings. A product's extra-percentage special offer lasts until the player buys that product
// (the starter pack's offer also ends when DisableStarterPack is called); which offers are used up is saved in the profile.
public class InAppPurchaseParams : MonoBehaviour
{
	/// <summary>
	/// Lets Unity serialise the nested class, so the m_products entries can be edited in the
	/// inspector.
	/// </summary>
	[Serializable]
	public class ProductParams
	{
		/// <summary>
		/// An entry still holding this default matches only a lookup for NUM_PRODUCTS itself.
		/// </summary>
		public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;
		public int m_goldCost = 0;
		public int m_creditsInPack = 0;
		/// <summary>
		/// GetExtraFree multiplies by this directly, so it acts as a fraction: 0.25 on a pack of
		/// 1000 adds 250.
		/// </summary>
		public float m_extraPercentageFree = 0.0f;
		public float m_expiryInDays = 0.0f;
		public int m_expiryInMissions = 0;
		public float m_boostAmount = 0.0f;
		public int m_numHealthPacks = 0;
		public int m_soldierLevel = 0;
		public string m_soldierPrimaryWeapon = string.Empty;
		public string m_soldierSecondaryWeapon = string.Empty;
		public int m_sortScore = 0;
		public bool m_mostPopular = false;

		/// <summary>
		/// Every key written here is read back by ReadFromProfile under the same name, so a field
		/// added to one needs the same line in the other.
		/// </summary>
		public void WriteToProfile(string varName, SaveProfileUtil profile)
		{
			// Pairs with the PopPath at the end, so the next product's keys start from the same
			// path.
			profile.PushPath(varName);
			profile.SerialiseValue<Purchases.eProduct>("m_productID", ref m_productID);
			profile.SerialiseValue<int>("m_goldCost", ref m_goldCost);
			profile.SerialiseValue<int>("m_creditsInPack", ref m_creditsInPack);
			profile.SerialiseValue<float>("m_extraPercentageFree", ref m_extraPercentageFree);
			profile.SerialiseValue<float>("m_expiryInDays", ref m_expiryInDays);
			profile.SerialiseValue<int>("m_expiryInMissions", ref m_expiryInMissions);
			profile.SerialiseValue<float>("m_boostAmount", ref m_boostAmount);
			profile.SerialiseValue<int>("m_numHealthPacks", ref m_numHealthPacks);
			profile.SerialiseValue<int>("m_soldierLevel", ref m_soldierLevel);
			profile.SerialiseValue<string>("m_soldierPrimaryWeapon", ref m_soldierPrimaryWeapon);
			profile.SerialiseValue<string>("m_soldierSecondaryWeapon", ref m_soldierSecondaryWeapon);
			profile.SerialiseValue<int>("m_sortScore", ref m_sortScore);
			profile.SerialiseValue<bool>("m_mostPopular", ref m_mostPopular);
			profile.PopPath();
		}

		public void ReadFromProfile(string varName, LoadProfileUtil profile)
		{
			profile.PushPath(varName);
			profile.SerialiseValue<Purchases.eProduct>("m_productID", ref m_productID);
			profile.SerialiseValue<int>("m_goldCost", ref m_goldCost);
			profile.SerialiseValue<int>("m_creditsInPack", ref m_creditsInPack);
			profile.SerialiseValue<float>("m_extraPercentageFree", ref m_extraPercentageFree);
			profile.SerialiseValue<float>("m_expiryInDays", ref m_expiryInDays);
			profile.SerialiseValue<int>("m_expiryInMissions", ref m_expiryInMissions);
			profile.SerialiseValue<float>("m_boostAmount", ref m_boostAmount);
			profile.SerialiseValue<int>("m_numHealthPacks", ref m_numHealthPacks);
			profile.SerialiseValue<int>("m_soldierLevel", ref m_soldierLevel);
			profile.SerialiseValue<string>("m_soldierPrimaryWeapon", ref m_soldierPrimaryWeapon);
			profile.SerialiseValue<string>("m_soldierSecondaryWeapon", ref m_soldierSecondaryWeapon);
			profile.SerialiseValue<int>("m_sortScore", ref m_sortScore);
			profile.SerialiseValue<bool>("m_mostPopular", ref m_mostPopular);
			profile.PopPath();
		}
	}

	/// <summary>
	/// Starts empty rather than null, so the save loop and GetParams run safely with no products.
	/// </summary>
	public ProductParams[] m_products = new ProductParams[0];

	public Purchases.eProduct m_starterPackProduct = Purchases.eProduct.OFFER_PACK_1;
	public bool m_allowPiratePurchases = false;

	public bool m_enableOfferWall = true;
	public bool m_enableOfferWallMoreButton = true;
	public bool m_enableOfferWallPrices = true;
	public int m_offerWallReward = 1;
	public int m_offerWallStartPage = 1;

	// Products whose special offer the player has used up.
	private List<Purchases.eProduct> m_usedOffers = new List<Purchases.eProduct>();

	/// <summary>
	/// Set by Awake, so it is null until one wakes and then holds the last one to wake.
	/// </summary>
	private static InAppPurchaseParams g_instance = null;

	public static InAppPurchaseParams Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("InAppPurchaseParams");
		// The count is written first so that OnLoadTweaks knows how many Product entries to read
		// and can size the array.
		profile.AddInt("m_products.Length", m_products.Length);
		for (int i = 0; i < m_products.Length; i++)
		{
			m_products[i].WriteToProfile("Product" + i, profile);
		}
		profile.SerialiseValue<Purchases.eProduct>("m_starterPackProduct", ref m_starterPackProduct);
		profile.SerialiseValue<bool>("m_allowPiratePurchases", ref m_allowPiratePurchases);
		profile.SerialiseValue<bool>("m_enableOfferWall", ref m_enableOfferWall);
		profile.SerialiseValue<bool>("m_enableOfferWallMoreButton", ref m_enableOfferWallMoreButton);
		profile.SerialiseValue<bool>("m_enableOfferWallPrices", ref m_enableOfferWallPrices);
		profile.SerialiseValue<int>("m_offerWallReward", ref m_offerWallReward);
		profile.SerialiseValue<int>("m_offerWallStartPage", ref m_offerWallStartPage);
		profile.PopPath();
	}

	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("InAppPurchaseParams");
		// If no count was saved, the current length is used, so the inspector's entries are read
		// over in place.
		int numProducts = profile.GetInt("m_products.Length", m_products.Length);
		if (numProducts != m_products.Length)
		{
			// Array.Resize keeps the existing entries up to the new length and fills any new slots
			// with null, which the check below replaces. For example, 3 inspector entries and a
			// saved count of 5 give two fresh entries; a smaller count drops the tail.
			Array.Resize(ref m_products, numProducts);
		}
		for (int i = 0; i < numProducts; i++)
		{
			if (m_products[i] == null)
			{
				m_products[i] = new ProductParams();
			}
			m_products[i].ReadFromProfile("Product" + i, profile);
		}
		profile.SerialiseValue<Purchases.eProduct>("m_starterPackProduct", ref m_starterPackProduct);
		profile.SerialiseValue<bool>("m_allowPiratePurchases", ref m_allowPiratePurchases);
		profile.SerialiseValue<bool>("m_enableOfferWall", ref m_enableOfferWall);
		profile.SerialiseValue<bool>("m_enableOfferWallMoreButton", ref m_enableOfferWallMoreButton);
		profile.SerialiseValue<bool>("m_enableOfferWallPrices", ref m_enableOfferWallPrices);
		profile.SerialiseValue<int>("m_offerWallReward", ref m_offerWallReward);
		profile.SerialiseValue<int>("m_offerWallStartPage", ref m_offerWallStartPage);
		profile.PopPath();
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.AddInt("m_usedOffers.Count", m_usedOffers.Count);
		for (int i = 0; i < m_usedOffers.Count; i++)
		{
			Purchases.eProduct product = m_usedOffers[i];
			// Copied to a local because SerialiseValue takes a ref, and a list element can't be
			// passed by ref.
			profile.SerialiseValue<Purchases.eProduct>("UsedOffer" + i, ref product);
		}
	}

	private void OnLoadProfile(LoadProfileUtil profile)
	{
		// Cleared first, so a load replaces the list rather than adding to it.
		m_usedOffers.Clear();
		// A profile without the count loads as no offers used.
		int count = profile.GetInt("m_usedOffers.Count", 0);
		for (int i = 0; i < count; i++)
		{
			// A missing key leaves the entry at NUM_PRODUCTS.
			Purchases.eProduct product = Purchases.eProduct.NUM_PRODUCTS;
			profile.SerialiseValue<Purchases.eProduct>("UsedOffer" + i, ref product);
			m_usedOffers.Add(product);
		}
	}

	private void OnResetProfile()
	{
		m_usedOffers.Clear();
	}

	private ProductParams GetParams(Purchases.eProduct product)
	{
		// The first matching entry wins, so a later duplicate for the same product is never read.
		// Null entries are skipped.
		foreach (ProductParams productParams in m_products)
		{
			if (productParams != null && productParams.m_productID == product)
			{
				return productParams;
			}
		}
		return null;
	}

	public bool AllowPiratePurchases()
	{
		return m_allowPiratePurchases;
	}

	public int GetGoldCost(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_goldCost : 0;
	}

	public int GetCreditsInPack(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_creditsInPack : 0;
	}

	public float GetExtraPercentageFree(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		// Once the product is in the used offers, this is 0, whatever the tweak says.
		return (p != null && !m_usedOffers.Contains(product)) ? p.m_extraPercentageFree : 0.0f;
	}

	// The extra amount the product's special offer adds to a pack of the given size.
	public int GetExtraFree(Purchases.eProduct product, int amount)
	{
		// Rounds down: 999 at 0.25 is 249.75, which gives 249.
		return Mathf.FloorToInt(amount * GetExtraPercentageFree(product));
	}

	public float GetExpiryInDays(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_expiryInDays : 0.0f;
	}

	public int GetExpiryInMissions(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_expiryInMissions : 0;
	}

	public float GetBoostAmount(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_boostAmount : 0.0f;
	}

	public int GetNumHealthPacks(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_numHealthPacks : 0;
	}

	public int GetSoldierLevel(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_soldierLevel : 0;
	}

	public string GetSoldierPrimaryWeapon(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_soldierPrimaryWeapon : string.Empty;
	}

	public string GetSoldierSecondaryWeapon(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_soldierSecondaryWeapon : string.Empty;
	}

	public int GetSortScore(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null ? p.m_sortScore : 0;
	}

	public bool IsMostPopular(Purchases.eProduct product)
	{
		ProductParams p = GetParams(product);
		return p != null && p.m_mostPopular;
	}

	// The player bought the product: its special offer is used up.
	public void ItemPurchased(Purchases.eProduct product)
	{
		// Keeps each product at most once, so buying it again doesn't grow the saved list.
		if (!m_usedOffers.Contains(product))
		{
			m_usedOffers.Add(product);
		}
	}

	// A returning player gets no starter pack offer.
	public void DisableStarterPack()
	{
		// The same as buying the starter pack product: its extra percentage reads 0 from now on
		// and is saved with the profile.
		ItemPurchased(m_starterPackProduct);
	}
}
