using UnityEngine;

namespace net.fendenor.gaminglib.bezier
{
    /// <summary>
    /// Points on Bezier curves of any degree, by repeated interpolation between the control
    /// points (de Casteljau). Positions take t unclamped, so values past 1 extend the curve;
    /// rotations clamp t to 0..1.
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
                    work[i] = Quaternion.Slerp(work[i], work[i + 1], t);
                }
            }
            return work[0];
        }
    }
}
