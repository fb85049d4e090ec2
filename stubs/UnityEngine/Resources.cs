// Stand-in for the Unity engine's Resources. A path loads, in this order: a data file under the
// output's Resources/ folder (shipped from 004_net/Resources/) as a TextAsset, or as a
// ScriptableObject whose serialized fields the file gives as JSON (an engine object by its name,
// a blank asset); for a prefab, a blank UI object (RectTransform) of that name carrying the
// program's MonoBehaviour whose class has the same name as the path's last segment, if there is
// one (else one that gains the components asked of it, as a scene placeholder does); else a
// blank placeholder of the asked type (missing art). Loaded objects are kept, as the engine keeps
// them, until Reset. LoadAll of sprites reads the sheet's sprite names from a data file at its
// path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> s_Behaviours = new Dictionary<string, Type>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            Type type = systemTypeInstance ?? typeof(Object);
            bool prefab = IsPrefabType(type);
            // One prefab a path, whether asked for as an Object, a GameObject or a component.
            string key = path + "|" + (prefab ? "prefab" : type.FullName);
            Object loaded;
            if (!s_Loaded.TryGetValue(key, out loaded) || loaded == null)
            {
                loaded = LoadNew(path, type);
                s_Loaded[key] = loaded;
            }
            GameObject go = loaded as GameObject;
            if (prefab && typeof(Component).IsAssignableFrom(type) && (object)go != null)
            {
                return go.GetComponent(type);
            }
            return type.IsInstanceOfType(loaded) ? loaded : null;
        }

        private static bool IsPrefabType(Type type)
        {
            return type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
        }

        private static Object LoadNew(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string file = FindDataFile(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset asset = new TextAsset(File.ReadAllBytes(file));
                asset.name = name;
                return asset;
            }
            if (file != null && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                JsonUtility.FromAssetJson(File.ReadAllText(file), asset);
                asset.name = name;
                return asset;
            }
            if (IsPrefabType(type))
            {
                GameObject prefab = new GameObject(name);
                prefab.m_IsAsset = true;
                prefab.m_DontDestroyOnLoad = true;
                prefab.UseRectTransform();
                Type behaviour = FindBehaviour(name);
                if (behaviour != null)
                {
                    prefab.AddComponent(behaviour);
                }
                else
                {
                    // Named otherwise than its component: the components that the code asks
                    // it (or its copies) for come as they do on a scene's placeholders.
                    prefab.m_IsScenePlaceholder = true;
                }
                return prefab;
            }
            return Placeholders.BlankAsset(type, name);
        }

        private static string FindDataFile(string path)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            string directory = Path.Combine(root, Path.GetDirectoryName(path.Replace('/', Path.DirectorySeparatorChar)) ?? string.Empty);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            string name = Path.GetFileName(path);
            foreach (string candidate in Directory.GetFiles(directory))
            {
                if (Path.GetFileNameWithoutExtension(candidate) == name && !candidate.EndsWith(".meta"))
                {
                    return candidate;
                }
            }
            return null;
        }

        // The program's MonoBehaviour whose class name is the prefab's name, over loaded
        // assemblies (the engine and library stand-ins aside).
        private static Type FindBehaviour(string name)
        {
            lock (s_Behaviours)
            {
                Type found;
                if (s_Behaviours.TryGetValue(name, out found))
                {
                    return found;
                }
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly == typeof(Object).Assembly || assembly.IsDynamic)
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type type in types)
                    {
                        if (type != null && type.Name == name && !type.IsAbstract && !type.IsGenericTypeDefinition && typeof(MonoBehaviour).IsAssignableFrom(type))
                        {
                            found = type;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                s_Behaviours[name] = found;
                return found;
            }
        }

        // A sprite sheet's art is not here: a data file at its path that names its sprites, one a
        // line, gives blank sprites of those names.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string file = typeof(T) == typeof(Sprite) ? FindDataFile(path) : null;
            if (file == null)
            {
                return new T[0];
            }
            List<T> sprites = new List<T>();
            foreach (string line in File.ReadAllLines(file))
            {
                string name = line.Trim();
                if (name.Length > 0)
                {
                    sprites.Add((T)Placeholders.BlankAsset(typeof(Sprite), name));
                }
            }
            return sprites.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object found in StandInPlayerLoop.FindObjects(typeof(T), true))
            {
                result.Add((T)found);
            }
            foreach (Object loaded in s_Loaded.Values)
            {
                T asset = loaded as T;
                if (asset != null && !(asset is GameObject) && !(asset is Component) && !result.Contains(asset))
                {
                    result.Add(asset);
                }
            }
            return result.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        internal static void ResetCache()
        {
            s_Loaded.Clear();
        }
    }
}
