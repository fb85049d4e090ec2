/*
 * Shows a text badge at one corner of the object it is attached to. The badge is created from the
 * "BadgePrefab" resource on the first Show and that instance is reused afterwards. Show sets the
 * text and activates the instance. Hide deactivates it and does nothing before any badge exists.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class Badge : MonoBehaviour
    {
        public enum BadgePosition
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        /// <summary>
        /// Corner used by SetPosition; it is read only when the instance is first created, so
        /// changing it later does not move an existing badge.
        /// </summary>
        public BadgePosition position;

        private BadgePrefab badgePrefab;
        private GameObject instance;

        public void Show(string badgeText)
        {
            if (instance == null)
            {
                // If the resource cannot be loaded as a GameObject, or lacks a BadgePrefab
                // component, Show returns without displaying anything.
                instance = Instantiate(Resources.Load("BadgePrefab")) as GameObject;
                if (instance == null)
                {
                    return;
                }

                badgePrefab = instance.GetComponent<BadgePrefab>();

                if (badgePrefab == null)
                {
                    return;
                }

                // Example: on an object named "Play" the badge is named "PlayBadge".
                instance.name = name + "Badge";
                SetPosition();
            }

            badgePrefab.SetText(badgeText);
            instance.gameObject.SetActive(true);
        }

        public void Hide()
        {
            if (instance == null)
            {
                return;
            }

            instance.gameObject.SetActive(false);
        }

        private void SetPosition()
        {
            var rectTransform = instance.GetComponent<RectTransform>();
            // Passing false keeps the prefab's local layout values, so the badge is placed
            // relative to this parent rather than keeping its old world position.
            rectTransform.SetParent(transform, false);

            var topLeftVector = new Vector2(0f, 1f);
            var topRightVector = new Vector2(1f, 1f);
            var bottomLeftVector = new Vector2(0f, 0f);
            var bottomRightVector = new Vector2(1f, 0f);

            // Anchor min, anchor max and pivot all take the same corner, so a zero anchored
            // position puts the badge's corner exactly on the parent's corner; TopRight uses (1,
            // 1), for example. The default branch falls back to top-left.
            switch (position)
            {
                case BadgePosition.TopLeft:
                    rectTransform.anchorMin = topLeftVector;
                    rectTransform.anchorMax = topLeftVector;
                    rectTransform.pivot = topLeftVector;
                    break;
                case BadgePosition.TopRight:
                    rectTransform.anchorMin = topRightVector;
                    rectTransform.anchorMax = topRightVector;
                    rectTransform.pivot = topRightVector;
                    break;
                case BadgePosition.BottomLeft:
                    rectTransform.anchorMin = bottomLeftVector;
                    rectTransform.anchorMax = bottomLeftVector;
                    rectTransform.pivot = bottomLeftVector;
                    break;
                case BadgePosition.BottomRight:
                    rectTransform.anchorMin = bottomRightVector;
                    rectTransform.anchorMax = bottomRightVector;
                    rectTransform.pivot = bottomRightVector;
                    break;
                default:
                    rectTransform.anchorMin = topLeftVector;
                    rectTransform.anchorMax = topLeftVector;
                    rectTransform.pivot = topLeftVector;
                    break;
            }

            rectTransform.anchoredPosition = new Vector2(0f, 0f);
        }
    }
}
