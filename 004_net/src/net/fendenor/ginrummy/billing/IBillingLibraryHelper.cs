using BillingUnityLibraries.helpers;
using BillingUnityLibraries.callbacks;

namespace net.fendenor.ginrummy.billing
{
  /// <summary>
  /// Billing failure callback with no detail attached.
  /// </summary>
  public delegate void ErrorCallback();

  /** 
   * Base Interface of Billing library helper instances.
   */ 
  public interface IBillingLibraryHelper
  {

    /// <summary>
    /// Each operation is split into Start and Finish: Start begins the store call and Finish passes
    /// the result to the callback.
    /// </summary>
    void ConfigureHelper();

    /**
     * Starts process of initialize.
     * result will be taken by an initialize result callback */
    void StartInitialize( BillingConfig config, InitializeResultCallback callback );

    /**
     * Finishes process of initialize - sends result to observers 
     */
    void FinishInitialize( InitializeResultCallback callback, bool result );

    /**
     * Starts process of query products to get currency and pricing information */
    void StartQueryInventory( string[] productIds, QueryInventoryResultCallback callback );

    /**
     * Finishes process of query products - sends result to observers */
    void FinishQueryInventory( QueryInventoryResultCallback callback );

    /**
     * Starts purchase process */
    void StartPurchase( DeveloperPayload payload, PurchaseSuccessCallback success, PurchaseFailCallback fail );

    /**
     * Finishes purchase process */
    void FinishPurchase( PurchaseSuccessCallback success, PurchaseFailCallback fail );

    /** 
     * Starts retry purchase process 
     */
    void StartRetry();

    /** Consumes purchased product, marks it for a new purchase operation on the marketplace. 
     */
    void ConsumePurchase( string transactionId );

    /** 
     * Asks if initialization was successful. 
     */
    bool IsInitializationSuccessful();

  }
}
