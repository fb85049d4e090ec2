/*
 * Talks to the payment web service over the injected HTTP client: it fetches the product catalogue
 * for the user and platform, and posts purchase receipts for verification. Both requests store
 * their callbacks in fields shared by the instance, and OnHttpSuccess routes the response by
 * checking which success callback is set, products first. Responses are parsed with JsonUtility,
 * and unparsable ones are treated as errors. When no error callback is given for a products
 * request, a bundled JSON resource is parsed and handed to the success callback instead.
 */
using System;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using UnityEngine;
using UnityEngine.Networking;

namespace net.fendenor.ginrummy.billing
{
	public class PaymentServiceHelper : IPaymentServiceHelper
	{
		[Inject]
		public IHttpClient httpClient { get; set; }

		[Inject]
		public AppModel appModel { get; set; }

		[Inject]
		public IPeakLogger logger { get; set; }

		private const string PAYMENT_SERVICE_IOS_PLATFORM_KEY = "ios";
		private const string PAYMENT_SERVICE_GET_PRODUCTS_END_POINT = "get_products";
		private const string PAYMENT_SERVICE_VERIFY_PRODUCT_END_POINT = "verify";
		private const string PAYMENT_SERVICE_GET_PRODUCTS_FALLBACK_JSON = "Billing/PaymentProductsFallback";

		private SuccessCallbackForPaymentProducts successCallbackForPaymentProducts;
		private SuccessCallbackForVerifyProduct successCallbackForVerifyProduct;
		private ErrorCallback errorCallback;

		public PaymentServiceHelper() { }

		/// <summary>
		/// Overwrites the stored callbacks, including errorCallback, so a later call of either
		/// request replaces what an earlier one registered.
		/// </summary>
		public void RequestPaymentProducts(string userId, SuccessCallbackForPaymentProducts successCallback = null, ErrorCallback errorCallback = null) {
			this.successCallbackForPaymentProducts = successCallback;
			this.errorCallback = errorCallback;

			string url = string.Format("{0}/{1}/{2}/{3}", appModel.PaymentUrl, PAYMENT_SERVICE_GET_PRODUCTS_END_POINT, GetPlatform(), userId);

			HttpRequest request = new HttpRequest.PeakBuilder(url, RequestMethod.GET)
				.AddHeader("token", appModel.web_token)
				.EnableLog()
				.Build();
			httpClient.Send(request, new net.fendenor.gaminglib.http.SuccessCallback(OnHttpSuccess), new net.fendenor.gaminglib.http.ErrorCallback(OnHttpError));
		}

		public void VerifyPurchasedProduct(PaymentVerificationRequest info, SuccessCallbackForVerifyProduct successCallback = null, ErrorCallback errorCallback = null) {
			this.successCallbackForVerifyProduct = successCallback;
			// Passing no error callback here clears any error callback stored by an earlier
			// request, because the null default is stored as well.
			this.errorCallback = errorCallback;

			string url = string.Format("{0}/{1}/{2}", appModel.PaymentUrl, PAYMENT_SERVICE_VERIFY_PRODUCT_END_POINT, GetPlatform());

				HttpRequest.Builder requestBuilder = new HttpRequest.PeakBuilder(url, RequestMethod.POST)
					.AddHeader("token", appModel.web_token)
					.AddFormField("uid", info.UserId)
					.AddFormField("time", info.time.ToString())
					.AddFormField("payload", info.payload.ToString())
					.AddFormField("retry", info.retry ? "1" : "0")
					.EnableLog();
				// Receipt fields depend on the store. Amazon Android sends amazon_user_id and
				// purchase_token, other Android builds send json and signature, and anything else
				// sends receipt and transaction_id. The same info.receipt value fills whichever
				// field applies.
				if (BuildInfo.isAndroid()) {
					if (BuildInfo.isAmazonMarket()) {
						requestBuilder.AddFormField("amazon_user_id", info.marketUserId)
							.AddFormField("purchase_token", info.receipt);
					} else {
						requestBuilder.AddFormField("json", info.receipt)
							.AddFormField("signature", info.signature);
					}
				} else {
					requestBuilder.AddFormField("receipt", info.receipt)
						.AddFormField("transaction_id", info.transactionId);
				}
			HttpRequest request = requestBuilder.Build();
			httpClient.Send(request, new net.fendenor.gaminglib.http.SuccessCallback(OnHttpSuccess), new net.fendenor.gaminglib.http.ErrorCallback(OnHttpError));
		}

		public void OnHttpSuccess(HttpResponse response) {
			// Once set, the products callback field is not cleared in this class, so it is checked
			// before the verify callback on every later success.
			if (successCallbackForPaymentProducts != null) {
				TryToParsePaymentProductsResponse(response);
			} else if (successCallbackForVerifyProduct != null) {
				TryToParseVerifyProductResponse(response);
			}

		}

		public void OnHttpError(HttpError error) {
			OnError(error.Text);
		}

		private void TryToParsePaymentProductsResponse(HttpResponse response) {
			PaymentProductsResponse paymentResponse = null;
			// Parse exceptions are swallowed so that non-JSON bodies fall through to OnError with
			// the null result instead of propagating.
			try {
				paymentResponse = JsonUtility.FromJson<PaymentProductsResponse>(response.Text);
			} catch(Exception) {
				// payment service could return html content
			}

			if (paymentResponse != null) {
				successCallbackForPaymentProducts(paymentResponse);
			} else {
				OnError("Unexpected payment product service response.");
			}
		}

		private void TryToParseVerifyProductResponse(HttpResponse response) {
			VerifyProductResponse verifyProductResponse = null;
			try {
				verifyProductResponse = JsonUtility.FromJson<VerifyProductResponse>(response.Text);
			} catch(Exception) {
				// payment service could return html content
			}

			if (verifyProductResponse != null) {
				successCallbackForVerifyProduct(verifyProductResponse);
			} else {
				OnError("Unexpected payment product service response.");
			}
		}

		private void OnError(string message) {
			logger.W(message);

			// The caller's error callback, when present, fully replaces the fallback. Without one,
			// a products request is answered from the Resources text asset
			// Billing/PaymentProductsFallback. A verify request without one only logs the warning.
			if (errorCallback != null) {
				errorCallback();
			} else if (successCallbackForPaymentProducts != null) {
				logger.W("Couldn't get products from payment service. Fallback JSON products will be used.");
				TextAsset data = Resources.Load(PAYMENT_SERVICE_GET_PRODUCTS_FALLBACK_JSON) as TextAsset;
				PaymentProductsResponse response = JsonUtility.FromJson<PaymentProductsResponse>(data.text);
				successCallbackForPaymentProducts(response);
			}
				
		}

		/// <summary>
		/// Android builds use the lowercased DeviceType name as the platform path segment; every
		/// other build uses "ios".
		/// </summary>
		private string GetPlatform() {
			if (BuildInfo.isAndroid()) {
				return BuildInfo.DeviceType.ToString().ToLower();
			} else {
				return PAYMENT_SERVICE_IOS_PLATFORM_KEY;
			}
		}
	}
}
