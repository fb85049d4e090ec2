/*
 * Curtain transition between scenes. OpenScene stores the target scene and an optional action
 * under two keys and switches to the TRANSITION scene with a one-second camera step. Start reads
 * both values back and listens to the target and transition scenes. When the transition loads, the
 * curtain closes; once it is shown, the camera moves on to the target. When the target loads, the
 * action runs and the curtain opens. OnDestroy removes the registrations made in Start.
 */
using DG.Tweening;
using net.fendenor.ginrummy.director;
using System;
using System.Collections.Generic;
using UnityEngine;
using net.fendenor.gaminglib.audio;

namespace net.fendenor.ginrummy.wheeloffortune
{
    public class WheelOfFortuneCurtain : strange.extensions.mediation.impl.View, SceneListener
    {
        /// <summary>
        /// These strings must match the trigger parameter names in the curtain's animator.
        /// </summary>
        private const string openTrigger = "Open";
        private const string closeTrigger = "Close";
        /// <summary>
        /// These keys link the parameters written by OpenScene to the ones read back in Start.
        /// </summary>
        private const string targetSceneKey = "TargetSceneKey";
        private const string preOpenActionKey = "preOpenActionKey";

        [Inject] public IAudioManager audioManager { get; set; }

        [SerializeField] public Animator curtainAnimator;
        [SerializeField] public CanvasGroup canvasGroup;

        private SceneMeta.Type nextScene;
        private Action preOpenAction;

        void Start()
        {
            nextScene = GinCamera.GetParameter<SceneMeta.Type>(targetSceneKey);
            preOpenAction = GinCamera.GetParameter<Action>(preOpenActionKey);

            this.Register(nextScene);
            this.Register(SceneMeta.Type.TRANSITION);
        }

        void OnDestroy()
        {
            this.Unregister(nextScene);
            this.Unregister(SceneMeta.Type.TRANSITION);
        }

        void Open()
        {
            // Open lets clicks pass through the curtain, while Close blocks them during the
            // switch.
            canvasGroup.blocksRaycasts = false;
            gameObject.SetActive(true);
            curtainAnimator.SetTrigger(openTrigger);
            audioManager.PlaySfx("WOF curtain");
        }

        void Close()
        {
            canvasGroup.blocksRaycasts = true;
            gameObject.SetActive(true);
            curtainAnimator.SetTrigger(closeTrigger);

            audioManager.PlaySfx("WOF curtain");
        }

        public void SceneLoading(SceneMeta.Type type)
        {
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
            // The transition check comes first, so a target of TRANSITION would close the curtain
            // rather than open it.
            if (type.IsTransition())
            {
                Close();
            }
            else if (type == nextScene)
            {
                // Only the wheel of fortune scene fades the canvas group out, over 0.5 seconds,
                // alongside the open animation.
                if (type == SceneMeta.Type.WHEEL_OF_FORTUNE)
                {
                    this.canvasGroup.DOFade(0f, 0.5f);
                }

                // The action runs before Open, so its effects are already in place as the curtain
                // starts opening.
                if (preOpenAction != null)
                    preOpenAction.Invoke();

                Open();
            }
        }

        public void SceneShown(SceneMeta.Type type)
        {
            if (type.IsTransition())
            {
                // The target scene uses the curtain's camera step instead of the one-second wait
                // that OpenScene passed for the transition.
                GinCamera.SetScene(nextScene, null, CurtainCameraTranslation);
            }
        }

        public void SceneUnloading(SceneMeta.Type type)
        {
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
        }

        private System.Collections.IEnumerator CurtainCameraTranslation(Camera tCamera, SceneMeta sceneMeta)
        {
            // Position, rotation and fov are each applied only when the scene meta sets them. The
            // camera jumps to them at once, then the step waits 1.2 seconds.
            if (sceneMeta.position != null)
            {
                tCamera.transform.position = sceneMeta.position.Value;
            }

            if (sceneMeta.rotation != null)
            {
                tCamera.transform.eulerAngles = sceneMeta.rotation.Value;
            }

            if (sceneMeta.fov != null)
            {
                tCamera.fieldOfView = sceneMeta.fov.Value;
            }

            yield return new WaitForSeconds(1.2f);
        }
        
        public static void OpenScene(SceneMeta.Type sceneType, Action preopenAction = null)
        {
            IDictionary<string, object> param = new Dictionary<string, object>();
            param.Add(targetSceneKey, sceneType);
            param.Add(preOpenActionKey, preopenAction);
            GinCamera.SetScene(SceneMeta.Type.TRANSITION, param, OpenSceneCameraTranslation);
        }

        private static System.Collections.IEnumerator OpenSceneCameraTranslation(Camera tCamera, SceneMeta sceneMeta)
        {
            yield return new WaitForSeconds(1.0f);
        }
    }
}
