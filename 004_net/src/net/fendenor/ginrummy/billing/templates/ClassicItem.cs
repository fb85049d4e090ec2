/*
 * Drives one purchasable coin package row in the buy-coins list. Assigning Product fills the price
 * and amount labels and moves the amount label depending on whether an old amount is shown. Each
 * enable resets the row to local x 1500 and rebinds the buy button to Classic.view. ShowItem then
 * slides the row to x 0 with a delay based on its index, and HideItem snaps it back. An optional
 * gift box shakes through an Animator trigger fired by a repeating coroutine, which OnDisable
 * stops.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.billing.templates;
using TMPro;

namespace net.fendenor.ginrummy.billing.templates
{
    public class ClassicItem: MonoBehaviour, IBuyCoinsItem
    {
        [SerializeField]
        private TextMeshProUGUI flamaTitle;
        [SerializeField]
        private TextMeshProUGUI priceText;
        [SerializeField]
        private TextMeshProUGUI amountText;
        [SerializeField]
        private TextMeshProUGUI oldAmountText;
        [SerializeField]
        private Image leftFlama;
        [SerializeField]
        private Image rightFlama;
        [SerializeField]
        private Image giftBoxHolder;
        [SerializeField]
        private GameObject giftBox;
        [SerializeField]
        private Animator giftBoxAnimator;
        [SerializeField]
        private Button buyButton;

        private ProxyProduct product;
        private IEnumerator giftCoroutine;
        private Tweener anim;
        private const float StartX = 1500;

        private void OnEnable()
        {
            // Placing the row at StartX on every enable lets ShowItem slide it in again whenever
            // the list is reopened.
            transform.localPosition = new Vector3(StartX, transform.localPosition.y, 0);
            SetBuyButtonListener();
        }

        private void OnDisable()
        {
            if (giftCoroutine != null)
            {
                StopCoroutine(giftCoroutine);
            }
        }

        private void SetBuyButtonListener()
        {
            // Clearing first stops repeated enables from stacking handlers that would report
            // several presses per tap.
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(() =>
            {
                Classic.view.BuyButtonPressedFromItem(this);
            });
        }

        public ProxyProduct Product
        {
            get
            {
                return product;
            }
            set
            {
                product = value;
                RefreshProductView();
            }
        }

        private void RefreshProductView()
        {
            // A null product leaves all labels as they were.
            if (product == null)
            {
                return;
            }
            priceText.text = product.PriceFormattedWithCurrency;
            amountText.text = product.Amount;

            Vector3 amountCurrentPosition = amountText.transform.localPosition;
            // With no old amount the label is hidden and the amount sits at y 1.7; with one shown,
            // the amount moves to y -8.8.
            if (product.OldAmount == null || product.OldAmount.Length <= 0)
            {
                oldAmountText.gameObject.SetActive(false);
                amountText.transform.localPosition = new Vector3(amountCurrentPosition.x, 1.7f, amountCurrentPosition.z);
            }
            else
            {
                oldAmountText.text = product.OldAmount;
                oldAmountText.gameObject.SetActive(true);
                amountText.transform.localPosition = new Vector3(amountCurrentPosition.x, -8.8f, amountCurrentPosition.z);
            }
        }

        public GameObject GameObject
        {
            get
            {
                return gameObject;
            }
        }

        public void ShowItem(int index)
        {
            // Staggered by index: item 2 waits 0.3 + 0.2 = 0.5 s, then moves for 0.5 s with an
            // OutBack overshoot of 0.8.
            anim = transform.DOLocalMoveX(0, 0.5f).SetDelay(0.3f + 0.1f * index).SetEase(Ease.OutBack);
            anim.easeOvershootOrAmplitude = 0.8f;
        }

        public void HideItem()
        {
            if (anim != null)
            {
                // Completing jumps the tween to its end first, so a running tween cannot overwrite
                // the position set below.
                anim.Complete();
            }
            transform.localPosition = new Vector3(StartX, transform.localPosition.y, 0);
        }

        public void SetDiscountColor(Color color)
        {
            // Both flame images are optional; the colour is applied only when both are assigned.
            if (leftFlama != null && rightFlama != null)
            {
                leftFlama.color = color;
                rightFlama.color = color;
            }
        }

        public void SetDiscountText(string title)
        {
            if (Product != null && Product.Discount != null && Product.Discount.Length > 0)
            {
                // With Discount "20%", title "Sale" gives "Sale\n20% OFF" and an empty title gives
                // "20% OFF"; with no discount the title is left unchanged.
                flamaTitle.text = (string.IsNullOrEmpty(title)) ? $"{Product.Discount} OFF" : $"{title}\n{Product.Discount} OFF";
            }
        }

        public void SetFreeChipText(string chipAmount)
        {
            flamaTitle.text = $"{chipAmount}\n<size=32>FREE COINS</size>";
        }

        public void SetGiftBox (bool isActive, int index)
        {
            giftBox.SetActive(isActive);
            giftBoxHolder.enabled = isActive;

            int hash = Animator.StringToHash("Shake");
            // The coroutine is stored even when the box is inactive, so OnDisable has a reference
            // to stop; index delays the first shake.
            giftCoroutine =  AnimateGiftBox(index, hash);
            if (isActive)
            {
                StartCoroutine(giftCoroutine);
            }
        }

        private IEnumerator AnimateGiftBox(int index, int hash)
        {
            // Example: index 3 waits 1.5 s before the first shake, then shakes every 3.5 s until
            // the coroutine is stopped.
            yield return new WaitForSeconds(index * 0.5f);
            while (true)
            {
                if (giftBoxAnimator != null)
                { 
                    giftBoxAnimator.SetTrigger(hash);
                }
                yield return new WaitForSeconds(3.5f); 
            }
        }
    }
}
