/*
 * Shows and hides its own GameObject as a popup, tracking the state in isOpen so that repeated
 * open or close calls do nothing. Subclasses extend OpenPopup and ClosePopup. While the popup is
 * open, a held left mouse press outside both the popup rect and the trigger rect closes it.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class DropdownPopup : strange.extensions.mediation.impl.View
    {
        [SerializeField]
        RectTransform trigger;

        bool isOpen;

        void Update()
        {
            bool mouseDown = Input.GetMouseButton(0);
            if (mouseDown && isOpen)
            {
                RectTransform rect = GetComponent<RectTransform>();
                bool isInBounds = RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition, Camera.main);
                // Presses on the trigger are excluded so that they do not close the popup from
                // here.
                bool isInTriggerBounds = RectTransformUtility.RectangleContainsScreenPoint(trigger, Input.mousePosition, Camera.main);
                if (!isInBounds && !isInTriggerBounds)
                {
                    ClosePopup();
                }
            }
        }

        public void TogglePopup()
        {
            if (isOpen)
                ClosePopup();
            else
                OpenPopup();
        }

        public virtual void OpenPopup()
        {
            if (isOpen)
                return;
            isOpen = true;
            gameObject.SetActive(true);
        }

        public virtual void ClosePopup()
        {
            if (!isOpen)
                return;
            isOpen = false;
            gameObject.SetActive(false);
        }
    }
}
