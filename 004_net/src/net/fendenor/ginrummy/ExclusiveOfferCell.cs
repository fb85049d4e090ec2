/*
 * Renders one exclusive offer as a recyclable scroller cell and defines the plain data record it
 * shows. Initialize copies an ExclusiveOfferData into the labels, icon and button, and picks one
 * of two layouts depending on whether the offer expires. It also stores a callback that
 * ButtonPressed later calls with the same data. OnEnable and OnDisable run a looping pulse on the
 * button, separately from Initialize.
 */
using System;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using JetBrains.Annotations;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.campaign;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class ExclusiveOfferCell : EnhancedScrollerCellView
    {
        [SerializeField] private TextMeshProUGUI header;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private TextMeshProUGUI buttonText;
        [SerializeField] private RawImage icon;
        [SerializeField] private Image buttonImage;
        [SerializeField] private Button button;
        [SerializeField] private RectTransform buttonTransform;
        [SerializeField] private RectTransform headerTransform;
        [SerializeField] private RectTransform descriptionTransform;
        [SerializeField] private GameObject timer;
        [SerializeField] private Sprite buttonSprite;
        [SerializeField] private Countdown countdown;

        private ExclusiveOfferData data;

        private Sequence heartbeatSequence;
        private Action<ExclusiveOfferData> action;

        /// <summary>
        /// Any earlier sequence is killed before a new one is built, so repeated enables never
        /// stack two tweens. The new sequence scales to 1.05 in half a second and loops back and
        /// forth forever.
        /// </summary>
        private void OnEnable()
        {
            if (heartbeatSequence != null)
            {
                heartbeatSequence.Kill();
            }

            heartbeatSequence = DOTween.Sequence()
                .Append(buttonTransform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.5f))
                .SetLoops(-1, LoopType.Yoyo);
        }

        /// <summary>
        /// The tween can stop mid-pulse, so scale is reset to 1 afterwards; otherwise the next
        /// pulse would start from an enlarged button.
        /// </summary>
        private void OnDisable()
        {
            if (heartbeatSequence != null)
            {
                heartbeatSequence.Kill();
            }

            buttonTransform.localScale = new Vector3(1f, 1f, 1f);
        }

        public void Initialize(ExclusiveOfferData data, Action<ExclusiveOfferData> action)
        {
            this.data = data;
            this.action = action;

            header.text = data.header;
            description.text = data.description;
            buttonText.text = data.buyButtonText;
            if (data.icon != null)
            {
                icon.texture = data.icon;
                icon.rectTransform.sizeDelta = new Vector2(data.icon.width, data.icon.height);
            }

            // A custom sprite sizes the button to that sprite's rect and turns off colour tinting.
            // Otherwise the serialized default sprite is used at a fixed 254x70, with tinting on.
            if (data.buyButtonSprite != null)
            {
                buttonImage.sprite = data.buyButtonSprite;
                buttonTransform.sizeDelta = new Vector2(data.buyButtonSprite.rect.width, data.buyButtonSprite.rect.height);
                button.transition = Selectable.Transition.None;
            }
            else
            {
                buttonImage.sprite = buttonSprite;
                buttonTransform.sizeDelta = new Vector2(254, 70);
                button.transition = Selectable.Transition.ColorTint;
            }

            // default(DateTime) marks an offer with no expiry: the timer is hidden and the header
            // and description sit at 25 and -35. With an expiry they move up to 40 and -10 to make
            // room for the timer.
            if (data.expirationDate == default(DateTime))
            {
                timer.gameObject.SetActive(false);
                headerTransform.anchoredPosition = new Vector2(headerTransform.anchoredPosition.x, 25);
                descriptionTransform.anchoredPosition = new Vector2(descriptionTransform.anchoredPosition.x, -35);
            }
            else
            {
                timer.gameObject.SetActive(true);
                headerTransform.anchoredPosition = new Vector2(headerTransform.anchoredPosition.x, 40);
                descriptionTransform.anchoredPosition = new Vector2(descriptionTransform.anchoredPosition.x, -10);
                // Remaining time is measured against local DateTime.Now, so expirationDate is read
                // as local time.
                var remainingTime = data.expirationDate - DateTime.Now;
                countdown.SetRemainingTime(remainingTime);
                countdown.StartCountdown();
            }
        }

        /// <summary>
        /// Called from the UI rather than from code. It hands back the data stored by Initialize
        /// and does nothing if no callback was given.
        /// </summary>
        [UsedImplicitly]
        public void ButtonPressed()
        {
            if (action != null)
            {
                action(data);
            }
        }
    }

    /// <summary>
    /// A plain field bag shared by the cell, the inbox item and the manager. A default
    /// expirationDate means the offer never expires, and a null proxyProduct means there is no
    /// product to buy directly.
    /// </summary>
    public class ExclusiveOfferData
    {
        public Campaign.Type campaignType;
        
        public string header;    
        
        public string description;   
        
        public string buyButtonText;    
        
        public int coinImageIndex;               
        
        public Texture icon;       
        
        public Sprite buyButtonSprite;           
        
        public DateTime expirationDate;           

        public ProxyProduct proxyProduct;       
    }
}
