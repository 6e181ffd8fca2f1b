using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The coin packs and the removal of ads, bought through the store.
/// </summary>
public class ScreenShop : MonoBehaviour, IScreen
{
    public Transform content;
    public Transform topMenu;
    public UILabel labelCoins;
    public UILabel[] labelsQtys;
    /// <summary>
    /// The coin packs' prices, then the remove-ads price.
    /// </summary>
    public UILabel[] labelsPrices;
    public bool started;

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < labelsQtys.Length; i++)
        {
            labelsQtys[i].text = StoreManager.qtyCoins[i].ToString();
        }
        topMenu.SetLocalPositionY(100f);
        gameObject.SetActive(false);
        started = true;
    }

    public void Show()
    {
        content.SetLocalPositionX(600f);
        gameObject.SetActive(true);
        AnimateOpen();
    }

    public void Hide()
    {
        AnimateHide();
    }

    public void Back()
    {
        ButtonBack();
    }

    void AnimateOpen()
    {
        ScreenAnimation.SlideIn(topMenu, content, EndShow);
    }

    void AnimateHide()
    {
        ScreenAnimation.SlideOut(topMenu, 100f, content, new Vector3(600f, 0f, 0f), EndHide);
    }

    void EndShow()
    {
        ScreenManager.Instance.Animating = false;
    }

    void EndHide()
    {
        ScreenManager.Instance.Animating = false;
        gameObject.SetActive(false);
    }

    public void ButtonBack()
    {
        if (!ScreenManager.Instance.Animating)
        {
            ScreenManager.Instance.Hide(this);
        }
    }

    /// <summary>
    /// A price is shown only when the store has one; otherwise the label keeps its text.
    /// </summary>
    public void SetPrices()
    {
        foreach (PurchasableItem item in Unibiller.AllPurchasableItems)
        {
            for (int i = 0; i < labelsPrices.Length; i++)
            {
                string itemId = i < StoreManager.qtyCoins.Length ? ".coins" + i : ".removeads";
                if (item.Id.EndsWith(itemId) && !string.IsNullOrEmpty(item.localizedPriceString))
                {
                    labelsPrices[i].text = item.localizedPriceString;
                }
            }
        }
    }

    /// <summary>
    /// The pack number is the twelfth character (index 11) of the button's parent name, as for the
    /// solution packs in game.
    /// </summary>
    public void ButtonBuyCoins()
    {
        StoreManager.Instance.BuyItem("coins" + UIButton.current.transform.parent.name[11]);
    }

    public void ButtonRemoveAds()
    {
        StoreManager.Instance.BuyItem("removeads");
    }
}
