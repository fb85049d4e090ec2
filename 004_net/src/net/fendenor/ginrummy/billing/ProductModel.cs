/*
 * Keeps the four product groups, default coins, default gems, offers and double coins, as
 * dictionaries keyed by product identifier. Each group is first filled from payment-service
 * products, replacing its previous contents. SetBillingProducts then attaches store billing data
 * to every matching entry. Sorted views copy a group into a fresh array ordered by ascending
 * virtual amount on each access. Lookups by id, by needed amount and by sort position are built on
 * those views.
 */
using System;
using System.Collections.Generic;
using BillingUnityLibraries.callbacks;
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy.billing {
    public class ProductModel {
        private Dictionary<string, ProxyProduct> offerProductDictionary = new Dictionary<string, ProxyProduct>();
        private Dictionary<string, ProxyProduct> defaultCoinProductDictionary = new Dictionary<string, ProxyProduct>();
        private Dictionary<string, ProxyProduct> defaultGemProductDictionary = new Dictionary<string, ProxyProduct>();
        private Dictionary<string, ProxyProduct> doubleCoinsProductDictionary = new Dictionary<string, ProxyProduct>();

        public ProductModel() { }

        public Dictionary<string, ProxyProduct> DefaultCoinProducts {
            get {
                return defaultCoinProductDictionary;
            }
        }

        public Dictionary<string, ProxyProduct> DefaultGemProducts {
            get {
                return defaultGemProductDictionary;
            }
        }

        public ProxyProduct[] SortedDefaultCoinProducts {
            get {
                return SortDefaultCoinProducts();
            }
        }

        public ProxyProduct[] SortedDefaultGemProducts {
            get {
                return SortDefaultGemProducts();
            }
        }

        /// <summary>
        /// Each setter clears only its own group before refilling, so the other groups keep their
        /// entries and attached billing data.
        /// </summary>
        public void SetDefaultPaymentCoinProducts(PaymentProduct[] paymentProducts) {
            defaultCoinProductDictionary.Clear();
            SetPaymentProducts(paymentProducts, defaultCoinProductDictionary);
        }

        public void SetDefaultPaymentGemProducts(PaymentProduct[] paymentProducts) {
            defaultGemProductDictionary.Clear();
            SetPaymentProducts(paymentProducts, defaultGemProductDictionary);
        }

        public void SetOfferPaymentProducts(PaymentProduct[] paymentProducts) {
            offerProductDictionary.Clear();
            SetPaymentProducts(paymentProducts, offerProductDictionary);
        }

        public void SetDoubleCoinsProductDictionary(PaymentProduct[] paymentProducts) {
            doubleCoinsProductDictionary.Clear();
            SetPaymentProducts(paymentProducts, doubleCoinsProductDictionary);
        }

        /// <summary>
        /// A null array leaves the already cleared dictionary empty.
        /// </summary>
        private void SetPaymentProducts(PaymentProduct[] paymentProducts, Dictionary<string, ProxyProduct> productDictionary) {
            if (paymentProducts == null) {
                return;
            }

            foreach (PaymentProduct paymentProduct in paymentProducts) {
                // The key test uses store_id, and a new proxy has no billing product, so its
                // Identifier is also store_id and the two agree. A repeated store_id replaces the
                // stored payment data but keeps the existing proxy and any billing product already
                // attached.
                if (!productDictionary.ContainsKey(paymentProduct.store_id)) {
                    var proxyProduct = new ProxyProduct(paymentProduct);
                    productDictionary.Add(proxyProduct.Identifier, proxyProduct);
                } else {
                    productDictionary[paymentProduct.store_id].PaymentProduct = paymentProduct;
                }
            }
        }

        /// <summary>
        /// A billing product whose id appears in several groups is attached to each of them, and
        /// ids found in no group are ignored. Because lookup is by the same key, the proxy's
        /// Identifier stays equal to its dictionary key after attaching.
        /// </summary>
        public void SetBillingProducts(BillingUnityLibraries.BillingProduct[] billingProducts) {
            if (billingProducts == null) {
                return;
            }

            foreach (BillingUnityLibraries.BillingProduct billingProduct in billingProducts) {
                if (defaultCoinProductDictionary.ContainsKey(billingProduct.Identifier)) {
                    defaultCoinProductDictionary[billingProduct.Identifier].BillingProduct = billingProduct;
                }

                if (defaultGemProductDictionary.ContainsKey(billingProduct.Identifier)) {
                    defaultGemProductDictionary[billingProduct.Identifier].BillingProduct = billingProduct;
                }

                if (offerProductDictionary.ContainsKey(billingProduct.Identifier)) {
                    offerProductDictionary[billingProduct.Identifier].BillingProduct = billingProduct;
                }

                if (doubleCoinsProductDictionary.ContainsKey(billingProduct.Identifier)) {
                    doubleCoinsProductDictionary[billingProduct.Identifier].BillingProduct = billingProduct;
                }
            }
        }

        /// <summary>
        /// Builds a new array on every call, so callers that loop over the result fetch it once
        /// into a local first. An empty group yields an empty array, not null.
        /// </summary>
        private ProxyProduct[] SortDefaultCoinProducts() {
            int count = defaultCoinProductDictionary.Count;
            ProxyProduct[] sortedArray = new ProxyProduct[count];

            if (count == 0) {
                return sortedArray;
            }

            defaultCoinProductDictionary.Values.CopyTo(sortedArray, 0);
            // Ascending by virtual amount; Array.Sort is not stable, so products with equal
            // amounts can appear in either order.
            Array.Sort(sortedArray, delegate(ProxyProduct x, ProxyProduct y) {
                return x.AmountInLong.CompareTo(y.AmountInLong);
            });

            return sortedArray;
        }

        private ProxyProduct[] SortDefaultGemProducts() {
            int count = defaultGemProductDictionary.Count;
            ProxyProduct[] sortedArray = new ProxyProduct[count];

            if (count == 0) {
                return sortedArray;
            }

            defaultGemProductDictionary.Values.CopyTo(sortedArray, 0);
            Array.Sort(sortedArray, delegate(ProxyProduct x, ProxyProduct y) {
                return x.AmountInLong.CompareTo(y.AmountInLong);
            });

            return sortedArray;
        }

        /// <summary>
        /// Clears all groups but leaves the dictionary instances in place, so references obtained
        /// through DefaultCoinProducts or DefaultGemProducts see the emptied contents.
        /// </summary>
        public void Reset() {
            defaultCoinProductDictionary.Clear();
            defaultGemProductDictionary.Clear();
            offerProductDictionary.Clear();
            doubleCoinsProductDictionary.Clear();
        }

        /// <summary>
        /// A new array on each access in dictionary enumeration order, unsorted; it has zero length
        /// when the group is empty.
        /// </summary>
        public ProxyProduct[] GetDoubleCoinsProducts {
            get {
                var values = new ProxyProduct[doubleCoinsProductDictionary.Count];
                doubleCoinsProductDictionary.Values.CopyTo(values, 0);
                return values;
            }
        }

        /// <summary>
        /// Coin ids are looked up in default coins, then offers, then double coins, and the first
        /// hit wins. Null, empty or unknown ids return null.
        /// </summary>
        public ProxyProduct GetProxyCoinProductWithId(string productId) {
            if (string.IsNullOrEmpty(productId)) {
                return null;
            }
            ProxyProduct product = null;
            defaultCoinProductDictionary.TryGetValue(productId, out product);

            if(product == null) {
                offerProductDictionary.TryGetValue(productId, out product);
            }

            if (product == null) {
                doubleCoinsProductDictionary.TryGetValue(productId, out product);
            }

            return product;
        }

        /// <summary>
        /// Gem lookup covers only the default gem group.
        /// </summary>
        public ProxyProduct GetProxyGemProductWithId(string productId) {
            if (string.IsNullOrEmpty(productId)) {
                return null;
            }

            ProxyProduct product = null;
            defaultGemProductDictionary.TryGetValue(productId, out product);

            return product;
        }

        /// <summary>
        /// Picks the cheapest product that covers the need. Example: amounts 1000, 5000 and 20000
        /// with need 3000 return the 5000 product. With need 50000 none qualifies and the loop
        /// ends.
        /// </summary>
        public ProxyProduct GetProxyCoinProductWithNeededChipAmount(long neededChipAmount) {
            ProxyProduct[] productArray = SortedDefaultCoinProducts;
            int length;
            if ((length = productArray.Length) == 0) {
                return null;
            }

            for (int i = 0; i < length; i++) {
                ProxyProduct proxyProduct = productArray[i];
                if (proxyProduct.AmountInLong >= neededChipAmount) {
                    return proxyProduct;
                }
            }

            // When no product reaches the needed amount, the largest one is returned rather than
            // null; null comes only from an empty group.
            return productArray[length - 1];
        }

        public ProxyProduct GetProxyGemProductWithNeededGemAmount(long neededGemAmount) {
            ProxyProduct[] productArray = SortedDefaultGemProducts;
            int length;
            if ((length = productArray.Length) == 0) {
                return null;
            }

            for (int i = 0; i < length; i++) {
                ProxyProduct proxyProduct = productArray[i];
                if (proxyProduct.AmountInLong >= neededGemAmount) {
                    return proxyProduct;
                }
            }

            return productArray[length - 1];
        }

        /// <summary>
        /// Returns the product's index in the ascending coin order, matched by ordinal Identifier
        /// comparison. A null product, an empty group or an unmatched id gives -1.
        /// </summary>
        public int GetProxyCoinProductSortOrder(ProxyProduct product) {
            int result = -1;
            if (product == null) {
                return result;
            }

            ProxyProduct[] productArray = SortedDefaultCoinProducts;
            int length;
            if ((length = productArray.Length) == 0) {
                return result;
            }

            for (int i = 0; i < length; i++) {
                ProxyProduct proxyProduct = productArray[i];
                if (string.Equals(product.Identifier, proxyProduct.Identifier)) {
                    return i;
                }
            }

            return result;
        }

        /// <summary>
        /// Same as the coin version, but indexed into the sorted gem group.
        /// </summary>
        public int GetProxyGemProductSortOrder(ProxyProduct product) {
            int result = -1;
            if (product == null) {
                return result;
            }

            ProxyProduct[] productArray = SortedDefaultGemProducts;
            int length;
            if ((length = productArray.Length) == 0) {
                return result;
            }

            for (int i = 0; i < length; i++) {
                ProxyProduct proxyProduct = productArray[i];
                if (string.Equals(product.Identifier, proxyProduct.Identifier)) {
                    return i;
                }
            }

            return result;
        }

        /// <summary>
        /// Index counterpart of GetProxyCoinProductWithNeededChipAmount. Example: amounts 1000,
        /// 5000 and 20000 give 1 for need 3000 and 2 for need 50000. Only an empty group gives -1.
        /// </summary>
        public int GetProxyCoinProductSortOrderWithNeededChipAmount(long neededChipAmount) {
            ProxyProduct[] productArray = SortedDefaultCoinProducts;
            int length;
            if ((length = productArray.Length) == 0) {
                return -1;
            }

            for (int i = 0; i < length; i++) {
                ProxyProduct proxyProduct = productArray[i];
                if (proxyProduct.AmountInLong >= neededChipAmount) {
                    return i;
                }
            }

            return length - 1;
        }

        /// <summary>
        /// Gem counterpart: the first index whose amount covers the need, else the last index, or
        /// -1 when the group is empty.
        /// </summary>
        public int GetProxyGemProductSortOrderWithNeededGemAmount(long neededGemAmount) {
            ProxyProduct[] productArray = SortedDefaultGemProducts;
            int length;
            if ((length = productArray.Length) == 0) {
                return -1;
            }

            for (int i = 0; i < length; i++) {
                ProxyProduct proxyProduct = productArray[i];
                if (proxyProduct.AmountInLong >= neededGemAmount) {
                    return i;
                }
            }

            return length - 1;
        }
    }
}
