/*
 * Contracts for in-app purchase handling. A custom purchase exposes its product ID and records a
 * PurchaseResolutionType outcome. Processors receive purchases, and the default processor also
 * checks SKUs and finishes completed results.
 */
namespace GoogleMobileAds.Api {
    public interface ICustomInAppPurchase {
        string ProductId { get; }
        void RecordResolution(PurchaseResolutionType resolution);
    }
    
    public enum PurchaseResolutionType {
        Failure,
        Success,
        Cancelled,
        InvalidProduct
    }

    public interface ICustomInAppPurchaseProcessor {
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }

    public interface IDefaultInAppPurchaseProcessor {
        string AndroidPublicKey { get; }
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);
        bool IsValidPurchase(string sku);
    }

    public interface IInAppPurchaseResult {
        string ProductId { get; }
        void FinishPurchase();
    }
}
