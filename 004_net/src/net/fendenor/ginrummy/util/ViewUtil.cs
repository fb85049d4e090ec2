/*
 * Provides screen measurements and per-frame animation helpers for UI and scene objects. Each
 * animation helper captures a start state and wraps a closure that maps progress t to a property
 * value in a PeakCoroutine. It then yields BaseCoroutine, which calls that closure once per frame
 * with t rising to 1 and then invokes the callback. Because the helpers are iterators, the start
 * state is read when the coroutine first runs, not when the method is called. Screen sizes and the
 * canvas scale factor are computed once and cached in static fields, where zero means not yet
 * known.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.util {
	public static class ViewUtil {
			public const int editorScreenDPIDefault = 300;
			/// <summary>
			/// Used as the DPI in GetPhysicalScreenSize when running in the editor. It can be
			/// changed at runtime and starts at 300.
			/// </summary>
			public static int editorScreenDPI = editorScreenDPIDefault;
	        public delegate Coroutine CoroutineDelegate(IEnumerator coroutine);

			private static float canvasScaleFactor;
			private static int screenHeight;
			private static int screenWidth;

	        /// <summary>
	        /// Always the larger screen side, so values are landscape-oriented: a 1080x1920
	        /// portrait screen gives width 1920 and height 1080. The value is cached on first read
	        /// and does not follow later rotation or resizing.
	        /// </summary>
	        public static int ScreenWidth {
	            get {
	                if (screenWidth == 0) {
	                    screenWidth = Screen.width > Screen.height ? Screen.width : Screen.height;
	                }

	                return screenWidth;
	            }
	        }

	        public static int ScreenHeight {
	            get {
	                if (screenHeight == 0) {
	                    screenHeight = Screen.width > Screen.height ? Screen.height : Screen.width;
	                }

	                return screenHeight;
	            }
	        }

	        /// <summary>
	        /// Sets alpha instantly. Unlike the GameObject FadeCoroutine it skips SpriteRenderers,
	        /// and GetComponentsInChildren leaves out inactive children by default.
	        /// </summary>
	        public static void Fade(this GameObject gObject, float fAlpha) {
	        	Image[] childrenImages = gObject.GetComponentsInChildren<Image>();
				RawImage[] childrenRawImages = gObject.GetComponentsInChildren<RawImage>();
				TextMeshProUGUI[] childrenTexts = gObject.GetComponentsInChildren<TextMeshProUGUI>();
				
				Array.ForEach(childrenImages, c => c.color = GetColorWithAlpha(c.color, fAlpha));
				Array.ForEach(childrenRawImages, r => r.color = GetColorWithAlpha(r.color, fAlpha));
				Array.ForEach(childrenTexts, t => t.color = GetColorWithAlpha(t.color, fAlpha));
	        }

			public static IEnumerator FadeCoroutine(this GameObject target, float iAlpha, float fAlpha, float duration, AnimationCurve interpolation = null, Action callback = null) {
				// Components are collected once, when the coroutine starts. Children added or
				// activated during the fade are not affected.
				Image[] childrenImages = target.GetComponentsInChildren<Image>();
				RawImage[] childrenRawImages = target.GetComponentsInChildren<RawImage>();
				TextMeshProUGUI[] childrenTexts = target.GetComponentsInChildren<TextMeshProUGUI>();
				SpriteRenderer[] childrenSprites = target.GetComponentsInChildren<SpriteRenderer>();
				
				PeakCoroutine fade = (t) => {
					// t can pass 1 on the last frame, for example elapsed 0.304 over a duration of
					// 0.3 gives t ≈ 1.013. Mathf.Lerp clamps this, so the alpha stops exactly at
					// fAlpha.
					float currentAlpha = Mathf.Lerp(iAlpha, fAlpha, t);

					Array.ForEach(childrenImages, c => c.color = GetColorWithAlpha(c.color, currentAlpha));
					Array.ForEach(childrenRawImages, r => r.color = GetColorWithAlpha(r.color, currentAlpha));
					Array.ForEach(childrenTexts, te => te.color = GetColorWithAlpha(te.color, currentAlpha));
					Array.ForEach(childrenSprites, s => s.color = GetColorWithAlpha(s.color, currentAlpha));
				};

				// Unity runs a yielded IEnumerator to completion before resuming this one, so this
				// coroutine ends with the fade.
				yield return BaseCoroutine(fade, duration, interpolation, callback);
			}

			public static IEnumerator FadeCoroutine(ColorManipulator cManipulator, float iAlpha, float fAlpha, float duration, AnimationCurve interpolation = null, Action callback = null) {
				PeakCoroutine fade = (t) => {
					float currentAlpha = Mathf.Lerp(iAlpha, fAlpha, t);
					cManipulator.SetAlpha(currentAlpha);
				};
				yield return BaseCoroutine(fade, duration, interpolation, callback);
			}

			public static IEnumerator ScaleCoroutine(this GameObject target, Vector3 toScale, float duration, AnimationCurve interpolation = null, Action callback = null) {
				Vector3 initialScale = target.transform.localScale;
				// The start scale is read when the coroutine first runs, so an earlier animation
				// on the same object finishes first if chained.
				yield return ScaleCoroutine(target, initialScale, toScale, duration, interpolation, callback);
			}

			public static IEnumerator ScaleCoroutine(this GameObject target, Vector3 fromScale, Vector3 toScale, float duration, AnimationCurve interpolation = null, Action callback = null) {
				PeakCoroutine scale = (t) => {
					target.transform.localScale = Vector3.Lerp(fromScale, toScale, t);
				};
				yield return BaseCoroutine(scale, duration, interpolation, callback);
			}

			public static IEnumerator MoveCoroutine(this GameObject target, Vector3 destination, float duration, bool local = false, AnimationCurve interpolation = null, Action callback = null) {
				RectTransform rect = target.GetComponent<RectTransform>();
				PeakCoroutine move;
				// A RectTransform takes precedence over the local flag and moves
				// anchoredPosition3D. The local flag only chooses between localPosition and
				// position for plain transforms.
				if(rect != null) {
					Vector3 initialPosition = rect.anchoredPosition3D;
					move = (t) =>{
						rect.anchoredPosition3D = Vector3.Lerp(initialPosition, destination, t);
					};
				} else if(local) {
					Vector3 initialPosition = target.transform.localPosition;
					move = (t) =>{
						target.transform.localPosition = Vector3.Lerp(initialPosition, destination, t);
					};
				} else {
					Vector3 initialPosition = target.transform.position;
					move = (t) =>{
						target.transform.position = Vector3.Lerp(initialPosition, destination, t);
					};		
				}
				yield return BaseCoroutine(move, duration, interpolation, callback);
			}

			public static IEnumerator MoveCoroutine(RectTransform rect, Vector2 destination, float duration, AnimationCurve interpolation = null, Action callback = null) {
				Vector2 initialPosition = rect.anchoredPosition;
				PeakCoroutine move = (t) =>{
					rect.anchoredPosition = Vector2.Lerp(initialPosition, destination, t);
				};
				yield return BaseCoroutine(move, duration, interpolation, callback);
			}	
			

			public static IEnumerator RotateCoroutine(GameObject target, Vector3 finalRotation, float duration, bool local = false, AnimationCurve interpolation = null, Action callback = null, bool loop = false) {
				PeakCoroutine rotate;
				if(local) {
					Vector3 initialRotation = target.transform.localEulerAngles;
					rotate = (t) =>{
						// Euler angles are lerped component by component, so turning from 350 to
						// 10 degrees sweeps back through 340 degrees rather than forward through
						// 20.
						target.transform.localEulerAngles = Vector3.Lerp(initialRotation, finalRotation, t);
					};
				} else {
					Vector3 initialRotation = target.transform.eulerAngles;
					rotate = (t) =>{
						target.transform.eulerAngles = Vector3.Lerp(initialRotation, finalRotation, t);
					};
				}
				// With loop set, the turn starts over from the initial rotation each time it ends,
				// until the coroutine is stopped.
				do {
					// The callback runs after every pass, not once. A non-positive duration stops
					// the loop after one pass, so it never spins without yielding.
					yield return BaseCoroutine(rotate, duration, interpolation, callback);
				} while(loop && duration > 0);
			}

			public static IEnumerator PathCoroutine(GameObject target, net.fendenor.gaminglib.bezier.BezierSpline path, float duration, AnimationCurve interpolation = null) {
				PeakCoroutine follow = (t) => {
					target.transform.position = path.GetPoint(t);
				};
				// After the last frame, snaps the target exactly onto the spline's end, whatever t
				// the curve produced last.
				Action callback = () => target.transform.position = path.GetPoint(1);
				yield return BaseCoroutine(follow, duration, interpolation, callback);
			}

			// type of coroutine, total duration of animation (0.3 s unless given), callback after
			public static IEnumerator BaseCoroutine(this PeakCoroutine coroutine, float duration = 0.3f, AnimationCurve interpolation = null, Action callback = null) {
				// Example with duration 0.3 and frames of 0.1 s: t goes 0.33, 0.67, 1.0, one frame
				// apart. The loop then ends and the callback runs. The first step is applied on
				// the starting frame itself.
				float elapsedTime = 0;
				
				if(duration > 0) {
					while(elapsedTime < duration) {
						elapsedTime += Time.deltaTime;
						float t = interpolation == null ? elapsedTime / duration : interpolation.Evaluate(elapsedTime / duration);
						coroutine(t);
						yield return null;
					}
				} else {
					// A non-positive duration jumps straight to the final state within the same
					// frame, without yielding.
					coroutine(1f);
				}

				if(callback != null) {
					callback();
				}
			}

			/// <summary>
			/// Same frame loop as the overload above, but the callback receives param. T is limited
			/// to reference types so param can default to null.
			/// </summary>
			public static IEnumerator BaseCoroutine<T>(PeakCoroutine coroutine, float duration, AnimationCurve interpolation = null, Action<T> callback = null, T param = null) where T : class {
				float elapsedTime = 0;
				
				if(duration > 0) {
					while(elapsedTime < duration) {
						elapsedTime += Time.deltaTime;
						float t = interpolation == null ? elapsedTime / duration : interpolation.Evaluate(elapsedTime / duration);
						coroutine(t);
						yield return null;
					}
				} else {
					coroutine(1f);
				}
				
				if(callback != null) {
					callback(param);
				}
			}

			//performs a pulsing for the given duration
			public static IEnumerator HeartbeatCoroutine(GameObject target, float duration) {
				Vector3 originalScale = target.transform.localScale;
				float angle = 0;
				PeakCoroutine pulsate = (t) => {
					// Ignores t and advances one full sine period per second of frames, whatever
					// the duration.
					angle = (angle + 360f * Time.deltaTime) % 360;
					// The pulse adds up to 0.05 to every axis rather than scaling by a percentage:
					// an original scale of 2 swings between 1.95 and 2.05. The callback restores
					// the original scale.
					target.transform.localScale =  originalScale + Vector3.one * Mathf.Sin(angle * Mathf.Deg2Rad) * 0.05f;
				};
				Action callback = () => target.transform.localScale = originalScale;
				yield return BaseCoroutine(pulsate, duration, null, callback);
			}

			public static Color GetColorWithAlpha(this Color alphaColor, float alpha) {
				alphaColor.a = alpha;
				return alphaColor;
			}

		    public static float GetScreenSizeRatio() {
		        // Aspect ratio measured against 16:10. A 1920x1080 screen gives 1.778 / 1.6 ≈
		        // 1.11, and a 16:10 screen gives 1.
		        return (float) ScreenWidth / ScreenHeight / 1.6f;
			}
			
			// simple way to get scale factor for Canvas, read from the scale of the canvas tagged TopCanvas
			public static float GetCanvasScaleFactor() {
				// A result is cached only once it is non-zero. Until a TopCanvas-tagged object
				// exists, this returns 0 and searches again on every call.
				if(canvasScaleFactor == 0) {
					GameObject globalCanvas = GameObject.FindWithTag("TopCanvas");
					if(globalCanvas != null) {
						RectTransform canvasRect = globalCanvas.GetComponent<RectTransform>();
						canvasScaleFactor = canvasRect.localScale.x;
					}
				}
				return canvasScaleFactor;
			}

			public static Vector2 GetCanvasSize() {
				float scaleFactor = GetCanvasScaleFactor();
				return new Vector2(ScreenWidth / scaleFactor, ScreenHeight / scaleFactor);
			}

	        public static float GetPhysicalScreenSize() {
	            // An unknown DPI returns 0 even in the editor, because this check comes before the
	            // editor DPI is substituted.
	            if (Screen.dpi <= 0) {
	                return 0;
	            }

	            float screenDpi = net.fendenor.gaminglib.build.BuildInfo.isUnityEditor () ? editorScreenDPI : Screen.dpi;
	            // Example at the editor default of 300 dpi on 1920x1080: the diagonal is
	            // sqrt(1920² + 1080²) ≈ 2202.9 pixels, which gives about 7.34 inches.
	            float diagonalInPixels = Mathf.Sqrt(Mathf.Pow(ScreenWidth, 2) + Mathf.Pow(ScreenHeight, 2));
	            float diagonalInInch = diagonalInPixels / screenDpi;

	            return diagonalInInch;
	        }

			// set transform.gameObject and its all childs to specific layer level
			public static void SetTransformLayer(this Transform objectTransform, int layerLevel) {
				objectTransform.gameObject.layer = layerLevel;
				foreach (Transform child in objectTransform) {
					// Recurses depth-first, so every descendant gets the layer, not just direct
					// children.
					SetTransformLayer(child, layerLevel);
				}
			}

			public static float CalculateScaleRatioAccordingToScreenSize(GameObject target, float verticalBound = 0) {
				var inches = GetPhysicalScreenSize();
		        // An unknown size or a screen over 7.9 inches keeps scale 1. Only smaller screens
		        // get a fitted ratio.
		        if (inches <= 0 || inches > 7.9f) {
		            return 1f;
		        }

		        var rectTransform = target.GetComponent<RectTransform>();
		        var size = rectTransform.sizeDelta;

		        if (size == Vector2.zero) {
		            return 1f;
		        }
		            
		        var canvasSize = GetCanvasSize();
		        var scaleRatioForHeight = (canvasSize.y - verticalBound) / size.y;
		        var scaleRatioForWidth = canvasSize.x / size.x;
		        // Fits the target inside the canvas less verticalBound, with a 0.1 margin.
		        // Example: a 1600x900 canvas with verticalBound 100 and a size of 800x400 gives
		        // min(2, 2) − 0.1 = 1.9, so the result can exceed 1.
		        var fitScaleRatio = Mathf.Min(scaleRatioForHeight, scaleRatioForWidth) - 0.1f;

				return fitScaleRatio;
			}

			public static GameObject GetGameObjectInTopCanvas(string objectName){
				GameObject globalCanvas = GameObject.FindWithTag("TopCanvas");
				if(globalCanvas != null) {
			        // Transform.Find matches direct children by name, or a slash-separated path,
			        // not arbitrary descendants. Null is returned only when no TopCanvas-tagged
			        // object exists.
			        var gameObject = globalCanvas.transform.Find(objectName).gameObject;
			        return gameObject;	
				}

				return null;
	        }
	    }
}
