using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// The inbox tab of private messages; its badge shows the number of unread messages.
    /// </summary>
    public class MessageTab : TabView
    {
        [SerializeField]
        private TextMeshProUGUI itemCount;

        private int unreadCount;

        public void UpdateTabCount(int unreadCount)
        {
            this.unreadCount = unreadCount;
            itemCount.text = unreadCount.ToString();
            // The badge is hidden while nothing is unread.
            itemCount.transform.parent.gameObject.SetActive(unreadCount > 0);
        }

        protected override void OnActive()
        {
        }

        protected override void OnDeactive()
        {
        }

        public override bool HasData()
        {
            return unreadCount > 0;
        }
    }
}
