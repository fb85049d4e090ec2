/*
 * Registers screen views by their concrete type and moves the main camera between them. Start, on
 * the first instance only, hides every screen, then shows the first and puts the camera at its
 * pose. SwitchScreen updates the static current and previous screens and starts TranslateCamera.
 * That coroutine activates the target, calls WillDisappear and WillAppear, moves the camera, then
 * hides the old screen and calls DidDisappear and DidAppear. A switch requested during a running
 * transition first finishes that transition at once. All state is static and shared with the
 * single registered instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using net.fendenor.gaminglib.logger;
using strange.extensions.mediation.impl;

namespace net.fendenor.gaminglib.navigation
{
	[AddComponentMenu("Peak Library/Screen Manager"), DisallowMultipleComponent]
	public class ScreenManager : View
	{
		public AnimationCurve cameraInterpolation;
		public List<GameObject> screens;
		public Transform cameraLookAt;

		private static ScreenView currentScreen;
		private static ScreenView previousScreen;
		private static ScreenManager instance;
		private Dictionary<Type, ScreenView> screenDictionary;
		private static IPeakLogger staticLogger;
		private static ScreenTransition inProgressScreenTransition;

		//strange injects Logger here.
		[Inject]
		public IPeakLogger logger
		{
			get
			{
				return staticLogger;
			}
			set
			{
				staticLogger = value;
			}
		}

		protected override void Start ()
		{
			base.Start ();
			// Later instances skip registration, and the static methods keep using the first one.
			if (instance == null) {
				instance = this;
				screenDictionary = new Dictionary<Type, ScreenView> (screens.Count);
				for (int i = 0; i < screens.Count; i++) {
					// An entry without a ScreenView component makes the next line throw.
					var screen = screens [i].GetComponent (typeof(ScreenView)) as ScreenView;
					screen.gameObject.SetActive (false);
					// Keyed by runtime type, so GetScreen and SwitchScreen need the exact
					// subclass. A second screen of the same type makes Add throw.
					screenDictionary.Add (screen.GetType (), screen);
				}
				screens [0].SetActive (true); // Set first screen as default.
				currentScreen = screens [0].GetComponent (typeof(ScreenView)) as ScreenView;
				// The start pose uses Position alone, while TranslateCamera adds the screen's
				// world position to it.
				Camera.main.transform.position = currentScreen.Position;
				Camera.main.transform.eulerAngles = currentScreen.Rotation;
				currentScreen.ScreenDidAppear ();
			}
		}

		public static T GetScreen<T> () where T : ScreenView
		{
			ScreenView value;
			// Needs Start to have run, because instance is null before then.
			if (instance.screenDictionary.TryGetValue (typeof(T), out value)) {
				return value as T;
			}
			throw new KeyNotFoundException ("So such screen found in ScreenManager.");
		}

		public static void SwitchScreen<T> (IDictionary<string, object> parameters = null, float duration = 1.0f, 
			CameraTranslation cameraTranslation = null, bool animate = true, Vector3? lookAt = null, float? fov = null) where T : ScreenView
		{
			// Returns quietly before Start, while GetScreen throws.
			if (instance == null) {
				return;
			}
			ScreenView target;
			if (instance.screenDictionary.TryGetValue (typeof(T), out target)) {
				staticLogger.I ("Switch to: " + target.name);
				if (inProgressScreenTransition != null) {
					//At this point user requested 2nd screen transition while 1st one is in progress.
					FinalizeCurrentSwitchScreen ();
				}
				inProgressScreenTransition = new ScreenTransition (currentScreen,
					target);
				previousScreen = currentScreen;
				currentScreen = target;
				// Set before the coroutine starts, so ScreenWillAppear can already read
				// parameters.
				currentScreen.parameters = parameters;
				instance.StartCoroutine (instance.TranslateCamera (previousScreen, currentScreen, duration,
					cameraTranslation, animate, lookAt, fov));
			} else {
				inProgressScreenTransition = null;
				throw new ArgumentException ("There is no " + typeof(T) + " attached on ScreenManager.");
			}
		}

		private IEnumerator TranslateCamera (ScreenView previous, ScreenView current, float duration = 0.0f,
			CameraTranslation translation = null, bool animate = true, Vector3? lookAt = null, float? fov = null)
		{
			current.gameObject.SetActive (true);
			previous.ScreenWillDisappear ();
			current.ScreenWillAppear ();
			Vector3 originPosition = Camera.main.transform.position;
			Vector3 originRotation = Camera.main.transform.eulerAngles;
			// Target position is the screen's Position offset by the world position of its
			// transform.
			Vector3 targetPosition = current.Position + current.transform.position;
			Vector3 targetRotation = current.Rotation;

			// Without animation the camera snaps, and the field of view changes only when fov is
			// given.
			if (animate == false) {
				Camera.main.transform.position = targetPosition;
				Camera.main.transform.eulerAngles = targetRotation;
                Camera.main.fieldOfView = fov.HasValue ? fov.Value : Camera.main.fieldOfView;
			} else {
				// A custom CameraTranslation gets the same arguments, and its coroutine is awaited
				// like the default one.
				var ct = translation == null
					? DefaultCameraTranslation (originPosition, targetPosition, originRotation, targetRotation,
						duration, lookAt, fov)
					: translation.Invoke (originPosition, targetPosition, originRotation, targetRotation,
						duration, lookAt, fov);
				yield return StartCoroutine (ct);
			}
			// Cleared before the final hooks run, so a switch started from ScreenDidAppear is not
			// treated as an interruption.
			inProgressScreenTransition = null;
			previous.gameObject.SetActive (false);
			previous.ScreenDidDisappear ();
			current.ScreenDidAppear ();
		}

		private IEnumerator DefaultCameraTranslation (Vector3 fromPosition, Vector3 toPosition, Vector3 fromRotation,
			Vector3 toRotation, float duration, Vector3? lookAt = null, float? fov = null)
		{
			// With a look-at point, the camera first turns toward it over 0.5 seconds, using the
			// direction toward cameraLookAt as up.
			if (lookAt != null) {
				var lookAtUpVectorTemp = cameraLookAt.position - Camera.main.transform.position;
				var targetRotation = Quaternion.LookRotation (lookAt.Value - Camera.main.transform.position,
					lookAtUpVectorTemp);
				if (!targetRotation.Equals (Camera.main.transform.rotation)) {
					yield return StartCoroutine (ArticulateToLookAtRotation (lookAt.Value,
						lookAtUpVectorTemp));
				}
			}

			var initialFoV = Camera.main.fieldOfView;

			float elapsedTime = 0f;
			// A duration of zero or less snaps straight to the target.
			if (duration > 0) {
				while (elapsedTime < duration) {
					elapsedTime += Time.deltaTime;
					// On the last frame elapsedTime can pass duration, so the curve is evaluated
					// slightly beyond 1. For example, duration 1 and elapsed 1.02 evaluate the
					// curve at 1.02.
					var t = cameraInterpolation.Evaluate (elapsedTime / duration);
					float xRotation = Mathf.LerpAngle (fromRotation.x, toRotation.x, t);
					float yRotation = Mathf.LerpAngle (fromRotation.y, toRotation.y, t);
					float zRotation = Mathf.LerpAngle (fromRotation.z, toRotation.z, t);
					// With a look-at point, the camera keeps facing it while it moves, and the
					// interpolated angles are ignored.
					if (lookAt.HasValue) {
						var upVectorTemp = cameraLookAt.position - Camera.main.transform.position;
						Camera.main.transform.LookAt (lookAt.Value, upVectorTemp);
					} else {
						Camera.main.transform.rotation =
							Quaternion.Euler (new Vector3 (xRotation, yRotation, zRotation));
					}

					
					if (fov.HasValue) {
						Camera.main.fieldOfView = Mathf.Lerp(initialFoV, fov.Value, t);
					}

					Camera.main.transform.position = Vector3.Lerp (fromPosition, toPosition, t);
				
					yield return null;
				}
			} else {
				Camera.main.transform.rotation = Quaternion.Euler(toRotation);
				Camera.main.transform.position = toPosition;
					
				if (fov.HasValue) {
					Camera.main.fieldOfView = fov.Value;
				}
			
			}
		}

		private IEnumerator ArticulateToLookAtRotation (Vector3 lookAt, Vector3 up)
		{
			const float transitionTime = 0.5f;
			float elapsedTime = 0f;
			// Turned into a direction from the camera's position, which this phase does not
			// change.
			lookAt -= Camera.main.transform.position;
			while (elapsedTime < transitionTime) {
				elapsedTime += Time.deltaTime;
				var current = Camera.main.transform.rotation;
				var target = Quaternion.LookRotation (lookAt, up);
				// Lerping from the current rotation each frame eases the turn. Quaternion.Lerp
				// clamps the fraction, so the last frame lands on the target.
				Camera.main.transform.rotation = Quaternion.Lerp (current, target, elapsedTime / transitionTime);
				yield return null;
			}
		}

		private static void FinalizeCurrentSwitchScreen ()
		{
			ScreenView from = inProgressScreenTransition.fromScreen;
			ScreenView to = inProgressScreenTransition.toScreen;
			staticLogger.I ("FinalizeCurrentSwitchScreen " + from + " -> " + to);
			// Stops the running transition together with every other coroutine on this manager,
			// then snaps to the end state and runs the final hooks.
			instance.StopAllCoroutines ();
			Camera.main.transform.position = currentScreen.Position;
			Camera.main.transform.eulerAngles = to.Rotation;
			from.gameObject.SetActive (false);
			from.ScreenDidDisappear ();
			to.ScreenDidAppear ();
			inProgressScreenTransition = null;
		}

		public static ScreenView CurrentScreen {
			get {
				return currentScreen;
			}
		}

		public static ScreenView PreviousScreen {
			get {
				return previousScreen;
			}
		}
	}
}
