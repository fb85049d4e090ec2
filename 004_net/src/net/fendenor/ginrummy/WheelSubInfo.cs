/*
 * Serializable pair of a TextMeshPro description label and a panel object, assigned in the Unity
 * inspector.
 */
using UnityEngine;
using TMPro;

namespace net.fendenor.ginrummy
{
    [System.Serializable]
    public class WheelSubInfo
    {
        public TextMeshProUGUI description;
        public GameObject descriptionPanel;
    }

}
