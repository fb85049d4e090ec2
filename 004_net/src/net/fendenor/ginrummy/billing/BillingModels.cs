/*
 * Defines the data shapes for the billing flow: JsonUtility-serializable classes that mirror the
 * payment service's product, campaign and verification replies, plus the purchase payload carried
 * through the store. PaymentVerificationRequest is the only class here without [Serializable]. It
 * captures a store transaction's fields at construction, parses the payload JSON into a
 * DeveloperPayload, and tracks a retry budget that starts at MaxRetryCount. JsonUtility maps
 * public fields by name, so the snake_case fields must match the JSON keys exactly.
 */
namespace net.fendenor.ginrummy.billing
{
    using gaminglib.util;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class DeveloperPayload
    {
        public string productId;
        public string userId;
        public string campaignName;

        public DeveloperPayload()
        {
        }

        public override string ToString()
        {
            // Writes the three public fields as a JSON object, the same shape GetPayload in
            // PaymentVerificationRequest reads back.
            return JsonUtility.ToJson(this);
        }
    }

    [Serializable]
    public class PaymentProductsResponse
    {
        public PaymentProducts products;
        public PaymentCampaign campaign;
    }

    [Serializable]
    public class PaymentProducts
    {
        public PaymentProductDefaults defaults;
        public PaymentProductDoubleCoins double_coins;
    }

    [Serializable]
    public class PaymentProductDefaults
    {
        public List<PaymentProduct> coins;
        public List<PaymentProduct> gems;
    }

    [Serializable]
    public class PaymentProductDoubleCoins
    {
        public List<PaymentProduct> coins;
    }

    [Serializable]
    public class PaymentProduct
    {
        public int product_id;
        public string store_id;
        public float price;
        public string currency;
        public string title;
        public string old_title;
        public long virtual_amount;
        public string discount;

        public PaymentProduct() { }

        public PaymentProduct(string storeId)
        {
            store_id = storeId;
        }

        public string Price
        {
            // A zero price is treated as unknown and returns null, so callers can tell it apart
            // from a real price. Any other value is formatted with the current culture, so 4.99
            // may print as 4,99.
            get { return price == 0 ? null : price.ToString(); }
        }
    }

    [Serializable]
    public class PaymentCampaign
    {
        public string name;
        public string popup_url;
        public string icon_url;
        public int countdown;
        public List<String> products_popup;
        public PaymentCampaignMessage message;

        public PaymentCampaign() { }

        /// <summary>
        /// A campaign counts as usable only when a popup URL arrived; no other field is checked.
        /// </summary>
        public bool IsValid() { return popup_url != null; }
    }

    [Serializable]
    public class PaymentCampaignMessage
    {
        public string header;
        public string description;
        public string button;
    }

    public class PaymentVerificationRequest
    {
        /// <summary>
        /// Starting value of retryCount; IsFirstTrial compares against it.
        /// </summary>
        public const int MaxRetryCount = 15;

        public readonly String transactionId;
        public readonly String productId;
        public readonly String receipt;
        public readonly String signature;
        public readonly long time;
        public readonly DeveloperPayload payload;
        public bool retry;
        public readonly string marketUserId;
        /// <summary>
        /// Remaining verification retries. VerifyPurchasedProductCommand decrements it before each
        /// rescheduled attempt and stops rescheduling once it reaches zero.
        /// </summary>
        public int retryCount;

        public PaymentVerificationRequest(string marketUserId, string transactionId, string productId, string payload,
            string transactionInfo, string signature, bool retry)
        {
            this.marketUserId = marketUserId;
            // The cast happens before the division, so the integer division truncates; for
            // example, 12345 becomes 12.
            this.time = (long)CommonUtil.GetUnixTimestamp() / 1000;
            this.productId = productId;
            this.transactionId = transactionId;
            this.receipt = transactionInfo;
            this.retry = retry;
            this.signature = signature;
            // productId must be assigned before this call, because GetPayload falls back to
            // this.productId when the payload JSON has none.
            this.payload = GetPayload(payload);
            this.retryCount = MaxRetryCount;
        }

        public string UserId {
            // The payload object is never null after construction, but userId can be null when the
            // payload JSON had none.
            get { return payload.userId; }
        }

        public string OrderId
        {
            get { return GetOrderId(); }
        }

        public bool IsFirstTrial {
            // True until the first decrement of retryCount, which happens when a verification
            // retry is scheduled.
            get { return retryCount == MaxRetryCount;}
        }

        public override string ToString()
        {
            return String.Format("transactionId={0} productId={1} userId={2} retry={3} time={4} payload={5} signature={6} receipt={7} marketUserId={8}", transactionId, productId, UserId, retry, time, payload.ToString(),
                signature, receipt, marketUserId);
        }

        private String GetOrderId()
        {
            try {
                // The receipt is read as JSON with an orderId field. A receipt that parses but
                // lacks orderId returns null rather than the transactionId fallback.
                TransactionInfo transactionInfo = JsonUtility.FromJson<TransactionInfo>(receipt);
                return transactionInfo.orderId;
            } catch(Exception) {
                return transactionId;
            }
            
        }

        private DeveloperPayload GetPayload(string payloadJson)
        {
            DeveloperPayload dp = null;

            try
            {
                // Parse exceptions are swallowed, and a null result is replaced below, so the
                // returned payload is never null.
                dp = JsonUtility.FromJson<DeveloperPayload>(payloadJson);
            }
            catch(Exception){ }

            if (dp == null)
            {
                dp = new DeveloperPayload();
            }

            // A missing productId is filled from the request; for example, payload {"userId":"u1"}
            // for product coins_1 ends with productId coins_1.
            if (dp.productId == null)
            {
                dp.productId = productId;
            }

            return dp;
        }
    }

    [Serializable]
    public class VerifyProductResponse
    {
        public ProductVerifyStatus status;
        public String message;
    }

    [Serializable]
    public class TransactionInfo
    {
        public string orderId;
    }
}
