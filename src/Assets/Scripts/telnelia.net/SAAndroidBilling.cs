/*
 * Handles in-app billing for the store the build targets: Init attaches OpenIAB events for Google
 * Play or iOS, or requests Amazon product data. On Amazon builds, AmazonInit must run before Init,
 * because it creates MyInventory and registers the Amazon response listeners, and it returns early
 * once Init has set ListnersAdded. Purchase records the pending SKU, a success callback stores the
 * purchase as lastPurchase, and SendWebRequest posts it to the game server's verify action.
 * OnAndroidVerifyResponse then consumes or fulfils it, and the server credit is checked over the
 * socket link. Inventory results refill MyInventory and replay the first owned purchase through
 * the same success path.
 */
using UnityEngine;

public class SAAndroidBilling : MonoBehaviour{
	public delegate void OnBillingResultDgt();
	/// <summary>
	/// Raised by billingSupportedEvent after billing is available; each delegate here is
	/// null-checked before it is invoked.
	/// </summary>
	public OnBillingResultDgt OnConnectionSuccess;
	public OnBillingResultDgt OnConnectionError;
	/// <summary>
	/// Raised only when an inventory query succeeds and MyInventory is non-null afterwards.
	/// </summary>
	public OnBillingResultDgt OnInventorySuccess;

	/// <summary>
	/// Set by billingSupportedEvent or OnAmazonProductData; nothing here sets it back to false.
	/// </summary>
	bool _isInited = false;
	public bool isInited{get{return _isInited;}}


	/// <summary>
	/// SKU of the purchase in progress; empty means none. Purchase sets it, and the success or
	/// failure callbacks clear it.
	/// </summary>
	public string _purchasePending = string.Empty;
	static SAAndroidBilling _instance;

	/// <summary>
	/// Guards Init and AmazonInit so the handlers are attached only once; attaching them twice
	/// would run every callback twice.
	/// </summary>
	bool ListnersAdded = false;

	public string PurchasePending
	{
		get
		{
			return _purchasePending;
		}
	}

	public bool IsPurchasePending
	{
		get
		{
			return _purchasePending.Length > 0;
		}
	}

	/// <summary>
	/// Stays null until an inventory arrives or AmazonInit creates an empty one, and a failed query
	/// sets it back to null, so readers must check for null.
	/// </summary>
	public OnePF.Inventory MyInventory;

	public static SAAndroidBilling Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Keeps the object across scene loads; a later instance's Awake replaces the static reference.
	/// </summary>
	void Awake()
	{
		if (Application.isPlaying)
			DontDestroyOnLoad(gameObject);

		_instance = GetComponent<SAAndroidBilling>();
	}	
	
