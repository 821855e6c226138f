using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour,IStoreListener {
	// Unity IAP objects 
	private static IStoreController m_StoreController; 
	/// <summary>
	/// Static, so the store connection outlives this component. Awake only starts initialization
	/// while no controller is set.
	/// </summary>
	private static IExtensionProvider m_StoreExtensionProvider;


	// Product identifiers for all products capable of being purchased: 
	// "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
	// counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
	// also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)
	public static string ProductUnlockBasic = "unlock_basic";
	public static string ProductNoAd = "no_ad";
	public static string ProductBeer = "beer";
	private static string kProductNameAppleSubscription = "com.example.countryballgame";
	private static string kProductNameGooglePlaySubscription = "com.example.countryballgame";

	public static CodeStage.AntiCheat.ObscuredTypes.ObscuredString purchased;
	/// <summary>
	/// IDs are appended on every ProcessPurchase with no duplicate check, so a restored or repeated
	/// delivery adds the same ID again.
	/// </summary>
	public static List<string> purchasedList = new List<string>();

	void Awake() {
		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null)
		{
			// Begin to configure our connection to Purchasing
			InitializePurchasing(); 
		}
	}

	/// <summary>
	/// Requires OnInitialized to have run. An ID the store does not know returns "N/A".
	/// </summary>
	public string getPrice(string productID) {
		Product p = m_StoreController.products.WithID(productID);
		if(p == null) {
			return "N/A";
		}
		return m_StoreController.products.WithID(productID).metadata.localizedPriceString;
	}
	
	public void InitializePurchasing() 
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}
		
		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		
		// Only these two IDs are registered with the store. As non-consumables, their receipts
		// persist and can be restored.
		builder.AddProduct(ProductUnlockBasic, ProductType.NonConsumable);
		builder.AddProduct(ProductBeer, ProductType.NonConsumable);
		
		// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
		// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}
	
	
	private bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
	
	//  
	// --- IAP Actions ---
	//

	// Purchase
	public void BuyProductID(string productId) {
		// The purchase result arrives later, in ProcessPurchase or OnPurchaseFailed.
		if (IsInitialized()) {
			Product product = m_StoreController.products.WithID(productId);

			if (product != null && product.availableToPurchase) {
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase(product);
			}
			else {
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else {
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}
	/// <summary>
	/// Any exception, including a call before initialization while m_StoreController is null, is
	/// logged and reported as not purchased.
	/// </summary>
	public static bool checkIfPurchased(string productID) {
		try {
			Product product = m_StoreController.products.WithID(productID);
			return product != null && product.hasReceipt;
		}
		catch (System.Exception ex) {
			MonoBehaviour.print("skip error\n" + ex.Message);
		}

		return false;
	}

	/// <summary>
	/// Built once, so every restore call passes the same callback.
	/// </summary>
	static System.Action<bool> _RestorePurchases;
	
	// 還原購買
	public void RestorePurchases() {
		// If Purchasing has not yet been set up ...
		if (!IsInitialized()) {
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}
		
		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.OSXPlayer) {
			Debug.Log("RestorePurchases started ...");
			
			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.

			IAppleExtensions bb = apple;
			if(_RestorePurchases == null) {
				_RestorePurchases = (result) => {
					// The first phase of restoration. If no more responses are received on ProcessPurchase then 
					// no purchases are available to be restored.
					Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				};
			}
			bb.RestoreTransactions(_RestorePurchases);
		}
		else {
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
	
	//  
	// --- IStoreListener
	//

	// 初始化完成
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Debug.Log("OnInitialized: PASS");
		
		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;

		Debug.Log(getPrice("test"));
	}
	
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	// 收到購買回報。買完後呼叫，先回報成功。
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Ordinal comparison, so IDs must match exactly, including case.
		if (string.Equals(args.purchasedProduct.definition.id, ProductUnlockBasic, System.StringComparison.Ordinal)) {
			purchasedList.Add(ProductUnlockBasic);
		}
		else if (string.Equals(args.purchasedProduct.definition.id, ProductNoAd, System.StringComparison.Ordinal)) {
			purchasedList.Add(ProductNoAd);
		}
		else if (string.Equals(args.purchasedProduct.definition.id, ProductBeer, System.StringComparison.Ordinal)) {
			purchasedList.Add(ProductBeer);
		}
		else {
			// An unrecognized ID is only logged. The event below still fires and Complete is still
			// returned.
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}

		// Listeners on "purchase" are notified after every delivery, including restores.
		MainEventListener.Trigger("purchase");

		// Complete tells the store the transaction is finished, so it is not delivered again as
		// pending.
		return PurchaseProcessingResult.Complete;
	}
	
	
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
		// this reason with the user to guide their troubleshooting actions.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
