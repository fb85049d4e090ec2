/*
 * Drives a ring of light objects with one coroutine at a time. Each Activate method first stops
 * the current animation and turns every light off before starting its own, so patterns never
 * overlap. Pre-spin flips lights one by one around the ring, spin moves a lit band of five around
 * it, and post-spin blinks all lights together a fixed number of times.
 */
using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy.wheeloffortune
{
	public class WheelOfFortuneLights : MonoBehaviour
	{
		[SerializeField] 
		private GameObject[] lights;
		
		private int lightCount;
		private IEnumerator lightsAnimation;

		private void Awake()
		{
			// Cached once here, so the Activate methods depend on Awake having already run.
			lightCount = lights.Length;
		}
		
		private void CloseAllLights()
		{
			for (int i = 0; i < lightCount; i++)
			{
				lights[i].SetActive(false);
			}
		}
		
		private IEnumerator PreSpinLightsAnimation()
		{
			int index = 0;
			WaitForSeconds wfs = new WaitForSeconds(0.08f);
			while (true)
			{
				GameObject light = lights[index];
				light.SetActive(!light.activeSelf);
				// Wraps around the ring, so each pass flips every light again; e.g. with 10
				// lights, light 0 toggles at steps 0, 10, 20.
				index = (index + 1) % lightCount;
				yield return wfs;
			}
		}
		
		private IEnumerator SpinLightsAnimation(int activeLightCount)
		{
			WaitForSeconds wfs = new WaitForSeconds(0.05f);
			for (int i = 0; i < activeLightCount; i++)
			{
				lights[i].SetActive(true);
			}

			int firstLightIndex = 0;
			int lastLightIndex = firstLightIndex + activeLightCount - 1;
			while (true)
			{
				// Each step lights the next light ahead of the band and turns off its tail, so the
				// band stays five long; e.g. with 8 lights, 0-4 lit first, then 0 off and 5 on,
				// giving band 1-5.
				lastLightIndex = (lastLightIndex + 1) % lightCount;
				lights[firstLightIndex].SetActive(false);
				lights[lastLightIndex].SetActive(true);
				firstLightIndex = (firstLightIndex + 1) % lightCount;
				yield return wfs;
			}
		}
		
		private IEnumerator PostSpinLightsAnimation(float duration)
		{
			const int totalSwitch = 6;
			int switchCount = 0;
			WaitForSeconds wfs = new WaitForSeconds(duration / totalSwitch);
			while (switchCount < totalSwitch)
			{
				yield return wfs;
				// Six switches alternate on, off, on, off, on, off, so all lights end off once the
				// whole duration has passed.
				bool isActive = switchCount % 2 == 0;
				for (int i = 0; i < lightCount; i++)
				{
					lights[i].SetActive(isActive);
				}
				switchCount++;
			}
		}

		public void StopLightsAnimation()
		{
			if (lightsAnimation == null)
			{
				return;
			}
			StopCoroutine(lightsAnimation);
			lightsAnimation = null;
		}

		public void ActivatePreSpinLightsAnimation()
		{
			StopLightsAnimation();
			CloseAllLights();
			if (lights == null || lightCount == 0)
			{
				return;
			}
			lightsAnimation = PreSpinLightsAnimation();
			StartCoroutine(lightsAnimation);
		}
		
		public void ActivateSpinLightsAnimation()
		{
			StopLightsAnimation();
			CloseAllLights();
			const int lightInARow = 5;

			// Needs more lights than the band; with exactly five, head and tail would land on the
			// same light.
			if (lights == null || lightCount < lightInARow + 1)
			{
				return;
			}
			lightsAnimation = SpinLightsAnimation(lightInARow);
			StartCoroutine(lightsAnimation);
		}
		
		public void ActivatePostSpinLightsAnimation(float duration)
		{
			StopLightsAnimation();
			CloseAllLights();
			if (lights == null || lightCount == 0)
			{
				return;
			}
			lightsAnimation = PostSpinLightsAnimation(duration);
			StartCoroutine(lightsAnimation);
		}
	}
}
