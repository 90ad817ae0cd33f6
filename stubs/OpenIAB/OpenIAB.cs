// Stand-in for OpenIAB (OnePF in-app billing plugin): OpenIAB, store names, Options. No store: every purchase fails unpaid.
using System.Collections.Generic;

namespace OnePF
{
	public static class OpenIAB
	{
		// Test-only: a purchase the store holds (owned until consumed); while null, nothing is owned and purchases fail.
		public static Purchase TestPurchase;

		/// <summary>
		/// Reports billing as supported at once and ignores the options, unlike the plugin, which
		/// first connects to a store.
		/// </summary>
		public static void init(Options options)
		{
			OpenIABEventManager.BillingSupported();
		}

		public static void enableDebugLogging(bool enabled)
		{
		}

		public static void mapSku(string sku, string storeName, string storeSku)
		{
		}

		public static void queryInventory()
		{
			Inventory inventory = new Inventory();
			if (TestPurchase != null)
				inventory.AddPurchase(TestPurchase);
			OpenIABEventManager.InventoryQueried(inventory);
		}

		public static void queryInventory(string[] skus)
		{
			queryInventory();
		}

		/// <summary>
		/// Ignores the sku and payload: it hands back TestPurchase for any sku, and otherwise fails
		/// with code 6.
		/// </summary>
		public static void purchaseProduct(string sku, string developerPayload)
		{
			if (TestPurchase != null)
				OpenIABEventManager.Purchased(TestPurchase);
			else
				OpenIABEventManager.PurchaseFailed(6, "unpaid");
		}

		public static void consumeProduct(Purchase purchase)
		{
			if (purchase == TestPurchase)
				TestPurchase = null;
			OpenIABEventManager.Consumed(purchase);
		}
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
		public const string STORE_AMAZON = "com.amazon.apps";
	}

	public static class OpenIAB_iOS
	{
		public const string STORE = "appstore";
	}

	public class Options
	{
		public string[] availableStoreNames;
		public string[] prefferedStoreNames;
		public Dictionary<string, string> storeKeys;
		public int discoveryTimeoutMs;
		public int checkInventoryTimeoutMs;
		public bool checkInventory;
		public SearchStrategy storeSearchStrategy;
		public OptionsVerifyMode verifyMode;
	}

	public enum OptionsVerifyMode
	{
		VERIFY_EVERYTHING
	}

	public enum SearchStrategy
	{
		INSTALLER_THEN_ANY
	}
}
