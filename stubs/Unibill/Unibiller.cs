// Stand-in for the Unibill billing plug-in (not the real plug-in): no payment is ever made; only a test's own call completes a purchase.
using System;
using System.Collections.Generic;
using Unibill;
using UnityEngine;

namespace Unibill
{
    public enum UnibillError { }
}

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public enum PurchaseType { Consumable, NonConsumable }

public enum PurchaseFailureReason { USER_CANCELLED, PAYMENT_DECLINED }

public class PurchasableItem
{
    public string Id { get; internal set; }
    public string name { get; internal set; }
    public PurchaseType PurchaseType { get; internal set; }
    /// <summary>
    /// Always empty here, while Unibill gives the store's localized price once the store has
    /// answered.
    /// </summary>
    public string localizedPriceString { get { return ""; } }
}

public class PurchaseEvent
{
    public PurchasableItem PurchasedItem { get; internal set; }
}

public class PurchaseFailedEvent
{
    public PurchasableItem PurchasedItem { get; internal set; }
    public PurchaseFailureReason Reason { get; internal set; }
    public string Message { get; internal set; }
}

public static class Unibiller
{
    static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();
    static readonly Dictionary<string, int> purchases = new Dictionary<string, int>();

    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchaseFailedEvent> onPurchaseFailed;

    public static bool Initialised { get; private set; }
    public static UnibillError[] Errors { get { return new UnibillError[0]; } }
    // The items asked for so far.
    public static PurchasableItem[] AllPurchasableItems { get { return new List<PurchasableItem>(items.Values).ToArray(); } }

    public static void Initialise()
    {
        // Raises onBillerReady with SUCCESS before returning, while Unibill reports readiness only
        // after the store connection answers.
        Initialised = true;
        if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
    }

    // The catalogue holds whatever id is asked for: coin and solution packs are consumable.
    public static PurchasableItem GetPurchasableItemById(string id)
    {
        PurchasableItem item;
        if (!items.TryGetValue(id, out item))
        {
            bool consumable = id.Contains("coins") || id.Contains("solutions");
            items[id] = item = new PurchasableItem { Id = id, name = id, PurchaseType = consumable ? PurchaseType.Consumable : PurchaseType.NonConsumable };
        }
        return item;
    }

    public static void initiatePurchase(PurchasableItem item)
    {
        Engine.output.WriteLine("Store: purchase of " + item.Id.Substring(item.Id.LastIndexOf('.') + 1) + " declined (unpaid)");
        if (onPurchaseFailed != null)
            onPurchaseFailed(new PurchaseFailedEvent { PurchasedItem = item, Reason = PurchaseFailureReason.PAYMENT_DECLINED, Message = "unpaid" });
    }

    public static void restoreTransactions()
    {
        Engine.output.WriteLine("Store: no purchases to restore");
        // Reports failure every time, while Unibill replays earlier non-consumable purchases and
        // reports whether the restore succeeded.
        if (onTransactionsRestored != null) onTransactionsRestored(false);
    }

    public static int GetPurchaseCount(PurchasableItem item)
    {
        int n;
        return purchases.TryGetValue(item.Id, out n) ? n : 0;
    }

    // Test hook: the only way a purchase completes.
    public static void CompletePurchaseForTest(string id)
    {
        var item = GetPurchasableItemById(id);
        purchases[id] = GetPurchaseCount(item) + 1;
        if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent { PurchasedItem = item });
    }

    internal static void ResetState()
    {
        items.Clear(); purchases.Clear(); Initialised = false;
        onBillerReady = null; onTransactionsRestored = null; onPurchaseCompleteEvent = null; onPurchaseFailed = null;
    }
}
