/*
 * Switches a tab title between a larger active style (font size 56, height 74) and a smaller
 * inactive one (40, 64). Only the height in sizeDelta changes, so the width set in the layout is
 * kept.
 */
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class TabTitleText : MonoBehaviour
    {
        public TextMeshProUGUI text;

        public void Activate()
        {
            text.fontSize = 56;
            var tempSize = text.rectTransform.sizeDelta;
            tempSize.y = 74;
            text.rectTransform.sizeDelta = tempSize;
        }

        public void Deactivate()
        {
            text.fontSize = 40;
            var tempSize = text.rectTransform.sizeDelta;
            tempSize.y = 64;
            text.rectTransform.sizeDelta = tempSize;
        }

        public void SetText(string s)
        {
            text.text = s;
        }
    }
}
