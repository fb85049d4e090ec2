/*
 * Carries a store purchase's transaction id, receipt data, receipt signature and optional product
 * id as read-only values passed to OnSuccessfulPurchase. The three-argument constructor leaves
 * ProductId null, and neither constructor validates its arguments.
 */
namespace Wellezo.Metrics.Analytics
{
    public class TransactionInfo
    { 
        public TransactionInfo(string transactionId, string receiptData, string receiptSignature)
        {
            TransactionId = transactionId;
            ReceiptData = receiptData;
            ReceiptSignature = receiptSignature;
        }

        public TransactionInfo(string transactionId, string receiptData, string receiptSignature, string productId)
        {
            TransactionId = transactionId;
            ReceiptData = receiptData;
            ReceiptSignature = receiptSignature;
            ProductId = productId;
        }

        public string TransactionId { get; private set; }
        public string ReceiptData { get; private set; }
        public string ReceiptSignature { get; private set; }
        public string ProductId { get; private set; }
    }
}
