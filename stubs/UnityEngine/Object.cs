// Stand-in for the Unity engine's UnityEngine.Object: the base of every engine object, with the
// engine's null (a destroyed object compares equal to null) and the static Instantiate, Destroy
// and Find calls. Not the engine: the objects live in this process only, driven by
// StandInPlayerLoop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_Destroyed;

        public string name
        {
            get
            {
                Component component = this as Component;
                if (component != null && (object)component.m_GameObject != null)
                {
                    return component.m_GameObject.name;
                }
                return m_Name;
            }
            set
            {
                Component component = this as Component;
                if (component != null && (object)component.m_GameObject != null)
                {
                    component.m_GameObject.name = value;
                    return;
                }
                m_Name = value;
            }
        }

        internal object MemberwiseCloneObject()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return (name ?? string.Empty) + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if ((object)otherObject == null && other != null)
            {
                return false;
            }
            return CompareObjects(this, otherObject);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        private static bool CompareObjects(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_Destroyed;
            bool bNull = (object)b == null || b.m_Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return CompareObjects(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !CompareObjects(a, b);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareObjects(exists, null);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            StandInPlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            StandInPlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if ((object)go != null)
            {
                // Only a flag is set here, so the object stays in its own scene and SceneManager's
                // Unload skips it; Unity instead moves the root object into a separate
                // DontDestroyOnLoad scene.
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCopier.Instantiate(original, null, null, null);
        }

        public static Object Instantiate(Object original)
        {
            return ObjectCopier.Instantiate(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCopier.Instantiate(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCopier.Instantiate(original, null, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object found in StandInPlayerLoop.FindObjects(type, false))
            {
                return found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object found in StandInPlayerLoop.FindObjects(typeof(T), false))
            {
                result.Add((T)found);
            }
            return result.ToArray();
        }
    }
}