	public void Init()
	{
		if(ListnersAdded)
			return;

		if(NativePlugin.IsGoogle())
		{
			Debug.Log("openiab init android");

			string[] chunks = {
				"<GOOGLE_PLAY_KEY_PART_0>",
				"<GOOGLE_PLAY_KEY_PART_1>",
				"<GOOGLE_PLAY_KEY_PART_2>",
				"<GOOGLE_PLAY_KEY_PART_3>",
				"<GOOGLE_PLAY_KEY_PART_4>",
				"<GOOGLE_PLAY_KEY_PART_5>",
				"<GOOGLE_PLAY_KEY_PART_6>",
				"<GOOGLE_PLAY_KEY_PART_7>",
				"<GOOGLE_PLAY_KEY_PART_8>",
				"<GOOGLE_PLAY_KEY_PART_9>"
			};
			
			// The key is the chunks joined in this order: 0, 8, 3, 2, 7, 4, 6, 5, 9, 1. The loop
			// runs ten times, the length of both arrays.
			int[] chunks_index = {0,8,3,2,7,4,6,5,9,1};
			string key = string.Empty;
			for(int i = 0;i < 10;i++)
			{
				key += chunks[chunks_index[i]];
			}

			OnePF.Options options = new OnePF.Options();
			// Fixed to false, so every conditional below picks the Google store and the key
			// dictionary is always set.
			bool isAmazonBuild = false;
			options.checkInventoryTimeoutMs = 20000;
			options.discoveryTimeoutMs = 10000;
			// Automatic inventory checking is off; billingSupportedEvent and RequestInventory
			// query the inventory explicitly.
			options.checkInventory = false;						
			options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_EVERYTHING;
			options.prefferedStoreNames = new string [] { isAmazonBuild ? OnePF.OpenIAB_Android.STORE_AMAZON : OnePF.OpenIAB_Android.STORE_GOOGLE};
			options.availableStoreNames = new string [] { isAmazonBuild ? OnePF.OpenIAB_Android.STORE_AMAZON : OnePF.OpenIAB_Android.STORE_GOOGLE};

			if(isAmazonBuild == false) 
				options.storeKeys = new System.Collections.Generic.Dictionary<string, string>{ {OnePF.OpenIAB_Android.STORE_GOOGLE, key} };
			
			options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_ANY;
			
			OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
			OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
			OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
			OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
			OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
			
			// Each game SKU maps to the identical id in the Google store.
			foreach (AndroidSkus.Sku b in AndroidSkus.skus) {
					OnePF.OpenIAB.mapSku(b.SKU, isAmazonBuild ? OnePF.OpenIAB_Android.STORE_AMAZON : OnePF.OpenIAB_Android.STORE_GOOGLE,b.SKU);
			}

			OnePF.OpenIAB.init(options);		
			ListnersAdded = true;
		}
		else if(NativePlugin.IsIOS())
		{
			Debug.Log("openiab init ios");
			OnePF.Options options = new OnePF.Options();
			options.checkInventoryTimeoutMs = 20000;
			options.discoveryTimeoutMs = 10000;
			options.checkInventory = false;						
			options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_EVERYTHING;
			options.prefferedStoreNames = new string [] { OnePF.OpenIAB_iOS.STORE };
			options.availableStoreNames = new string [] { OnePF.OpenIAB_iOS.STORE };

			options.storeKeys = new System.Collections.Generic.Dictionary<string, string>{ {OnePF.OpenIAB_iOS.STORE, "<IOS_STORE_KEY>"} };
			options.storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_ANY;
			
			OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
			OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
			OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
			OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
			OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
			OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
			
			foreach (AndroidSkus.Sku b in AndroidSkus.skus) {
				// The iOS store id is the game SKU plus "a", so "X" maps to "Xa";
				// purchaseSucceededEvent trims the suffix off again.
				OnePF.OpenIAB.mapSku(b.SKU, OnePF.OpenIAB_iOS.STORE,b.SKU + "a");
			}
			Debug.Log("openiab init sku size " + AndroidSkus.skus.Count);
			OnePF.OpenIAB.enableDebugLogging(true);
			OnePF.OpenIAB.init(options);
			ListnersAdded = true;
		}
		else if(NativePlugin.IsAmazon())
		{
			// Only requests product data here; OnAmazonProductData receives the answer only if
			// AmazonInit registered it earlier.
			var amazon_iap = com.amazon.device.iap.cpt.AmazonIapV2UnityAndroid.Instance;
			
			var skus = new com.amazon.device.iap.cpt.SkusInput();			
			skus.Skus = new System.Collections.Generic.List<string>();
			foreach(AndroidSkus.Sku sku in AndroidSkus.skus)
				skus.Skus.Add(sku.SKU);
			var requestId = amazon_iap.GetProductData(skus);
			ListnersAdded = true;
		}
	}

