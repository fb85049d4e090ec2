/*
 * Moves UI away from screen insets, using the side portions in BuildInfo.SafeAreaInformation.
 * Awake may switch the CanvasScaler to match height on screens wider than 2:1. Start converts the
 * left and right portions into canvas units. Only if either is non-zero does it shift left-group
 * items right and right-group items left, inset shrink-group rects on both sides, and widen the
 * background.
 */
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.util;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.util
{
    public class CanvasSafeAreaFixer : MonoBehaviour
    {
        public static CanvasSafeAreaFixer instance;
        [SerializeField] private bool dontResizeCanvas;
        [SerializeField] private RectTransform[] LeftGroupComponents = new RectTransform[0];
        [SerializeField] private RectTransform[] RightGroupComponents = new RectTransform[0];
        [SerializeField] private RectTransform[] ShrinkGroupComponents = new RectTransform[0];
        [SerializeField] private RectTransform CanvasBackgroundToEnlarge;
        private float LeftSpace;
        private float RightSpace;

        private void Awake()
        {
            ResizeCanvas();
        }

        private void Start()
        {
            if (CalculateSpaces())
            {
                ApplyLeftSafeAreaSpace();
                ApplyRightSafeAreaSpace();
                ApplyShrinkSafeAreaSpace();
                ApplyCanvasBackgroundEnlarge();
            }
        }

        private bool CalculateSpaces()
        {
            SafeAreaModel model = BuildInfo.SafeAreaInformation;
            // GetComponentInParent because, fixer compenent is attached a root object under anchor which differs for states
            float canvasWidth = GetComponentInParent<RectTransform>().rect.width;
            // Portions are fractions of the canvas width: 0.05 on a canvas 1000 units wide gives
            // 50 units.
            LeftSpace = model.LeftSpacePortion * canvasWidth;
            RightSpace = model.RightSpacePortion * canvasWidth;
            // False when both sides are zero, so screens with no inset are left untouched.
            return (LeftSpace != 0 || RightSpace != 0);
        }

        private void ResizeCanvas()
        {
            // aspect is width over height: 2340x1080 gives about 2.17, so the scaler switches
            // fully to matching height.
            if (!dontResizeCanvas && GinCamera.MainCamera.aspect > 2)
            {
                GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
            }
        }

        private void ApplyLeftSafeAreaSpace()
        {
            for (int i = 0; i < LeftGroupComponents.Length; i++)
            {
                RectTransform component = LeftGroupComponents[i];
                // Adds to the current position, so it has to run once, after layout values are in
                // place.
                component.localPosition += new Vector3(LeftSpace, 0);
            }
        }

        private void ApplyRightSafeAreaSpace()
        {
            for (int i = 0; i < RightGroupComponents.Length; i++)
            {
                RectTransform component = RightGroupComponents[i];
                component.localPosition -= new Vector3(RightSpace, 0);
            }
        }

        private void ApplyShrinkSafeAreaSpace()
        {
            for (int i = 0; i < ShrinkGroupComponents.Length; i++)
            {
                // offsetMin.x grows by LeftSpace and offsetMax.x shrinks by RightSpace, narrowing
                // the rect from both edges while keeping y.
                ShrinkGroupComponents[i].offsetMin = new Vector3(LeftSpace + ShrinkGroupComponents[i].offsetMin.x, ShrinkGroupComponents[i].offsetMin.y);
                ShrinkGroupComponents[i].offsetMax = new Vector2(-RightSpace + ShrinkGroupComponents[i].offsetMax.x, ShrinkGroupComponents[i].offsetMax.y);
            }
        }

        private void ApplyCanvasBackgroundEnlarge()
        {
            if (CanvasBackgroundToEnlarge != null)
            {
                // Doubles the background's local width whatever the inset size.
                CanvasBackgroundToEnlarge.localScale = new Vector3(2, 1, 1);
            }
        }
    }
}
