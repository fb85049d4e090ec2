/*
 * Combines a payment-service product with an optional store billing product behind one read-only
 * interface. Identifier, Price and Currency come from the billing product once one is attached,
 * and from the payment product otherwise. Amount texts, discount, payment product id and the
 * numeric virtual amount always come from the payment product, which the constructor ensures is
 * never null.
 */
using BillingUnityLibraries;
using net.fendenor.gaminglib.util;
namespace net.fendenor.ginrummy.billing {
    public class ProxyProduct {
        private PaymentProduct paymentProduct;
        private BillingProduct billingProduct;

        /// <summary>
        /// A null payment product is replaced by a new empty PaymentProduct, so the getters below
        /// can read its fields without null checks.
        /// </summary>
        public ProxyProduct(PaymentProduct paymentProduct = null, BillingProduct billingProduct = null) {
            this.billingProduct = billingProduct;
            this.paymentProduct = paymentProduct;

            if (this.paymentProduct == null) {
                this.paymentProduct = new PaymentProduct();
            }
        }

        /// <summary>
        /// Write-only; ProductModel uses it to refresh service data for a repeated store id while
        /// keeping the attached billing product.
        /// </summary>
        public PaymentProduct PaymentProduct {
            set {
                this.paymentProduct = value;
            }
        }

        public BillingProduct BillingProduct {
            get {
                return this.billingProduct;
            }
            set {
                this.billingProduct = value;
            }
        }

        /// <summary>
        /// Falls back to the payment product's store_id when no billing product is attached;
        /// ProductModel relies on both values being the same string when it uses this as a key.
        /// </summary>
        public string Identifier {
            get {
                if (this.billingProduct != null) {
                    return this.billingProduct.Identifier;
                }
                return this.paymentProduct.store_id;
            }
        }

        public string Price {
            get {
                if (this.billingProduct != null) {
                    return this.billingProduct.Price;
                }
                return this.paymentProduct.Price;
            }
        }

        public string Currency {
            get {
                if (this.billingProduct != null) {
                    return this.billingProduct.Currency;
                }
                return this.paymentProduct.currency;
            }
        }

        public string PriceFormattedWithCurrency {
            get {
                return CommonUtil.FormatCurrencyByCurrencySymbol(this.Price, this.Currency);
            }
        }

        /// <summary>
        /// Amount is the payment product's title text; the numeric value used for sorting is
        /// AmountInLong.
        /// </summary>
        public string Amount {
            get {
                return this.paymentProduct.title;
            }
        }

        public string OldAmount {
            get {
                return this.paymentProduct.old_title;
            }
        }

        public string Discount {
            get {
                return this.paymentProduct.discount;
            }
        }

        public string PaymentProductId {
            get {
                return this.paymentProduct.product_id.ToString();
            }
        }

        public long AmountInLong {
            get {
                return this.paymentProduct.virtual_amount;
            }
        }

        /// <summary>
        /// Case-sensitive substring test on the payment product's store_id, not on Identifier; a
        /// store_id containing "gem" anywhere counts as a gem product.
        /// </summary>
        public bool isGem() {
            return this.paymentProduct.store_id.Contains("gem");
        }

        public static bool isGemWithProductId(string productId) {
            return productId.Contains("gem");
        }
    }
}
