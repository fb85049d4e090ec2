// Stand-in for Fabric's Crashlytics and Answers SDKs for Unity (Fabric.Crashlytics.Crashlytics,
// Fabric.Answers.Answers): no reporting service is reached; each report is written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void RecordCustomException(string name, string reason, string stackTrace)
        {
            Debug.Log("Crashlytics exception: " + name + ": " + reason);
        }
    }
}

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            Debug.Log("Answers event: " + eventName + (customAttributes == null ? string.Empty : " (" + customAttributes.Count + " attributes)"));
        }
    }
}
