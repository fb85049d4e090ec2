/*
 * Shows one gift in a scroller cell. SetData stores the model and the owning GiftView, looks up
 * the sprite by gift id, then sets the count label and every image's material from the quantity.
 * Pressing the cell sends the gift through the view when one or more is owned; otherwise it shows
 * a notification through the view's NotificationManager.
 */
using net.fendenor.ginrummy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftCell : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
    {
        [SerializeField]
        private Image giftImage;
        [SerializeField]
        private SpriteDatabase giftDatabase;
        [SerializeField]
        private Image[] images;
        [SerializeField]
        private TextMeshProUGUI amountText;
        [SerializeField]
        private Material activeMaterial;
        [SerializeField]
        private Material inactiveMaterial;
        [SerializeField]
        private Button button;

        private GiftModel giftModel;

        private GiftView giftPanel;

        /// <summary>
        /// Must run before OnPressed, because OnPressed reads both giftModel and giftPanel.
        /// </summary>
        public void SetData(GiftModel model, GiftView view)
        {
            giftModel = model;
            giftPanel = view;
            giftImage.sprite = giftDatabase.GetSprite(giftModel.id);
            SetAmountText();
            SetMaterials();
        }

        private void SetAmountText()
        {
            // A quantity of zero hides the label instead of showing 0. Any other value is shown as
            // text; for example, 3 shows "3".
            if (giftModel.quantity == 0)
            {
                amountText.enabled = false;
            }
            else
            {
                amountText.enabled = true;
                amountText.text = giftModel.quantity.ToString();
            }
        }

        private void SetMaterials()
        {
            // Only a quantity above zero counts as owned, and this drives the choice between
            // activeMaterial and inactiveMaterial for every image.
            var ownedGift = giftModel.quantity > 0;
            foreach (var image in images)
            {
                image.material = ownedGift ? activeMaterial : inactiveMaterial;
            }
        }

        public void OnPressed()
        {
            var ownedGift = giftModel.quantity > 0;
            if (ownedGift)
            {
                giftPanel.SendGift(giftModel);
            }
            else
            {
                giftPanel.NotificationManager.ShowNotification("Only way to get this lovely gift is to win & open safes.", net.fendenor.ginrummy.Notification.defaultTimeout, net.fendenor.ginrummy.Notification.NotificationId.SamTip);
            }
        }
    }
}
