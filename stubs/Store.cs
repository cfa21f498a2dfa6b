// Stand-in for the in-app purchase handler (billing service): it records the product asked for and
// answers unpaid, so the purchase event is never invoked.
using System.Collections.Generic;
using UnityEngine.Events;

public class PurchaseInappHandler
{
    public static PurchaseInappHandler mInstance = new PurchaseInappHandler();

    /// <summary>Stand-in only: the product ids asked for.</summary>
    public readonly List<string> Requested = new List<string>();

    public void BuyConsumable(UnityEvent onPurchased, string productId) => Requested.Add(productId);
}
