// Stand-in for the Unity engine's UnityEngine.Serialization (FormerlySerializedAs, a field's old
// name for the editor), and for UnityEngine.Scripting, UnityEngine.Assertions and
// UnityEngine.TestTools, which the files import without using anything from them: one
// placeholder type each, so that the namespaces exist.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : Attribute
    {
    }
}
