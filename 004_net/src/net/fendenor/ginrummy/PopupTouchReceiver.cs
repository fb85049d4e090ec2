/*
 * Raises onScreenTouch whenever a pointer goes down on this UI object; with no subscribers, the
 * press is ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy
{
    public class PopupTouchReceiver : MonoBehaviour, IPointerDownHandler
    {
        public delegate void OnScreenTouch();

        public event OnScreenTouch onScreenTouch;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onScreenTouch != null)
            {
                onScreenTouch();
            }
        }
    }
}
