/*
 * Shows one gem pack in the shop's gem tab. The Product setter fills price, amount, an optional
 * struck-through old amount and an optional save ribbon, and the buy button reports this item to
 * the shop view through Classic.view. Classic moves items with ShowItem and HideItem, which slide
 * the item in from a parked x position and send it back there.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.billing.templates
{
    public class ClassicGemItem : MonoBehaviour, IBuyGemsItem
    {
        [SerializeField]
        private GameObject saveRibbon;
        
        [SerializeField]
        private TextMeshProUGUI saveRibbonText;

        [SerializeField]
        private TextMeshProUGUI amountText;
        
        [SerializeField]
        private TextMeshProUGUI oldAmountText;
        
        [SerializeField]
        private GameObject oldAmountLine;

        [SerializeField]
        private TextMeshProUGUI priceText;

        [SerializeField]
        private Button buyButton;
        
        private ProxyProduct product;

        private Tweener anim;
        
        /// <summary>
        /// Local x where the item is parked on enable and on HideItem; ShowItem tweens from here.
        /// </summary>
        private const float StartX = 1500f;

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

        private void OnEnable()
        {
            transform.localPosition = new Vector3(StartX, transform.localPosition.y, 0);
            SetBuyButtonListener();
        }

        private void SetBuyButtonListener()
        {
            // Clearing first keeps repeated enables from stacking click handlers, each of which
            // would start its own purchase.
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(() => { Classic.view.BuyButtonPressedFromGemItem(this);});
        }
        
        private void RefreshProductView()
        {
            // A null product leaves the previous texts as they were.
            if (product == null)
            {
                return;
            }

            priceText.text = product.PriceFormattedWithCurrency;
            amountText.text = product.Amount + " GEMS";
            
            // The old amount and its line appear only for a non-empty OldAmount; the ribbon below
            // likewise needs a non-empty Discount.
            if (product.OldAmount != null && product.OldAmount.Length > 0)
            {
                oldAmountText.text = product.OldAmount + " GEMS";
                oldAmountText.gameObject.SetActive(true);
                oldAmountLine.SetActive(true);
            }
            else
            {
                oldAmountText.gameObject.SetActive(false);
                oldAmountLine.SetActive(false);
            }
            
            if (product.Discount != null && product.Discount.Length > 0)
            {
                saveRibbonText.text = string.Format("{0} SAVE", product.Discount);
                saveRibbonText.gameObject.SetActive(true);
                saveRibbon.SetActive(true);
            }
            else
            {
                saveRibbonText.gameObject.SetActive(false);
                saveRibbon.SetActive(false);
            }
        }

        public void ShowItem(int index, int totalItems)
        {
            // The parent width minus 60 is split evenly. Example: a 1000-wide parent with 4 items
            // gives width 235 and targets 20, 265, 510 and 755, each slot its width plus 10 right
            // of the previous one, with start delays of 0.3 to 0.6 seconds.
            var width = (transform.parent.GetComponent<RectTransform>().rect.width - 60f) / totalItems;
            GetComponent<RectTransform>().sizeDelta = new Vector2(width, transform.parent.GetComponent<RectTransform>().rect.height);
            float targetPosition = width * index + (20 + index * 10);
            anim = transform.DOLocalMoveX(targetPosition, 0.5f)
                .SetDelay(0.3f + 0.1f * index)
                .SetEase(Ease.OutBack);
            anim.easeOvershootOrAmplitude = 0.8f;
        }

        public void HideItem()
        {
            // Completing a running slide first stops it from moving the item again after it has
            // been parked.
            anim?.Complete();
            transform.localPosition = new Vector3(StartX, transform.localPosition.y, 0);
        }

        public GameObject GameObject
        {
            get { return gameObject; }
        }
    }
}
