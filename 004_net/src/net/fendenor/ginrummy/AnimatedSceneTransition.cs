/*
 * Plays a curtain or coin animation over a scene change, in two hops. The static OpenScene packs
 * the target scene, an optional callback, the animation kind and a reason string into scene
 * parameters, then switches to the transition scene. The view instance reads those values back
 * under the same keys in Start and listens for scene events. When the transition scene loads, the
 * view closes the curtain. Once that scene is shown, it requests the target scene, forwarding the
 * reason and placing the camera from the target's metadata. When the target loads, it runs the
 * callback and opens the curtain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.audio;
using DG.Tweening;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy {
	public class AnimatedSceneTransition : View, SceneListener {

		[SerializeField]
		public Animator curtainAnimator;
	    
		[SerializeField]
		public Animator coinsAnimator;

		[SerializeField]
		public CanvasGroup canvasGroup;

	    [Inject]
		public IAudioManager AudioManager { get; set; }
		
		/// <summary>
		/// Trigger names are sent to whichever animator matches transitionType, so they must match
		/// the trigger names in both animator controllers.
		/// </summary>
		private const string OpenTrigger = "Open";
		private const string CloseTrigger = "Close";
	    /// <summary>
	    /// These keys are shared by OpenScene, which writes them, and Start, which reads them back.
	    /// Renaming one side alone breaks the handoff.
	    /// </summary>
	    private const string TargetSceneKey = "TargetSceneKey";
	    private const string PreOpenActionKey = "preOpenActionKey";
	    private const string TransitionTypeKey = "transitionTypeKey";
		private const string KickedFromTournamentKey = "KickedFromTournament";

	    
		private static PeakDirector.CameraTranslationDelegate atp;
		
		private SceneMeta.Type nextScene;

	    private Action preOpenAction;
        private TransitionType transitionType;
        private string kickedFromTournament;
        
	    protected override void Start() {
	        base.Start();
        
			nextScene = GinCamera.GetParameter<SceneMeta.Type>(TargetSceneKey);
	        preOpenAction = GinCamera.GetParameter<Action>(PreOpenActionKey);
	        transitionType = GinCamera.GetParameter<TransitionType>(TransitionTypeKey);
	        kickedFromTournament = GinCamera.GetParameter<string>(KickedFromTournamentKey);
        
			// Listening for both scenes lets SceneLoaded tell two events apart: the transition
			// scene's own load closes the curtain, and the target's load opens it.
			this.Register(nextScene);
			this.Register(SceneMeta.Type.TRANSITION);
	    }

	    protected override void OnDestroy() {
			// Unregisters the same two scene types as Start. If nextScene changed in between, the
			// first registration would be left in place.
			this.Unregister(nextScene);
			this.Unregister(SceneMeta.Type.TRANSITION);
	    }
        
		private void Open() {
            // Input is let through again because opening uncovers the new scene. Close sets the
            // flag back to true so clicks cannot reach the scene underneath while it is covered.
            canvasGroup.blocksRaycasts = false;
	        
	        gameObject.SetActive(true); 
	        
	        // animation goes here
            switch (transitionType) {
                // Only the animator for the chosen kind is activated. Any other TransitionType
                // value just shows this object with nothing animated.
                case TransitionType.Curtain:
					curtainAnimator.gameObject.SetActive(true);
					curtainAnimator.SetTrigger(OpenTrigger);
                    break;
                case TransitionType.Coins:
					coinsAnimator.gameObject.SetActive(true);
					coinsAnimator.SetTrigger(OpenTrigger);
					AudioManager.PlaySfx("Tournament Transition Open", true);
                    break;
            }
    	}

		private void Close() {
            canvasGroup.blocksRaycasts = true;
	        gameObject.SetActive(true);

            switch (transitionType) {
                case TransitionType.Curtain:
					curtainAnimator.gameObject.SetActive(true);
					curtainAnimator.SetTrigger(CloseTrigger);
                    AudioManager.PlaySfx("WOF curtain", true);
                    break;
                case TransitionType.Coins:
					coinsAnimator.gameObject.SetActive(true);
					coinsAnimator.SetTrigger(CloseTrigger);
			    	AudioManager.PlaySfx("Tournament Transition Close", true);
                    break;
            }
		}
    
		// BEGIN SceneListener
	    public void SceneLoading(SceneMeta.Type type) {			
		}

		public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration) {
			// The transition scene itself has loaded, so the screen gets covered before SceneShown
			// requests the target scene.
			if (type.IsTransition()) { // loaded a transition
				this.Close();
			} else if (type == this.nextScene) {
				// A curtain into the wheel-of-fortune scene fades the whole group to transparent
				// over half a second. Every other curtain target gets the curtain sound instead.
				if (transitionType == TransitionType.Curtain) {
					if (type == net.fendenor.ginrummy.director.SceneMeta.Type.WHEEL_OF_FORTUNE) {
						canvasGroup.DOFade(0.0f, 0.5f);
					} else {
						AudioManager.PlaySfx("WOF curtain", true);
					}
				}
	            
	            // Runs before Open, so whatever it changes happens while the screen is still
	            // covered.
	            if (preOpenAction != null) {
	                preOpenAction();
	            }
	            
				this.Open();
			}
		}

		public void SceneShown(SceneMeta.Type type) {
			if (type.IsTransition()) {
				// Only the reason string is forwarded to the target scene. The target, callback
				// and kind are kept in this instance's fields.
				IDictionary<string, object> sceneParameters = new Dictionary<string, object>{{KickedFromTournamentKey, kickedFromTournament}};
				GinCamera.SetScene(this.nextScene, sceneParameters, CurtainCameraTranslation);
			}	
		}

		public void SceneUnloading(SceneMeta.Type type) {
		}
		
		public void SceneUnloaded(SceneMeta.Type type) {
		}
		// END SceneListener

	    private IEnumerator CurtainCameraTranslation(Camera tCamera, SceneMeta sceneMeta) {
	        if(sceneMeta.position != null) { 
				tCamera.transform.position = (Vector3)sceneMeta.position;
			}
			if(sceneMeta.rotation != null) {
				tCamera.transform.eulerAngles = (Vector3)sceneMeta.rotation;
			}
			if(sceneMeta.fov != null) {
				tCamera.fieldOfView = (float)sceneMeta.fov;
			}

			// Projection mode and orthographic size are applied every time. The three nullable
			// values above are skipped when null, which keeps the camera's current setting.
			tCamera.orthographic = sceneMeta.isOrtographic;
			tCamera.orthographicSize = sceneMeta.ortographicSize;
	        
            yield return new WaitForSeconds(1.2f);
	    }

	    /// <summary>
	    /// Each call stores all four keys, null where not given, and enters the transition scene.
	    /// The target scene is requested later, from SceneShown.
	    /// </summary>
	    public static void OpenScene(SceneMeta.Type sceneType, Action preopenAction = null, TransitionType transitionType = TransitionType.Curtain, string reason = null) {
			IDictionary<string, object> sceneParameters = new Dictionary<string, object>();
			sceneParameters.Add(TargetSceneKey, sceneType);
	        sceneParameters.Add(PreOpenActionKey, preopenAction);
	        sceneParameters.Add(TransitionTypeKey, transitionType);
	        sceneParameters.Add(KickedFromTournamentKey, reason);
        
			GinCamera.SetScene(SceneMeta.Type.TRANSITION, sceneParameters, OpenSceneCameraTranslation);
	        
		}

		private static IEnumerator OpenSceneCameraTranslation(Camera tCamera, SceneMeta sceneMeta) {
			// Leaves the camera as it is and only waits one second.
			yield return new WaitForSeconds(1.0f);
		}
		
	}
}
