/*
 * At Start, sets the x and z scale to the stored default times the screen size ratio and leaves y
 * unchanged; for example, a default of 2 with a ratio of 0.5 gives 1.
 */
using UnityEngine;

namespace net.fendenor.ginrummy.util
{
    public class ScreenScaler : MonoBehaviour
    {
        [SerializeField] private float defaultScale;

        /// <summary>
        /// Editor reset callback: records the current x scale as the default.
        /// </summary>
        private void Reset() {
            defaultScale = transform.localScale.x;
        }

        private void Start() {
            var ratio = ViewUtil.GetScreenSizeRatio();
            var newScale = defaultScale * ratio;
            gameObject.transform.localScale = new Vector3(newScale, gameObject.transform.localScale.y, newScale);
        }
    }
}
