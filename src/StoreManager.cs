/*
 * Holds the game's static economy tables and the in-app purchase flow built on Unibill. Start
 * subscribes the ready, restore, purchase and failure handlers, then initialises the biller.
 * BuyItem and Restore go ahead only on a carrier or LAN connection, and retry after initialisation
 * if the biller is not ready. Completed purchases come back through onPurchased, which first
 * disables ads and then credits coins, solutions or events through SaveManager and EventManager.
 * The skin index constants here are indexes into StageManager.playerSkins.
 */
using UnityEngine;
using Unibill;

public class StoreManager : MonoBehaviour
{
    /// <summary>
    /// Coins granted per coin package, indexed by the number at the end of the product id: coins1
    /// grants 5250.
    /// </summary>
    public static readonly int[] qtyCoins = new int[4] { 1500, 5250, 13500, 45000 };
    //sets the chapter prices. 1 list for 1st chapter, 2 list for 2nd chapter, 3 list for bonus chapter
    public static int[] chapterPrices = new int[16]
    {
        0, 900, 1200, 1800, 2400, // 1st chapter
        1200, 1000, 1200, 1000, 2000, // 2nd chapter
        1000, 900, 1200, 2000, 900, 2000 //bonus chapter
    };

    /// <summary>
    /// The skin constants below are indexes into StageManager.playerSkins, which gives them a price
    /// of 0 and marks them as achievement skins.
    /// </summary>
    public static int startCoins = 0;
    public static int watchVideoReward = 100;

    //for normal and workshop
    public static int coinsNormalLevel = 150, coinsWorkshopLevel = 30;
    
    //achievement
    public static int skinRate = 31;
    public static int skinLike = 32;
    public static int skinRandomLevels = 33;
    public static int skinBuySkins = 34;
    public static int skinCreateWorkshop = 35;
    public static int skinCompletedGame = 36;
    public static int skinAbout = 37;

    //events
    public static int[] skinsEvents = new int[3] { 49, 50, 51 };

    public static int qtyRandomCompletedNeeded = 10, qtySkinsPurchasedNeeded = 10;

    /// <summary>
    /// Solutions granted per package, indexed by product suffix: solutions2 grants 40.
    /// </summary>
    public static readonly int[] qtySolutions = new int[3] { 3, 15, 40 };
    
    private static StoreManager instance;

