/*
 * Shows one coin pack in the shop list and slides it into place. Assigning Product refreshes the
 * price, amount, old amount and discount tag texts. It also moves the amount label depending on
 * whether an old amount exists. OnEnable parks the item at x 1200, and a caller runs
 * MoveToTargetPosition as a coroutine to slide it to x 0.
 */
using System;
using System.Collections;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy.billing
{
    public class BuyCoinsItem : MonoBehaviour
    {
        [SerializeField]
        public TextMeshProUGUI amountText = null;

        [SerializeField]
        public TextMeshProUGUI oldAmountText = null;

        [SerializeField]
        public TextMeshProUGUI packTagText = null;

        [SerializeField]
        public TextMeshProUGUI priceText = null;

        /// <summary>
        /// The tag text as set in the scene, captured on the first refresh so the "%" placeholder
        /// is still there for later products.
        /// </summary>
        private string initialPackTagText;
        private ProxyProduct product;
        const float startX = 1200.0f;

        public ProxyProduct Product
        {
            get
            {
                return product;
            }
            set
            {
                product = value;
                RefreshProductInfo();
            }
        }

        void OnEnable()
        {
            transform.localPosition = new Vector3(startX, transform.localPosition.y, 0);
        }

        public IEnumerator MoveToTargetPosition()
        {
            var initialPosition = transform.localPosition;
            var move = new PeakCoroutine((t) =>
            {
                // Each step lerps from the starting position toward x 0 at the current y. At t =
                // 0.5, an item that started at 1200 sits at x 600.
                transform.localPosition = Vector3.Lerp(initialPosition, new Vector3(0, transform.localPosition.y, 0), t);
            });
            yield return ViewUtil.BaseCoroutine<object>(move, 0.5f, null, null, null);
        }

        void RefreshProductInfo()
        {
            if (initialPackTagText == null)
            {
                initialPackTagText = this.packTagText.text;
            }
            if (product != null)
            {
                this.priceText.text = product.PriceFormattedWithCurrency;
                this.amountText.text = product.Amount;
                this.oldAmountText.text = product.OldAmount;

                if (product.Discount != null && product.Discount.Length > 0) 
                {
                    // A tag of "Save %" with Discount "20" shows "Save 20". A null or empty
                    // discount leaves the tag text as it is.
                    this.packTagText.text = initialPackTagText.Replace("%", product.Discount);
                }

            }

            Vector3 pos = this.amountText.transform.localPosition;
            // With no old amount, the old amount label is hidden and the amount label is raised to
            // y 1.7. With one, the amount label drops to y -8.8.
            if (product == null || product.OldAmount == null || product.OldAmount.Length <= 0)
            {
                this.oldAmountText.gameObject.SetActive(false);
                this.amountText.transform.localPosition = new Vector3(pos.x, 1.7f, pos.z);
            }
            else
            {
                this.oldAmountText.gameObject.SetActive(true);
                this.amountText.transform.localPosition = new Vector3(pos.x, -8.8f, pos.z);
            }
        }
    }
}
