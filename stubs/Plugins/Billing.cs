// Stand-in for the Android billing and iOS StoreKit plug-ins: purchases answer unpaid unless AndroidInAppPurchaseManager.PayPurchases is set.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public enum GooglePurchaseState {
	PURCHASED = 0,
	CANCELED = 1,
	REFUNDED = 2
}

public class GooglePurchaseTemplate {
	public GooglePurchaseState state;
	public string SKU;
	public string orderId;
	public string developerPayload;
	public string originalJson;
	public string signature;
}

public class GoogleProductTemplate {
	public string SKU;
	public string price = string.Empty;
}

public class GoogleInventory {
	internal readonly List<GooglePurchaseTemplate> owned = new List<GooglePurchaseTemplate>();

	/// <summary>
	/// A copy, so a consume made while walking it (the real one answers later) does not disturb the walk.
	/// </summary>
	public IEnumerable<GooglePurchaseTemplate> purchases { get { return owned.ToArray(); } }
	readonly Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();

	/// <summary>
	/// No price ever comes from a store here. Any SKU, retrieved or not, gets an entry whose price
	/// is empty, whereas the plug-in fills prices from Google Play's product details.
	/// </summary>
	public GoogleProductTemplate GetProductDetails(string sku) {
		GoogleProductTemplate p;
		if(!products.TryGetValue(sku, out p)) {
			p = new GoogleProductTemplate();
			p.SKU = sku;
			products[sku] = p;
		}
		return p;
	}
}

public class BillingResult {
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;

	public bool isFailure { get { return response != 0; } }

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null) {
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager> {
	/// <summary>
	/// False: every purchase answers unpaid. Only a test sets it true.
	/// </summary>
	public static bool PayPurchases = false;

	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;

	public GoogleInventory inventory { get; private set; }
	int orders;

	public AndroidInAppPurchaseManager() {
		inventory = new GoogleInventory();
	}

	/// <summary>
	/// The setup result is raised before loadStore returns, so handlers must be added first. Google
	/// Play's billing service answers setup only after it connects.
	/// </summary>
	public void loadStore() {
		Debug.Log("Billing: store connected");
		Raise(ActionBillingSetupFinished, new BillingResult(0, "Setup successful"));
	}

	public void retrieveProducDetails() {
		Raise(ActionRetrieveProducsFinished, new BillingResult(0, "Products loaded"));
	}

	/// <summary>
	/// A paid purchase is kept in the inventory until consumed; its originalJson names the product and the payload.
	/// </summary>
	public void purchase(string sku, string developerPayload) {
		if(!PayPurchases) {
			Debug.Log("Billing: purchase of " + sku + " not paid");
			Raise(ActionProductPurchased, new BillingResult(1, "User cancelled"));
			return;
		}
		GooglePurchaseTemplate p = new GooglePurchaseTemplate();
		p.state = GooglePurchaseState.PURCHASED;
		p.SKU = sku;
		p.developerPayload = developerPayload;
		p.orderId = "GPA.0000-" + (++orders);
		p.originalJson = "{\"orderId\":" + PluginSettings.Quote(p.orderId) + ",\"productId\":" + PluginSettings.Quote(sku)
			+ ",\"purchaseState\":0,\"developerPayload\":" + PluginSettings.Quote(developerPayload) + "}";
		// The signature is a plain SHA-256 hash of originalJson, so it will not verify with the
		// app's public key, unlike Google Play's RSA signature.
		using(SHA256 sha = SHA256.Create()) {
			p.signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(p.originalJson)));
		}
		inventory.owned.Add(p);
		Debug.Log("Billing: purchased " + sku + " (" + p.orderId + ")");
		Raise(ActionProductPurchased, new BillingResult(0, "Purchase successful", p));
	}

	public void consume(string sku) {
		GooglePurchaseTemplate p = inventory.owned.Find(x => x.SKU == sku);
		if(p == null) {
			Raise(ActionProductConsumed, new BillingResult(8, "Item not owned"));
			return;
		}
		inventory.owned.Remove(p);
		Debug.Log("Billing: consumed " + sku);
		Raise(ActionProductConsumed, new BillingResult(0, "Consume successful", p));
	}

	static void Raise(Action<BillingResult> handler, BillingResult result) {
		if(handler != null) {
			handler(result);
		}
	}
}

public class ISN_Error {
	public int code;
	public string description;
}

public class ISN_Result {
	public bool IsSucceeded;
	public ISN_Error error;
}

public enum InAppPurchaseState {
	Purchased,
	Restored,
	Deferred,
	Failed
}

public class IOSStoreKitResponse {
	public InAppPurchaseState state;
	public string productIdentifier;
	public string receipt;
}

/// <summary>
/// The iOS store is never started by the scripts; only its types are needed.
/// </summary>
public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager> {
#pragma warning disable CS0067
	public event Action<ISN_Result> OnStoreKitInitComplete;
#pragma warning restore CS0067
}
