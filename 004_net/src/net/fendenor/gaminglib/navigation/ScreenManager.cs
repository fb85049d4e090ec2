/*
 * Moves the main camera between screen views and drives their appear and disappear callbacks. The
 * first ScreenManager to start registers its screens by concrete type, hides all but the first and
 * snaps the camera to it. Its state is static, so SwitchScreen and GetScreen are called on the
 * type. SwitchScreen completes any unfinished switch, records the new pair and starts
 * TranslateCamera, which animates or snaps the camera and then fires the closing callbacks.
 * FinalizeCurrentSwitchScreen performs those closing steps itself when a switch is interrupted.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using net.fendenor.gaminglib.logger;
using strange.extensions.mediation.impl;

namespace net.fendenor.gaminglib.navigation
{
    [DisallowMultipleComponent, AddComponentMenu("Peak Library/Screen Manager")]
    public class ScreenManager : View
    {
        /// <summary>
        /// Maps the elapsed fraction of the move to the blend factor used by the default camera
        /// move.
        /// </summary>
        public AnimationCurve cameraInterpolation;
        public List<GameObject> screens;
        /// <summary>
        /// Its direction from the camera serves as the up vector when aiming at a lookAt point.
        /// </summary>
        public Transform cameraLookAt;
        /// <summary>
        /// currentScreen changes as soon as a switch starts, not when its animation ends.
        /// </summary>
        private static ScreenView currentScreen;
        private static ScreenView previousScreen;

        /// <summary>
        /// Stored in a static field so the static methods can log; SwitchScreen and
        /// FinalizeCurrentSwitchScreen call it without a null check.
        /// </summary>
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

        private static ScreenManager instance;
        private Dictionary<Type, ScreenView> screenDictionary;
        static IPeakLogger staticLogger;
        /// <summary>
        /// Non-null from SwitchScreen until TranslateCamera or FinalizeCurrentSwitchScreen
        /// completes the switch.
        /// </summary>
        static ScreenTransition inProgressScreenTransition;

        protected override void Start()
        {
            base.Start();
            // Later managers leave the static state alone, so only the first one's screens are
            // reachable.
            if (instance==null)
            {
                instance = this;
                screenDictionary = new Dictionary<Type, ScreenView>(screens.Count);
                for (int i = 0; i < screens.Count; ++i)
                {
                    // Each listed object needs a ScreenView component; two screens of the same
                    // concrete type make Add throw.
                    ScreenView screen = screens[i].GetComponent(typeof (ScreenView)) as ScreenView;
                    screen.gameObject.SetActive(false);
                    screenDictionary.Add(screen.GetType(), screen);
                }
                //Show first screen
                screens[0].SetActive(true);
                // The first list entry is the starting screen; it gets ScreenDidAppear but not
                // ScreenWillAppear.
                currentScreen = screens[0].GetComponent(typeof (ScreenView)) as ScreenView;
                Camera.main.transform.position = currentScreen.Position;
                Camera.main.transform.eulerAngles = currentScreen.Rotation;
                currentScreen.ScreenDidAppear();
            }
        }

        /// <summary>
        /// Matches the exact concrete type, so asking for a base class of a registered screen
        /// throws KeyNotFoundException.
        /// </summary>
        public static T GetScreen<T>() where T : ScreenView
        {
            ScreenView screenView;
            if (instance.screenDictionary.TryGetValue(typeof (T), out screenView))
            {
                return screenView as T;
            }
            throw new KeyNotFoundException("So such screen found in ScreenManager.");
        }

        public static void SwitchScreen<T>(IDictionary<string, object> parameters = null,
                                           float duration = 1,
                                           CameraTranslation cameraTranslation = null,
                                           bool animate = true, 
                                           Vector3? lookAt = null,
                                           float? fov = null) where T : ScreenView
        {
            // Does nothing before any manager has started.
            if (instance == null)
                return;

            ScreenView toScreen;
            if (instance.screenDictionary.TryGetValue(typeof (T), out toScreen))
            {
                staticLogger.I("Switch to: " + toScreen.name, null, null);

                // A switch still animating is completed at once, so its screens get their closing
                // callbacks before the new switch begins.
                if (inProgressScreenTransition != null)
                {
                    FinalizeCurrentSwitchScreen();
                }

                // Built before currentScreen is reassigned, so fromScreen is the screen being
                // left.
                inProgressScreenTransition = new ScreenTransition(currentScreen, toScreen);

                previousScreen = currentScreen;
                currentScreen = toScreen;
                // Set before the coroutine starts, so the target's Will and Did callbacks can read
                // these parameters.
                currentScreen.parameters = parameters;
                instance.StartCoroutine(instance.TranslateCamera(previousScreen, currentScreen,
                                                                 duration, cameraTranslation, animate, lookAt, fov));
            }
            else
            {
                // An unregistered type clears the in-progress record without completing it, then
                // throws.
                inProgressScreenTransition = null;
                throw new ArgumentException("There is no " + typeof (T) + " attached on ScreenManager.");
            }
        }

        private IEnumerator TranslateCamera(ScreenView previous,
                                            ScreenView current,
                                            float duration = 0,
                                            CameraTranslation translation = null,
                                            bool animate = true,
                                            Vector3? lookAt = null,
                                            float? fov = null)
        {
            // The target becomes active before the move and the previous screen is deactivated
            // only after it, so both are active during the animation.
            current.gameObject.SetActive(true);
            previous.ScreenWillDisappear();
            current.ScreenWillAppear();

            if (animate)
            {
                IEnumerator ct;
                if (translation == null)
                {
                    ct = DefaultCameraTranslation(previous.Position, currentScreen.Position,
                        previous.Rotation, current.Rotation, duration, lookAt, fov);
                }
                else
                {
                    // A custom translation always receives null for fov, so any field-of-view
                    // change is up to it.
                    ct = translation(previous.Position, currentScreen.Position, previous.Rotation, current.Rotation,
                        duration, lookAt, null);
                }

                // Waits for the nested coroutine. StopAllCoroutines in FinalizeCurrentSwitchScreen
                // ends both, so the steps below never run for an interrupted switch.
                yield return StartCoroutine(ct);
            }
            else
            {
                Camera.main.transform.position = currentScreen.Position;
                Camera.main.transform.eulerAngles = current.Rotation;
            }

            // Closing steps; FinalizeCurrentSwitchScreen repeats them for an interrupted switch.
            inProgressScreenTransition = null;
            previous.gameObject.SetActive(false);
            previous.ScreenDidDisappear();
            current.ScreenDidAppear();
        }

        private IEnumerator DefaultCameraTranslation(Vector3 fromPosition,
                                                     Vector3 toPosition,
                                                     Vector3 fromRotation,
                                                     Vector3 toRotation,
                                                     float duration,
                                                     Vector3? lookAt = null,
													 float? fov = null)
        {
            // With a lookAt point, the camera first turns toward it over half a second unless its
            // rotation already matches exactly.
            if (lookAt != null)
            {
                //Look at object calculation
                Vector3 upVector = (cameraLookAt.position - Camera.main.transform.position);
                Quaternion targetRotation = Quaternion.LookRotation((Vector3) (lookAt - Camera.main.transform.position),
                    upVector);

                if (!targetRotation.Equals(Camera.main.transform.rotation))
                {
                    yield return StartCoroutine(ArticulateToLookAtRotation((Vector3) lookAt, upVector));
                }
            }

            float initialFoV = Camera.main.fieldOfView;
            float elapsedTime = 0;
            //Smooth tracking
            if (duration > 0)
            {
                while (elapsedTime < duration)
                {
                    elapsedTime += Time.deltaTime;
                    // E.g. a duration of 2 with 0.5 s elapsed evaluates the curve at 0.25. The
                    // last frame can pass 1, and Vector3.Lerp and Mathf.Lerp clamp t to 0..1.
                    float t = cameraInterpolation.Evaluate(elapsedTime/duration);
                    // LerpAngle takes the shorter way round, so 350 to 10 degrees turns 20 degrees
                    // through 0, not 340.
                    float xRotation = Mathf.LerpAngle(fromRotation.x, toRotation.x, t);
                    float yRotation = Mathf.LerpAngle(fromRotation.y, toRotation.y, t);
                    float zRotation = Mathf.LerpAngle(fromRotation.z, toRotation.z, t);

                    // Aiming at lookAt replaces the interpolated angles on this path.
                    if (lookAt != null)
                    {
                        //Look at object when position changes
                        Vector3 upVector = (cameraLookAt.position - Camera.main.transform.position);
                        Camera.main.transform.LookAt((Vector3) lookAt, upVector);
                    }
                        //when no lookAt object, just set rotation as usual
                    else
                    {
                        Camera.main.transform.rotation = Quaternion.Euler(xRotation, yRotation, zRotation);
                    }

                    if (fov != null)
                    {
                        // Blends from the field of view at the start of the move, not from any
                        // stored value for the previous screen.
                        Camera.main.fieldOfView = Mathf.Lerp(initialFoV, (float) fov, t);
                    }

                    Camera.main.transform.position = Vector3.Lerp(fromPosition, toPosition, t);
                    yield return null;
                }
            }
                //No duration, apply directly
            else
            {
                // A duration of zero or less snaps straight to the target pose.
                Camera.main.transform.rotation = Quaternion.Euler(toRotation);
                Camera.main.transform.position = toPosition;
                if (fov != null)
                {
                    Camera.main.fieldOfView = (float) fov;
                }
            }
        }

        private IEnumerator ArticulateToLookAtRotation(Vector3 lookAt, Vector3 up)
        {
            float elapsedTime = 0;
            // Turned into a direction from the camera's position at the start; the camera does not
            // move during this step.
            lookAt -= Camera.main.transform.position;

            while (elapsedTime < 0.5f)
            {
                elapsedTime += Time.deltaTime;

                Quaternion cur = Camera.main.transform.rotation;
                Quaternion tar = Quaternion.LookRotation(lookAt, up);

                // Each frame blends from the current rotation, not the start, so the turn eases
                // out and reaches the target once elapsedTime hits 0.5. E.g. at 0.1 s it covers
                // 20% of the remaining gap.
                Camera.main.transform.rotation = Quaternion.Lerp(cur, tar, elapsedTime/0.5f);
                yield return null;
            }
        }

        static void FinalizeCurrentSwitchScreen()
        {
            ScreenView from = inProgressScreenTransition.fromScreen;
            ScreenView to = inProgressScreenTransition.toScreen;

            staticLogger.I("FinalizeCurrentSwitchScreen " + from + " -> " + to, null, null);
            // Stops every coroutine on the manager, including TranslateCamera and its nested
            // moves, so their remaining steps are done here instead.
            instance.StopAllCoroutines();
            // currentScreen is still this switch's target, because SwitchScreen calls this before
            // reassigning it.
            Camera.main.transform.position = currentScreen.Position;
            Camera.main.transform.eulerAngles = to.Rotation;
            from.gameObject.SetActive(false);
            from.ScreenDidDisappear();
            to.ScreenDidAppear();
            inProgressScreenTransition = null;
        }

        public static ScreenView CurrentScreen
        {
            get { return currentScreen; }
        }

        public static ScreenView PreviousScreen
        {
            get { return previousScreen; }
        }

    }

    /// <summary>
    /// Remembers which screens an unfinished switch connects, so it can be completed early.
    /// </summary>
    internal class ScreenTransition
    {
        public ScreenView fromScreen;
        public ScreenView toScreen;

        public ScreenTransition(ScreenView fromScreen, ScreenView toScreen)
        {
            this.fromScreen = fromScreen;
            this.toScreen = toScreen;
        }
    }
}
