/*
 * Shows a user's crown sprite on an Image and animates it in or out when the crown display setting
 * changes. Show records the user and size, loads a SpriteDatabase named "Crowns" from Resources on
 * first need into a static field shared by all instances, and picks a sprite by crown name, with
 * the size appended for non-default sizes. Both subscribed signals lead into
 * OnCrownDisplayChanged. It reacts only for the user last passed to Show, and only when the
 * request differs from the image's current enabled state. Showing pops the scale up from zero;
 * hiding shrinks it, then deactivates the object and disables the image.
 */
using DG.Tweening;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    [RequireComponent(typeof(Image))]
    public class Crown : View
    {
        /// <summary>
        /// Loaded once and kept; every Crown instance reads the same database.
        /// </summary>
        private static SpriteDatabase _crowns;
        /// <summary>
        /// Shared buffer for building sized sprite names. It is created in LoadDictionary, so
        /// GetSprite relies on that having run first.
        /// </summary>
        private static StringBuilder _stringBuilder;

        private Image crownImage;

        /// <summary>
        /// Captured in Start as the size the show tween returns to.
        /// </summary>
        private Vector3 initialScale;

        private User crownUser;

        private CrownSize crownSize;

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public ChangeCrownDisplaySignal ChangeCrownDisplaySignal { get; set; }

        [Inject]
        public UserInfoChangeSignal UserInfoChangeSignal { get; set; }

        protected override void Start()
        {
            base.Start();
            
            initialScale = transform.localScale;
            
            ChangeCrownDisplaySignal.AddListener(OnCrownDisplayChanged);
            UserInfoChangeSignal.AddListener(OnUserInfoChanged);
        }

        private void OnUserInfoChanged(UserInfoChangeResponse response, bool ignored)
        {
            long uid = response.user.uid;
            // A missing accessories object counts as hiding the crown.
            bool shouldShowCrown = response.user.accessories != null && response.user.accessories.showCrown;
            OnCrownDisplayChanged(uid, shouldShowCrown);
        }

        private void OnCrownDisplayChanged(long uid, bool shouldShowCrown)
        {
            // Changes are ignored until Show has assigned a user.
            if (crownUser == null) 
                return;
            
            if (crownUser.uid != uid)
                return;
            
            // True when the image already matches the requested state, in which case no animation
            // starts.
            var bothShowOrHide = shouldShowCrown && crownImage.enabled || !shouldShowCrown && !crownImage.enabled;
            
            if (bothShowOrHide)
                return;

            // DOComplete jumps any running scale tween to its end, so the new tween starts from
            // settled values.
            transform.DOComplete();
                
            if (shouldShowCrown)
            { 
                transform.localScale = GinRummyConstants.VECTOR_ZERO;            
                // Turns the crown on for the user before calling Show, which checks IsCrownEnabled
                // and hides when it is false.
                crownUser.ChangeCrownDisplay(true);
                Show(crownUser, crownSize);
                // The scale was set to zero first, so activating the object does not flash it at
                // full size.
                gameObject.SetActive(true);
             
                transform.DOScale(initialScale, 0.25f).SetEase(Ease.OutBack);
            }
            else
            {               
                transform.DOScale(0, 0.15f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    gameObject.SetActive(false);
                    Hide();
                });
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ChangeCrownDisplaySignal != null)
            {
                ChangeCrownDisplaySignal.RemoveListener(OnCrownDisplayChanged);
            }

            if (UserInfoChangeSignal != null)
            {
                UserInfoChangeSignal.RemoveListener(OnUserInfoChanged);
            }
        }

        public void Show(User user, CrownSize size = CrownSize.Default)
        {
            crownUser = user;
            crownSize = size;

            if (crownUser == null || !crownUser.IsCrownEnabled)
            {
                Hide();
                return;
            }

            if (crownImage == null)
            {
                crownImage = GetComponent<Image>();
            }

            // Kept disabled until a sprite is found, so a failed load leaves nothing visible.
            crownImage.enabled = false;

            if (!LoadDictionary())
            {
                return;
            }

            Sprite sprite = GetSprite(crownUser.Crown, crownSize);

            if (sprite == null)
            {
                Hide();
                return;
            }
            crownImage.enabled = true;
            crownImage.sprite = sprite;
            // SetNativeSize sizes the image to the sprite; turning raycastTarget off keeps the
            // crown from blocking clicks on what lies under it.
            crownImage.SetNativeSize();
            crownImage.raycastTarget = false;
        }

        public void Hide()
        {
            if (crownImage == null)
            {
                crownImage = GetComponent<Image>();
            }
            crownImage.enabled = false;
        }

        private static Sprite GetSprite(string crownName, CrownSize crownSize)
        {
            if (crownSize != CrownSize.Default)
            {
                // For example, crown name "gold" with a size member named Large looks up
                // "gold_Large"; the "F" format writes the enum by its member name.
                _stringBuilder.Length = 0;
                _stringBuilder.Append(crownName)
                    .Append("_")
                    .Append(crownSize.ToString("F"));
                crownName = _stringBuilder.ToString();
            }

            Sprite sprite = _crowns.GetSprite(crownName);

            return sprite;
        }

        private bool LoadDictionary()
        {
            if (_stringBuilder == null)
            {
                _stringBuilder = new StringBuilder();
            }

            // Returns early once loaded, so Resources.Load is only called until it succeeds.
            if (_crowns != null)
            {
                return true;
            }

            if (PeakLogger != null)
            {
                PeakLogger.I("Loading crown dictionary...");
            }

            _crowns = Resources.Load<SpriteDatabase>("Crowns");

            if (_crowns != null)
            {
                return true;
            }

            if (PeakLogger != null)
            {
                PeakLogger.I("Could not find crown dictionary.");
            }

            // On failure _crowns stays null, and the next Show tries the load again.
            return false;
        }
    }
}
