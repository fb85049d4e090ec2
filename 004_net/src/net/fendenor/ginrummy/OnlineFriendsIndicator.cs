/*
 * Shows the online friend count as a badge, hiding the whole object when the count is zero or
 * below.
 */
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class OnlineFriendsIndicator : MonoBehaviour
    {
        public TextMeshProUGUI countText;
        public void SetCount(int count)
        {
            gameObject.SetActive(count > 0);
            countText.text = count.ToString();
        }
    }
}
