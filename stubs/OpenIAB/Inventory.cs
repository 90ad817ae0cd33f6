// Stand-in for OpenIAB (OnePF): Inventory, Purchase, SkuDetails.
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF
{
	public class Inventory
	{
		readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
		readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();

		public void AddSkuDetails(SkuDetails d) => details[d.Sku] = d;
		public bool HasDetails(string sku) => details.ContainsKey(sku);
		public SkuDetails GetSkuDetails(string sku) => details.TryGetValue(sku, out SkuDetails d) ? d : null;
		internal void AddPurchase(Purchase p) => purchases[p.Sku] = p;
		public Purchase GetPurchase(string sku) => purchases.TryGetValue(sku, out Purchase p) ? p : null;
		public void ErasePurchase(string sku) => purchases.Remove(sku);
		public List<Purchase> GetAllPurchases() => new List<Purchase>(purchases.Values);
	}

	public class Purchase
	{
		public string OrderId { get; set; }
		public string Sku { get; set; }
		public long PurchaseTime { get; set; }
		public int PurchaseState { get; set; }
		public string OriginalJson { get; set; }
		public string Signature { get; set; }

		public string Serialize() => JsonSerializer.Serialize(this);
	}

	public class SkuDetails
	{
		public string Sku { get; set; }
		public string Title { get; set; }
		public string Price { get; set; }
		public string PriceValue { get; set; }
		public string CurrencyCode { get; set; }
	}
}
