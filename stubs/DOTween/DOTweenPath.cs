// Stand-in for DOTween Pro's DOTweenPath: a component that moves its transform through the
// waypoints set on it in the editor. No scene sets them here, so its tween holds the transform
// where it is for the duration.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenPath : MonoBehaviour
    {
        [SerializeField]
        private float duration = 1f;

        private Tween tween;

        public Tween GetTween()
        {
            if (tween == null)
            {
                Transform target = transform;
                tween = Tweening.To(target, duration, () => target.localPosition, v => target.localPosition = v, Vector3.zero, (start, unused, p) => start);
            }
            return tween;
        }
    }
}
