/*
 * Vibrates the device at once when delay is zero or negative, and otherwise after delay seconds
 * through a coroutine chain on the injected runner.
 */
using net.fendenor.gaminglib.util;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class HandheldImpl : HandheldInterface
	{
		[Inject]
		public ICoroutineRunner coroutineRunner{ get; set; }

		public void Vibrate(float delay = 0)
		{
			if (delay > 0) {
				CoroutineChain.StartChain (coroutineRunner).Delay (delay).Add (() => {
					Handheld.Vibrate ();
				}).Start ();
			} else 
				Handheld.Vibrate ();
		}
	}
}
