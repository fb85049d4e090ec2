using System.Collections;
using net.fendenor.gaminglib.pooling;
using UnityEngine;
using System;

namespace net.fendenor.ginrummy.util {
	/// <summary>
	/// A pooled IEnumerator that steps an animation each time MoveNext is called; instances are
	/// reused across calls to Get.
	/// </summary>
	public class BaseCoroutine : IEnumerator, IPoolable {
		private const int POOL_SIZE = 20;
		private static IPool<BaseCoroutine> pool =
			  new Pool<BaseCoroutine>(POOL_SIZE, delegate() { return new BaseCoroutine(); }, false);

		private float elapsedTime;
		private float duration;
		private PeakCoroutine coroutine;
		private AnimationCurve interpolation;
		private Action fallback;
		private Action callback;

		/// <summary>
		/// Only the pool constructs instances, and they start in the same empty state Restore
		/// leaves.
		/// </summary>
		private BaseCoroutine () {
			Restore();
		}

		public object Current {
			get { return null; }
		}

		public float Duration {
			get { return duration; }
		}

		public float ElapsedTime {
			get { return elapsedTime; }
		}

		// instance of IEnumerator type used for coroutines of different types
		// for proper work of coroutine, necessary to call MoveNext() method from StartCoroutine()
		// returns BaseCouritine instance; BaseCoroutine is taken from pool every time its called;
		// coroutine parameter represents the type of coroutine(scale, fade, move, etc...)
		// duration parameter represents total duration of coroutine
		// apply interpolation to make curved lerp instead of linear lerp 
		// fallback is called when duration is not positive
		// callback is called after coroutine performed
		public static BaseCoroutine Get(PeakCoroutine coroutine, float duration, AnimationCurve interpolation = null, Action fallback = null, Action callback = null){
			BaseCoroutine bCoroutine = pool.GetInstance();
			bCoroutine.Initialize(coroutine, duration, interpolation, fallback, callback);
			return bCoroutine;
		}

		private void Initialize(PeakCoroutine coroutine, float duration, AnimationCurve interpolation, Action fallback, Action callback) {
			this.elapsedTime = 0;
			this.coroutine = coroutine;
			this.duration = duration;
			this.interpolation = interpolation;
			this.fallback = fallback;
			this.callback = callback;
		}

		/// <summary>
		/// Each call advances by one frame's deltaTime; the callback runs on the call after
		/// elapsedTime reaches duration, and the fallback runs instead of the animation when
		/// duration is not positive.
		/// </summary>
		public bool MoveNext() {
			Debug.Log(elapsedTime);
			if(duration > 0) {
				if(elapsedTime < duration) {
					elapsedTime += Time.deltaTime;
					float t = interpolation == null ? elapsedTime / duration : interpolation.Evaluate(elapsedTime / duration);
					coroutine(t);
					return true;
				} else {
					if(callback != null) {
						callback();
					}
					return false;
				}
			} else {
				if(fallback != null) {
					fallback();
				}
				return false;
			}
		}

		/// <summary>
		/// Rewinds time only, keeping the animation, curve and callbacks.
		/// </summary>
		public void Reset() {
			elapsedTime = 0;
		}

		/// <summary>
		/// Clears every field so a pooled instance keeps no delegates from its last use.
		/// </summary>
		public void Restore() {
			this.duration = 0;
			this.elapsedTime = 0;
			this.coroutine = null;
			this.interpolation = null;
			this.fallback = null;
			this.callback = null;
		}
		
	}	
}
