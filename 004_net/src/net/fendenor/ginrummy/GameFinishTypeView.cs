/*
 * Plays a one-shot reveal. The glass image gets the gin-only or the knock-and-gin sprite and the
 * hole fades in over half a second. After a one-second pause, the glass slides from bottomPosY up
 * to topPosY over one second, and then the mask is disabled.
 */
using DG.Tweening;
using net.fendenor.ginrummy.util;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class GameFinishTypeView : MonoBehaviour
    {
        [SerializeField] Image hole;
        [SerializeField] Image mask;
        [SerializeField] Image glass;
        [SerializeField] Sprite onlyGin;
        [SerializeField] Sprite knockAndGin;
        const float bottomPosY = -70.0f;
        const float topPosY = -10.25f;

        public void Animate(bool isOnlyGin)
        {
            // An object that is already shown means the reveal has run, so the call is ignored.
            if (gameObject.activeSelf)
                return;
            gameObject.SetActive(true);
            mask.enabled = true;
            glass.sprite = isOnlyGin ? onlyGin : knockAndGin;
            var rt = glass.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, bottomPosY);
            hole.color = hole.color.GetColorWithAlpha(0);
            hole.DOFade(1.0f, 0.5f);
            DOTween.Sequence().PrependInterval(1f).Append(rt.transform.DOLocalMoveY(topPosY, 1f)).OnComplete(() =>
            {
                mask.enabled = false;
            });
        }
    }
}
