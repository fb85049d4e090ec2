/*
 * Static helpers that cache the main camera and the PeakDirector on it, forward scene-stack calls
 * to that director, and turn the camera's blur effect on or off. Each instance can also shake
 * itself vertically along an animation curve.
 */
using net.fendenor.ginrummy.director;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
    public class GinCamera : MonoBehaviour
	{
		private static Camera _mainCamera;
		private static PeakDirector _director;
        private const float SHAKE_DURATION = 0.3f;
        public AnimationCurve shake;

		private static BlurOptimized blur;
		
		public static Camera MainCamera
		{
			get
			{
				// Unity's overloaded null check also catches a destroyed camera, so Camera.main is
				// fetched again after a scene change.
				if(_mainCamera == null)
				{
					_mainCamera  = Camera.main;
				}
				return _mainCamera;
			}
		}

		public static PeakDirector Director
		{
			get
			{
				if((_director == null) && (MainCamera != null))
				{
					_director = MainCamera.GetComponent<PeakDirector>();
				}
				return _director;
			}
		}
		
		public static void AddScene(SceneMeta.Type type, IDictionary<string,object> parameters = null, PeakDirector.CameraTranslationDelegate cameraTranslation = null)
		{
			Director.AddScene(type, parameters, cameraTranslation);
		}
		
		public static void SetScene(SceneMeta.Type type, IDictionary<string,object> parameters = null, PeakDirector.CameraTranslationDelegate cameraTranslation = null)
		{
			Director.SetScene(type, parameters, cameraTranslation);
		}
		
		public static void UnloadTopScene(IDictionary<string,object> parameters = null, PeakDirector.CameraTranslationDelegate cameraTranslation = null)
		{
			Director.UnloadTopScene(parameters, cameraTranslation);
		}
		
		public static SceneMeta.Type GetTopScene()
		{
			// Only this accessor allows for a missing director, returning NONE. The others call
			// the director directly.
			if(Director == null)
			{
				return SceneMeta.Type.NONE;
			}
            return Director.TopScene;
		}
		
		public static SceneMeta.Type GetPreviousScene()
		{
			return Director.PreviousScene;
		}
		
		public static T GetParameter<T>(string key)
		{
			return Director.GetParameter<T>(key);
		}
		
		public static SceneMeta GetSceneMeta(SceneMeta.Type type)
		{
			return Director.GetSceneMeta(type);
		}

		public static void Blur()
		{
			// Blur and UnBlur share the same cached component. It is fetched from the main camera
			// on first use.
			if (blur == null)
			{
				blur = MainCamera.GetComponent<BlurOptimized>();
			}
			
			blur.enabled = true;
		}
		
		public static void UnBlur()
		{
			if (blur == null)
			{
				blur = MainCamera.GetComponent<BlurOptimized>();
			}
			
			blur.enabled = false;
		}

        private Coroutine shakeCoroutine;
        private Vector3 shakeRestPosition;

        public void Shake()
        {
            // A shake that is still running is stopped and the camera returned to its rest
            // position first. Otherwise the new shake would treat the offset position as its rest.
            if (shakeCoroutine != null)
            {
                StopCoroutine(shakeCoroutine);
                transform.position = shakeRestPosition;
            }
            shakeCoroutine = StartCoroutine(ShakeCoroutine());
        }

        /// <summary>
        /// Adds the curve's value as a y offset, with t as elapsed time over 0.3 s. At 0.15 s, t is
        /// 0.5. The last frame can push t past 1, and the camera stays at that final offset, so it
        /// only returns to rest if the curve ends at zero.
        /// </summary>
        private IEnumerator ShakeCoroutine()
        {
            float elapsedTime = 0.0f;

            Vector3 initialPosition = transform.position;
            shakeRestPosition = initialPosition;

            while (elapsedTime < SHAKE_DURATION)
            {
                elapsedTime += Time.deltaTime;
                float t = elapsedTime / SHAKE_DURATION;

                transform.position = initialPosition + new Vector3(0, shake.Evaluate(t), 0);

                yield return null;
            }
            shakeCoroutine = null;
        }
	}

}