	/// <summary>
	/// Set by OnAmazonGetUserData ("ERROR" on failure) and overwritten by each Amazon purchase
	/// response; it is sent as amazon_id during verification.
	/// </summary>
	public string amazon_user_id = string.Empty;
	public void AmazonInit()
	{
		Debug.Log("amazon store init");
		if(ListnersAdded)
			return;

		if(NativePlugin.IsAmazon())
		{			
			var amazon_iap = com.amazon.device.iap.cpt.AmazonIapV2UnityAndroid.Instance;		
			
			// Starts empty; OnAmazonProductData adds SKU details to it.
			MyInventory = new OnePF.Inventory();
			
			amazon_iap.AddGetUserDataResponseListener(new com.amazon.device.iap.cpt.GetUserDataResponseDelegate(OnAmazonGetUserData));
			amazon_iap.AddPurchaseResponseListener(new com.amazon.device.iap.cpt.PurchaseResponseDelegate(OnAmazonPurchase));
			amazon_iap.AddGetProductDataResponseListener(new com.amazon.device.iap.cpt.GetProductDataResponseDelegate(OnAmazonProductData));
			amazon_iap.AddGetPurchaseUpdatesResponseListener(new com.amazon.device.iap.cpt.GetPurchaseUpdatesResponseDelegate(OnAmazonPurchaseData));
			var requestUser = amazon_iap.GetUserData();
		}
	}
	
	/// <summary>
	/// Marks billing ready and starts an inventory query with no SKU list before notifying
	/// listeners; the result arrives later in queryInventorySucceededEvent.
	/// </summary>
	void billingSupportedEvent() {
		_isInited = true;
		Debug.Log("billingSupportedEvent");
		OnePF.OpenIAB.queryInventory();
		if(OnConnectionSuccess != null)
			OnConnectionSuccess();
	}

	void billingNotSupportedEvent (string error) {
		Debug.Log("billingNotSupportedEvent: " + error);
		if(OnConnectionError != null)
			OnConnectionError();
	}

	public bool IsRequestingInventory = false;
	/// <summary>
	/// A null inventory keeps the previous MyInventory. The loop breaks after one item, so each
	/// call replays at most the first owned purchase.
	/// </summary>
	void queryInventorySucceededEvent (OnePF.Inventory inventory) {
		Debug.Log("queryInventorySucceededEvent: " + inventory);
		if(inventory != null)
			MyInventory = inventory;

		IsRequestingInventory = false;
		if(MyInventory != null)
		{
			if(OnInventorySuccess != null)
				OnInventorySuccess();

			foreach(OnePF.Purchase pur in MyInventory.GetAllPurchases())
			{
				ContinuePausedPurchase(pur.Sku);
				break;
			}
		}
	}

	/// <summary>
	/// Sends a purchase already in MyInventory through purchaseSucceededEvent again, so it is
	/// re-verified and consumed. Does nothing if the SKU has no purchase. MyInventory must be
	/// non-null.
	/// </summary>
	public void ContinuePausedPurchase(string sku)
	{
		OnePF.Purchase pur = MyInventory.GetPurchase(sku);
		if(pur != null)
			purchaseSucceededEvent(pur);
	}

	void queryInventoryFailedEvent (string error) {
		Debug.Log("queryInventoryFailedEvent: " + error);
		MyInventory = null;
		IsRequestingInventory = false;
	}

	/// <summary>
	/// Read later by OnAndroidVerifyResponse, AmazonConsume and OnAndroidSocketPurchaseSuccess;
	/// each of them uses whichever purchase succeeded most recently.
	/// </summary>
	OnePF.Purchase lastPurchase;
	void purchaseSucceededEvent (OnePF.Purchase purchase) {
		// Converts an iOS store id back to the game SKU, e.g. "Xa" becomes "X", so inventory
		// lookups and the server form use the game SKU.
		if(purchase.Sku.EndsWith("a"))
			purchase.Sku = purchase.Sku.Substring(0, purchase.Sku.Length-1);

		_purchasePending = string.Empty;
		lastPurchase = purchase;
		Debug.Log("purchaseSucceededEvent: " + purchase.Serialize());
		SendWebRequest(purchase);
	}
	
