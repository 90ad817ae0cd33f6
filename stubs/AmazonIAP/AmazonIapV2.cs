// Stand-in for the Amazon In-App Purchasing v2 Unity plugin (com.amazon.device.iap.cpt). No store: requests answer FAILED through the listeners.
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
	public delegate void GetUserDataResponseDelegate(GetUserDataResponse response);
	public delegate void GetProductDataResponseDelegate(GetProductDataResponse response);
	public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse response);
	public delegate void PurchaseResponseDelegate(PurchaseResponse response);

	// Each request returns its request id and answers at once through the listeners added so far.
	public class AmazonIapV2UnityAndroid
	{
		public static AmazonIapV2UnityAndroid Instance { get; } = new AmazonIapV2UnityAndroid();

		GetUserDataResponseDelegate userData;
		GetProductDataResponseDelegate productData;
		GetPurchaseUpdatesResponseDelegate purchaseUpdates;
		PurchaseResponseDelegate purchase;
		int lastId;

		public void AddGetUserDataResponseListener(GetUserDataResponseDelegate d) => userData += d;
		public void AddGetProductDataResponseListener(GetProductDataResponseDelegate d) => productData += d;
		public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate d) => purchaseUpdates += d;
		public void AddPurchaseResponseListener(PurchaseResponseDelegate d) => purchase += d;

		string NextId() => (++lastId).ToString();

		/// <summary>
		/// Answers FAILED with an empty user synchronously, before the id is returned, and sets no
		/// request id on the response; the real plugin answers later through the listener.
		/// </summary>
		public string GetUserData()
		{
			string id = NextId();
			userData?.Invoke(new GetUserDataResponse { Status = "FAILED", AmazonUserData = new AmazonUserData() });
			return id;
		}

		public string GetProductData(SkusInput input)
		{
			string id = NextId();
			productData?.Invoke(new GetProductDataResponse { RequestId = id, Status = "FAILED", ProductDataMap = new Dictionary<string, ProductData>(), UnavailableSkus = new List<string>(input.Skus) });
			return id;
		}

		/// <summary>
		/// Always SUCCESSFUL with no receipts and HasMore false, so nothing is ever restored.
		/// </summary>
		public string GetPurchaseUpdates(ResetInput input)
		{
			string id = NextId();
			purchaseUpdates?.Invoke(new GetPurchaseUpdatesResponse { RequestId = id, Status = "SUCCESSFUL", AmazonUserData = new AmazonUserData(), Receipts = new List<PurchaseReceipt>() });
			return id;
		}

		/// <summary>
		/// Always FAILED, with a receipt holding only the sku and an empty receipt id.
		/// </summary>
		public string Purchase(SkuInput input)
		{
			string id = NextId();
			purchase?.Invoke(new PurchaseResponse { Status = "FAILED", AmazonUserData = new AmazonUserData(), PurchaseReceipt = new PurchaseReceipt { Sku = input.Sku } });
			return id;
		}

		/// <summary>
		/// Does nothing, unlike the real call, which reports the fulfillment to Amazon.
		/// </summary>
		public void NotifyFulfillment(NotifyFulfillmentInput input)
		{
		}
	}

	public class SkuInput
	{
		public string Sku { get; set; }
	}

	public class SkusInput
	{
		public List<string> Skus { get; set; }
	}

	public class ResetInput
	{
		public bool Reset { get; set; }
	}

	public class NotifyFulfillmentInput
	{
		public string ReceiptId { get; set; }
		public string FulfillmentResult { get; set; }
	}

	public class AmazonUserData
	{
		public string UserId { get; set; } = "";
		public string Marketplace { get; set; } = "";
	}

	public class GetUserDataResponse
	{
		public string Status { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
	}

	public class ProductData
	{
		public string Sku { get; set; }
		public string Title { get; set; }
		public string Price { get; set; }
	}

	public class GetProductDataResponse
	{
		public string RequestId { get; set; }
		public string Status { get; set; }
		public Dictionary<string, ProductData> ProductDataMap { get; set; }
		public List<string> UnavailableSkus { get; set; }
	}

	public class PurchaseReceipt
	{
		public string ReceiptId { get; set; } = "";
		public string Sku { get; set; }
		public long PurchaseDate { get; set; }

		public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this);
	}

	public class GetPurchaseUpdatesResponse
	{
		public string RequestId { get; set; }
		public string Status { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
		public List<PurchaseReceipt> Receipts { get; set; }
		public bool HasMore { get; set; }
	}

	public class PurchaseResponse
	{
		public string Status { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
		public PurchaseReceipt PurchaseReceipt { get; set; }
	}
}
