/*
 * A two-state on/off switch drawn with a UI Slider. A click toggles it, a drag end snaps it to one
 * end, and Initialize sets the starting side. TurnOn and TurnOff always update the slider value,
 * the labels and the background color, but they call switchDelegate and log only when the state
 * actually changes. When the slider is not interactable, user input calls interactionBlockDelegate
 * instead.
 */
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class SwitchSlider : View
    {
        public enum State
        {
            /// <summary>
            /// Starting value, so the first TurnOn or TurnOff, including the one from Initialize,
            /// always counts as a change and calls switchDelegate.
            /// </summary>
            NOT_INITIALIZED = -1,
            TURNED_OFF,
            TURNED_ON
        }

        public delegate void SwitchDelegate(bool open);

        public delegate void InteractionBlockDelegate();

        public SwitchDelegate switchDelegate;

        public InteractionBlockDelegate interactionBlockDelegate;

        [SerializeField]
        private Slider slider;

        [SerializeField]
        private Image backgroundImage;

        [SerializeField]
        private TextMeshProUGUI offText;

        [SerializeField]
        private TextMeshProUGUI onText;

        [Inject]
        public IAudioManager audioManager { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        /// <summary>
        /// Background color while off (red) and on (green); used only when backgroundImage is set.
        /// </summary>
        private readonly Color red = new Color32(255, 48, 44, 255);

        private readonly Color green = new Color32(59, 255, 0, 255);

        private State state = State.NOT_INITIALIZED;

        public void ChangeDisabledColor(Color newColor)
        {
            // ColorBlock is a struct, so the copy is changed and then assigned back to take
            // effect.
            ColorBlock newColors = slider.colors;
            newColors.disabledColor = newColor;
            slider.colors = newColors;
        }

        public void OnPointerClick()
        {
            // If our manager's interactability is off but the gameobject is on, notify our delegate but don't continue the action.
            if (gameObject.activeInHierarchy && !slider.interactable)
            {
                interactionBlockDelegate?.Invoke();
                return;
            }

            // Prevent doing anything if our manager is not active but its gameobject is still on.
            if (gameObject.activeInHierarchy && !slider.enabled)
            {
                return;
            }
            audioManager.PlaySfx("Button click");

            // From NOT_INITIALIZED a click turns the switch on; the else branch is reached only in
            // TURNED_ON.
            if (state != State.TURNED_ON)
            {
                TurnOn();
            }
            else if (state != State.TURNED_OFF)
            {
                TurnOff();
            }
        }

        public void OnDragEnd()
        {
            // If our manager's interactability is off but the gameobject is on, notify our delegate but don't continue the action.
            if (gameObject.activeInHierarchy && !slider.interactable)
            {
                interactionBlockDelegate?.Invoke();
                return;
            }

            // Prevent doing anything if our manager is not active but its gameobject is still on.
            if (gameObject.activeInHierarchy && !slider.enabled)
            {
                return;
            }
            // Compares against half of maxValue: with a range of 0 to 1, a value of 0.6 turns it
            // on and exactly 0.5 turns it off.
            if (slider.value > (slider.maxValue / 2))
            {
                TurnOn();
            }
            else
            {
                TurnOff();
            }
        }

        public void Initialize(bool open)
        {
            if (open)
            {
                TurnOn();
            }
            else
            {
                TurnOff();
            }
        }

        public void EnableInteraction(bool enabled)
        {
            // While this is false, clicks and drag ends call interactionBlockDelegate and do
            // nothing else.
            slider.interactable = enabled;
        }

        private void TurnOff()
        {
            // The visuals are set on every call, even without a state change, so a drag released
            // on the same side still snaps back to the end.
            slider.value = slider.minValue;
            offText.gameObject.SetActive(true);
            onText.gameObject.SetActive(false);
            if (backgroundImage != null)
            {
                backgroundImage.color = red;
            }
            // The delegate and the log fire only on a real change; the state is updated before
            // switchDelegate runs.
            if (state != State.TURNED_OFF)
            {
                state = State.TURNED_OFF;
                if (switchDelegate != null)
                {
                    switchDelegate(false);
                }
                logger.I(string.Format("{0} turned off.", name));
            }
        }

        private void TurnOn()
        {
            slider.value = slider.maxValue;
            offText.gameObject.SetActive(false);
            onText.gameObject.SetActive(true);
            if (backgroundImage != null)
            {
                backgroundImage.color = green;
            }

            if (state != State.TURNED_ON)
            {
                state = State.TURNED_ON;
                if (switchDelegate != null)
                {
                    switchDelegate(true);
                }
                logger.I(string.Format("{0} turned on.", name));
            }
        }
    }
}
