/*
 * Makes this object drift endlessly: Awake chains three random out-and-back local moves and loops
 * the whole chain forever as a yoyo.
 */
using DG.Tweening;
using UnityEngine;

namespace Wellezo.GinRummyPlus
{
    public class WinStreakRecoverFloatingItem : MonoBehaviour
    {
        private void Awake()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(CreateFloatTween());
            sequence.Append(CreateFloatTween());
            sequence.Append(CreateFloatTween());
            sequence.SetLoops(-1, LoopType.Yoyo);
            sequence.SetEase(Ease.InOutSine);
        }

        private Tweener CreateFloatTween()
        {
            Vector3 offset = new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), 0f);
            // Yoyo over two loops brings the object back, so each offset adds no lasting drift.
            return transform.DOBlendableLocalMoveBy(offset, Random.Range(2f, 4f))
                .SetLoops(2, LoopType.Yoyo)
                .SetEase(Ease.InOutSine);
        }
    }
}
