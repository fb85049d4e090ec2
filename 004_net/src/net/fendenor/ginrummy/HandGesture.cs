/*
 * Shows an animated hand hint on a canvas. The static Add attaches the component to the canvas and
 * stores the canvas, gesture type and position. In Start, an inactive holder object is made at
 * that position under the canvas, and the prefab for the type is instantiated inside it. The
 * holder becomes visible after half a second. Removing the component destroys the holder and the
 * animation inside it.
 */
using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [DisallowMultipleComponent]
    public class HandGesture : MonoBehaviour
    {
        private GameObject parentObject;
        private Canvas parentCanvas;
        private AnimationType type;
        private Vector2 position;

        void Start()
        {
            CreateHandGesture();
        }

        void OnDestroy()
        {
            RemoveHandGesture();
        }

        private void CreateHandGesture()
        {
            // None, or a type with no matching prefab, creates nothing. The destroy in OnDestroy
            // then gets a null holder.
            if (type == AnimationType.None)
                return;

            GameObject handAnimationObjectPrefab = HandAnimationPrefabFromType(type);
            if (handAnimationObjectPrefab == null)
                return;

            parentObject = new GameObject();
            parentObject.SetActive(false);
            parentObject.name = "ParentHandGesture";
            // A RectTransform is added so the position can be set as an anchored position.
            // Parenting with worldPositionStays false keeps that value relative to the canvas.
            parentObject.AddComponent<RectTransform>().anchoredPosition = position;
            parentObject.transform.SetParent(parentCanvas.gameObject.transform, false);

            GameObject handAnimationObject = Instantiate(handAnimationObjectPrefab);
            handAnimationObject.name = "HandAnimation";
            handAnimationObject.transform.SetParent(parentObject.gameObject.transform, false);

            StartCoroutine(SetVisible());
        }

        /// <summary>
        /// If the component is destroyed within this half second, Unity stops the coroutine along
        /// with it.
        /// </summary>
        private IEnumerator SetVisible()
        {
            yield return new WaitForSeconds(0.5f);
            parentObject.SetActive(true);
        }

        private void RemoveHandGesture()
        {
            Destroy(parentObject);
            parentObject = null;
        }

        /// <summary>
        /// Maps each supported gesture to its resource prefab name. Any other type returns null.
        /// </summary>
        private GameObject HandAnimationPrefabFromType(AnimationType animType)
        {
            if (animType == AnimationType.Tap)
            {
                return Resources.Load("HandTap") as GameObject;
            }
            else if (animType == AnimationType.SwipeDown)
            {
                return Resources.Load("HandSwipeDown") as GameObject;
            }
            else if (animType == AnimationType.SwipeUp)
            {
                return Resources.Load("HandSwipeUp") as GameObject;
            }
            else if (animType == AnimationType.SwipeHorizontally)
            {
                return Resources.Load("HandSwipeHorizontally") as GameObject;
            }
            return null;
        }

        public static void Add(Canvas parentCanvas, AnimationType type, Vector2 position = default(Vector2))
        {
            HandGesture handGesture = parentCanvas.gameObject.AddComponent<HandGesture>();
            // DisallowMultipleComponent makes AddComponent fail on a canvas that already has a
            // HandGesture. The existing gesture is kept as it is.
            if (handGesture != null)
            {
                handGesture.parentCanvas = parentCanvas;
                handGesture.type = type;
                handGesture.position = position;
            }
        }

        /// <summary>
        /// Destroying the component runs OnDestroy, which removes the holder and the hand
        /// animation.
        /// </summary>
        public static void Remove(Canvas parentCanvas)
        {
            HandGesture handGesture = parentCanvas.gameObject.GetComponent<HandGesture>();
            if (handGesture != null)
            {
                Destroy(handGesture);
                handGesture = null;
            }
        }
    }
}
