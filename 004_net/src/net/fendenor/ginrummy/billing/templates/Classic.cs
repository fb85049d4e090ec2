/*
 * Lays out the classic shop template: a coin tab and a gem tab whose items slide in and out, plus
 * decorations chosen from CampaignFlags. BuyCoinsView calls Init, then SetupView on each opening
 * with the flags and balances, and SetSelectedTab once the scene has loaded. SetupView first
 * undoes the previous opening through ResetView. It then applies either the default-campaign look
 * (free-chip labels, gift boxes, active colors, the campaign girl image) or the regular titles and
 * colors plus either the girl or a double-coins item swapped into one coin slot. The static view
 * field set in Awake lets item buttons call back into the shop view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using net.fendenor.gaminglib.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.billing.templates
{
    public class Classic : MonoBehaviour, IBuyCoinsTemplate, IBackButtonHandler
    {
        private BuyCoinsMediator mediator;

        [Header("Buy Coins Items")]
        [SerializeField]
        private List<ClassicItem> coinItems;
        private List<IBuyCoinsItem> coinItemsAbstract;

        [Header("Buy Gems Items")]
        [SerializeField]
        private List<ClassicGemItem> gemItems;
        private List<IBuyGemsItem> gemItemsAbstract;

        [Header("Resources")]
        [SerializeField]
        private Image defaultCampaignGirl;

        [SerializeField]
        private Image doubleCoinsArrow;

        [SerializeField]
        private ClassicItem doubleCoinsItem;

        [SerializeField]
        private Sprite[] doubleCoinsArrowSprites;

        [Header("Colors")]
        [SerializeField]
        private Color[] flamaColorsWhenDefaultCampaignIsActive;

        [SerializeField]
        private Color[] flamaColorsWhenDefaultCampaignIsInactive;

        /// <summary>
        /// Discount titles by coin item position; SetDiscountTexts gives items past the seventh an
        /// empty title, and HandleActiveDefaultCampaign uses only the first.
        /// </summary>
        private readonly List<string> flamaTitles = new List<string>
        {
            "STARTER PACK",
            string.Empty,
            string.Empty,
            string.Empty,
            "MOST POPULAR",
            string.Empty,
            "BEST VALUE",
        };

        /// <summary>
        /// Static so ClassicGemItem buttons can reach the shop view without a reference; Awake
        /// assigns it from FindObjectOfType.
        /// </summary>
        public static BuyCoinsView view;
        
        /// <summary>
        /// False until the first SetupView, so ResetView does nothing on the first opening, when
        /// there is nothing to undo.
        /// </summary>
        private bool initiatedBefore;

        private bool defaultCampaignGirlIsActive;

        /// <summary>
        /// The coin item hidden and displaced by doubleCoinsItem, with its slot in coinItems;
        /// ResetView puts it back and sets the index to -1.
        /// </summary>
        private ClassicItem replacedCoinItem;

        private int replacedCoinIndex = -1;

        public GameObject BuyCoinsPanel;
        
        public GameObject BuyGemsPanel;

        public GameObject BuyCoinsTab;
        
        public GameObject BuyGemsTab;
        
        public GameObject BuyCoinsTabShadow;
        
        public GameObject BuyGemsTabShadow;
        
        [SerializeField]
        private TextMeshProUGUI coinAmountText;

        [SerializeField]
        private TextMeshProUGUI gemAmountText;

        [SerializeField]
        private CanvasGroup coinsCg;

        [SerializeField]
        private CanvasGroup gemsCg;

        public void HandleBackButton()
        {
        }

        private void Awake()
        {
            view = FindObjectOfType<BuyCoinsView>();
        }

        public IBuyCoinsItem DoubleCoinItem
        {
            get
            {
                // Looked up on every read; logs an error and returns null when the double-coins
                // object lacks IBuyCoinsItem.
                var item = doubleCoinsItem.GameObject.GetComponent<IBuyCoinsItem>();
                if (item == null)
                {
                    Debug.LogError("Item " + doubleCoinsItem.GameObject.name + " should implement IBuyCoinsItem.");
                }

                return item;
            }
        }

        public List<IBuyCoinsItem> BuyCoinsItems
        {
            // Built from coinItems on first read and cached; later swaps in coinItems by
            // ShowDoubleCoins and ResetView don't change this list, so index n keeps pointing at
            // the original item.
            get { return coinItemsAbstract ?? (coinItemsAbstract = coinItems.ConvertAll(o => o.GetComponent<IBuyCoinsItem>())); }
        }

        public List<IBuyGemsItem> BuyGemsItems
        {
            get { return gemItemsAbstract ?? (gemItemsAbstract = gemItems.ConvertAll(o => o.GetComponent<IBuyGemsItem>())); }
        }

        public void Init(BuyCoinsMediator mediator)
        {
            this.mediator = mediator;
            gameObject.SetActive(true);
        }

        private void ResetView()
        {
            if (!initiatedBefore)
            {
                return;
            }

            defaultCampaignGirl.enabled = false;
            // A zero-duration fade sets alpha to 0 at once, so the next ShowDefaultCampaignGirl
            // fades in from transparent.
            defaultCampaignGirl.DOFade(0, 0);
            doubleCoinsArrow.enabled = false;
            doubleCoinsItem.gameObject.SetActive(false);

            // Restores the slot ShowDoubleCoins swapped: coinItems gets the original item back and
            // it is reactivated.
            if (replacedCoinItem != null)
            {
                coinItems[replacedCoinIndex] = replacedCoinItem;
                replacedCoinItem.GameObject.SetActive(true);
                replacedCoinItem = null;
                replacedCoinIndex = -1;
            }
        }

        public void SetupView(CampaignFlags campaignFlags, long coin, long gem)
        {
            // ResetView must run before initiatedBefore is set, or the first opening would try to
            // undo state that was never applied.
            ResetView();

            initiatedBefore = true;

            // Example: a paid user with a double-coins offer and no default campaign takes the
            // else branch and sees the girl; the double-coins swap happens only for unpaid users
            // who have the offer.
            if (campaignFlags.hasDefaultCampaign)
            {
                HandleActiveDefaultCampaign(campaignFlags);
                // Every coin item except index 0 gets a gift box.
                SetGiftBoxes(1);
            }
            else
            {
                SetDiscountTexts();
                SetDiscountColors(flamaColorsWhenDefaultCampaignIsInactive);

                if (campaignFlags.isPaidUser)
                {
                    ShowDefaultCampaignGirl();
                }
                else if (campaignFlags.hasDoubleCoinsOffer)
                {
                    ShowDoubleCoins();
                }
                else
                {
                    ShowDefaultCampaignGirl();
                }
            }
            
            coinAmountText.text = string.Format("(YOU HAVE {0} COINS)", TextUtil.GetFormattedChipString(coin, ",", false, true, true));
            
            gemAmountText.enableAutoSizing = true;

            // BuyCoinsViewTriggeredBy may be null if no trigger was passed.
            if ("PlayWithFriendsBalloonView".Equals(mediator.view.BuyCoinsViewTriggeredBy()))
            {
                gemAmountText.text = string.Format("(YOU NEED {0} GEMS MORE TO UNLOCK IT)", PlayWithFriendsBalloonView.neededGemsToUnlock);
            }
            else
            {
                gemAmountText.text = string.Format("(YOU HAVE {0} GEMS)", TextUtil.GetFormattedChipString(gem, ",", false, true, true));
            }
            StartCoroutine(DisableGemTextAutoSizeWithDelay());
        }

        // this method is to fix gem amount text shaking when the text size changes due to some weird TextMeshPro Auto Size behaviour. so we are disabling auto sizing after 1 second delay
        IEnumerator DisableGemTextAutoSizeWithDelay()
        {
            yield return new WaitForSeconds(1f);
            gemAmountText.enableAutoSizing = false;
        }

        private void ShowDoubleCoins()
        {
            // The slot comes from UserModel; an index outside coinItems leaves the view without
            // the double-coins item and arrow.
            int index = mediator.UserModel.DoubleCoinsItemIndex;
            if (index < 0 || index >= coinItems.Count)
            {
                return; 
            }

            doubleCoinsItem.GameObject.SetActive(true);

            var itemBeingReplaced = coinItems[index].GameObject.GetComponent<RectTransform>();
            var self = doubleCoinsItem.GameObject.GetComponent<RectTransform>();
            // The double-coins item takes the position of the item it replaces.
            self.anchoredPosition = itemBeingReplaced.anchoredPosition;

            // On a repeat call the slot already holds doubleCoinsItem, so this check keeps
            // replacedCoinItem pointing at the original item instead of the double-coins item.
            if (coinItems[index] != doubleCoinsItem)
            {
                coinItems[index].GameObject.SetActive(false);
                replacedCoinItem = coinItems[index];
                replacedCoinIndex = index;
                coinItems[index] = doubleCoinsItem;
            }

            StartCoroutine(AnimateDoubleCoinsArrow());
            var arrowTransform = doubleCoinsArrow.rectTransform;
            // The arrow keeps its x and takes the replaced item's y, so it lines up with that row.
            arrowTransform.anchoredPosition = new Vector2(arrowTransform.anchoredPosition.x, itemBeingReplaced.anchoredPosition.y);
            doubleCoinsArrow.enabled = true;
            doubleCoinsArrow.DOFade(1, 2.5f);

            doubleCoinsItem.SetGiftBox(true, index);
        }

        private void HandleActiveDefaultCampaign(CampaignFlags campaignFlags)
        {
            SetDiscountColors(flamaColorsWhenDefaultCampaignIsActive);
            coinItems[0].SetDiscountText(flamaTitles[0]);

            var amounts = BuyCoinsView.CampaignFreeCoinsAmounts;

            //starting from 1 since starter pack start directly with free chips
            for (int i = 1; i < coinItems.Count; i++)
            {
                // Item i gets amounts[i - 1], so item 1 shows the first entry (50.000 on both
                // lists); items beyond the list's six entries are skipped.
                var listIndex = i - 1;
                if (listIndex < 0 || listIndex >= amounts.Count)
                {
                    continue;
                }

                var item = coinItems[i];
                item.SetFreeChipText(amounts[listIndex]);
            }
            ShowDefaultCampaignGirl();
        }

        private void ShowDefaultCampaignGirl()
        {
            defaultCampaignGirl.enabled = true;
            defaultCampaignGirl.DOFade(1, 2f);
            defaultCampaignGirlIsActive = true;
        }

        private IEnumerator AnimateDoubleCoinsArrow()
        {
            // One WaitForSeconds is reused for every step; the loop has no exit, switching sprites
            // every 0.33 seconds and wrapping the index to 0 after the last sprite, until the
            // GameObject is deactivated.
            var yieldDuration = new WaitForSeconds(0.33f);
            var index = 0;

            while (true)
            {
                doubleCoinsArrow.sprite = doubleCoinsArrowSprites[index];
                index = (index + 1) % doubleCoinsArrowSprites.Length;
                yield return yieldDuration;
            }
        }

        private void ShowItems()
        {
            for (var i = 0; i < coinItems.Count; i++)
            {
                coinItems[i].ShowItem(i);
            }
        }

        private void HideItems()
        {
            for (var i = 0; i < coinItems.Count; i++)
            {
                coinItems[i].HideItem();
            }
        }
        
        private void ShowGemItems()
        {
            for (var i = 0; i < gemItems.Count; i++)
            {
                // Each gem item gets its index and the total, which ClassicGemItem.ShowItem uses
                // to split the parent width and stagger the slide-in.
                gemItems[i].ShowItem(i, gemItems.Count);
            }
        }

        private void HideGemItems()
        {
            for (var i = 0; i < gemItems.Count; i++)
            {
                gemItems[i].HideItem();
            }
        }

        public void SetDoubleCoinsProduct(ProxyProduct product)
        {
            doubleCoinsItem.Product = product;
        }

        public void Close()
        {
        }

        private void SetGiftBoxes(int smallestProductOrder = 1)
        {
            for (int length = coinItems.Count, i = 0; i < length; i++)
            {
                // With the default of 1, index 0 gets no gift box and every other item gets one;
                // the index is passed along as well.
                coinItems[i].SetGiftBox(i >= smallestProductOrder, i);
            }
        }

        private void SetDiscountTexts()
        {
            for (int i = 0; i < coinItems.Count; i++)
            {
                var title = string.Empty;
                // Items past flamaTitles' seven entries get an empty title.
                if (i >= 0 && i < flamaTitles.Count)
                {
                    title = flamaTitles[i];
                }

                var item = coinItems[i];
                item.SetDiscountText(title);
            }
        }

        private void SetDiscountColors(Color[] colorList)
        {
            for (int i = 0; i < coinItems.Count; i++)
            {
                // Items without a matching color keep their current color.
                if (i < 0 || i >= colorList.Length)
                {
                    continue;
                }
                coinItems[i].SetDiscountColor(colorList[i]);
            }
        }

        public void SetSelectedTab(bool didOpenForBuyGem)
        {
            if (didOpenForBuyGem)
            {
                BuyGemsTabSelected();
            }
            else
            {
                BuyCoinsTabSelected();
            }
        }
        
        public void BuyCoinsTabSelected()
        {
            coinsCg.alpha = 1f;
            gemsCg.alpha = 0f;
            // SetAsLastSibling draws the selected panel above the other one, and the two canvas
            // groups swap alphas.
            BuyCoinsPanel.transform.SetAsLastSibling();
            BuyCoinsTabShadow.SetActive(false);
            BuyGemsTabShadow.SetActive(true);
            coinAmountText.gameObject.SetActive(true);
            gemAmountText.gameObject.SetActive(false);
            ShowItems();
            HideGemItems();
            
            // When the girl isn't shown, returning to the coin tab shows the double-coins item
            // again; the slot check in ShowDoubleCoins keeps repeat calls from losing the original
            // item.
            if (!defaultCampaignGirlIsActive)
            {
                defaultCampaignGirl.enabled = false;
                ShowDoubleCoins();
            }
        }
        
        public void BuyGemsTabSelected()
        {
            coinsCg.alpha = 0f;
            gemsCg.alpha = 1f;
            BuyGemsPanel.transform.SetAsLastSibling();
            BuyCoinsTabShadow.SetActive(true);
            BuyGemsTabShadow.SetActive(false);
            coinAmountText.gameObject.SetActive(false);
            gemAmountText.gameObject.SetActive(true);
            HideItems();
            ShowGemItems();
            
            // On the gem tab the girl image is enabled and the double-coins arrow hidden.
            if (!defaultCampaignGirlIsActive)
            {
                defaultCampaignGirl.enabled = true;
                doubleCoinsArrow.enabled = false;
            }
        }
    }
}
