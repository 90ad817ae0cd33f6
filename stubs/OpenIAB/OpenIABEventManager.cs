// Stand-in for OpenIAB's OpenIABEventManager (global MonoBehaviour): the billing events, raised at once by OnePF.OpenIAB.
using System;
using OnePF;
using UnityEngine;

public class OpenIABEventManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// Nothing here raises billingNotSupportedEvent, queryInventoryFailedEvent or
	/// consumePurchaseFailedEvent, which OpenIAB raises on failures.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<Inventory> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<Purchase> purchaseSucceededEvent;
	public static event Action<int, string> purchaseFailedEvent;
	public static event Action<Purchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported() => billingSupportedEvent?.Invoke();
	internal static void InventoryQueried(Inventory i) => queryInventorySucceededEvent?.Invoke(i);
	internal static void Purchased(Purchase p) => purchaseSucceededEvent?.Invoke(p);
	internal static void PurchaseFailed(int code, string message) => purchaseFailedEvent?.Invoke(code, message);
	internal static void Consumed(Purchase p) => consumePurchaseSucceededEvent?.Invoke(p);
}