	WebFormRequest wwwRequest;
	/// <summary>
	/// Posts an 11-field form from a new GameObject to /androidbilling/verify.
	/// OnAndroidVerifyResponse receives the reply and destroys that GameObject; wwwRequest refers
	/// only to the latest request.
	/// </summary>
	void SendWebRequest(OnePF.Purchase purchase)
	{
		GameObject go = new GameObject("wwwform_" + purchase.Sku);
		wwwRequest = go.AddComponent<WebFormRequest>();
		wwwRequest.zendAction = "/androidbilling/verify";
		wwwRequest.fields = new WebFormRequest.Field[11];
		wwwRequest.fields[0] = new WebFormRequest.Field{ name = "user_id", value = SAUser.USER_DB_ID.ToString() };

		// Field 1 holds the purchase JSON on Android and the app receipt on iOS ("0" if the
		// receipt is empty); otherwise it stays unset.
		if(NativePlugin.IsAndroid())
			wwwRequest.fields[1] = new WebFormRequest.Field{ name = "originalJson", value = purchase.OriginalJson };
		else if(NativePlugin.IsIOS())
		{
			string receipt = NativePlugin.GetReceipt();
			wwwRequest.fields[1] = new WebFormRequest.Field{ name = "originalJson", value = string.IsNullOrEmpty(receipt) ? "0" : receipt };
		}

		wwwRequest.fields[2] = new WebFormRequest.Field{ name = "signature", value = string.IsNullOrEmpty(purchase.Signature) ? "0" : purchase.Signature };
		wwwRequest.fields[3] = new WebFormRequest.Field{ name = "sku", value = purchase.Sku };

		// Price and currency come from MyInventory, so the details for this SKU must already be
		// loaded when a purchase is verified.
		OnePF.SkuDetails sku = MyInventory.GetSkuDetails(purchase.Sku);
		wwwRequest.fields[4] = new WebFormRequest.Field{ name = "price", value = sku.PriceValue };
		wwwRequest.fields[5] = new WebFormRequest.Field{ name = "price_default", value = "0" };
		wwwRequest.fields[6] = new WebFormRequest.Field{ name = "currency", value = sku.CurrencyCode };
		wwwRequest.fields[7] = new WebFormRequest.Field{ name = "platform", value = NativePlugin.GetPlatformID().ToString() };
		wwwRequest.fields[8] = new WebFormRequest.Field{ name = "orderId", value = purchase.OrderId };
		wwwRequest.fields[9] = new WebFormRequest.Field{ name = "amazon_id", value = NativePlugin.IsAmazon() ? SAAndroidBilling.Instance.amazon_user_id : "0" };
		wwwRequest.fields[10] = new WebFormRequest.Field{ name = "refund", value = purchase.PurchaseState.ToString() };
		wwwRequest.OnResponse += OnAndroidVerifyResponse;
		wwwRequest.Send();
	}

	/// <summary>
	/// Hides the first SpinerDialog found, if there is one; exceptions are swallowed and logged
	/// only in debug mode.
	/// </summary>
	void HideSpinerDialog()
	{	
		try{
			SpinerDialog obj = GameObject.FindObjectOfType<SpinerDialog>();
			if(obj != null)
				obj.Hide();
		}
		catch(System.Exception)
		{
			if(SniperArena.APP_DEBUGMODE)
				Debug.Log("SpinerDialog not found");
		}
	}
	
	/// <summary>
	/// Clears the pending state. Error code 7 starts an inventory query, and a successful query
	/// replays the first owned purchase.
	/// </summary>
	void purchaseFailedEvent (int errorCode, string errorMessage) {
		_purchasePending = string.Empty;
		lastPurchase = null;
		Debug.Log("purchaseFailedEvent: " + errorMessage);
		if(errorCode == 7)
		{
			RequestInventory();
		}
		HideSpinerDialog();
	}

