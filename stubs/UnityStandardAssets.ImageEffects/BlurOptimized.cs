// Stand-in for Unity's Standard Assets image effect BlurOptimized: a camera component that the
// game turns on and off; nothing is drawn here, so it only holds its enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
