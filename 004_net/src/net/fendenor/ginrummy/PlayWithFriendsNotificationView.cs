/*
 * A panel that slides into place, brings an avatar in from the left, then types out checklist
 * lines one after another, ticking each when done. Present doesn't run anything itself: it returns
 * a chain for the caller to start, or null when the object is inactive. Start caches the panel's
 * height and x so ToggleAnimation can slide between closed and open. Hide slides the panel back
 * out only when it is open, and Reset stops coroutines and clears the lines.
 */
using DG.Tweening;
using strange.extensions.mediation.impl;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
    public class PlayWithFriendsNotificationView : View
    {
        [Inject]
        public IAudioManager audioManager { get; set; }

        [SerializeField]
        private RectTransform avatar;

        [SerializeField]
        private CheckList[] lines;

        /// <summary>
        /// Being a struct, each element is copied when read. Content and tick are component
        /// references, though, so Reveal and Reset on a copy still change the shown text and tick.
        /// </summary>
        [Serializable]
        private struct CheckList
        {
            public TextMeshProUGUI content;
            public Image tick;
            public string text;
            public AudioClip audioClip;

            public IEnumerator Reveal()
            {
                content.text = string.Empty;
                char[] chars = text.ToCharArray();
                for (int i = 0; i < chars.Length; i++)
                {
                    content.text += chars[i];
                    // Types one character every 25 ms, so a 40-character line takes about a second
                    // before the tick and the one-second pause.
                    yield return new WaitForSeconds(25f / 1000f);
                }

                if (tick != null)
                {
                    tick.enabled = true;
                }
                yield return new WaitForSeconds(1f);
            }

            public void Reset()
            {
                content.text = string.Empty;

                if (tick != null)
                {
                    tick.enabled = false;
                }
            }            
        }

        private float height;

        private float xPosition;

        private RectTransform rectTransform;

        public bool isOpen { get; private set; }

        public enum Type
        {
            Default = 1,
            Knock = 4,
            QuestEventReward = 5,
            ChestReward = 6
        }

        protected override void Start()
        {
            base.Start();

            rectTransform = gameObject.transform as RectTransform;
            // Height is the closed offset: y equal to height is the closed position and 0 the open
            // one.
            height = rectTransform.sizeDelta.y;
            xPosition = rectTransform.anchoredPosition.x;

            for (int i = 0, count = lines.Length; i < count; i++)
            {
                CheckList line = lines[i];
                line.Reset();
            }
        }

        public CoroutineChain Present()
        {
            // Moved to last sibling so it draws over the other children of its parent.
            gameObject.transform.SetAsLastSibling();
            if (gameObject.activeInHierarchy)
            {
                CoroutineChain chain = CoroutineChain.StartChain(StartCoroutine)
                    + ToggleAnimation(true)
                    + ShowSam();
                for (int i = 0, count = lines.Length; i < count; i++)
                {
                    // The copy is declared inside the loop, so each closure plays its own line's
                    // clip.
                    CheckList line = lines[i];
                    if (line.audioClip != null)
                    {
                        chain.Add(() =>
                        {
                            audioManager.PlaySfx(line.audioClip, true);
                        });
                    }
                    chain.Add(line.Reveal());
                }                
                return chain;
            }
            return null;
        }

        public void Hide()
        {
            if (isOpen)
            {
                StartCoroutine(ToggleAnimation(false));
            }
        }

        public void Reset()
        {
            StopAllCoroutines();
            for (int i = 0, count = lines.Length; i < count; i++)
            {
                CheckList line = lines[i];
                line.Reset();
            }
        }

        private IEnumerator ToggleAnimation(bool opening)
        {
            float currentDuration = 0f;
            float duration = 0.3f;

            while (currentDuration <= duration)
            {
                // Example, opening: at 0.15 s of 0.3 the ratio is 0.5 and y is half the height.
                // Closing flips the ratio, so the panel moves the other way.
                float timeRatio = currentDuration / duration;
                timeRatio = opening ? timeRatio : 1.0f - timeRatio;
                rectTransform.anchoredPosition = new Vector2(xPosition, height * (1.0f - timeRatio));
                currentDuration += Time.deltaTime;
                yield return null;
            }
            // The loop can end short of the full duration, so the final position is set exactly,
            // and isOpen only changes once the slide is done.
            rectTransform.anchoredPosition = new Vector2(xPosition, height * (1.0f - (opening ? 1f : 0f)));
            isOpen = opening;
        }

        private IEnumerator ShowSam()
        {
            // The avatar moves from x -150 to 10 over half a second on an ease in-out curve.
            Vector2 intialPosition = new Vector2(-150f, 0f);
            Vector2 targetPosition = new Vector2(10f, 0f);
            PeakCoroutine sam = new PeakCoroutine(t => {
                avatar.anchoredPosition = Vector2.Lerp(intialPosition, targetPosition, t);
            });
            yield return ViewUtil.BaseCoroutine(sam, 0.5f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        }
    }
}
