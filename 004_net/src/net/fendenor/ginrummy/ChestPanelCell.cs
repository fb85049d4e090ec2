/*
 * Renders one chest slot in the chest panel and handles its button. SetData must run first: it
 * stores the chest and the mediator, then picks the sprites, the level label and the button and
 * countdown layout from the chest model's state for that chest. When the countdown ends it calls
 * back into the same layout code, so the cell switches itself to its next look. ClaimAnimation is
 * a coroutine that drops a newly won chest into the slot and flies it back to its resting place.
 * OpenPressed either asks for a ready chest to be opened or shows the chest popup.
 */
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using net.fendenor.ginrummy.director;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class ChestPanelCell : MonoBehaviour
    {
        [Header("Containers")]
        [SerializeField]
        private GameObject chestContainer;

        [SerializeField]
        private GameObject noChestContainer;

        [SerializeField]
        private CanvasGroup chestContainerCanvasGroup;

        [Header("Chest Name and Timer")]
        [SerializeField]
        private Image chestNameImage;

        [SerializeField]
        private Countdown countdown;

        [SerializeField]
        private RectTransform countdownTransform;

        [SerializeField] private TextMeshProUGUI countdownTextOR;

        [Header("Chest Images")]
        [SerializeField]
        private RectTransform chestImageContainer;

        [SerializeField]
        private Image chestBody;

        [SerializeField]
        private Image chestCover;

        [SerializeField]
        private TextMeshProUGUI chestLevel;

        [Header("Chest Button")]
        [SerializeField]
        private GameObject button;

        [SerializeField]
        private TextMeshProUGUI buttonText;

        [SerializeField]
        private GameObject buttonPrice;

        [SerializeField]
        private TextMeshProUGUI buttonPriceText;

        [Header("Chest Sprites")]
        [SerializeField]
        private SpriteDatabase chestSprites;

        [Header("Particles")]
        [SerializeField]
        private ParticleSystem chestDropDustParticleSystem;

        [SerializeField]
        private ParticleSystem chestMovementParticleSystem;

        [SerializeField]
        private ParticleSystem chestPlacedCellParticleSystem;

        [SerializeField]
        private RectTransform targetTransform;

        /// <summary>
        /// Set by SetData. The other methods get the chest model, audio manager, request signal and
        /// popup from it, so they need SetData to have run with a non-null chest.
        /// </summary>
        private ChestPanelMediator _chestPanelMediator;
        private UserChest chestData;

        /// <summary>
        /// Anchored countdown positions: the free-chest countdown uses the first, and every other
        /// countdown layout uses the second.
        /// </summary>
        private readonly Vector3 freeChestCountdownPosition = new Vector3(266.72f, -25f, 0f);
        private readonly Vector3 defaultChestCountdownPosition = new Vector3(273.72f, 57.8f, 0f);

        public void SetData(UserChest chest, ChestPanelMediator chestPanelMediator)
        {
            // A null chest shows the empty slot and returns before chestData and the mediator are
            // assigned, so any earlier values stay in place.
            if (chest == null)
            {
                chestContainer.SetActive(false);
                noChestContainer.SetActive(true);
                return;
            }

            chestContainer.SetActive(true);
            noChestContainer.SetActive(false);
            chestData = chest;
            _chestPanelMediator = chestPanelMediator;

            // Each step reads chestData; SetCellView also needs the mediator assigned just above.
            SetChestImages();
            SetCellView();
            SetChestLevel();
        }

        /// <summary>
        /// Runs as a MEC coroutine whose yielded values are wait times; after the fanfare it takes
        /// about 3.05 seconds in total (0.2 + 0.35 + 1.3 + 0.7 + 0.5).
        /// </summary>
        public IEnumerator<float> ClaimAnimation()
        {
            if (chestData == null)
            {
                yield break;
            }

            _chestPanelMediator.AudioManager.PlaySfx("Chest Lobby Fanfare", true);

            // Finishes any running tween on the canvas group first, so a leftover fade cannot
            // override the zero alpha set next; the chest stays invisible until the final fade.
            chestContainerCanvasGroup.DOComplete();
            chestContainerCanvasGroup.alpha = 0f;
            chestContainer.SetActive(true);
            // Both containers are shown so the empty-slot art stays visible under the chest while
            // it drops.
            noChestContainer.SetActive(true);
            // Saves the resting position and scale so the chest can fly back to them later.
            var originalPosition = chestImageContainer.anchoredPosition;
            var originalScale = chestImageContainer.transform.localScale;
            chestImageContainer.gameObject.SetActive(false);

            yield return Timing.WaitForSeconds(0.2f);

            chestImageContainer.transform.localScale = new Vector3(2f, 2f, 2f);
            // Moves the chest to the target transform in world space, then keeps only its X and
            // sets anchored Y to 800, so the chest starts high above its landing point at double
            // scale.
            chestImageContainer.transform.position = targetTransform.position;
            chestImageContainer.anchoredPosition = new Vector2(chestImageContainer.anchoredPosition.x, 800f);
            chestImageContainer.gameObject.SetActive(true);

            // Bounces down over one second to a height chosen by chest order.
            chestImageContainer.DOAnchorPosY(GetTargetYPositionForChestDrop(), 1f).SetEase(Ease.OutBounce);
            _chestPanelMediator.AudioManager.PlaySfx("Chest Lobby Drop", true);
            
            var chestLevelRt = chestLevel.GetComponent<RectTransform>();
            var chestLevelRotation = chestLevelRt.localEulerAngles;
            // Tilts the level label for the drop; the saved rotation is tweened back when the
            // chest flies home.
            chestLevelRt.localEulerAngles = new Vector3(-36.5f, 30, -18f);

            yield return Timing.WaitForSeconds(0.35f);

            // Dust plays 0.35 seconds into the one-second drop.
            chestDropDustParticleSystem.Play();

            yield return Timing.WaitForSeconds(1.3f);

            // The empty-slot art is hidden only after the drop has settled.
            noChestContainer.SetActive(false);

            chestMovementParticleSystem.gameObject.SetActive(true);
            // Jumps back to the saved position (jump power -85, one jump, 0.7 seconds) while the
            // scale returns from 2 to the saved scale and the label rotates back, all over the
            // same 0.7 seconds.
            chestImageContainer.DOJumpAnchorPos(originalPosition, -85, 1, 0.7f).SetEase(Ease.OutSine);
            _chestPanelMediator.AudioManager.PlaySfx("Chest Lobby Flying", true);
            chestImageContainer.transform.DOScale(originalScale, 0.7f).SetEase(Ease.OutSine);
            chestLevelRt.DOLocalRotate(chestLevelRotation, 0.7f);

            yield return Timing.WaitForSeconds(0.7f);

            chestPlacedCellParticleSystem.Play();
            chestContainerCanvasGroup.DOFade(1, 0.5f);

            yield return Timing.WaitForSeconds(0.5f);

            // Movement particles are turned off only after the 0.5-second fade-in has had time to
            // finish.
            chestMovementParticleSystem.gameObject.SetActive(false);
        }

        /// <summary>
        /// Maps chest order to the anchored Y where the dropped chest lands: order 0 gives -170, 1
        /// gives 42 and 2 gives 255; no chest or any other order gives 0.
        /// </summary>
        private float GetTargetYPositionForChestDrop()
        {
            if (chestData == null)
            {
                return 0;
            }

            if (chestData.chestOrder == 0)
            {
                return -170;
            }
            if (chestData.chestOrder == 1)
            {
                return 42;
            }
            if (chestData.chestOrder == 2)
            {
                return 255;
            }

            return 0;
        }

        /// <summary>
        /// Chooses the body, closed-cover and name sprites by chest type string. An empty type
        /// changes nothing, and a type other than the four known ones hides body and cover without
        /// changing the name image.
        /// </summary>
        private void SetChestImages()
        {
            var chestType = chestData.chestType;
            if (string.IsNullOrEmpty(chestType))
            {
                return;
            }

            if (chestType.Equals("FREE"))
            {
                chestBody.sprite = chestSprites.GetSprite("freeChestBody");
                chestCover.sprite = chestSprites.GetSprite("freeChestCoverClose");
                chestNameImage.sprite = chestSprites.GetSprite("freeChestName");
                return;
            }

            if (chestType.Equals("BRONZE"))
            {
                chestBody.sprite = chestSprites.GetSprite("bronzeChestBody");
                chestCover.sprite = chestSprites.GetSprite("bronzeChestCoverClose");
                chestNameImage.sprite = chestSprites.GetSprite("bronzeChestName");
                return;
            }

            if (chestType.Equals("SILVER"))
            {
                chestBody.sprite = chestSprites.GetSprite("silverChestBody");
                chestCover.sprite = chestSprites.GetSprite("silverChestCoverClose");
                chestNameImage.sprite = chestSprites.GetSprite("silverChestName");
                return;
            }

            if (chestType.Equals("GOLD"))
            {
                chestBody.sprite = chestSprites.GetSprite("goldenChestBody");
                chestCover.sprite = chestSprites.GetSprite("goldenChestCoverClose");
                chestNameImage.sprite = chestSprites.GetSprite("goldenChestName");
                return;
            }

            chestBody.enabled = false;
            chestCover.enabled = false;
        }

        /// <summary>
        /// Shows the level number coloured by chest type, so a SILVER chest at level 3 shows 3 in
        /// the silver colour. FREE and unknown types hide the label after its text is set, and an
        /// empty type leaves the label unchanged.
        /// </summary>
        private void SetChestLevel()
        {
            var chestType = chestData.chestType;
            if (string.IsNullOrEmpty(chestType))
            {
                return;
            }

            chestLevel.enabled = true;
            chestLevel.text = chestData.level.ToString();

            if (chestType.Equals("FREE"))
            {
                chestLevel.enabled = false;
            }
            else if (chestType.Equals("BRONZE"))
            {
                chestLevel.color = ChestConstants.BronzeChestLevelColor;
            }
            else if (chestType.Equals("SILVER"))
            {
                chestLevel.color = ChestConstants.SilverChestLevelColor;
            }
            else if (chestType.Equals("GOLD"))
            {
                chestLevel.color = ChestConstants.GoldChestLevelColor;
            }
            else
            {
                chestLevel.enabled = false;
            }
        }

        /// <summary>
        /// Lays out the button, countdown and name image from the model's state for this chest; any
        /// state other than the three handled leaves the current layout as it is.
        /// </summary>
        private void SetCellView()
        {
            switch (_chestPanelMediator.ChestModel.GetChestState(chestData))
            {
                // Ready: the button reads OPEN, with no countdown and no price.
                case ChestState.Ready:
                    button.SetActive(true);
                    buttonText.fontSize = 70;
                    buttonText.alignment = TextAlignmentOptions.Top;
                    buttonText.text = "OPEN";
                    countdown.gameObject.SetActive(false);
                    chestNameImage.enabled = true;
                    buttonPrice.SetActive(false);
                    break;
                case ChestState.Countdown:
                    // A free chest in countdown has no button: only the countdown shows, moved to
                    // the free-chest position with the OR text hidden.
                    if (chestData.IsFreeChest())
                    {
                        button.SetActive(false);
                        countdown.gameObject.SetActive(true);
                        chestNameImage.enabled = true;
                        var remainingTimeForFreeChest = _chestPanelMediator.ChestModel.GetCurrentRemainingTime(chestData);
                        countdown.SetRemainingTime(remainingTimeForFreeChest);
                        // When the countdown ends it re-runs this layout, so the cell moves to
                        // whatever state the model then reports.
                        countdown.StartCountdown(OnCountdownFinished);
                        countdownTextOR.enabled = false;
                        countdownTransform.anchoredPosition = freeChestCountdownPosition;
                    }
                    else
                    {
                        // Other chests in countdown can be opened early: the button shows OPEN
                        // NOW! with the chest's gem price, and the countdown and OR text are shown
                        // too.
                        button.SetActive(true);
                        countdown.gameObject.SetActive(true);
                        chestNameImage.enabled = false;
                        buttonText.fontSize = 40;
                        buttonText.alignment = TextAlignmentOptions.Top;
                        buttonText.text = "OPEN NOW!";
                        buttonPrice.SetActive(true);
                        buttonPriceText.text = $"{chestData.gemsToUnlock}";
                        var remainingTimeForHaveChest = _chestPanelMediator.ChestModel.GetCurrentRemainingTime(chestData);
                        countdown.SetRemainingTime(remainingTimeForHaveChest);
                        countdown.StartCountdown(OnCountdownFinished);
                        countdownTextOR.enabled = true;
                        countdownTransform.anchoredPosition = defaultChestCountdownPosition;
                    }
                    break;
                // Not started: the button reads START!, centred, with no countdown and no price.
                case ChestState.NotStarted:
                    button.SetActive(true);
                    countdown.gameObject.SetActive(false);
                    chestNameImage.enabled = true;
                    buttonText.fontSize = 60;
                    buttonText.alignment = TextAlignmentOptions.Center;
                    buttonText.text = "START!";
                    buttonPrice.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// True when the model reports an active chest (an index other than -1) whose order differs
        /// from this cell's chest.
        /// </summary>
        private bool IsAnotherChestActive()
        {
            var activeChestIndex = _chestPanelMediator.ChestModel.GetActiveChestIndex();
            return activeChestIndex != -1 && activeChestIndex != chestData.chestOrder;
        }

        private void OnCountdownFinished()
        {
            SetCellView();
        }

        /// <summary>
        /// A ready chest dispatches an open request for its slot index, marked as not ad-watched
        /// and with the client cooldown ended; any other state opens the chest popup instead.
        /// </summary>
        public void OpenPressed()
        {
            if (_chestPanelMediator.ChestModel.GetChestState(chestData) == ChestState.Ready)
            {
                var chestOpenRequest = new ChestOpenRequest()
                {
                    chestIndex = chestData.chestOrder,
                    watchedAds = false,
                    clientCooldownEnded = true
                };

                _chestPanelMediator.ChestOpenRequestSignal.Dispatch(chestOpenRequest);
            }
            else
            {
                _chestPanelMediator.ShowChestPopup(chestData);
            }
        }
    }
}
