// Stand-in for the Unity engine's device and project-settings classes: Screen, Input, SystemInfo,
// Handheld, TouchScreenKeyboard, QualitySettings, LayerMask, SortingLayer, RectTransformUtility,
// StackTraceUtility and the Android bridge. There is no device here: the screen has a fixed size,
// no key, touch or mouse is ever down, and the Android bridge does nothing (the platform is the
// editor, so the code does not call it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }

        public static float dpi
        {
            // Unity reports the display's actual DPI, or 0 when it cannot be read; here it is
            // always 96.
            get { return 96f; }
        }

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode
    {
        None,
        Escape,
        C
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static bool anyKeyDown
        {
            get { return false; }
        }

        public static bool multiTouchEnabled { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }

    public static class SystemInfo
    {
        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
        }
    }

    public class TouchScreenKeyboard
    {
        public static bool visible
        {
            get { return false; }
        }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public struct LayerMask
    {
        private static readonly List<string> s_Layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        // The project's own layer names are project settings that are not in the tree: each new
        // name gets the next user layer.
        public static int NameToLayer(string layerName)
        {
            lock (s_Layers)
            {
                int index = s_Layers.IndexOf(layerName);
                // Unity returns -1 for any name not defined in the project's layer settings, but
                // here an unknown non-empty name is appended instead. The list starts with eight
                // entries, so the first new name gets 8. Names are added up to slot 31, after
                // which an unknown name gives -1.
                if (index < 0 && !string.IsNullOrEmpty(layerName) && s_Layers.Count < 32)
                {
                    s_Layers.Add(layerName);
                    index = s_Layers.Count - 1;
                }
                return index;
            }
        }
    }

    public struct SortingLayer
    {
        private static readonly List<string> s_Layers = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            lock (s_Layers)
            {
                int index = s_Layers.IndexOf(name);
                if (index < 0)
                {
                    s_Layers.Add(name);
                    index = s_Layers.Count - 1;
                }
                return index;
            }
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            return cam.WorldToScreenPoint(worldPoint);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector2 min = WorldToScreenPoint(cam, corners[0]);
            Vector2 max = WorldToScreenPoint(cam, corners[2]);
            return screenPoint.x >= Math.Min(min.x, max.x) && screenPoint.x <= Math.Max(min.x, max.x)
                && screenPoint.y >= Math.Min(min.y, max.y) && screenPoint.y <= Math.Max(min.y, max.y);
        }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            // This gives the .NET stack trace text, in its own "at ... in file:line" format, and
            // it includes the Environment.StackTrace frame and this method's own frame. Unity's
            // result is in its own format and omits its own frame.
            return Environment.StackTrace;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return 0;
        }
    }
}
