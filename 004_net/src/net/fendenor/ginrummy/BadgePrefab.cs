/*
 * Component on the badge prefab that holds its text field and lets Badge set the displayed string.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class BadgePrefab : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI textMesh;

        public void SetText(string badgeText)
        {
            textMesh.text = badgeText;
        }
    }
}
