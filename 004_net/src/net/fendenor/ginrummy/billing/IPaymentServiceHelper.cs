/*
 * Declares two payment backend calls: fetch products for a user, and verify a purchase. Each has
 * its own success delegate and an optional ErrorCallback.
 */
namespace net.fendenor.ginrummy.billing
{
  public delegate void SuccessCallbackForPaymentProducts(PaymentProductsResponse response);
  public delegate void SuccessCallbackForVerifyProduct(VerifyProductResponse response);

  public interface IPaymentServiceHelper
  {
    /// <summary>
    /// ErrorCallback resolves to the parameterless delegate in this namespace, so a failure reaches
    /// the caller without any error details.
    /// </summary>
    void RequestPaymentProducts(string userId, SuccessCallbackForPaymentProducts successCallback = null, ErrorCallback errorCallback = null);
    void VerifyPurchasedProduct(PaymentVerificationRequest info, SuccessCallbackForVerifyProduct successCallback = null, ErrorCallback errorCallback = null);
  }
}
