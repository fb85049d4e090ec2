/*
 * Declares an empty component that adds nothing beyond MonoBehaviour.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class ChestInfoPage : MonoBehaviour
    {
    }
}
