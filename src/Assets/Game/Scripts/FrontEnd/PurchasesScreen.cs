/*
 * Shows in-app purchase items, their store prices and the player's money. OnEnable fills the
 * labels and asks the store for prices, and UpdatePrices receives the result. On failure, an error
 * message is shown and the screen closes once the message disappears. A numbered item button buys
 * the product at that index. OnItemPurchased then applies the reward for the remembered
 * m_selectedItem and saves the profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PurchasesScreen : MonoBehaviour
{
    public SpriteText[] m_itemLabels;
    public SpriteText[] m_costLabels;
    public SpriteText m_moneyLabel;

    /// <summary>
    /// NUM_PRODUCTS means no product is selected; it matches no case in OnItemPurchased.
    /// </summary>
    private StoreKit.eProduct m_selectedItem = StoreKit.eProduct.NUM_PRODUCTS;

    void Awake()
    {
        gameObject.active = false;
    }

    public void OnEnable()
    {
        GameObjectUtils.EnableRecursive(transform, true);
        UpdateProducts();
        UpdateMoneyLabel();
        StoreKit.Instance().GetPriceList(UpdatePrices);
    }

    void OnDisable()
    {
        GameObjectUtils.EnableRecursive(transform, false);
    }

    public void OnButtonPressed(string buttonName)
    {
        // Presses are ignored while the purchase popup is showing.
        if (FrontEndPurchasePopUp.Instance() != null &&
            FrontEndPurchasePopUp.Instance().IsShowing())
            return;

        int selectedItem = -1;
        // The product index is the button name's last digit minus one, so "ButtonItem3" selects
        // index 2. That index is cast straight to eProduct, so the button order must follow the
        // enum order.
        string num = buttonName.Substring(buttonName.Length - 1);
        if (char.IsNumber(num[0]))
        {
            int.TryParse(num, out selectedItem);
            --selectedItem;
        }

        if (buttonName.StartsWith("ButtonItem") && selectedItem >= 0)
        {
            m_selectedItem = (StoreKit.eProduct)selectedItem;
            FrontEndAudioManager.Instance().OnConfirmButtonPress();
            StoreKit.Instance().Buy(m_selectedItem, OnItemPurchased);
        }
        else if (buttonName == "ButtonBack")
        {
            gameObject.active = false;
        }
    }

    private void OnPurchaseConfirmation(bool confirmed)
    {
        if (confirmed)
        {
            StoreKit.Instance().Buy(m_selectedItem, OnItemPurchased);
        }
    }

    private void OnItemPurchased()
    {
        // Money packs add a fixed amount and refresh the money label. Multipliers add 0.2 to their
        // current value and relabel the items, so 1.0 becomes 1.2 and shows as 120%.
        switch (m_selectedItem)
        {
            case StoreKit.eProduct.ONE_MILLION:
                GameData.GetPlayerData().PurchaseMoney(1000000);
                UpdateMoneyLabel();
                break;
            case StoreKit.eProduct.TWO_HUNDRED_K:
                GameData.GetPlayerData().PurchaseMoney(200000);
                UpdateMoneyLabel();
                break;
            case StoreKit.eProduct.XP_MULTIPLIER:
                GameData.GetPlayerData().SetXPMultiplier(GameData.GetPlayerData().GetXPMultipler() + 0.2f);
                UpdateProducts();
                break;
            case StoreKit.eProduct.CREDITS_MULTIPLIER:
                GameData.GetPlayerData().SetMoneyMultiplier(GameData.GetPlayerData().GetMoneyMultiplier() + 0.2f);
                UpdateProducts();
                break;
        }
        // The profile is saved after every purchase callback, even for a product with no case.
        ProfileManager.Instance().Save(true);
    }

    private void UpdatePrices(List<string> priceList)
    {
        // A null list, or the store reported as down, shows an error instead of prices.
        if (priceList == null || StoreKit.Instance().IsAppStoreDown())
        {
            StartCoroutine(OnAppStoreError());
            return;
        }
        // Labels and prices pair by index, and the shorter of the two ends the loop, so any extra
        // labels keep their old text.
        for (int i = 0; i < m_costLabels.Length && i < priceList.Count; i++)
        {
            m_costLabels[i].Text = "Price: " + priceList[i];
            m_costLabels[i].UpdateMesh();
        }
    }

    private IEnumerator OnAppStoreError()
    {
        // The message lasts 2 seconds. The loop waits a frame at a time until the popup hides,
        // then closes this screen.
        FrontEndPurchasePopUp.Instance().ShowMessage("Cannot connect to iTunes Store", 2.0f);
        while (FrontEndPurchasePopUp.Instance().IsShowing())
        {
            yield return 0;
        }
        gameObject.active = false;
    }

    private void UpdateProducts()
    {
        for (int i = 0; i < m_itemLabels.Length; ++i)
        {
            // Label i describes the product whose enum value is i. Multiplier percentages are
            // truncated toward zero by the int cast.
            StoreKit.eProduct product = (StoreKit.eProduct)i;
            switch (product)
            {
                case StoreKit.eProduct.ONE_MILLION:
                    m_itemLabels[i].Text = "1,000,000 credits";
                    break;
                case StoreKit.eProduct.TWO_HUNDRED_K:
                    m_itemLabels[i].Text = "200,000 credits";
                    break;
                case StoreKit.eProduct.XP_MULTIPLIER:
                    int xpModTotal = (int)(GameData.GetPlayerData().GetXPMultipler() * 100);
                    m_itemLabels[i].Text = "Multiplier: " + xpModTotal + "%";
                    break;
                case StoreKit.eProduct.CREDITS_MULTIPLIER:
                    int creditModTotal = (int)(GameData.GetPlayerData().GetMoneyMultiplier() * 100);
                    m_itemLabels[i].Text = "Multiplier: " + creditModTotal + "%";
                    break;
            }
            m_itemLabels[i].UpdateMesh();
        }
    }

    private void UpdateMoneyLabel()
    {
        m_moneyLabel.Text = StringUtils.GetNiceNumber(GameData.GetPlayerData().GetMoney());
        m_moneyLabel.UpdateMesh();
    }
}
