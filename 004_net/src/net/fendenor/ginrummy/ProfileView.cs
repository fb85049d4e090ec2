/*
 * Shows the local user's chips, gems, level, level progress, picture, crown, flag and win streak
 * from userModel, and refreshes them whenever UpdateProfileViewSignal fires while the view is
 * enabled. For a nonzero change, when an active animation text exists, that animation plays first.
 * Its callback then counts the chip or gem label from the old amount to the new one over 1.5
 * seconds on the injected coroutine runner. currentUserId keeps the picture from being requested
 * twice for the same user. Static helpers show or hide a shared always-on profile view, which is
 * found by name under the TopCanvas object and cached.
 */
using System.Collections;
using System.Collections.Generic;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.extensions;
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

namespace net.fendenor.ginrummy
{
    public class ProfileView : strange.extensions.mediation.impl.View
    {
        [Inject] public UpdateProfileViewSignal updateProfileViewSignal { get; set; }
        [Inject] public UserModel userModel { get; set; }
        [Inject] public PictureUtil pictureUtil { get; set; }
        [Inject] public ICoroutineRunner CoroutineRunner { get; set; }

        private static readonly string alwaysOnProfileViewName = "AlwaysOnProfileView";
        private static Transform alwaysOnProfileView;

        public TextMeshProUGUI levelText;
        public TextMeshProUGUI gemsText;
        public TextMeshProUGUI chipsText;
        public CoinAnimationText animationText;
        public RawImage userImage;
        public Image levelProgressImage;
        [SerializeField] private Crown crown;
        [SerializeField] private Flag flag;
        [SerializeField] private WinStreak winStreak;

        /// <summary>
        /// Uid whose picture has been requested; after ResetUserUserId it is 0, so the next
        /// UpdateProfilePicture reloads the picture even for the same user.
        /// </summary>
        private long currentUserId;
        private UserProfileOpener profileOpener;

        protected override void OnEnable()
        {
            base.OnEnable();

            UpdateProfilePicture();
            SetUserInfo(userModel.user);
            // The listener is added on enable and removed on disable, so a hidden view ignores
            // profile updates.
            updateProfileViewSignal.AddListener(UpdateProfile);
        }

        protected override void OnDisable()
        {
            updateProfileViewSignal.RemoveListener(UpdateProfile);
            base.OnDisable();
        }

        public void ResetUserUserId(LoginType loginType)
        {
            currentUserId = 0;
            SetProfileOpenerUserId(string.Empty);
        }

        /// <summary>
        /// The UserProfileOpener is looked up lazily and cached; if this object has none, the id is
        /// dropped.
        /// </summary>
        private void SetProfileOpenerUserId(string uid)
        {
            if (profileOpener == null)
            {
                profileOpener = this.GetComponent<UserProfileOpener>();
            }

            if (profileOpener == null)
            {
                return;
            }

            profileOpener.userId = uid;
        }

        public void UpdateProfilePicture()
        {
            User user = userModel.user;
            // Skips when there is no user or when this user's picture has already been requested.
            if (user == null || currentUserId == user.uid)
            {
                return;
            }
            else
            {
                pictureUtil.ResetProfilePicture(userImage);
                pictureUtil.RequestUserIdProfilePicture(user.uid, userImage);
                currentUserId = user.uid;
            }
        }

        public void UpdateProfile(long amountChange = 0, bool isCoinAmountChanged = true)
        {
            SetProfileOpenerUserId(userModel.UserId);
            UpdateProfilePicture();

            // amountChange is the signed difference already applied to the model. With no
            // animation text, an inactive one, or a zero change, the labels are set directly with
            // no count-up.
            if (animationText == null || this.animationText.gameObject.activeInHierarchy == false || amountChange == 0)
            {
                SetUserInfo(userModel.user, isCoinAmountChanged);
            }
            else
            {
                UpdateProfileWithCountAnimation(amountChange, isCoinAmountChanged);
            }

            ShowCrown(userModel.user);
            ShowFlag(userModel.user);
            ShowWinStreak(userModel.user);
        }

        public void UpdateProfileWithCountAnimation(long amountChange, bool isCoinAmountChanged)
        {
            // The callback passed to PlayAnimation is what starts the count-up for the changed
            // currency.
            animationText.PlayAnimation(amountChange, isCoinAmountChanged, () => SetUserInfo(userModel.user, amountChange, isCoinAmountChanged));
        }

