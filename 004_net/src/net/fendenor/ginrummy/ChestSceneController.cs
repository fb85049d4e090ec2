/*
 * Drives the chest-opening reward screen. SetData fills in the chest art, level text, orbiting
 * reward sprites and reward cells from a ChestOpenResponse, then schedules a timed reveal with
 * DOTween delays and MEC coroutines. ChestDrop starts the safe animation and, about 2.3 seconds
 * later, a looping orbit sound. Collect runs a staged coroutine that shows totals, slides rewards
 * away and updates each cell, then hands off to ExitCoroutine, which removes the effects, restores
 * lobby music and unloads the scene. Skip either fast-forwards the intro or, once collect has
 * started, cancels it and jumps to the exit; the back button routes to skip while the skip button
 * is visible.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using net.fendenor.gaminglib.audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wellezo.GinRummyPlus.Gifts;
using MovementEffects;

namespace net.fendenor.ginrummy
{
    public class ChestSceneController : MonoBehaviour, IBackButtonHandler
    {
        [SerializeField]
        private CanvasGroup mainCanvasGroup;
        /// <summary>
        /// Slot layout: 0 is the level-up, 1 chips, 2 experience, and 3 onward hold the random
        /// rewards in order. The canvas group, total, reward and increase-text arrays below are
        /// indexed with the same index, so each needs at least as many entries as this one.
        /// </summary>
        [SerializeField]
        private ChestRewardCell[] rewardCells;
        [SerializeField]
        private CanvasGroup[] rewardCellCanvasGroups;
        [SerializeField]
        private Button collectButton;
        [SerializeField]
        private Button skipButton;
        [SerializeField]
        private CanvasGroup collectButtonCanvasGroup;
        [SerializeField]
        private RectTransform[] totalAmountRectTransforms;
        [SerializeField]
        private CanvasGroup[] totalAmountCanvasGroups;
        [SerializeField]
        private RectTransform[] rewards;
        [SerializeField]
        private RectTransform[] increaseTextTransforms;
        [SerializeField]
        private CanvasGroup[] increaseTextCanvasGroups;

        [SerializeField]
        private TextMeshProUGUI balanceText;

        [Header("Chest Sprites")]

        [SerializeField]
        private SpriteDatabase chestSprites;

        //Special sprites
        [SerializeField]
        private Sprite ChestPrivateTableSprite;
        [SerializeField]
        private Sprite ChestAutoSortSprite;
        [SerializeField]
        private Sprite ChestChatSprite;
        [SerializeField]
        private Sprite ChestGemSprite;
        [SerializeField]
        private Sprite ChestExperienceSprite;
        [SerializeField]
        private Sprite ChestLevelUpSprite;

        //animations
        [SerializeField]
        private SpriteRenderer[] chestSpritesOnStart;
        /// <summary>
        /// Start and loop renderers pair by index with the animator arrays below: slot 0 holds the
        /// level-up art, and odd slots from 1 take reward sprites.
        /// </summary>
        [SerializeField]
        private SpriteRenderer[] chestSpritesOnLoop;
        [SerializeField]
        private Animator mainSafeAnimator;
        [SerializeField]
        private Animator[] chestSpriteAnimatorsOnStart;
        [SerializeField]
        private Animator[] chestSpriteAnimatorsOnLoop;
        [SerializeField]
        private SpriteRenderer chestBody;
        [SerializeField]
        private SpriteRenderer chestCoverOpen;
        [SerializeField]
        private SpriteRenderer chestCoverClosed;
        [SerializeField]
        private SpriteRenderer safeLightEffect;
        [SerializeField]
        private Transform rewardSafe;
        [SerializeField]
        private ParticleSystem[] rewardParticleSystems;
        [SerializeField]
        private ParticleSystem lightEffectParticleSystem;
        [SerializeField]
        private ParticleSystem sparkleParticleSystem;
        [SerializeField]
        private Image background;
        [SerializeField]
        private Transform winCircle;
        [SerializeField]
        private DOTweenPath[] startPaths;
        [SerializeField]
        private DOTweenPath[] loopPaths;

        [SerializeField]
        private TextMeshPro chestLevelUpTextOnStart;
        [SerializeField]
        private TextMeshPro chestLevelUpTextOnLoop;
        [SerializeField]
        private TextMeshPro chestLevelText;
        [SerializeField]
        private HorizontalLayoutGroup layoutGroup;
        [SerializeField]
        private TextMeshProUGUI freeSafeReminderText;

        [Header("Sprite DB")]

        [SerializeField]
        private SpriteDatabase giftDatabase;
        [SerializeField]
        private SpriteDatabase flagDatabase;

        /// <summary>
        /// Set by ChestDrop and killed in ExitCoroutine, which stops the orbit sound from repeating
        /// after the scene fades.
        /// </summary>
        private CoroutineHandle orbitLoop;
        private CoroutineHandle collectHandle;
        /// <summary>
        /// A default value means the exit has not been started. OnSkipButtonPressed checks this so
        /// that the exit runs only once, even if CollectCoroutine already launched it.
        /// </summary>
        private CoroutineHandle exitHandle;

        private ChestSceneMediator mediator;

        /// <summary>
        /// Switches the skip button from fast-forwarding the intro to jumping straight to the exit.
        /// </summary>
        private bool collectPressed;

        /// <summary>
        /// Called once from ChestSceneView.Init. The mediator must be stored first, because the
        /// setup steps and the audio callbacks read audio, user and gift data through it.
        /// </summary>
        public void SetData(ChestOpenResponse chest, ChestSceneMediator chestSceneMediator)
        {
            mediator = chestSceneMediator;

            SetupChest(chest);
            SetupChestLevel(chest);
            SetupChestRewardSprites(chest);
            SetupRewardCells(chest);
            freeSafeReminderText.enabled = false;

            //stop the player from pressing collect too early
            collectButton.interactable = false;

            //fade in background
            background.color = new Color32(11, 2, 15, 0);
            // The background starts fully transparent and reaches half opacity after a 0.5 s
            // delay.
            background.DOFade(0.5f, 0.15f).SetDelay(0.5f).SetEase(Ease.OutCirc);

            // drop
            Timing.RunCoroutine(ChestDrop());


            // The cells start appearing at 3.6 s and each active cell starts 0.3 s after the
            // previous one. For example, three active cells start at 3.6, 3.9 and 4.2, and the
            // collect button at 4.5.
            float delay = 3.6f;

            for (int i = 0; i < rewardCells.Length; i++)
            {
                // Inactive cells are skipped without advancing the delay, so missing rewards leave
                // no pause in the sequence.
                if (rewardCells[i].gameObject.activeSelf)
                {
                    rewardCellCanvasGroups[i].DOFade(1f, 0.3f).SetDelay(delay).OnStart(() =>
                    {
                        mediator.AudioManager.PlaySfx("Chest Gift", true);
                    });
                    delay += 0.3f;
                }
            }

            // The collect button fades in after the last cell. Its start hides the skip button,
            // and only its completion makes collect clickable.
            collectButtonCanvasGroup.DOFade(1f, 0.3f).SetDelay(delay).OnStart(() =>
            {
                skipButton.gameObject.SetActive(false);
            }).OnComplete(() =>
            {
                // Unity's overloaded null check catches a button destroyed before the delayed
                // tween completes, for example when the scene was unloaded.
                if (collectButton == null)
                {
                    return;
                }
                collectButton.interactable = true;
            });

            // With the literal as the receiver, a null chestType skips the reminder instead of
            // throwing. The reminder fades in at the same moment as the collect button.
            if ("FREE".Equals(chest.chestType))
            {
                freeSafeReminderText.color = new Color(1f, 1f, 1f, 0f);
                freeSafeReminderText.enabled = true;
                freeSafeReminderText.DOFade(1f, 0.3f).SetDelay(delay);
            }
        }

        /// <summary>
        /// Plays the fanfare, triggers the safe animation after 0.15 s and stops the lobby music.
        /// After another 2.15 s it starts the orbit loop and stores its handle.
        /// </summary>
        private IEnumerator<float> ChestDrop()
        {
            mediator.AudioManager.PlaySfx("Chest Fanfare", true);

            // wait until it lands and animate successive drops

            yield return Timing.WaitForSeconds(0.15f);

            mainSafeAnimator.SetTrigger("start");

            mediator.AudioManager.StopMusic("Lobby music");

            yield return Timing.WaitForSeconds(2.15f);

            orbitLoop = Timing.RunCoroutine(OrbitSoundLoop());
        }

        /// <summary>
        /// Never ends by itself; it replays the orbit effect every 3.7 s until ExitCoroutine kills
        /// it.
        /// </summary>
        private IEnumerator<float> OrbitSoundLoop()
        {
            while (true)
            {
                mediator.AudioManager.PlaySfx("Chest Orbit", false);
                yield return Timing.WaitForSeconds(3.7f);
            }
        }

        /// <summary>
        /// Before collect, this rushes the intro to its final state; after collect, it abandons the
        /// remaining collect steps and exits.
        /// </summary>
        public void OnSkipButtonPressed()
        {
            skipButton.gameObject.SetActive(false);
            if (collectPressed)
            {
                // Only the coroutine is killed; tweens it already scheduled keep running while the
                // exit fades the scene.
                Timing.KillCoroutines(collectHandle);
                if (exitHandle == default(CoroutineHandle))
                {
                    exitHandle = Timing.RunCoroutine(ExitCoroutine());
                }
            }
            else
            {
                // A speed of 100 makes the safe animation reach its end almost at once, while the
                // start sprites fade out in 0.05 s.
                mainSafeAnimator.speed = 100;
                foreach (var chestSprite in chestSpritesOnStart)
                {
                    chestSprite.DOFade(0, 0.05f);
                }

                for (int i = 0; i < chestSpritesOnLoop.Length; i++)
                {
                    chestSpritesOnLoop[i].enabled = true;
                    chestSpritesOnLoop[i].gameObject.SetActive(true);
                    DOTweenPath tweenPath = loopPaths[Mathf.Clamp(i, 0, loopPaths.Length - 1)];
                    // Goto(0.5 * i, true) jumps each path tween to a staggered time and plays it.
                    // For example, sprite 3 starts 1.5 s along its path, so the sprites are spread
                    // apart rather than bunched at the path start.
                    tweenPath.GetTween().Goto((0.5f * i), true);
                }

                // Completing the pending fades shows the background, cells, collect button and
                // reminder at their end values immediately, instead of after the 3.6 s and later
                // delays.
                background.DOComplete();
                collectButtonCanvasGroup.DOComplete();
                freeSafeReminderText.DOComplete();
                foreach (var rewardCellCanvasGroup in rewardCellCanvasGroups)
                {
                    rewardCellCanvasGroup.DOComplete();
                }
            }
        }

        /// <summary>
        /// Levels, chips and experience use fixed slots 0 to 2. Random reward i goes to
        /// rewardCells[i + 3], so the random reward count must not exceed rewardCells.Length minus
        /// 3.
        /// </summary>
        private void SetupRewardCells(ChestOpenResponse chest)
        {

            if (chest.HasLevelUp())
            {

                // The level-up cell gets an amount of 1 and the current chest level as its current
                // value.
                rewardCells[0].SetData("CHEST_LEVEL_UP", 1, chest.level);
                rewardCells[0].gameObject.SetActive(true);
            }
            if (chest.chipsReward > 0)
            {
                // Current balances are read from UserModel before collection, so the cells receive
                // the pre-reward value alongside the reward amount.
                rewardCells[1].SetData("CHIP", chest.chipsReward, mediator.UserModel.user.chips);
                rewardCells[1].gameObject.SetActive(true);
            }
            if (chest.xpReward > 0)
            {
                rewardCells[2].SetData("EXPERIENCE", chest.xpReward, mediator.UserModel.user.totalExp);
                rewardCells[2].gameObject.SetActive(true);
            }
            if (chest.randomRewards != null)
            {
                for (int i = 0; i < chest.randomRewards.Count; i++)
                {
                    long currentAmount = GetCurrentAmount(chest.randomRewards[i]);
                    if (chest.randomRewards[i].IsGift)
                    {
                        rewardCells[i + 3].giftId = chest.randomRewards[i].giftType;
                        GiftModel gift = mediator.GiftManager.GetGift(chest.randomRewards[i].giftType);

                        // An invalid gift gets an empty name instead of its upper-cased
                        // description.
                        string problemMessages = gift.IsValid() ? gift.description.ToUpper() : string.Empty;
                        rewardCells[i + 3].giftName = problemMessages;
                        rewardCells[i + 3].isReadyMessage = chest.randomRewards[i].isReadyMessage;
                    }
                    else if (chest.randomRewards[i].IsFlag)
                    {
                        rewardCells[i + 3].flag = chest.randomRewards[i].flag;
                    }

                    rewardCells[i + 3].SetData(chest.randomRewards[i].type, chest.randomRewards[i].amount, currentAmount);
                    rewardCells[i + 3].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Chooses body and cover sprites by chest type. GOLD uses the "golden" keys, and any other
        /// type leaves the renderers' existing sprites unchanged.
        /// </summary>
        private void SetupChest(ChestOpenResponse chest)
        {
            if (chest.chestType.Equals("FREE"))
            {
                chestBody.sprite = chestSprites.GetSprite("freeChestBody");
                chestCoverClosed.sprite = chestSprites.GetSprite("freeChestCoverClose");
                chestCoverOpen.sprite = chestSprites.GetSprite("freeChestCoverOpen");
            }
            else if (chest.chestType.Equals("BRONZE"))
            {
                chestBody.sprite = chestSprites.GetSprite("bronzeChestBody");
                chestCoverClosed.sprite = chestSprites.GetSprite("bronzeChestCoverClose");
                chestCoverOpen.sprite = chestSprites.GetSprite("bronzeChestCoverOpen");
            }
            else if (chest.chestType.Equals("SILVER"))
            {
                chestBody.sprite = chestSprites.GetSprite("silverChestBody");
                chestCoverClosed.sprite = chestSprites.GetSprite("silverChestCoverClose");
                chestCoverOpen.sprite = chestSprites.GetSprite("silverChestCoverOpen");
            }
            else if (chest.chestType.Equals("GOLD"))
            {
                chestBody.sprite = chestSprites.GetSprite("goldenChestBody");
                chestCoverClosed.sprite = chestSprites.GetSprite("goldenChestCoverClose");
                chestCoverOpen.sprite = chestSprites.GetSprite("goldenChestCoverOpen");
            }
        }

        /// <summary>
        /// A null or empty type returns before touching the level text. FREE and unknown types hide
        /// it, and the paid tiers show the level tinted with their ChestConstants colour.
        /// </summary>
        private void SetupChestLevel(ChestOpenResponse chestData)
        {
            string type = chestData.chestType;

            if (string.IsNullOrEmpty(type))
            {
                return;
            }

            chestLevelText.enabled = true;
            chestLevelText.text = chestData.level.ToString();

            if (type.Equals("FREE"))
            {
                chestLevelText.enabled = false;
            }
            else if (type.Equals("BRONZE"))
            {
                chestLevelText.color = ChestConstants.BronzeChestLevelColor;
            }
            else if (type.Equals("SILVER"))
            {
                chestLevelText.color = ChestConstants.SilverChestLevelColor;
            }
            else if (type.Equals("GOLD"))
            {
                chestLevelText.color = ChestConstants.GoldChestLevelColor;
            }
            else
            {
                chestLevelText.enabled = false;
            }
        }

        /// <summary>
        /// Level-up art goes to slot 0, and reward sprites fill the odd slots from 1 upward. Each
        /// customised slot has its start and loop animators disabled, while even slots keep their
        /// animators and sprites.
        /// </summary>
        private void SetupChestRewardSprites(ChestOpenResponse chest)
        {
            List<ChestRandomReward> allRewards = new List<ChestRandomReward>();

            if (chest.HasLevelUp())
            {
                chestSpriteAnimatorsOnStart[0].enabled = false;
                chestSpriteAnimatorsOnLoop[0].enabled = false;
                chestSpritesOnStart[0].sprite = ChestLevelUpSprite;
                chestSpritesOnLoop[0].sprite = ChestLevelUpSprite;
                // Shows the next level capped at 99. For example, level 42 shows 43, while both 98
                // and 99 show 99.
                int level = Math.Min(chest.level + 1, 99);
                chestLevelUpTextOnStart.enabled = true;
                chestLevelUpTextOnStart.text = level.ToString();
                chestLevelUpTextOnLoop.enabled = true;
                chestLevelUpTextOnLoop.text = level.ToString();
            }

            // Experience gets a synthetic reward carrying only its type, so it maps to the
            // experience sprite. Chips are not added here and never get an orbit sprite.
            if (chest.xpReward > 0)
            {
                ChestRandomReward experience = new ChestRandomReward
                {
                    type = "EXPERIENCE"
                };

                allRewards.Add(experience);
            }

            if (chest.randomRewards != null)
            {
                for (int i = 0; i < chest.randomRewards.Count; i++)
                {
                    allRewards.Add(chest.randomRewards[i]);
                }
            }

            int dynamicElements = allRewards.Count;

            if (dynamicElements > 0)
            {
                // j starts at the reward count and drops by one per odd slot, never below zero.
                // With 3 rewards, j runs 3, 2, 1, 0, 0, which picks indexes 0, 2, 1, 0, 0. The
                // first reward appears first, and the list is then walked backwards before
                // settling on the first reward.
                int j = dynamicElements;

                // The loop length comes from chestSpriteAnimatorsOnLoop, but the start animators
                // and both renderer arrays use the same index, so each must be at least as long.
                for (int i = 1; i < chestSpriteAnimatorsOnLoop.Length; i++)
                {
                    if (i % 2 != 0)
                    {
                        chestSpriteAnimatorsOnStart[i].enabled = false;
                        chestSpriteAnimatorsOnLoop[i].enabled = false;
                        chestSpritesOnStart[i].sprite = GetChestSpriteByType(allRewards[(j % dynamicElements)]);
                        chestSpritesOnLoop[i].sprite = GetChestSpriteByType(allRewards[(j % dynamicElements)]);
                        j = Mathf.Max(0, j - 1);

                    }
                }
            }
        }

        /// <summary>
        /// Any type not listed here, including CHIP, returns a null sprite.
        /// </summary>
        private Sprite GetChestSpriteByType(ChestRandomReward randomReward)
        {
            switch (randomReward.type)
            {
                case "EXPERIENCE":
                    return ChestExperienceSprite;
                case "PRIVATE_TABLE":
                    return ChestPrivateTableSprite;
                case "AUTO_SORT":
                    return ChestAutoSortSprite;
                case "CHAT":
                    return ChestChatSprite;
                case "GEMS":
                    return ChestGemSprite;
                case "GIFTS":
                    return GetGiftSprite(randomReward.giftType);
                case "FLAG":
                    return GetFlagSprite(randomReward.flag);
                default:
                    return null;
            }
        }

        private Sprite GetGiftSprite(int giftId)
        {
            return giftDatabase.GetSprite(giftId);
        }

        private Sprite GetFlagSprite(string flag)
        {
            return flagDatabase.GetSprite(flag);
        }

        /// <summary>
        /// Feature rewards report their remaining time in whole days, rounded up; for example, 1.2
        /// days becomes 2. Invalid gifts, flags and unknown types report 0.
        /// </summary>
        private long GetCurrentAmount(ChestRandomReward reward)
        {
            switch (reward.type)
            {
                case "CHIP":
                    return mediator.UserModel.user.chips;
                case "EXPERIENCE":
                    return mediator.UserModel.user.totalExp;
                case "GEMS":
                    return mediator.UserModel.user.gems;
                case "PRIVATE_TABLE":
                    return (long)Math.Ceiling(mediator.UserModel.features.private_table.RemainingTimeSpan.TotalDays);
                case "AUTO_SORT":
                    return (long)Math.Ceiling(mediator.UserModel.features.auto_card_sort.RemainingTimeSpan.TotalDays);
                case "CHAT":
                    return (long)Math.Ceiling(mediator.UserModel.features.chat.RemainingTimeSpan.TotalDays);
                case "GIFTS":
                    GiftModel gift = mediator.GiftManager.GetGift(reward.giftType);
                    return gift.IsValid() ? gift.quantity : 0;
                case "FLAG":
                    return 0;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Shows the skip button again so the player can cut the collect sequence short. The stored
        /// handle lets OnSkipButtonPressed kill it.
        /// </summary>
        public void OnCollectPressed()
        {
            collectPressed = true;
            skipButton.gameObject.SetActive(true);
            collectHandle = Timing.RunCoroutine(CollectCoroutine());
        }

        /// <summary>
        /// Three passes over the active cells, each followed by a wait that matches its last delay.
        /// With 3 active cells, the totals start at 0.4, 0.55 and 0.7 s and the wait is 0.85 s. The
        /// slides start at 0, 0.4 and 0.8 s with a 1.2 s wait. The increase texts fade out from
        /// 1.0, 1.4 and 1.8 s with a 2.2 s wait. Then the balance fades in, and one second later
        /// the exit begins.
        /// </summary>
        private IEnumerator<float> CollectCoroutine()
        {
            collectButton.interactable = false;

            collectButtonCanvasGroup.DOFade(0f, 0.15f);

            float animDelay = 0.4f;

            for (int i = 0; i < rewardCells.Length; i++)
            {
                if (rewardCells[i].gameObject.activeSelf)
                {
                    totalAmountCanvasGroups[i].DOFade(1f, 0.3f).SetDelay(animDelay);
                    animDelay += 0.15f;
                }
            }

            yield return Timing.WaitForSeconds(animDelay);

            animDelay = 0;

            for (int i = 0; i < rewardCells.Length; i++)
            {
                if (rewardCells[i].gameObject.activeSelf)
                {
                    // Copied so that each completion callback captures its own index rather than
                    // the shared loop variable.
                    int index = i;

                    rewards[i].DOAnchorPosY(-350f, 0.4f).SetDelay(animDelay).SetEase(Ease.InBack).OnComplete(() =>
                    {
                        // When a slide completes, the reward is hidden by zero scale, its increase
                        // text rises and fades in, and the cell updates its total.
                        rewards[index].localScale = Vector3.zero;
                        increaseTextTransforms[index].DOAnchorPosY(-75, 0.5f);
                        increaseTextCanvasGroups[index].DOFade(1f, 0.25f);
                        rewardCells[index].UpdateTotal();
                    }).OnStart(() =>
                    {
                        mediator.AudioManager.PlaySfx("Chest Gift Slide", true);
                    });

                    animDelay += (0.4f);
                }
            }

            yield return Timing.WaitForSeconds(animDelay);

            animDelay = 1f;

            for (int i = 0; i < rewardCells.Length; i++)
            {
                if (rewardCells[i].gameObject.activeSelf)
                {
                    increaseTextCanvasGroups[i].DOFade(0, 0.25f).SetDelay(animDelay);
                    animDelay += (0.4f);
                }
            }

            yield return Timing.WaitForSeconds(animDelay);

            balanceText.DOFade(1f, 0.45f);

            yield return Timing.WaitForSeconds(1f);

            exitHandle = Timing.RunCoroutine(ExitCoroutine());
        }

        /// <summary>
        /// Shared by the collect and skip paths. Destroy on the particle components removes those
        /// components, not their GameObjects.
        /// </summary>
        private IEnumerator<float> ExitCoroutine()
        {
            winCircle.DOScale(0f, 0.6f).SetEase(Ease.InBack);
            rewardSafe.DOScale(0f, 0.4f).SetEase(Ease.InBack);

            foreach (ParticleSystem particleSystem in rewardParticleSystems)
            {
                if (particleSystem != null)
                {
                    particleSystem.gameObject.SetActive(false);
                }
            }

            Destroy(lightEffectParticleSystem);
            Destroy(sparkleParticleSystem);

            foreach (var chestSprite in chestSpritesOnStart)
            {
                chestSprite.DOFade(0, 0.45f);
            }

            foreach (var chestSprite in chestSpritesOnLoop)
            {
                chestSprite.DOFade(0, 0.45f);
            }

            chestLevelUpTextOnLoop.DOFade(0, 0.45f);
            chestLevelUpTextOnStart.DOFade(0, 0.45f);
            mainCanvasGroup.DOFade(0f, 0.65f);

            // This wait matches the 0.65 s main canvas fade. Only then is the orbit sound stopped,
            // the lobby music (stopped in ChestDrop) resumed and the scene unloaded.
            yield return Timing.WaitForSeconds(0.65f);

            mediator.AudioManager.StopSfx("Chest Orbit");

            Timing.KillCoroutines(orbitLoop);
            mediator.AudioManager.PlayMusic("Lobby music");
            GinCamera.UnloadTopScene(null, null);
        }

        /// <summary>
        /// The back button acts only while skip is visible: during the intro until the collect
        /// button starts appearing, and again after collect is pressed.
        /// </summary>
        public void HandleBackButton()
        {
            if (skipButton.gameObject.activeInHierarchy)
            {
                OnSkipButtonPressed();
            }
        }
    }
}
