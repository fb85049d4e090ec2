/*
 * Marks a UI element with an arrow loaded from the "GreenArrow" resource prefab. The static Add
 * attaches the component and sets its direction. Unity runs Start later, so the direction is
 * already set when Start instantiates the arrow as a child, then rotates and positions it.
 * Destroying the component, for example through Remove, also destroys the arrow.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [DisallowMultipleComponent]
    public class GreenArrow : MonoBehaviour
    {
        public enum ArrowDirection
        {
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// Child created in Start and destroyed in OnDestroy.
        /// </summary>
        private GameObject greenArrowObject;
        public ArrowDirection direction;

        void Start()
        {
            CreateGreenArrow();
        }

        void OnDestroy()
        {
            RemoveGreenArrow();
        }

        private void CreateGreenArrow()
        {
            GameObject greenArrowObjectPrefab = Resources.Load("GreenArrow") as GameObject;
            greenArrowObject = Instantiate(greenArrowObjectPrefab);
            greenArrowObject.transform.SetParent(gameObject.transform, false);

            // Rotation is set before position. Both read direction, so it must be set before Start
            // runs.
            SetRotation();
            SetPosition();
        }

        private void RemoveGreenArrow()
        {
            Destroy(greenArrowObject);
            greenArrowObject = null;
        }

        // The position of the arrow is defined by the target button
        // bounds and the arrow direction
        private void SetPosition()
        {
            RectTransform targetRectTransform = gameObject.transform as RectTransform;

            Vector2 targetRectSize = targetRectTransform.rect.size;
            Vector2 position;
            switch (direction)
            {
                case ArrowDirection.Up:
                    position = new Vector2(0, -targetRectSize.y);
                    break;
                case ArrowDirection.Down:
                    position = new Vector2(0, targetRectSize.y);
                    break;
                case ArrowDirection.Left:
                    position = new Vector2(targetRectSize.x, 0);
                    break;
                case ArrowDirection.Right:
                    position = new Vector2(- targetRectSize.x, 0);
                    break;
                // Not reached by the four named values. It matches Left.
                default:
                    position = new Vector2(targetRectSize.x, 0);
                    break;
           }

            RectTransform greenArrowRectTransform = greenArrowObject.transform as RectTransform;
            greenArrowRectTransform.anchoredPosition = position;
        }

        private void SetRotation()
        {
            float rotationZ;
            switch (direction)
            {
                case ArrowDirection.Up:
                    rotationZ = -90;
                    break;
                case ArrowDirection.Down:
                    rotationZ = 90;
                    break;
                case ArrowDirection.Left:
                    rotationZ = 0;
                    break;
                case ArrowDirection.Right:
                    rotationZ = 180;
                    break;
                default:
                    rotationZ = 0;
                    break;
            }

            RectTransform greenArrowRectTransform = greenArrowObject.transform as RectTransform;
            greenArrowRectTransform.localRotation = Quaternion.Euler(0, 0, rotationZ);
        }

        /// <summary>
        /// DisallowMultipleComponent makes AddComponent fail when the object already has a
        /// GreenArrow. The null check then leaves the existing arrow's direction unchanged.
        /// </summary>
        public static void Add(GameObject parentObject, ArrowDirection arrowDirection)
        {
            GreenArrow greenArrow = parentObject.AddComponent<GreenArrow>();
            if (greenArrow != null)
            {
                greenArrow.direction = arrowDirection;
            }
        }

        /// <summary>
        /// Destroying the component runs its OnDestroy, which removes the arrow object.
        /// </summary>
        public static void Remove(GameObject parentObject)
        {
            GreenArrow greenArrow = parentObject.GetComponent<GreenArrow>();
            if (greenArrow != null)
            {
                Destroy(greenArrow);
                greenArrow = null;
            }
        }
    }
}
