/*
 * Runs Android in-app purchases as a chain of callbacks. Init connects billing, then loads
 * products; only then is the controller ready. A purchase first gets a transaction ID from the
 * server and then buys with that ID as the payload. It then consumes the item and sends the
 * purchase JSON and signature back to the server for verification. isBuying allows one purchase at
 * a time, and skuCache carries the SKU between steps.
 */
using System;
using UnityEngine;

namespace IxnoVex {
	public class IapController {
		private static IapController _instance = null;
		private static bool instantiated;
		/// <summary>
		/// Created lazily on first access and kept for the rest of the session.
		/// </summary>
		public static IapController instance {
			get {
				if(!instantiated) {
					_instance = new IapController();
					instantiated = true;
				}
				return _instance;
			}
		}

		/// <summary>
		/// inited means Init got past the network check; ready means products were retrieved. buy
		/// needs both.
		/// </summary>
		bool inited;
		bool ready;
		IxnoVexCallBack OnInitCompleted;
		IxnoVexCallBack OnTransactionCompleted;
		bool isBuying;
		string skuCache;
		string devPayload;

		public void Init(IxnoVexCallBack onInitCompleted, IxnoVexCallBack onTransactionCompleted) {
			// With no network, nothing is subscribed and inited stays false, so later buy calls
			// are ignored.
			if(Application.internetReachability == NetworkReachability.NotReachable) {
				return;
			}
			OnInitCompleted = onInitCompleted;
			OnTransactionCompleted = onTransactionCompleted;
			
			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
			AndroidInAppPurchaseManager.instance.loadStore();
			
			inited = true;
		}
		
		void OnStoreKitInitComplete (ISN_Result result) {
			IOSInAppPurchaseManager.instance.OnStoreKitInitComplete -= OnStoreKitInitComplete;
			if(result.IsSucceeded) {
				inited = true;
			} else {
				Debug.Log ("StoreKit Init Failed.  Error code: " + result.error.code + "\n" + "Error description:" + result.error.description);
			}
		}
		
		void OnTransactionComplete (IOSStoreKitResponse response)
		{
			switch (response.state) {
			case InAppPurchaseState.Purchased:
			{
				ElbeTix.PlayerProfile.verifyTransaction(devPayload, response.productIdentifier, response.receipt, string.Empty, OnTransactionVerified);
				break;
			}
			case InAppPurchaseState.Restored: 
			{
				ElbeTix.PlayerProfile.verifyTransaction(devPayload, response.productIdentifier, response.receipt, string.Empty, OnTransactionVerified);
				break;
			}
			case InAppPurchaseState.Deferred: 
			{
				OnTransactionCompleted("Purchase deferred", null); 
				break;
			}
			case InAppPurchaseState.Failed: 
			{
				OnTransactionCompleted("Failed to purchase", null); 
				break;
			}
			}
		}
		
		public void buy(string sku) {
			if(!inited || isBuying) {
				return;
			}
			if(!ready) {
				OnTransactionCompleted("Store not connected", null);
				return;
			}
			
			// The lock is taken before the server request; each later failure or verification
			// result releases it.
			isBuying = true;
			skuCache = sku;
			ElbeTix.PlayerProfile.getTransactionID(sku, OnTransactionIdReceived);
		}

		/// <summary>
		/// The callback is replaced only when a purchase can start, so a blocked call leaves the
		/// previous callback in place.
		/// </summary>
		public void buy(string sku, IxnoVexCallBack onTransactionCompleted) {
			if(!inited || isBuying) {
				return;
			}
			this.OnTransactionCompleted = onTransactionCompleted;
			buy(sku);
		}
		
		/// <summary>
		/// If the server gives no ID, the purchase lock is released and the error reported.
		/// </summary>
		void OnTransactionIdReceived(string error, string message) {
			if(error == null && message != null) {
				// The server's transaction ID becomes the developer payload of the store purchase.
				AndroidInAppPurchaseManager.instance.purchase(skuCache, message);
			} else {
				isBuying = false;
				OnTransactionCompleted(error, null);
			}
		}
		
		/// <summary>
		/// Returns an empty string until products are loaded, so the UI can show no price before
		/// then.
		/// </summary>
		public string getPriceString(string sku) {
			if(!ready) {
				return string.Empty;
			}
			GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(sku);
			return product.price;
		}
		
		void OnBillingConnected(BillingResult result) {
			if(result.isFailure) {
				OnInitCompleted("Failed to connect billing", null);
				return;
			}
			// Product details are requested only after billing connects; their arrival makes the
			// controller ready.
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
		}
		
		void OnRetriveProductsFinised(BillingResult result)  {
			if(result.isFailure) {
				OnInitCompleted("Failed to retrieve product info", null);
				return;
			}
			
			ready = true;
			OnInitCompleted(null, null);
			
			// Leftover purchases in state 0 are consumed at startup. Each goes through consumption
			// and verification, so OnTransactionCompleted can fire without a buy call.
			foreach(GooglePurchaseTemplate o in AndroidInAppPurchaseManager.instance.inventory.purchases) {
				if((int)o.state == 0) {
					AndroidInAppPurchaseManager.instance.consume(o.SKU);
				}
			}
		}

		void OnProductPurchased(BillingResult result) {
			if(result.isFailure) {
				// Response code 7 leads to consuming the cached SKU instead of reporting failure,
				// so the flow continues to verification.
				if(result.response == 7) {
					AndroidInAppPurchaseManager.instance.consume(skuCache);
				} else {
					isBuying = false;
					OnTransactionCompleted("Failed to purchase", null);
				}
				return;
			}
			
			if((int)result.purchase.state == 0) {
				AndroidInAppPurchaseManager.instance.consume(result.purchase.SKU);
			} else {
				isBuying = false;
				OnTransactionCompleted("Failed to purchase", null);
			}
		}
		
		void OnProductConsumed(BillingResult result) {
			if(result.isFailure) {
				isBuying = false;
				OnTransactionCompleted("Failed to consume", null);
				return;
			}
			
			// The payload and product ID are read back from the purchase's own JSON; surrounding
			// quotes and backslashes are stripped from the serialized values before they are sent.
			var json = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(result.purchase.originalJson);
			string devPayload = json["developerPayload"].ToString().Replace("\"",string.Empty).Replace("\\",string.Empty);
			string sku = json["productId"].ToString().Replace("\"",string.Empty).Replace("\\",string.Empty);
			ElbeTix.PlayerProfile.verifyTransaction(devPayload, sku, result.purchase.originalJson, result.purchase.signature, OnTransactionVerified);
		}
		
		void OnTransactionVerified(string error, string message) {
			if(error != null) {
				OnTransactionCompleted(error, null);
			}
			else {
				OnTransactionCompleted(null, message.Replace("\"",string.Empty));
			}
			// The lock is released only after the caller has been notified.
			isBuying = false;
		}
	}
}
