// Stand-in for the Unity engine's UnityEngine.GameObject: a named node that holds components and
// a transform, with the active state and the static Find calls. No scene file is read: objects
// are made by code, by Instantiate and by Resources.Load; an object that a scene would hold and
// that the code looks up by its tag is a blank placeholder made at the first lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsAsset;
        internal int m_SceneHandle;
        // A scene object that the code looked up and no scene here holds (see FindGameObjectWithTag):
        // it carries whatever component is asked of it, as the scene's object would.
        internal bool m_IsScenePlaceholder;
        internal bool m_IsBlankPlaceholder;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // A plain Transform; a UI component that requires a RectTransform, or the code asking
            // for one, puts a RectTransform in its place (UseRectTransform).
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_SceneHandle = SceneManagement.SceneManager.ActiveSceneHandle;
            StandInPlayerLoop.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf)
                {
                    return false;
                }
                Transform parent = m_Transform.m_Parent;
                if ((object)parent == null)
                {
                    return !m_IsAsset;
                }
                return parent.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                StandInPlayerLoop.ActiveChanged(this, isActive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return StandInPlayerLoop.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (type.IsInstanceOfType(component) && !component.m_Destroyed)
                {
                    return component;
                }
            }
            if (m_IsScenePlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return AddComponent(type);
            }
            // A blank object that a serialized field names carries the engine's parts (image,
            // renderer, canvas group, ...) that the code asks of it; the program's scripts it lacks.
            if (m_IsBlankPlaceholder && EngineSerialization.IsEngineType(type) && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return AddComponent(type);
            }
            return null;
        }

        // As the engine does, a RectTransform takes the plain Transform's place, with its parent,
        // children and local values; the old Transform is destroyed.
        internal void UseRectTransform()
        {
            Transform old = m_Transform;
            if (old is RectTransform)
            {
                return;
            }
            RectTransform rect = new RectTransform();
            rect.m_GameObject = this;
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            rect.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null)
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rect;
                rect.m_Children.Add(child);
            }
            m_Components[m_Components.IndexOf(old)] = rect;
            m_Transform = rect;
            old.m_Destroyed = true;
        }

        // Scenes are not written here, so an object that a scene holds is made when the code first
        // looks it up by its tag: a blank placeholder that carries the tag, a UI object as the
        // canvases and panels found by tag are.
        internal static GameObject ScenePlaceholder(string name, string tag, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.m_IsScenePlaceholder = true;
            go.UseRectTransform();
            if (tag != null)
            {
                go.m_Tag = tag;
            }
            if ((object)parent != null)
            {
                go.m_Transform.SetParent(parent, false);
            }
            return go;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go.m_Components)
            {
                if (component is T && !component.m_Destroyed)
                {
                    result.Add((T)(object)component);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectInChildren(child.m_GameObject, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component component in m_Components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if ((object)behaviour != null && !behaviour.m_Destroyed)
                {
                    received |= StandInPlayerLoop.SendMessageTo(behaviour, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in StandInPlayerLoop.AllGameObjects())
            {
                if (go.activeInHierarchy && MatchesPath(go, name))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(GameObject go, string path)
        {
            string[] parts = path.Trim('/').Split('/');
            Transform t = go.m_Transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if ((object)t == null || t.m_GameObject.name != parts[i])
                {
                    return false;
                }
                t = t.m_Parent;
            }
            return !path.StartsWith("/") || (object)t == null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            if (all.Length > 0 || StandInPlayerLoop.RuntimeTags.Contains(tag))
            {
                return all.Length > 0 ? all[0] : null;
            }
            return ScenePlaceholder(tag, tag, null);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in StandInPlayerLoop.AllGameObjects())
            {
                if (go.activeInHierarchy && go.m_Tag == tag)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
