// Stand-in for the Unity engine's UnityEngine.SceneManagement. Scenes are not written: a scene is
// a name (from StandInPlayerLoop.BuildScenes by build index) that holds the objects made while
// it is active, or that StandInPlayerLoop.SceneContents makes for it as it loads. Loads and
// unloads complete at the start of the next frame; unloading a scene, or
// loading one in Single mode, destroys its root objects (those marked DontDestroyOnLoad stay).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get
            {
                SceneManager.SceneData data = SceneManager.Find(m_Handle);
                return data == null ? null : data.Name;
            }
        }

        public bool isLoaded
        {
            get
            {
                SceneManager.SceneData data = SceneManager.Find(m_Handle);
                return data != null && data.IsLoaded;
            }
        }

        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
        public override int GetHashCode() { return m_Handle; }
    }

    public class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string OwnName;
            public int BuildIndex;
            public bool IsLoaded;

            // A scene of the build is named from the build list as it stands when asked.
            public string Name
            {
                get { return BuildIndex >= 0 ? BuildName(BuildIndex) : OwnName; }
            }
        }

        private static readonly List<SceneData> s_Scenes = new List<SceneData>();
        private static List<Action> s_Pending = new List<Action>();
        private static int s_ActiveHandle;
        private static int s_NextHandle = 1;

        internal static int ActiveSceneHandle
        {
            get
            {
                EnsureStartScene();
                return s_ActiveHandle;
            }
        }

        private static void EnsureStartScene()
        {
            if (s_Scenes.Count == 0)
            {
                SceneData start = Add(BuildName(0), 0);
                start.IsLoaded = true;
                s_ActiveHandle = start.Handle;
            }
        }

        private static SceneData Add(string name, int buildIndex)
        {
            SceneData data = new SceneData { Handle = s_NextHandle++, OwnName = name, BuildIndex = buildIndex };
            s_Scenes.Add(data);
            return data;
        }

        private static string BuildName(int buildIndex)
        {
            List<string> names = StandInPlayerLoop.BuildScenes;
            return buildIndex >= 0 && buildIndex < names.Count ? names[buildIndex] : "Scene" + buildIndex;
        }

        internal static SceneData Find(int handle)
        {
            foreach (SceneData data in s_Scenes)
            {
                if (data.Handle == handle)
                {
                    return data;
                }
            }
            return null;
        }

        public static int sceneCount
        {
            get
            {
                EnsureStartScene();
                return s_Scenes.Count;
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveSceneHandle);
        }

        public static Scene GetSceneAt(int index)
        {
            EnsureStartScene();
            if (index < 0 || index >= s_Scenes.Count)
            {
                throw new ArgumentException("Invalid scene index " + index);
            }
            return new Scene(s_Scenes[index].Handle);
        }

        public static Scene GetSceneByName(string name)
        {
            EnsureStartScene();
            foreach (SceneData data in s_Scenes)
            {
                if (data.Name == name)
                {
                    return new Scene(data.Handle);
                }
            }
            return new Scene(0);
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = Find(scene.handle);
            if (data == null || !data.IsLoaded)
            {
                return false;
            }
            s_ActiveHandle = data.Handle;
            return true;
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            // An index outside StandInPlayerLoop.BuildScenes still loads here, as a scene named
            // "Scene" plus the index (for example "Scene7"); Unity reports an error for an index
            // outside its build settings instead.
            Load(BuildName(sceneBuildIndex), sceneBuildIndex, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // A name missing from the build list gives build index -1, so the scene is still made
            // and keeps the given name as its own; Unity logs an error and loads nothing for a
            // scene that is not in the build settings.
            return Load(sceneName, StandInPlayerLoop.BuildScenes.IndexOf(sceneName), mode);
        }

        private static AsyncOperation Load(string name, int buildIndex, LoadSceneMode mode)
        {
            EnsureStartScene();
            SceneData scene = Add(name, buildIndex);
            AsyncOperation operation = new AsyncOperation();
            s_Pending.Add(() =>
            {
                scene.IsLoaded = true;
                Action contents;
                if (StandInPlayerLoop.SceneContents.TryGetValue(name, out contents))
                {
                    int active = s_ActiveHandle;
                    s_ActiveHandle = scene.Handle;
                    contents();
                    s_ActiveHandle = active;
                }
                if (mode == LoadSceneMode.Single)
                {
                    foreach (SceneData other in s_Scenes.ToArray())
                    {
                        if (other != scene)
                        {
                            Unload(other);
                        }
                    }
                    s_ActiveHandle = scene.Handle;
                }
                operation.Complete();
            });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            SceneData scene = Find(GetSceneByName(sceneName).handle);
            s_Pending.Add(() =>
            {
                if (scene != null)
                {
                    // This also unloads the only scene that is left, which leaves no scene until
                    // EnsureStartScene makes build scene 0 again on the next query; Unity refuses
                    // to unload the last loaded scene.
                    Unload(scene);
                }
                operation.Complete();
            });
            return operation;
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject go in StandInPlayerLoop.AllGameObjects())
            {
                if ((object)go.transform.parent == null && go.m_SceneHandle == scene.Handle && !go.m_DontDestroyOnLoad)
                {
                    Object.DestroyImmediate(go);
                }
            }
            s_Scenes.Remove(scene);
            if (s_ActiveHandle == scene.Handle)
            {
                s_ActiveHandle = s_Scenes.Count > 0 ? s_Scenes[0].Handle : 0;
            }
        }

        internal static void CompletePendingOperations()
        {
            List<Action> pending = s_Pending;
            s_Pending = new List<Action>();
            foreach (Action action in pending)
            {
                action();
            }
        }

        internal static void ResetScenes()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_ActiveHandle = 0;
        }
    }
}