	/// <summary>
	/// After OpenIAB consumes the purchase, asks the socket server to check the SKU; the success
	/// handler unsubscribes itself when it fires.
	/// </summary>
	void consumePurchaseSucceededEvent (OnePF.Purchase purchase) {		
		Debug.Log("consumePurchaseSucceededEvent: " + purchase);	
		SocketServerLink.Instance.OnAndroidPurchaseSuccess += OnAndroidSocketPurchaseSuccess;
		SocketServerLink.Instance.CheckAndroidPurchase(purchase.Sku);
	}
	
	void consumePurchaseFailedEvent (string error) {
		Debug.Log("consumePurchaseFailedEvent: " + error);
	}
	
	/// <summary>
	/// Releases and destroys the request object first. A response whose success flag cannot be read
	/// returns without consuming. A false flag hides the spinner, and only the "Request To AppStore
	/// failed" message stops there; any other failure still consumes the purchase. Analytics run
	/// only on success.
	/// </summary>
	void OnAndroidVerifyResponse(SimpleJSON.JSONNode node)
	{
		wwwRequest.OnResponse -= OnAndroidVerifyResponse;
		GameObject.Destroy(wwwRequest.gameObject);
		bool success = false;
		try
		{
			success = node["success"].AsBool;
			if(!node["success"].AsBool)
			{
				if(SniperArena.APP_DEBUGMODE)
					Debug.LogError(node["message"].Value);
				HideSpinerDialog();
				if(node["message"].Value == "Request To AppStore failed")
					return;
			}
		}
		catch(System.Exception)
		{
			return;
		}
		// Amazon purchases are fulfilled through AmazonConsume, which also triggers the socket
		// check; all others go through OpenIAB consumeProduct.
		if(NativePlugin.IsAmazon())
			AmazonConsume(lastPurchase);
		else
			OnePF.OpenIAB.consumeProduct(lastPurchase);
		if(success) {
			try
			{
				// Any exception here, such as missing details or a price float.Parse rejects, is
				// swallowed so reporting cannot break the flow.
				OnePF.SkuDetails sku = MyInventory.GetSkuDetails(lastPurchase.Sku);
				var myParams = new System.Collections.Generic.Dictionary<string, object>();
				myParams["mygame_packagename"] = sku.Sku;
				
				FB.AppEvents.LogPurchase(float.Parse(sku.PriceValue), sku.CurrencyCode, myParams);

				System.Collections.Generic.Dictionary<string, string> eventValues = new System.Collections.Generic.Dictionary<string, string>();
				eventValues.Add("af_revenue", sku.PriceValue);
				// "crystals" when the SKU contains that word, "dollars" for every other SKU.
				eventValues.Add("af_content_type", sku.Sku.Contains("crystals") ? "crystals" : "dollars");
				eventValues.Add("af_content_id", sku.Sku);
				eventValues.Add("af_currency", sku.CurrencyCode);
				eventValues.Add("af_quantity", "1");
				eventValues.Add("af_order_id", lastPurchase.OrderId);
				AppsFlyer.trackRichEvent("af_purchase", eventValues);
			}
			catch(System.Exception)
			{
				//avoid error
			}
		}
	}

	/// <summary>
	/// A SKU containing "dollars" in any letter case plays get_money; every other SKU plays
	/// get_gems.
	/// </summary>
	void OnAndroidSocketPurchaseSuccess()
	{
		SocketServerLink.Instance.OnAndroidPurchaseSuccess -= OnAndroidSocketPurchaseSuccess;
		HideSpinerDialog();
		if(lastPurchase.Sku.ToLower().Contains("dollars"))
			Sounds.menu.PlaySound("get_money");
		else
			Sounds.menu.PlaySound("get_gems");
	}
	
