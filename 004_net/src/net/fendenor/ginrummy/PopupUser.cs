/*
 * Serializable set of UI references for one player slot; GameStartPopup fills its name, chips,
 * level and picture and toggles container.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class PopupUser
    {
        public GameObject container;
        public TMPro.TextMeshProUGUI name;
        public TMPro.TextMeshProUGUI chips;
        public TMPro.TextMeshProUGUI level;
        public TMPro.TextMeshProUGUI score;
        public RawImage image;
        public Image crownImage;
    }
}
