using UnityEngine;

namespace net.fendenor.gaminglib.bezier
{
    /// <summary>
    /// Points on Bezier curves of any degree, by repeated interpolation between the control
    /// points (de Casteljau). t is not clamped, so values past 1 extend the curve.
    /// </summary>
    public static class Bezier
    {
        public static Vector3 GetPoint(float t, params Vector3[] points)
        {
            var work = (Vector3[]) points.Clone();
            for (int count = work.Length - 1; count > 0; count--)
            {
                for (int i = 0; i < count; i++)
                {
                    work[i] = work[i] + (work[i + 1] - work[i]) * t;
                }
            }
            return work[0];
        }

        public static Quaternion GetPoint(float t, params Quaternion[] points)
        {
            var work = (Quaternion[]) points.Clone();
            for (int count = work.Length - 1; count > 0; count--)
            {
                for (int i = 0; i < count; i++)
                {
                    work[i] = Quaternion.SlerpUnclamped(work[i], work[i + 1], t);
                }
            }
            return work[0];
        }
    }
}
