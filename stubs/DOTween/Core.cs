// Stand-in for DOTween's DG.Tweening.Core (TweenerCore, the getter and setter delegates of
// DOTween.To, and the hidden component whose Update advances the tweens) and
// DG.Tweening.Plugins.Options (the option types named in TweenerCore).
using System.Collections;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T value);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore()
        {
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime);
        }

        private void OnDestroy()
        {
            DOTween.Clear(this);
        }

        internal IEnumerator WaitFor(Tween tween)
        {
            while (tween.active)
            {
                yield return null;
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }
}