	/// <summary>
	/// Returns on web builds and while a query is in flight. IsRequestingInventory is cleared by
	/// the OpenIAB success and failure handlers, or on Amazon by OnAmazonPurchaseData. The SKU list
	/// is used only by the OpenIAB query.
	/// </summary>
	public void RequestInventory()
	{		
		if(NativePlugin.IsWeb())
			return;

		if(IsRequestingInventory)
			return;

		IsRequestingInventory = true;
		System.Collections.Generic.List<string> gameSkus = new System.Collections.Generic.List<string>();
		foreach (AndroidSkus.Sku b in AndroidSkus.skus) 
		{
			gameSkus.Add(b.SKU);
		}

		Debug.Log("Querying inventory");

		if(NativePlugin.IsAmazon())
			AmazonGetPurchaseUpdates();
		else
			OnePF.OpenIAB.queryInventory(gameSkus.ToArray());
	}	

	/// <summary>
	/// Records the SKU as pending before starting the store flow. The result arrives in
	/// purchaseSucceededEvent or purchaseFailedEvent, or on Amazon in OnAmazonPurchase.
	/// </summary>
	public void Purchase(string sku)
	{
		_purchasePending = sku;
		if(NativePlugin.IsAmazon())
			AmazonPurchase(sku);
		else
			OnePF.OpenIAB.purchaseProduct(sku, string.Empty);
	}

	void UpdateStoreData()
	{
	}
	/// <summary>
	/// When resuming on Google builds, refreshes the inventory, so an owned purchase is replayed
	/// through queryInventorySucceededEvent.
	/// </summary>
	void OnApplicatiobPause(bool pause)
	{
		if(!pause && NativePlugin.IsGoogle())
			RequestInventory();
	}

	#region AMAZON
	/// <summary>
	/// Reports the receipt, stored in OrderId, as FULFILLED, then asks the socket server to check
	/// the SKU, as consumePurchaseSucceededEvent does for OpenIAB.
	/// </summary>
	void AmazonConsume(OnePF.Purchase p)
	{	
		var amazon_iap = com.amazon.device.iap.cpt.AmazonIapV2UnityAndroid.Instance;		
		var input = new com.amazon.device.iap.cpt.NotifyFulfillmentInput();
		input.ReceiptId = p.OrderId;
		input.FulfillmentResult = "FULFILLED";		
		amazon_iap.NotifyFulfillment(input);
		SocketServerLink.Instance.OnAndroidPurchaseSuccess += OnAndroidSocketPurchaseSuccess;
		SocketServerLink.Instance.CheckAndroidPurchase(p.Sku);
	}
	void AmazonPurchase(string sku)
	{
		var amazon_iap = com.amazon.device.iap.cpt.AmazonIapV2UnityAndroid.Instance;
	
		var skuInput = new com.amazon.device.iap.cpt.SkuInput();
		skuInput.Sku = sku;		
		var requestId = amazon_iap.Purchase(skuInput);
	}	
	/// <summary>
	/// Its response is handled by OnAmazonPurchaseData.
	/// </summary>
	void AmazonGetPurchaseUpdates()
	{
		var amazon_iap = com.amazon.device.iap.cpt.AmazonIapV2UnityAndroid.Instance;
	
		var skuInput = new com.amazon.device.iap.cpt.ResetInput();
		skuInput.Reset = true;		
		var requestId = amazon_iap.GetPurchaseUpdates(skuInput);
	}
	

	private void OnAmazonGetUserData( com.amazon.device.iap.cpt.GetUserDataResponse args )
	{
		if(args.Status == "SUCCESSFUL")
		{
			amazon_user_id = args.AmazonUserData.UserId;			
			Debug.Log("Amazon user id: " + amazon_user_id);
		}
		else
		{
			amazon_user_id = "ERROR";			
			Debug.Log("Amazon user id error: " + args.Status);
		}
	}
	
