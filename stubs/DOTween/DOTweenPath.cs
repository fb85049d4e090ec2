// Stand-in for DOTween Pro's DOTweenPath: a component that moves its transform through the
// waypoints set on it in the editor (local positions, each leg taking an equal share of the
// duration). No scene sets them here, so the tween holds the transform where it is.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenPath : MonoBehaviour
    {
        [SerializeField]
        private float duration = 1f;
        [SerializeField]
        private List<Vector3> wps = new List<Vector3>();

        private Tween tween;

        public Tween GetTween()
        {
            if (tween == null)
            {
                Transform target = transform;
                List<Vector3> points = new List<Vector3>();
                Tweener path = Tweening.To(target, duration, () => target.localPosition, v => target.localPosition = v, Vector3.zero, (start, unused, p) =>
                {
                    if (points.Count == 0)
                    {
                        points.Add(start);
                        points.AddRange(wps);
                    }
                    if (points.Count == 1)
                    {
                        return start;
                    }
                    float at = Mathf.Clamp01(p) * (points.Count - 1);
                    int leg = Math.Min((int)at, points.Count - 2);
                    return Vector3.LerpUnclamped(points[leg], points[leg + 1], at - leg);
                });
                path.ease = Ease.Linear;
                tween = path;
            }
            return tween;
        }
    }
}
