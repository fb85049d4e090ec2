using System;
using System.IO;
using System.Reflection;
using GinRummy.GameServer;
using GinRummy.Player;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GinRummy.Tests
{
    /// <summary>
    /// One run of the game as the player starts it: the server stand-in in-process on free ports,
    /// the settings pointed at it and at a fresh data folder, and GinRummyRoot booted on the engine
    /// stand-in's player loop. Scenes are not written here, so a test puts into the scene the
    /// views that a scene would hold (AddView), and the contexts join them to their mediators as
    /// the program does.
    /// </summary>
    public sealed class GameSession : IDisposable
    {
        public readonly StandInServer Server;
        public readonly string DataDirectory;
        public GinRummyRoot Root { get; private set; }
        public IInjectionBinder Injector { get; private set; }

        public GameSession()
        {
            Server = new StandInServer(new ServerSettings { HttpPort = 0, SocketPort = 0 });
            Server.Start();
            DataDirectory = Path.Combine(Path.GetTempPath(), "ginrummy-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GINRUMMY_WEB_ADDRESS", Server.WebAddress);
            Environment.SetEnvironmentVariable("GINRUMMY_DATA_DIR", DataDirectory);
            NewRun();
        }

        /// <summary>Boots the root scene as the player does (Game.Start); returns once the
        /// director has loaded the intro scene (build index 1), where the intro views go.
        /// </summary>
        public GameSession Start()
        {
            Root = Game.Start();
            Injector = ((GinRummyContext)Root.context).injectionBinder;
            RunUntil(() => SceneManager.GetSceneByName("IntroScene").isLoaded, 5);
            return this;
        }

        public T Get<T>()
        {
            return Injector.GetInstance<T>();
        }

        /// <summary>The server stand-in's account of the signed-in player.</summary>
        public Account ServerAccount()
        {
            lock (Server.World.Sync)
            {
                return Server.World.Find(Get<UserModel>().UserId);
            }
        }

        /// <summary>Runs frames in real time until the condition holds or the seconds pass; returns
        /// the condition.</summary>
        public bool RunUntil(Func<bool> condition, double seconds = 15)
        {
            Game.Run(seconds, condition);
            return condition();
        }

        public void RunFor(double seconds)
        {
            Game.Run(seconds, () => false);
        }

        /// <summary>A view that a scene holds, under the scene's own context view when it has one;
        /// with no parent it goes into the scene loaded last, so it goes when that scene unloads.
        /// </summary>
        public T AddView<T>(Component parent = null) where T : Component
        {
            Scene active = SceneManager.GetActiveScene();
            if (parent == null)
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));
            }
            GameObject go = new GameObject(typeof(T).Name);
            SceneManager.SetActiveScene(active);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go.AddComponent<T>();
        }

        /// <summary>Boots (if not yet booted) and logs in as a guest through the intro screen, as
        /// the player's two taps on the guest button do; returns the login response. The player
        /// declined the Google Play link before (this is an Android build), so the login goes on
        /// to the post-login steps and the lobby instead of offering the link.</summary>
        public LoginResponse LoginAsGuest()
        {
            if (Root == null)
            {
                Start();
            }
            ((GooglePlayAccountHelper)Get<AndroidThirdPartyAccount>()).SaveCancelDate();
            LoginResponse login = null;
            Get<LoginSuccessSignal>().AddOnce((type, response) => login = response);
            PressGuest(AddIntro());
            if (!RunUntil(() => login != null))
            {
                throw new InvalidOperationException("guest login did not succeed");
            }
            return login;
        }

        /// <summary>Puts the intro screen into the intro scene, as the scene holds it, and lets it
        /// wake.</summary>
        public IntroScreenView AddIntro()
        {
            IntroScreenView intro = AddView<IntroScreenView>(AddView<IntroContextView>());
            RunFor(0.5);
            return intro;
        }

        /// <summary>The player's two taps on the guest button.</summary>
        public void PressGuest(IntroScreenView intro)
        {
            intro.GuestButtonPressed();
            RunFor(1);
            intro.GuestButtonPressed();
        }

        public void Dispose()
        {
            NewRun();
            Server.Stop();
            Environment.SetEnvironmentVariable("GINRUMMY_WEB_ADDRESS", null);
            Environment.SetEnvironmentVariable("GINRUMMY_DATA_DIR", null);
            if (Directory.Exists(DataDirectory))
            {
                Directory.Delete(DataDirectory, true);
            }
        }

        /// <summary>What a new run of the app finds, whatever ran in the process before and after a
        /// session: no engine objects, and the statics that a process starts with afresh (the
        /// library singletons' proxies went with the reset's objects; the ad SDK and the platform
        /// sign-in keep their listeners in statics).</summary>
        private static void NewRun()
        {
            StandInPlayerLoop.Reset();
            SetStatic(typeof(BillingUnityLibraries.BillingFacade), "_instance", null);
            SetStatic(typeof(net.fendenor.analytics.AnalyticsFacade), "instance", null);
            SetStatic(typeof(IntroScreenMediator), "isFirstStart", false);
            net.fendenor.gaminglib.build.DeviceIdManager.FromCache = false;
            Facebook.Unity.FB.LogOut();
            Facebook.Unity.FB.StandInSetUser(null, null, null);
            MoPubAndroid.StandInReset();
            UnityNativePlugins.GuestAuthentication.GuestAuthenticationFacade.StandInReset();
        }

        /// <summary>A private field of the target or of a base class (what a scene would set).</summary>
        private static FieldInfo Field(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info;
                }
            }
            throw new MissingFieldException(field);
        }

        public static object GetField(object target, string field)
        {
            return Field(target, field).GetValue(target);
        }

        public static void SetField(object target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        private static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }
    }

    /// <summary>A test class whose tests each run in a session of their own: xunit makes a new
    /// instance for each test and disposes of it after.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly GameSession session = new GameSession();

        public void Dispose()
        {
            session.Dispose();
        }
    }
}
