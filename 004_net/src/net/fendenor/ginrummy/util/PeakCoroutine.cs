/*
 * Declares a void delegate that takes one float argument, t.
 */
using UnityEngine;

namespace net.fendenor.ginrummy.util
{
    public delegate void PeakCoroutine(float t);
}
