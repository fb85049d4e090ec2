using System.Collections;
using UnityEngine;

namespace net.fendenor.gaminglib.navigation
{
    /// <summary>
    /// A custom camera move between two screens, run as a coroutine in place of the default one.
    /// </summary>
    public delegate IEnumerator CameraTranslation(Vector3 fromPosition, Vector3 toPosition, Vector3 fromRotation,
        Vector3 toRotation, float duration, Vector3? lookAt, float? fov);
}
