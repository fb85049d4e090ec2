// Stand-in for the Unity engine's player loop (a stand-in-only class, not an engine API): the
// player and the tests call Step to run one frame (Start for new components, Update, Invoke
// calls, coroutines, LateUpdate, end-of-frame coroutines, then pending destroys) and Reset to
// clear all engine state. Message methods are found by name, private ones too, on the whole
// class hierarchy, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class StandInPlayerLoop
    {
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
        private static readonly List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_MethodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly List<string> s_BuildScenes = new List<string>();
        private static readonly Dictionary<string, Action> s_SceneContents = new Dictionary<string, Action>();
        private static readonly HashSet<string> s_RuntimeTags = new HashSet<string>();
        private static bool s_QuitSent;
        private static bool s_InEndOfFrame;
        private static int s_MainThreadId;

        /// <summary>True once Application.Quit has been called; the player stops then.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The scene names of the build, by build index (index 0 is the start scene).
        /// Scenes are not written: a scene loaded by index gets its name from here.</summary>
        public static List<string> BuildScenes
        {
            get { return s_BuildScenes; }
        }

        /// <summary>What a scene holds, by scene name: made (into that scene) when it loads, before
        /// the load completes, as the engine makes a scene's objects. Scenes are not written, so the
        /// player or a test gives them here.</summary>
        public static Dictionary<string, Action> SceneContents
        {
            get { return s_SceneContents; }
        }

        /// <summary>Tags that only objects made at run time carry (a popup, an effect), not a
        /// scene's objects: a lookup by one of them finds those objects or none, as the engine's
        /// does (for any other tag, the scene object that it names is made blank at the first
        /// lookup). The player or a test gives them here, with the scenes.</summary>
        public static HashSet<string> RuntimeTags
        {
            get { return s_RuntimeTags; }
        }

        /// <summary>Runs one frame that advances the clock by the given seconds.</summary>
        public static void Step(float seconds)
        {
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            Time.Advance(seconds < 0f ? 0f : seconds);
            SceneManagement.SceneManager.CompletePendingOperations();
            RunStarts();
            // A frame here sends no FixedUpdate, unlike the engine, which calls it on its fixed
            // timestep ahead of Update; only Start, Update and LateUpdate reach the behaviours.
            RunMessage("Update");
            RunInvokes();
            RunCoroutines(false);
            RunMessage("LateUpdate");
            s_InEndOfFrame = true;
            try
            {
                RunCoroutines(true);
            }
            finally
            {
                s_InEndOfFrame = false;
            }
            RunPendingDestroys();
            // Quitting sends only OnApplicationQuit, and only once, and the objects stay alive
            // until Reset; the engine, by contrast, goes on to send OnDisable and OnDestroy to the
            // scene's behaviours as it shuts down.
            if (QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
                {
                    if (!behaviour.m_Destroyed)
                    {
                        SendMessageTo(behaviour, "OnApplicationQuit", null);
                    }
                }
            }
        }

        // The thread that runs the frames (any thread before the first frame).
        internal static bool IsMainThread
        {
            get { return s_MainThreadId == 0 || s_MainThreadId == Thread.CurrentThread.ManagedThreadId; }
        }

        /// <summary>Sends OnApplicationPause to every active behaviour, as a device pause or
        /// resume does.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (!behaviour.m_Destroyed && behaviour.isActiveAndEnabled)
                {
                    SendMessageTo(behaviour, "OnApplicationPause", paused);
                }
            }
        }

        /// <summary>Destroys every object and clears the engine's state (clock, scenes, loaded
        /// resources, the PlayerPrefs cache, the quit flag).</summary>
        public static void Reset()
        {
            // An OnDestroy may make an object (e.g. asking for Camera.main): destroy until none is
            // left, so no live object outlives the reset in a static cache.
            for (bool destroyed = true; destroyed;)
            {
                destroyed = false;
                foreach (GameObject go in s_GameObjects.ToArray())
                {
                    if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
                    {
                        DestroyNow(go);
                        destroyed = true;
                    }
                }
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroys.Clear();
            s_SceneContents.Clear();
            s_RuntimeTags.Clear();
            QuitRequested = false;
            s_QuitSent = false;
            s_MainThreadId = 0;
            Time.Reset();
            SceneManagement.SceneManager.ResetScenes();
            Resources.ResetCache();
            PlayerPrefs.ResetCache();
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component component in go.m_Components.ToArray())
                {
                    if (!component.m_Destroyed && type.IsInstanceOfType(component))
                    {
                        yield return component;
                    }
                }
            }
        }

        // ---- components and messages ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if ((object)go == null || go.m_Destroyed)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform))
                {
                    go.UseRectTransform();
                }
                return go.m_Transform;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asked for " + type.FullName + ", which is not a concrete component type.");
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in require.Types)
                {
                    if (required != null && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            Component component = CreateComponent(go, type);
            Placeholders.Fill(component);
            if (go.activeInHierarchy)
            {
                Awaken(component as MonoBehaviour);
            }
            return component;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.m_GameObject = go;
            go.m_Components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null)
            {
                s_Behaviours.Add(behaviour);
            }
            return component;
        }

        internal static void Awaken(MonoBehaviour behaviour)
        {
            if ((object)behaviour == null || behaviour.m_Destroyed)
            {
                return;
            }
            if (!behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                SendMessageTo(behaviour, "Awake", null);
            }
            if (behaviour.m_Enabled && !behaviour.m_OnEnableSent && !behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
            {
                behaviour.m_OnEnableSent = true;
                SendMessageTo(behaviour, "OnEnable", null);
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.m_OnEnableSent)
            {
                behaviour.m_OnEnableSent = false;
                SendMessageTo(behaviour, "OnDisable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool isActive)
        {
            List<GameObject> changed = new List<GameObject>();
            CollectActiveSubtree(go, changed);
            foreach (GameObject item in changed)
            {
                foreach (Component component in item.m_Components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if ((object)behaviour == null || behaviour.m_Destroyed)
                    {
                        continue;
                    }
                    if (isActive)
                    {
                        if (item.activeInHierarchy)
                        {
                            Awaken(behaviour);
                        }
                    }
                    else
                    {
                        Disable(behaviour);
                        StopAllCoroutines(behaviour);
                    }
                }
            }
        }

        private static void CollectActiveSubtree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    CollectActiveSubtree(child.m_GameObject, result);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mono = behaviour as MonoBehaviour;
            if ((object)mono == null || mono.m_Destroyed || !mono.m_Awoken || !mono.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (mono.m_Enabled)
            {
                Awaken(mono);
            }
            else
            {
                Disable(mono);
            }
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
                {
                    if (!behaviour.m_Started && behaviour.m_Awoken && !behaviour.m_Destroyed && behaviour.isActiveAndEnabled)
                    {
                        behaviour.m_Started = true;
                        any = true;
                        object result = CallMethod(behaviour, "Start", null);
                        IEnumerator routine = result as IEnumerator;
                        if (routine != null)
                        {
                            StartCoroutine(behaviour, routine);
                        }
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        private static void RunMessage(string message)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (behaviour.m_Started && !behaviour.m_Destroyed && behaviour.isActiveAndEnabled)
                {
                    MethodInfo method = FindMethod(behaviour.GetType(), message, 0);
                    if (method != null)
                    {
                        Invoke(behaviour, method, null);
                    }
                }
            }
        }

        /// <summary>Calls the named method (0 or 1 parameter) on the behaviour if it has one;
        /// returns whether it did.</summary>
        internal static bool SendMessageTo(MonoBehaviour behaviour, string methodName, object value)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), methodName, value == null ? -1 : 1);
            if (method == null)
            {
                return false;
            }
            Invoke(behaviour, method, value);
            return true;
        }

        internal static object CallMethod(MonoBehaviour behaviour, string methodName, object value)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), methodName, value == null ? -1 : 1);
            return method == null ? null : Invoke(behaviour, method, value);
        }

        private static object Invoke(MonoBehaviour behaviour, MethodInfo method, object value)
        {
            object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { value };
            try
            {
                return method.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // parameterCount: 0 = no parameter only, 1 = one parameter preferred, -1 = either.
        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_MethodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                s_MethodCache[type] = byName;
            }
            string key = parameterCount + name;
            MethodInfo found;
            if (byName.TryGetValue(key, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo fallback = null;
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = method.GetParameters().Length;
                    if (count > 1)
                    {
                        continue;
                    }
                    if (parameterCount == 0 && count == 0 || parameterCount == 1 && count == 1)
                    {
                        found = method;
                        break;
                    }
                    if (parameterCount != 0 && fallback == null)
                    {
                        fallback = method;
                    }
                }
                if (found == null)
                {
                    found = fallback;
                }
            }
            byName[key] = found;
            return found;
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroys.Add(new PendingDestroy(obj, Time.time + delay));
        }

        private static void RunPendingDestroys()
        {
            foreach (PendingDestroy pending in s_PendingDestroys.ToArray())
            {
                if (pending.Time <= Time.time)
                {
                    s_PendingDestroys.Remove(pending);
                    DestroyNow(pending.Target);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject item in tree)
                {
                    foreach (Component component in item.m_Components.ToArray())
                    {
                        MonoBehaviour behaviour = component as MonoBehaviour;
                        if ((object)behaviour != null && !behaviour.m_Destroyed)
                        {
                            Disable(behaviour);
                        }
                    }
                }
                foreach (GameObject item in tree)
                {
                    foreach (Component component in item.m_Components.ToArray())
                    {
                        DestroyComponent(component);
                    }
                    item.m_Destroyed = true;
                    s_GameObjects.Remove(item);
                }
                Transform parent = go.m_Transform.m_Parent;
                if ((object)parent != null)
                {
                    parent.m_Children.Remove(go.m_Transform);
                }
                return;
            }
            Component asComponent = obj as Component;
            if ((object)asComponent != null)
            {
                if (asComponent is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                    return;
                }
                MonoBehaviour behaviour = asComponent as MonoBehaviour;
                if ((object)behaviour != null)
                {
                    Disable(behaviour);
                }
                DestroyComponent(asComponent);
                asComponent.m_GameObject.m_Components.Remove(asComponent);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            if (component.m_Destroyed)
            {
                return;
            }
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null)
            {
                StopAllCoroutines(behaviour);
                s_Invokes.RemoveAll(call => (object)call.Owner == behaviour);
                if (behaviour.m_Awoken)
                {
                    SendMessageTo(behaviour, "OnDestroy", null);
                }
                s_Behaviours.Remove(behaviour);
            }
            component.m_Destroyed = true;
        }

        private static void CollectTree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectTree(child.m_GameObject, result);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine was given a null routine.");
                return null;
            }
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            s_Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in s_Coroutines.ToArray())
            {
                if ((object)coroutine.m_Owner == owner && coroutine.m_Routine == routine)
                {
                    Finish(coroutine);
                }
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && (object)routine.m_Owner == owner && s_Coroutines.Contains(routine))
            {
                Finish(routine);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in s_Coroutines.ToArray())
            {
                if ((object)coroutine.m_Owner == owner)
                {
                    Finish(coroutine);
                }
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.m_Done = true;
            coroutine.m_Stack.Clear();
            s_Coroutines.Remove(coroutine);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in s_Coroutines.ToArray())
            {
                if (!coroutine.m_Done && IsReady(coroutine, endOfFrame))
                {
                    Advance(coroutine);
                }
            }
            // A coroutine that waits on another one that ended in this pass goes on in the same
            // frame.
            for (int pass = 0; pass < 8 && !endOfFrame; pass++)
            {
                bool any = false;
                foreach (Coroutine coroutine in s_Coroutines.ToArray())
                {
                    if (!coroutine.m_Done && coroutine.m_Wait == WaitKind.Coroutine && IsReady(coroutine, false))
                    {
                        any = true;
                        Advance(coroutine);
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        private static bool IsReady(Coroutine c, bool endOfFrame)
        {
            if (c.m_Wait == WaitKind.EndOfFrame)
            {
                return endOfFrame && Time.s_FrameCount >= c.m_WaitFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            switch (c.m_Wait)
            {
                case WaitKind.Seconds:
                    return Time.s_FrameCount > c.m_WaitFrame && Time.s_Time >= c.m_WaitTime;
                case WaitKind.Coroutine:
                    return ((Coroutine)c.m_WaitObject).m_Done;
                case WaitKind.Operation:
                    return ((AsyncOperation)c.m_WaitObject).isDone;
                default:
                    return Time.s_FrameCount > c.m_WaitFrame;
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Owner.m_Destroyed)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                SetWait(c, current);
                return;
            }
        }

        private static void SetWait(Coroutine c, object instruction)
        {
            c.m_WaitObject = instruction;
            c.m_WaitFrame = Time.s_FrameCount;
            WaitForSeconds seconds = instruction as WaitForSeconds;
            if (seconds != null)
            {
                c.m_Wait = WaitKind.Seconds;
                c.m_WaitTime = Time.s_Time + seconds.m_Seconds;
            }
            else if (instruction is WaitForEndOfFrame)
            {
                c.m_Wait = WaitKind.EndOfFrame;
                c.m_WaitFrame = s_InEndOfFrame ? Time.s_FrameCount + 1 : Time.s_FrameCount;
            }
            else if (instruction is Coroutine)
            {
                c.m_Wait = WaitKind.Coroutine;
            }
            else if (instruction is AsyncOperation)
            {
                c.m_Wait = WaitKind.Operation;
            }
            else
            {
                c.m_Wait = WaitKind.Frame;
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay)
        {
            s_Invokes.Add(new InvokeCall(owner, methodName, Time.time + delay));
        }

        private static void RunInvokes()
        {
            foreach (InvokeCall call in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(call) || call.Time > Time.time)
                {
                    continue;
                }
                s_Invokes.Remove(call);
                if (call.Owner.m_Destroyed)
                {
                    continue;
                }
                if (!SendMessageTo(call.Owner, call.MethodName, null))
                {
                    Debug.LogError("Trying to Invoke method: " + call.Owner.GetType().Name + "." + call.MethodName + " couldn't be called.");
                }
            }
        }

        internal enum WaitKind
        {
            Frame,
            Seconds,
            EndOfFrame,
            Coroutine,
            Operation
        }

        private sealed class InvokeCall
        {
            public readonly MonoBehaviour Owner;
            public readonly string MethodName;
            public readonly float Time;

            public InvokeCall(MonoBehaviour owner, string methodName, float time)
            {
                Owner = owner;
                MethodName = methodName;
                Time = time;
            }
        }

        private sealed class PendingDestroy
        {
            public readonly Object Target;
            public readonly float Time;

            public PendingDestroy(Object target, float time)
            {
                Target = target;
                Time = time;
            }
        }
    }
}
