/*
 * Button subclass that shows a lock icon while disabled and a bubble with a notification count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class LockButton : Button
    {
        [SerializeField]
        private Image lockImage;
        [SerializeField]
        private Image notificationBubble;
        [SerializeField]
        private TextMeshProUGUI notificationCount;

        public void UnlockButton(bool enable)
        {
            lockImage.gameObject.SetActive(!enable);
        }

        public void SetCount(int count)
        {
            // Zero or negative counts hide the bubble and leave its old text untouched; any
            // positive count shows the bubble with the number.
            if (count <= 0)
            {
                notificationBubble.gameObject.SetActive(false);
            }
            else
            {
                notificationBubble.gameObject.SetActive(true);
                notificationCount.text = count.ToString();
            }
        }
    }
}
