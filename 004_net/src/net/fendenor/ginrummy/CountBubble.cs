/*
 * Badge that shows a positive count and hides itself at zero or below. Each time it goes from
 * hidden to visible, it plays a 0.5 s pop that scales the object by popCurve.
 */
using net.fendenor.ginrummy.util;
using System.Collections;
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class CountBubble : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI countText;

        [SerializeField]
        private AnimationCurve popCurve;

        private int count;

        public int Count
        {
            get
            {
                return this.count;
            }
            set
            {
                this.count = value;
                // Every assignment refreshes the display, even when the value has not changed.
                this.Set(this.count);
            }
        }

        private void Set(int count)
        {
            if (count > 0)
            {
                // The pop plays only on the hidden-to-visible change, and the object is activated
                // first so StartCoroutine can run on it. Later updates only change the text.
                if (!base.gameObject.activeSelf)
                {
                    base.gameObject.SetActive(true);
                    base.StartCoroutine(this.Pop());
                }
                this.countText.text = count.ToString();
                return;
            }
            if (base.gameObject.activeSelf)
            {
                base.gameObject.SetActive(false);
            }
        }

        private IEnumerator Pop()
        {
            PeakCoroutine pop = new PeakCoroutine((float t) =>
            {
                base.transform.localScale = Vector3.one * this.popCurve.Evaluate(t);
            });
            yield return ViewUtil.BaseCoroutine(pop, 0.5f);
            yield break;
        }
    }
}
