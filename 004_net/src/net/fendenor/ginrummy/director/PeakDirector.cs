/*
 * Runs scene changes one at a time on the camera object. Each public request becomes an enumerator
 * that is queued and then run by a single dequeue coroutine. A stack of SceneMeta entries mirrors
 * the additively loaded scenes, with the visible one on top. When the target's Unity scene is
 * already loaded, only the camera moves; otherwise the scene is loaded additively, older entries
 * are unloaded and their unshared atlases are freed. Registered listeners get SceneLoading,
 * SceneUnloading, SceneLoaded, SceneUnloaded and SceneShown callbacks per scene type, and server
 * receiving is switched off while a change runs. Initialize must run before any other call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace net.fendenor.ginrummy.director
{
    /// <summary>
    /// The required camera is the one the tweens move: transform below belongs to this same
    /// GameObject, so moving it moves the camera.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    [DisallowMultipleComponent]
    public class PeakDirector : View
    {
        /// <summary>
        /// UnloadProperAssets matches these atlas names against Texture2D names, so a texture is
        /// freed only if its name equals one of them exactly.
        /// </summary>
        private const string GameMeldAtlas = "GameMeldAtlas";
        private const string Shuffle = "Shuffle";
        private const string BuycoinsAtlas = "BuyCoinsAtlas";
        private const string InboxAtlas = "InboxAtlas";
        private const string LobbyAtlas = "LobbyAtlas";
        private const string IntroAtlas = "IntroAtlas";
        private const string WheelOfFortuneAtlas = "WheelOfFortune";
        private const string TournamentAtlas = "TournamentAtlas";
        private const string ChestInfoAtlas = "ChestInfoAtlas";
        private const string TournamentFriendsAtlas = "TournamentFriendsAtlas";
        private const string LobbyChestAtlas = "LobbyChest";
        private const string ChestAtlas = "ChestAtlas";
        /// <summary>
        /// ParamsToString prints this in place of a null parameter dictionary.
        /// </summary>
        private const string nullParamsString = "NULL";

        /// <summary>
        /// LOBBY and all four game and meld entries share this array. While one of them stays on
        /// the stack, unloading another frees none of these three atlases.
        /// </summary>
        public static readonly string[] lobbyGameMeldResources = new [] {GameMeldAtlas, Shuffle, LobbyAtlas};

        /// <summary>
        /// ParamsToString reuses this builder and clears it on each call, so only the returned
        /// string outlives a call.
        /// </summary>
        private readonly StringBuilder sb = new StringBuilder();

        [Inject] public IPeakLogger logger { get; set; }

        [Inject] public ISceneManager sceneManager { get; set; }

        [Inject] public IResources resources { get; set; }

        [Inject] public INetworkService networkService { get; set; }

        [Inject] public LoadingWidgetController loadingWidgetController { get; set; }

        /// <summary>
        /// Mirrors the loaded scene entries, with the visible one on top. Initialize seeds it with
        /// one entry, and every change path pushes a replacement before it finishes, so it is not
        /// left empty after a completed change.
        /// </summary>
        private Stack<SceneMeta> stack;
        /// <summary>
        /// Scratch list that each UnloadProperAssets call fills with atlas names still used by a
        /// stacked entry.
        /// </summary>
        private readonly List<string> assetsToIgnore = new List<string>();
        private Camera parentCamera;
        private StartCoroutineDelegate _startCoroutineDelegate;
        /// <summary>
        /// Set while SceneChangeCoroutine runs. HandleSceneChange refuses to start another load
        /// until the coroutine resets it at its end.
        /// </summary>
        private IEnumerator loadSceneCoroutine;
        /// <summary>
        /// Holds the parameter dictionary of the most recently started change and is read by
        /// GetParameter. It is replaced when a queued change begins running, not when the change is
        /// requested.
        /// </summary>
        private IDictionary<string, object> parameters;
        /// <summary>
        /// Start time per target type, taken from Time.realtimeSinceStartup, used to compute the
        /// load duration passed to SceneLoaded.
        /// </summary>
        private IDictionary<SceneMeta.Type, float> loadingTimes;
        private IDictionary<SceneMeta.Type, List<SceneListener>> sceneListeners;
        /// <summary>
        /// Set while DequeueCoroutine is draining sceneChanges, so only one drain runs at a time.
        /// </summary>
        private IEnumerator dequeueCoroutine;

        /// <summary>
        /// Holds one entry per scene type except NONE. Several types share GameScene and differ
        /// only in camera pose, so moving among LOBBY, the games and the melds is a camera move,
        /// not a load. Fields left out keep SceneMeta defaults: loading true, null pose fields that
        /// leave the camera as is, and a zero duration.
        /// </summary>
        private readonly SceneMeta[] _sceneMetas =
        {
            new SceneMeta {
                type = SceneMeta.Type.INTRO,
                scene = "IntroScene",
                position = new Vector3(-30, 13, -35.5f),
                rotation = new Vector3(12, 40.2f, 0),
                fov = 35,
                resources = new [] { IntroAtlas },
                antiAliasingLevel = 0
            },
            new SceneMeta {
                type = SceneMeta.Type.LOBBY,
                scene = "GameScene",
                position = new Vector3(-22.3f, 10, -17.26f),
                rotation = new Vector3(2.25f, 48.3f, 0),
                fov = 35,
                duration = 1,
                resources = lobbyGameMeldResources,
                antiAliasingLevel = 4
            },
            new SceneMeta {
                type = SceneMeta.Type.INBOX,
                scene = "InboxScene",
                resources = new [] { InboxAtlas },
                antiAliasingLevel = 0,
                loading = false,
            },
            new SceneMeta {
                type = SceneMeta.Type.PUBLIC_GAME,
                scene = "GameScene",
                position = new Vector3(0, 26.4f, -38),
                rotation = new Vector3(32, 0, 0),
                fov = 20,
                duration = 1,
                resources = lobbyGameMeldResources,
                antiAliasingLevel = 4
            },
            new SceneMeta {
                type = SceneMeta.Type.PRIVATE_GAME,
                scene = "GameScene",
                position = new Vector3(-35, 26.4f, -73),
                rotation = new Vector3(32, 0, 0),
                fov = 20,
                duration = 1,
                resources = lobbyGameMeldResources,
                antiAliasingLevel = 4
            },
            new SceneMeta {
                type = SceneMeta.Type.BUY_COINS,
                scene = "BuyCoinsScene",
                resources = new [] { BuycoinsAtlas },
                doNotChangeProjection = true,
                antiAliasingLevel = 0,
                loading = false
            },
            new SceneMeta {
                type = SceneMeta.Type.PUBLIC_MELD,
                scene = "GameScene",
                position = new Vector3(-3.64f, 19.5f, 0),
                rotation = new Vector3(90, 0, 0),
                fov = 20,
                duration = 1,
                resources = lobbyGameMeldResources,
                loading = false,
                antiAliasingLevel = 4
            },
            new SceneMeta {
                type = SceneMeta.Type.PRIVATE_MELD,
                scene = "GameScene",
                position = new Vector3(-38.64f, 19.5f, -35),
                rotation = new Vector3(90, 0, 0),
                resources = lobbyGameMeldResources,
                fov = 20,
                duration = 1,
                loading = false,
                antiAliasingLevel = 4
            },
            new SceneMeta {
                type = SceneMeta.Type.WHEEL_OF_FORTUNE,
                scene = "WheelOfFortuneScene",
                fov = 60,
                resources = new [] { WheelOfFortuneAtlas },
                loading = false,
                antiAliasingLevel = 0
            },
            new SceneMeta {
                type = SceneMeta.Type.TRANSITION,
                scene = "TransitionScene",
                resources = new [] {WheelOfFortuneAtlas, TournamentAtlas},
                loading = false,
                isTransitionScene = true,
                antiAliasingLevel = 0
            },
            new SceneMeta {
                type = SceneMeta.Type.SETTINGS,
                scene = "SettingsScene",
                antiAliasingLevel = 0,
                loading = false
            },
            new SceneMeta {
                type = SceneMeta.Type.TOURNAMENT,
                scene = "TournamentScene",
                resources = new [] {TournamentAtlas, TournamentFriendsAtlas},
                position = new Vector3(100, 100, -17.26f),
                rotation = new Vector3(0, 0, 0),
                duration = 0,
                isOrtographic = true,
                ortographicSize = 4,
                loading = false,
                antiAliasingLevel = 0
            },
            new SceneMeta {
                type = SceneMeta.Type.CHEST_INFO,
                scene = "ChestInfoScene",
                duration = 0,
                resources = new [] { ChestInfoAtlas },
                doNotChangeProjection = true,
                antiAliasingLevel = 0,
                loading = false,
            },
            new SceneMeta {
                type = SceneMeta.Type.CHEST,
                resources = new [] {ChestAtlas},
                scene =  "ChestScene",
                loading = false,
                duration = 0,
                antiAliasingLevel = 0,
                position = new Vector3(-22.3f, 10, -17.26f),
                rotation = new Vector3(2.25f, 48.3f, 0),
                fov = 35,
            }
        };

        public SceneMeta.Type TopScene
        {
            // Reports NONE only before Initialize has created the stack; after that it peeks the
            // top entry.
            get { return stack == null ? SceneMeta.Type.NONE : stack.Peek().type; }
        }

        /// <summary>
        /// Holds the type that was on top before the latest change, except that an outgoing
        /// transition scene leaves it unchanged. After UnloadTopScene it is the type just removed.
        /// It starts as NONE.
        /// </summary>
        public SceneMeta.Type PreviousScene
        {
            get { return previousScene; }
        }

        public int StackCount
        {
            get { return stack.Count; }
        }

        protected override void Start()
        {
            // Hands Unity's own StartCoroutine to Initialize, so queued changes run as coroutines
            // of this component.
            base.Start();
            Initialize(this.StartCoroutine);
        }
        
        public void Initialize(StartCoroutineDelegate coroutineDelegate)
        {
            // Initialize creates the stack, the queue and the dictionaries that every later call
            // uses. Build index 1 is loaded additively. The first SceneMeta whose scene name
            // equals the name reported for index 1 becomes the base of the stack; for GameScene
            // that is LOBBY, which precedes the other GameScene entries.
            _startCoroutineDelegate = coroutineDelegate;
            parentCamera = GetComponent<Camera>();
            stack = new Stack<SceneMeta>();
            sceneChanges = new Queue<IEnumerator>();

            sceneManager.LoadScene(1, LoadSceneMode.Additive);
            var initialScene = Array.Find(_sceneMetas, i => i.scene == sceneManager.GetSceneNameAt(1));
            stack.Push(initialScene);

            sceneListeners = new Dictionary<SceneMeta.Type, List<SceneListener>>();
            loadingTimes = new Dictionary<SceneMeta.Type, float>();
        }


        /// <summary>
        /// Lets a caller replace TransformCamera for one change; the returned enumerator is awaited
        /// in place of the default tween.
        /// </summary>
        public delegate IEnumerator CameraTranslationDelegate(Camera camera, SceneMeta sceneMeta);

        /// <summary>
        /// Coroutine starter stored by Initialize and used to launch the dequeue loop.
        /// </summary>
        public delegate Coroutine StartCoroutineDelegate(IEnumerator coroutine);
        
        
        /// <summary>
        /// Queues a change that keeps the current entry below the new one when only the camera
        /// moves. On a scene load it first unloads the top entry if the stack holds more than one,
        /// so adding BUY_COINS to [LOBBY, INBOX] gives [LOBBY, BUY_COINS].
        /// </summary>
        public void AddScene(SceneMeta.Type type, IDictionary<string, object> param = null,
            CameraTranslationDelegate cameraTranslation = null)
        {
            EnqueueSceneChange(SceneChangeInternal(type, false, param, cameraTranslation));
        }

        /// <summary>
        /// Queues a change that replaces the top entry. On a scene load every entry below the top
        /// is unloaded first, and the old top is unloaded only after the target has loaded and the
        /// camera has moved. For example, setting TOURNAMENT over [LOBBY, INBOX] gives
        /// [TOURNAMENT].
        /// </summary>
        public void SetScene(SceneMeta.Type type, IDictionary<string, object> param = null,
            CameraTranslationDelegate cameraTranslation = null)
        {
            EnqueueSceneChange(SceneChangeInternal(type, true, param, cameraTranslation));
        }

        /// <summary>
        /// Queues removal of the top entry; with a single entry on the stack it only logs a
        /// warning.
        /// </summary>
        public void UnloadTopScene(IDictionary<string, object> param = null, CameraTranslationDelegate cameraTranslation = null)
        {
            EnqueueSceneChange(UnloadTopSceneInternal(param, cameraTranslation));
        }

        public SceneMeta GetSceneMeta(SceneMeta.Type type)
        {
            // Linear search of _sceneMetas; NONE yields null because no entry has that type.
            var sceneMeta = Array.Find(_sceneMetas, i => i.type == type);
            return sceneMeta;
        }

        public T GetParameter<T>(string key)
        {
            // Reads from the dictionary of the most recently started change. A null key, no
            // dictionary or a missing key gives default(T). A present value is cast with (T), so a
            // boxed int read as long throws InvalidCastException.
            T t = default(T);
            if (key == null || parameters == null) return t;
            object value = null;
            if (parameters.TryGetValue(key, out value))
            {
                t = (T) value;
            }
            return t;
        }
        
        public void RegisterListener(SceneMeta.Type type, SceneListener listener)
        {
            // Adds with no duplicate check, so a listener registered twice for a type receives
            // each callback twice. Needs sceneListeners, which Initialize creates.
            List<SceneListener> listeners;
            if (sceneListeners.TryGetValue(type, out listeners))
            {
                listeners.Add(listener);
            }
            else
            {
                listeners = new List<SceneListener>();
                listeners.Add(listener);
                sceneListeners.Add(type, listeners);
            }
        }

        public void UnregisterListener(SceneMeta.Type type, SceneListener listener)
        {
            // Removes one occurrence; an unknown type or listener is ignored.
            List<SceneListener> listeners;
            if (sceneListeners.TryGetValue(type, out listeners))
            {
                listeners.Remove(listener);
            }
        }

        private void NotifyListeners(SceneMeta.Type type, Action<SceneListener> callback, string methodName)
        {
            List<SceneListener> listeners;
            if (sceneListeners.TryGetValue(type, out listeners))
            { 
                // Iterates a copy so that a callback may register or unregister listeners without
                // breaking the loop.
                var copyList = new List<SceneListener>(listeners);
                foreach (var sceneListener in copyList)
                {
                    // In debug builds an exception propagates out to the caller. Otherwise each
                    // failure is logged and reported to Crashlytics, and the remaining listeners
                    // still run.
                    if (BuildInfo.isDebugBuild())
                    {
                        callback(sceneListener);
                    }
                    else
                    {
                        try
                        {
                            callback(sceneListener);
                        }
                        catch (Exception e)
                        {
                            logger.E("PeakDirector.NotifyListeners", e);
                            Fabric.Crashlytics.Crashlytics.RecordCustomException("PeakDirector.NotifyListeners", e.Message,
                                e.StackTrace);
                        }
                    }
                }
            }
            // This line is logged even when the type has no listeners.
            logger.I(string.Format("NotifyListeners {0} {1}", type, methodName), null);
        }

        private Queue<IEnumerator> sceneChanges;
        
        private void EnqueueSceneChange(IEnumerator sceneChange)
        {
            // The enumerator's body does not run until the dequeue loop reaches it, so a queued
            // change reads the stack as the earlier changes left it. Requests made during a drain
            // are appended and picked up by the same loop.
            sceneChanges.Enqueue(sceneChange);
            // A new drain starts only when none is running.
            if (dequeueCoroutine == null)
            {
                dequeueCoroutine = DequeueCoroutine();
                _startCoroutineDelegate(dequeueCoroutine);
            }
        }

        private IEnumerator SceneChangeInternal(SceneMeta.Type type, bool unloadPrevious,
            IDictionary<string, object> param = null, CameraTranslationDelegate cameraTranslation = null)
        {
            var currentScene = stack.Peek();
            var targetScene = GetSceneMeta(type);

            logger.I(string.Format("Scene change to {0} set={1} parameters={2}", type, unloadPrevious,
                ParamsToString(param)), null);
            // Skips the request when the top already has the target type, for example
            // SetScene(LOBBY) while on LOBBY.
            if (stack.Count > 0 && currentScene.type == type)
            {
                logger.W("SceneChangeInternal : Already on the same scene " + type, null);
                yield break;
            }

            // Stored before any listener runs, so callbacks can read it through GetParameter.
            parameters = param;
            // Unity scene names choose the path. LOBBY to PUBLIC_GAME share GameScene and only
            // move the camera, while LOBBY to TOURNAMENT loads TournamentScene.
            bool isSameScene = targetScene.scene == currentScene.scene;
            if (isSameScene)
            {
                yield return HandleScreenChange(targetScene, currentScene, unloadPrevious, cameraTranslation);
            }
            else
            {
                // Scene switches are animated to load the scene, so any listener will be triggered after the animation finished
                yield return HandleSceneChange(targetScene, unloadPrevious, cameraTranslation);
            }
        }

        private IEnumerator HandleScreenChange(SceneMeta targetSceneType, SceneMeta currentSceneType,
            bool unloadPrevious, CameraTranslationDelegate cameraTranslation)
        {
            // Sends the same callbacks as a scene load, in this order: target SceneLoading,
            // current SceneUnloading, target SceneLoaded with duration 0, camera move, current
            // SceneUnloaded, then target SceneShown after the stack update. Nothing is loaded or
            // unloaded, so no atlases are freed.
            NotifyListeners(targetSceneType.type, (sceneListener) => sceneListener.SceneLoading(targetSceneType.type),
                "SceneLoading");
            PauseNetworkService();
            NotifyListeners(currentSceneType.type,
                (sceneListener) => sceneListener.SceneUnloading(currentSceneType.type), "SceneUnloading");
            NotifyListeners(targetSceneType.type, (sceneListener) => sceneListener.SceneLoaded(targetSceneType.type,0),
                "SceneLoaded");
            yield return HandleCameraTransform(targetSceneType, cameraTranslation);
            NotifyListeners(currentSceneType.type, (sceneListener) => sceneListener.SceneUnloaded(currentSceneType.type),
                "SceneUnloaded");

            // The outgoing top becomes previousScene unless it is a transition scene, so passing
            // through TRANSITION keeps the scene before it.
            if (!GetSceneMeta(TopScene).isTransitionScene)
            {
                previousScene = stack.Peek().type;
            }

            // SetScene swaps only the top here; entries below stay, unlike on the load path, which
            // unloads them.
            if (unloadPrevious)
            {
                stack.Pop();
                stack.Push(targetSceneType);
            }
            else
            {
                stack.Push(targetSceneType);
            }

            SetAntiAliasing(targetSceneType.antiAliasingLevel);

            NotifyListeners(targetSceneType.type, (sceneListener) => sceneListener.SceneShown(targetSceneType.type),
                "SceneShown");
            ResumeNetworkService();
            yield return null;
        }

        private IEnumerator HandleCameraTransform(SceneMeta currentSceneType, CameraTranslationDelegate cameraTranslation)
        {
            // Returns the enumerator without running it; the caller's yield is what plays the
            // move.
            return cameraTranslation == null ? TransformCamera(currentSceneType) : cameraTranslation(parentCamera, currentSceneType);
        }

        private IEnumerator HandleSceneChange(SceneMeta targetScene, bool unloadPrevious,
            CameraTranslationDelegate cameraTranslation)
        {
            if (loadSceneCoroutine == null)
            {
                // Shows the widget only for entries with loading true; in _sceneMetas those are
                // INTRO, LOBBY, PUBLIC_GAME and PRIVATE_GAME.
                ShowLoadingWidget(targetScene);
                loadSceneCoroutine = SceneChangeCoroutine(targetScene, unloadPrevious, cameraTranslation);

                // The start time is recorded before loading begins, so SceneChangeCoroutine can
                // report the elapsed seconds.
                if (loadingTimes.ContainsKey(targetScene.type))
                {
                    loadingTimes[targetScene.type] = Time.realtimeSinceStartup;
                }
                else
                {
                    loadingTimes.Add(targetScene.type, Time.realtimeSinceStartup);
                }

                NotifyListeners(targetScene.type, l => l.SceneLoading(targetScene.type), "SceneLoading");
                yield return loadSceneCoroutine;
            }
            else
            {
                logger.W("Scene change in progress", null);
            }

            yield return null;
        }

        private IEnumerator UnloadTopSceneInternal(IDictionary<string, object> param, CameraTranslationDelegate cameraTranslation)
        {
            logger.I("UnloadTopScene parameters = " + ParamsToString(param), null);
            parameters = param;
            if (stack.Count > 1)
            {
                // The entry is popped before any callback, so during SceneUnloading the stack top
                // is already the entry being returned to.
                SceneMeta top = stack.Pop();
                SceneMeta previous = stack.Peek();
                
                NotifyListeners(top.type, (l) => l.SceneUnloading(top.type), "SceneUnloading");
                PauseNetworkService();
                // The revealed entry gets no SceneLoading or SceneLoaded, only SceneShown.
                yield return UnloadTopSceneCoroutine(top, previous, cameraTranslation);
            }
            else
            {
                logger.W("Cannot unload anymore scenes.", null);
            }

            yield return null;
        }

        private IEnumerator DequeueCoroutine()
        {
            // Yielding each enumerator runs it as a nested coroutine and waits for it to finish,
            // which puts the changes in series.
            while (sceneChanges.Count > 0)
            {
                yield return sceneChanges.Dequeue();
            }
            // Clearing this lets the next EnqueueSceneChange start a new drain.
            dequeueCoroutine = null;
        }

        private SceneMeta.Type previousScene;

        IEnumerator UnloadTopSceneCoroutine(SceneMeta top, SceneMeta previous,
            CameraTranslationDelegate cameraTranslation)
        {
            // The camera moves back to the revealed entry before that entry's SceneShown and
            // before server receiving is turned back on.
            yield return HandleCameraTransform(previous, cameraTranslation);
            previousScene = top.type;
            NotifyListeners(previous.type, (l) => l.SceneShown(previous.type), "SceneShown");
            sceneManager.SetActiveScene(sceneManager.GetSceneByName(top.scene));
            ResumeNetworkService();
            
            // When the removed entry shares its Unity scene with the revealed one, as PUBLIC_GAME
            // over LOBBY does, nothing is unloaded and only SceneUnloaded is sent. Otherwise the
            // scene is unloaded and its unshared atlases are freed.
            if (top.scene == previous.scene)
            {
                NotifyListeners(top.type, (l) => l.SceneUnloaded(top.type), "SceneUnloaded");
            }
            else
            {
                yield return UnloadSceneCoroutine(top);
            }
        }
        
        private IEnumerator SceneChangeCoroutine(SceneMeta targetScene, bool setScene, CameraTranslationDelegate cameraTranslation)
        {
            // For SetScene the current top is lifted off, every entry below it is unloaded, and
            // the top is pushed back so it stays on screen until the target is ready.
            if (setScene)
            {
                SceneMeta top = stack.Pop();
                NotifyListeners(top.type, (l) => l.SceneUnloading(top.type), "SceneUnloading");
                // If the loop empties the stack, UnloadSceneCoroutine skips SceneUnloaded and the
                // active-scene reset for that entry.
                while (stack.Count > 0)
                {
                    var sceneMeta = stack.Pop();
                    NotifyListeners(sceneMeta.type, (l) => l.SceneUnloading(sceneMeta.type), "SceneUnloading");
                    yield return UnloadSceneCoroutine(sceneMeta);
                }
                stack.Push(top);
            }
            else
            {
                // For AddScene only the top is unloaded, and only when another entry remains under
                // it.
                if (stack.Count > 1)
                {
                    var sceneMeta = stack.Pop();
                    NotifyListeners(sceneMeta.type, (l) => l.SceneUnloading(sceneMeta.type), "SceneUnloading");
                    yield return UnloadSceneCoroutine(sceneMeta);
                }
            }

            // The target loads additively while the remaining entries stay loaded.
            yield return LoadSceneCoroutine(targetScene);

            // Calculate scene load duration
            float sceneLoadDuration = 0;
            // Example: a start at 12.0 s and a finish at 13.5 s pass 1.5 to SceneLoaded; with no
            // recorded start the value stays 0.
            if (loadingTimes.ContainsKey(targetScene.type))
            {
                sceneLoadDuration = Time.realtimeSinceStartup - loadingTimes[targetScene.type];
            }

            // Disable loading widget
            HideLoadingWidget();

            // Scene loaded, notify listeners
            NotifyListeners(targetScene.type, (l) => l.SceneLoaded(targetScene.type, sceneLoadDuration), "SceneLoaded");

            // A caller-supplied translation replaces the default tween, as in
            // HandleCameraTransform.
            if (cameraTranslation == null)
            {
                yield return TransformCamera(targetScene);
            }
            else
            {
                yield return cameraTranslation(parentCamera, targetScene);
            }

            // Checked before the target is pushed, so this reads the outgoing top; a transition
            // scene there leaves previousScene unchanged.
            if (!GetSceneMeta(TopScene).isTransitionScene)
            {
                previousScene = stack.Peek().type;
            }

            // Set anti-aliasing level
            SetAntiAliasing(targetScene.antiAliasingLevel);

            if (setScene)
            {
                // The old top, kept through the load, is swapped for the target and then unloaded
                // before SceneShown. Its atlases are therefore compared against a stack that
                // already holds the target.
                var previousTopScene = stack.Pop();
                stack.Push(targetScene);

                yield return UnloadSceneCoroutine(previousTopScene);
                NotifyListeners(targetScene.type, (l) => l.SceneShown(targetScene.type), "SceneShown");
            }
            else
            {
                stack.Push(targetScene);
                NotifyListeners(targetScene.type, (l) => l.SceneShown(targetScene.type), "SceneShown");
            }

            sceneManager.SetActiveScene(sceneManager.GetSceneByName(targetScene.scene));
            // Server receiving stays off only when previousScene is WHEEL_OF_FORTUNE and the new
            // top is TRANSITION; any other combination turns it back on.
            if (!previousScene.IsWheelOfFortune() || !TopScene.IsTransition())
            {
                ResumeNetworkService();
            }

            // Cleared last, so HandleSceneChange accepts the next load.
            loadSceneCoroutine = null;
        }

        private void SetAntiAliasing(int antiAliasingLevel)
        {
            // Writes the quality setting only when it differs. LOBBY and the game and meld entries
            // use 4, and all other entries use 0.
            if (!BuildInfo.isIOS()) // iOS have anti-aliasing tons of problems, don't do this for this platform
            {
                if (UnityEngine.QualitySettings.antiAliasing != antiAliasingLevel)
                {
                    UnityEngine.QualitySettings.antiAliasing = antiAliasingLevel;
                }
            }
        }

        private IEnumerator LoadSceneCoroutine(SceneMeta sceneMeta)
        {
            // Switches server receiving off and polls the additive load once per frame until
            // isDone; SceneChangeCoroutine turns receiving back on.
            PauseNetworkService();
            var operation = sceneManager.LoadSceneAsync(sceneMeta.scene, LoadSceneMode.Additive);
            while (!operation.isDone)
            {
                yield return null;
            }
        }

        private IEnumerator TransformCamera(SceneMeta sceneMeta)
        {
            // Projection is applied before the early exit, so an entry already at its pose still
            // switches projection. BUY_COINS and CHEST_INFO set doNotChangeProjection and keep
            // whatever the previous entry set, such as TOURNAMENT's orthographic size 4.
            if (!sceneMeta.doNotChangeProjection)
            {
                parentCamera.orthographic = sceneMeta.isOrtographic;
                parentCamera.orthographicSize = sceneMeta.ortographicSize;
            }
            
            // Returns at once when every non-null pose field already matches; an entry with none
            // set, such as SETTINGS, never moves the camera.
            if (sceneMeta.IsTransformEquals(parentCamera))
            {
                yield break;
            }

            // Running tweens are killed first so that a move started by an earlier change cannot
            // pull against the new one.
            if (DOTween.IsTweening(transform))
            {
                transform.DOKill();
            }

            if (DOTween.IsTweening(parentCamera))
            {
                parentCamera.DOKill();
            }

            // A tween starts only for a non-null field, and all of them use the same duration;
            // null fields leave that part of the pose as it is.
            Tweener rotationTween = null, positionTween = null, fovTween = null;
            if (sceneMeta.position != null)
                positionTween = transform.DOMove(sceneMeta.position.Value, sceneMeta.duration);
            if (sceneMeta.rotation != null)
                rotationTween = transform.DORotate(sceneMeta.rotation.Value, sceneMeta.duration);
            if (sceneMeta.fov != null)
                fovTween = parentCamera.DOFieldOfView(sceneMeta.fov.Value, sceneMeta.duration);

            // Waits one frame at a time until no started tween is still playing.
            while ((rotationTween != null && rotationTween.IsPlaying()) ||
                   (positionTween != null && positionTween.IsPlaying()) ||
                   (fovTween != null && fovTween.IsPlaying()))
            {
                yield return null;
            }
        }

        private IEnumerator UnloadSceneCoroutine(SceneMeta sceneMeta)
        {
            // The caller pops the entry first, so the atlas check and the active-scene reset use
            // the remaining stack.
            yield return sceneManager.UnloadSceneAsync(sceneMeta.scene);
            UnloadProperAssets(sceneMeta);

            // With an empty stack, the SceneUnloaded callback and the active-scene reset are
            // skipped.
            if (stack.Count > 0)
            {
                var previous = stack.Peek();
                sceneManager.SetActiveScene(sceneManager.GetSceneByName(previous.scene));
                NotifyListeners(sceneMeta.type, (l) => l.SceneUnloaded(sceneMeta.type), "SceneUnloaded");   
            }
        }

        private void UnloadProperAssets(SceneMeta sceneMeta)
        {
            // Frees each atlas of the unloaded entry unless an entry still on the stack lists the
            // same name. Example: removing TRANSITION over [WHEEL_OF_FORTUNE] frees only
            // TournamentAtlas, because WheelOfFortune is still listed.
            if (sceneMeta.resources == null)
            {
                return;
            }

            // Cleared once per call; names gathered for one resource stay in the list while the
            // later ones are checked.
            assetsToIgnore.Clear();
            Texture2D[] textures = null;

            foreach (var resource in sceneMeta.resources)
            {
                foreach (var item in stack)
                {
                    if (item.resources == null)
                    {
                        continue;
                    }

                    foreach (var item2 in item.resources)
                    {
                        if (resource.Equals(item2))
                        {
                            assetsToIgnore.Add(resource);
                        }
                    }
                }

                if (!assetsToIgnore.Contains(resource))
                {
                    if (textures == null)
                    {
                        // All loaded textures are fetched at most once per call, and only when
                        // some atlas needs freeing.
                        textures = resources.FindObjectsOfTypeAll<Texture2D>();
                    }

                    // Matched by texture name; a name with no loaded texture is skipped.
                    Texture2D asset =
                        Array.Find(textures,
                            t => t != null && t.name == resource);

                    if (asset != null)
                    {
                        resources.UnloadAsset(asset);
                    }
                }
            }
        }

        private void ShowLoadingWidget(SceneMeta target)
        {
            if (target.loading)
            {
                loadingWidgetController.ShowLoadingWidget(10f, 0f);
            }
        }

        private void HideLoadingWidget()
        {
            // Called after every load, including loads whose entry never showed the widget.
            loadingWidgetController.HideLoadingWidget();
        }

        private string ParamsToString(IDictionary<string, object> param)
        {
            // Formats each pair as key='value' followed by a space, so a dictionary with id 5
            // prints as {id='5' }.
            if (param == null)
            {
                return nullParamsString;
            }
            else
            {
                sb.Length = 0;
                sb.Append("{");
                foreach (var item in param)
                {
                    sb.Append(String.Format("{0}='{1}' ", item.Key, item.Value));
                }

                sb.Append("}");
                return sb.ToString();
            }
        }

        private void PauseNetworkService()
        {
            // Only sets the receive flag and logs. Pauses are not counted, so a single resume
            // undoes any number of pauses.
            networkService.serverReceiveEnable = false;
            logger.I("Network service paused.", null);
        }

        private void ResumeNetworkService()
        {
            networkService.serverReceiveEnable = true;
            logger.I("Network service resumed.", null);
        }
    }
}
