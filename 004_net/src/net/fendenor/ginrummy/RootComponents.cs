/*
 * Turns every GameObject in the serialized rootComponents array on or off together; an empty array
 * does nothing.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class RootComponents : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] rootComponents;

        public void SetActiveRootComponents(bool isActive)
        {
            foreach (var component in rootComponents)
            {
                component.SetActive(isActive);
            }
        }
    }
}