        public void SetUserInfo(User user)
        {
            if (user == null)
            {
                return;
            }

            chipsText.text = user.chips.GetFormattedChipString();
            gemsText.text = user.gems.GetFormattedChipString();
            levelText.text = "level: " + user.level;
            // exp is read as a percentage: exp 45 gives a bar scale of 0.45, and values outside
            // 0..100 clamp to an empty or a full bar.
            levelProgressImage.transform.localScale = new Vector3(Mathf.Clamp01(user.exp / 100f), 1f, 1f);

            ShowCrown(user);
            ShowFlag(user);
            ShowWinStreak(user);
        }

        private void ShowCrown(User user)
        {
            if (crown == null) {
                return;
            }
            crown.Show(user, CrownSize.Small);
        }

        private void ShowFlag(User user)
        {
            if (flag == null) {
                return;
            }
            flag.Show(user);
        }

        public void ShowWinStreak(User user)
        {
            if (winStreak == null)
            {
                return;
            }
            winStreak.Show(user);
        }

        public void HideWinStreak()
        {
            if (winStreak == null)
            {
                return;
            }
            winStreak.Hide();
        }

        /// <summary>
        /// Updates only the changed currency label, chips or gems, together with the level text and
        /// progress bar.
        /// </summary>
        public void SetUserInfo(User user, bool isCoinAmountChanged)
        {
            if (user == null)
            {
                return;
            }

            if(isCoinAmountChanged)
            {
                chipsText.text = user.chips.GetFormattedChipString();
            }
            else
            {
                gemsText.text = user.gems.GetFormattedChipString();
            }
            levelText.text = "level: " + user.level;
            levelProgressImage.transform.localScale = new Vector3(Mathf.Clamp01(user.exp / 100f), 1f, 1f);

        }

        private void SetUserInfo(User user, long amountChange, bool isCoinAmountChanged)
        {
            if (user == null)
            {
                return;
            }

            long finishAmount;
            TextMeshProUGUI amountText;
            if (isCoinAmountChanged)
            {
                finishAmount = user.chips;
                amountText = chipsText;
            } else {
                finishAmount = user.gems;
                amountText = gemsText;
            }

            if (amountText == null)
            {
                return;
            }
            // If the label already equals the final amount in chip format, no count runs.
            if (amountText.text.Equals(finishAmount.ToChipFormat()))
            {
                return;
            }

            // Counting starts from the amount before the change: chips of 1500 with an
            // amountChange of 500 count from 1000 to 1500. The count runs on the injected runner
            // rather than on this component.
            CoroutineRunner.startCoroutine(Count(1.5f, finishAmount - amountChange, finishAmount, isCoinAmountChanged));
        }

        IEnumerator Count(float duration, long startAmount, long finishAmount, bool isCoinAmountChanged)
        {
            float timer = 0;

            // With no difference there is nothing to animate, and the label is left as it is.
            if (finishAmount == startAmount)
                yield break;

            TextMeshProUGUI amountText;
            if(isCoinAmountChanged)
            {
                amountText = chipsText;
            } else {
                amountText = gemsText;
            }

            if (amountText != null)
            {
                amountText.text = startAmount.GetFormattedChipString();
            }

            while (timer < duration)
            {
                timer += Time.deltaTime;
                // Mathf.Lerp clamps its t to 1 and the cast truncates; halfway through, a count
                // from 1000 to 1500 shows 1250.
                long currentAmount = (long)Mathf.Lerp(startAmount, finishAmount, timer / duration);
                if (amountText != null)
                {
                    amountText.text = currentAmount.GetFormattedChipString();
                }
                yield return null;
            }

            // Frame-step timing can leave the loop short of the target, so the exact final amount
            // is written here.
            if (amountText != null)
            {
                amountText.text = finishAmount.GetFormattedChipString();
            }
        }

        public static void ShowAlwaysOnProfileView()
        {
            if (alwaysOnProfileView == null)
            {
                // Transform.Find with a plain name searches only the direct children of TopCanvas;
                // the result is cached in a static field that all instances share.
                alwaysOnProfileView = GameObject.FindGameObjectWithTag("TopCanvas").transform.Find(alwaysOnProfileViewName);
            }
            alwaysOnProfileView.gameObject.SetActive(true);
            // Moving the view to the last sibling draws it above its siblings on that canvas.
            alwaysOnProfileView.SetAsLastSibling();
        }

        public static void HideAlwaysOnProfileView()
        {
            // Before the first Show nothing is cached, so there is nothing to hide.
            if (alwaysOnProfileView == null)
            {
                return;
            }
            alwaysOnProfileView.gameObject.SetActive(false);
        }
    }
}
