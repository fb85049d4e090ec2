/*
 * Runs the private-table card in the lobby carousel, which is locked until the player reaches a
 * minimum level set in features. Initialize sets the lock state and shrinks the button to zero.
 * EvaluateState checks the level again and delays a locked-to-unlocked change so the chain
 * animation plays on the next InFront. InFront pops the button in (unless suppressed once) and
 * starts the balloons swaying. InBack, CarouselMoved and Reset stop the balloons and return them
 * to their stored positions; CarouselMoved also shrinks the button. The Position setter darkens
 * the card as the value rises.
 */
using System;
using System.Collections;
using DG.Tweening;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace net.fendenor.ginrummy
{
    public class LobbyPlayWithFriends : CarouselItem
    {
        public enum LockState
        {
            LOCKED,
            UNLOCKED
        }

        /// <summary>
        /// Length in seconds of the button's pop in and pop out.
        /// </summary>
        private const float POP_DURATION = 0.25f;
        
        /// <summary>
        /// The struct is marked Serializable so its chain images can be set through the serialized
        /// cardLock field.
        /// </summary>
        [Serializable]
        private struct Lock
        {
            [SerializeField] private Image leftChain;
            [SerializeField] private Image rightChain;
            [SerializeField] private Image chainLock;

            public void Locked()
            {
                SetVisibility(true);
            }

            public void Unlocked()
            {
                SetVisibility(false);
            }
            
            public IEnumerator Unlock()
            {
                Color noAlpha = new Color(1, 1, 1, 0);
                // C# does not let a lambda capture this inside a struct, so a copy is used. The
                // copy still points at the same Image objects.
                Lock current = this;
                // Each call moves all three images down by 5 units and fades their alpha from 1 to
                // 0 as t goes from 0 to 1.
                PeakCoroutine unlock = new PeakCoroutine(t =>
                                                             {
                                                                 current.leftChain.rectTransform.anchoredPosition +=
                                                                     Vector2.down * 5;
                                                                 current.rightChain.rectTransform.anchoredPosition +=
                                                                     Vector2.down * 5;
                                                                 current.chainLock.rectTransform.anchoredPosition +=
                                                                     Vector2.down * 5;
                                                                 current.leftChain.color = Color.Lerp(Color.white,
                                                                                              noAlpha, t);
                                                                 current.rightChain.color = Color.Lerp(Color.white,
                                                                                               noAlpha, t);
                                                                 current.chainLock.color = Color.Lerp(Color.white,
                                                                                              noAlpha, t);
                                                             }
                                                        );

                // Runs the fade over 0.5 s and passes Unlocked, which disables the three images.
                yield return ViewUtil.BaseCoroutine(unlock, 0.5f, null, Unlocked);
            }

            private void SetVisibility(bool visible)
            {
                leftChain.enabled = visible;
                rightChain.enabled = visible;
                chainLock.enabled = visible;
            }
        }

        [SerializeField] private Button   button;
        [SerializeField] private TextMeshProUGUI buttonText;
        [SerializeField] private RectTransform[]      balloons;
        [SerializeField] private Lock     cardLock;
        [SerializeField] private NewColorManipulator colorManipulator;
        
        private Vector3[] balloonPositions;
        private UserModel userModel;
        private LockState lockState;
        private bool      unlockWhenInFront;
        private bool      suppressButtonPop;

        /// <summary>
        /// The getter always returns 0. The setter maps 0 to full brightness 1, 0.5 to 0.75 and 1
        /// to 0.5; Lerp clamps values outside that range.
        /// </summary>
        public override float Position
        {
            get
            {
                return 0;
            }
            set
            {
                float darkness = Mathf.Lerp(1, 0.5f, value);
                colorManipulator.SetDarkness(darkness);
            }
        }
        
        public LockState State
        {
            get { return lockState; }
        }

        public void Initialize(UserModel userModel, PictureUtil.RequestUserDelegate request)
        {
            this.userModel  = userModel;

            // EaseOut(0) = 1 - (0 - 1)^2 = 0, so the button starts at zero scale until ShowButton
            // grows it to 1.
            float startScale = EaseOut(0);
            Vector3 scale = new Vector3(startScale, startScale, startScale);
            button.transform.localScale = scale;

            // Reaching the level exactly unlocks the card: level 10 against a minimum of 10 is
            // unlocked.
            if (userModel.user.level >= userModel.features.private_table.rules.minimum_level)
            {
                lockState = LockState.UNLOCKED;
                cardLock.Unlocked();
            }
            else
            {
                lockState = LockState.LOCKED;
                cardLock.Locked();
            }
        }

        public void SuppressButtonPop()
        {
            suppressButtonPop = true;
        }
        
        public override void InFront()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            
            // A suppression covers only one InFront, because the flag is cleared here.
            if (suppressButtonPop)
            {
                suppressButtonPop = false;
            }
            else
            {
                ShowButton();
            }
            if (unlockWhenInFront)
            {
                // This plays the chain animation that EvaluateState deferred.
                StartCoroutine(cardLock.Unlock());
            }

            MoveBalloons();
        }

        public override void InBack()
        {
            StopBalloons();
        }

        public override void CarouselMoved()
        {
            StopBalloons();
            HideButton();
        }

        public void EvaluateState(Features features)
        {
            // Calls made while the card is inactive change nothing, so a level change counts only
            // once the card is active.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            
            if (userModel.user.level >= userModel.features.private_table.rules.minimum_level)
            {
                // Only a change away from LOCKED defers the animation. The chains stay visible
                // until InFront plays it.
                if (lockState == LockState.LOCKED)
                {
                    unlockWhenInFront = true;
                }
                lockState = LockState.UNLOCKED;
            }
            else
            {
                cardLock.Locked();
                lockState = LockState.LOCKED;
            }
            switch (lockState)
            {
                case LockState.LOCKED:
                    buttonText.text = "UNLOCKS AT LEVEL " + userModel.features.private_table.rules.minimum_level;
                    break;
                case LockState.UNLOCKED:
                    buttonText.text = "CREATE PRIVATE TABLE";
                    break;
            }
        }

        public void Reset()
        {
            StopBalloons();
        }
        
        /// <summary>
        /// The first call caches the balloon positions, the same way MoveBalloons does, so
        /// StopBalloons can restore them after the 80-unit slide down.
        /// </summary>
        public void SlideTitle()
        {
            int length = balloons.Length;
            if (balloonPositions == null)
            {
                balloonPositions = new Vector3[length];

                for (int i = 0; i < length; i++)
                {
                    balloonPositions[i] = balloons[i].localPosition;
                }
            }
            
            for (int i = 0; i < length; i++)
            {
                RectTransform balloon = balloons[i];
                balloon.DOLocalMoveY(balloon.localPosition.y - 80, 0.5f);
            }
        }

        public IEnumerator PulsateButton()
        {
            float angle = 0;
            while (true)
            {
                // The angle advances 360 degrees per second, so the scale swings between 0.95 and
                // 1.05 once a second until the caller stops the coroutine.
                angle = (angle + 360 * Time.deltaTime) % 360;
                button.transform.localScale = Vector3.one + Vector3.one * Mathf.Sin(angle * Mathf.Deg2Rad) * 0.05f;
                
                yield return null;
            }
        }
        
        private void MoveBalloons()
        {
            int length = balloons.Length;
            if (balloonPositions == null)
            {
                balloonPositions = new Vector3[length];

                for (int i = 0; i < length; i++)
                {
                    balloonPositions[i] = balloons[i].localPosition;
                }
            }
            
            for (int i = 0; i < balloons.Length; i++)
            {
                RectTransform balloon = balloons[i];
                // Each balloon gets a random direction, a distance of 5 to 8 units (the integer
                // Range excludes 9) and a period of 0.7 to 0.9 s, looping back and forth without
                // end.
                int direction = Random.Range(0, 2) == 0 ? -1 : 1;

                // Killing an existing tween first keeps sway tweens from stacking on the same
                // balloon.
                if (DOTween.IsTweening(balloon))
                {
                    balloon.DOKill();
                }
                balloon.DOLocalMoveX(balloon.localPosition.x + Random.Range(5, 9) * direction, Random.Range(0.7f, 0.9f))
                       .SetEase(Ease.InOutSine)
                       .SetLoops(-1, LoopType.Yoyo);
            }
        }

        private void StopBalloons()
        {
            int length = balloons.Length;
            for (int i = 0; i < length; i++)
            {
                RectTransform balloon = balloons[i];
                
                if (DOTween.IsTweening(balloon))
                {
                    balloon.DOKill();
                }

                // Before any positions are cached there is nothing to restore, so the balloons are
                // only stopped.
                if (balloonPositions != null)
                {
                    balloon.localPosition = balloonPositions[i];
                }
            }
        }

        private void HideButton()
        {
            // DOComplete finishes any scale tween that is still running, so the new tween starts
            // from that tween's end value.
            button.transform.DOComplete();
            button.transform.DOScale(0, POP_DURATION).SetEase(Ease.InBack);
        }
        
        private void ShowButton()
        {
            button.transform.DOComplete();
            button.transform.DOScale(1, POP_DURATION).SetEase(Ease.OutBack);
        }
        
        private float EaseOut(float  t)
        {
            // The curve is 1 - (t - 1)^2 clamped to 0..1; for example, t = 0.5 gives 0.75.
            return Mathf.Clamp01(-Mathf.Pow(t - 1, 2) + 1);
        }
        
    }
}