    public static StoreManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(StoreManager)) as StoreManager;
            }

            return instance;
        }
    }


    void Awake()
    {
        // Assigned here so the lazy lookup in Instance is needed only before Awake.
        instance = this;
    }

    void Start()
    {

        // Handlers are attached before Initialise, so the first ready callback is not missed.
        Unibiller.onBillerReady += this.onBillerReady;
        Unibiller.onTransactionsRestored += this.onTransactionsRestored;
        Unibiller.onPurchaseCompleteEvent += this.onPurchased;
        Unibiller.onPurchaseFailed += this.onFailed;
        Unibiller.Initialise();
    }

    /// <summary>
    /// Buys the product whose id is the fixed prefix plus itemId. Consumables can be bought any
    /// number of times. Other products are bought only while their purchase count is 0 or less;
    /// otherwise an "already purchased" popup is shown.
    /// </summary>
    public void BuyItem(string itemId)
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork 
            || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            if (Unibiller.Initialised)
            {
                PurchasableItem item = Unibiller.GetPurchasableItemById("com.fennotix.mrsquare." + itemId);
                if (item.PurchaseType == PurchaseType.Consumable)
                {
                    Unibiller.initiatePurchase(item);
                }
                else
                {
                    if (Unibiller.GetPurchaseCount(item) <= 0)
                    {
                        Unibiller.initiatePurchase(item);
                    }
                    else
                    {
                        PopupBankManager.Instance.ShowPopupOk("ItemAlreadyPurchased");
                    }
                }
            }
            else
            {
                // When the biller is not ready, a handler is added that retries this same purchase
                // once initialisation reports SUCCESS.
                Unibiller.onBillerReady += (state) =>
                {
                    if (state == UnibillState.SUCCESS)
                    {
                        BuyItem(itemId);
                    }
                };
                Unibiller.Initialise();
            }
        }
        else
        {
            PopupDalrimex.Instance.ShowPopupOk("NoConnection");
        }
    }

    void onBillerReady(UnibillState state)
    {
        PurchaseLog("onBillerReady:" + state);
        // Only the first two initialisation errors are logged.
        if (Unibiller.Errors.Length > 0)
        {
            PurchaseLog(Unibiller.Errors[0].ToString());
        }
        if (Unibiller.Errors.Length > 1)
        {
            PurchaseLog(Unibiller.Errors[1].ToString());
        }
        // Every state except CRITICAL_ERROR refreshes store prices on the shop, ingame and events
        // screens.
        if (state != UnibillState.CRITICAL_ERROR)
        {
            ScreenManager.Instance.screenShop.SetPrices();
            ScreenManager.Instance.screenIngame.SetPrices();
            ScreenManager.Instance.screenEvents.SetPrices();
        }
    }

    void onTransactionsRestored(bool success)
    {
        PurchaseLog("Transactions restored.");
        if (success)
        {
            PopupBankManager.Instance.ShowPopupOk("PurchasesRestored");
        }
        else
        {
            PopupBankManager.Instance.ShowPopupOk("NoPurchasesRestored");
        }
    }

    void onPurchased(PurchaseEvent purchaseEvent)
    {
        PurchaseLog("Purchase OK: " + purchaseEvent.PurchasedItem.Id);
        PurchaseLog(string.Format("{0} has now been purchased {1} times.",
                purchaseEvent.PurchasedItem.name,
                Unibiller.GetPurchaseCount(purchaseEvent.PurchasedItem)));

        // Runs before the switch, so every completed purchase, coins and solutions included, turns
        // ads off.
        RemoveAds();

        switch (purchaseEvent.PurchasedItem.Id)
        {
            case "com.fennotix.mrsquare.coins0":
                PopupBankManager.Instance.ShowPopupOk("MessageBuyGoldBar", new string[] { qtyCoins[0].ToString() });
                // The popup shows the coin amount and the same amount is added to the saved
                // balance.
                SaveManager.Instance.Money += qtyCoins[0];
                break;
            case "com.fennotix.mrsquare.coins1":
                PopupBankManager.Instance.ShowPopupOk("MessageBuyGoldBar", new string[] { qtyCoins[1].ToString() });
                SaveManager.Instance.Money += qtyCoins[1];
                break;
            case "com.fennotix.mrsquare.coins2":
                PopupBankManager.Instance.ShowPopupOk("MessageBuyGoldBar", new string[] { qtyCoins[2].ToString() });
                SaveManager.Instance.Money += qtyCoins[2];
                break;
            case "com.fennotix.mrsquare.coins3":
                PopupBankManager.Instance.ShowPopupOk("MessageBuyGoldBar", new string[] { qtyCoins[3].ToString() });
                SaveManager.Instance.Money += qtyCoins[3];
                break;
            case "com.fennotix.mrsquare.coins4":
                PopupBankManager.Instance.ShowPopupOk("MessageBuyGoldBar", new string[] { qtyCoins[4].ToString() });
                SaveManager.Instance.Money += qtyCoins[4];
                break;
            case "com.fennotix.mrsquare.coins5":
                PopupBankManager.Instance.ShowPopupOk("MessageBuyGoldBar", new string[] { qtyCoins[5].ToString() });
                SaveManager.Instance.Money += qtyCoins[5];
                break;

            case "com.fennotix.mrsquare.solutions0":
                PopupBankManager.Instance.ShowPopupOk("MessageBuySolutions", new string[] { qtySolutions[0].ToString() });
                SaveManager.Instance.Solutions += qtySolutions[0];
                break;
            case "com.fennotix.mrsquare.solutions1":
                PopupBankManager.Instance.ShowPopupOk("MessageBuySolutions", new string[] { qtySolutions[1].ToString() });
                SaveManager.Instance.Solutions += qtySolutions[1];
                break;
            case "com.fennotix.mrsquare.solutions2":
                PopupBankManager.Instance.ShowPopupOk("MessageBuySolutions", new string[] { qtySolutions[2].ToString() });
                SaveManager.Instance.Solutions += qtySolutions[2];
                break;

            case "com.fennotix.mrsquare.event1":
                PopupBankManager.Instance.ShowPopupOk("TransactionCompleted");
                EventManager.Instance.PurchaseEvent(1);
                // The events screen is refreshed only while it is visible.
                if (ScreenManager.Instance.screenEvents.gameObject.activeSelf)
                {
                    ScreenManager.Instance.screenEvents.RefreshAfterUnlockEvent();
                }
                break;

            case "com.fennotix.mrsquare.event2":
                PopupBankManager.Instance.ShowPopupOk("TransactionCompleted");
                EventManager.Instance.PurchaseEvent(2);
                if (ScreenManager.Instance.screenEvents.gameObject.activeSelf)
                {
                    ScreenManager.Instance.screenEvents.RefreshAfterUnlockEvent();
                }
                break;

            case "com.fennotix.mrsquare.event3":
                PopupBankManager.Instance.ShowPopupOk("TransactionCompleted");
                EventManager.Instance.PurchaseEvent(3);
                if (ScreenManager.Instance.screenEvents.gameObject.activeSelf)
                {
                    ScreenManager.Instance.screenEvents.RefreshAfterUnlockEvent();
                }
                break;

            case "com.fennotix.mrsquare.allevents":
                PopupBankManager.Instance.ShowPopupOk("TransactionCompleted");
                // Unlocks event ids 1 through 10 in order.
                for (int i = 0; i < 10; i++)
                {
                    EventManager.Instance.PurchaseEvent(i+1);
                }
                if (ScreenManager.Instance.screenEvents.gameObject.activeSelf)
                {
                    ScreenManager.Instance.screenEvents.RefreshAfterUnlockEvent();
                }
                break;

            // Nothing more to do here: RemoveAds already ran above, and no popup is shown.
            case "com.fennotix.mrsquare.removeads":
                break;
            default:
                PopupBankManager.Instance.ShowPopupOk("TransactionCompleted");
                break;
        }
    }

    void onFailed(PurchaseFailedEvent failedEvent)
    {
        PurchaseLog("Purchase failed: " + failedEvent.Reason + "/" + failedEvent.Message);
        // Cancellation and declined payment get their own messages; every other reason shares a
        // generic one.
        if (failedEvent.Reason == PurchaseFailureReason.USER_CANCELLED)
        {
            PopupBankManager.Instance.ShowPopupOk("PurchaseCanceled");
        }
        else if (failedEvent.Reason == PurchaseFailureReason.PAYMENT_DECLINED)
        {
            PopupBankManager.Instance.ShowPopupOk("PurchaseErrorPaymentDeclined");
        }
        else
        {
            PopupBankManager.Instance.ShowPopupOk("PurchaseError");
        }
    }

    /// <summary>
    /// Follows the same connectivity check and deferred-initialisation pattern as BuyItem.
    /// </summary>
    public void Restore()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
            || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            if (Unibiller.Initialised)
            {
                Unibiller.restoreTransactions();
            }
            else
            {
                Unibiller.onBillerReady += (state) =>
                {
                    if (state == UnibillState.SUCCESS)
                    {
                        Unibiller.restoreTransactions();
                    }
                };
                Unibiller.Initialise();
            }
        }
        else
        {
            PopupDalrimex.Instance.ShowPopupOk("NoConnection");
        }
    }

    private void PurchaseLog(string message)
    {
    }

    private void RemoveAds()
    {
        // DisableAds is called only once, while ads are still enabled.
        if (SaveManager.Instance.adsDisabled == false)
        {
            SaveManager.Instance.DisableAds();
        }
    }

    /// <summary>
    /// The skin is always recorded as owned through BuySkin; the popup and button unlock happen
    /// only when requested.
    /// </summary>
    public void UnlockAchievementSkin(int skin, bool showPopupAndRemoveLock = true)
    {
        if (showPopupAndRemoveLock)
        {
            ScreenPopup.Instance.ShowPopupSkinNotification(skin);
            ScreenManager.Instance.screenCustomize.UnlockButtonSkin(skin);
        }
        SaveManager.Instance.BuySkin(skin);
    }

    /// <summary>
    /// eventId is 1-based, the same mapping as skinsEvents. The current minigame is flagged so it
    /// treats the skin as already unlocked.
    /// </summary>
    public void UnlockEventSkin(int eventId)
    {
        ScreenPopup.Instance.ShowPopupSkinNotification(skinsEvents[eventId-1]);
        ScreenManager.Instance.screenCustomize.UnlockButtonSkin(skinsEvents[eventId - 1]);
        SaveManager.Instance.BuySkin(skinsEvents[eventId - 1]);
        EventManager.Instance.currentMinigame.skinAlreadyUnlocked = true;
    }
}
