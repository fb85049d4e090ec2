/*
 * Moves a pool of Flyer objects along the BezierSpline on the same GameObject. Start fills the
 * pool to the serialized count, and each flyer starts hidden at scale zero. StartAnimation shows
 * all flyers and chains one fly coroutine per flyer, each with a delay after it, then a final
 * delay of duration - delay. When that final delay finishes, every flyer is reset and OnFinish is
 * raised. OnItemFinish is given to each flyer's step coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using net.fendenor.gaminglib.bezier;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
    [RequireComponent(typeof(BezierSpline)), AddComponentMenu("Peak Library/FlyerController")]
    public class FlyerController : strange.extensions.mediation.impl.View
    {
        public Flyer prefab;

        [SerializeField]
        private int count;

        public float duration;

        public float delay;

        public AnimationCurve interpolation;

        public BezierSpline path;

        /// <summary>
        /// The chain from the last StartAnimation call. StopAnimation does nothing until one
        /// exists.
        /// </summary>
        private CoroutineChain coroutineChain;

        private List<Flyer> items = new List<Flyer>();
        public event Action<Flyer> OnItemFinish;
        public event Action OnFinish;

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        protected override void Start()
        {
            // Replaces any path set in the inspector with the required spline component.
            this.path = GetComponent<BezierSpline>();
            SetCount(count);
        }

        public void StartAnimation()
        {
            foreach (Flyer item in items)
                item.gameObject.SetActive(true);

            coroutineChain = CoroutineChain.StartChain(this.StartCoroutine);
            for (int i = 0; i < items.Count; i++)
                coroutineChain.Parallel(FlyCoroutine(items[i])).Delay(delay);
            // The added delays total count*delay + duration - delay. For 3 flyers, a delay of 0.1
            // and a duration of 1, that is 1.2 s.
            coroutineChain.Delay(duration - delay).onFinish += () =>
            {
                foreach (Flyer item in items)
                    ResetItem(item);

                if (OnFinish != null)
                    OnFinish();
            };
            coroutineChain.Start();
        }

        public void StopAnimation()
        {
            if (coroutineChain != null)
            {
                coroutineChain.Stop();
                foreach (Flyer item in items)
                    ResetItem(item);
            }
        }

        
        /// <summary>
        /// On each step, the flyer is placed at the spline's world point for t and then given t
        /// through Notify.
        /// </summary>
        private IEnumerator FlyCoroutine(Flyer item)
        {
            PeakCoroutine fly = new PeakCoroutine((float t) => {
                item.transform.position = path.GetPoint(t);
                item.Notify(t);
            });

            yield return (ViewUtil.BaseCoroutine(fly, duration, interpolation, OnItemFinish, item));
        }

        private void ResetItem(Flyer item)
        {
            item.gameObject.SetActive(false);
            item.transform.localPosition = path.GetPoint(0);
            item.transform.localScale=Vector3.zero;
        }

        /// <summary>
        /// delta is the existing count minus the requested count. A positive value removes flyers
        /// and a negative value creates -delta new ones. New ones are numbered from 0 within each
        /// batch.
        /// </summary>
        private void SetCount(int count)
        {
			int delta = items.Count - count;
			if (delta > 0)
			{
				for (int i = 0; i < delta; i++)
				{
					Flyer excessFlyer = items[items.Count - i];
					items.Remove(excessFlyer);
					Destroy(excessFlyer);
				}
				this.count = count;
			}
			else
			{
				for (int i = 0; i < -delta; i++)
				{
					Flyer newFlyer = Instantiate(prefab);
                    // Each new flyer runs its own setup once, before it is parented and reset.
                    newFlyer.Instantiate();
					newFlyer.transform.SetParent(this.transform, false);
					newFlyer.name = "Item #" + i;
					ResetItem(newFlyer);
					items.Add(newFlyer);
				}
			}
        }

		/// <summary>
		/// Subclasses provide Instantiate for one-time setup and may override Notify to react to
		/// progress t along the path.
		/// </summary>
		public abstract class Flyer : MonoBehaviour
		{
            public abstract void Instantiate();
            public virtual void Notify(float t) { }
		}
    }
}
