/*
 * Shared part of each shop entry. It fills the price, title and sticker labels and supplies the
 * purchase type and sort score that IAPDialog uses to filter and order clones. It also starts a
 * purchase. A product with a gold cost is paid in zomberries here, then OnSuccessfullPurchase is
 * sent by message to the product-specific component on the same GameObject. Other products send
 * that component OnBuyWithMoneyClicked so the purchase goes through the store.
 */
using UnityEngine;

class IAPPurchaseWidget : MonoBehaviour 
{
	public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;

	private bool m_isGoldPurchase = false;
    private int m_goldCost = 0;

	/// <summary>
	/// Shows how much extra a pack gives compared with the base pack's rate. Prices are gold costs
	/// when the product has one, otherwise store prices. For example, a base pack of 100 for 1 and
	/// a pack of 600 for 5 give 100 per unit, 500 expected and 100 extra shown.
	/// </summary>
	public static void SetExtraFreeSticker(Transform widget, int baseAmount, Purchases.eProduct baseProduct, int packAmount, Purchases.eProduct product)
	{
		GameObject sticker = GameObjectUtils.FindChildGameObject(widget,"Sticker");
		if (sticker != null)
		{
			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(sticker.transform,"AmountLabel");
			if (label != null)
			{
				float basePrice;
				float newPrice;

				int goldCostOne = InAppPurchaseParams.Instance().GetGoldCost(product);
				if (goldCostOne > 0)
				{
					newPrice = goldCostOne;
					basePrice = InAppPurchaseParams.Instance().GetGoldCost(baseProduct);
				}
				else
				{
					newPrice = Purchases.Instance().GetProductPrice(product);
					basePrice = Purchases.Instance().GetProductPrice(baseProduct);
				}

				float packPrice = baseAmount / basePrice;
				float normPrice = packPrice * newPrice;
				float extraAmount = packAmount - normPrice;
				if (extraAmount <= 0)
				{
					// don't show if there is no extra
					sticker.SetActiveRecursively(false);
				}
				else
				{
					if (Purchases.IsCreditPack(product))
					{
						// Credit amounts are scaled by 1000, and values above a million are
						// printed as whole millions: 4200 extra becomes 4,200,000 and shows "4
						// mill".
						extraAmount *= 1000;

						if(extraAmount > 1000000)
						{
							float numMillions = extraAmount / 1000000;
							label.text = string.Format("{0:0} mill", numMillions);
							return;
						}
					}

					// Rounded up, so 99.2 shows as 100.
					label.text = NGUIUtils.GetNiceNumber(Mathf.CeilToInt(extraAmount));
				}
			}
		}
	}

	public IAPDialog.ePurchaseType GetPurchaseType() 
	{
		return Purchases.GetPurchaseType(m_productID);
	}

	public int GetSortScore()
	{
		return InAppPurchaseParams.Instance().GetSortScore(m_productID);
	}

	private void OnInit()
	{		
		UILabel priceLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "Price");
		
		GameObject goldCost = GameObjectUtils.FindChildGameObject(transform, "GoldCost");
		
		m_goldCost = InAppPurchaseParams.Instance().GetGoldCost(m_productID);
		// Gold pricing needs both a positive gold cost and a GoldCost child; otherwise the store
		// price with its currency symbol is shown.
		m_isGoldPurchase = (m_goldCost > 0 && goldCost != null);
		if (m_isGoldPurchase)
		{
			if (priceLabel != null)
			{
				priceLabel.gameObject.SetActiveRecursively(false);	
			}

			UILabel goldCostLabel = goldCost.GetComponentInChildren<UILabel>();
			goldCostLabel.text = string.Empty + m_goldCost; 
		}
		else
		{
			if (goldCost != null)
			{
				goldCost.SetActiveRecursively(false);	
			}
			
			if (priceLabel != null)
			{
				priceLabel.text = Purchases.Instance().GetCurrencySymbol() + Purchases.Instance().GetProductPrice(m_productID);	
			}
		}		

		UILabel titleLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "Title");
		if (titleLabel != null)
		{
			titleLabel.text = Purchases.Instance().GetProductTitle(m_productID);
		}

		GameObject mostPopular = GameObjectUtils.FindChildGameObject(transform, "Sticker_MostPopular");
		if (mostPopular != null)
		{
			mostPopular.SetActiveRecursively(InAppPurchaseParams.Instance().IsMostPopular(m_productID));
		}

		GameObject specialOffer = GameObjectUtils.FindChildGameObject(transform, "Sticker_SpecialOffer");
		if (specialOffer != null)
		{
			// Converts the fraction to a whole percent by truncation, so 0.257 gives 25. An active
			// offer hides the extra-free Sticker.
			int percentageFree = (int)(InAppPurchaseParams.Instance().GetExtraPercentageFree(m_productID) * 100);
			if (percentageFree <= 0)
			{
				specialOffer.SetActiveRecursively(false);	
			}
			else
			{
				// remove "more free" sticker if offer is active
				GameObject freeStick = GameObjectUtils.FindChildGameObject(transform, "Sticker");
				if (freeStick != null)
				{
					freeStick.SetActiveRecursively(false);	
				}
				
				UILabel percentCompleteLabel = GameObjectUtils.GetChildComponent<UILabel>(specialOffer.transform,"AmountLabel");
				percentCompleteLabel.text = percentageFree + "%";
				
				UILabel percentSmallCompleteLabel = GameObjectUtils.GetChildComponent<UILabel>(specialOffer.transform,"SmallAmountLabel");
				percentSmallCompleteLabel.text = percentageFree + "%";
			}
		}
	}

	private void OnBuyClicked()
	{
		if (m_isGoldPurchase)
		{
			// SpendZomberries must succeed before anything is granted; if it fails, nothing else
			// happens.
			if (GameCurrencyController.Instance().SpendZomberries(m_goldCost,m_productID.ToString()))
			{
				GameCurrencyController.Instance().ShowSuccessDialog();

				// The product component grants the item and may hide the entry, so the labels are
				// refreshed only if the entry is still active.
				gameObject.SendMessage("OnSuccessfullPurchase");
				InAppPurchaseParams.Instance().ItemPurchased(m_productID);
				if (gameObject != null && gameObject.active)
					OnInit();
			}
		}
		else
		{
			// Store purchases are left to the product component's own handler.
			gameObject.SendMessage("OnBuyWithMoneyClicked");
		}
	}
}