	/// <summary>
	/// Turns the Amazon receipt into an OnePF.Purchase with the receipt id as OrderId, so the
	/// shared verify path can use it. Pending state and lastPurchase change whatever the status,
	/// but only SUCCESSFUL responses are sent for verification.
	/// </summary>
	private void OnAmazonPurchase( com.amazon.device.iap.cpt.PurchaseResponse args )
	{
		OnePF.Purchase purchase = new OnePF.Purchase();
		purchase.OrderId = args.PurchaseReceipt.ReceiptId;
		purchase.Sku = args.PurchaseReceipt.Sku;
		purchase.OriginalJson = args.PurchaseReceipt.ToJson();
		purchase.PurchaseState = 0;
		purchase.PurchaseTime = args.PurchaseReceipt.PurchaseDate;
		
		amazon_user_id = args.AmazonUserData.UserId;

		string status = args.Status;
		
		_purchasePending = string.Empty;
		lastPurchase = purchase;
		Debug.Log("Amazon purchase " + status + ", " + purchase.Serialize());
		if(status == "SUCCESSFUL") {
			SendWebRequest(purchase);
		}
	}

	/// <summary>
	/// Stores details for products not yet in MyInventory, then requests purchase updates;
	/// MyInventory must already exist from AmazonInit.
	/// </summary>
	private void OnAmazonProductData( com.amazon.device.iap.cpt.GetProductDataResponse args )
	{
		_isInited = true;
		string requestId = args.RequestId;		
		System.Collections.Generic.Dictionary<string,com.amazon.device.iap.cpt.ProductData> productDataMap = args.ProductDataMap;
		System.Collections.Generic.List<string> skus = args.UnavailableSkus;
		string status = args.Status;

		foreach(com.amazon.device.iap.cpt.ProductData p in productDataMap.Values)
		{
			OnePF.SkuDetails sku = new OnePF.SkuDetails();
			sku.Sku = p.Sku;
			sku.Price = p.Price;
			sku.Title = p.Title;

			sku.PriceValue = p.Price;
			// Splits the price at its first digit: "$0.99" gives CurrencyCode "$" and PriceValue
			// "0.99". If the price starts with a digit or has none, CurrencyCode stays unset and
			// PriceValue is the whole string.
			int firstNumberIndex = sku.PriceValue.IndexOfAny(new char[] {'0','1','2','3','4','5','6','7','8','9'});
			if(firstNumberIndex > 0)
			{				
				sku.CurrencyCode = sku.PriceValue.Substring(0,firstNumberIndex);
				sku.PriceValue = sku.PriceValue.Substring(firstNumberIndex);
			}

			if(!MyInventory.HasDetails(sku.Sku))			
				MyInventory.AddSkuDetails(sku);
		}

		Debug.Log("Amazon product data " + status + ", " + MyInventory);

		AmazonGetPurchaseUpdates();
	}
	
	private void OnAmazonPurchaseData( com.amazon.device.iap.cpt.GetPurchaseUpdatesResponse args )
	{		
		string RequestId = args.RequestId;
		string userId = args.AmazonUserData.UserId;
		string marketPlace = args.AmazonUserData.Marketplace;
		string status = args.Status;
		bool hasMore = args.HasMore;
		// A SUCCESSFUL response erases every purchase from MyInventory.
		if(status == "SUCCESSFUL")
		{
			var Purchases = MyInventory.GetAllPurchases();
			foreach(OnePF.Purchase p in Purchases)
			{
				MyInventory.ErasePurchase(p.Sku);
			}			
		}

		foreach(com.amazon.device.iap.cpt.PurchaseReceipt p in args.Receipts)
		{
			OnePF.Purchase purchase = new OnePF.Purchase();
			purchase.Sku = p.Sku;
			purchase.OrderId = p.ReceiptId;
			purchase.PurchaseTime = p.PurchaseDate;
			purchase.OriginalJson = p.ToJson();
			purchase.PurchaseState = 0;
		}

		// Ends the query started by RequestInventory, then replays at most the first purchase left
		// in MyInventory.
		IsRequestingInventory = false;
		Debug.Log("Amazon purchase data " + status + ", " + MyInventory);
		foreach(OnePF.Purchase pur in MyInventory.GetAllPurchases())
		{
			ContinuePausedPurchase(pur.Sku);
			break;
		}
	}
	#endregion
}
