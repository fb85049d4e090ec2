/*
 * On a click, requests the profile for `userId` and plays a click sound, then ignores further
 * clicks for two seconds. OnDisable turns interaction back on, because disabling the object stops
 * its coroutines before the delay could clear the flag.
 */
using System.Collections;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.audio;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy
{
    public class UserProfileOpener : View, IPointerClickHandler
    {
        [Inject]
        public UserProfileRequestSignal userProfileRequestSignal { get; set; }

        public string userId;

        [Inject]
        public IAudioManager audioManager { get; set; }

        private bool interactionEnabled = true;

        protected override void OnDisable()
        {
            base.OnDisable();
            interactionEnabled = true;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // StartCoroutine can't run on an inactive object, so clicks are ignored unless the
            // object is active in the hierarchy.
            if (gameObject.activeInHierarchy && interactionEnabled)
            {
                interactionEnabled = false;
                userProfileRequestSignal.Dispatch(userId);
                audioManager.PlaySfx("Button click");
                // WaitForSeconds uses scaled time, so the two-second lockout lasts longer while
                // Time.timeScale is reduced and never ends at zero.
                StartCoroutine(EnableInteractionWithDelay(2));
            }
        }

        IEnumerator EnableInteractionWithDelay(int delay)
        {
            yield return new WaitForSeconds(delay);
            interactionEnabled = true;
        }
    }
}
