using UnityEngine;

namespace net.fendenor.gaminglib.bezier
{
    /// <summary>
    /// A path of cubic Bezier curves joined end to end, with control points in the local space of
    /// this transform: points 0 to 3 make the first curve, 3 to 6 the next, and so on. Callers
    /// move the ends (index 0 and the last index) and keep the inner points.
    /// </summary>
    public class BezierSpline : MonoBehaviour
    {
        [SerializeField]
        private Vector3[] points =
        {
            new Vector3(1f, 0f, 0f),
            new Vector3(2f, 0f, 0f),
            new Vector3(3f, 0f, 0f),
            new Vector3(4f, 0f, 0f)
        };

        public Vector3 GetControlPoint(int index)
        {
            return points[index];
        }

        public void SetControlPoint(int index, Vector3 point)
        {
            points[index] = point;
        }

        /// <summary>
        /// The world position at t, from 0 (first point) to 1 (last point).
        /// </summary>
        public Vector3 GetPoint(float t)
        {
            int curveCount = (points.Length - 1) / 3;
            int curve;
            if (t >= 1f)
            {
                t = 1f;
                curve = curveCount - 1;
            }
            else
            {
                t = Mathf.Clamp01(t) * curveCount;
                curve = (int) t;
                t -= curve;
            }
            int i = curve * 3;
            return transform.TransformPoint(Bezier.GetPoint(t, points[i], points[i + 1], points[i + 2], points[i + 3]));
        }
    }
}
