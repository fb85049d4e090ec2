/*
 * Points the attached Canvas at the game's main camera on Awake, also in the editor because of
 * ExecuteInEditMode.
 */
using net.fendenor.ginrummy;
using UnityEngine;

namespace net.fendenor.ginrummy.util
{
    [RequireComponent(typeof(Canvas))]
    [ExecuteInEditMode]
    public class CanvasCameraHelper : MonoBehaviour
    {
        private Canvas canvas;

        private void Awake()
        {
            if (canvas == null)
            {
                canvas = GetComponent<Canvas>();
            }

            if (canvas == null)
            {
                return;
            }

            canvas.worldCamera = GinCamera.MainCamera;
        }
    }
}
