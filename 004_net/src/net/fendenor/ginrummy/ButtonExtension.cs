/*
 * Adds press feedback and click throttling to a Unity Button on the same object. On pointer down
 * it logs, plays a click sound and applies a configured move, scale and colour change to a set of
 * graphics; on pointer up it reverts them. On click, if disableDuration is positive, it makes the
 * button non-interactable and uses the injected coroutine runner to restore it after that many
 * seconds. Unity delivers pointer up before click, so the effect is already reverted by the time
 * the click handler can disable the button.
 */
using System.Collections;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    [DisallowMultipleComponent]
    public class ButtonExtension : View, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public ICoroutineRunner runner { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        /// <summary>
        /// Offsets are added on Apply and subtracted on Revert; a second Apply before Revert would
        /// add them again and record the already changed colours as the originals.
        /// </summary>
        [System.Serializable]
        private class ClickEffect
        {
            [SerializeField]
            public Vector3 move;

            [SerializeField]
            public Vector3 scale;

            [Range(0f, 1f)]
            public float alpha = 1f;
            [Range(0f, 1f)]
            public float darkness;

            [SerializeField]
            public Graphic[] graphics;
            /// <summary>
            /// Colours captured at the last Apply, one per graphic, which Revert uses to restore
            /// them.
            /// </summary>
            private Color[] original;
            private bool applied;

            public void Apply()
            {
                applied = true;
                // A zero vector means no scale change is configured, so the loop is skipped.
                if (scale != default(Vector3))
                {
                    foreach (var graphic in graphics)
                    {
                        var localScale = graphic.transform.localScale + scale;
                        graphic.transform.localScale = localScale;
                    }
                }

                if (move != default(Vector3))
                {
                    foreach (var graphic in graphics)
                    {
                        var pos = graphic.transform.position + move;
                        graphic.transform.position = pos;
                    }
                }

                // The colour cache is reallocated only when its length no longer matches the
                // graphics array.
                if (original == null || original.Length != graphics.Length)
                {
                    original = new Color[graphics.Length];
                }

                for (int i = 0; i < graphics.Length; ++i)
                {
                    original[i] = GetColor(graphics[i]);
                    // darkness scales RGB toward black and alpha replaces the original alpha:
                    // white with darkness 0.25 and alpha 1 becomes (0.75, 0.75, 0.75, 1).
                    Color color = new Color(
                        original[i].r * (1f - darkness),
                        original[i].g * (1f - darkness),
                        original[i].b * (1f - darkness),
                        alpha);
                    SetColor(graphics[i], color);
                }
            }

            public void Revert()
            {
                // Without a prior Apply there are no offsets to undo and no captured colours, so
                // nothing is changed.
                if (!applied)
                {
                    return;
                }

                if (scale != default(Vector3))
                {
                    foreach (var graphic in graphics)
                    {
                        var localScale = graphic.transform.localScale - scale;
                        graphic.transform.localScale = localScale;
                    }
                }

                if (move != default(Vector3))
                {
                    foreach (var graphic in graphics)
                    {
                        var pos = graphic.transform.position - move;
                        graphic.transform.position = pos;
                    }
                }

                for (int i = 0; i < graphics.Length; ++i)
                {
                    SetColor(graphics[i], original[i]);
                }

                applied = false;
            }

            /// <summary>
            /// TextMeshProUGUI instances are cast and read through their own color property; other
            /// graphics use Graphic.color.
            /// </summary>
            private Color GetColor(Graphic graphic)
            {
                if (graphic is TextMeshProUGUI)
                {
                    var tmp = (TextMeshProUGUI)graphic;
                    return tmp.color;
                }
                else
                {
                    return graphic.color;
                }
            }
            
            private void SetColor(Graphic graphic, Color color)
            {
                if (graphic is TextMeshProUGUI)
                {
                    var tmp = (TextMeshProUGUI)graphic;
                    tmp.color = color;
                }
                else
                {
                    graphic.color = color;
                }
            }
        }

        /// <summary>
        /// Seconds the button stays non-interactable after a click; zero or less turns throttling
        /// off.
        /// </summary>
        public float disableDuration;

        [SerializeField, HideInInspector]
        private string customClickSound;
        public string CustomClickSound { get { return customClickSound; } set { customClickSound = value; } }

        [SerializeField]
        private ClickEffect clickEffect;

        [SerializeField]
        private bool mute;

        private Button button;

        public bool IsEnabled { get { return button.interactable; } }

        protected override void Awake()
        {
            button = gameObject.GetComponent<Button>();
        }

        private void PlayButtonClickSound()
        {
            if (mute)
            {
                return;
            }
            // Falls back to the "Button click" sound when no custom sound name is set.
            var sound = string.IsNullOrEmpty(CustomClickSound) ? "Button click" : CustomClickSound;
            audioManager.PlaySfx(sound, true);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Feedback applies only while the button exists, is interactable and is the object the
            // event system has selected.
            if (!button.IsDestroyed() && eventData.selectedObject == gameObject && button.interactable)
            {
                logger.I(gameObject.name + " pressed");
                PlayButtonClickSound();
                clickEffect.Apply();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Guarded the same way as Apply, and Revert itself does nothing when no Apply
            // happened.
            if (!button.IsDestroyed() && eventData.selectedObject == gameObject && button.interactable)
            {
                clickEffect.Revert();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!button.IsDestroyed() && eventData.selectedObject == gameObject)
            {
                // Clicks on a button that is already disabled do not restart the timer.
                if (disableDuration > 0 && button.interactable)
                {
                    Disable();
                }
            }
        }

        public void Disable()
        {
            button.interactable = false;
            // The re-enable coroutine runs on the injected runner rather than on this component.
            runner.startCoroutine(EnableButton());
        }

        private IEnumerator EnableButton()
        {
            yield return new WaitForSeconds(disableDuration);
            if (!button.IsDestroyed()) //If scene gets destroyed while deactivated, button will be null and unity will throw MissingReferenceException
            {
                button.interactable = true;
            }
        }
    }
}
