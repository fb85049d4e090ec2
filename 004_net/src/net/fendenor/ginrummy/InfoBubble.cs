/*
 * Pops up an info bubble next to the UI object currently selected in the event system, fades it
 * in, holds it, fades it out and then deactivates it. Show converts the selected button's position
 * into the bubble's canvas space. It uses screen coordinates when both share the top canvas and
 * the main camera's viewport otherwise. It flips the bubble vertically when the bubble would run
 * past the top of the screen. Each Show stops the tracked fade coroutine before starting a new
 * one, so repeated taps don't stack fades.
 */
using System.Collections;
using DG.Tweening;
using net.fendenor.ginrummy.util;
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy {
    public class InfoBubble : MonoBehaviour {
        private IEnumerator showInfo;

        public void Show() {
            this.gameObject.SetActive(true);
            // Needs a selected object in the current EventSystem to place the bubble; the offsets
            // below are read only after the null check.
            GameObject selectedObject = EventSystem.current.currentSelectedGameObject;
            RectTransform selectedButton = selectedObject != null ? selectedObject.GetComponent<RectTransform>() : null;
            Vector2 canvasSize = ViewUtil.GetCanvasSize();

            if(selectedButton != null) {
                // Offset from the button's pivot to the point at 50% width and 80% height of its
                // rect; a bottom-left pivot on a 200x100 button gives (100, 80).
                Vector2 pivotToCenterOffset = new Vector2(0.5f, 0.8f) - selectedButton.pivot;
                Vector2 deltaPosVector2 = new Vector2(selectedButton.rect.size.x * pivotToCenterOffset.x, selectedButton.rect.size.y * pivotToCenterOffset.y);
                Vector2 localPos;
                RectTransform infoBubble = (RectTransform) GetComponent(typeof(RectTransform));

                if(transform.parent.tag.Equals("TopCanvas") && IsInTopCanvas(selectedButton.gameObject)) {
                    transform.SetAsLastSibling();
                    localPos = RectTransformUtility.WorldToScreenPoint(null, selectedButton.transform.position);
                    // Screen pixels are divided by the canvas scale factor, then shifted by half
                    // the canvas size so the canvas centre becomes the origin.
                    localPos = localPos * (1 / ViewUtil.GetCanvasScaleFactor()) - new Vector2(canvasSize.x * 0.5f, canvasSize.y * 0.5f);
                    infoBubble.anchoredPosition = localPos + deltaPosVector2;
                } else {
                    Vector3 viewportPoint = GinCamera.MainCamera.WorldToViewportPoint(selectedButton.transform.position);
                    // Viewport coordinates run from 0 to 1; x 0.75 on a 1000-wide canvas becomes
                    // 750 - 500 = 250 from the centre.
                    localPos = new Vector2(viewportPoint.x * canvasSize.x - canvasSize.x * 0.5f, viewportPoint.y * canvasSize.y - canvasSize.y * 0.5f);
                    infoBubble.anchoredPosition = localPos + deltaPosVector2;
                }

                // Estimates the bubble's top edge measured from the bottom of the screen. When it
                // exceeds the screen height, a -1 y scale flips the bubble to the other side.
                float infoDistanceToCenter = localPos.y + ViewUtil.ScreenHeight * 0.5f + infoBubble.rect.height;
                if(infoDistanceToCenter > ViewUtil.ScreenHeight) {
                    SetYScale(-1, this.gameObject);
                } else {
                    SetYScale(1, this.gameObject);
                }
            }

            if(showInfo != null) {
                StopCoroutine(showInfo);
            }

            showInfo = ShowInfo();
            StartCoroutine(showInfo);
        }

        /// <summary>
        /// Direct children get the same y scale as the object, so their -1 cancels the parent's
        /// flip and their contents stay upright; grandchildren are not touched.
        /// </summary>
        private void SetYScale(float scaleY, GameObject go) {
            Vector3 scale = go.transform.localScale;
            scale.y = scaleY;
            go.transform.localScale = scale;
            var childCount = go.transform.childCount;
            for(var i = 0; i < childCount; i++) {
                var child = go.transform.GetChild(i);
                Vector3 childScale = child.localScale;
                childScale.y = scaleY;
                child.localScale = childScale;
            }
        }

        /// <summary>
        /// Walks up from the selected object's parent and returns true once it reaches this
        /// bubble's parent, meaning the object sits anywhere under the same container.
        /// </summary>
        public bool IsInTopCanvas(GameObject selected) {
            Transform parent = selected.transform.parent;
            while(parent != null) {
                if(parent == transform.parent) {
                    return true;
                }

                parent = parent.parent;
            }

            return false;
        }

        public bool IsSearchTableInfoBubble() {
            return gameObject.name.Equals("SearchTableInfoBubble");
        }

        /// <summary>
        /// This coroutine is not stored in showInfo, so a later Show does not stop it.
        /// </summary>
        public void StartShowInfoCoroutine(float duration = 1f) {
            StartCoroutine(ShowInfo(duration));    
        }

        /// <summary>
        /// Fades in for half a second, holds for duration seconds and fades out for half a second.
        /// It needs a ColorManipulator on the same object.
        /// </summary>
        public IEnumerator ShowInfo(float duration = 1f) {
            var cManipulator = GetComponent<ColorManipulator>();
            cManipulator.SetAlpha(0f);
            yield return StartCoroutine(ViewUtil.FadeCoroutine(cManipulator, 0, 1, 0.5f));
            yield return new WaitForSeconds(duration);
            yield return StartCoroutine(ViewUtil.FadeCoroutine(cManipulator, 1, 0, 0.5f));
            this.gameObject.SetActive(false);
            showInfo = null;
        }
    }
}
